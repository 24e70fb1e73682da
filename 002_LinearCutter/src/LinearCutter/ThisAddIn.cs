/*
 * Sets up the Excel add-in. One helper instance is shared between the ribbon and the host
 * application, which is attached on startup. One lazily created RuntimeCutter is handed out as the
 * add-in's COM automation object.
 */
using System;
using Microsoft.Office.Tools.Ribbon;
using Office = Microsoft.Office.Core;

namespace LinearCutter
{
  public sealed partial class ThisAddIn
  {
    /// <summary>
    /// Created at field initialization, so the ribbon can receive this same instance even before
    /// Startup assigns its Application.
    /// </summary>
    private ExcelHelper fExcelManager = new ExcelHelper();

    private void ThisAddIn_Startup(object sender, System.EventArgs e)
    {
      fExcelManager.ExcelApplication = Application;
    }

    private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
    {
    }

    protected override Microsoft.Office.Core.IRibbonExtensibility CreateRibbonExtensibilityObject()
    {
      LinearCutterRibbon lCreate = new LinearCutterRibbon();
      lCreate.fctExcelSupport = fExcelManager;
      return Globals.Factory.GetRibbonFactory().CreateRibbonManager(new IRibbonExtension[] {lCreate});
    }

    private RuntimeCutter fRuntimeCutter;

    /// <summary>
    /// Created on the first request and then reused, so every automation caller receives the same
    /// object.
    /// </summary>
    protected override object RequestComAddInAutomationService()
    {
      if (fRuntimeCutter == null)
        fRuntimeCutter = new RuntimeCutter();
      return fRuntimeCutter;
    }

    #region VSTO と ThisAddin のコード

    /// <summary>
    /// デザイナのサポートに必要なメソッドです。
    /// このメソッドの内容をコード エディターで変更しないでください。
    /// </summary>
    private void InternalStartup()
    {
      // FinishInitialization calls this method before OnStartup, so these handlers are attached
      // before Startup is raised.
      this.Startup += new System.EventHandler(ThisAddIn_Startup);
      this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
    }
    
    #endregion
  }
}
