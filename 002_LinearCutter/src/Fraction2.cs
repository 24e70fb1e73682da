/*
 * Holds a rational number as an int numerator and denominator, and treats a zero denominator as
 * unset or invalid. Values arrive through constructors, setters, mixed-number text ("whole
 * numerator/denominator"), "n/d" pair text, or a double converted by MathTools.ToFraction. They
 * leave as text, a double, or a whole part plus a remainder. Arithmetic cross-multiplies and never
 * reduces its results, so callers use Reduce when they need lowest terms. The precision and
 * rounding settings feed both parsing and double conversion, and every parse overwrites the
 * precision.
 */
using System;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class Fraction2 : IComparable
{
    /// <summary>
    /// nemer carries the sign of the value; IsInvalid treats a denom of zero as invalid.
    /// </summary>
    private int nemer;
    private int denom;
    /// <summary>
    /// Number of digits handed to MathTools.ToFraction; ParseString recomputes it on every call.
    /// </summary>
    private int accuracy_of_decimal = 2;
    private bool round_last_decimal = true;

    public Fraction2()
    {
        nemer = 0;
        denom = 0;
    }

    public Fraction2(int a, int b)
    {
        nemer = a;
        denom = b;
    }

    /// <summary>
    /// The whole part is folded in as numer + whole_no * denom, so (2, 1, 4) gives 9/4 and (-2, 1,
    /// 4) gives -7/4.
    /// </summary>
    public Fraction2(int whole_no, int numer, int denom)
    {
        nemer = numer + whole_no * denom;
        this.denom = denom;
    }


    /// <summary>
    /// Accepts "W", "N/D" or "W N/D". Trace for "3 1/4": the last space at index 1 gives whole part
    /// 3. The slash at index 3 gives numerator " 1", which int.Parse accepts despite the space. The
    /// denominator is 4 and the precision 1, giving 13/4.
    /// </summary>
    private void ParseString(string str)
    {
        int whole_no, denom_pos;
        int nemer = 0, denom = 0;
        whole_no = 0;
        str = str.Trim();
        int lastSpacePos = str.LastIndexOf(' ');
        if (lastSpacePos != -1)
        {
            try
            {
                whole_no = int.Parse(str.Substring(0, lastSpacePos));
            }
            catch
            {
                throw new Exception(StringResolver.Resolve(-605688172));
            }
        }
        else
        {
            lastSpacePos = 0;
        }
        denom_pos = str.IndexOf('/');
        if (denom_pos != -1)
        {
            try
            {
                nemer = int.Parse(str.Substring(lastSpacePos, denom_pos - lastSpacePos));
            }
            catch
            {
                throw new Exception(StringResolver.Resolve(-605688159));
            }
            try
            {
                denom = int.Parse(str.Substring(denom_pos + 1, str.Length - denom_pos - 1));
                // This throw sits inside the try, so the catch below replaces it with the same
                // exception an unparsable denominator produces.
                if (denom <= 0)
                {
                    throw new Exception(StringResolver.Resolve(-605688193));
                }
                //auto calc accuracy_of_decimal;
                accuracy_of_decimal = (int)Math.Ceiling(Math.Log10(denom));
                // Precision is the digit count of the denominator, plus one for exact powers of
                // ten: 8 gives 1, 12 gives 2, 100 gives 2 then 3, and 1 gives 0 then 1.
                if (Math.Pow(10, accuracy_of_decimal) == denom)
                {
                    accuracy_of_decimal += 1;
                }
            }
            catch
            {
                throw new Exception(StringResolver.Resolve(-605688267));
            }
        }
        else
        {
            accuracy_of_decimal = 0;
            denom = 1;
            if (lastSpacePos == 0)
            {
                try
                {
                    whole_no = int.Parse(str);
                }
                catch
                {
                    throw new Exception(StringResolver.Resolve(-605688172));
                }
            }
        }
        // Only with rounding off is the fraction rebuilt from its decimal value at the computed
        // precision.
        if (round_last_decimal == false)
        {
            MathTools.ToFraction(((double)nemer / denom), round_last_decimal, accuracy_of_decimal, out nemer, out denom);
        }
        // A negative whole part subtracts the fraction, so "-3 1/4" gives -12 - 1 = -13 over 4.
        this.nemer = (whole_no < 0) ? whole_no * denom - nemer : whole_no * denom + nemer;
        this.denom = denom;
    }

    /// <summary>
    /// Splits val into sign, whole part and fractional part, and passes only the fractional part
    /// through ToFraction. It then recombines: if the fraction becomes n/d, the result is sign *
    /// (whole * d + n) / d. NaN and values near zero give 0/1.
    /// </summary>
    public static void ConvertFromDouble(double val, bool round_last_decimal, int accuracy_of_decimal, ref int nemer, ref int denom)
    {
        nemer = 0;
        denom = 1;
        if (double.IsNaN(val) || MathTools.IsNearZero(val))
        {
            return;
        }
        int sign = Math.Sign(val);
        val = Math.Abs(val);
        int whole_no;
        if (val >= 0)
        {
            whole_no = (int)Math.Floor(val);
        }
        else
        {
            whole_no = (int)Math.Ceiling(val);
        }
        val = Math.Abs(val - whole_no);

        // Whole-number inputs skip ToFraction and keep denominator 1, so 3.0 gives 3/1.
        if (MathTools.IsNearZero(val) == false)
        {
            MathTools.ToFraction(val, round_last_decimal, accuracy_of_decimal,
			out nemer, out denom);
        }

        if (whole_no >= 0)
        {
            nemer = nemer + whole_no * denom;
        }
        else
        {
            nemer = whole_no * denom - nemer;
        }
        nemer = nemer * sign;
    }

    /// <summary>
    /// Returns val as it reads after conversion to a fraction at the given precision and back
    /// again.
    /// </summary>
    public static double ApproximateAsDouble(double val, bool round_last_decimal, int accuracy)
    {
        int num = 1, denom = 1;
        Fraction2.ConvertFromDouble(val, round_last_decimal, accuracy, ref num, ref denom);
        return ((double)num / (double)denom);
    }

    private void SetFromDecimalValue(double val, bool round_last_decimal)
    {
        ConvertFromDouble(val, round_last_decimal, accuracy_of_decimal, ref nemer, ref denom);
    }


    /// <summary>
    /// Order comes from cross products: 1/3 &gt; 1/2 tests 1*2 &gt; 1*3, which is false. The result
    /// matches numeric order when both denominators are positive.
    /// </summary>
    public static bool operator >(Fraction2 a, Fraction2 b)
    {
        return (a.nemer * b.denom) > (b.nemer * a.denom) ? true : false;
    }

    public static bool operator <(Fraction2 a, Fraction2 b)
    {
        return (a.nemer * b.denom) < (b.nemer * a.denom) ? true : false;
    }

    /// <summary>
    /// Compares the stored fields, not the values: 1/2 == 2/4 is false, although CompareTo returns
    /// 0 for the pair.
    /// </summary>
    public static bool operator ==(Fraction2 a, Fraction2 b)
    {
        return (a.nemer == b.nemer && a.denom == b.denom) ? true : false;
    }

    public static bool operator !=(Fraction2 a, Fraction2 b)
    {
        return (a.nemer != b.nemer || a.denom != b.denom) ? true : false;
    }

    /// <summary>
    /// Equal denominators add numerators directly. Otherwise the denominator is the product and
    /// nothing is reduced, so 1/2 + 1/3 gives 5/6 and 1/4 + 1/4 gives 2/4.
    /// </summary>
    public static Fraction2 operator +(Fraction2 a, Fraction2 b)
    {
        Fraction2 res = new Fraction2();
        if (a.denom == b.denom)
        {
            res.denom = a.denom;
            res.nemer = a.nemer + b.nemer;
        }
        else
        {
            res.denom = a.denom * b.denom;
            res.nemer = a.nemer * b.denom + b.nemer * a.denom;
        }
        return res;
    }


    public static Fraction2 operator -(Fraction2 a, Fraction2 b)
    {
        Fraction2 res = new Fraction2();
        if (a.denom == b.denom)
        {
            res.denom = a.denom;
            res.nemer = a.nemer - b.nemer;
        }
        else
        {
            res.denom = a.denom * b.denom;
            res.nemer = a.nemer * b.denom - b.nemer * a.denom;
        }
        return res;
    }


    public static Fraction2 operator *(Fraction2 a, Fraction2 b)
    {
        Fraction2 res = new Fraction2();
        res.nemer = a.nemer * b.nemer;
        res.denom = a.denom * b.denom;
        return res;
    }

    public static Fraction2 operator *(int a, Fraction2 b)
    {
        Fraction2 res = new Fraction2();
        res.nemer = a * b.nemer;
        res.denom = b.denom;
        return res;
    }

    public static Fraction2 operator *(Fraction2 b, int a)
    {
        return (a * b);
    }

    public static Fraction2 operator /(Fraction2 a, Fraction2 b)
    {
        Fraction2 res = new Fraction2();
        res.nemer = a.nemer * b.denom;
        res.denom = a.denom * b.nemer;
        return res;
    }

    /// <summary>
    /// Builds text from GetWholePart and GetRemainder over the absolute denominator, choosing among
    /// whole-and-fraction, whole-only, fraction-only and zero layouts. For -13/4 the whole part is
    /// -3 and the remainder 1. For -1/4 the whole part is 0 and the remainder keeps the sign as -1.
    /// </summary>
    public override string ToString()
    {
        int whole;
        int nemer;
        whole = this.GetWholePart();
        nemer = this.GetRemainder();

        if (whole != 0)
        {
            if (nemer != 0)
            {
                return string.Format(StringResolver.Resolve(-605687871), whole, nemer, this.GetAbsDenominator());
            }
            else
            {
                return string.Format(StringResolver.Resolve(-605687809), whole);
            }
        }
        else
        {
            if (this.GetRemainder() != 0)
            {
                return string.Format(StringResolver.Resolve(-605687835), this.GetRemainder(), this.GetAbsDenominator());
            }
            else
            {
                return StringResolver.Resolve(-605687913);
            }
        }
    }

    /// <summary>
    /// A null argument or a non-Fraction2 throws inside the try and is reported as not equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        try
        {
            return this == (Fraction2)obj;
        }
        catch
        {
            return false;
        }
    }

    public int CompareTo(object obj)
    {
        if ((obj is Fraction2) == false)
        {
            throw new System.ArgumentException(StringResolver.Resolve(-605687905));
        }
        Fraction2 objAsPart = (Fraction2)obj;

        // Equality here uses cross products, so 1/2 and 2/4 compare as 0.
        if ((this.nemer * objAsPart.denom) == (objAsPart.nemer * this.denom))
        {
            return 0;
        }
        else if (this > objAsPart)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Divides both parts by their greatest common divisor, so 6/8 becomes 3/4. Equal parts,
    /// including 0/0, become 1/1.
    /// </summary>
    public void Reduce()
    {
        if (denom != nemer)
        {
            int GCD = MathTools.GreatestCommonDivisor(denom, nemer);
            denom = denom / GCD;
            nemer = nemer / GCD;
        }
        else
        {
            denom = 1;
            nemer = 1;
        }
    }


    public override int GetHashCode()
    {
        return denom.GetHashCode() ^ nemer.GetHashCode();
    }

    public void SetZero()
    {
        nemer = 0;
        denom = 0;
    }

    public string ToPairString()
    {
        return string.Format(StringResolver.Resolve(-605687835), nemer, denom);
    }


    /// <summary>
    /// Reads back the "n/d" form; text without a slash makes Substring throw.
    /// </summary>
    public void ParsePair(string fractStr)
    {
        int pos = fractStr.IndexOf('/');
        nemer = int.Parse(fractStr.Substring(0, pos));
        denom = int.Parse(fractStr.Substring(pos + 1));
    }

    public string ToDisplayString()
    {
        return this.ToString();
    }


    public void Parse(string strFract)
    {
        this.ParseString(strFract);
    }

    /// <summary>
    /// Integer division truncates toward zero, so -7/2 gives -3; invalid values give 0.
    /// </summary>
    public int GetWholePart()
    {
        if (denom != 0)
        {
            return (nemer / denom);
        }
        else
        {
            return 0;
        }

    }


    public int GetRemainder()
    {
        if (IsInvalid() == false)
        {
            if (GetWholePart() == 0)
            {
                return (nemer % denom);
            }
            else
            {
                return (Math.Abs(nemer) % denom);
            }
        }
        else
        {
            return 0;
        }
    }

    public int GetAbsDenominator()
    {
        return Math.Abs(denom);
    }

    public double ToDouble()
    {
        if (IsInvalid() == false)
        {
            return ((double)nemer / denom);
        }
        else
        {
            return 0;
        }
    }

    public void AssignDouble(double val)
    {
        SetFromDecimalValue(val, round_last_decimal);
    }

    public bool IsInvalid()
    {
        return (denom == 0) ? true : false;
    }

    public int GetNumerator()
    {
        return nemer;
    }

    public void SetNumerator(int nemer_)
    {
        nemer = nemer_;
    }

    public int GetDenominator()
    {
        return denom;
    }

    public void SetDenominator(int denom_)
    {
        denom = denom_;
    }

    public int GetPrecision()
    {
        return accuracy_of_decimal;
    }

    public void SetPrecision(int accur)
    {
        accuracy_of_decimal = accur;
    }

    public bool GetAllowRounding()
    {
        return round_last_decimal;
    }

    public void SetAllowRounding(bool round_)
    {
        round_last_decimal = round_;
    }
}
