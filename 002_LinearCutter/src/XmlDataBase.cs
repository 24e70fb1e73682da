using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
[ComVisible(false)]
public class XmlDataBase
{
    /// <summary>
    /// An object the caller attaches; it is never written to or read from XML.
    /// </summary>
    private object tag;
    /// <summary>
    /// Static, so one instance serves every object. ReadXml and WriteXml change its decimal
    /// separator, which affects all readers and writers at once.
    /// </summary>
    protected static NumberFormatInfo numberFormat = new CultureInfo(StringResolver.Resolve(-605684945)).NumberFormat;
    protected XmlReader reader;
    protected XmlWriter writer;
    protected virtual void OnReadStarted()
    {
    }
    protected virtual void OnReadCompleted()
    {
    }
    protected virtual void OnWriteStarted()
    {
    }
    protected virtual void OnWriteCompleted()
    {
    }
    /// <summary>
    /// Calls Read before testing, so a reader already on an element moves past it to the next
    /// element start. Returns false when the input runs out.
    /// </summary>
    protected bool ReadToNextElement()
    {
        while (this.reader.Read())
        {
            if (this.reader.NodeType == XmlNodeType.Element)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// A missing attribute becomes the empty string, so callers treat missing and empty alike.
    /// </summary>
    protected string ReadAttribute(string name)
    {
        string text = this.reader.GetAttribute(name);
        if (text == null)
        {
            text = string.Empty;
        }
        return text;
    }
    protected void WriteAttribute(string name, string value)
    {
        this.writer.WriteAttributeString(name, value);
    }
    protected int ReadInt(string name)
    {
        return this.ReadInt(name, 0);
    }
    /// <summary>
    /// Empty or unparsable text returns defaultValue. int.Parse here uses the current culture, not
    /// numberFormat.
    /// </summary>
    protected int ReadInt(string name, int defaultValue)
    {
        string text = this.ReadAttribute(name);
        if (text != string.Empty)
        {
            int result;
            try
            {
                result = int.Parse(text);
            }
            catch
            {
                result = defaultValue;
            }
            return result;
        }
        return defaultValue;
    }
    protected void WriteInt(string name, int value)
    {
        this.WriteAttribute(name, value.ToString());
    }
    protected bool ReadBool(string name)
    {
        return this.ReadBool(name, false);
    }
    /// <summary>
    /// Non-empty text counts as true only on an exact, case-sensitive match with the string
    /// WriteBool writes for true. Any other text gives false, not defaultValue.
    /// </summary>
    protected bool ReadBool(string name, bool defaultValue)
    {
        string text = this.ReadAttribute(name);
        if (text != string.Empty)
        {
            return text == StringResolver.Resolve(-605684525);
        }
        return defaultValue;
    }
    protected void WriteBool(string name, bool value)
    {
        if (value)
        {
            this.WriteAttribute(name, StringResolver.Resolve(-605684525));
            return;
        }
        this.WriteAttribute(name, StringResolver.Resolve(-605687913));
    }
    /// <summary>
    /// There is no default parameter: missing or unparsable text yields 0.0.
    /// </summary>
    protected double ReadDouble(string name)
    {
        string text = this.ReadAttribute(name);
        if (text != string.Empty)
        {
            double result;
            try
            {
                result = double.Parse(text, XmlDataBase.numberFormat);
            }
            catch
            {
                result = 0.0;
            }
            return result;
        }
        return 0.0;
    }
    /// <summary>
    /// The flag lives in a companion attribute named by name plus a resolved suffix, and reads as
    /// false when that attribute is absent.
    /// </summary>
    protected double ReadDouble(string name, ref bool flag)
    {
        flag = this.ReadBool(name + StringResolver.Resolve(-605684517), false);
        return this.ReadDouble(name);
    }
    protected void WriteDouble(string name, double value)
    {
        this.WriteAttribute(name, value.ToString(XmlDataBase.numberFormat));
    }
    protected void WriteDouble(string name, double value, bool flag)
    {
        this.WriteBool(name + StringResolver.Resolve(-605684517), flag);
        this.WriteDouble(name, value);
    }
    /// <summary>
    /// Moves to the next element and reads it as the array. The count attribute sizes the list, and
    /// if the lengths or values attribute is empty the list is emptied. Each length takes two
    /// characters of the lengths string and gives how many characters of the values string form
    /// that item: lengths "0201" with values "127" give 12, then 7.
    /// </summary>
    protected void ReadDoubleArray(string name, DoubleSortableList list)
    {
        this.ReadToNextElement();
        list.SetCount(this.ReadInt(StringResolver.Resolve(-605684529)));
        string text = this.ReadAttribute(StringResolver.Resolve(-605684493));
        string text2 = this.ReadAttribute(StringResolver.Resolve(-605684505));
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text2))
        {
            list.SetCount(0);
            return;
        }
        int i = 0;
        int num = 0;
        while (i < list.GetCount())
        {
            int num2 = int.Parse(text.Substring(i * 2, 2));
            list.Values[i] = double.Parse(text2.Substring(num, num2), XmlDataBase.numberFormat);
            num += num2;
            i++;
        }
    }
    /// <summary>
    /// Float counterpart of ReadDoubleArray, with the same two-character lengths.
    /// </summary>
    protected void ReadSingleArray(string name, FloatArrayList list)
    {
        this.ReadToNextElement();
        list.SetCount(this.ReadInt(StringResolver.Resolve(-605684529)));
        string text = this.ReadAttribute(StringResolver.Resolve(-605684493));
        string text2 = this.ReadAttribute(StringResolver.Resolve(-605684505));
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text2))
        {
            list.SetCount(0);
            return;
        }
        int i = 0;
        int num = 0;
        while (i < list.GetCount())
        {
            int num2 = int.Parse(text.Substring(i * 2, 2));
            list.values[i] = float.Parse(text2.Substring(num, num2), XmlDataBase.numberFormat);
            num += num2;
            i++;
        }
    }
    /// <summary>
    /// Same layout as ReadDoubleArray, but each length is one character: lengths "21" with values
    /// "127" give 12, then 7.
    /// </summary>
    protected void ReadIntArray(string name, IndexCollection list)
    {
        this.ReadToNextElement();
        list.SetCount(this.ReadInt(StringResolver.Resolve(-605684529)));
        string text = this.ReadAttribute(StringResolver.Resolve(-605684493));
        string text2 = this.ReadAttribute(StringResolver.Resolve(-605684505));
        if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(text2))
        {
            list.SetCount(0);
            return;
        }
        int i = 0;
        int num = 0;
        while (i < list.GetCount())
        {
            int num2 = int.Parse(text.Substring(i, 1));
            list.Indices[i] = int.Parse(text2.Substring(num, num2));
            num += num2;
            i++;
        }
    }
    /// <summary>
    /// Writes the count, then puts each value's text length (formatted with a resolved format
    /// string) into one attribute and the text itself into another. The finally closes the element
    /// even when a write throws, keeping the writer's nesting balanced.
    /// </summary>
    protected void WriteDoubleArray(string name, DoubleSortableList list)
    {
        this.writer.WriteStartElement(name);
        try
        {
            this.WriteInt(StringResolver.Resolve(-605684529), list.GetCount());
            StringBuilder stringBuilder = new StringBuilder(list.GetCount() * 2);
            StringBuilder stringBuilder2 = new StringBuilder(list.GetCount());
            for (int i = 0; i < list.GetCount(); i++)
            {
                string text = list.Values[i].ToString(XmlDataBase.numberFormat);
                stringBuilder.Append(text.Length.ToString(StringResolver.Resolve(-605684500)));
                stringBuilder2.Append(text);
            }
            this.WriteAttribute(StringResolver.Resolve(-605684493), stringBuilder.ToString());
            this.WriteAttribute(StringResolver.Resolve(-605684505), stringBuilder2.ToString());
        }
        finally
        {
            this.writer.WriteEndElement();
        }
    }
    /// <summary>
    /// Float counterpart of WriteDoubleArray.
    /// </summary>
    protected void WriteSingleArray(string name, FloatArrayList list)
    {
        this.writer.WriteStartElement(name);
        try
        {
            this.WriteInt(StringResolver.Resolve(-605684529), list.GetCount());
            StringBuilder stringBuilder = new StringBuilder(list.GetCount() * 2);
            StringBuilder stringBuilder2 = new StringBuilder(list.GetCount());
            for (int i = 0; i < list.GetCount(); i++)
            {
                string text = list.values[i].ToString(XmlDataBase.numberFormat);
                stringBuilder.Append(text.Length.ToString(StringResolver.Resolve(-605684500)));
                stringBuilder2.Append(text);
            }
            this.WriteAttribute(StringResolver.Resolve(-605684493), stringBuilder.ToString());
            this.WriteAttribute(StringResolver.Resolve(-605684505), stringBuilder2.ToString());
        }
        finally
        {
            this.writer.WriteEndElement();
        }
    }
    /// <summary>
    /// Lengths here use a different resolved format string than WriteDoubleArray, and ReadIntArray
    /// reads them one character each.
    /// </summary>
    protected void WriteIntArray(string name, IndexCollection list)
    {
        this.writer.WriteStartElement(name);
        try
        {
            this.WriteInt(StringResolver.Resolve(-605684529), list.GetCount());
            StringBuilder stringBuilder = new StringBuilder(list.GetCount());
            StringBuilder stringBuilder2 = new StringBuilder(list.GetCount());
            for (int i = 0; i < list.GetCount(); i++)
            {
                string text = list.Indices[i].ToString();
                stringBuilder.Append(text.Length.ToString(StringResolver.Resolve(-605687913)));
                stringBuilder2.Append(text);
            }
            this.WriteAttribute(StringResolver.Resolve(-605684493), stringBuilder.ToString());
            this.WriteAttribute(StringResolver.Resolve(-605684505), stringBuilder2.ToString());
        }
        finally
        {
            this.writer.WriteEndElement();
        }
    }
    /// <summary>
    /// The child reads from this object's reader, starting at the element after the current
    /// position. An empty name makes the child skip reading entirely.
    /// </summary>
    protected void ReadChild(string name, XmlDataBase child)
    {
        child.ReadXml(this.reader, name);
    }
    /// <summary>
    /// Writes the child as a nested element inside the one currently open.
    /// </summary>
    protected void WriteChild(string name, XmlDataBase child)
    {
        child.WriteXml(this.writer, name);
    }
    /// <summary>
    /// An empty name does nothing and leaves reader unset. Otherwise the reader moves to the next
    /// element start so the hooks can read its attributes, and the two hooks run back to back.
    /// </summary>
    public void ReadXml(XmlReader reader, string name)
    {
        if (name != string.Empty)
        {
            this.reader = reader;
            XmlDataBase.numberFormat.NumberDecimalSeparator = StringResolver.Resolve(-605684589);
            this.ReadToNextElement();
            this.OnReadStarted();
            this.OnReadCompleted();
        }
    }
    /// <summary>
    /// The hooks run between the start and end element. They must write attributes before any child
    /// or array element, since XmlWriter accepts attributes only directly after a start tag.
    /// </summary>
    public void WriteXml(XmlWriter writer, string name)
    {
        if (name != string.Empty)
        {
            this.writer = writer;
            XmlDataBase.numberFormat.NumberDecimalSeparator = StringResolver.Resolve(-605684589);
            writer.WriteStartElement(name);
            this.OnWriteStarted();
            this.OnWriteCompleted();
            this.writer.WriteEndElement();
        }
    }
    public object GetTag()
    {
        return this.tag;
    }
    public void SetTag(object tag)
    {
        this.tag = tag;
    }
}
