/*
 * Checks a cutting layout after the base solver has run. Prepare runs the base solver and, only if
 * it succeeds, turns the minimum and upper sizes into whole-unit offsets. CheckOverlaps tests
 * locked items and settings items against the cut entries of context's output. It then checks that
 * every side of each locked item either lies on its container's border or is covered by a matching
 * cut. The inner checks leave their message in errorMessage, and the outer check wraps that
 * message, so the calls must run in this order.
 */
using System;
using System.Windows.Forms;

[System.Runtime.InteropServices.ComVisible(false)]
public class Validator : CutSolverBase
{
    private int precision = 6;
    private ItemList settings;
    protected int pendingCount;
    protected double scaleFactor;
    /// <summary>
    /// Provides the output that the overlap and edge checks read; it must be set before
    /// CheckOverlaps runs.
    /// </summary>
    protected GeometryCollection context;
    protected int minOffset;
    protected int maxOffset;

    public Validator()
        : base()
    {
    }

    void UpdateOffsets()
    {
        if (this.GetBoundMode() != BoundMode.FO)
        {
            // Math.Round rounds halves to even, so a minimum of 12.5 with a UnitScale of 5 gives
            // 2.5, which becomes 2.
            this.minOffset = (int)Math.Round(this.GetMinimumSize() / Convert.ToDouble(this.UnitScale));
            this.maxOffset = (int)Math.Round(this.GetUpperLimit() / Convert.ToDouble(this.UnitScale));
        }
        else
        {
            minOffset = 0;
            maxOffset = 0;
        }
    }

