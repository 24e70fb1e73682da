/*
 * Chooses which filter judges a typed character p against the current text s. If s plus p contains
 * a quote mark, NumericKeyFilter decides; if s has a space or slash, KeyFilter decides. If s has a
 * decimal mark, NumericInputValidator decides; plain text is accepted when any of the three
 * accepts it. IsValidTextAt applies the same order to an edit at position Idx that removes
 * RemoveCount characters.
 */
using System;

public sealed class InputValidator
{
    public InputValidator()
    {
    }

    private static bool HasSpaceOrSlash(string s)
    {
        return s.IndexOf(' ') != -1 || (s.IndexOf('/') != -1);
    }

    private static bool HasQuote(string s)
    {
        return (Fraction.IndexOfSingleQuote(s) != -1 || (Fraction.IndexOfDoubleQuote(s) != -1));
    }

    private static bool HasDecimalMark(string s)
    {
        // e and E count as decimal marks, so text such as 1e goes only to NumericInputValidator.
        return ((s.IndexOf('.') != -1) || (s.IndexOf(',') != -1) || (s.IndexOf('e') != -1) || (s.IndexOf('E') != -1));
    }

    public static bool IsValidText(string s, char p)
    {
        if (HasQuote(s + p))
        {
            return NumericKeyFilter.IsValidKeystroke(s, p);
        }
        else if (HasSpaceOrSlash(s))
        {
            return KeyFilter.IsAllowedKey(s, p);
        }
        else if (HasDecimalMark(s))
        {
            return NumericInputValidator.IsValidInput(s, p);
        }
        else
        {
            // Example: typing / after 3 matches none of the checks above, so it passes if any of
            // the three filters allows it.
            return ( NumericInputValidator.IsValidInput(s, p) || NumericKeyFilter.IsValidKeystroke(s, p) || KeyFilter.IsAllowedKey(s, p) );
        }
    }

    public static bool IsValidTextAt(string s, char p, int Idx, int RemoveCount)
    {
        if (HasQuote(s + p))
        {
            return NumericKeyFilter.IsValidEdit(s, p, Idx, RemoveCount);
        }
        else if (HasSpaceOrSlash(s))
        {
            return KeyFilter.IsAllowedKeyAt(s, p, Idx, RemoveCount);
        }
        else if (HasDecimalMark(s))
        {
            return NumericInputValidator.IsValidEdit(s, p, Idx, RemoveCount);
        }
        else
        {
            return ( NumericInputValidator.IsValidEdit(s, p, Idx, RemoveCount) || NumericKeyFilter.IsValidEdit(s, p, Idx, RemoveCount) || KeyFilter.IsAllowedKeyAt(s, p, Idx, RemoveCount) );
        }
    }
}
