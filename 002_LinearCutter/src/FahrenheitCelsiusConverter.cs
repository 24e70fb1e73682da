/// <summary>
/// Converts values given in the Fahrenheit scale into the Celsius scale.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class FahrenheitCelsiusConverter : Transform
{
    public FahrenheitCelsiusConverter() : base("°F", "Degrees Fahrenheit")
    {
    }

    /// <summary>
    /// Converts a given Fahrenheit value to the Celsius representation
    /// </summary>
    public override double Forward(double f)
    {
        // Subtracting 32 before scaling matters: 212 gives (212 - 32) * 5 / 9 = 100.
        return (f - 32d) * 5d / 9d;
    }

    /// <summary>
    /// Converts a given Celsius value to the Fahrenheit representation
    /// </summary>
    public override double Inverse(double c)
    {
        // Exact inverse of Forward: 100 * 9 / 5 + 32 = 212.
        return c * 9d / 5d + 32d;
    }
}