    protected bool Prepare()
    {
        if (base.RunSolver())
        {
            this.UpdateOffsets();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks for a cut entry covering the edge from (a, e) to (aa, se), within tolerance. An entry
    /// whose first and third values match counts as vertical. A vertical edge needs the same x, an
    /// entry starting no lower than e and an entry ending no earlier than se. A horizontal edge
    /// needs the same y and an entry spanning a to aa. It returns an empty string on a match and
    /// otherwise a message that includes the number of entries scanned.
    /// </summary>
    string FindSupportingCut(IndexedResultSet cs, bool vert, int zone, double a, double e, double aa, double se)
    {
        int i;
        int mii;
        double h;
        int zkol;
        double w;
        double sh;
        bool ver;
        double sw;
        int zoneId = 0;

        // A zone of -1 scans every used entry across all zones by overall index.
        if (zone == -1)
            zkol = cs.GetUsedCount();
        else
            zkol = cs.GetEntryLength(zone);
        for (i = 0; i < zkol; i++)
        {
            if (zone == -1)
                cs.TryGetEntryByIndex(i, out zoneId, out h, out w, out sh, out sw, out mii);
            else
                cs.TryGetEntry(zone, i, out h, out w, out sh, out sw, out mii);
            ver = this.AreApproxEqual(h, sh);
            if (vert == ver)
            {
                if (ver)
                {
                    if (this.AreApproxEqual(a, h) && (e + tolerance >= w || this.AreApproxEqual(e, w)) && (se <= sw + tolerance || this.AreApproxEqual(se, sw)))
                        return string.Empty;
                }
                else
                {
                    if (this.AreApproxEqual(e, w))
                        if (a + tolerance >= h || this.AreApproxEqual(a, h))
                            if (aa <= sh + tolerance || this.AreApproxEqual(aa, sh))
                                return string.Empty;
                }
            }
        }

        return string.Format(StringResolver.Resolve(-605689346), zkol);
    }

    bool CheckEdge(int Num, double x1, double y1, double x2, double y2, string info)
    {
        bool vert = this.AreApproxEqual(x1, x2);

        // Edges on x = 0 or on the container width pass without any search; for example, with
        // width 1000, an edge at x = 1000 passes at once.
        if (vert)
        {
            if (this.AreApproxEqual(x1, 0.0) || (this.AreApproxEqual(x2, this.GetContainers().GetWidth())))
                return true;
        }
        else
        {
            // The height limit is the current item's height, unless some container is selected, in
            // which case the container height is used.
            double mlm = this.GetCurrentItem().GetHeight();
            if (this.GetContainers().CountSelected() > 0)
            {
                mlm = this.GetContainers().GetHeight();
            }
            if (this.AreApproxEqual(y1, 0.0) || (this.AreApproxEqual(y2, mlm)))
                return true;
        }

        this.errorMessage = this.FindSupportingCut(this.GetContext().GetOutput(), vert, Num, x1, y1, x2, y2);

        if (string.IsNullOrEmpty(this.errorMessage))
            return true;

        this.errorMessage = string.Format(StringResolver.Resolve(-605689367), new object[] { x1, x2, y1, y2, info, errorMessage });

        return false;
    }

    /// <summary>
    /// Tests every cut entry in the item's own zone, taken from its label index. An item with empty
    /// label text is named by its list position i in the message.
    /// </summary>
    bool CheckItemOverlaps(int i, LabeledArc p, IndexedResultSet cs, string zInfo, string pInfo)
    {
        int k = cs.GetEntryLength(p.GetLabelIndex());
        string info = p.GetLabelText();

        if (string.IsNullOrEmpty(info))
            info = i.ToString();

        for (int j = 0; j < k; j++)
        {
            double x, x1, y, y1;
            int ii;

            cs.TryGetEntry(p.GetLabelIndex(), j, out x, out y, out x1, out y1, out ii);

            if (this.IsOverlappingRect(p, p.GetLabelIndex(), x, y, x1, y1))
            {

                this.errorMessage = string.Format(StringResolver.Resolve(-605689435), zInfo, info, p.GetLabelIndex(), j, pInfo, x, y, x1, y1, ii);
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns true at once when overlaps are allowed, and false at the first failing check.
    /// </summary>
    protected override bool CheckOverlaps()
    {
        if (this.allowsOverlap)
        {
            return true;
        }
        if (!base.CheckOverlaps())
        {
            return false;
        }

        LabeledArc o;
        for (int i = 0; i < this.GetSolutionSet().GetCount(); i++)
        {
            // Each element must be a LabeledArc; any other type throws InvalidCastException here.
            o = (LabeledArc)( (LayoutItem)this.GetSolutionSet()[i]);

            if (o.IsLocked2() && (!this.CheckItemOverlaps(i, o, this.GetContext().GetOutput(), StringResolver.Resolve(-605689152), StringResolver.Resolve(-605689101))))
            {
                return false;
            }
        }
        if (this.GetSettings() != null)
        {
            for (int i = 0; i < this.GetSettings().GetCount(); i++)
            {
                o = (LabeledArc)((LayoutItem)this.GetSettings()[i]);
                if (!this.CheckItemOverlaps(i, o, this.GetContext().GetOutput(), StringResolver.Resolve(-605689115), StringResolver.Resolve(-605689101)))
                {
                    return false;
                }
            }
        }

        string zInfo = string.Empty;

        for (int i = 0; i < this.GetSolutionSet().GetCount(); i++)
        {
            o = (LabeledArc)( (LayoutItem)this.GetSolutionSet()[i]);

            if (o.IsLocked2())
            {
                // With a container selection, the item's container is selected first and then
                // switched to by its selected index; otherwise the label index is used directly.
                if (this.GetContainers().CountSelected() > 0)
                {
                    this.GetContainers().SelectItem(o.GetLabelIndex());
                    this.SwitchToContainer(this.GetContainers().GetSelectedIndex());
                }
                else
                {
                    this.SwitchToContainer(o.GetLabelIndex());
                }
                // Checks the left side, the side at Y + Height, the right side and the side at Y.
                // The || stops at the first failing side, so errorMessage describes that side.
                if (!this.CheckEdge(o.GetLabelIndex(), o.GetX(), o.GetY(), o.GetX(), o.GetY() + o.GetHeight(), StringResolver.Resolve(-605689193))
                    || !this.CheckEdge(o.GetLabelIndex(), o.GetX(), o.GetY() + o.GetHeight(), o.GetX() + o.GetWidth(), o.GetY() + o.GetHeight(), StringResolver.Resolve(-605689188))
                    || !this.CheckEdge(o.GetLabelIndex(), o.GetX() + o.GetWidth(), o.GetY(), o.GetX() + o.GetWidth(), o.GetY() + o.GetHeight(), StringResolver.Resolve(-605689214))
                    || !this.CheckEdge(o.GetLabelIndex(), o.GetX(), o.GetY(), o.GetX() + o.GetWidth(), o.GetY(), StringResolver.Resolve(-605689162)))
                {
                    if (!string.IsNullOrEmpty(o.GetLabelText()))
                    {
                        zInfo = o.GetLabelText();
                    }
                    else
                    {
                        zInfo = i.ToString();
                    }
                    this.errorMessage = string.Format(StringResolver.Resolve(-605689159),
                        zInfo, o.GetLabelIndex(), errorMessage, tolerance);
                    return false;
                }
            }
        }

        return true;
    }

    public GeometryCollection GetContext()
    {
        return this.context;
    }

    public void SetContext(GeometryCollection Tr)
    {
        this.context = Tr;
    }

    public ItemList GetSettings()
    {
        return this.settings;
    }

    public void SetSettings(ItemList Obr)
    {
        this.settings = Obr;
    }

    public int GetPrecision()
    {
        return this.precision;
    }

    public void SetPrecision(int Qty)
    {
        this.precision = Qty;
    }
}
