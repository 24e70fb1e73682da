/// <summary>
/// NumericKeyFilter decides whether a typed character may go into a number written with digits, an
/// optional leading minus, a space, a slash, a single quote and a double quote. For each separator
/// it checks where that separator may stand relative to the caret and to the separators already
/// present. For example, at the end of "12" it accepts digits, space, '/', a single quote and a
/// double quote, but not '-'.
/// </summary>
public sealed class NumericKeyFilter
{
	public NumericKeyFilter()
	{
	}

	public static bool IsValidKeystroke(string str, char ch)
	{
		if (str.Length == 0)
		{
			return char.IsDigit(ch);
		}

		return IsValidEdit(str, ch, str.Length - 1, 0);
	}

	public static bool IsValidEdit(string str, char ch, int selStart, int selLength)
	{
		if (ch == '\b')
		{
			return true;
		}

		string text;
		if (selLength > 0)
		{
			text = str.Remove(selStart, selLength);
		}
		else
		{
			text = str;
		}

		if (text.Length == 0)
		{
			return char.IsDigit(ch);
		}

		if (selStart >= text.Length)
		{
			selStart = text.Length - 1;
		}

		char c = text[selStart];
		char[] array = new char[15] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',
			'0', '0', '0', '0', '0' };
		bool flag = selStart == text.Length - 1;
		int num = text.IndexOf(' ');
		int num2 = text.LastIndexOf(' ');
		if (num == num2)
		{
			num2 = -1;
		}

		int num3 = Fraction.IndexOfSingleQuote(text);
		int num4 = Fraction.IndexOfDoubleQuote(text);
		int num5;
		if (text[0] == '-')
		{
			num5 = 0;
		}
		else
		{
			num5 = -1;
		}

		int num6 = text.IndexOf('/');
		if (num3 == -1 && (num6 == -1 || num6 > selStart) && (num == -1 || selStart <= num) && (selStart > 0 || text.Length == 1) && (num5 == -1 || selStart > num5))
		{
			array[13] = '\'';
		}

		if (num4 == -1 && flag)
		{
			array[14] = '"';
		}

		if ((num == -1 || num2 == -1) && (selStart > 0 || text.Length == 1) && (num6 == -1 || selStart < num6) && (num3 == -1 || selStart >= num3) && (num4 == -1 || selStart < num4) && (num2 == -1 || selStart > num) && (num5 == -1 || selStart > num5))
		{
			array[10] = ' ';
		}

		if (num5 == -1 && selStart == 0)
		{
			array[11] = '-';
		}

		if (num6 == -1 && (num5 == -1 || selStart > num5) && (num3 == -1 || selStart > num3) && (num4 == -1 || selStart < num4) && (num2 == -1 || selStart > num2) && (num == -1 || selStart > num))
		{
			array[12] = '/';
		}

		for (int i = 0; i < array.Length; i++)
		{
			if (ch == array[i])
			{
				return true;
			}
		}

		return false;
	}
}
