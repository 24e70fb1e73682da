// How a NumberCell writes its value; ExcelHelper names the same kinds Other, Number and Date
public enum NumberKind
{
	Decimal = 0,
	Fraction = 1,
	FeetInches = 2,
	Other = Decimal,
	Number = Fraction,
	Date = FeetInches,
}
