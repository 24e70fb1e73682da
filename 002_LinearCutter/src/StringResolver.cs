// StringResolver: the string table the decompiled code reads its literals from
// (the table itself, one entry per key in the order the code first uses them, is in StringTable.cs).
public static partial class StringResolver
{
	public static string Resolve(int key)
	{
		return table[key];
	}
}
