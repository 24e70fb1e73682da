using System;
using System.Windows.Forms;


[System.Runtime.InteropServices.ComVisible(false)]
public sealed class Fraction : IComparable
{
    /// <summary>
    /// Signs are not normalised, so the denominator can be negative or zero.
    /// </summary>
    int numerator;
    int denominator;
    /// <summary>
    /// ParseText resets this from the parsed denominator, and the double conversions use it as
    /// their precision.
    /// </summary>
    int decimalPlaces = 2;
    bool reduceOnChange = true;

    public Fraction()
        : base()
    {
        numerator = 0;
        denominator = 0;
    }

    public Fraction(int a, int b)
    {
        numerator = a;
        denominator = b;
    }

    /// <summary>
    /// Miles is scaled by 12 units and Inch by 1, all over FractionDivisor. For example, (1, 3, 1,
    /// 4) gives 1 + 12 + 48 = 61 over 4.
    /// </summary>
    public Fraction(int Miles, int Inch, int FractionDividend, int FractionDivisor)
    {
        numerator = FractionDividend + Inch * FractionDivisor + Miles * 12 * FractionDivisor;
        denominator = FractionDivisor;
    }

    /// <summary>
    /// A piece ending in a single quote is multiplied by 12, and one ending in a double quote is
    /// read without the mark. Any failure, including an index past the end of the string, is
    /// rethrown as a generic exception with a resolved message.
    /// </summary>
    int ParseLengthPart(string str, int idx, int len)
    {
        int i;
        try
        {
            if (IsSingleQuote(str[idx + len - 1]))
            {
                i = int.Parse(str.Substring(idx, len - 1));
                i *= 12;
                return i;
            }
            if (IsDoubleQuote(str[idx + len - 1]))
            {
                i = int.Parse(str.Substring(idx, len - 1));
                return i;
            }

            i = int.Parse(str.Substring(idx, len));
            return i;
        }
        catch
        {
            throw new Exception(StringResolver.Resolve(-605688806));
        }
    }

    /// <summary>
    /// Trace for 5' 3 1/4": the quote part gives 60, the part before the last space gives 3, and
    /// the numerator is 1. The denominator 4 comes from the text after the slash, with the double
    /// quote stripped. The result is (60 + 3) * 4 + 1 = 253 over 4.
    /// </summary>
    void ParseText(string line)
    {
        int i;
        int t;
        int intD, intN;
        int m = 0;
        intD = intN = 0;
        t = 1;
        i = IndexOfSingleQuote(line);
        if (i != -1)
        {
            m = ParseLengthPart(line, 0, i + 1);
            // Skips the quote and exactly one following character; the rest of the line is trimmed
            // of spaces.
            i += 2;
            int c = line.Length - i;
            if (c > 0)
            {
                string s1 = line.Substring(i, c);
                line = s1.Trim(new Char[] { ' ' });
            }
            else
                line = string.Empty;
        }

        if (!string.IsNullOrEmpty(line))
        {

            // The last space separates the whole part from the fraction, and i ends up at the
            // first character of the fraction.
            i = line.LastIndexOf(' ');
            if (i != -1)
            {
                i++;
                intD = ParseLengthPart(line, 0, i);
            }
            else
                i = 0;
            t = line.IndexOf('/');
            if (t != -1)
            {
                try
                {
                    intN = int.Parse(line.Substring(i, t - i));
                }
                catch
                {
                    throw new Exception(StringResolver.Resolve(-605688363));
                }
                try
                {
                    t = ParseLengthPart(line, t + 1, line.Length - t - 1);
                    if (t <= 0)
                    {
                        throw new Exception(StringResolver.Resolve(-605688351));
                    }
                    // Derives decimalPlaces from the denominator's digit count: 4 gives 1 and 16
                    // gives 2. For 10, the ceiling is 1, and because 10^1 equals 10 it is raised
                    // to 2.
                    decimalPlaces = (int)Math.Ceiling(Math.Log10(t)); //Kol Precise
                    if (Math.Pow(10, decimalPlaces) == t)
                        decimalPlaces++;
                }
                catch
                {
                    throw new Exception(StringResolver.Resolve(-605688411));
                }
            }
            else
            {
                // Without a slash the denominator stays 1. The whole line is parsed as one number
                // only when it also has no space.
                decimalPlaces = 0;
                if (i == 0)
                {
                    try
                    {
                        intD = ParseLengthPart(line, 0, line.Length);
                    }
                    catch
                    {
                        throw new Exception(StringResolver.Resolve(-605688806));
                    }
                }
            }
        }
        if (!reduceOnChange)
            MathTools.ToFraction((double)intN / (double)t, reduceOnChange, this.decimalPlaces, out intN, out t);
        // Converts the sum of the quote part and the whole part into units of the denominator and
        // adds the numerator.
        numerator = (m + intD) * t + intN;
        denominator = t;
    }

