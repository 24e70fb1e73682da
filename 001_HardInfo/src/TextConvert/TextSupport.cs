using System.Runtime.InteropServices;

namespace TextConvert
{
	[ComVisible(false)]
	public sealed class TextSupport
	{
		// CRC32 of each half of the text: the first half in the high 32 bits, the second in the low ones.
		public static ulong GetHashCode(string text)
		{
			Crc32Calculator crc = new Crc32Calculator();
			// Odd lengths give the extra character to the second half: "abc" hashes "a" and "bc".
			int num = text.Length / 2;
			string str = text.Substring(0, num);
			ulong num2 = crc.ComputeString(str);
			str = text.Substring(num);
			ulong num3 = crc.ComputeString(str);
			return (num2 << 32) + num3;
		}
	}
}
