using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class ArrayHelpers
{
	public static string[] Reorder(string[] values, IndexCollection order)
	{
		string[] array = new string[order.GetCount()];
		for (int i = 0; i < order.GetCount(); i++)
		{
			array[i] = values[order[i]];
		}
		return array;
	}

	public static void Reorder(List<string> values, IndexCollection order)
	{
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

	public static ulong ParseUnsignedHex(string text)
	{
		Crc32Calculator crc = new Crc32Calculator();
		int num = text.Length / 2;
		string str = text.Substring(0, num);
		ulong num2 = crc.ComputeString(str);
		str = text.Substring(num);
		ulong num3 = crc.ComputeString(str);
		return (num2 << 32) + num3;
	}

	public static long ParseSignedHex(string text)
	{
		ulong num = ArrayHelpers.ParseUnsignedHex(text) >> 1;
		return (long)num;
	}
}
