/// <summary>
/// Scales values by 5/4 forward and by 4/5 back, so 8 maps to 10 and back to 8.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class JustTuning : Transform
{
    public JustTuning()
        : base(StringResolver.Resolve(-605684900), StringResolver.Resolve(-605684927))
    {
    }
    public override double Forward(double value)
    {
        return value * 5d / 4d;
    }

    public override double Inverse(double value)
    {
        return value * 4d / 5d;
    }
}
