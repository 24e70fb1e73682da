using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;


[ComVisible(false)]
public sealed class ChartDocument : XmlDataBase
{
    #region "Field Declarations"

    private bool dirty;
    private int mode;
    private int chartKind;
    private string title;
    private double zoomLevel;
    private bool openEnded;

    private SavedStateHolder originFrame = new SavedStateHolder();

    private NumberCell offset = new NumberCell();

    private RecordCollection series = new RecordCollection();

    private AxisList axes = new AxisList();

    private RecordCollection annotations = new PrimaryRecordList();

    private NumberCell marginLeft = new NumberCell();

    private NumberCell marginTop = new NumberCell();

    private NumberCell marginRight = new NumberCell();

    private NumberCell marginBottom = new NumberCell();

    private int maxItems = int.MaxValue;

    private NumberCell gapX = new NumberCell();

    private NumberCell gapY = new NumberCell();

    private string labelFormat = StringResolver.Resolve(-605687954);

    private BoundMode legendPosition = (BoundMode)1;

    private NumberCell scaleFactor = new NumberCell();

    private NumberCell barWidth = new NumberCell();

    private int selectedIndex;

    private bool showLabels;

    private bool autoScale = true;

    private ChartKind alignment = ChartKind.fdTopLeftToBottomRightOptimized;

    private bool showGrid;

    private NumberCell labelOffset = new NumberCell();

    private bool locked;

    private bool frozen;

    private bool selectable = true;

    private bool inverted;

    private int startOffset;

    private NumberCell lineWidth = new NumberCell();

    private bool printing;

    private bool exporting;

    private int pageIndex;

    private bool readOnly;
    #endregion

    #region "Polymorphic Methods"


    public int DecimalPlaces = 3;
    public int DefaultRowCount = 20000;

    #endregion

    #region "Default Constructor"
    public ChartDocument()
    {
        ResetDefaults();
    }
    #endregion

    #region "Load/Save/LoadXML/SaveXML"
    protected override void OnReadStarted()
    {
        offset.ParseText(ReadAttribute(StringResolver.Resolve(-605712629)));
        mode = ReadInt(StringResolver.Resolve(-605712580));
        SetChartKind(ReadInt(StringResolver.Resolve(-605712593)));
        title = ReadAttribute(StringResolver.Resolve(-605712173));
        marginLeft.ParseText(ReadAttribute(StringResolver.Resolve(-605712185)));
        marginTop.ParseText(ReadAttribute(StringResolver.Resolve(-605712184)));
        marginRight.ParseText(ReadAttribute(StringResolver.Resolve(-605712134)));
        marginBottom.ParseText(ReadAttribute(StringResolver.Resolve(-605712150)));
        gapX.ParseText(ReadAttribute(StringResolver.Resolve(-605712231)));
        gapY.ParseText(ReadAttribute(StringResolver.Resolve(-605712204)));
        legendPosition = (BoundMode)ReadInt(StringResolver.Resolve(-605712223), 1);
        scaleFactor.ParseText(ReadAttribute(StringResolver.Resolve(-605712294)));
        selectedIndex = ReadInt(StringResolver.Resolve(-605712265));
        barWidth.ParseText(ReadAttribute(StringResolver.Resolve(-605712286)));
        showLabels = ReadBool(StringResolver.Resolve(-605712353), false);
        autoScale = ReadBool(StringResolver.Resolve(-605712375), true);
        alignment = (ChartKind)ReadInt(StringResolver.Resolve(-605712346), 3);
        maxItems = ReadInt(StringResolver.Resolve(-605711916), int.MaxValue);
        labelOffset.ParseText(ReadAttribute(StringResolver.Resolve(-605711934)));
        locked = ReadBool(StringResolver.Resolve(-605711873), false);
        selectable = ReadBool(StringResolver.Resolve(-605711977), true);
        showGrid = ReadBool(StringResolver.Resolve(-605712000), false);
        startOffset = ReadInt(StringResolver.Resolve(-605711951), 0);
        lineWidth.ParseText(ReadAttribute(StringResolver.Resolve(-605712043)));
        pageIndex = ReadInt(StringResolver.Resolve(-605712016), 0);
        readOnly = ReadBool(StringResolver.Resolve(-605712022), false);
    }

    protected override void OnReadCompleted()
    {
        originFrame.ReadXml(reader, StringResolver.Resolve(-605712118));
        series.ReadXml(reader, StringResolver.Resolve(-605697585));
        axes.ReadXml(reader, StringResolver.Resolve(-605712066));
        annotations.ReadXml(reader, StringResolver.Resolve(-605698048));
    }

