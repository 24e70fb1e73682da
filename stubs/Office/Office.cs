// Stands in for the Office shared library (Microsoft.Office.Core) and the COM add-in contract (Extensibility):
// only the types LinearCutter names.

namespace Microsoft.Office.Core
{
	public enum MsoTriState { msoTrue = -1, msoFalse = 0 }

	/// <summary>What an add-in hands Office as its ribbon (here the host takes the RibbonManager behind it).</summary>
	public interface IRibbonExtensibility
	{
	}
}

namespace Extensibility
{
	/// <summary>Only here so that `using Extensibility;` in OptimizationRun.cs compiles: nothing implements or calls it.</summary>
	public interface IDTExtensibility2
	{
	}
}
