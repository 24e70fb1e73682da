/*
 * Keeps a pair of WinForms scroll bars consistent with a zoom factor, a viewport rectangle and a
 * content size, and turns bar positions into content coordinates. Bar units are content units
 * times inverseZoom, and scrolledX/Y are the origin plus the bar value times zoom, so zoom is
 * content units per bar unit. Setters that change zoom, viewport or bars resize the bars first and
 * then call RecalculateOffsets, since the offsets read bar values the resize may move.
 * SuspendUpdates and ResumeUpdates form a nesting counter that holds back bar updates.
 */
using System.Runtime.InteropServices;
using System;
using System.Drawing;
using System.Windows.Forms;

[ComVisible(false)]
public sealed class ScrollSynchronizer
{
    private Rectangle viewport = new Rectangle();
    private double zoom = 1.0;
    private double inverseZoom = 1.0;
    private double originX;
    private double originY;
    private double contentWidth;
    private double contentHeight;
    private double scrolledX;
    private double scrolledY;
    private HScrollBar horizontalBar;
    private VScrollBar verticalBar;
    /// <summary>
    /// Nesting depth of SuspendUpdates; bar updates and centering are skipped while it is above
    /// zero.
    /// </summary>
    private int suspendCount;

    public ScrollSynchronizer()
    {
    }

    /// <summary>
    /// Resizes the bar for the current content and zoom and rescales the old centre by ratio so the
    /// view stays on the same content. Example: old Maximum 1000, Value 200, width 400, new maximum
    /// 2000: centre (200 + 200) * 2 = 800, new Value 800 - 200 = 600. The bar is hidden during the
    /// change and its visibility restored in finally, also on the early return.
    /// </summary>
    private void UpdateHorizontalBar()
    {
        if (suspendCount > 0)
        {
            return;
        }
        int maximum;
        double ratio;
        bool visible = GetHorizontalBar().Visible;
        ratio = 1.0;
        maximum = (int) Math.Ceiling((double) (contentWidth * GetInverseZoom()));
        if (GetHorizontalBar().Maximum > 0)
        {
            ratio = ((double) maximum) / ((double) GetHorizontalBar().Maximum);
        }
        double center = (((double) GetHorizontalBar().Value) + (((double) viewport.Width) * 0.5)) * ratio;
        GetHorizontalBar().Visible = false;
        try
        {
            GetHorizontalBar().Maximum = maximum;
            GetHorizontalBar().LargeChange = viewport.Width;
            // 0x19 is 25 with integer division, so viewports narrower than 25 get a SmallChange of
            // 0.
            GetHorizontalBar().SmallChange = viewport.Width / 0x19;
            // When the content fits in one page the Value is left unchanged.
            if (maximum < GetHorizontalBar().LargeChange)
            {
                return;
            }
            int value = (int) Math.Round((double) (center - (((double) viewport.Width) * 0.5)));
            if (value < GetHorizontalBar().Minimum)
            {
                GetHorizontalBar().Value = GetHorizontalBar().Minimum;
            }
            else if (value > GetHorizontalBar().Maximum)
            {
                GetHorizontalBar().Value = GetHorizontalBar().Maximum;
            }
            else
            {
                GetHorizontalBar().Value = value;
            }
        }
        finally
        {
            GetHorizontalBar().Visible = visible;
        }
    }

