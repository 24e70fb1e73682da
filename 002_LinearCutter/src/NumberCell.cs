/*
 * Holds one numeric cell value in one of three forms: a plain double, a Fraction2, or a
 * feet-and-inches Fraction. Text parsing picks the form by content: quote marks select FeetInches,
 * a slash selects Fraction, and anything else is a decimal. The display methods read back
 * whichever form kind names. SetFormat can also set the kind and precision ahead of parsing.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class NumberCell
{
	public NumberCell()
	{
	}

	/// <summary>
	/// True only when every character is a digit, a quote mark, a space or one of "/?#", and at
	/// least one quote is present. So "3/4" is false and an empty string is false.
	/// </summary>
	public static bool IsRationalText(string s)
	{
		bool result = false;
		foreach (char c in s)
		{
			if (!char.IsNumber(c))
			{
				if (Fraction.IsSingleQuote(c) || Fraction.IsDoubleQuote(c))
				{
					result = true;
				}
				else
				{
					switch (c)
					{
					case ' ':
					case '/':
					case '?':
					case '#':
						break;
					default:
						return false;
					}
				}
			}
		}
		return result;
	}

	public static bool IsFraction(string s)
	{
		return s.IndexOf('/') != -1;
	}

	/// <summary>
	/// Precision is the number of characters after the slash, counted up to a double quote if one
	/// is present. "#/16" gives 4 - 1 - 1 = 2. It is called only after IsFraction confirms a slash
	/// exists.
	/// </summary>
	private void ApplyFormatPrecision(string s)
	{
		int num = s.IndexOf('/');
		int num2 = Fraction.IndexOfDoubleQuote(s);
		if (num2 != -1)
		{
			num = num2 - num - 1;
		}
		else
		{
			num = s.Length - num - 1;
		}
		this.fraction.SetPrecision(num);
		this.measure.SetDecimalPlaces(num);
	}

	private void Reset()
	{
		this.empty = true;
		this.fraction.SetZero();
		this.value = 0.0;
	}

	/// <summary>
	/// Keeps only characters found in the resolved character set or in the current culture's
	/// decimal separator.
	/// </summary>
	public static string KeepNumericChars(string s)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(s.Length);
		string str = StringResolver.Resolve(-605687878) + CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		for (int i = 0; i < s.Length; i++)
		{
			if (str.IndexOf(s[i]) != -1)
			{
				stringBuilder.Append(s[i]);
			}
		}
		return stringBuilder.ToString();
	}

	public string ToDisplayString()
	{
		string result;
		if (!this.empty)
		{
			switch (this.kind)
			{
			case NumberKind.Fraction:
				result = this.fraction.ToPairString();
				break;
			case NumberKind.FeetInches:
				result = this.measure.ToFractionString();
				break;
			default:
				result = this.value.ToString();
				break;
			}
		}
		else
		{
			// ParseText treats this same resolved text as empty, so a round trip of an empty cell
			// stays empty.
			result = StringResolver.Resolve(-605687979);
		}
		return result;
	}

	public void ParseText(string s)
	{
		if (s != StringResolver.Resolve(-605687979) && s != string.Empty)
		{
			this.empty = false;
			// The quote test runs before the slash test because feet-and-inches text can also
			// contain a slash.
			if (NumberCell.IsRationalText(s))
			{
				this.SetKind(NumberKind.FeetInches);
				this.measure.ParseFraction(s);
			}
			else if (NumberCell.IsFraction(s))
			{
				this.SetKind(NumberKind.Fraction);
				this.fraction.ParsePair(s);
			}
			else
			{
				this.SetKind(NumberKind.Decimal);
				// Parses with the current culture and throws FormatException on text it cannot
				// read.
				this.value = double.Parse(s);
			}
		}
		else
		{
			this.Reset();
		}
	}

	public string GetFormattedText()
	{
		string result;
		if (!this.empty)
		{
			switch (this.kind)
			{
			case NumberKind.Fraction:
				result = this.fraction.ToDisplayString();
				break;
			case NumberKind.FeetInches:
				result = this.measure.FormatDefault();
				break;
			default:
				if (this.format != string.Empty)
				{
					string text = string.Empty;
					try
					{
						text = this.value.ToString(this.format);
						// If formatting just echoes the format string back, the plain ToString
						// result is used instead. An invalid format also falls back to plain
						// ToString.
						if (text.Equals(this.format, StringComparison.OrdinalIgnoreCase))
						{
							text = this.value.ToString();
						}
						result = text;
					}
					catch
					{
						result = this.value.ToString();
					}
				}
				else
				{
					result = this.value.ToString();
				}
				break;
			}
		}
		else
		{
			result = string.Empty;
		}
		return result;
	}

	public void ParseFormattedText(string s)
	{
		if (s != string.Empty)
		{
			this.empty = false;
			if (NumberCell.IsRationalText(s))
			{
				this.SetKind(NumberKind.FeetInches);
				this.measure.SetFromText(s);
			}
			else if (NumberCell.IsFraction(s))
			{
				this.SetKind(NumberKind.Fraction);
				this.fraction.Parse(s);
			}
			else if (!string.IsNullOrEmpty(this.format) && this.GetKind() == NumberKind.Fraction)
			{
				this.fraction.AssignDouble(double.Parse(NumberCell.KeepNumericChars(s)));
			}
			else
			{
				this.SetKind(NumberKind.Decimal);
				this.value = double.Parse(NumberCell.KeepNumericChars(s));
			}
		}
		else
		{
			this.Reset();
		}
	}

	public Fraction2 GetNumeric()
	{
		return this.fraction;
	}

	/// <summary>
	/// The kind is unchanged, so GetValue still reads whichever form the current kind selects.
	/// </summary>
	public void SetNumeric(Fraction2 f)
	{
		this.fraction = f;
		this.value = this.fraction.ToDouble();
	}

	public double GetValue()
	{
		double result;
		if (!this.IsEmpty())
		{
			switch (this.kind)
			{
			case NumberKind.Fraction:
				result = this.fraction.ToDouble();
				break;
			case NumberKind.FeetInches:
				result = this.measure.ToDouble();
				break;
			default:
				result = this.value;
				break;
			}
		}
		else
		{
			result = 0.0;
		}
		return result;
	}

	public void SetValue(double value)
	{
		// A NaN value marks the cell empty and leaves the stored values untouched. The measure
		// form follows the value only while autoSync is on.
		this.empty = double.IsNaN(value);
		if (!this.empty)
		{
			this.value = value;
			this.fraction.AssignDouble(value);
			if (this.autoSync)
			{
				this.measure.SetFromDouble(value);
			}
		}
	}

	public NumberKind GetKind()
	{
		return this.kind;
	}

	public void SetKind(NumberKind m)
	{
		this.kind = m;
	}

	public bool IsEmpty()
	{
		return this.empty;
	}

	public bool GetAutoSync()
	{
		return this.autoSync;
	}

	public void SetAutoSync(bool flag)
	{
		this.autoSync = flag;
	}

	public string GetFormat()
	{
		return this.format;
	}

	public void SetFormat(string s)
	{
		// Trim throws on a null argument. A format containing a slash sets both precisions and the
		// kind; any other format sets the kind to Decimal.
		this.format = s.Trim();
		if (NumberCell.IsFraction(this.format))
		{
			this.ApplyFormatPrecision(this.format);
			if (NumberCell.IsRationalText(this.format))
			{
				this.SetKind(NumberKind.FeetInches);
			}
			else
			{
				this.SetKind(NumberKind.Fraction);
			}
		}
		else
		{
			this.SetKind(NumberKind.Decimal);
		}
	}

	public int GetPartCount()
	{
		if (this.GetKind() == NumberKind.FeetInches)
		{
			return this.measure.GetDecimalPlaces();
		}
		return this.fraction.GetPrecision();
	}

	public bool IsWhole()
	{
		if (this.GetKind() == NumberKind.FeetInches)
		{
			return this.measure.GetReduceOnChange();
		}
		return this.fraction.GetAllowRounding();
	}

	/// <summary>
	/// Sets one flag on both forms, so IsWhole reports it whichever kind is active.
	/// </summary>
	public void SetSimplify(bool ergonomic)
	{
		this.measure.SetReduceOnChange(ergonomic);
		this.fraction.SetAllowRounding(ergonomic);
	}

	private Fraction2 fraction = new Fraction2();

	private Fraction measure = new Fraction();

	private string format = string.Empty;

	private NumberKind kind = NumberKind.Decimal;

	private double value;

	private bool empty = true;

	private bool autoSync = true;
}
