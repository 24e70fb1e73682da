/*
 * Callback type whose handler can set a bool flag back to its caller.
 */
namespace CommonLib
{
    public delegate void OnCalcState(ref bool aStop);
}
