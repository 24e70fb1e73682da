// Stands in for the VSTO runtime (Microsoft.Office.Tools, .Excel, .Ribbon) and the VSTA runtime
// (Microsoft.VisualStudio.Tools.Applications.Runtime): how Excel starts an add-in, gives it the Application,
// and shows and presses its ribbon buttons. Only the members ThisAddIn, its ribbon and the host call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Excel;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class StartupObjectAttribute : Attribute
	{
		public StartupObjectAttribute(int order) { }
	}

	/// <summary>The calls the runtime makes on an add-in (ThisAddIn), in this order: Initialize, InitializeDataBindings,
	/// FinishInitialization (Startup), then CreateRibbonExtensibilityObject and RequestComAddInAutomationService when
	/// Office asks for its ribbon and its automation object, and OnShutdown at the end.</summary>
	public interface IEntryPoint
	{
		void Initialize(IServiceProvider hostContext);
		void InitializeDataBindings();
		void FinishInitialization();
		IRibbonExtensibility CreateRibbonExtensibilityObject();
		object RequestComAddInAutomationService();
		void OnShutdown();
	}

	/// <summary>The document data cache (an application add-in has none: AddInBase.DataHost is null).</summary>
	public interface ICachedDataProvider
	{
		bool IsCacheInitialized { get; }
		void FillCachedData(object hostItem);
		void StartCaching(object hostItem, string memberName);
		void StopCaching(object hostItem, string memberName);
		bool IsCached(object hostItem, string memberName);
		bool NeedsFill(object hostItem, string memberName);
	}
}

namespace Microsoft.Office.Tools
{
	public class AddInBase : IEntryPoint
	{
		readonly ApplicationFactory factory;

		protected AddInBase(ApplicationFactory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
		{
			this.factory = factory;
		}

		public event EventHandler Startup;
		public event EventHandler Shutdown;

		protected ICachedDataProvider DataHost => null;

		protected virtual void Initialize() { }
		protected virtual void InitializeDataBindings() { }
		protected virtual void FinishInitialization() { }
		protected virtual void OnStartup() { Startup?.Invoke(this, EventArgs.Empty); }
		protected virtual void OnShutdown() { Shutdown?.Invoke(this, EventArgs.Empty); }
		protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;
		protected virtual object RequestComAddInAutomationService() => null;

		/// <summary>The host's object of that type under that cookie (the Application given to the factory).</summary>
		protected T GetHostItem<T>(Type type, string primaryCookie)
		{
			if (primaryCookie != "Application" || !type.IsInstanceOfType(factory.Application) || !(factory.Application is T))
				throw new ArgumentException("no host item " + primaryCookie + " of type " + type);
			return (T)(object)factory.Application;
		}

		public void BeginInit() { }
		public void EndInit() { }

		void IEntryPoint.Initialize(IServiceProvider hostContext) => Initialize();
		void IEntryPoint.InitializeDataBindings() => InitializeDataBindings();
		void IEntryPoint.FinishInitialization() => FinishInitialization();
		IRibbonExtensibility IEntryPoint.CreateRibbonExtensibilityObject() => CreateRibbonExtensibilityObject();
		object IEntryPoint.RequestComAddInAutomationService() => RequestComAddInAutomationService();
		void IEntryPoint.OnShutdown() => OnShutdown();
	}

	/// <summary>Holds the add-in's task panes; the add-in adds none.</summary>
	public sealed class CustomTaskPaneCollection : IDisposable
	{
		internal CustomTaskPaneCollection() { }
		public void BeginInit() { }
		public void EndInit() { }
		public void Dispose() { }
	}

	/// <summary>Holds the add-in's smart tags; the add-in adds none.</summary>
	public sealed class SmartTagCollection : IDisposable
	{
		internal SmartTagCollection() { }
		public void BeginInit() { }
		public void EndInit() { }
		public void Dispose() { }
	}
}

namespace Microsoft.Office.Tools.Excel
{
	/// <summary>What the runtime hands ThisAddIn: the Excel Application it runs in, and the factories of its parts.</summary>
	public class ApplicationFactory
	{
		readonly RibbonFactory ribbonFactory = new RibbonFactory();

		public ApplicationFactory(Microsoft.Office.Interop.Excel.Application application) { Application = application; }

		internal Microsoft.Office.Interop.Excel.Application Application { get; }

		public RibbonFactory GetRibbonFactory() => ribbonFactory;

