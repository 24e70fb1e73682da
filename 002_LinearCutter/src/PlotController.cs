using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

public sealed class PlotController
{
    // raster operation code for a plain copy
    private const uint SRCCOPY = 0x00CC0020;

    // the panel containing the view
    private Panel view;

    // window handle of the panel that is drawn into
    private IntPtr bmp;

    // the layers shown in the view
    private LayerCollection imgdraw;

    // the view is not refreshed while this is above zero
    private int suspend;

    // the last mouse position while dragging
    private int flushleft;
    private int flushtop;

    // scale that fits the extent into the drawing region
    private double scale;

    // zoom factor, never above 1
    private double zoom = 1;

    // the left and top of the drawing region inside the panel
    private int x;
    private int y;

    // true to ignore the scroll bars (for redraw)
    private bool ignorescroll;

    // the picked location in view coordinates
    private double ox;
    private double oy;

    // callback for picked pixel coordinates (otherwise, no picking supported)
    private IndexPairHandler pixelpoint;

    // true to ignore mouse up after dragging
    private bool ignoremdown;

    // the left of the panel inside its parent
    private int marginleft;

    // the top of the panel inside its parent
    private int margintop;

    // if greater than zero, together with the height, the fixed width of the drawing region in pixels
    private int bmpwpixels;

    // if greater than zero, together with the width, the fixed height of the drawing region in pixels
    private int bmphpixels;


    public PlotController()
    {
        suspend = 0;
        x = Constants.GetValue(21) - 1;
        y = Constants.GetValue(20) - 1;
    }

    // paint
    private void OnPaint(object sender, PaintEventArgs args)
    {
        if (suspend == 0)
        {
            DrawWindow();
        }
    }

    // mouse up
    private void OnMouseUp(object sender, MouseEventArgs args)
    {
        // Pixel to view units: origin 100, scale 0.5, pointer X 40 and region left 10 give 100 +
        // 0.5 * 30 = 115.
        ox = imgdraw.GetView().GetOriginX() + imgdraw.GetView().GetScale() * (double)(args.X - x);
        oy = imgdraw.GetView().GetOriginY() + imgdraw.GetView().GetScale() * (double)(args.Y - y);
        // A release that ends a drag does not pick, and the callback gets raw pixels, not the
        // converted values.
        if (pixelpoint != null && ignoremdown == false)
        {
            pixelpoint(args.X, args.Y);
        }
    }

    // mouse down
    private void OnMouseDown(object sender, MouseEventArgs args)
    {
        // grab focus
        GetPanel().Focus();
        flushleft = args.X;
        flushtop = args.Y;
        ignoremdown = false;
    }

    // mouse move
    private void OnMouseMove(object sender, MouseEventArgs args)
    {
        if (args.Button != MouseButtons.Left)
        {
            return;
        }

        double dx = (double)(args.X - flushleft);
        double dy = (double)(args.Y - flushtop);
        double dist = Math.Sqrt(dx * dx + dy * dy);
        // Moves of 2 pixels or less neither pan nor cancel the pick. The anchor moves only after a
        // pan, so small moves add up until they pass the threshold.
        if (dist > 2)
        {
            ignoremdown = true;
            dx *= imgdraw.GetView().GetScale();
            dy *= imgdraw.GetView().GetScale();
            // Subtracting the scaled delta makes the content follow the pointer.
            PanBy(this.GetScrollX() - dx, this.GetScrollY() - dy);

            flushleft = args.X;
            flushtop = args.Y;
        }
    }

