/*
 * Builds a string array in the order an index collection gives, applies such an order to a list in
 * place, and derives a non-negative long from a text hash.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class ArrayHelpers
{
	public static string[] Reorder(string[] values, IndexCollection order)
	{
		// The length comes from the order's count, so indices may repeat or leave values out.
		string[] array = new string[order.GetCount()];
		for (int i = 0; i < order.GetCount(); i++)
		{
			array[i] = values[order[i]];
		}
		return array;
	}

	public static void PermuteList(List<string> values, IndexCollection order)
	{
		// Every value is buffered before any write, so later reads never see slots already
		// overwritten; the order must hold at least values.Count indices.
		string[] array = new string[order.GetCount()];
		for (int i = 0; i < order.GetCount(); i++)
		{
			array[i] = values[order[i]];
		}
		for (int j = 0; j < values.Count; j++)
		{
			values[j] = array[j];
		}
	}

	public static long ParseSignedHex(string text)
	{
		// Shifting the unsigned hash right by one clears its top bit, so the cast to long is never
		// negative.
		ulong num = TextConvert.TextSupport.GetHashCode(text) >> 1;
		return (long)num;
	}
}
