/// <summary>
/// One link of a cutting pattern: a tree of parts (Root) cut in one direction,
/// followed by the next link and a branch link
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public sealed class NodeChain
{
    public bool IsHorizontal;
    public TreeNode Root;
    // position kept for a later layout, -1 = placed by the layout
    public int FixedX = -1;
    public int FixedY = -1;
    public bool RightFirst;
    private NodeChain next;
    private NodeChain branch;

    public NodeChain()
    {
    }

    public NodeChain GetNext()
    {
        return next;
    }

    public void SetNext(NodeChain value)
    {
        next = value;
    }

    public NodeChain GetBranch()
    {
        return branch;
    }

    public void SetBranch(NodeChain value)
    {
        branch = value;
    }

    /// <summary>
    /// The part the link starts with
    /// </summary>
    public int GetId()
    {
        if (Root == null)
        {
            return -1;
        }
        return Root.GetMagnitude();
    }

    /// <summary>
    /// Follows next links only; branch links are never entered.
    /// </summary>
    public NodeChain GetLast()
    {
        NodeChain last = this;
        while (last.next != null)
        {
            last = last.next;
        }
        return last;
    }

    /// <summary>
    /// Number of links from this one along the next links
    /// </summary>
    public int GetLength()
    {
        int length = 0;
        // Counts this link too, so the result is at least 1.
        for (NodeChain chain = this; chain != null; chain = chain.next)
        {
            length++;
        }
        return length;
    }

    /// <summary>
    /// Number of parts in the trees of this link, its branch and its next links
    /// </summary>
    public int GetCount()
    {
        int count = 0;
        // Each branch is counted recursively with its own next links, so branches nested n deep
        // recurse n levels.
        for (NodeChain chain = this; chain != null; chain = chain.next)
        {
            if (chain.Root != null)
            {
                count += chain.Root.CountNodes();
            }
            if (chain.branch != null)
            {
                count += chain.branch.GetCount();
            }
        }
        return count;
    }

    /// <summary>
    /// Whether the root strip goes on to the right: along the right children
    /// of the root when horizontal, along its left children when vertical
    /// </summary>
    public bool ExtendsRight()
    {
        if (Root == null)
        {
            return false;
        }
        if (IsHorizontal)
        {
            return Root.GetRight() != null;
        }
        return Root.GetLeft() != null;
    }

    /// <summary>
    /// Turns the link to the other direction, the root keeps its extents
    /// </summary>
    public void Rotate()
    {
        IsHorizontal = !IsHorizontal;
        if (Root != null)
        {
            // Swapping the children together with the direction keeps ExtendsRight reading the
            // same child, so its answer does not change.
            Root.SwapChildren();
        }
    }

    /// <summary>
    /// Only unlinks this link; the links it pointed to keep their own next and branch.
    /// </summary>
    public void Clear()
    {
        Root = null;
        next = null;
        branch = null;
    }

    /// <summary>
    /// Deep copy: root, branch and the whole next chain are cloned, recursing once per link along
    /// next.
    /// </summary>
    public NodeChain Clone()
    {
        NodeChain copy = new NodeChain();
        copy.IsHorizontal = IsHorizontal;
        copy.FixedX = FixedX;
        copy.FixedY = FixedY;
        copy.RightFirst = RightFirst;
        if (Root != null)
        {
            copy.Root = Root.CloneNode();
        }
        if (branch != null)
        {
            copy.branch = branch.Clone();
        }
        if (next != null)
        {
            copy.next = next.Clone();
        }
        return copy;
    }
}