    // key down
    private void OnKeyDown(object sender, KeyEventArgs args)
    {
        double dx = 0;
        double dy = 0;
        if (args.KeyCode == Keys.Left)
        {
            // Arrow keys pan one small step of the scroll bar, converted to view units.
            dx = imgdraw.GetView().GetHorizontalBar().SmallChange;
        }
        else if (args.KeyCode == Keys.Right)
        {
            dx = -imgdraw.GetView().GetHorizontalBar().SmallChange;
        }
        else if (args.KeyCode == Keys.Up)
        {
            dy = imgdraw.GetView().GetVerticalBar().SmallChange;
        }
        else if (args.KeyCode == Keys.Down)
        {
            dy = -imgdraw.GetView().GetVerticalBar().SmallChange;
        }
        else if (args.KeyCode == Keys.Return)
        {
            // On Return the picked location is the scroll position, while the callback gets the
            // pixel centre of the viewport; left 10 and right 210 give 110.
            ox = this.GetScrollX();
            oy = this.GetScrollY();
            int wx;
            int wy;
            Rectangle clip = imgdraw.GetView().GetViewport();
            wx = (clip.Right + imgdraw.GetView().GetViewport().Left) / 2;
            clip = imgdraw.GetView().GetViewport();
            wy = (clip.Bottom + imgdraw.GetView().GetViewport().Top) / 2;
            if (pixelpoint != null)
            {
                pixelpoint(wx, wy);
            }
        }

        if (dx != 0 || dy != 0)
        {
            dx *= imgdraw.GetView().GetScale();
            dy *= imgdraw.GetView().GetScale();
            PanBy(this.GetScrollX() - dx, this.GetScrollY() - dy);
        }
    }

    // key up
    private void OnKeyUp(object sender, KeyEventArgs args)
    {
    }

    // fetches the window handle of the panel
    private void UpdateWindowHandle()
    {
        if (this.IsFixedSize() == false)
        {
            // Fixed size clears the handle so nothing is drawn to the panel.
            this.bmp = this.GetPanel().Handle;
        }
        else
        {
            this.bmp = IntPtr.Zero;
        }
    }

    // draws the window
    private void DrawWindow()
    {
        // A zero handle means fixed size or no panel. In that case nothing is drawn on screen, and
        // DrawTo is used instead.
        if (bmp == IntPtr.Zero)
        {
            return;
        }
        if (NativeGdi.IsWindow(bmp) == false)
        {
            UpdateWindowHandle();
        }
        // These locals hide the region offsets, so the whole client area is cleared and copied.
        int x = 0;
        int y = 0;
        NativeGdi.Rect rect = new NativeGdi.Rect(x, y, GetPanel().ClientRectangle.Width, GetPanel().ClientRectangle.Height);
        int color = NativeGdi.ToColorRef(GetPanel().BackColor);
        IntPtr ps = NativeGdi.GetDC(bmp);
        IntPtr mem = NativeGdi.CreateCompatibleDC(ps);
        IntPtr memBmp = NativeGdi.CreateCompatibleBitmap(ps, rect.Width(), rect.Height());
        IntPtr oldBmp = NativeGdi.SelectObject(mem, memBmp);
        try
        {
            // Layers draw into an offscreen bitmap that is copied to the window in one step, so
            // the panel never shows a half-drawn frame.
            IntPtr wbrush = NativeGdi.CreateSolidBrush(color);
            NativeGdi.FillRect(mem, ref rect, wbrush);
            NativeGdi.DeleteObject(wbrush);
            int i;
            for (i = 0; i < this.GetDocument().GetItemCount(); ++i)
            {
                this.GetDocument()[i].Draw(mem);
            }
            NativeGdi.BitBlt(ps, 0, 0, rect.Width(), rect.Height(), mem, 0, 0, SRCCOPY);
        }
        finally
        {
            // The previous bitmap is selected back before the offscreen one is deleted, because
            // GDI must not delete a bitmap still selected into a device context.
            NativeGdi.SelectObject(mem, oldBmp);
            NativeGdi.DeleteObject(memBmp);
            NativeGdi.DeleteDC(mem);
            NativeGdi.ReleaseDC(bmp, ps);
        }
    }

    // repaints onto any graphics object that supports GDI
    public void DrawTo(Graphics g)
    {
        // The Graphics object cannot be used until the handle is released, so the release sits in
        // finally even if a layer throws. No background is filled here.
        IntPtr hdc = g.GetHdc();
        try
        {
            int i;
            for (i = 0; i < this.GetDocument().GetItemCount(); ++i)
            {
                Layer drw = this.GetDocument()[i];
                drw.Draw(hdc);
            }
        }
        finally
        {
            g.ReleaseHdc(hdc);
        }
    }

