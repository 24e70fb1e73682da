// Stands in for the Office shared library (Microsoft.Office.Core) and the COM add-in contract (Extensibility):
// only the types LinearCutter names.
using System;

namespace Microsoft.Office.Core
{
	public enum MsoTriState { msoTrue = -1, msoFalse = 0 }

	/// <summary>What Office asks a ribbon provider: the customUI XML of a ribbon type; the buttons in it call back by their id.</summary>
	public interface IRibbonExtensibility
	{
		string GetCustomUI(string RibbonID);
	}
}

namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1, ext_cm_External = 2, ext_cm_CommandLine = 3 }
	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

	/// <summary>The interface of a COM add-in that Office connects to.</summary>
	public interface IDTExtensibility2
	{
		void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}
