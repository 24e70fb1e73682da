namespace LinearCutter
{
  [Microsoft.VisualStudio.Tools.Applications.Runtime.StartupObjectAttribute(0)]
  [global::System.Security.Permissions.PermissionSetAttribute(global::System.Security.Permissions.SecurityAction.Demand, Name = "FullTrust")]
  public sealed partial class ThisAddIn : Microsoft.Office.Tools.AddInBase
  {
    #region VSTO generated code

    internal Microsoft.Office.Tools.CustomTaskPaneCollection CustomTaskPanes;
    internal Microsoft.Office.Tools.SmartTagCollection VstoSmartTags;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    internal Microsoft.Office.Interop.Excel.Application Application;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    private object missing = global::System.Type.Missing;

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ThisAddIn(Microsoft.Office.Tools.Excel.ApplicationFactory factory, System.IServiceProvider serviceProvider) 
  : 
      base(factory, serviceProvider, "LinearCutterAddInPriviVo1", "ThisAddIn")
    {
      Globals.Factory = factory;
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    protected override void Initialize() {
      base.Initialize();
      this.Application = this.GetHostItem<Microsoft.Office.Interop.Excel.Application>(typeof(Microsoft.Office.Interop.Excel.Application), "Application");
      Globals.ThisAddIn = this;
      global::System.Windows.Forms.Application.EnableVisualStyles();
      this.InitializeCachedData();
      this.InitializeControls();
      this.InitializeComponents();
      this.InitializeData();
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    protected override void FinishInitialization() {
      this.InternalStartup();
      this.OnStartup();
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    protected override void InitializeDataBindings() {
      this.BeginInitialization();
      this.BindToData();
      this.EndInitialization();
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void InitializeCachedData() {
      if ((this.DataHost == null)) {
        return;
      }
      if (this.DataHost.IsCacheInitialized) {
        this.DataHost.FillCachedData(this);
      }
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void InitializeData() {
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void BindToData() {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void StartCaching(string MemberName) {
      this.DataHost.StartCaching(this, MemberName);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void StopCaching(string MemberName) {
      this.DataHost.StopCaching(this, MemberName);
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private bool IsCached(string MemberName) {
      return this.DataHost.IsCached(this, MemberName);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void BeginInitialization() {
      this.BeginInit();
      this.CustomTaskPanes.BeginInit();
      this.VstoSmartTags.BeginInit();
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void EndInitialization() {
      this.VstoSmartTags.EndInit();
      this.CustomTaskPanes.EndInit();
      this.EndInit();
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void InitializeControls() {
      this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
      this.VstoSmartTags = Globals.Factory.CreateSmartTagCollection(null, null, "VstoSmartTags", "VstoSmartTags", this);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private void InitializeComponents() {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    private bool NeedsFill(string MemberName) {
      return this.DataHost.NeedsFill(this, MemberName);
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "17.0.0.0")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    protected override void OnShutdown() {
      ((System.IDisposable)(this.VstoSmartTags)).Dispose();
      ((System.IDisposable)(this.CustomTaskPanes)).Dispose();
      base.OnShutdown();
    }
    #endregion
  }
}