    // true if there is a view window or a fixed size
    private bool HasTarget()
    {
        return this.GetPanel() != null || this.IsFixedSize();
    }

    // refreshes the layers
    private void RefreshLayers()
    {
        if (this.IsFixedSize() == false)
        {
            if (HasTarget() == false || bmp == IntPtr.Zero)
            {
                return;
            }
        }

        this.GetDocument().GetView().RecalculateOffsets();
        int i;
        for (i = 0; i < this.GetDocument().GetItemCount(); ++i)
        {
            this.GetDocument()[i].ResizeItems();
        }
    }

    // true if the drawing region has a fixed size
    private bool IsFixedSize()
    {
        // Both sizes must be positive. One alone is ignored and the panel size is used.
        return bmpwpixels > 0 && bmphpixels > 0;
    }

    // positions the view window and shows or hides the scroll bars, unless the size is fixed
    private void ArrangeView(bool v)
    {
        if (IsFixedSize())
        {
            return;
        }

        Trace.Assert(this.GetPanel() != null, StringResolver.Resolve(-605684581));
        Trace.Assert(this.GetHScrollBar() != null, StringResolver.Resolve(-605684575));
        Trace.Assert(this.GetVScrollBar() != null, StringResolver.Resolve(-605684661));

        // set size of view and optionally the horizontal and vertical scroll bars
        int retvheight;
        int retvwidth;
        Size ps = GetPanel().Parent.ClientSize;
        retvheight = ps.Height - GetMarginTop();
        // Hiding the bars resets their values so the view does not stay scrolled while no bar is
        // visible.
        if (v)
        {
            retvheight -= this.GetHScrollBar().Height;
        }
        else
        {
            this.GetHScrollBar().Value = 0;
        }
        retvwidth = GetPanel().Parent.ClientSize.Width - GetMarginLeft();
        if (v)
        {
            retvwidth -= this.GetVScrollBar().Width;
        }
        else
        {
            this.GetVScrollBar().Value = 0;
        }
        GetPanel().Top = GetMarginTop();
        GetPanel().Left = GetMarginLeft();
        GetPanel().Height = retvheight;
        GetPanel().Width = retvwidth;
        if (v)
        {
            this.GetVScrollBar().Left = retvwidth;
            this.GetVScrollBar().Top = GetMarginTop();
            this.GetVScrollBar().Height = retvheight;
            this.GetHScrollBar().Left = 0;
            this.GetHScrollBar().Width = retvwidth;
            this.GetHScrollBar().Top = retvheight + GetMarginTop();
        }
        this.GetHScrollBar().Visible = v;
        this.GetVScrollBar().Visible = v;
    }

    // recalculates the drawing region and the scale of the view
    private void UpdateView()
    {
        if (HasTarget() == false || suspend > 0)
        {
            return;
        }

        UpdateWindowHandle();

        if (this.GetDocument() != null)
        {
            // Updates stay suspended while extent and viewport change, so the view is not
            // recalculated from a half-set state.
            this.GetDocument().GetView().SuspendUpdates();

            this.GetDocument().RefreshExtent();

            // the drawing region, from the panel or from the fixed size
            Rectangle region = new Rectangle(0, 0, 0, 0);
            if (IsFixedSize() == false)
            {
                region.X = this.GetOriginX();
                region.Y = this.GetOriginY();
                region.Width = GetPanel().ClientRectangle.Width - this.GetOriginX() - this.GetDocument().GetView().GetHorizontalPrecision();
                region.Height = GetPanel().ClientRectangle.Height - this.GetOriginY() - this.GetDocument().GetView().GetVerticalPrecision();
            }
            else
            {
                region.Width = this.bmpwpixels;
                region.Height = this.bmphpixels;
            }
            this.GetDocument().GetView().SetViewport(region);

            // the scale that fits the whole extent into the region
            this.scale = Math.Max(this.GetDocument().GetExtent().Width / region.Width, this.GetDocument().GetExtent().Height / region.Height);

            this.GetDocument().GetView().ResumeUpdates(false);

            // Scale is in view units per pixel, so zoom 0.5 halves it, shows half the extent and
            // needs the scroll bars.
            this.GetDocument().GetView().SetScale(this.scale * this.GetZoom());

            this.GetDocument().ApplyZoomAll();
        }
    }

