/// <summary>
/// Splits delimited text lines into fields, where quoted sections may contain the separator.
/// ProcessHeader sizes the reusable lines array from the first line's field count and then parses
/// that line like any other. ProcessLine fills the array for each line and passes it to output when
/// one is set, so the header row is delivered too and every later line is fitted to the header's
/// field count.
/// </summary>
public sealed class CsvParser : TextFileProcessor
{
    public CsvParser() : base() { }

    private char fieldSeparatorCharacter = ',';
    private char fieldSeparatorEscapeCharacter = '"';

    protected override void ProcessHeader()
    {
        bool str = false;
        int fieldCnt = 1;
        // Counts only separators outside quotes. For a,"b,c",d the comma inside the quotes is
        // skipped, which gives 3 fields.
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
        System.Text.StringBuilder field = new System.Text.StringBuilder();

        idx = 0;
        j = 0;
        len = 0;

        // The same array is refilled for every line, so slots this line does not reach hold
        // string.Empty rather than the previous line's value.
        for (int k = 0; k < lines.Length; k++)
            lines[k] = string.Empty;

        for (i = 0; i < currentLine.Length; i++)
        {
            if (currentLine[i] == fieldSeparatorEscapeCharacter)
            {
                // Inside quotes, a doubled quote character yields one literal quote, so "x""y"
                // becomes x"y.
                if (str && i + 1 < currentLine.Length && currentLine[i + 1] == fieldSeparatorEscapeCharacter)
                {
                    field.Append(fieldSeparatorEscapeCharacter);
                    len++;
                    i++;
                    continue;
                }
                if (!str)
                    j = i + 1;

                str = !str;
            }
            else if (!str && currentLine[i] == fieldSeparatorCharacter)
            {
                // Fields beyond the header's count are dropped.
                if (idx < lines.Length)
                {
                    lines[idx] = field.ToString();
                    idx++;
                }
                j = i + 1;
                len = 0;
                field.Length = 0;
            }
            else
            {
                field.Append(currentLine[i]);
                len++;
            }
        }

        // An empty last field is not stored, because its slot was already cleared to empty.
        if (len > 0 && idx < lines.Length)
            lines[idx] = field.ToString();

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
