// StringResolver: the string table the decompiled code reads its literals from
// (the table itself is generated into StringTable.cs by /work/tools/gen_strings.py).
public static partial class StringResolver
{
	public static string Resolve(int key)
	{
		return table[key];
	}
}
