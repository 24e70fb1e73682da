/// <summary>
/// Splits each line from TextFileProcessor into consecutive fields of the widths given to
/// AddFieldWidth, then passes the array to the output callback when one is set. Widths must be
/// added before the header is processed, because the array is sized there. A field running past the
/// line end is left empty.
/// </summary>
public sealed class FixedWidthReader : TextFileProcessor {
  private IndexCollection fieldWidths = new IndexCollection();

  public FixedWidthReader() {
  }

  protected override void ProcessHeader() {
    lines = new string[fieldWidths.GetCount()];
    ProcessLine();
  }

  protected override void ProcessLine() {
    int start = 0;
    int len;
    for (int i = 0; i < fieldWidths.GetCount(); i++) {
      len = fieldWidths.Indices[i];
      if (start + len <= currentLine.Length) {
        lines[i] = currentLine.ToString(start, len);
        start += len;
      } else {
        lines[i] = string.Empty;
      }
    }
    if (output != null) {
      output(lines);
    }
  }

  public void AddFieldWidth(int width) {
    fieldWidths.Add(width);
  }
}