    protected override void OnWriteStarted()
    {
        WriteAttribute(StringResolver.Resolve(-605712629), offset.ToDisplayString());
        WriteInt(StringResolver.Resolve(-605712580), mode);
        WriteInt(StringResolver.Resolve(-605712593), chartKind);
        WriteAttribute(StringResolver.Resolve(-605712173), title);
        WriteAttribute(StringResolver.Resolve(-605712185), marginLeft.ToDisplayString());
        WriteAttribute(StringResolver.Resolve(-605712184), marginTop.ToDisplayString());
        WriteAttribute(StringResolver.Resolve(-605712134), marginRight.ToDisplayString());
        WriteAttribute(StringResolver.Resolve(-605712150), marginBottom.ToDisplayString());
        WriteAttribute(StringResolver.Resolve(-605712231), gapX.ToDisplayString());
        WriteAttribute(StringResolver.Resolve(-605712204), gapY.ToDisplayString());
        WriteInt(StringResolver.Resolve(-605712223), (int)legendPosition);
        WriteAttribute(StringResolver.Resolve(-605712294), scaleFactor.ToDisplayString());
        WriteAttribute(StringResolver.Resolve(-605712286), barWidth.ToDisplayString());
        WriteInt(StringResolver.Resolve(-605712265), selectedIndex);
        WriteBool(StringResolver.Resolve(-605712353), showLabels);
        WriteBool(StringResolver.Resolve(-605712375), autoScale);
        WriteInt(StringResolver.Resolve(-605712346), (int)alignment);
        WriteInt(StringResolver.Resolve(-605711916), maxItems);
        WriteAttribute(StringResolver.Resolve(-605711934), labelOffset.ToDisplayString());
        WriteBool(StringResolver.Resolve(-605711873), locked);
        WriteBool(StringResolver.Resolve(-605711977), selectable);
        WriteBool(StringResolver.Resolve(-605712000), showGrid);
        WriteInt(StringResolver.Resolve(-605711951), startOffset);
        WriteAttribute(StringResolver.Resolve(-605712043), lineWidth.ToDisplayString());
        WriteInt(StringResolver.Resolve(-605712016), pageIndex);
        WriteBool(StringResolver.Resolve(-605712022), readOnly);
    }

    protected override void OnWriteCompleted()
    {
        originFrame.WriteXml(writer, StringResolver.Resolve(-605712118));
        series.WriteXml(writer, StringResolver.Resolve(-605697585));
        axes.WriteXml(writer, StringResolver.Resolve(-605712066));
        annotations.WriteXml(writer, StringResolver.Resolve(-605698048));
    }


    public void ResetDefaults()
    {
        originFrame.SetWidth(0.0);
        originFrame.SetHeight(0.0);
        offset.SetValue(0.0);
        marginLeft.SetValue(0.0);
        marginTop.SetValue(0.0);
        marginRight.SetValue(0.0);
        marginBottom.SetValue(0.0);
        gapX.SetValue(0.0);
        gapY.SetValue(0.0);
        legendPosition = (BoundMode)1;
        scaleFactor.SetValue(0.0);
        barWidth.SetValue(0.0);
        autoScale = true;
        showLabels = false;
        selectedIndex = 0;
        alignment = ChartKind.fdTopLeftToBottomRightOptimized;
        maxItems = int.MaxValue;
        labelOffset.SetValue(0.0);
        locked = false;
        selectable = true;
        inverted = false;
        showGrid = false;
        startOffset = 0;
        lineWidth.SetValue(0.5);
        pageIndex = 0;
        readOnly = false;

        mode = 3;

        series.Clear();
        axes.Clear();
        annotations.Clear();
    }


    /// <summary>
    /// 从xml文件中读取
    /// </summary>
    protected XmlReader CreateXmlReader(string fileName)
    {
        return null;
    }

    public void LoadFromFile(string fileName)
    {
        var xmlReader = CreateXmlReader(fileName);
        if (xmlReader != null)
        {
            try
            {
                ReadXml(xmlReader, StringResolver.Resolve(-605712094));
                SetDirty(false);
            }
            finally
            {
                xmlReader.Close();
            }
        }
    }


    /// <summary>
    /// 把数据写成xml文件
    /// </summary>
    protected XmlWriter CreateXmlWriter(string fileName)
    {
        return null;
    }

    public void SaveToFile(string fileName)
    {
        var xmlWriter = CreateXmlWriter(fileName);
        if (xmlWriter != null)
        {
            try
            {
                WriteXml(xmlWriter, StringResolver.Resolve(-605712094));
            }
            finally
            {
                xmlWriter.Close();
            }
        }
    }

    #endregion

    #region "Class Methods"

