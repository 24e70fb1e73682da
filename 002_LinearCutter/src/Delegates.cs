/*
 * Declares six callback signatures in the global namespace. Four of them are marked
 * ComVisible(false), which keeps them out of what COM clients of the assembly can see.
 */
using System.Runtime.InteropServices;

public delegate void IndexPairHandler(int firstIndex, int secondIndex);

[ComVisible(false)]
public delegate int PartFilterHandler(NodeChain chain, bool flag);

public delegate void CommandLineHandler(string[] args);

[ComVisible(false)]
public delegate int IntCompareHandler(int left, int right);

[ComVisible(false)]
public delegate int ItemFilterHandler(TreeNode node, bool flag);

[ComVisible(false)]
public delegate int ItemSelector(TreeNode node);
