/*
 * Holds general helpers: a registry that forwards coded values to named observers, a byte array
 * with sort, permute and copy hooks, a chart control that draws scaled X and Y rulers with ticks,
 * labels and grid lines, a line-by-line text file reader, a collection of branch nodes whose
 * drawable segments are gathered into a cached result set, an XML-backed width/height pair and a
 * multiply/divide unit converter. In the chart control, UpdateLayout must run before Render,
 * because Render recomputes ticks only when UpdateLayout has flagged a change of scale.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

/// <summary>
/// Keeps observers keyed by the name each one reports through IRangeAccessor, so a value can go to
/// all of them or to one by name.
/// </summary>
[ComVisible(false)]
public sealed class ObserverRegistry
{
private Hashtable observers = new Hashtable();
    public ObserverRegistry() : base()
    {
    }

    public  void ClearAll()
    {
        this.observers.Clear();
    }
    
    /// <summary>
    /// Objects that do not implement IRangeAccessor are ignored without error. A second observer
    /// with a name already present is dropped, and the first registration stays in place.
    /// </summary>
    public  void Register(object observer)
    {
        IRangeAccessor accessor = observer as IRangeAccessor;
        if (accessor != null)
        {
            string key = accessor.GetName();
            if (!this.observers.ContainsKey(key))
            {
                this.observers.Add(key, observer);
            }
        }
    }
    /// <summary>
    /// Hashtable.Remove does nothing when the key is absent, so unregistering an unknown name is
    /// harmless.
    /// </summary>
    public  void Unregister(string key)
    {
        this.observers.Remove(key);
    }
    
    public  void Notify(int code, object value)
    {
        foreach (IRangeAccessor accessor in this.observers.Values)
        {
            accessor.WriteValue(code, value);
        }
    }
    
    /// <summary>
    /// An empty key means broadcast to every observer. For any other key the Hashtable indexer
    /// yields null when the name is missing, so an unknown name sends nothing.
    /// </summary>
    public  void Notify(string key, int code, object value)
    {
        if (key == string.Empty)
        {
            this.Notify(code, value);
        }
        else
        {
            IRangeAccessor accessor = (IRangeAccessor)this.observers[key];
            if (accessor != null)
            {
                accessor.WriteValue(code, value);
            }
        }
    }
}
/// <summary>
/// Byte storage for the sortable array base class, which calls these overrides to resize, compare,
/// move and copy items by index.
/// </summary>
[ComVisible(false)]
public sealed class ByteVector : SortableArrayBase
{
public System.Byte[] Data;
    public ByteVector() : base()
    {
    }

    /// <summary>
    /// Keeps the first min(old length, newCapacity) bytes and drops the rest. Growing from 4 to 8
    /// keeps all 4 bytes, while shrinking from 8 to 3 keeps bytes 0 to 2. When oldCount is 0 a
    /// fresh zeroed array is made without copying.
    /// </summary>
    protected  override void Resize(int oldCount, int newCapacity)
    {
        if (oldCount > 0)
        {
            int length = this.Data.Length;
            byte[] copy = new byte[length];
            for (int i = 0; i < length; i++)
            {
                copy[i] = this.Data[i];
            }
            this.Data = new byte[newCapacity];
            if (length > newCapacity)
            {
                length = newCapacity;
            }
            for (int j = 0; j < length; j++)
            {
                this.Data[j] = copy[j];
            }
        }
        else
        {
            this.Data = new byte[newCapacity];
        }
    }
    
    /// <summary>
    /// Converts each supported source type element by element through a byte cast. Source types not
    /// listed leave Data unchanged. Data must already hold at least source.GetCount() items.
    /// </summary>
    protected  override void CopyFrom(SortableArrayBase source)
    {
        int i, j, k, m, n;
        PointCollection pointSource;
        if (source is ByteVector)
        {
            ByteVector byteSource = (ByteVector)source;
            for (i = 0; i < source.GetCount(); i++)
            {
                this.Data[i] = byteSource.Data[i];
            }
        }
        else if (source is IndexCollection)
        {
            IndexCollection indexSource = (IndexCollection)source;
            for (j = 0; j < source.GetCount(); j++)
            {
                this.Data[j] = (byte)indexSource.Indices[j];
            }
        }
        else if (source is FloatArrayList)
        {
            FloatArrayList floatSource = (FloatArrayList)source;
            for (k = 0; k < source.GetCount(); k++)
            {
                this.Data[k] = (byte)floatSource.values[k];
            }
        }
        else if (source is DoubleSortableList)
        {
            DoubleSortableList doubleSource = (DoubleSortableList)source;
            for (m = 0; m < source.GetCount(); m++)
            {
                this.Data[m] = (byte)doubleSource.Values[m];
            }
        }
        else if (source is PointCollection)
        {
            pointSource = (PointCollection)source;
            for (n = 0; n < source.GetCount(); n++)
            {
                this.Data[n] = (byte)pointSource.GetValue(pointSource.Points[n]);
            }
        }
    }
    
    /// <summary>
    /// Same conversions as CopyFrom, but item i is read from source position order.Indices[i]. With
    /// source {10,20,30} and order {2,0,1}, the result is {30,10,20}.
    /// </summary>
    protected  override void CopyPermuted(SortableArrayBase source, IndexCollection order)
    {
        int i, j, k, m, n;
        PointCollection pointSource;
        if (source is ByteVector)
        {
            ByteVector byteSource = (ByteVector)source;
            for (i = 0; i < source.GetCount(); i++)
            {
                this.Data[i] = byteSource.Data[order.Indices[i]];
            }
        }
        else if (source is IndexCollection)
        {
            IndexCollection indexSource = (IndexCollection)source;
            for (j = 0; j < source.GetCount(); j++)
            {
                this.Data[j] = (byte)indexSource.Indices[order.Indices[j]];
            }
        }
        else if (source is FloatArrayList)
        {
            FloatArrayList floatSource = (FloatArrayList)source;
            for (k = 0; k < source.GetCount(); k++)
            {
                this.Data[k] = (byte)floatSource.values[order.Indices[k]];
            }
        }
        else if (source is DoubleSortableList)
        {
            DoubleSortableList doubleSource = (DoubleSortableList)source;
            for (m = 0; m < source.GetCount(); m++)
            {
                this.Data[m] = (byte)doubleSource.Values[order.Indices[m]];
            }
        }
        else if (source is PointCollection)
        {
            pointSource = (PointCollection)source;
            for (n = 0; n < source.GetCount(); n++)
            {
                this.Data[n] = (byte)pointSource.GetValue(pointSource.Points[order.Indices[n]]);
            }
        }
    }
    
    /// <summary>
    /// Both bytes lie in 0..255, so the difference lies in -255..255 and cannot overflow. A
    /// negative result means first sorts before second.
    /// </summary>
    protected  override int CompareItems(int first, int second)
    {
        return this.Data[first] - this.Data[second];
    }
    
    /// <summary>
    /// Copies back to front when moving right and front to back when moving left. This way
    /// overlapping ranges are not overwritten before they are read, as with memmove.
    /// </summary>
    protected  override void MoveItems(int from, int to, int count)
    {
        if (from != to)
        {
            if (from < to)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    this.Data[to + i] = this.Data[from + i];
                }
            }
            else
            {
                for (int j = 0; j < count; j++)
                {
                    this.Data[to + j] = this.Data[from + j];
                }
            }
        }
    }
    
    /// <summary>
    /// The source is cast to ByteVector, so any other type throws InvalidCastException. Set bits
    /// pack their bytes to the front in order, and this vector must have room for the number of set
    /// bits.
    /// </summary>
    protected  override void CopySelected(SortableArrayBase source, BitArray selection)
    {
        int target;
        ByteVector byteSource = (ByteVector)source;
        target = 0;
        for (int i = 0; i < byteSource.GetCount(); i++)
        {
            if (selection[i])
            {
                this.Data[target] = byteSource.Data[i];
                target++;
            }
        }
    }
    
    /// <summary>
    /// Each slot gets its own index cast to byte, so with more than 256 items the values wrap:
    /// index 256 holds 0.
    /// </summary>
    public  void FillIdentity(int count)
    {
        this.SetCount(count);
        for (int i = 0; i < this.GetCount(); i++)
        {
            this.Data[i] = (byte)i;
        }
    }
    
    public  override void Swap(int first, int second)
    {
        byte temp = this.Data[second];
        this.Data[second] = this.Data[first];
        this.Data[first] = temp;
    }
    
    /// <summary>
    /// Grows only when full, then writes at Count and returns the slot used. On an empty vector the
    /// first Append returns 0.
    /// </summary>
    public  int Append(byte value)
    {
        if (this.Count == this.Capacity)
        {
            this.Grow();
        }
        this.Data[this.Count] = value;
        int index = this.Count;
        this.Count++;
        return index;
    }
    
    /// <summary>
    /// Shifts every later byte one slot left over the removed one, then shrinks the count by one.
    /// </summary>
    public  override void RemoveAt(int index)
    {
        for (int i = index + 1; i < this.GetCount(); i++)
        {
            this.Data[i - 1] = this.Data[i];
        }
        this.SetCount(this.GetCount() - 1);
    }
    
    /// <summary>
    /// Gathers from a snapshot so that reads are not disturbed by earlier writes: new[i] =
    /// old[order[i]]. With {5,6,7} and order {1,2,0}, the result is {6,7,5}.
    /// </summary>
    public  override void Permute(IndexCollection order)
    {
        order.GetCount();
        byte[] copy = new byte[this.GetCount()];
        int i = 0;
        while (i < this.GetCount())
        {
            copy[i] = this.Data[i];
            i++;
        }
        i = 0;
        while (i < this.GetCount())
        {
            this.Data[i] = copy[order.Indices[i]];
            i++;
        }
    }
    
    /// <summary>
    /// Raises the count first so there is room, then shifts bytes from index onward one slot right
    /// before writing the value.
    /// </summary>
    public  void Insert(int index, byte value)
    {
        this.SetCount(this.GetCount() + 1);
        for (int i = this.GetCount() - 1; i >= index + 1; i--)
        {
            this.Data[i] = this.Data[i - 1];
        }
        this.Data[index] = value;
    }
    public  byte this[int index]
    {
        get
        {
            return this.Data[index];
        }
        set
        {
            this.Data[index] = value;
        }
    }
}
/// <summary>
/// Draws rulers along the top and left of the view's viewport, with major ticks, minor ticks,
/// optional grid lines and numeric labels.
/// </summary>
public sealed class GridChartControl : ChartControl
{
/// <summary>
/// Created lazily in EnsureFonts and disposed by ReleaseFonts. The vertical font draws the Y labels
/// and the horizontal font draws the X labels.
/// </summary>
private FontHandle verticalFont;
private FontHandle horizontalFont;
private TextMeasurer textMeasurer;
private NativeGdi.PenStyle gridPenStyle;
/// <summary>
/// Set by UpdateLayout and read by Render to decide whether tick steps and minor spacing must be
/// recomputed.
/// </summary>
private bool scaleChanged;
private int xMinorSpacing;
private int yMinorSpacing;
private double xStep;
private double yStep;
private int xMinorCount;
private int yMinorCount;
private string fontName = "E,HK,Ch=M";
private int fontSize = 8;
/// <summary>
/// -1 means the label size is unmeasured. CalculateTicks measures it again, and UpdateLayout resets
/// it to -1 when the zoom changes.
/// </summary>
private int xLabelWidth = -1;
private int yLabelHeight = -1;
private bool showGrid = true;
private Color gridColor = Color.LightGray;
/// <summary>
/// Set to values no real zoom or minimum should almost equal, so the first UpdateLayout normally
/// counts as a change.
/// </summary>
private double lastScale = -1.0;
private double lastYMin = 1E+100;
/// <summary>
/// Per-label cache of measured Y label text widths, indexed by the label's order along the axis. An
/// entry below 1 means unmeasured.
/// </summary>
private IndexCollection labelWidths = new IndexCollection();
    public GridChartControl() : base()
    {
        this.textMeasurer = new TextMeasurer();
    }

    /// <summary>
    /// The text measurer is given the horizontal font only when that font is created, so label
    /// width estimates use the horizontal font.
    /// </summary>
    private void EnsureFonts(nint hdc)
    {
        if (this.verticalFont == null)
        {
            this.verticalFont = new FontHandle(hdc, this.GetFontName(), (float)this.GetFontSize(), 900);
        }
        if (this.horizontalFont == null)
        {
            this.horizontalFont = new FontHandle(hdc, this.GetFontName(), (float)this.GetFontSize(), 0);
            this.textMeasurer.SelectFont(hdc, this.horizontalFont.GetHandle());
        }
    }
    
    /// <summary>
    /// Setting the font name or size calls this, and the next EnsureFonts rebuilds both fonts with
    /// the new settings.
    /// </summary>
    private void ReleaseFonts()
    {
        if (this.verticalFont != null)
        {
            this.verticalFont.Dispose();
            this.verticalFont = null;
        }
        if (this.horizontalFont != null)
        {
            this.horizontalFont.Dispose();
            this.horizontalFont = null;
        }
    }
    
    /// <summary>
    /// Estimates the pixel width of the widest label by measuring a string of nines. Its length is
    /// ceil(max |log10|) of the nonzero bounds plus |decimals|. For min -250, max 1200 and 2
    /// decimals: log10 1200 ≈ 3.08 gives 4 digits, plus 2 makes "999999,", measured and padded by 2
    /// pixels. Both bounds at 0 give just ",".
    /// </summary>
    protected  int MeasureLabelWidth(double min, double max, int decimals)
    {
        int result;
        double digits;
        if (min != 0.0 & max != 0.0)
        {
            digits = Math.Max(Math.Abs(Math.Log10(Math.Abs(min))), Math.Abs(Math.Log10(Math.Abs(max))));
        }
        else if (min != 0.0)
        {
            digits = Math.Abs(Math.Log10(Math.Abs(min)));
        }
        else if (max != 0.0)
        {
            digits = Math.Abs(Math.Log10(Math.Abs(max)));
        }
        else
        {
            digits = 0.0;
        }
        int count = (int)Math.Ceiling(digits);
        count += Math.Abs(decimals);
        StringBuilder stringBuilder = new StringBuilder(count + 1);
        for (int i = 0; i < count; i++)
        {
            stringBuilder.Append('9');
        }
        stringBuilder.Append(',');
        result = this.textMeasurer.MeasureText(stringBuilder.ToString()) + 2;
        return result;
    }
    
    /// <summary>
    /// Uses the same estimate as MeasureLabelWidth, measured with the text measurer's current font.
    /// The result serves as the spacing unit along the Y axis.
    /// </summary>
    protected  int MeasureLabelHeight(double min, double max, int decimals)
    {
        int result;
        double digits;
        if (min != 0.0 & max != 0.0)
        {
            digits = Math.Max(Math.Abs(Math.Log10(Math.Abs(min))), Math.Abs(Math.Log10(Math.Abs(max))));
        }
        else if (min != 0.0)
        {
            digits = Math.Abs(Math.Log10(Math.Abs(min)));
        }
        else if (max != 0.0)
        {
            digits = Math.Abs(Math.Log10(Math.Abs(max)));
        }
        else
        {
            digits = 0.0;
        }
        int count = (int)Math.Ceiling(digits);
        count += Math.Abs(decimals);
        StringBuilder stringBuilder = new StringBuilder(count + 1);
        for (int i = 0; i < count; i++)
        {
            stringBuilder.Append('9');
        }
        stringBuilder.Append(',');
        result = this.textMeasurer.MeasureText(stringBuilder.ToString()) + 2;
        return result;
    }
    
    /// <summary>
    /// Starts from as many ticks as fit when each label gets 1.5 times its size: 600 pixels with
    /// 40-pixel labels gives 10. The raw step is range/count, passed through NiceTickStep. If more
    /// steps then fit than that count allows, the step is scaled by a power-of-two factor. The
    /// final count is the whole number of steps that fit in the range.
    /// </summary>
    private void ComputeTicks(double min, double max, int labelSize, int length, ref int count, ref double step)
    {
        count = length / (labelSize + labelSize / 2);
        double range = max - min;
        step = range / count;
        step = MathTools.NiceTickStep(step);
        double fitting = Math.Floor(range / step);
        if (count < fitting)
        {
            double factor = MathTools.NearestPowerOfTwo(fitting / count);
            step *= factor;
            count = (int)Math.Floor(range / step);
        }
        else
        {
            count = (int) fitting;
        }
    }
    
    /// <summary>
    /// Spacing is the rounded pixel distance between minor ticks. Spacing under 4 pixels scores the
    /// worst error (the whole major gap). Otherwise the error is how far divisions × spacing misses
    /// the gap.
    /// </summary>
    private double GetMinorError(double pixels, int divisions, ref int spacing)
    {
        spacing = (int)Math.Round(pixels / divisions);
        double result;
        if (spacing < 4)
        {
            result = pixels;
        }
        else
        {
            result = Math.Abs(pixels - spacing * divisions);
        }
        return result;
    }
    
    /// <summary>
    /// Tries 3, 4, 5 and 10 minor divisions per major step. Because ties use &lt;=, a later
    /// candidate wins on equal error. For a 50-pixel major gap: 3 gives spacing 17 and error 1, 4
    /// gives 12 and error 2, 5 gives 10 and error 0, 10 gives 5 and error 0, so 10 divisions at 5
    /// pixels is chosen.
    /// </summary>
    private void ChooseMinorTicks(double step, ref int spacing, ref int divisions)
    {
        int i;
        int[] array = new int[]
        {
            3,
            4,
            5,
            10
        };
        // Pixel distance between two major ticks: the step in data units times the view's
        // data-to-pixel factor.
        double pixels = this.GetView().GetInverseZoom() * step;
        double bestError = pixels;
        double error = 0.0;
        int candidate = 0;
        for (i = 0; i < array.Length; i++)
        {
            error = this.GetMinorError(pixels, array[i], ref candidate);
            if (error <= bestError)
            {
                spacing = candidate;
                divisions = array[i];
                bestError = error;
            }
        }
    }
    
    /// <summary>
    /// Label sizes are measured from the data bounds and cached. Tick steps are fitted to the
    /// visible axis range and the viewport's width or height.
    /// </summary>
    private void CalculateTicks()
    {
        int count = 1;
        if (this.xLabelWidth == -1)
        {
            this.xLabelWidth = this.MeasureLabelWidth(this.GetXDataMin(), this.GetXDataMax(), this.XDecimals);
        }
        this.ComputeTicks(this.XMin, this.XMax, this.xLabelWidth, this.GetView().GetViewport().Width, ref count, ref this.xStep);
        this.ChooseMinorTicks(this.xStep, ref this.xMinorSpacing, ref this.xMinorCount);
        if (this.yLabelHeight == -1)
        {
            this.yLabelHeight = this.MeasureLabelHeight(this.GetYDataMin(), this.GetYDataMax(), this.YDecimals);
        }
        this.ComputeTicks(this.YMin, this.YMax, this.yLabelHeight, this.GetView().GetViewport().Height, ref count, ref this.yStep);
        this.ChooseMinorTicks(this.yStep, ref this.yMinorSpacing, ref this.yMinorCount);
    }
    
    private void DrawXAxis(nint hdc)
    {
        int halfWidth = this.xLabelWidth / 2;
        int x;
        int top = this.GetView().GetViewport().Top - 6;
        // These two lines give value = R − step·floor((R − XMin)/step), where R comes from
        // RoundToMultiple. So value − XMin lies in [0, step), and the first major tick is at or
        // just above XMin. For XMin 13, step 10 and R 100: floor(8.7) = 8, so value = 20.
        double value = Math.Floor((MathTools.RoundToMultiple(this.XMax - this.XMin, this.xStep) - this.XMin) / this.xStep);
        value = MathTools.RoundToMultiple(this.XMax - this.XMin, this.xStep) - this.xStep * value;
        int labelLeft = this.GetView().GetViewport().Left + halfWidth;
        int labelRight = this.GetView().GetViewport().Right - halfWidth;
        // Only Left and Right are updated per label, so every X label shares the same vertical
        // band, ending one pixel above the tick area.
        NativeGdi.Rect rect = new NativeGdi.Rect(0, -1, 0, top - 1);
        int minorX;
        nint hpen = NativeGdi.CreatePen((int)this.gridPenStyle, 1, NativeGdi.ToColorRef(this.gridColor));
        try
        {
            // Minor ticks before the first major tick are drawn leftward from it and stop at the
            // viewport's left edge.
            x = this.GetView().GetViewport().Left + (int) Math.Round((value - this.XMin) * this.GetView().GetInverseZoom());
            int i = 1;
            while (i < this.xMinorCount)
            {
                minorX = x - i * this.xMinorSpacing;
                if (minorX <= this.GetView().GetViewport().Left)
                {
                    break;
                }
                NativeGdi.DrawLine(hdc, minorX, top + 2, minorX, top + 6);
                i++;
            }
            while (value < this.XMax)
            {
                x = this.GetView().GetViewport().Left + (int) Math.Round((value - this.XMin) * this.GetView().GetInverseZoom());
                NativeGdi.DrawLine(hdc, x, top - 1, x, top + 6);
                i = 1;
                while (i < this.xMinorCount)
                {
                    minorX = x + i * this.xMinorSpacing;
                    NativeGdi.DrawLine(hdc, minorX, top + 2, minorX, top + 6);
                    i++;
                }
                // Skips the grid line at the left edge, where the Y axis line is drawn. The grid
                // pen is selected only for this line, and the previous pen is restored at once so
                // ticks keep the default pen.
                if (this.GetShowGrid() && x > this.GetView().GetViewport().Left)
                {
                    nint oldPen = NativeGdi.SelectObject(hdc, hpen);
                    NativeGdi.DrawLine(hdc, x, top + 6, x, this.GetView().GetViewport().Bottom + this.GetView().GetVerticalPrecision());
                    NativeGdi.SelectObject(hdc, oldPen);
                }
                // A label is drawn only when its full half-width fits inside the viewport on both
                // sides, so edge ticks may have no label.
                if (x >= labelLeft & x < labelRight)
                {
                    rect.Left = x - halfWidth;
                    rect.Right = x + halfWidth;
                    double rounded = MathTools.RoundToPlaces(value, this.XDecimals);
                    string text = rounded.ToString();
                    TextMeasure.DrawText(hdc, text, text.Length, ref rect, 289u);
                }
                value += this.xStep;
            }
        }
        finally
        {
            // The pen is created once per call and deleted in finally, so an exception while
            // drawing does not leak the GDI object.
            NativeGdi.DeleteObject(hpen);
        }
        NativeGdi.DrawLine(hdc, this.GetView().GetViewport().Left, top + 6, this.GetView().GetViewport().Right + this.GetView().GetHorizontalPrecision(), top + 6);
    }
    
    /// <summary>
    /// Grows the cache to hold index and measures the text only on first use after a reset. Later
    /// calls return the cached width even if the text at that index has changed.
    /// </summary>
    private int GetLabelWidth(int index, string text, nint hdc)
    {
        if (this.labelWidths.GetCount() <= index)
        {
            this.labelWidths.SetCount(index + 1);
        }
        if (this.labelWidths.Indices[index] < 1)
        {
            this.labelWidths.Indices[index] = TextMeasure.MeasureWidth(hdc, text);
        }
        return this.labelWidths.Indices[index];
    }
    
    /// <summary>
    /// Zeroes the entries rather than removing them, so each label is measured again on its next
    /// draw.
    /// </summary>
    private void ResetLabelWidths()
    {
        for (int i = 0; i < this.labelWidths.GetCount(); i++)
        {
            this.labelWidths.Indices[i] = 0;
        }
    }
    
    /// <summary>
    /// Mirrors DrawXAxis along the left edge. Y grows downward from the viewport top as the value
    /// increases, and labels use the vertical font.
    /// </summary>
    private void DrawYAxis(nint hdc)
    {
        int halfHeight = this.yLabelHeight / 2;
        int y;
        int left = this.GetView().GetViewport().Left - 6;
        // As in DrawXAxis, the first major value lies in [YMin, YMin + yStep) on the step grid.
        double value = System.Math.Floor((MathTools.RoundToMultiple(this.YMax - this.YMin, this.yStep) - this.YMin) / this.yStep);
        value = MathTools.RoundToMultiple(this.YMax - this.YMin, this.yStep) - this.yStep * value;
        int top = this.GetView().GetViewport().Top + halfHeight;
        int bottom = this.GetView().GetViewport().Bottom - halfHeight;
        int labelIndex = 0;
        NativeGdi.Rect rect = new NativeGdi.Rect(0, 0, left, this.yLabelHeight);
        int minorY;
        nint hpen = NativeGdi.CreatePen((int)this.gridPenStyle, 1, NativeGdi.ToColorRef(this.gridColor));
        try
        {
            y = this.GetView().GetViewport().Top + (int) System.Math.Round((value - this.YMin) * this.GetView().GetInverseZoom());
            int i = 1;
            int halfText;
            while (i < this.yMinorCount)
            {
                minorY = y - i * this.yMinorSpacing;
                if (minorY <= this.GetView().GetViewport().Top)
                {
                    break;
                }
                NativeGdi.DrawLine(hdc, left + 2, minorY, left + 6, minorY);
                i++;
            }
            while (value < this.YMax)
            {
                y = this.GetView().GetViewport().Top + (int) System.Math.Round((value - this.YMin) * this.GetView().GetInverseZoom());
                NativeGdi.DrawLine(hdc, left, y, left + 6, y);
                i = 1;
                while (i < this.yMinorCount)
                {
                    minorY = y + i * this.yMinorSpacing;
                    NativeGdi.DrawLine(hdc, left + 2, minorY, left + 6, minorY);
                    i++;
                }
                if (this.GetShowGrid() && y > this.GetView().GetViewport().Top)
                {
                    nint oldPen = NativeGdi.SelectObject(hdc, hpen);
                    NativeGdi.DrawLine(hdc, left + 6, y, this.GetView().GetViewport().Right + this.GetView().GetHorizontalPrecision(), y);
                    NativeGdi.SelectObject(hdc, oldPen);
                }
                if (y >= top & y < bottom)
                {
                    double rounded = MathTools.RoundToPlaces(value, this.YDecimals);
                    string text = rounded.ToString();
                    // The label is centred on the tick by half its measured text width, because
                    // the rotated text runs along the Y direction. Its start point is placed at
                    // rect.Bottom.
                    halfText = this.GetLabelWidth(labelIndex, text, hdc) / 2;
                    rect.Top = y - halfText;
                    rect.Bottom = y + halfText;
                    TextMeasure.ExtTextOut(hdc, -1, rect.Bottom, 0, System.IntPtr.Zero, text, text.Length, System.IntPtr.Zero);
                    // Counts only drawn labels, so each cached width belongs to the nth visible
                    // label. ResetLabelWidths must run whenever YMin or the zoom moves those
                    // labels.
                    labelIndex++;
                }
                value += this.yStep;
            }
        }
        finally
        {
            NativeGdi.DeleteObject(hpen);
        }
        NativeGdi.DrawLine(hdc, left + 6, this.GetView().GetViewport().Top, left + 6, this.GetView().GetViewport().Bottom + this.GetView().GetVerticalPrecision());
    }
    
    protected  override string GetDisplayName()
    {
        return "GDRules_Ch";
    }
    
    /// <summary>
    /// Compares the zoom with the last one seen. A change invalidates both label sizes, so
    /// CalculateTicks re-measures them. A change of zoom or of YMin clears the per-label width
    /// cache.
    /// </summary>
    public  override void UpdateLayout()
    {
        base.UpdateLayout();
        this.scaleChanged = !MathTools.AlmostEquals(this.lastScale, this.GetView().GetInverseZoom());
        if (this.scaleChanged)
        {
            this.xLabelWidth = -1;
            this.yLabelHeight = -1;
            this.lastScale = this.GetView().GetInverseZoom();
        }
        if (this.scaleChanged | !MathTools.AlmostEquals(this.lastYMin, this.YMin))
        {
            this.ResetLabelWidths();
            this.lastYMin = this.YMin;
        }
    }
    
    /// <summary>
    /// Ticks are recomputed only when UpdateLayout flagged a zoom change. The Y axis is drawn with
    /// the vertical font and the X axis with the horizontal font, and each previous font is
    /// restored in finally.
    /// </summary>
    public  override void Render(nint hdc)
    {
        this.EnsureFonts(hdc);
        NativeGdi.SetTextColor(hdc, NativeGdi.ToColorRef(Color.Black));
        if (this.scaleChanged)
        {
            this.CalculateTicks();
        }
        nint oldFont = NativeGdi.SelectObject(hdc, this.verticalFont.GetHandle());
        try
        {
            this.DrawYAxis(hdc);
        }
        finally
        {
            NativeGdi.SelectObject(hdc, oldFont);
        }
        oldFont = NativeGdi.SelectObject(hdc, this.horizontalFont.GetHandle());
        try
        {
            this.DrawXAxis(hdc);
        }
        finally
        {
            NativeGdi.SelectObject(hdc, oldFont);
        }
    }
    
    public  string GetFontName()
    {
        return this.fontName;
    }
    
    /// <summary>
    /// Releasing the fonts makes the next Render create them again with the new name. The cached
    /// label sizes are not cleared here.
    /// </summary>
    public  void SetFontName(string name)
    {
        this.fontName = name;
        this.ReleaseFonts();
    }
    
    public  int GetFontSize()
    {
        return this.fontSize;
    }
    
    public  void SetFontSize(int size)
    {
        this.fontSize = size;
        this.ReleaseFonts();
    }
    
    public  bool GetShowGrid()
    {
        return this.showGrid;
    }

    public  void SetShowGrid(bool show)
    {
        this.showGrid = show;
    }

}
/// <summary>
/// Reads a text file line by line and hands each line to the subclass through currentLine. The
/// first line goes to ProcessHeader, which by default treats it as an ordinary line.
/// </summary>
public abstract class TextFileProcessor
{
protected string[] lines;
protected StringBuilder currentLine;
public CommandLineHandler output;
    protected abstract void ProcessLine();

    protected TextFileProcessor() : base()
    {
    }

    protected virtual void ProcessHeader()
    {
        this.ProcessLine();
    }
    
    public  void ProcessFile(string path)
    {
        bool isFirst = true;
        // Peek returns -1 at end of stream, so an empty file calls neither hook. The reader is
        // closed in finally even when a hook throws.
        System.IO.StreamReader reader = new System.IO.StreamReader(path);
        try
        {
            while (reader.Peek() >= 0)
            {
                this.currentLine = new StringBuilder(reader.ReadLine());
                if (isFirst)
                {
                    this.ProcessHeader();
                    isFirst = false;
                }
                else
                {
                    this.ProcessLine();
                }
            }
        }
        finally
        {
            reader.Close();
        }
    }
}


/// <summary>
/// Holds branch nodes with a width and height per node index. It lazily builds a result set of the
/// drawable segments and points reachable from each node.
/// </summary>
[ComVisible(false)]
public sealed class GeometryCollection
{
private System.Collections.Generic.List<BranchNode> nodes = new System.Collections.Generic.List<BranchNode>();
private IndexedResultSet results = new IndexedResultSet();
private int currentIndex;
/// <summary>
/// When true, CollectResults skips leaf nodes, together with their links, entirely.
/// </summary>
private bool complete = true;
public DoubleSortableList Primary = new DoubleSortableList();
public DoubleSortableList Secondary = new DoubleSortableList();
public double Spacing;
/// <summary>
/// Index into Primary and Secondary read by GetPrimaryValue and GetSecondaryValue. Evaluate and
/// BuildResults move it, and after BuildResults it stays at the last node index.
/// </summary>
public int SelectedIndex = -1;
    
    public GeometryCollection() : base()
    {
    }
    /// <summary>
    /// Returns 0.0 when SelectedIndex is negative or beyond Primary, so a missing size reads as
    /// zero.
    /// </summary>
    public  double GetPrimaryValue()
    {
        double result;
        if (this.SelectedIndex >= 0 & this.SelectedIndex < this.Primary.GetCount())
        {
            result = this.Primary[this.SelectedIndex];
        }
        else
        {
            result = 0.0;
        }
        return result;
    }
    
    public  double GetSecondaryValue()
    {
        double result;
        if (this.SelectedIndex >= 0 & this.SelectedIndex < this.Secondary.GetCount())
        {
            result = this.Secondary[this.SelectedIndex];
        }
        else
        {
            result = 0.0;
        }
        return result;
    }
    
    /// <summary>
    /// An inactive node is never drawn. A point always qualifies. Any other kind needs start and
    /// end points more than 1E-08 apart, so a segment collapsed to a point is dropped.
    /// </summary>
    private bool IsDrawable(BranchNode node)
    {
        bool result;
        if (node.Active)
        {
            if (node.Kind == NodeKind.Point)
            {
                result = true;
            }
            else
            {
                double length = Math.Sqrt(Math.Pow(node.StartPoint.X - node.EndPoint.X, 2.0) + Math.Pow(node.StartPoint.Y - node.EndPoint.Y, 2.0));
                result = (length > 1E-08);
            }
        }
        else
        {
            result = false;
        }
        return result;
    }
    
    /// <summary>
    /// Walks the node's next and previous links depth first and writes each drawable line or point
    /// into the result slot of the current top-level node. Recursion depth grows with chain length.
    /// </summary>
    private void CollectResults(BranchNode node)
    {
        if (node != null)
        {
            if (node.IsLeaf() && this.IsComplete())
            {
                return;
            }
            if (this.IsDrawable(node))
            {
                NodeKind kind = node.Kind;
                if (kind == NodeKind.Line)
                {
                    this.results.SetEntry(this.currentIndex, node.StartPoint.X, node.StartPoint.Y, node.EndPoint.X, node.EndPoint.Y, node.SourceIndex);
                }
                else if (kind == NodeKind.Point)
                {
                    this.results.SetEndpoint(this.currentIndex, node.StartPoint.X, node.StartPoint.Y);
                }
            }
            if (node.GetNext() != null)
            {
                this.CollectResults(node.GetNext());
            }
            if (node.GetPrevious() != null)
            {
                this.CollectResults(node.GetPrevious());
            }
        }
    }
    
    /// <summary>
    /// Sizes the result set to one slot per node. currentIndex and SelectedIndex are set before
    /// each walk so CollectResults writes to the right slot.
    /// </summary>
    private void BuildResults()
    {
        this.results.Reset();
        this.results.Resize(this.GetCount());
        for (int i = 0; i < this.GetCount(); i++)
        {
            this.currentIndex = i;
            this.SelectedIndex = i;
            this.CollectResults(this[i]);
        }
    }
    
    private void ClearResults()
    {
        this.results.Reset();
    }
    
    public  int Add(BranchNode node)
    {
        this.nodes.Add(node);
        return this.nodes.Count - 1;
    }
    
    /// <summary>
    /// Discards all existing nodes and replaces them with count new default nodes. Zero or a
    /// negative count leaves the list empty.
    /// </summary>
    public  void SetCount(int count)
    {
        this.nodes.Clear();
        while (count > 0)
        {
            this.nodes.Add(new BranchNode());
            count--;
        }
    }
    
    public  void Reset()
    {
        this.nodes.Clear();
        this.ClearResults();
        this.currentIndex = 0;
        this.complete = true;
        this.Primary.Clear();
        this.Secondary.Clear();
        this.SelectedIndex = -1;
    }
    
    /// <summary>
    /// Copies clones of the other collection's nodes. Reset clears Primary, Secondary and the
    /// completeness flag, and none of these are copied from other.
    /// </summary>
    public  void CopyFrom(GeometryCollection other)
    {
        this.Reset();
        for (int i = 0; i < other.nodes.Count; i++)
        {            
            this.Add(other[i].Clone());
        }
    }
    
    /// <summary>
    /// Fills Primary with widths and Secondary with heights, one per node index. SelectItem(i) must
    /// come first because GetWidth and GetHeight read the selected item.
    /// </summary>
    private void LoadSizes(SortableItemList items)
    {
        this.Primary.SetCount(0);
        this.Secondary.SetCount(0);
        for (int i = 0; i < this.GetCount(); i++)
        {
            items.SelectItem(i);
            this.Primary.Add(items.GetWidth());
            this.Secondary.Add(items.GetHeight());
        }
    }
    
    /// <summary>
    /// For each node, passes the five arguments plus that node's width and height to AdjustChain,
    /// then flushes its pending changes. Clearing the results afterwards makes the next GetOutput
    /// rebuild them from the adjusted nodes.
    /// </summary>
    public  void Evaluate(double first, double second, double third, double fourth, double fifth, SortableItemList items)
    {
        this.LoadSizes(items);
        for (int i = 0; i < this.GetCount(); i++)
        {
            items.SelectItem(i);
            this.SelectedIndex = i;
            this[i].AdjustChain(first, second, third, fourth, fifth, this.GetPrimaryValue(), this.GetSecondaryValue());
            this[i].FlushPending();
        }
        this.ClearResults();
    }
    public  BranchNode this[int index]
    {
        get
        {
            return this.nodes[index];
        }
        set
        {
            this.nodes[index] = value;
        }
    }
    
    /// <summary>
    /// The item is removed before insertion, so to is an index in the shortened list. Moving from 0
    /// to 2 in {A,B,C,D} gives {B,C,A,D}.
    /// </summary>
    public  void Move(int from, int to)
    {
        BranchNode item = this.nodes[from];
        this.nodes.RemoveAt(from);
        this.nodes.Insert(to, item);
    }
    
    public  void ClearAllShapes()
    {
        for (int i = 0; i < this.GetCount(); i++)
        {
            this[i].SwapCoordinates();
        }
    }
    
    public  int GetCount()
    {
        return this.nodes.Count;
    }
    
    /// <summary>
    /// Builds the results only when the set reports size zero; otherwise the cached set is returned
    /// as is.
    /// </summary>
    public  IndexedResultSet GetOutput()
    {
        if (this.results.GetSize() == 0)
        {
            this.BuildResults();
        }
        return this.results;
    }
    
    public  bool IsComplete()
    {
        return this.complete;
    }
    
    public  void SetComplete(bool value)
    {
        this.complete = value;
    }
}
/// <summary>
/// A named width and height stored as number cells. They are read from and written to XML
/// attributes under matching attribute names, so a read followed by a write round-trips them.
/// </summary>
[ComVisible(false)]
public class RectangleSize : XmlDataBase
{
private string name;
private NumberCell width = new NumberCell();
private NumberCell height = new NumberCell();
    public RectangleSize() : base()
    {
    }
    
    protected  override void OnReadStarted()
    {
        this.name = this.ReadAttribute("Extension");
        this.width.ParseText(this.ReadAttribute("LPlatePlugDistance"));
        this.height.ParseText(this.ReadAttribute("OPlatePlugDistance"));
    }
    
    protected  override void OnWriteStarted()
    {
        this.WriteAttribute("Extension", this.name);
        this.WriteAttribute("LPlatePlugDistance", this.width.ToDisplayString());
        this.WriteAttribute("OPlatePlugDistance", this.height.ToDisplayString());
    }
    
    public  double GetWidth()
    {
        return this.width.GetValue();
    }
    
    public  void SetWidth(double value)
    {
        this.width.SetValue(value);
    }
    
    public  NumberCell GetWidthDimension()
    {
        return this.width;
    }
    
    public  double GetHeight()
    {
        return this.height.GetValue();
    }
    
    public  void SetHeight(double value)
    {
        this.height.SetValue(value);
    }
    
    public  NumberCell GetHeightDimension()
    {
        return this.height;
    }
    
    public  string GetName()
    {
        return this.name;
    }
    
    public  void SetName(string value)
    {
        this.name = value;
    }
    
    /// <summary>
    /// Twice width plus twice height: 3 × 4 gives 14.
    /// </summary>
    public  double GetPerimeter()
    {
        return this.width.GetValue() * 2.0 + this.height.GetValue() * 2.0;
    }
    
    public  double GetArea()
    {
        return this.width.GetValue() * this.height.GetValue();
    }
}
/// <summary>
/// A named unit conversion that multiplies by a fixed factor going forward and divides by it going
/// back. With factor 25.4, 2 becomes 50.8 and 50.8 returns to 2.
/// </summary>
[ComVisible(false)]
public sealed class ScaledConverter : Transform
{
private double factor;
    public ScaledConverter(string name, string unit, double factor) : base(name, unit)
    {
        this.factor = factor;
    }
    
    public  override double Forward(double value)
    {
        return value * this.factor;
    }
    
    /// <summary>
    /// Plain double division, so a factor of 0 yields infinity or NaN instead of throwing.
    /// </summary>
    public  override double Inverse(double value)
    {
        return value / this.factor;
    }
}