    // horizontal scrollbar value changed
    private void OnHScroll(object sender, EventArgs args)
    {
        // Set while the view is moved from code, so a bar change made there does not cause a
        // second refresh and redraw.
        if (ignorescroll == false)
        {
            RefreshLayers();
            DrawWindow();
        }
    }

    // vertical scrollbar value changed
    private void OnVScroll(object sender, EventArgs args)
    {
        if (ignorescroll == false)
        {
            RefreshLayers();
            DrawWindow();
        }
    }

    // increments the suspend value thus not refreshing until the viewer is resumed
    public void BeginUpdate()
    {
        suspend++;
    }

    // decrements the suspend value and refreshes the view when it reaches zero
    public void EndUpdate()
    {
        suspend--;
        // Clamped so an unmatched call cannot leave the count negative, which would stop a later
        // BeginUpdate from suspending.
        if (suspend < 0)
        {
            suspend = 0;
        }
        if (suspend == 0)
        {
            UpdateView();
        }
    }

    // redraws the view window only
    public void RedrawNow()
    {
        DrawWindow();
    }

    // scrolls to the given position (m is the x and l is the y)
    public void PanBy(double m, double l)
    {
        // The arguments are absolute positions. Bar events are muted while both are set, then
        // refreshed and drawn once.
        ignorescroll = true;
        try
        {
            this.GetDocument().GetView().SetScrollX(m);
            this.GetDocument().GetView().SetScrollY(l);
        }
        finally
        {
            ignorescroll = false;
        }

        RefreshLayers();
        DrawWindow();
    }

    // return the panel
    public Panel GetPanel()
    {
        return this.view;
    }

    // sets the panel
    public void SetPanel(Panel panel)
    {
        // Handlers are removed from the old panel first so it stops driving this controller.
        if (this.view != null)
        {
            this.view.Paint -= new PaintEventHandler(OnPaint);
            this.view.MouseUp -= new MouseEventHandler(OnMouseUp);
            this.view.MouseDown -= new MouseEventHandler(OnMouseDown);
            this.view.MouseMove -= new MouseEventHandler(OnMouseMove);
            this.view.KeyDown -= new KeyEventHandler(OnKeyDown);
            this.view.KeyUp -= new KeyEventHandler(OnKeyUp);
        }

        view = panel;
        UpdateView();

        // register events
        view.Paint += new PaintEventHandler(OnPaint);
        view.MouseUp += new MouseEventHandler(OnMouseUp);
        view.MouseDown += new MouseEventHandler(OnMouseDown);
        view.MouseMove += new MouseEventHandler(OnMouseMove);
        view.KeyDown += new KeyEventHandler(OnKeyDown);
        view.KeyUp += new KeyEventHandler(OnKeyUp);
    }

    // returns the layers shown
    public LayerCollection GetDocument()
    {
        return imgdraw;
    }

    // sets the layers shown
    public void SetDocument(LayerCollection value)
    {
        imgdraw = value;
        UpdateView();
    }

    // returns the current horizontal scroll bar
    public HScrollBar GetHScrollBar()
    {
        if (GetDocument() != null)
            return GetDocument().GetView().GetHorizontalBar();
        return null;
    }

    // sets the current horizontal scroll bar
    public void SetHScrollBar(HScrollBar sb)
    {
        if (GetDocument() != null)
        {
            // Without a document the bar is not stored. The old bar is unhooked before it is
            // replaced.
            if (GetDocument().GetView().GetHorizontalBar() != null)
            {
                GetDocument().GetView().GetHorizontalBar().ValueChanged -= new EventHandler(OnHScroll);
            }
            GetDocument().GetView().SetHorizontalBar(sb);
            GetDocument().GetView().GetHorizontalBar().ValueChanged += new EventHandler(OnHScroll);
            UpdateView();
        }
    }

    // returns the current vertical scroll bar
    public VScrollBar GetVScrollBar()
    {
        if (GetDocument() != null)
            return GetDocument().GetView().GetVerticalBar();
        return null;
    }

