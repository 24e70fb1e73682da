/*
 * Decides whether a character may be typed into text made of an optional minus, digits, one space,
 * digits, a slash and digits. IsAllowedKeyAt applies the pending removal first. It then builds the
 * list of allowed characters: digits always, and a space, minus or slash only where their position
 * rules hold.
 */
using System;
using System.Collections.Generic;

public sealed class KeyFilter
{
    public KeyFilter()
        : base()
    {
    }

    public static bool IsAllowedKey(string s, char p)
    {
        // Empty text accepts any character.
        if (s.Length == 0)
            return true;
        return IsAllowedKeyAt(s, p, s.Length - 1, 0);
    }
    public static bool IsAllowedKeyAt(string s, char p, int pos, int RemoveCount)
    {
        if (p == '\b')
            return true;
        string ss;

        if (RemoveCount > 0)
            ss = s.Remove(pos, RemoveCount);
        else
            ss = s;

        if (ss.Length == 0)
            return Char.IsDigit(p);

        if (pos >= ss.Length)
            pos = ss.Length - 1;

        char c = ss[pos];

        int l = ss.Length;
        int minusPos;
        // The last three slots start as duplicate '0' filler, so a slot that no rule fills adds no
        // extra character.
        char[] xdop = new Char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '0', '0' };
        int spacePos = ss.IndexOf(' ');

        if (ss[0] == '-')
            minusPos = 0;
        else
            minusPos = -1;

        int slashPos = ss.IndexOf('/');

        // Example: in 3 1 at position 2, a slash is allowed because no slash exists yet and the
        // position follows the space. A second space is refused.
        if (spacePos == -1)
        {
            if (slashPos == -1 || slashPos > pos)
            {
                if (pos > 0 || ss.Length == 1)
                {
                    if (minusPos == -1 || pos > minusPos)
                        xdop[10] = ' ';
                }
            }
        }

        if (minusPos == -1 && pos == 0)
            xdop[11] = '-';

        if (slashPos == -1)
        {
            if (minusPos == -1 || pos > minusPos)
            {
                if (spacePos == -1 || pos > spacePos)
                    xdop[12] = '/';
            }
        }

        for (int i = 0; i < xdop.Length; i++)
            if (p == xdop[i])
                return true;
        return false;
    }
}