    void AssignFromDouble(double Len)
    {
        Fraction2.ConvertFromDouble(Len, reduceOnChange, decimalPlaces, ref numerator, ref denominator);
    }


    /// <summary>
    /// Compares by cross-multiplying in int, so the result is right only when both denominators are
    /// positive; very large parts wrap around.
    /// </summary>
    public static bool operator >(Fraction a, Fraction b)
    {
        return ((a.numerator * b.denominator) > (b.numerator * a.denominator));
    }

    public static bool operator <(Fraction a, Fraction b)
    {
        return ((a.numerator * b.denominator) < (b.numerator * a.denominator));
    }

    /// <summary>
    /// Compares the raw fields, so 1/2 and 2/4 are unequal, even though CompareTo returns 0 for
    /// them. A null operand throws on the field access.
    /// </summary>
    public static bool operator ==(Fraction a, Fraction b)
    {
        return ((a.numerator == b.numerator) && (a.denominator == b.denominator));
    }

    public static bool operator !=(Fraction a, Fraction b)
    {
        return ((a.numerator != b.numerator) || (!(a.denominator == b.denominator)));
    }


    public static Fraction operator +(Fraction a, Fraction b)
    {
        Fraction sum = new Fraction();

        // Equal denominators are kept as they are, for example 1/4 + 2/4 = 3/4. Otherwise the
        // denominators are multiplied without reducing, so 1/4 + 1/6 = 10/24.
        if (a.denominator == b.denominator)
        {
            sum.denominator = a.denominator;
            sum.numerator = a.numerator + b.numerator;
        }
        else
        {
            sum.denominator = a.denominator * b.denominator;
            sum.numerator = a.numerator * b.denominator + b.numerator * a.denominator;
        }

        return sum;
    }


    public static Fraction operator -(Fraction a, Fraction b)
    {
        Fraction diff = new Fraction();

        if (a.denominator == b.denominator)
        {
            diff.denominator = a.denominator;
            diff.numerator = a.numerator - b.numerator;
        }
        else
        {
            diff.denominator = a.denominator * b.denominator;
            diff.numerator = a.numerator * b.denominator - b.numerator * a.denominator;
        }

        return diff;
    }


    public static Fraction operator *(Fraction a, Fraction b)
    {
        Fraction iRet = new Fraction();

        iRet.numerator = a.numerator * b.numerator;
        iRet.denominator = a.denominator * b.denominator;

        return iRet;
    }


    public static Fraction operator *(int a, Fraction b)
    {
        Fraction iRet = new Fraction();

        iRet.numerator = a * b.numerator;
        iRet.denominator = b.denominator;

        return iRet;
    }


    public static Fraction operator *(Fraction b, int a)
    {
        return a * b;
    }

    /// <summary>
    /// Dividing by a fraction whose numerator is 0 gives a zero denominator, which IsInfinite then
    /// reports.
    /// </summary>
    public static Fraction operator /(Fraction a, Fraction b)
    {
        Fraction c = new Fraction();

        c.numerator = a.numerator * b.denominator;
        c.denominator = a.denominator * b.numerator;

        return c;
    }

    /// <summary>
    /// Accepts the ASCII apostrophe, the backtick and several typographic single quotes, so text
    /// pasted from word processors still parses.
    /// </summary>
    public static bool IsSingleQuote(char Symbol)
    {
        switch (Symbol)
        {
            case '\'':
            case '‘':
            case '`':
            case '‛':
                {
                    return true;
                }
            default:
                {
                    return Symbol == '\u201A' || Symbol == '\u2019' || Symbol == '\u2018';
                }
        }
    }

    public static bool IsDoubleQuote(char Symbol)
    {
        switch (Symbol)
        {
            case '"':
            case '“':
                {
                    return true;
                }
            default:
                {
                    return Symbol == '\u201C' || Symbol == '\u201D' || Symbol == '\u201E' || Symbol == '\u201F';
                }
        }
    }

    public static int IndexOfSingleQuote(string SourceStr)
    {
        int jj = SourceStr.Length;
        int i;
        for (i = 0; i < jj; i++)
        {
            char symEl = SourceStr[i];
            if (IsSingleQuote(symEl))
                return i;
        }
        return -1;
    }

