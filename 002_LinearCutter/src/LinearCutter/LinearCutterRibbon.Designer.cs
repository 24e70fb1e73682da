namespace LinearCutter
{
  partial class LinearCutterRibbon : Microsoft.Office.Tools.Ribbon.RibbonBase
  {
    public LinearCutterRibbon()
      : base(Globals.Factory.GetRibbonFactory())
    {
      InitializeComponent();
    }

    #region コンポーネント デザイナーで生成されたコード

    /// <summary>
    /// デザイナーのサポートに必要なメソッドです。
    /// このメソッドの内容をコード エディターで変更しないでください。
    /// </summary>
    private void InitializeComponent()
    {
      this.linearCutterTab = this.Factory.CreateRibbonTab();
      this.linearCutterGroup = this.Factory.CreateRibbonGroup();
      this.optionsButton = this.Factory.CreateRibbonButton();
      // 
      // linearCutterTab
      // 
      this.linearCutterTab.Groups.Add(this.linearCutterGroup);
      this.linearCutterTab.Label = "Linear Cutter";
      this.linearCutterTab.Name = "linearCutterTab";
      // 
      // linearCutterGroup
      // 
      this.linearCutterGroup.Items.Add(this.optionsButton);
      this.linearCutterGroup.Label = "Cutting";
      this.linearCutterGroup.Name = "linearCutterGroup";
      // 
      // optionsButton
      // 
      this.optionsButton.Label = "Linear Cutter";
      this.optionsButton.Name = "optionsButton";
      this.optionsButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.optionsButton_Click);
      // 
      // LinearCutterRibbon
      // 
      this.Name = "LinearCutterRibbon";
      this.RibbonType = "Microsoft.Excel.Workbook";
      this.Tabs.Add(this.linearCutterTab);
    }

    #endregion

    internal Microsoft.Office.Tools.Ribbon.RibbonTab linearCutterTab;
    internal Microsoft.Office.Tools.Ribbon.RibbonGroup linearCutterGroup;
    internal Microsoft.Office.Tools.Ribbon.RibbonButton optionsButton;
  }
}
