/*
 * Turns bytes into uppercase hexadecimal text, optionally with a dash after every fourth digit. It
 * also parses hexadecimal text back into bytes and reports how many byte pairs could not be
 * stored.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

[ComVisible(false)]
public sealed class HexConverter
{
	public static string ToHex(byte[] data, bool grouped)
	{
		char[] array = new char[]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
		};
		StringBuilder stringBuilder = new StringBuilder(data.Length * 2);
		// Setting Length fills the builder with placeholder characters, so the loop can write each
		// position by index.
		stringBuilder.Length = data.Length * 2;
		for (int b = 0; b < data.Length; b++)
		{
			// High nibble first, then low: the byte 0x3C gives '3' and then 'C'.
			stringBuilder[b * 2] = array[data[b] >> 4];
			stringBuilder[b * 2 + 1] = array[data[b] & 15];
		}
		if (grouped)
		{
			// Each insert lengthens the text by one, so stepping by 5 puts a dash after every four
			// digits: eight digits become "0123-4567", and four digits get no dash because of the
			// Length - 1 bound.
			for (int i = 4; i < stringBuilder.Length - 1; i += 5)
			{
				stringBuilder.Insert(i, '-');
			}
		}
		return stringBuilder.ToString();
	}

	public static string ToHexFromUlong(ulong value, bool grouped)
	{
		// Byte order follows BitConverter.IsLittleEndian, so on a little-endian machine the least
		// significant byte is written first.
		byte[] bytes = BitConverter.GetBytes(value);
		return HexConverter.ToHex(bytes, grouped);
	}

	public static int ParseHex(string text, out byte[] result)
	{
		// Starts as the number of whole pairs, so a trailing odd character is ignored. Each stored
		// byte lowers it, so the return value counts unstored pairs and 0 means every pair was
		// stored.
		int num = text.Length / 2;
		byte b = Convert.ToByte('0');
		byte b2 = Convert.ToByte('f');
		// Indexed by character code minus '0'; a -1 entry marks an in-range character that is not
		// a digit.
		sbyte[] array = new sbyte[]
		{
			0,
			1,
			2,
			3,
			4,
			5,
			6,
			7,
			8,
			9,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			10,
			11,
			12,
			13,
			14,
			15,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			-1,
			10,
			11,
			12,
			13,
			14,
			15
		};
		result = new byte[num];
		for (int i = 0; i < result.Length; i++)
		{
			byte b3 = Convert.ToByte(text[i * 2]);
			byte b4 = Convert.ToByte(text[i * 2 + 1]);
			// A character outside '0'..'f' ends parsing at once. For "zz11" the first pair stops
			// the loop, 2 is returned and every byte stays zero.
			if (b3 > b2 || b3 < b || b4 > b2 || b4 < b)
			{
				break;
			}
			sbyte b5 = array[(int)(b3 - b)];
			sbyte b6 = array[(int)(b4 - b)];
			// A pair with a -1 entry leaves its byte zero and counts as unstored, but parsing
			// continues with the next pair.
			if (b5 >= 0 && b6 >= 0)
			{
				result[i] = Convert.ToByte((int)(b5 << 4) + b6);
				num--;
			}
		}
		return num;
	}
}
