/*
 * Numeric helpers: snapping to powers of two, preferred numbers, decimal places, half units and
 * significant digits, plus fraction approximation, quadratic roots, degree-based tangent and sine
 * offsets, and packing small integers into a double's bits. The methods hold no state, apart from
 * three read-only denominator tables used by ToFraction. ToFraction relies on
 * GetGeneralizedValue_Impl and GreatestCommonDivisor. DecodeValue relies on TryDecodeTagged. The
 * tagged encoders and decoders share one bit layout, written by ConvertSectGroup and read back by
 * Bear2Int.
 */
using System;

/// <summary>
/// 数值计算工具
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class MathTools
{
    /// <summary>
    /// Denominator candidates for ToFraction's non-even path: preciBit 1 selects this table, 2
    /// selects frac8, and any other value selects frac16n.
    /// </summary>
    private static int[] frac3 = new int[] { 0x2, 0x4, 0x8 };
    private static int[] frac8 = new int[] { 0x2, 0x4, 0x8, 0x10, 0x20, 0x40 };
    private static int[] frac16n = new int[] { 0x2, 0x4, 0x8, 0x10, 0x20, 0x40, 0x80, 0x100, 0x200 };

    /// <summary>
    /// 以2为底的e的对数
    /// </summary>
    public static double Log2(double e)
    {
        // Change of base through common logarithms; e must be positive, because zero gives
        // negative infinity.
        return Math.Log10(e) / Math.Log10(2.0);
    }

    /// <summary>
    /// 最接近e的2的整数次幂
    /// </summary>
    public static double NearestPowerOfTwo(double e)
    {
        // Below 2 the reciprocal is used instead, so small values snap to 1/2^n. For 0.3,
        // Log2(3.33) is 1.74, which rounds to 2, so the result is 0.25. For 1.5, Log2(0.667)
        // rounds to -1, so the result is 2.
        double log2;
        if (e < 2.0)
            log2 = Log2(1.0 / e);
        else
            log2 = Log2(e);
        log2 = Math.Round(log2);
        if (e < 2.0)
            return 1.0 / Math.Pow(2.0, log2);
        else
            return Math.Pow(2.0, log2);
    }

    /// <summary>
    /// 求最接近e的优选数
    /// </summary>
    public static double RoundToNiceNumber(double e)
    {
        // Preferred mantissas within one decade; the result is one of them times a power of ten.
        double[] base10s = new double[] { 1, 1.25, 1.6f, 2, 2.5, 4, 5, 6.25, 8, 10 };
        double base10, result;
        int rIndex, lIndex;
        // Splits e into a decade and a mantissa in [1,10), so e must be positive. For 370, pow10
        // is 100 and base10 is 3.7.
        double pow10 = Math.Pow(10.0, Math.Floor(Math.Log10(e)));
        base10 = e / pow10;
        // rIndex ends at the largest entry not above base10, at worst index 0; for 3.7 that entry
        // is 2.5.
        for (rIndex = base10s.Length - 1; rIndex > 0; rIndex--)
        {
            if (base10s[rIndex] <= base10)
                break;
        }
        // lIndex ends at the first entry above base10. base10 is below 10, so the final entry, 10,
        // always stops the loop; for 3.7 it stops at 4.
        for (lIndex = 1; lIndex < base10s.Length; lIndex++)
        {
            if (base10s[lIndex] > base10)
                break;
        }
        // Takes the nearer neighbour, the lower one on a tie. 3.7 is 1.2 above 2.5 but only 0.3
        // below 4, so 370 becomes 400.
        if (base10 - base10s[rIndex] > base10s[lIndex] - base10)
            base10 = base10s[lIndex];
        else
            base10 = base10s[rIndex];
        result = base10 * pow10;
        return result;
    }

    public static double RoundToPlaces(double aCD, int precision)
    {
        // Zero or negative precision counts decimal places: RoundToPlaces(1.2345, -2) is 1.23.
        if (precision <= 0)
            return Math.Round(aCD, -precision);
        // Positive precision rounds to a multiple of 10^precision: RoundToPlaces(1234, 2) is 100 *
        // Round(12.34), which is 1200.
        double d = Math.Pow(10.0, precision);
        return d * Math.Round(aCD / d);
    }
    /// <summary>
    /// the precision must be positive
    /// </summary>
    public static double FloorToPlaces(double aCD, int precision)
    {
        // Rounds toward negative infinity: FloorToPlaces(1299, 2) is 1200 and FloorToPlaces(-1201,
        // 2) is -1300.
        double d = Math.Pow(10.0, precision);
        return d * Math.Floor(aCD / d);
    }
    /// <summary>
    /// the precision must be positive.
    /// </summary>
    public static double CeilToPlaces(double aCD, int precision)
    {
        // Rounds upward instead: CeilToPlaces(1201, 2) is 1300.
        double d = Math.Pow(10.0, precision);
        return d * Math.Ceiling(aCD / d);
    }
    /// <summary>
    /// Returns the normalized number which decimal is {options: 0, 0.5, 1}
    /// </summary>
    public static double FloorToHalfUnit(double aCD, int aAP)
    {
        double d = Math.Pow(10.0, aAP);
        double v = aCD / d;
        double vi = Math.Floor(v);
        // vf is the fractional part in tenths, in [0,10).
        double vf = (v - vi) * 10.0;
        // The fraction snaps to 0, 0.5 or 1 with cutoffs at 0.25 and 0.75, so the result can
        // exceed aCD. With aAP 1, 137 is 13.7 units and becomes 135; 138 becomes 140.
        if (vf < 2.5)
            vf = 0.0;
        else if (vf > 7.5)
            vf = 10.0;
        else
            vf = 5.0;
        v = vi + vf / 10.0;
        return d * v;
    }
    /// <summary>
    /// Returns the normalized number which decimal is {options: 0 or 0.5}
    /// </summary>
    public static double RoundToHalfUnit(double aCD, int precision)
    {
        double d = Math.Pow(10.0, precision);
        double v = aCD / d;
        double vi = Math.Floor(v);
        double vf = (v - vi) * 10.0;
        // Uses the same cutoffs as FloorToHalfUnit: with precision 0, 2.3 becomes 2.5 and 2.2
        // becomes 2.
        if (vf != 0.0)
        {
            if (vf > 7.5)
                vf = 10.0;
            else if (vf < 2.5)
                vf = 0.0;
            else
                vf = 5.0;
        }
        v = vi + vf / 10.0;
        return d * v;
    }
    /// <summary>
    /// Returns the normalized number which decimal is {options: 0 or 0.5}
    /// </summary>
    public static double CeilToHalfUnit(double aCD, int precision)
    {
        double d = Math.Pow(10.0, precision);
        double v = aCD / d;
        double vi = Math.Ceiling(v);
        // vf measures the distance below the next whole unit, in tenths.
        double vf = (vi - v) * 10.0;
        if (vf != 0.0)
        {
            // Only a distance of more than half a unit keeps the half step. 13.3 units becomes
            // 13.5, while 13.7 units becomes 14.
            if (vf > 5.0)
                vf = 5.0;
            else
                vf = 0.0;
        }
        v = vi - vf / 10.0;
        return d * v;
    }

    /// <summary>
    /// 保留指定的有效位数
    /// </summary>
    public static double RoundToSignificant(double refVal, int bitOptions)
    {
        // Zero is handled separately because Log10(0) is negative infinity.
        if (refVal != 0)
        {
            // d is the power of ten of the leading digit. For 1234.5 with 2 digits, d is 1000 and
            // Round(1.2345, 1) is 1.2, giving 1200. bitOptions must be at least 1, since
            // Math.Round rejects negative digit counts.
            double d = Math.Pow(10.0, Math.Floor(Math.Log10(Math.Abs(refVal))));
            double newVal = Math.Round(refVal / d, bitOptions - 1);
            return newVal * d;
        }
        return 0;
    }

    public static bool AlmostEquals(double a, double b)
    {
        // The tolerance is absolute. From 8 upward, adjacent doubles already differ by more than
        // 1e-15, so only identical values pass there.
        return AlmostEquals(a, b, 1e-15);
    }

    public static bool AlmostEquals(double a, double b, double tolerance)
    {
        return Math.Abs(a - b) < tolerance;
    }

    public static bool IsNearZero(double e)
    {
        return Math.Abs(e) < 1e-20;
    }

    /// <summary>
    /// 获取合适的刻度步长
    /// </summary>
    public static double NiceTickStep(double e)
    {
        // sign is -1 for negative e and 1 otherwise; dividing by it makes e non-negative.
        float sign = 1f;
        if (e < 0.0)
            sign = -1f;
        e /= sign;
        // Steps in (1,10] become 1, 5 or 10, with cutoffs at 3 and 7.5: 4 gives 5 and 8 gives 10.
        if (e > 1.0)
        {
            if (e <= 10.0)
            {
                if (e < 3.0)
                    return sign;
                if (e > 7.5)
                    return sign * 10f;
                return sign * 5f;
            }
            // Above 10 the leading digit is rounded: 4200 gives 4000, and 4500 also gives 4000
            // because Math.Round rounds halves to even.
            double pow10 = Math.Floor(Math.Log10(e));
            pow10 = Math.Pow(10.0, pow10);
            e /= pow10;
            return pow10 * Math.Round(e) * sign;
        }
        // At 1 or below, the result is a signed power of two: -0.3 gives -0.25.
        return sign * NearestPowerOfTwo(e);
    }

    /// <summary>
    /// 获取参考值相对于一个特定规则数的步进值
    /// </summary>
    public static double RoundToMultiple(double refVal, double stepVal)
    {
        // Nearest multiple of a non-zero stepVal: 17 with step 5 gives 15. On a tie, 12.5 / 5 is
        // 2.5, which rounds to even 2 and gives 10.
        double val = refVal / stepVal;
        val = Math.Round(val);
        return val * stepVal;
    }

    /// <summary>
    /// 欧几里德算法(辗转相除法)
    /// </summary>
    public static int GreatestCommonDivisor(int fm, int fs)
    {
        //Euclid(a, b)= Euclid(b, a mod b), b != 0
        //Euclid(a, 0)= a(初始化)
        if (fs == 0)
            return fm;
        // C#'s % keeps the sign of the dividend, so negative inputs can produce a negative
        // divisor.
        return GreatestCommonDivisor(fs, fm % fs);
    }
    public static int GreatestCommonDivisor(long fm, long fs)
    {
        //Euclid(a, b)= Euclid(b, a mod b), b != 0
        //Euclid(a, 0)= a(初始化)
        if (fs == 0)
            return (int)fm;
        // Same steps on longs; only the final result is narrowed to int.
        return GreatestCommonDivisor(fs, fm % fs);
    }

    /// <summary>
    /// 标称值获取[Num/D]
    /// </summary>
    /// <param name="preciOption">分母的十进制位数</param>
    private static void GetGeneralizedValue_Impl(double val, int preciOption, out int num, out int D)
    {
        //确保差值较小
        double tenPow = Math.Pow(10.0, -preciOption - 2);
        // Values below 10^(-preciOption-2) count as zero and give 0/1. tenPow is then reused as a
        // tolerance scaled by val.
        if (val < tenPow)
        {
            num = 0;
            D = 1;
            return;
        }
        // For 0.75 with preciOption 2, the tolerance is 0.75e-4 and denominators must stay under
        // iVal = 100.
        tenPow = val * tenPow;
        double iVal = Math.Pow(10.0, preciOption);
        //快速分母运算
        double wVal = Math.Floor(val);
        int tNum, tD, ttNum, ttD, tmp1, tmp2;
        num = 0;
        D = 1;
        val -= wVal;
        // A fractional part within tolerance of 0 or 1 returns the whole number, or the next one,
        // over 1.
        if (val < tenPow)
        {
            num = (int)wVal;
            D = 1;
            return;
        }
        else if (1.0 - tenPow < val)
        {
            num = (int)wVal + 1;
            D = 1;
            return;
        }
        // Mediant search between the lower bound 0/1 (ttNum/ttD) and the upper bound 1/1
        // (tmp1/tmp2); each pass tries (ttNum+tmp1)/(ttD+tmp2).
        ttNum = 0;
        ttD = 1;
        tmp1 = 1;
        tmp2 = 1;
        while (true)
        {
            tNum = ttNum + tmp1;
            tD = ttD + tmp2;
            // Only mediants with a denominator under iVal are recorded, as an improper fraction
            // that includes the whole part. Passes beyond the bound leave the last recorded one in
            // place.
            if (tD < iVal)
            {
                num = (int)(wVal * tD) + tNum;
                D = tD;
            }
            // A mediant above val+tolerance becomes the upper bound, one below val-tolerance
            // becomes the lower bound, and any other mediant ends the search. For 0.75 the passes
            // try 1/2 (low), 2/3 (low) and then 3/4, which stops.
            if (tD * (val + tenPow) < tNum)
            {
                tmp1 = tNum;
                tmp2 = tD;
            }
            else if (tNum < (val - tenPow) * tD)
            {
                ttNum = tNum;
                ttD = tD;
            }
            else
                break;
        }
    }

    /// <summary>
    /// 标称值获取[Num/D]
    /// </summary>
    /// <param name="preciBit">步进精度</param>
    public static void ToFraction(double val, bool isEven, int preciBit, out int num, out int D)
    {
        // Only the numerator carries the sign. Math.Sign(0) is 0, so a zero input gives numerator
        // 0.
        int sign = Math.Sign(val);
        val = Math.Abs(val);
        D = 1;
        num = 1;
        // err starts at the error of 0/1, so a candidate is taken only if it beats zero.
        double err = val;
        if (isEven)
        {
            GetGeneralizedValue_Impl(val, preciBit, out num, out D);
            num = num * sign;
            return;
        }
        var frac = preciBit == 1 ? frac3 : (preciBit == 2 ? frac8 : frac16n);
        double iVal;
        int ici;
        int iD = 1;
        int iNum = 0;
        for (int i = 0; i < frac.Length; i++)
        {
            iVal = 1.0 / frac[i];
            ici = (int)Math.Round(val / iVal);
            iVal = Math.Abs(val - ici * iVal);
            // Only a strictly smaller error replaces the best, so ties keep the smaller
            // denominator. For 0.3 with preciBit 1: 1/2 has error 0.2, 1/4 has 0.05, and 2/8 also
            // has 0.05 but is not taken.
            if (iVal < err)
            {
                iD = frac[i];
                iNum = ici;
                err = iVal;
            }
        }
        // Reduces the result: 2.0 first matches 4/2, and the GCD 2 turns it into 2/1. A numerator
        // of 0 has GCD iD, which gives 0/1.
        int ssss = GreatestCommonDivisor(iNum, iD);
        iNum = iNum / ssss;
        iNum = iNum * sign;
        iD = iD / ssss;
        D = iD;
        num = iNum;
    }

    /// <summary>
    /// 标称值的值差比，判别待选标称值偏差的优良性，该值越小越优良.
    /// </summary>
    public static long Determinant(int iNum, int iD, int oNum, int oD)
    {
        // Cross product of iNum/iD and oNum/oD, widened to long so the products cannot overflow
        // int. It is zero for equal fractions and, with positive denominators, positive when the
        // first is larger: (1,2,1,3) gives 3 - 2 = 1.
        return (long)iNum * (long)oD - (long)iD * (long)oNum;
    }
    public static double Determinant(double iNum, double iD, double oNum, double oD)
    {
        return iNum * oD - iD * oNum;
    }
    /// <summary>
    /// Roots of e x² + f x + g = 0, where e must be non-zero. For 1, -3, 2 the roots are x1 = 1 and
    /// x2 = 2. A discriminant within 1e-20 of zero counts as a double root; otherwise a negative
    /// one returns false with both roots at 0.
    /// </summary>
    public static bool SolveQuadratic(double e, double f, double g, ref double x1, ref double x2)
    {
        x1 = 0;
        x2 = 0;
        double tmp = f * f - 4 * e * g;
        if (tmp > 0)
        {
            tmp = Math.Sqrt(tmp);
            x1 = (-f - tmp) / (2 * e);
            x2 = (-f + tmp) / (2 * e);
            return true;
        }
        else if (MathTools.IsNearZero(tmp))
        {
            x1 = -f / (2 * e);
            x2 = x1;
            return true;
        }
        return false;
    }
    /// <summary>
    /// Sign-magnitude field: the magnitude goes in the low bit-1 bits and the sign flag in the
    /// field's top bit, so -5 in 12 bits is 0x805. Magnitudes of 2^(bit-1) or more, 2048 for 12
    /// bits, run into the flag.
    /// </summary>
    private static long ConvertSectGroup(int val, byte offset, byte bit)
    {
        long ph = 0;
        if (val < 0)
        {
            val = -val;
            ph = 1 << (bit - 1);
        }
        ph += val;
        return ph << offset;
    }
    /// <summary>
    /// Four 12-bit fields sit at bits 0, 12, 24 and 36, and the 15-bit assist tag at bit 48. The
    /// long is reinterpreted as a double, not converted.
    /// </summary>
    private static double Bear2Double(ushort assist, int mantissa_0, int mantissa_1, int fixed_x, int fixed_y)
    {
        long temp = ConvertSectGroup(mantissa_0, 0x0, 12);
        temp |= ConvertSectGroup(mantissa_1, 0xC, 12);
        temp |= ConvertSectGroup(fixed_x, 0x18, 12);
        temp |= ConvertSectGroup(fixed_y, 0x24, 12);
        temp |= ConvertSectGroup(assist, 0x30, 15);
        return BitConverter.Int64BitsToDouble(temp);
    }

    /// <summary>
    /// The tag 0x35AA marks the four-value form, which TryDecodeTagged reports with bParam true.
    /// </summary>
    public static double EncodeTagged(int param_a, int param_b, int param_c, int param_d)
    {
        return Bear2Double(0x35AA, param_a, param_b, param_c, param_d);
    }
    /// <summary>
    /// The first field is zero, so these three values decode as param_b, param_c and param_d.
    /// </summary>
    public static double EncodeTagged(int param_a, int param_b, int param_c)
    {
        return Bear2Double(0x35A9, 0, param_a, param_b, param_c);
    }
    public static bool IsTagged(double val)
    {
        int v = Bear2Int(BitConverter.DoubleToInt64Bits(val), 0x30, 15);
        return v == 0x35A9 || v == 0x35AA;
    }
    /// <summary>
    /// 符号位
    /// </summary>
    public static bool IsNegative(double val)
    {
        return val < 0;
    }

    private static int Bear2Int(long val, byte offset, byte bit)
    {
        // Shifts the field's sign flag up to bit 63. If set, the flag is cleared by a left and a
        // logical right shift, so the arithmetic shift that follows fills with zeros; 0x805 reads
        // back as -5.
        int pw = 0x40 - (offset + bit);
        long nVal = val << pw;
        bool signBit = nVal < 0;
        if (signBit)
        {
            nVal = nVal << 1;
            nVal = (long)((ulong)nVal >> 1);
        }
        int bitOfByte = 0x40 - bit;
        nVal = nVal >> bitOfByte;
        return signBit ? -(int)nVal : (int)nVal;
    }
    public static bool TryDecodeTagged(double val, out bool bParam, out int param_a, out int param_b, out int param_c, out int param_d)
    {
        long i = BitConverter.DoubleToInt64Bits(val);
        // Outputs are zeroed first, so a false return leaves them all at 0.
        bParam = false;
        param_a = 0;
        param_b = 0;
        param_c = 0;
        param_d = 0;
        int ss = Bear2Int(i, 0x30, 15);
        if (ss != 0x35A9 && ss != 0x35AA)
            return false;
        bParam = ss == 0x35AA;
        param_a = Bear2Int(i, 0x0, 12);
        param_b = Bear2Int(i, 0xC, 12);
        param_c = Bear2Int(i, 0x18, 12);
        param_d = Bear2Int(i, 0x24, 12);
        return true;
    }
    /// <summary>
    /// Separate layout for negative values, read from the bits of -val. Bit 61 selects four
    /// unsigned 15-bit fields at bits 45, 30, 15 and 0; otherwise there are three unsigned 20-bit
    /// fields at bits 40, 20 and 0. Zero, positive values and -0.0 return false.
    /// </summary>
    public static bool TryDecodeNegative(double val, out bool bParam, out int param_a, out int param_b, out int param_c, out int param_d)
    {
        bParam = false;
        param_a = 0;
        param_b = 0;
        param_c = 0;
        param_d = 0;
        if (val >= 0)
            return false;
        long v = BitConverter.DoubleToInt64Bits(-val);
        bParam = ((v >> 0x3D) & 0x1) == 0x1;
        if (bParam)
        {
            param_a = (int)(v >> 0x2D) & 0x7FFF;
            param_b = (int)(v >> 0x1E) & 0x7FFF;
            param_c = (int)(v >> 0xF) & 0x7FFF;
            param_d = (int)v & 0x7FFF;
        }
        else
        {
            param_b = (int)(v >> 0x28) & 0xFFFFF;
            param_c = (int)(v >> 0x14) & 0xFFFFF;
            param_d = (int)v & 0xFFFFF;
        }
        return true;
    }
    /// <summary>
    /// 读取指定浮点值的工程值
    /// </summary>
    public static double DecodeValue(double val, int round)
    {
        double result;
        bool bParam;
        int param_a;
        int param_b;
        int param_c;
        int param_d;
        if (TryDecodeTagged(val, out bParam, out param_a, out param_b, out param_c, out param_d))
        {
            // A tagged value becomes param_b plus param_c/param_d (the fraction is skipped unless
            // param_d is positive), and the four-value form adds param_a * 12. EncodeTagged(2, 5,
            // 3, 8) therefore decodes to 5 + 0.375 + 24 = 29.375.
            result = param_b + (param_d > 0 ? ((double)param_c / param_d) : 0);
            if (bParam)
                result += param_a * 12.0;
        }
        else
            result = val;
        // -1 means no rounding; any other value is the digit count passed to Math.Round.
        if (round != -1)
            result = Math.Round(result, round);
        return result;
    }
    public static double DecodeValue(double val)
    {
        return MathTools.DecodeValue(val, -1);
    }

    /// <summary>
    /// Gets the length of edge.
    /// </summary>
    public static double ScaleByCotangent(double a, double p)
    {
        // Angles are in degrees. The result is p / |tan a|: a = 45 with p = 10 gives 10. An angle
        // of exactly 0 or 90, or p not above 1e-6, gives 0.
        if (p > 0.000001)
        {
            if (a == 90 || a == 0)
                return 0;
            else
                return p / Math.Abs(Math.Tan(a * Math.PI / 180.0));
        }
        return 0;
    }

    public static int SineOffset(double a, double p)
    {
        if (MathTools.IsValidAngle(a))
        {
            // Rounded half away from zero: a = 30 with p = 100 gives 200 - 100 = 100.
            double v = p / Math.Sin(a * Math.PI / 180.0) - p;
            return (int)Math.Round(v, MidpointRounding.AwayFromZero);
        }
        return 0;
    }

    public static int TangentOffset(double a, double p)
    {
        return TangentOffset(a, p, 1, false);
    }

    public static bool IsValidAngle(double a)
    {
        // Accepts 10 to 170 degrees but not within 0.0001 of 90, which keeps tan away from zero
        // and from its pole.
        return a >= 10 && a <= 170 && !(a >= 89.9999 && a <= 90.0001);
    }

    public static int TangentOffset(double a, double p, double r, bool clock)
    {
        if (p > 0.000001 && IsValidAngle(a))
        {
            // r scales the offset and clock negates it. With r = 1 and p = 100, a = 45 gives 100
            // and a = 135 gives -100.
            double v = (double)p / Math.Tan(a * Math.PI / 180.0) * r;
            if (clock)
                v = -v;
            return (int)Math.Round(v, MidpointRounding.AwayFromZero);
        }
        return 0;
    }

    public static double DivideByTangent(double a, double p)
    {
        if (p > 0.000001 && IsValidAngle(a))
        {
            // Same as TangentOffset with r = 1, but returned unrounded as a double.
            double v = p / Math.Tan(a * Math.PI / 180.0);
            return v;
        }
        return 0;
    }

    /// <summary>
    /// 所有状态位是否都相同
    /// </summary>
    public static bool AllBitsEqual(System.Collections.BitArray states)
    {
        // An empty array counts as all equal; otherwise each bit is compared with the first.
        if (states.Length == 0)
            return true;
        var data = states[0];
        for (int i = 1; i < states.Length; i++)
        {
            if (states[i] != data)
                return false;
        }
        return true;
    }
}
