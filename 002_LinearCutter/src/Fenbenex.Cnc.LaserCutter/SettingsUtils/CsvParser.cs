public sealed class CsvParser : TextFileProcessor
{
    public CsvParser() : base() { }

    private char fieldSeparatorCharacter = ',';
    private char fieldSeparatorEscapeCharacter = '"';

    protected override void ProcessHeader()
    {
        bool str = false;
        int fieldCnt = 1;
        for (int i = 0; i < currentLine.Length; i++)
        {
            if (!str && currentLine[i] == fieldSeparatorCharacter)
                fieldCnt++;
            else if (currentLine[i] == fieldSeparatorEscapeCharacter)
                str = !str;
        }

        lines = new string[fieldCnt];
        ProcessLine();
    }
    protected override void ProcessLine()
    {
        int i, j, idx, len;
        bool str = false;

        idx = 0;
        j = 0;
        len = 0;

        for (int k = 0; k < lines.Length; k++)
            lines[k] = string.Empty;

        for (i = 0; i < currentLine.Length; i++)
        {
            if (currentLine[i] == fieldSeparatorEscapeCharacter)
            {
                if (!str)
                    j = i + 1;

                str = !str;
            }
            else if (!str && currentLine[i] == fieldSeparatorCharacter)
            {
                if (idx < lines.Length)
                {
                    lines[idx] = currentLine.ToString(j, len);
                    idx++;
                }
                j = i + 1;
                len = 0;
            }
            else
            {
                len++;
            }
        }

        if (len > 0 && idx < lines.Length)
            lines[idx] = currentLine.ToString(j, len);

        if (output != null)
            output(lines);
    }

    public char GetSeparator()
    {
        return fieldSeparatorCharacter;
    }
    public void SetSeparator(char value)
    {
        fieldSeparatorCharacter = value;
    }
    public char GetQuote()
    {
        return fieldSeparatorEscapeCharacter;
    }
    public void SetQuote(char value)
    {
        fieldSeparatorEscapeCharacter = value;
    }
}
