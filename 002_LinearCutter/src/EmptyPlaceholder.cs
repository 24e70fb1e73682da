/*
 * Declares an empty sealed class with no fields or methods.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class EmptyPlaceholder
{
}