    /// <summary>
    /// 获得指定图纸的尺寸加上用户扩大的值构成的尺寸
    /// </summary>
    /// <param name="source">已取得好的大图纸尺寸</param>
    /// <param name="target">不是原始大图纸尺寸</param>
    public void WriteSeriesTo(RecordCollection source, ItemList target)
    {
        target.ClearItems();

        PlotSettings settings;
        LabeledArc item;
        int index, copy;

        double extra = GetOffset();

        for (index = 0; index < source.GetCount(); index++)
        {
            settings = source[index];
            if (settings.GetShowGrid())              // 此大图纸是否可用
            {
                for (copy = 0; copy < settings.GetPrecision(); copy++)
                {
                    item = new LabeledArc(Math.Round(settings.GetWidth(), DecimalPlaces) + extra, Math.Round(settings.GetHeight(), DecimalPlaces) + extra);
                    item.SetLabelText(settings.GetName());   // 编号
                    item.SetVisible(settings.GetShowLabels());
                    item.customLabel = settings.Title;    // 材料名称
                    item.unitText = settings.Caption;    // 材料规格型号
                    item.SetTag(settings.GetTag());
                    item.startAngle = settings.OffsetX;    // 大图纸原始宽
                    item.endAngle = settings.OffsetY;    // 大图纸原始高
                    item.radius = GetLabelOffset();
                    item.SetId(index);
                    target.AddItem(item);
                }
            }
        }
    }

    public void WriteAllSeries(ItemList target)
    {
        WriteSeriesTo(GetSeries(), target);
    }

    /// <summary>
    /// 添加矩形 图纸
    /// </summary>
    private void AddSheet(SortableItemList list, double width, double height, int savedIndex, string name)
    {
        TreeNode2 node;

        node = list.AddItem(width + GetOffset() - GetMarginLeft() - GetMarginRight(), height + GetOffset() - GetMarginTop() - GetMarginBottom(), false, savedIndex, name);
        int lastIndex = list.GetCount() - 1;
        {
            MeasuredRecord record;
            int axisIndex = 0;
            for (; axisIndex < GetAxes().GetCount(); axisIndex++)
            {
                record = GetAxes()[axisIndex];
                if (record.GetQuantity() == lastIndex)
                {
                    node.AddShape(record.GetWeight() - GetMarginLeft(), record.GetVolume() - GetMarginTop(), record.GetWidth(), record.GetHeight());
                }
            }
        }
    }

    /// <summary>
    /// 计算自动的图纸
    /// </summary>
    public void AddSeriesLabels(SortableItemList list)
    {
        list.ClearAll();

        openEnded = false;

        if (!IsNoDataMode())   // 排版算法
        {
            SavedStateHolder holder;
            PlotSettings settings;
            int copy;

            if (GetAnnotations().GetCount() > 0)
            {
                openEnded = GetAnnotations().IsModified();
                for (int index = 0; index < GetAnnotations().GetCount(); index++)
                {
                    settings = GetAnnotations()[index];
                    holder = (SavedStateHolder)settings;
                    if (holder.GetShowGrid())
                    {
                        copy = 0;
                        for (; copy < holder.GetPrecision(); copy++)
                        {
                            AddSheet(list, Math.Round(holder.GetWidth(), DecimalPlaces), Math.Round(holder.GetHeight(), DecimalPlaces), holder.GetSavedIndex(), holder.GetName());
                        }
                    }
                }
            }
            else    // 指定多少块大图纸
            {
                openEnded = true;
                copy = 0;
                for (; copy < 500; copy++)
                {
                    AddSheet(list, Math.Round(GetOriginFrame().GetWidth(), DecimalPlaces), Math.Round(GetOriginFrame().GetHeight(), DecimalPlaces), 0, copy.ToString());
                }
            }
        }
        else    // 指定多少条大图纸
        {
            AddSheet(list, Math.Round(GetOriginFrame().GetWidth(), DecimalPlaces), 1.00d + GetMarginTop() + GetMarginBottom(), 0, string.Empty);
        }
    }

    /// <summary>
    /// 添加可以排的大图纸
    /// </summary>
    public void AddRows(double width, double height, int count, string name, int savedIndex)
    {
        if (count <= 0)
        {
            count = DefaultRowCount;
            GetAnnotations().SetModified(true);
        }

        int index;
        for (index = 0; index < count; index++)
        {
            SavedStateHolder holder = new SavedStateHolder();
            if (name == string.Empty)
            {
                holder.SetName(GetAnnotations().GetCount().ToString());
            }
            else
            {
                holder.SetName(name);
            }

            holder.SetWidth(width);
            holder.SetHeight(height);
            holder.SetPrecision(1);
            holder.SetShowGrid(true);
            holder.SetShowLabels(false);
            holder.SetSavedIndex(savedIndex);

            GetAnnotations().AddItem(holder);
        }
    }

