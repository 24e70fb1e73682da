/*
 * Supplies the licence base class with a product name built from a resolved string, a fixed scale
 * factor of 247 and a resolved product id.
 */
using System;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class StringOption : TrialLicenseBase
{
    public StringOption(bool SetDefault)
        : base(SetDefault)
    {
    }

    protected override string GetProductName()
    {
        string r = string.Empty;
        string s = StringResolver.Resolve(-605699979);
        for (int i = 0; i < s.Length; i++)
        {
            // Each character code is raised by 3 plus its position, so the first is shifted by 3
            // and the second by 4.
            int j = s[i];
            j = j + 3 + i;
            r += Convert.ToChar(j);
        }
        return r;
    }

    protected override int GetScaleFactor()
    {
        return 247;
    }

    protected override string GetProductId()
    {
        return StringResolver.Resolve(-605699996);
    }
}
