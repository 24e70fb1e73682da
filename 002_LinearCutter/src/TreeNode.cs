/// <summary>
/// Binary tree node holding an int whose sign carries a flag. A flagged node stores -1 - a, so even
/// 0 has a separate flagged form, and GetMagnitude recovers a: a = 3 is stored as -4 and read back
/// as 3. Subclasses decide which nodes are terminal through ComputeTerminal. They can also step
/// into child assignment through SetLeftCore and SetRightCore, which SetLeft and SetRight call but
/// SwapChildren bypasses. Search, counting and depth visit the right child before the left, and
/// terminal nodes count as empty.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class TreeNode
{
    protected int nodeValue;
    private TreeNode left;
    private TreeNode right;
    public bool IsMarked;

    public TreeNode(int a, bool g)
        : base()
    {
        if (g)
        {
            this.nodeValue = -1 - a;
        }
        else
        {
            this.nodeValue = a;
        }
    }

    public TreeNode(int a)
        : base()
    {
        nodeValue = a;
    }

    public TreeNode()
        : base()
    {
    }

    protected virtual bool ComputeTerminal()
    {
        return false;
    }

    public bool IsTerminal()
    {
        return this.ComputeTerminal();
    }

    protected virtual void SetLeftCore(TreeNode v)
    {
        this.left = v;
    }

    public TreeNode GetLeft()
    {
        return left;
    }

    public void SetLeft(TreeNode v)
    {
        this.SetLeftCore(v);
    }

    protected virtual void SetRightCore(TreeNode v)
    {
        this.right = v;
    }

    public TreeNode GetRight()
    {
        return right;
    }

    public void SetRight(TreeNode v)
    {
        this.SetRightCore(v);
    }

    /// <summary>
    /// Follows left links to the last node of the chain; right children are ignored.
    /// </summary>
    public TreeNode GetRoot()
    {
        if (left != null)
        {
            return left.GetRoot();
        }
        return this;
    }

    /// <summary>
    /// Deep copy built with the base constructor, so subclass fields are not carried over unless a
    /// subclass overrides this.
    /// </summary>
    public virtual TreeNode CloneNode()
    {
        TreeNode v = new TreeNode(nodeValue)
        {
            IsMarked = IsMarked
        };

        if (GetRight() != null)
        {
            v.SetRight(GetRight().CloneNode());
        }
        if (GetLeft() != null)
        {
            v.SetLeft(GetLeft().CloneNode());
        }
        return v;
    }

    public bool IsNegative()
    {
        return nodeValue < 0;
    }

    public int GetMagnitude()
    {
        if (nodeValue < 0)
            return -nodeValue - 1;
        return nodeValue;
    }

    public int GetValue()
    {
        return nodeValue;
    }

    /// <summary>
    /// Applying this twice restores the value: 3 becomes -4 and then 3 again.
    /// </summary>
    public virtual void FlipSign()
    {
        nodeValue = -nodeValue - 1;
    }

    public void SwapChildren()
    {
        TreeNode tmp = left;
        left = right;
        right = tmp;
    }

    /// <summary>
    /// Walks down the left chain and cuts off the first terminal left child it meets, together with
    /// everything below it.
    /// </summary>
    public void PruneTerminal()
    {
        if (left == null)
        {
            return;
        }
        if (left.IsTerminal())
        {
            left = null;
        }
        else
        {
            left.PruneTerminal();
        }
    }


    public void SetValue(int value)
    {
        nodeValue = value;
    }



    /// <summary>
    /// Checks this node first, then the right subtree, then the left, returning the first match or
    /// null.
    /// </summary>
    public TreeNode FindByValue(int value)
    {
        if (nodeValue == value)
        {
            return this;
        }

        TreeNode r = null;

        if (GetRight() != null)
        {
            r = GetRight().FindByValue(value);
            if (r != null)
                return r;
        }

        if (GetLeft() != null)
        {
            r = GetLeft().FindByValue(value);
        }

        return r;
    }


    public TreeNode FindByMagnitude(int value)
    {
        if (GetMagnitude() == value)
        {
            return this;
        }

        TreeNode r = null;

        if (GetRight() != null)
        {
            r = GetRight().FindByMagnitude(value);
            if (r != null)
                return r;
        }

        if (GetLeft() != null)
        {
            r = GetLeft().FindByMagnitude(value);
        }

        return r;
    }


    public int CountNodes()
    {
        if (IsTerminal())
            return 0;

        int c = 1;

        if (GetRight() != null)
        {
            c += GetRight().CountNodes();
        }
        if (GetLeft() != null)
        {
            c += GetLeft().CountNodes();
        }
        return c;
    }

    /// <summary>
    /// Only right links add a level; a left child's depth is compared rather than added. For
    /// example, a chain of three non-terminal left nodes has depth 1.
    /// </summary>
    public int MaxDepth()
    {
        if (IsTerminal())
            return 0;
        int r;
        int c = 1;

        if (GetRight() != null)
        {
            c += GetRight().MaxDepth();
        }
        r = 0;
        if (GetLeft() != null)
        {
            r = GetLeft().MaxDepth();
            if (r > c)
                c = r;
        }
        return c;
    }
}