    /// <summary>
    /// 加载图纸信息
    /// </summary>
    public void AddCategories(double width, double height, int count, string name, string materialName, string materialSpec, bool labelsVisible)
    {
        int index;
        PlotSettings settings;

        for (index = 0; index < count; index++)
        {
            settings = new PlotSettings();
            settings.SetName(name);
            settings.SetTag(GetSeries().GetCount());
            settings.SetWidth(width);
            settings.SetHeight(height);
            settings.Caption = materialSpec;   // 材料规格型号
            settings.Title = materialName;   // 材料名称
            settings.SetPrecision(1);
            settings.SetShowGrid(true);
            settings.SetShowLabels(labelsVisible);

            GetSeries().AddItem(settings);
        }
    }


    /// <summary>
    /// 改变指定部分的图纸
    /// </summary>
    public void AddDataPoints(double width, int count, double originalWidth, double originalHeight, string name, string materialName, string materialSpec)
    {
        int index;
        PlotSettings settings;

        for (index = 0; index < count; index++)
        {
            settings = new PlotSettings();
            settings.SetName(name);
            settings.SetTag(GetSeries().GetCount());
            settings.SetWidth(width);
            settings.SetHeight(1.00d);
            settings.Caption = materialSpec;  // 材料规格型号
            settings.Title = materialName;  // 材料名称
            settings.SetPrecision(1);
            settings.SetShowGrid(true);
            settings.SetShowLabels(false);
            settings.OffsetX = originalWidth;   // 原始宽
            settings.OffsetY = originalHeight;  // 原始高

            GetSeries().AddItem(settings);
        }
    }

    /// <summary>
    /// 添加预切边原始图纸
    /// 把切割边和膨胀的边加到预切边之中
    /// </summary>
    public void DrawGridLines(SortableItemList list, IndexedResultSet lines, double kerf, IndexedResultSet switches)
    {
        int index, group;
        double left, top, right, bottom;

        lines.Reset();

        if (IsNoDataMode())
        {
            return;
        }

        lines.Resize(list.GetCount());
        double halfKerf = kerf * 0.5;
        for (index = 0; index < list.GetCount(); index++)
        {
            LayoutItem item = list[index];
            if (!item.IsMovable())
            {
                continue;
            }
            left = GetMarginLeft();
            top = GetMarginTop();
            right = item.GetRight() - GetMarginRight();
            bottom = item.GetBottom() - GetMarginBottom();
            group = 0;
            bool forced;
            if (switches.TryGetCrossing(index, out forced))
            {
                // 开关指定

                if (GetMarginLeft() > 0)
                {
                    lines.SetEntry(index, left - halfKerf, 0.00d, left - halfKerf, item.GetBottom(), group);
                }

                if (GetMarginRight() > 0)
                {
                    lines.SetEntry(index, right + halfKerf, 0.00d, right + halfKerf, item.GetBottom(), group);
                }

                if (GetMarginLeft() > 0 | GetMarginRight() > 0 || forced)
                {
                    group = group + 1;
                }

                if (GetMarginTop() > 0)
                {
                    lines.SetEntry(index, left - halfKerf, top - halfKerf, right + halfKerf, top - halfKerf, group);
                }

                if (GetMarginBottom() > 0)
                {
                    lines.SetEntry(index, left - halfKerf, bottom + halfKerf, right + halfKerf, bottom + halfKerf, group);
                }
            }
            else
            {
                // 开关没有指定

                if (GetMarginTop() > 0)
                {
                    lines.SetEntry(index, 0.00d, top - halfKerf, item.GetRight(), top - halfKerf, group);
                }

                if (GetMarginBottom() > 0)
                {
                    lines.SetEntry(index, 0.00d, bottom + halfKerf, item.GetRight(), bottom + halfKerf, group);
                }

                if (GetMarginTop() > 0 || GetMarginBottom() > 0 || forced)
                {
                    group = group + 1;
                }

                if (GetMarginLeft() > 0)
                {
                    lines.SetEntry(index, left - halfKerf, top - halfKerf, left - halfKerf, bottom + halfKerf, group);
                }

                if (GetMarginRight() > 0)
                {
                    lines.SetEntry(index, right + halfKerf, top - halfKerf, right + halfKerf, bottom + halfKerf, group);
                }
            }
        }
    }

