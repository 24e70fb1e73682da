/*
 * A terminal tree node holding two integers, the base node value and a stored value, plus a weight
 * and a lock flag. Flipping swaps the two, and area is their product, which a flip leaves
 * unchanged.
 */
using System.Runtime.InteropServices;

[ComVisible(false)]
public sealed class DualValueNode : TreeNode
{
	private int storedValue;
	public double Weight;
	public bool IsLocked;
	public DualValueNode(int value, int stored)
		: base(value)
	{
		storedValue = stored;
	}
	protected override bool ComputeTerminal()
	{
		return true;
	}
	protected override void SetLeftCore(TreeNode node)
	{
		base.SetLeftCore(node);
	}
	protected override void SetRightCore(TreeNode node)
	{
		base.SetRightCore(node);
	}
	public override void FlipSign()
	{
		// E.g. 30 and 20 become 20 and 30; a second flip restores them.
		int previous = nodeValue;
		nodeValue = storedValue;
		storedValue = previous;
	}
	public int GetStoredValue()
	{
		return storedValue;
	}
	public void SetStoredValue(int value)
	{
		storedValue = value;
	}
	public int GetValue2()
	{
		return nodeValue;
	}
	public void SetValue2(int value)
	{
		nodeValue = value;
	}
	public double ComputeArea()
	{
		return (double)GetValue2() * (double)GetStoredValue();
	}
	public override TreeNode CloneNode()
	{
		// Copies both values, the weight and the lock flag, then clones each child subtree.
		DualValueNode clone = new DualValueNode(nodeValue, storedValue);
		clone.Weight = Weight;
		clone.IsLocked = IsLocked;
		if (GetRight() != null)
		{
			clone.SetRight(GetRight().CloneNode());
		}
		if (GetLeft() != null)
		{
			clone.SetLeft(GetLeft().CloneNode());
		}
		return clone;
	}
}