    // sets the current vertical scroll bar
    public void SetVScrollBar(VScrollBar sb)
    {
        if (GetDocument() != null)
        {
            if (GetDocument().GetView().GetVerticalBar() != null)
            {
                GetDocument().GetView().GetVerticalBar().ValueChanged -= new EventHandler(OnVScroll);
            }
            GetDocument().GetView().SetVerticalBar(sb);
            GetDocument().GetView().GetVerticalBar().ValueChanged += new EventHandler(OnVScroll);
            UpdateView();
        }
    }

    // gets the left of the drawing region
    public int GetOriginX()
    {
        return x;
    }

    // sets the left of the drawing region
    public void SetOriginX(int value)
    {
        x = value;
        UpdateView();
    }

    // gets the top of the drawing region
    public int GetOriginY()
    {
        return y;
    }

    // sets the top of the drawing region
    public void SetOriginY(int value)
    {
        y = value;
        UpdateView();
    }

    // gets the zoom
    public double GetZoom()
    {
        return zoom;
    }

    // sets the zoom (at most 1, below 1 the scroll bars are shown)
    public void SetZoom(double value)
    {
        zoom = value;
        if (zoom > 1.0)
        {
            zoom = 1.0;
        }
        // The panel and bars are arranged first because the drawing region is taken from the panel
        // size.
        ArrangeView(zoom < 1.0);
        // Bar changes made while the view is recomputed cause no redraw of their own; one redraw
        // follows.
        ignorescroll = true;
        try
        {
            UpdateView();
            RefreshLayers();
            DrawWindow();
        }
        finally
        {
            ignorescroll = false;
        }
    }

    // gets the left of the panel inside its parent
    public int GetMarginLeft()
    {
        return marginleft;
    }

    // sets the left of the panel inside its parent
    public void SetMarginLeft(int value)
    {
        // Takes effect only at the next ArrangeView.
        marginleft = value;
    }

    // gets the top of the panel inside its parent
    public int GetMarginTop()
    {
        return margintop;
    }

    // sets the top of the panel inside its parent
    public void SetMarginTop(int value)
    {
        margintop = value;
    }

    // gets the horizontal scroll position
    public double GetScrollX()
    {
        return this.GetDocument().GetView().GetScrollX();
    }

    // sets the horizontal scroll position
    public void SetScrollX(double value)
    {
        this.GetDocument().GetView().SetScrollX(value);
        // While updates are suspended only the position is stored; the redraw waits.
        if (suspend == 0)
        {
            RefreshLayers();
            DrawWindow();
        }
    }

    // gets the vertical scroll position
    public double GetScrollY()
    {
        return this.GetDocument().GetView().GetScrollY();
    }

    // sets the vertical scroll position
    public void SetScrollY(double value)
    {
        this.GetDocument().GetView().SetScrollY(value);
        if (suspend == 0)
        {
            RefreshLayers();
            DrawWindow();
        }
    }

    // the x of the picked location
    public double GetPointerX()
    {
        return ox;
    }

    // the y of the picked location
    public double GetPointerY()
    {
        return oy;
    }

    // gets the callback for picked points
    public IndexPairHandler GetPickHandler()
    {
        return pixelpoint;
    }

    // sets the callback for picked points
    public void SetPickHandler(IndexPairHandler value)
    {
        pixelpoint = value;
    }

    // gets the fixed height of the drawing region in pixels
    public int GetFixedHeight()
    {
        return bmphpixels;
    }

    // sets the fixed height of the drawing region in pixels
    public void SetFixedHeight(int value)
    {
        // Takes effect only at the next UpdateView, and only once the width is also positive.
        bmphpixels = value;
    }

    // gets the fixed width of the drawing region in pixels
    public int GetFixedWidth()
    {
        return bmpwpixels;
    }

    // sets the fixed width of the drawing region in pixels
    public void SetFixedWidth(int value)
    {
        bmpwpixels = value;
    }

    // the length in pixels that a page of the extent is drawn at: the width of the drawing region
    public int GetReferenceLength()
    {
        return this.GetDocument().GetView().GetViewport().Width;
    }
}