    /// <summary>
    /// 修改预切割边图纸
    /// 切割边的高宽加上切割边、膨胀宽
    /// </summary>
    public void ShiftItems(ItemList items, bool stripMode, bool keepWidth)
    {
        LayoutItem item;
        int index;
        for (index = (items.GetCount() - 1); index >= 0; index += -1)
        {
            item = items[index];

            if (!keepWidth || !stripMode)
            {
                item.SetWidth(item.GetWidth() - GetOffset());
            }

            if (!stripMode)
            {
                item.SetHeight(item.GetHeight() - GetOffset());
            }

            item.SetX(item.GetX() + GetMarginLeft());

            if (!stripMode)
            {
                item.SetY(item.GetY() + GetMarginTop());
            }

            if (item.GetWidth() <= 0.00d || item.GetHeight() <= 0.00d)
            {
                items.RemoveItemAt(index);
            }
        }
    }

    /// <summary>
    /// 预切割边图纸增加（只有切割边有）
    /// </summary>
    public void ShiftRight()
    {
        if (GetScaleFactor() > 0.00d)
        {
            SetScaleFactor(GetScaleFactor() + GetOffset());
        }
    }

    /// <summary>
    /// 预切割边图纸减少（只有切割边有）
    /// </summary>
    public void ShiftLeft()
    {
        if (GetScaleFactor() > 0.00d)
        {
            SetScaleFactor(GetScaleFactor() - GetOffset());
        }
    }

    public void FitBounds(SortableItemList list)
    {
        TreeNode2 node;
        int index;
        double maxHeight, maxWidth;
        double widthDelta = GetMarginLeft() + GetMarginRight() - GetOffset();
        double heightDelta = GetMarginTop() + GetMarginBottom() - GetOffset();
        maxHeight = 0.00d;
        maxWidth = 0.00d;
        for (index = 0; index < list.GetCount(); index++)
        {
            node = list[index];
            node.SetWidth(node.GetWidth() + widthDelta);
            node.SetHeight(node.GetHeight() + heightDelta);

            if (node.IsMovable())
            {
                maxHeight = Math.Max(maxHeight, node.GetHeight());
                maxWidth = Math.Max(maxWidth, node.GetWidth());
            }
        }

        list.SetWidth(maxWidth);
        list.SetHeight(maxHeight);
    }

    public RecordCollection GetSeries()
    {
        return series;
    }

    public AxisList GetAxes()
    {
        return axes;
    }

    public RecordCollection GetAnnotations()
    {
        return annotations;
    }

    public double GetOffset()
    {
        return offset.GetValue();
    }

