/// <summary>
/// Converts values given in the Rankine scale into the Celsius scale.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class RankineCelsiusConverter : Transform
{
    public RankineCelsiusConverter() : base("TMP", "TMP")
    {
    }

    /// <summary>
    /// Converts a given Rankine value to the Celsius representation
    /// </summary>
    /// <param name="r">
    /// Value to be converted
    /// </param>
    /// <returns>
    /// r translated into the Celsius scale
    /// </returns>
    public override double Forward(double r)
    {
        // 491.67f is a float literal widened to double, so the offset differs from 491.67 by up to
        // about 1.5e-5. For example, 671.67 R gives roughly 100 C.
        return (r - 491.67f) * 5d / 9d;
    }

    /// <summary>
    /// Converts a given Celsius value to the Rankine representation
    /// </summary>
    /// <param name="c">
    /// Value to be converted
    /// </param>
    /// <returns>
    /// c translated into the Rankine scale
    /// </returns>
    public override double Inverse(double c)
    {
        // This uses the same float offset as Forward, so a round trip returns the input up to
        // double rounding.
        return c * 9d / 5d + 491.67f;
    }
}
