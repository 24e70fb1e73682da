/*
 * Decides whether a typed key keeps a text box's contents a plausible number: digits always pass,
 * while the decimal separator, minus, plus and exponent letters are admitted only where they fit a
 * signed decimal with an optional exponent.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;

public sealed class NumericInputValidator
{
	public NumericInputValidator()
	{
	}
	/// <summary>
	/// Treats the key as typed over the last character with no selection; empty text accepts any
	/// key.
	/// </summary>
	public static bool IsValidInput(string text, char key)
	{
		if (text.Length == 0)
			return true;
		else
			return IsValidEdit(text, key, text.Length - 1, 0);
	}
	public static bool IsValidEdit(string text, char key, int position, int selectionLength)
	{
		if (key == (char)System.Windows.Forms.Keys.Back)
			return true;
		string remaining;
		if (selectionLength > 0)
			remaining = text.Remove(position, selectionLength);
		else
			remaining = text;
		if (remaining.Length == 0)
			return Char.IsDigit(key);
		if (position >= remaining.Length)
			position = remaining.Length - 1;
		// Indices 10 to 14 hold filler that the checks below overwrite with the separator, signs
		// or exponent letters, so the final loop matches only what those checks enabled.
		char[] allowed = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '0', '0', '0', '0' };
		int exponentPos, minusPos, index, signPos;
		char decimalSeparator;
		string digits = "0123456789";
		exponentPos = remaining.ToLower().IndexOf('e');
		int plusPos = remaining.IndexOf('+');
		if (remaining[0] == '-')
			signPos = 0;
		else
			signPos = -1;
		if (signPos > -1)
			minusPos = remaining.IndexOf('-', 1);
		else
			minusPos = remaining.IndexOf('-');
		char current = remaining[position];
		Boolean atEnd = (position == remaining.Length - 1);
		decimalSeparator = '.';
		if (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Length > 0)
			decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
		// Example: "12" with '.' at position 1, where the culture's separator is '.': there is no
		// separator yet, '2' is a digit and there is no exponent, so '.' is allowed.
		if (remaining.IndexOf(decimalSeparator) == -1 && digits.IndexOf(current) >= 0)
		{
			if (exponentPos > position || exponentPos == -1)
				allowed[10] = decimalSeparator;
		}
		// && binds tighter than ||, so a minus passes at position 0 when there is no leading
		// minus, or at or just after the exponent letter when no other minus or plus exists.
		if (signPos == -1 && position == 0 || minusPos == -1 && (position == exponentPos + 1 || (position == exponentPos && atEnd != false)) && plusPos == -1)
			allowed[11] = '-';
		if (plusPos == -1)
		{
			if (position == exponentPos + 1 || (position == exponentPos && atEnd != false))
			{
				if (minusPos == -1)
					allowed[12] = '+';
			}
		}
		if (exponentPos == -1)
		{
			if (position == minusPos || digits.IndexOf(current) >= 0)
			{
				allowed[13] = 'e';
				allowed[14] = 'E';
			}
		}
		for (index = 0; index < allowed.Length; index++)
		{
			if (key == allowed[index])
				return true;
		}
		return false;
	}
}