    public void SetOffset(double value)
    {
        offset.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetGlobalOffset()
    {
        return offset;
    }

    public SavedStateHolder GetOriginFrame()
    {
        return originFrame;
    }

    public bool IsDirty()
    {
        return dirty;
    }

    public void SetDirty(bool value)
    {
        dirty = value;
    }

    public int GetMode()
    {
        return mode;
    }

    public void SetMode(int value)
    {
        mode = value;
    }


    /// <summary>
    /// 排版类型
    /// </summary>
    public bool IsNoDataMode()
    {
        return GetMode() == 2 | GetMode() == 0 | GetMode() == 4 | GetMode() == 9 | GetMode() == 10 | GetMode() == 6;
    }

    public bool IsActiveMode()
    {
        return GetMode() == 5 | GetMode() == 4 | GetMode() == 2 | GetMode() == 3 | GetMode() == 6 | GetMode() == 9 | GetMode() == 10 | GetMode() == 11 | GetMode() == 12 | GetMode() == 7;
    }

    public double GetMarginLeft()
    {
        return marginLeft.GetValue();
    }

    public void SetMarginLeft(double value)
    {
        marginLeft.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetMarginLeftItem()
    {
        return marginLeft;
    }

    public double GetMarginTop()
    {
        return marginTop.GetValue();
    }

    public void SetMarginTop(double value)
    {
        marginTop.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetMarginTopItem()
    {
        return marginTop;
    }

    public double GetMarginRight()
    {
        return marginRight.GetValue();
    }

    public void SetMarginRight(double value)
    {
        marginRight.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetMarginRightItem()
    {
        return marginRight;
    }

    public double GetMarginBottom()
    {
        return marginBottom.GetValue();
    }

    public void SetMarginBottom(double value)
    {
        marginBottom.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetMarginBottomItem()
    {
        return marginBottom;
    }

    public int GetMaxItems()
    {
        return maxItems;
    }

    public void SetMaxItems(int value)
    {
        maxItems = value;
    }

    public double GetGapX()
    {
        return gapX.GetValue();
    }

    public void SetGapX(double value)
    {
        gapX.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetGapXItem()
    {
        return gapX;
    }

    public double GetGapY()
    {
        return gapY.GetValue();
    }


    public void SetGapY(double value)
    {
        gapY.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetGapYItem()
    {
        return gapY;
    }

    /// <summary>
    /// 是否使用原始尺寸
    /// </summary>
    public bool HasAnyMargin()
    {
        return GetOffset() > 0.00d | GetMarginLeft() > 0.00d | GetMarginTop() > 0.00d | GetMarginRight() > 0.00d | GetMarginBottom() > 0.00d;
    }

    public bool HasAnyGap()
    {
        return GetGapY() > 0.00d | GetGapX() > 0.00d;
    }

    public double GetZoomLevel()
    {
        return zoomLevel;
    }

    public void SetZoomLevel(double value)
    {
        zoomLevel = value;
    }

    public string GetTitle()
    {
        return title;
    }

    public void SetTitle(string value)
    {
        title = value;
    }

    public int GetChartKind()
    {
        return chartKind;
    }

    public void SetChartKind(int value)
    {
        if (chartKind != value)
        {
            SetDirty(true);
        }

        chartKind = value;
        if (chartKind == 2)
        {
            labelFormat = StringResolver.Resolve(-605711657);
        }
        else
        {
            labelFormat = StringResolver.Resolve(-605687954);
        }
    }

    public string GetLabelFormat()
    {
        return labelFormat;
    }

    public void SetLabelFormat(string value)
    {
        labelFormat = value;
    }

    public int GetSelectedIndex()
    {
        return selectedIndex;
    }

    public void SetSelectedIndex(int value)
    {
        selectedIndex = value;
    }

    public BoundMode GetLegendPosition()
    {
        return legendPosition;
    }

    public void SetLegendPosition(BoundMode value)
    {
        legendPosition = value;
    }

    public double GetScaleFactor()
    {
        return scaleFactor.GetValue();
    }

    public void SetScaleFactor(double value)
    {
        scaleFactor.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetScaleFactorItem()
    {
        return scaleFactor;
    }

    public double GetLabelOffset()
    {
        return labelOffset.GetValue();
    }

    public void SetLabelOffset(double value)
    {
        labelOffset.SetValue(Math.Round(value, DecimalPlaces));
    }

    public NumberCell GetLabelOffsetItem()
    {
        return labelOffset;
    }

    public bool IsLocked()
    {
        return locked;
    }

    public void SetLocked(bool value)
    {
        locked = value;
    }

    public bool IsFrozen()
    {
        return frozen;
    }

    public void SetFrozen(bool value)
    {
        frozen = value;
    }

    public bool IsSelectable()
    {
        return selectable;
    }

    public void SetSelectable(bool value)
    {
        selectable = value;
    }

    public bool IsInverted()
    {
        return inverted;
    }

    public void SetInverted(bool value)
    {
        inverted = value;
    }

    public double GetBarWidth()
    {
        return barWidth.GetValue();
    }

    public void SetBarWidth(double value)
    {
        barWidth.SetValue(value);
    }

    public NumberCell GetBarWidthItem()
    {
        return barWidth;
    }

    public bool IsAutoScale()
    {
        return autoScale;
    }

    public void SetAutoScale(bool value)
    {
        autoScale = value;
    }

    public bool ShowLabels()
    {
        return showLabels;
    }

    public void SetShowLabels(bool value)
    {
        showLabels = value;
    }

    public ChartKind GetAlignment()
    {
        return alignment;
    }

    public void SetAlignment(ChartKind value)
    {
        alignment = value;
    }

    public bool ShowGrid()
    {
        return showGrid;
    }

    public void SetShowGrid(bool value)
    {
        showGrid = value;
    }

    public int GetStartOffset()
    {
        return startOffset;
    }

    public void SetStartOffset(int value)
    {
        startOffset = value;
    }

    public double GetLineWidth()
    {
        return lineWidth.GetValue();
    }

    public void SetLineWidth(double value)
    {
        lineWidth.SetValue(value);
    }

    public NumberCell GetLineWidthItem()
    {
        return lineWidth;
    }

    public bool IsPrinting()
    {
        return printing;
    }

    public void SetPrinting(bool value)
    {
        printing = value;
    }

    public bool IsExporting()
    {
        return exporting;
    }

    public void SetExporting(bool value)
    {
        exporting = value;
    }

    public int GetPageIndex()
    {
        return pageIndex;
    }

    public void SetPageIndex(int value)
    {
        pageIndex = value;
    }

    public bool IsReadOnly()
    {
        return readOnly;
    }

    public void SetReadOnly(bool value)
    {
        readOnly = value;
    }
    #endregion
}



[ComVisible(false)]
public sealed class FloatArrayList : SortableArrayBase
{
    public float[] values;

    public FloatArrayList()
    {
    }

    protected override void Resize(int currentCount, int newSize)
    {
        if (currentCount > 0)
        {
            int length = values.Length;
            float[] backup = new float[length];
            for (int i = 0; i < length; i++)
            {
                backup[i] = values[i];
            }

            values = new float[newSize];
            if (length > newSize)
            {
                length = newSize;
            }

            for (int j = 0; j < length; j++)
            {
                values[j] = backup[j];
            }
        }
        else
        {
            values = new float[newSize];
        }
    }

    protected override void CopyFrom(SortableArrayBase source)
    {
        int indexInt, indexFloat, indexDouble, indexPoint;
        PointCollection points;

        if (source is IndexCollection)
        {
            for (indexInt = 0; indexInt < source.GetCount(); indexInt++)
            {
                values[indexInt] = ((IndexCollection)source).Indices[indexInt];
            }
        }
        else if (source is FloatArrayList)
        {
            for (indexFloat = 0; indexFloat < source.GetCount(); indexFloat++)
            {
                values[indexFloat] = ((FloatArrayList)source).values[indexFloat];
            }
        }
        else if (source is DoubleSortableList)
        {
            for (indexDouble = 0; indexDouble < source.GetCount(); indexDouble++)
            {
                values[indexDouble] = (float)((DoubleSortableList)source).Values[indexDouble];
            }
        }
        else if (source is PointCollection)
        {
            points = (PointCollection)source;
            for (indexPoint = 0; indexPoint < source.GetCount(); indexPoint++)
            {
                values[indexPoint] = (float)points.GetValue(points.Points[indexPoint]);
            }
        }
    }

    protected override void CopyPermuted(SortableArrayBase source, IndexCollection order)
    {
        if (source is IndexCollection)
        {
            for (int i = 0; i < source.GetCount(); i++)
            {
                values[i] = ((IndexCollection)source).Indices[order.Indices[i]];
            }
        }
        else if (source is FloatArrayList)
        {
            for (int i = 0; i < source.GetCount(); i++)
            {
                values[i] = ((FloatArrayList)source).values[order.Indices[i]];
            }
        }
        else if (source is DoubleSortableList)
        {
            for (int i = 0; i < source.GetCount(); i++)
            {
                values[i] = (float)((DoubleSortableList)source).Values[order.Indices[i]];
            }
        }
        else if (source is PointCollection)
        {
            PointCollection points = (PointCollection)source;
            for (int i = 0; i < source.GetCount(); i++)
            {
                values[i] = (float)points.GetValue(points.Points[order.Indices[i]]);
            }
        }
    }

    protected override int CompareItems(int first, int second)
    {
        return Math.Sign(values[first] - values[second]);
    }

    protected override void MoveItems(int sourceIndex, int targetIndex, int count)
    {
        if (sourceIndex == targetIndex)
        {
            return;
        }
        if (sourceIndex < targetIndex)
        {
            for (int i = (count - 1); i >= 0; i += -1)
            {
                values[targetIndex + i] = values[sourceIndex + i];
            }
        }
        else
        {
            for (int i = 0; i < count; i++)
            {
                values[targetIndex + i] = values[sourceIndex + i];
            }
        }
    }

    protected override void CopySelected(SortableArrayBase source, System.Collections.BitArray mask)
    {
        int target;
        FloatArrayList list = (FloatArrayList)source;
        target = 0;
        for (int i = 0; i < list.GetCount(); i++)
        {
            if (mask[i])
            {
                values[target] = list.values[i];
                target++;
            }
        }
    }

    public override void Swap(int first, int second)
    {
        float temp = values[second];
        values[second] = values[first];
        values[first] = temp;
    }

    public int Append(float value)
    {
        if (Count == Capacity)
        {
            Grow();
        }
        values[Count] = value;
        int index = Count;
        Count++;
        return index;
    }

    public override void RemoveAt(int index)
    {
        for (int i = index + 1; i < GetCount(); i++)
        {
            values[i - 1] = values[i];
        }
        SetCount(GetCount() - 1);
    }

    public override void Permute(IndexCollection order)
    {
        order.GetCount();
        float[] backup = new float[GetCount()];
        int i = 0;
        for (; i < GetCount(); i++)
        {
            backup[i] = values[i];
        }
        i = 0;
        for (; i < GetCount(); i++)
        {
            values[i] = backup[order.Indices[i]];
        }
    }

    public void Insert(int index, float value)
    {
        SetCount(GetCount() + 1);
        for (int i = GetCount() - 1; i >= index + 1; i--)
        {
            values[i] = values[i - 1];
        }
        values[index] = value;
    }

    public float this[int index]
    {
        get
        {
            return values[index];
        }

        set
        {
            values[index] = value;
        }
    }
}



[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
[System.Diagnostics.DebuggerNonUserCode()]
internal sealed class ImageResources
{
    private static System.Resources.ResourceManager resourceManager;
    private static System.Globalization.CultureInfo resourceCulture;

    internal ImageResources()
    {
    }

    internal static System.Resources.ResourceManager GetResourceManager()
    {
        if (object.ReferenceEquals(resourceManager, null))
        {
            System.Resources.ResourceManager manager = new System.Resources.ResourceManager(StringResolver.Resolve(-605693133), typeof(ImageResources).Assembly);
            resourceManager = manager;
        }
        return resourceManager;
    }

    internal static System.Globalization.CultureInfo GetCulture()
    {
        return resourceCulture;
    }

    internal static void SetCulture(System.Globalization.CultureInfo culture)
    {
        resourceCulture = culture;
    }

    internal static System.Drawing.Bitmap GetChartBitmap()
    {
        object resource = GetResourceManager().GetObject(StringResolver.Resolve(-605693128), resourceCulture);
        return ((System.Drawing.Bitmap)(resource));
    }

    internal static System.Drawing.Bitmap GetToolbarBitmap()
    {
        object resource = GetResourceManager().GetObject(StringResolver.Resolve(-605692717), resourceCulture);
        return ((System.Drawing.Bitmap)(resource));
    }

    internal static System.Drawing.Bitmap GetStatusBitmap()
    {
        object resource = GetResourceManager().GetObject(StringResolver.Resolve(-605692724), resourceCulture);
        return ((System.Drawing.Bitmap)(resource));
    }
}



public sealed class ChartLayerBuilder
{
    private LayerCollection layers;

    public ChartLayerBuilder(LayerCollection layerCollection, ItemList labelItems, ItemList highlightItems, SortableItemList sheets)
    {
        layers = layerCollection;

        layers.ClearAll();
        AddGrid(sheets.GetWidth(), sheets.GetHeight());
        AddSheets(sheets);
        AddLabels(labelItems, sheets.CountSelected());
        AddHighlights(highlightItems);
    }

    public ChartLayerBuilder(LayerCollection layerCollection, ItemList labelItems, ItemList highlightItems, SortableItemList sheets, int fontSize, int verticalFontSize)
    {
        layers = layerCollection;

        layers.ClearAll();
        AddSheets(sheets);
        if (labelItems != null)
        {
            GridLabelRenderer labels = AddLabels(labelItems, sheets.CountSelected());
            labels.SetFontSize(fontSize);
            labels.SetVerticalFontSize(verticalFontSize);
        }
        if (highlightItems != null)
        {
            HighlightStyle highlights = AddHighlights(highlightItems);
            if (highlights != null)
            {
                highlights.SetFontSize(fontSize);
                highlights.SetVerticalFontSize(verticalFontSize);
            }
        }
    }

    private void AddGrid(double width, double height)
    {
        GridChartControl grid = new GridChartControl();
        grid.SetMinX(-width * 0.02);
        grid.SetMaxX(width * 1.005);
        grid.SetMinY(-height * 0.02);
        grid.SetMaxY(height * 1.005);
        grid.SetFontSize(8);
        grid.SetShowGrid(false);
        layers.Add(grid);
    }

    private void AddSheets(SortableItemList sheets)
    {
        ChartItem item = new ChartItem();
        item.SetName(StringResolver.Resolve(-605684885));
        item.SetSource(sheets);
        layers.Add(item);
    }

    private GridLabelRenderer AddLabels(ItemList items, int groupCount)
    {
        GridLabelRenderer renderer = new GridLabelRenderer();
        renderer.SetName(StringResolver.Resolve(-605684967));
        renderer.SetGroupCount(groupCount);
        for (int i = 0; i < items.GetCount(); i++)
        {
            renderer.AddItem(items[i]);
        }
        renderer.SetSelectedIndex(0);
        layers.Add(renderer);

        return renderer;
    }

    private HighlightStyle AddHighlights(ItemList items)
    {
        if (items.GetCount() == 0)
        {
            return null;
        }

        HighlightStyle style = new HighlightStyle();
        style.SetName(StringResolver.Resolve(-605684937));
        style.SetGroupCount(0);
        for (int i = 0; i < items.GetCount(); i++)
        {
            style.AddItem(items[i]);
        }
        style.SetSelectedIndex(0);
        layers.Add(style);

        return style;
    }
}