    public static int IndexOfDoubleQuote(string SourceStr)
    {
        int jj = SourceStr.Length;
        int i;
        for (i = 0; i < jj; i++)
        {
            char symEl = SourceStr[i];
            if (IsDoubleQuote(symEl))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Example: 253/4 splits into 5 twelves, 3 units and 1/4, so it uses the format that takes all
    /// four numbers. A zero value gives an empty string.
    /// </summary>
    public override string ToString()
    {
        string r;
        int m = GetWholeOctaves();
        int i = GetRemainderSemitones();
        int j = GetRemainderNumerator();

        if (m != 0)
        {

            if (i != 0)
            {
                if (j != 0)
                {
                    r = StringResolver.Resolve(-605688449);
                    r = string.Format(r, m, i, j, GetAbsDenominator());

                }
                else
                {
                    r = StringResolver.Resolve(-605688553);
                    r = string.Format(r, m, i);
                }
            }
            else
            {
                if (j != 0)
                {
                    r = StringResolver.Resolve(-605688569);
                    r = string.Format(r, m, j, GetAbsDenominator());
                }
                else
                {
                    r = StringResolver.Resolve(-605688525);
                    r = string.Format(r, m);
                }
            }

        }
        else
        {
            if (i != 0)
            {
                if (j != 0)
                {
                    r = StringResolver.Resolve(-605688520);
                    r = string.Format(r, i, j, GetAbsDenominator());
                }
                else
                {
                    r = StringResolver.Resolve(-605688107);
                    r = string.Format(r, i);
                }
            }
            else if (j != 0)
            {
                r = ToFractionString();
            }
            else
            {
                r = string.Empty;
            }
        }
        return r;
    }


    /// <summary>
    /// A null argument or an object of another type makes the cast or the field access throw; that
    /// is caught and reported as false.
    /// </summary>
    public override bool Equals(object obj)
    {
        try
        {
            return (this == (Fraction)obj);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Ordering uses the cross-multiplied operators, so values of equal worth compare as 0 even
    /// when their fields differ.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (!(obj is Fraction))
        {
            throw new ArgumentException(StringResolver.Resolve(-605688102));
        }
        Fraction d = (Fraction)obj;
        if (!(this > d) && !(this < d))
        {
            return 0;
        }
        if (this > d)
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Equal numerator and denominator, including 0/0, become 1/1; otherwise both are divided by
    /// their greatest common divisor, so 6/8 becomes 3/4.
    /// </summary>
    public void Reduce()
    {
        int i;

        if (denominator != numerator)
        {
            i = MathTools.GreatestCommonDivisor(denominator, numerator);
            denominator = denominator / i;
            numerator = numerator / i;
        }
        else
        {
            denominator = 1;
            numerator = 1;
        }
    }

    /// <summary>
    /// The XOR makes 1/2 and 2/1 share a hash; this agrees with ==, because equal fields always
    /// give equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
        return ((denominator.GetHashCode() ^ numerator.GetHashCode()));
    }

    /// <summary>
    /// Leaves the value at 0/0, which IsInfinite reports as true.
    /// </summary>
    public void SetZero()
    {
        numerator = 0;
        denominator = 0;
    }

    public string ToFractionString()
    {
        return string.Format(StringResolver.Resolve(-605688093), this.numerator, this.denominator);
    }

    /// <summary>
    /// The denominator's substring leaves out the line's final character, so the input needs one
    /// trailing character after the digits; for example, 3/4; reads as 3 over 4. A line without a
    /// slash throws.
    /// </summary>
    public void ParseFraction(string line)
    {
        int i = line.IndexOf('/');
        this.numerator = int.Parse(line.Substring(0, i));
        this.denominator = int.Parse(line.Substring(i + 1, line.Length - i - 2));
    }

    public string FormatDefault()
    {
        return this.ToString();
    }

    public void SetFromText(string line)
    {
        this.ParseText(line);
    }

    /// <summary>
    /// Integer division truncates toward zero, so -30/1 gives -2.
    /// </summary>
    public int GetWholeOctaves()
    {
        if (denominator != 0)
        {
            return numerator / denominator / 12;
        }
        return 0;
    }

    public int GetRemainderSemitones()
    {
        if (denominator != 0)
        {
            return (numerator / denominator) - GetWholeOctaves() * 12;
        }
        return 0;
    }

    /// <summary>
    /// When the whole part is zero the sign is kept (-1/4 gives -1); otherwise the absolute
    /// remainder is used (-5/4 gives 1).
    /// </summary>
    public int GetRemainderNumerator()
    {
        if (this.IsInfinite() == false)
        {
            if (numerator / denominator == 0)
                return numerator % denominator;
            else
                return Math.Abs(numerator) % denominator;
        }

        return 0;
    }

    public int GetAbsDenominator()
    {
        return Math.Abs(denominator);
    }

    public double ToDouble()
    {
        if (IsInfinite() == false)
        {
            return (double)numerator / (double)denominator;
        }
        return 0;
    }

    public void SetFromDouble(double Len)
    {
        this.AssignFromDouble(Len);
    }

    public bool IsInfinite()
    {
        return denominator == 0;
    }

    public int GetNumerator()
    {
        return numerator;
    }

    public void SetNumerator(int value)
    {
        numerator = value;
    }

    public int GetDenominator()
    {
        return denominator;
    }

    public void SetDenominator(int value)
    {
        denominator = value;
    }

    public int GetDecimalPlaces()
    {
        return decimalPlaces;
    }

    public void SetDecimalPlaces(int value)
    {
        decimalPlaces = value;
    }

    public bool GetReduceOnChange()
    {
        return reduceOnChange;
    }

    public void SetReduceOnChange(bool value)
    {
        reduceOnChange = value;
    }
}
