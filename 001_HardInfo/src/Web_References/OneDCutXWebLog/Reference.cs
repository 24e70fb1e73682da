#pragma warning disable 1591

namespace Installer_Linear1D.OneDCutXWebLog {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.5420")]
    public delegate void AppendLogFileCompletedEventHandler(object sender, AppendLogFileCompletedEventArgs e);
}

#pragma warning restore 1591
