/*
 * Draws each layout item of the layer as a filled, outlined polygon and writes text labels into
 * its on-screen rectangle through GDI. It then paints a numbered badge in the margin above and
 * left of the viewport. BeforeDraw builds three fonts once and caches their text heights. DrawItem
 * then runs DrawTitle, DrawSideLabel, the two angle labels and DrawCenterText, in that order.
 * These helpers share the title, side-label and center size fields, so each one fits its text
 * around the space the earlier ones claimed. A helper that finds too little room zeroes its sizes,
 * so the later ones stop reserving space for it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;

[ComVisible(false)]
public class GridLabelRenderer : Layer
{
    /// <summary>
    /// The three fonts stay null until CreateFonts runs on the first BeforeDraw. The draw helpers
    /// select these handles without a null check, so they need BeforeDraw to have run first.
    /// </summary>
    private FontHandle verticalFont;
    private FontHandle labelFont;
    private FontHandle centerFont;
    /// <summary>
    /// Heights come from measuring a sample string in each font, one height per font.
    /// </summary>
    private int centerTextHeight;
    private int labelTextHeight;
    private int verticalTextHeight;
    /// <summary>
    /// These per-item sizes are written during DrawItem and read by the helpers that run after it;
    /// a zero means that text was skipped for lack of room.
    /// </summary>
    private int centerHeight;
    private int centerWidth;
    private int titleHeight;
    private int titleWidth;
    private int sideLabelLength;
    private int sideLabelWidth;
    private string centerText;
    private int selectedIndex;
    /// <summary>
    /// The font settings below are read only by CreateFonts, which builds each font once, so
    /// changing them after the first draw leaves the existing fonts in use.
    /// </summary>
    private string fontName = StringResolver.Resolve(-605684877);
    private int fontSize = 8;
    private int verticalFontSize = 9;
    private bool showTopLabels = true;
    private bool showBottomLabels = true;
    private bool showVerticalLabels = true;
    private bool showSelectionBadge = true;
    private TextMeasurer labelMeasurer = new TextMeasurer();
    private TextMeasurer centerMeasurer = new TextMeasurer();
    private int groupCount = 1;
    private Color fillColor = Color.SkyBlue;
    private Color borderColor = Color.Navy;
    private bool useGradient = true;

    /// <summary>
    /// Creates each missing font and selects it just long enough to measure a sample string's
    /// height. It then selects the previous object again, so the caller's DC is left as it was. The
    /// center font uses the vertical font size and extra constructor flags. The side-label font
    /// differs from the plain label font only by the 900 argument. The two measurers are given the
    /// label and center fonts for later width measurements.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    private void CreateFonts(IntPtr hdc)
    {
        IntPtr previous;
        if (verticalFont == null)
        {
            verticalFont = new FontHandle(hdc, GetFontName(), (float)GetFontSize(), 900);
            previous = NativeGdi.SelectObject(hdc, verticalFont.GetHandle());
            verticalTextHeight = TextMeasure.MeasureHeight(hdc, StringResolver.Resolve(-605684691));
            NativeGdi.SelectObject(hdc, previous);
        }
        if (labelFont == null)
        {
            labelFont = new FontHandle(hdc, GetFontName(), (float)GetFontSize(), 0);
            previous = NativeGdi.SelectObject(hdc, labelFont.GetHandle());
            labelTextHeight = TextMeasure.MeasureHeight(hdc, StringResolver.Resolve(-605699875));
            NativeGdi.SelectObject(hdc, previous);
            labelMeasurer.SelectFont(hdc, labelFont.GetHandle());
        }
        if (centerFont == null)
        {
            centerFont = new FontHandle(hdc, GetFontName(), (float)GetVerticalFontSize(), 0, true, false, false, false);
            previous = NativeGdi.SelectObject(hdc, centerFont.GetHandle());
            centerTextHeight = TextMeasure.MeasureHeight(hdc, StringResolver.Resolve(-605699875));
            NativeGdi.SelectObject(hdc, previous);
            centerMeasurer.SelectFont(hdc, centerFont.GetHandle());
        }
    }

    protected override string ComputeName()
    {
        return StringResolver.Resolve(-605699900);
    }

    /// <summary>
    /// This runs before the layer draws its items, so the fonts exist by the time DrawItem selects
    /// them.
    /// </summary>
    protected override void BeforeDraw(IntPtr hdc)
    {
        CreateFonts(hdc);
    }

    /// <summary>
    /// Centers centerText in the part of the area to the right of the side label, shifted down by
    /// half the title height. Example: left 0, width 200, sideLabelWidth 12 and centerWidth 50 give
    /// x = 0 + 12 + (200 - 50 - 12) / 2 = 81.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    private void DrawCenterText(IntPtr hdc, NativeGdi.Rect area)
    {
        if (!showVerticalLabels)
        {
            return;
        }
        // The non-short-circuit | evaluates both size tests, and either one failing zeroes the
        // center sizes and skips the text.
        if (area.Width() < centerWidth + sideLabelWidth | area.Height() < centerHeight + titleHeight)
        {
            centerHeight = 0;
            centerWidth = 0;
            return;
        }
        IntPtr previous = NativeGdi.SelectObject(hdc, centerFont.GetHandle());
        TextMeasure.ExtTextOut(hdc, area.Left + sideLabelWidth + (area.Width() - centerWidth - sideLabelWidth) / 2, area.Top + titleHeight / 2 + (area.Height() - centerHeight - titleHeight) / 2, 0, IntPtr.Zero, centerText, centerText.Length, IntPtr.Zero);
        NativeGdi.SelectObject(hdc, previous);
    }

    /// <summary>
    /// Writes the title centered across the top of the area and records its width and height for
    /// DrawCenterText. It needs one text height of margin on each side and three text heights
    /// vertically. For example, height 13 and width 60 need an area at least 86 wide and 39 high;
    /// otherwise both sizes are zeroed.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    private void DrawTitle(IntPtr hdc, string text, NativeGdi.Rect area)
    {
        if (!showBottomLabels)
        {
            return;
        }
        titleWidth = labelMeasurer.MeasureText(text);
        titleHeight = labelTextHeight;
        if (area.Width() < titleWidth + titleHeight * 2 | area.Height() < titleHeight * 3)
        {
            titleHeight = 0;
            titleWidth = 0;
            return;
        }
        IntPtr previous = NativeGdi.SelectObject(hdc, labelFont.GetHandle());
        TextMeasure.ExtTextOut(hdc, area.Left + (area.Width() - titleWidth) / 2, area.Top, 0, IntPtr.Zero, text, text.Length, IntPtr.Zero);
        NativeGdi.SelectObject(hdc, previous);
    }

    /// <summary>
    /// Draws one angle label on the top line of labelArea. With alignRight it ends at the right
    /// edge, because its measured width is subtracted from Right. Like the title, it is controlled
    /// by showBottomLabels.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    private void DrawAngleLabel(IntPtr hdc, string text, NativeGdi.Rect area, bool alignRight)
    {
        if (!showBottomLabels)
        {
            return;
        }
        int textHeight = labelTextHeight;
        if (area.Height() < textHeight)
        {
            return;
        }
        int x = area.Left;
        if (alignRight)
        {
            x = area.Right - labelMeasurer.MeasureText(text);
        }
        IntPtr previous = NativeGdi.SelectObject(hdc, labelFont.GetHandle());
        TextMeasure.ExtTextOut(hdc, x, area.Top, 0, IntPtr.Zero, text, text.Length, IntPtr.Zero);
        NativeGdi.SelectObject(hdc, previous);
    }

    /// <summary>
    /// Draws the side label at the left edge, using the vertical text height as its width and the
    /// label font's measured width as its length. It needs two widths plus the center text
    /// horizontally, and the length plus two widths vertically. The start point sits half the
    /// length below the middle: top 0, height 100 and length 40 give y = 70.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    private void DrawSideLabel(IntPtr hdc, string text, NativeGdi.Rect area)
    {
        if (!showTopLabels)
        {
            return;
        }
        sideLabelLength = labelMeasurer.MeasureText(text);
        sideLabelWidth = verticalTextHeight;
        if (area.Width() < sideLabelWidth * 2 + centerWidth | area.Height() < sideLabelLength + sideLabelWidth * 2)
        {
            sideLabelLength = 0;
            sideLabelWidth = 0;
            return;
        }
        IntPtr previous = NativeGdi.SelectObject(hdc, verticalFont.GetHandle());
        TextMeasure.ExtTextOut(hdc, area.Left, area.Top + (area.Height() + sideLabelLength) / 2, 0, IntPtr.Zero, text, text.Length, IntPtr.Zero);
        NativeGdi.SelectObject(hdc, previous);
    }

    /// <summary>
    /// Each arc receives the negation of "its label index equals the selected index", so only the
    /// matching arc gets false.
    /// </summary>
    private void UpdateSelection()
    {
        foreach (LabeledArc arc in items.Values)
        {
            arc.SetSelected(!(arc.GetLabelIndex() == GetSelectedIndex()));
        }
    }

    /// <summary>
    /// Fills the rectangle from (1,1) to the viewport's left and top offsets and writes the
    /// one-based selected index centered in it; index 2 shows "3". It is drawn only once the fonts
    /// exist and more than one group is set.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    private void DrawSelectionBadge(IntPtr hdc)
    {
        if (!showSelectionBadge)
        {
            return;
        }
        if (centerFont != null && GetGroupCount() > 1)
        {
            IntPtr brush;
            IntPtr pen;
            string text;
            IntPtr previousFont;
            int textWidth;
            NativeGdi.Rect badge = new NativeGdi.Rect(1, 1, GetView().GetViewport().Left, GetView().GetViewport().Top);
            brush = NativeGdi.CreateSolidBrush(NativeGdi.ToColorRef(Color.LightGoldenrodYellow));
            brush = NativeGdi.SelectObject(hdc, brush);
            pen = NativeGdi.CreatePen(0, 1, NativeGdi.ToColorRef(Color.Navy));
            pen = NativeGdi.SelectObject(hdc, pen);
            NativeGdi.Rectangle(hdc, badge);
            // Selecting the saved objects back returns the pen and brush created here, which are
            // then deleted; DrawItem uses the same pattern.
            NativeGdi.DeleteObject(NativeGdi.SelectObject(hdc, pen));
            NativeGdi.DeleteObject(NativeGdi.SelectObject(hdc, brush));
            previousFont = NativeGdi.SelectObject(hdc, labelFont.GetHandle());
            text = (GetSelectedIndex() + 1).ToString();
            textWidth = labelMeasurer.MeasureText(text);
            NativeGdi.SetBkMode(hdc, NativeGdi.BackgroundMode.Transparent);
            NativeGdi.SetTextColor(hdc, NativeGdi.ToColorRef(Color.Navy));
            TextMeasure.ExtTextOut(hdc, (badge.Right - textWidth) / 2, 2, 0, IntPtr.Zero, text, text.Length, IntPtr.Zero);
            NativeGdi.SelectObject(hdc, previousFont);
        }
    }

    /// <summary>
    /// Converts the item's bounds to device coordinates by adding the viewport origin and
    /// subtracting the scroll offsets, with +1 on the right and bottom. The rectangle is then
    /// clamped to the viewport origin and the shifted clip limits. The polygon uses the item's own
    /// corner coordinates, so only the labels are confined to the clamped rectangle.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    public override void DrawItem(LayoutItem item, IntPtr hdc, int scrollX, int scrollY, int clipRight, int clipBottom)
    {
        LabeledArc arc;
        int left, top;
        NativeGdi.Rect labelArea, area;
        IntPtr brush, pen;
        int areaHeight;
        Rectangle view = GetView().GetViewport();
        left = view.X;
        top = GetView().GetViewport().Y;
        area = new NativeGdi.Rect(left + item.GetBounds().X - scrollX, top + item.GetBounds().Y - scrollY, left + item.GetBounds().Right() - scrollX + 1, top + item.GetBounds().Bottom() - scrollY + 1);
        // The clip limits arrive relative to the viewport and are shifted into the same
        // coordinates as area.
        clipRight += left + 1;
        clipBottom += top + 1;
        if (area.Left < left)
        {
            area.Left = left;
        }
        if (area.Top < top)
        {
            area.Top = top;
        }
        if (area.Right > clipRight)
        {
            area.Right = clipRight;
        }
        if (area.Bottom > clipBottom)
        {
            area.Bottom = clipBottom;
        }
        NativeGdi.SetBkMode(hdc, NativeGdi.BackgroundMode.Transparent);
        // When useGradient is true a solid brush is used; otherwise a hatch brush of style 3 in
        // the fill color is used.
        brush = useGradient ? NativeGdi.CreateSolidBrush(NativeGdi.ToColorRef(fillColor)) : NativeGdi.CreateHatchBrush(3, NativeGdi.ToColorRef(fillColor));
        brush = NativeGdi.SelectObject(hdc, brush);
        pen = NativeGdi.CreatePen(0, 1, NativeGdi.ToColorRef(borderColor));
        pen = NativeGdi.SelectObject(hdc, pen);
        NativeGdi.Polygon(hdc, item.GetCornerCoordinates());
        NativeGdi.DeleteObject(NativeGdi.SelectObject(hdc, pen));
        NativeGdi.DeleteObject(NativeGdi.SelectObject(hdc, brush));
        // Labels are skipped entirely when the area is 10 pixels or less in either direction.
        if (area.Height() > 10 & area.Width() > 10)
        {
            NativeGdi.SetTextColor(hdc, NativeGdi.ToColorRef(Color.Black));
            arc = (LabeledArc)item;
            centerText = arc.GetLabelText();
            // The center sizes are set before DrawSideLabel because its fit test includes
            // centerWidth.
            centerWidth = centerMeasurer.MeasureText(centerText);
            centerHeight = centerTextHeight;
            DrawTitle(hdc, arc.FormatLabel(), arc.OffsetStartLabel(area));
            // An empty unit text falls back to the item height as the side label.
            DrawSideLabel(hdc, string.IsNullOrEmpty(arc.unitText) ? item.GetHeight().ToString() : arc.unitText, area);
            // Angle labels need both angles positive, and they are drawn only when their two
            // measured widths together fit inside the placed label area.
            if (arc.startAngle > 0d && arc.endAngle > 0d)
            {
                areaHeight = area.Height();
                labelArea = arc.PlaceStartLabel(area, areaHeight, labelTextHeight);
                labelArea = arc.PlaceEndLabel(labelArea, areaHeight, labelTextHeight);
                if (labelMeasurer.MeasureText(arc.FormatStartAngle()) + labelMeasurer.MeasureText(arc.FormatEndAngle()) < labelArea.Width())
                {
                    DrawAngleLabel(hdc, arc.FormatStartAngle(), labelArea, false);
                    DrawAngleLabel(hdc, arc.FormatEndAngle(), labelArea, true);
                }
            }
            // The center text uses the border color and runs last, after the title and side label
            // have recorded their sizes.
            NativeGdi.SetTextColor(hdc, NativeGdi.ToColorRef(borderColor));
            DrawCenterText(hdc, arc.OffsetEndLabel(area));
        }
    }

    /// <summary>
    /// The base layer draws the items first, so the badge is painted over them.
    /// </summary>
    public override void Draw(nint hdc)
    {
        base.Draw(hdc);
        if (IsDrawable())
        {
            DrawSelectionBadge(hdc);
        }
    }

    public int GetSelectedIndex()
    {
        return selectedIndex;
    }

    /// <summary>
    /// Setting the index immediately refreshes every arc's selected state.
    /// </summary>
    public void SetSelectedIndex(int value)
    {
        selectedIndex = value;
        UpdateSelection();
    }

    public int GetGroupCount()
    {
        return groupCount;
    }

    public void SetGroupCount(int value)
    {
        groupCount = value;
    }

    public Color GetFillColor()
    {
        return fillColor;
    }

    public void SetFillColor(Color value)
    {
        fillColor = value;
    }

    public Color GetBorderColor()
    {
        return borderColor;
    }

    public void SetBorderColor(Color value)
    {
        borderColor = value;
    }

    public string GetFontName()
    {
        return fontName;
    }

    public void SetFontName(string value)
    {
        fontName = value;
    }

    public int GetFontSize()
    {
        return fontSize;
    }

    public void SetFontSize(int value)
    {
        fontSize = value;
    }

    public int GetVerticalFontSize()
    {
        return verticalFontSize;
    }

    public void SetVerticalFontSize(int value)
    {
        verticalFontSize = value;
    }

    public bool GetShowTopLabels()
    {
        return showTopLabels;
    }

    public void SetShowTopLabels(bool value)
    {
        showTopLabels = value;
    }

    public bool GetShowBottomLabels()
    {
        return showBottomLabels;
    }

    public void SetShowBottomLabels(bool value)
    {
        showBottomLabels = value;
    }

    public bool GetShowVerticalLabels()
    {
        return showVerticalLabels;
    }

    public void SetShowVerticalLabels(bool value)
    {
        showVerticalLabels = value;
    }

    public bool GetShowSelectionBadge()
    {
        return showSelectionBadge;
    }

    public void SetShowSelectionBadge(bool value)
    {
        showSelectionBadge = value;
    }

    public bool GetUseGradient()
    {
        return useGradient;
    }

    public void SetUseGradient(bool value)
    {
        useGradient = value;
    }
}
