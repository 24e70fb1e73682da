/*
 * Stores samples as five parallel lists: x, y, width, height and tag. Every add appends to all
 * five, so one index addresses one sample across them. AddPoint records a sample with zero size
 * and a zero tag. The Try methods return false with zeroed outputs when the index is at or past
 * the count.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class SampleSeries
{
    private DoubleSortableList xValues = new DoubleSortableList();

    private DoubleSortableList yValues = new DoubleSortableList();

    private DoubleSortableList widthValues = new DoubleSortableList();

    private DoubleSortableList heightValues = new DoubleSortableList();

    private IndexCollection tags = new IndexCollection();

    public SampleSeries()
    {
    }

    public void Reset()
    {
        xValues.Clear();
        yValues.Clear();
        widthValues.Clear();
        heightValues.Clear();
        tags.Clear();
    }

    public void AddSample(double x, double y, double width, double height, int tag)
    {
        xValues.Add(x);
        yValues.Add(y);
        widthValues.Add(width);
        heightValues.Add(height);
        tags.Add(tag);
    }

    public void AddPoint(double x, double y)
    {
        xValues.Add(x);
        yValues.Add(y);
        widthValues.Add(0.0);
        heightValues.Add(0.0);
        tags.Add(0);
    }

    /// <summary>
    /// The count is read from the x list, which matches the others because adds and Reset always
    /// touch all five together.
    /// </summary>
    public int GetCount()
    {
        return xValues.GetCount();
    }

    /// <summary>
    /// With 3 samples, index 3 returns false and leaves every output at zero.
    /// </summary>
    public bool TryGetSample(int index, out double x, out double y, out double width, out double height, out int tag)
    {
        x = 0.0;
        y = 0.0;
        width = 0.0;
        height = 0.0;
        tag = 0;
        if (index >= GetCount())
        {
            return false;
        }
        x = xValues[index];
        y = yValues[index];
        width = widthValues[index];
        height = heightValues[index];
        tag = tags[index];
        return true;
    }

    public bool TryGetPoint(int index, out double x, out double y)
    {
        x = 0.0;
        y = 0.0;
        if (index >= GetCount())
        {
            return false;
        }
        x = xValues[index];
        y = yValues[index];
        return true;
    }
}