    private void UpdateVerticalBar()
    {
        if (suspendCount > 0)
        {
            return;
        }
        int maximum;
        double ratio;
        bool visible = GetVerticalBar().Visible;
        ratio = 1.0;
        maximum = (int) Math.Ceiling((double) (contentHeight * GetInverseZoom()));
        if (GetVerticalBar().Maximum > 0)
        {
            ratio = ((double) maximum) / ((double) GetVerticalBar().Maximum);
        }
        double center = (((double) GetVerticalBar().Value) + (((double) viewport.Height) * 0.5)) * ratio;
        GetVerticalBar().Visible = false;
        try
        {
            GetVerticalBar().Maximum = maximum;
            GetVerticalBar().LargeChange = viewport.Height;
            GetVerticalBar().SmallChange = viewport.Height / 0x19;
            if (maximum < GetVerticalBar().LargeChange)
            {
                return;
            }
            int value = (int) Math.Round((double) (center - (((double) viewport.Height) * 0.5)));
            if (value < GetVerticalBar().Minimum)
            {
                GetVerticalBar().Value = GetVerticalBar().Minimum;
            }
            else if (value > GetVerticalBar().Maximum)
            {
                GetVerticalBar().Value = GetVerticalBar().Maximum;
            }
            else
            {
                GetVerticalBar().Value = value;
            }
        }
        finally
        {
            GetVerticalBar().Visible = visible;
        }
    }

    /// <summary>
    /// Scrolls so that content x sits at the viewport centre. Example: origin 0, zoom 2 (inverse
    /// 0.5), x 1000, width 400 gives 500 - 200 = 300, then clamped to the bar range. Does nothing
    /// while suspended or when the bar is missing or hidden.
    /// </summary>
    private void CenterHorizontal(double x)
    {
        if (((suspendCount <= 0) && (GetHorizontalBar() != null)) && GetHorizontalBar().Visible)
        {
            double value = ((x - originX) * GetInverseZoom()) - (((double) viewport.Width) * 0.5);
            if (value > GetHorizontalBar().Maximum)
            {
                value = GetHorizontalBar().Maximum;
            }
            else if (value < GetHorizontalBar().Minimum)
            {
                value = GetHorizontalBar().Minimum;
            }
            GetHorizontalBar().Value = (int) Math.Round(value);
        }
    }

    private void CenterVertical(double y)
    {
        if (((suspendCount <= 0) && (GetVerticalBar() != null)) && GetVerticalBar().Visible)
        {
            double value = ((y - originY) * GetInverseZoom()) - (((double) viewport.Height) * 0.5);
            if (value > GetVerticalBar().Maximum)
            {
                value = GetVerticalBar().Maximum;
            }
            else if (value < GetVerticalBar().Minimum)
            {
                value = GetVerticalBar().Minimum;
            }
            GetVerticalBar().Value = (int) Math.Round(value);
        }
    }

    /// <summary>
    /// Rejects a zoom at which either axis would need 65536 or more pages of LargeChange. Without
    /// both bars, or before both have a positive LargeChange, any zoom passes. A zoom of 0 makes
    /// inverse infinite, so the page count is infinite or NaN and the test fails.
    /// </summary>
    private bool IsZoomAllowed(double newZoom)
    {
        if ((GetHorizontalBar() == null) || (GetVerticalBar() == null))
        {
            return true;
        }
        double inverse = 1.0 / newZoom;
        if ((GetHorizontalBar().LargeChange > 0) && (GetVerticalBar().LargeChange > 0))
        {
            double pages = Math.Max((double) ((contentWidth * inverse) / ((double) GetHorizontalBar().LargeChange)), (double) ((contentHeight * inverse) / ((double) GetVerticalBar().LargeChange)));
            return (pages < 65536.0);
        }
        return true;
    }

    private void UpdateScrollBars()
    {
        if (GetHorizontalBar() != null)
        {
            UpdateHorizontalBar();
        }
        if (GetVerticalBar() != null)
        {
            UpdateVerticalBar();
        }
    }

    /// <summary>
    /// Must run after any change to origin, zoom or bar values for GetScrolledX/Y and GetScrollX/Y
    /// to be current.
    /// </summary>
    public void RecalculateOffsets()
    {
        scrolledX = originX;
        if (GetHorizontalBar() != null)
        {
            scrolledX += (double) (GetHorizontalBar().Value * GetScale());
        }
        scrolledY = originY;
        if (GetVerticalBar() != null)
        {
            scrolledY += (double) (GetVerticalBar().Value * GetScale());
        }
    }