		public Microsoft.Office.Tools.CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
			=> new Microsoft.Office.Tools.CustomTaskPaneCollection();

		public Microsoft.Office.Tools.SmartTagCollection CreateSmartTagCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent)
			=> new Microsoft.Office.Tools.SmartTagCollection();
	}
}

namespace Microsoft.Office.Tools.Ribbon
{
	public interface IRibbonExtension
	{
	}

	public sealed class RibbonFactory
	{
		internal RibbonFactory() { }
		public IRibbonExtensibility CreateRibbonManager(IRibbonExtension[] ribbons) => new RibbonManager(ribbons);
		public RibbonTab CreateRibbonTab() => new RibbonTab();
		public RibbonGroup CreateRibbonGroup() => new RibbonGroup();
		public RibbonButton CreateRibbonButton() => new RibbonButton();
	}

	/// <summary>A ribbon as the VSTO designer builds it: RibbonType, and tabs holding groups holding buttons.</summary>
	public class RibbonBase : IRibbonExtension
	{
		public RibbonBase(RibbonFactory factory) { Factory = factory; }
		public RibbonFactory Factory { get; }
		public string Name { get; set; }
		public string RibbonType { get; set; }
		public IList<RibbonTab> Tabs { get; } = new List<RibbonTab>();
	}

	public abstract class RibbonControl
	{
		public string Name { get; set; }
		public string Label { get; set; }
	}

	public sealed class RibbonTab : RibbonControl
	{
		internal RibbonTab() { }
		public IList<RibbonGroup> Groups { get; } = new List<RibbonGroup>();
	}

	public sealed class RibbonGroup : RibbonControl
	{
		internal RibbonGroup() { }
		public IList<RibbonControl> Items { get; } = new List<RibbonControl>();
	}

	public delegate void RibbonControlEventHandler(object sender, RibbonControlEventArgs e);

	public sealed class RibbonControlEventArgs : EventArgs
	{
		internal RibbonControlEventArgs() { }
	}

	public sealed class RibbonButton : RibbonControl
	{
		internal RibbonButton() { }
		public event RibbonControlEventHandler Click;
		internal void OnClick() { Click?.Invoke(this, new RibbonControlEventArgs()); }
	}

	/// <summary>What CreateRibbonManager returns to Office: the customUI XML of the ribbons of a type (each button
	/// with its Name as id and onAction="OnAction"), and the OnAction callback Office makes when a button is pressed.</summary>
	public sealed class RibbonManager : IRibbonExtensibility
	{
		static readonly XNamespace ns = "http://schemas.microsoft.com/office/2009/07/customui";
		readonly IRibbonExtension[] ribbons;

		internal RibbonManager(IRibbonExtension[] ribbons) { this.ribbons = ribbons; }

		public string GetCustomUI(string RibbonID)
		{
			// Only buttons are written out here, and any other control in a group is dropped. VSTO
			// writes every ribbon control type into the customUI.
			return new XElement(ns + "customUI", new XElement(ns + "ribbon", new XElement(ns + "tabs",
				from RibbonBase ribbon in ribbons where ribbon.RibbonType == RibbonID
				from tab in ribbon.Tabs
				select new XElement(ns + "tab", new XAttribute("id", tab.Name), new XAttribute("label", tab.Label ?? string.Empty),
					from @group in tab.Groups
					select new XElement(ns + "group", new XAttribute("id", @group.Name), new XAttribute("label", @group.Label ?? string.Empty),
						from button in @group.Items.OfType<RibbonButton>()
						select new XElement(ns + "button", new XAttribute("id", button.Name), new XAttribute("label", button.Label ?? string.Empty),
							new XAttribute("onAction", "OnAction"))))))).ToString();
		}

		/// <summary>Presses the button with that id.</summary>
		public void OnAction(string controlId)
		{
			// Office calls a button's onAction callback with an IRibbonControl, not an id string.
			// This stub takes the id directly, finds the button by Name, and throws if there is
			// none.
			RibbonButton button = ribbons.OfType<RibbonBase>().SelectMany(r => r.Tabs).SelectMany(t => t.Groups)
				.SelectMany(g => g.Items).OfType<RibbonButton>().FirstOrDefault(b => b.Name == controlId);
			if (button == null)
				throw new ArgumentException("no ribbon button " + controlId);
			button.OnClick();
		}
	}
}