    public void SuspendUpdates()
    {
        suspendCount++;
    }

    /// <summary>
    /// The counter never goes below zero, and bars are refreshed only when the outermost resume
    /// passes true; offsets are not recalculated here.
    /// </summary>
    public void ResumeUpdates(bool rep)
    {
        suspendCount--;
        if (suspendCount < 0)
        {
            suspendCount = 0;
        }
        if ((suspendCount == 0) && (rep))
        {
            UpdateScrollBars();
        }
    }

    public double GetScale()
    {
        return zoom;
    }

    public void SetScale(double newZoom)
    {
        if (IsZoomAllowed(newZoom))
        {
            zoom = newZoom;
            if (zoom > 0.0)
            {
                inverseZoom = 1.0 / zoom;
            }
            else
            {
                // Reached only for a zero or negative zoom that IsZoomAllowed let through;
                // inverseZoom then falls back to 1.
                inverseZoom = 1.0;
            }
            UpdateScrollBars();
            RecalculateOffsets();
        }
    }

    public double GetInverseZoom()
    {
        return inverseZoom;
    }

    public Rectangle GetViewport()
    {
        return viewport;
    }

    public void SetViewport(Rectangle drawRectangle)
    {
        viewport = drawRectangle;
        UpdateScrollBars();
        RecalculateOffsets();
    }

    public HScrollBar GetHorizontalBar()
    {
        return horizontalBar;
    }

    public void SetHorizontalBar(HScrollBar hScrollBar)
    {
        horizontalBar = hScrollBar;
        if (hScrollBar != null)
        {
            // Fixed bar thickness in pixels; the vertical bar gets the same width.
            horizontalBar.Height = 13;
            UpdateHorizontalBar();
        }
        RecalculateOffsets();
    }

    public VScrollBar GetVerticalBar()
    {
        return verticalBar;
    }

    public void SetVerticalBar(VScrollBar vScrollBar)
    {
        verticalBar = vScrollBar;
        if (vScrollBar != null)
        {
            verticalBar.Width = 13;
            UpdateVerticalBar();
        }
        RecalculateOffsets();
    }

    public double GetOriginX()
    {
        return originX;
    }

    public void SetOriginX(double xShift)
    {
        originX = xShift;
        RecalculateOffsets();
    }

    public double GetOriginY()
    {
        return originY;
    }

    public void SetOriginY(double yShift)
    {
        originY = yShift;
        RecalculateOffsets();
    }

    public double GetScrolledX()
    {
        return scrolledX;
    }

    public double GetScrolledY()
    {
        return scrolledY;
    }

    public int GetHorizontalPrecision()
    {
        return 3;
    }

    public int GetVerticalPrecision()
    {
        return 3;
    }

    public double GetContentWidth()
    {
        return contentWidth;
    }

    public void SetContentWidth(double scrollLengthX)
    {
        contentWidth = scrollLengthX;
        if (GetHorizontalBar() != null)
        {
            UpdateHorizontalBar();
        }
    }

    public double GetContentHeight()
    {
        return contentHeight;
    }

    public void SetContentHeight(double scrollLengthY)
    {
        contentHeight = scrollLengthY;
        if (GetVerticalBar() != null)
        {
            UpdateVerticalBar();
        }
    }

    public double GetScrollX()
    {
        // Content coordinate of the viewport centre: scrolled offset plus half the viewport width
        // converted by zoom; SetScrollX takes the same kind of value.
        return scrolledX + (((double) viewport.Width) * GetScale()) * 0.5;
    }

    public void SetScrollX(double centerX)
    {
        CenterHorizontal(centerX);
    }

    public double GetScrollY()
    {
        return scrolledY + (((double) viewport.Height) * GetScale()) * 0.5;
    }

    public void SetScrollY(double centerY)
    {
        CenterVertical(centerY);
    }
}
