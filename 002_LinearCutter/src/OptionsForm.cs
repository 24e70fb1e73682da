/// <summary>
/// 本マクロの設定画面のフォーム
/// </summary>
public sealed class OptionsForm : System.Windows.Forms.Form
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.TabControl tabControl1;
    private System.Windows.Forms.TabPage tabPage1;
    private System.Windows.Forms.TabPage tabPage3;
    private System.Windows.Forms.TabPage tabPage7;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button runButton;
    private System.Windows.Forms.Button helpButton;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox inputCellText2;
    private System.Windows.Forms.Button inputCellButton2;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox inputCellText1;
    private System.Windows.Forms.Button inputCellButton1;
    private System.Windows.Forms.TextBox inputCellText4;
    private System.Windows.Forms.Button inputCellButton4;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.TextBox inputCellText3;
    private System.Windows.Forms.Button inputCellButton3;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.TextBox inputCellText14;
    private System.Windows.Forms.Button inputCellButton14;
    private System.Windows.Forms.Label label7;
    private System.Windows.Forms.TextBox inputCellText12;
    private System.Windows.Forms.Button inputCellButton12;
    private System.Windows.Forms.Label label8;
    private System.Windows.Forms.TextBox inputCellText13;
    private System.Windows.Forms.Button inputCellButton13;
    private System.Windows.Forms.Label label9;
    private System.Windows.Forms.GroupBox groupBox3;
    private System.Windows.Forms.TextBox inputValueText1;
    private System.Windows.Forms.Label label10;
    private System.Windows.Forms.Label label11;
    private System.Windows.Forms.TextBox inputValueText2;
    private System.Windows.Forms.Label label12;
    private System.Windows.Forms.CheckBox optionOneCheckBox;
    private System.Windows.Forms.Button okButton;
    private System.Windows.Forms.Button registerButton;
    private System.Windows.Forms.GroupBox groupBox4;
    private System.Windows.Forms.TextBox inputValueText4;
    private System.Windows.Forms.Label label13;
    private System.Windows.Forms.TextBox inputValueText3;
    private System.Windows.Forms.Label label14;
    private System.Windows.Forms.TabPage tabPage8;
    private System.Windows.Forms.Label label15;
    private System.Windows.Forms.CheckBox optionThreeCheckBox;
    private System.Windows.Forms.GroupBox optionThreeGroupBox;
    private System.Windows.Forms.Label label16;
    private System.Windows.Forms.CheckBox optionFiveCheckBox;
    private System.Windows.Forms.CheckBox optionTwoCheckBox;
    private System.Windows.Forms.GroupBox groupBox5;
    private System.Windows.Forms.ComboBox precisionComboBox;
    private System.Windows.Forms.Label label17;
    private System.Windows.Forms.CheckBox optionFourCheckBox;
    private System.Windows.Forms.RadioButton optionSixOffRadioButton;
    private System.Windows.Forms.RadioButton optionSixRadioButton;
    private System.Windows.Forms.CheckBox optionSevenCheckBox;
    private System.Windows.Forms.GroupBox optionSevenGroupBox;
    private System.Windows.Forms.RadioButton optionThirteenRadioButton;
    private System.Windows.Forms.RadioButton optionThirteenOffRadioButton;
    private System.Windows.Forms.CheckBox optionEightCheckBox;
    private System.Windows.Forms.TextBox inputCellText6;
    private System.Windows.Forms.Button inputCellButton6;
    private System.Windows.Forms.Label label18;
    private System.Windows.Forms.TextBox inputCellText5;
    private System.Windows.Forms.Button inputCellButton5;
    private System.Windows.Forms.Label label19;
    private System.Windows.Forms.TextBox inputCellText16;
    private System.Windows.Forms.Button inputCellButton16;
    private System.Windows.Forms.Label label20;
    private System.Windows.Forms.TextBox inputCellText15;
    private System.Windows.Forms.Button inputCellButton15;
    private System.Windows.Forms.Label label21;
    private System.Windows.Forms.CheckBox optionTwelveCheckBox;
    private System.Windows.Forms.TabPage tabPage4;
    private System.Windows.Forms.CheckBox optionFourteenCheckBox;
    private System.Windows.Forms.GroupBox optionFourteenGroupBox;
    private System.Windows.Forms.Label label22;
    private System.Windows.Forms.TextBox inputCellText18;
    private System.Windows.Forms.Button inputCellButton18;
    private System.Windows.Forms.Label label23;
    private System.Windows.Forms.TextBox inputCellText17;
    private System.Windows.Forms.Button inputCellButton17;
    private System.Windows.Forms.PictureBox toolbarPictureBox;
    private System.Windows.Forms.PictureBox chartPictureBox;
    private System.Windows.Forms.CheckBox optionSixteenCheckBox;
    private System.Windows.Forms.CheckBox optionFifteenCheckBox;
    private System.Windows.Forms.PictureBox statusPictureBox;
    private System.Windows.Forms.GroupBox groupBox6;
    private System.Windows.Forms.TextBox inputValueText6;
    private System.Windows.Forms.Label label24;
    private System.Windows.Forms.Label label25;
    private System.Windows.Forms.CheckBox optionNineCheckBox;
    private System.Windows.Forms.GroupBox optionTwelveGroupBox;
    private System.Windows.Forms.TextBox inputValueText5;
    private System.Windows.Forms.Label label26;
    private System.Windows.Forms.Label label27;
    private System.Windows.Forms.Label label28;
    private System.Windows.Forms.TabPage tabPage2;
    private System.Windows.Forms.CheckBox optionEighteenCheckBox;
    private System.Windows.Forms.GroupBox optionEighteenGroupBox;
    private System.Windows.Forms.Label label29;
    private System.Windows.Forms.TextBox inputCellText11;
    private System.Windows.Forms.Button inputCellButton11;
    private System.Windows.Forms.Label label30;
    private System.Windows.Forms.TextBox inputCellText10;
    private System.Windows.Forms.Button inputCellButton10;
    private System.Windows.Forms.Label label31;
    private System.Windows.Forms.Label label32;
    private System.Windows.Forms.TextBox inputCellText9;
    private System.Windows.Forms.Button inputCellButton9;
    private System.Windows.Forms.Label label33;
    private System.Windows.Forms.TextBox inputCellText7;
    private System.Windows.Forms.Button inputCellButton7;
    private System.Windows.Forms.Label label34;
    private System.Windows.Forms.TextBox inputCellText8;
    private System.Windows.Forms.Button inputCellButton8;
    private System.Windows.Forms.CheckBox optionTenCheckBox;
    private System.Windows.Forms.CheckBox optionTwentyTwoCheckBox;
    private System.Windows.Forms.CheckBox optionTwentyThreeCheckBox;
    private System.Windows.Forms.CheckBox optionElevenCheckBox;
    private System.Windows.Forms.CheckBox optionSeventeenCheckBox;
    private System.Windows.Forms.TabPage tabPage6;
    private System.Windows.Forms.GroupBox optionNineteenGroupBox;
    private System.Windows.Forms.CheckBox optionNineteenCheckBox;
    private System.Windows.Forms.Label label35;
    private System.Windows.Forms.Label label36;
    private System.Windows.Forms.ComboBox zoomLevelComboBox;
    private System.Windows.Forms.GroupBox groupBox7;
    private System.Windows.Forms.TextBox trackBarValueText;
    private System.Windows.Forms.Label label37;
    private System.Windows.Forms.Label label38;
    private System.Windows.Forms.Label label39;
    private System.Windows.Forms.TrackBar valueTrackBar;
    private System.Windows.Forms.Label label40;
    private System.Windows.Forms.Label label41;
    private System.Windows.Forms.CheckBox optionTwentyFourCheckBox;
    private System.Windows.Forms.CheckBox optionTwentySixCheckBox;
    private System.Windows.Forms.TabPage tabPage5;
    private System.Windows.Forms.GroupBox optionTwentyGroupBox;
    private System.Windows.Forms.ComboBox rowCountComboBox;
    private System.Windows.Forms.Label label42;
    private System.Windows.Forms.GroupBox optionTwentyOneGroupBox;
    private System.Windows.Forms.Label label43;
    private System.Windows.Forms.Label label44;
    private System.Windows.Forms.CheckBox optionTwentyFiveCheckBox;
    private System.Windows.Forms.CheckBox optionTwentyCheckBox;
    private System.Windows.Forms.CheckBox optionTwentyOneCheckBox;
    private SheetBindings bindings;
    private ExcelHelper excel;
    /// <summary>
    /// Created once per form; UpdateTitle, Run and code entry all use this one instance.
    /// </summary>
    private StringOption license = new StringOption(false);
    /// <summary>
    /// Passed for the optional arguments of the Excel COM calls.
    /// </summary>
    private object missing = System.Reflection.Missing.Value;

    public OptionsForm()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
        this.tabControl1 = new System.Windows.Forms.TabControl();
        this.tabPage1 = new System.Windows.Forms.TabPage();
        this.groupBox1 = new System.Windows.Forms.GroupBox();
        this.inputCellText6 = new System.Windows.Forms.TextBox();
        this.inputCellButton6 = new System.Windows.Forms.Button();
        this.label18 = new System.Windows.Forms.Label();
        this.inputCellText5 = new System.Windows.Forms.TextBox();
        this.inputCellButton5 = new System.Windows.Forms.Button();
        this.label19 = new System.Windows.Forms.Label();
        this.label5 = new System.Windows.Forms.Label();
        this.inputCellText3 = new System.Windows.Forms.TextBox();
        this.inputCellButton3 = new System.Windows.Forms.Button();
        this.inputCellText4 = new System.Windows.Forms.TextBox();
        this.inputCellButton4 = new System.Windows.Forms.Button();
        this.label3 = new System.Windows.Forms.Label();
        this.label4 = new System.Windows.Forms.Label();
        this.inputCellText1 = new System.Windows.Forms.TextBox();
        this.inputCellButton1 = new System.Windows.Forms.Button();
        this.label1 = new System.Windows.Forms.Label();
        this.inputCellText2 = new System.Windows.Forms.TextBox();
        this.inputCellButton2 = new System.Windows.Forms.Button();
        this.label2 = new System.Windows.Forms.Label();
        this.tabPage2 = new System.Windows.Forms.TabPage();
        this.optionEighteenCheckBox = new System.Windows.Forms.CheckBox();
        this.optionEighteenGroupBox = new System.Windows.Forms.GroupBox();
        this.inputCellText11 = new System.Windows.Forms.TextBox();
        this.inputCellButton11 = new System.Windows.Forms.Button();
        this.label30 = new System.Windows.Forms.Label();
        this.inputCellText10 = new System.Windows.Forms.TextBox();
        this.inputCellButton10 = new System.Windows.Forms.Button();
        this.label31 = new System.Windows.Forms.Label();
        this.label32 = new System.Windows.Forms.Label();
        this.inputCellText9 = new System.Windows.Forms.TextBox();
        this.inputCellButton9 = new System.Windows.Forms.Button();
        this.label33 = new System.Windows.Forms.Label();
        this.inputCellText7 = new System.Windows.Forms.TextBox();
        this.inputCellButton7 = new System.Windows.Forms.Button();
        this.label34 = new System.Windows.Forms.Label();
        this.inputCellText8 = new System.Windows.Forms.TextBox();
        this.inputCellButton8 = new System.Windows.Forms.Button();
        this.label29 = new System.Windows.Forms.Label();
        this.tabPage3 = new System.Windows.Forms.TabPage();
        this.groupBox2 = new System.Windows.Forms.GroupBox();
        this.inputCellText16 = new System.Windows.Forms.TextBox();
        this.inputCellButton16 = new System.Windows.Forms.Button();
        this.label20 = new System.Windows.Forms.Label();
        this.inputCellText15 = new System.Windows.Forms.TextBox();
        this.inputCellButton15 = new System.Windows.Forms.Button();
        this.label21 = new System.Windows.Forms.Label();
        this.label6 = new System.Windows.Forms.Label();
        this.inputCellText14 = new System.Windows.Forms.TextBox();
        this.inputCellButton14 = new System.Windows.Forms.Button();
        this.label7 = new System.Windows.Forms.Label();
        this.inputCellText12 = new System.Windows.Forms.TextBox();
        this.inputCellButton12 = new System.Windows.Forms.Button();
        this.label8 = new System.Windows.Forms.Label();
        this.inputCellText13 = new System.Windows.Forms.TextBox();
        this.inputCellButton13 = new System.Windows.Forms.Button();
        this.label9 = new System.Windows.Forms.Label();
        this.tabPage4 = new System.Windows.Forms.TabPage();
        this.optionFourteenCheckBox = new System.Windows.Forms.CheckBox();
        this.optionFourteenGroupBox = new System.Windows.Forms.GroupBox();
        this.optionSeventeenCheckBox = new System.Windows.Forms.CheckBox();
        this.groupBox6 = new System.Windows.Forms.GroupBox();
        this.label25 = new System.Windows.Forms.Label();
        this.inputValueText6 = new System.Windows.Forms.TextBox();
        this.label24 = new System.Windows.Forms.Label();
        this.statusPictureBox = new System.Windows.Forms.PictureBox();
        this.label28 = new System.Windows.Forms.Label();
        this.optionFifteenCheckBox = new System.Windows.Forms.CheckBox();
        this.optionSixteenCheckBox = new System.Windows.Forms.CheckBox();
        this.chartPictureBox = new System.Windows.Forms.PictureBox();
        this.toolbarPictureBox = new System.Windows.Forms.PictureBox();
        this.label22 = new System.Windows.Forms.Label();
        this.inputCellText18 = new System.Windows.Forms.TextBox();
        this.inputCellButton18 = new System.Windows.Forms.Button();
        this.label23 = new System.Windows.Forms.Label();
        this.inputCellText17 = new System.Windows.Forms.TextBox();
        this.inputCellButton17 = new System.Windows.Forms.Button();
        this.tabPage6 = new System.Windows.Forms.TabPage();
        this.optionNineteenCheckBox = new System.Windows.Forms.CheckBox();
        this.optionNineteenGroupBox = new System.Windows.Forms.GroupBox();
        this.groupBox7 = new System.Windows.Forms.GroupBox();
        this.label41 = new System.Windows.Forms.Label();
        this.label40 = new System.Windows.Forms.Label();
        this.label38 = new System.Windows.Forms.Label();
        this.label39 = new System.Windows.Forms.Label();
        this.valueTrackBar = new System.Windows.Forms.TrackBar();
        this.trackBarValueText = new System.Windows.Forms.TextBox();
        this.label37 = new System.Windows.Forms.Label();
        this.zoomLevelComboBox = new System.Windows.Forms.ComboBox();
        this.label35 = new System.Windows.Forms.Label();
        this.label36 = new System.Windows.Forms.Label();
        this.tabPage7 = new System.Windows.Forms.TabPage();
        this.groupBox3 = new System.Windows.Forms.GroupBox();
        this.optionTwentySixCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwentyTwoCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwelveCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwelveGroupBox = new System.Windows.Forms.GroupBox();
        this.inputValueText5 = new System.Windows.Forms.TextBox();
        this.label26 = new System.Windows.Forms.Label();
        this.label27 = new System.Windows.Forms.Label();
        this.groupBox4 = new System.Windows.Forms.GroupBox();
        this.inputValueText4 = new System.Windows.Forms.TextBox();
        this.label13 = new System.Windows.Forms.Label();
        this.inputValueText3 = new System.Windows.Forms.TextBox();
        this.label14 = new System.Windows.Forms.Label();
        this.registerButton = new System.Windows.Forms.Button();
        this.optionOneCheckBox = new System.Windows.Forms.CheckBox();
        this.inputValueText2 = new System.Windows.Forms.TextBox();
        this.label12 = new System.Windows.Forms.Label();
        this.inputValueText1 = new System.Windows.Forms.TextBox();
        this.label10 = new System.Windows.Forms.Label();
        this.label11 = new System.Windows.Forms.Label();
        this.tabPage8 = new System.Windows.Forms.TabPage();
        this.optionTwentyFourCheckBox = new System.Windows.Forms.CheckBox();
        this.optionElevenCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwentyThreeCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTenCheckBox = new System.Windows.Forms.CheckBox();
        this.optionNineCheckBox = new System.Windows.Forms.CheckBox();
        this.optionEightCheckBox = new System.Windows.Forms.CheckBox();
        this.optionSevenCheckBox = new System.Windows.Forms.CheckBox();
        this.groupBox5 = new System.Windows.Forms.GroupBox();
        this.optionSixOffRadioButton = new System.Windows.Forms.RadioButton();
        this.optionSixRadioButton = new System.Windows.Forms.RadioButton();
        this.precisionComboBox = new System.Windows.Forms.ComboBox();
        this.label17 = new System.Windows.Forms.Label();
        this.optionThreeCheckBox = new System.Windows.Forms.CheckBox();
        this.optionThreeGroupBox = new System.Windows.Forms.GroupBox();
        this.optionFourCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwoCheckBox = new System.Windows.Forms.CheckBox();
        this.label16 = new System.Windows.Forms.Label();
        this.optionFiveCheckBox = new System.Windows.Forms.CheckBox();
        this.label15 = new System.Windows.Forms.Label();
        this.optionSevenGroupBox = new System.Windows.Forms.GroupBox();
        this.optionThirteenRadioButton = new System.Windows.Forms.RadioButton();
        this.optionThirteenOffRadioButton = new System.Windows.Forms.RadioButton();
        this.panel1 = new System.Windows.Forms.Panel();
        this.okButton = new System.Windows.Forms.Button();
        this.cancelButton = new System.Windows.Forms.Button();
        this.runButton = new System.Windows.Forms.Button();
        this.helpButton = new System.Windows.Forms.Button();
        this.tabPage5 = new System.Windows.Forms.TabPage();
        this.optionTwentyGroupBox = new System.Windows.Forms.GroupBox();
        this.rowCountComboBox = new System.Windows.Forms.ComboBox();
        this.label42 = new System.Windows.Forms.Label();
        this.optionTwentyOneGroupBox = new System.Windows.Forms.GroupBox();
        this.label43 = new System.Windows.Forms.Label();
        this.label44 = new System.Windows.Forms.Label();
        this.optionTwentyFiveCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwentyCheckBox = new System.Windows.Forms.CheckBox();
        this.optionTwentyOneCheckBox = new System.Windows.Forms.CheckBox();
        this.tabControl1.SuspendLayout();
        this.tabPage1.SuspendLayout();
        this.groupBox1.SuspendLayout();
        this.tabPage2.SuspendLayout();
        this.optionEighteenGroupBox.SuspendLayout();
        this.tabPage3.SuspendLayout();
        this.groupBox2.SuspendLayout();
        this.tabPage4.SuspendLayout();
        this.optionFourteenGroupBox.SuspendLayout();
        this.groupBox6.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.chartPictureBox)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.toolbarPictureBox)).BeginInit();
        this.tabPage6.SuspendLayout();
        this.optionNineteenGroupBox.SuspendLayout();
        this.groupBox7.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.valueTrackBar)).BeginInit();
        this.tabPage7.SuspendLayout();
        this.groupBox3.SuspendLayout();
        this.optionTwelveGroupBox.SuspendLayout();
        this.groupBox4.SuspendLayout();
        this.tabPage8.SuspendLayout();
        this.groupBox5.SuspendLayout();
        this.optionThreeGroupBox.SuspendLayout();
        this.optionSevenGroupBox.SuspendLayout();
        this.panel1.SuspendLayout();
        this.tabPage5.SuspendLayout();
        this.optionTwentyGroupBox.SuspendLayout();
        this.optionTwentyOneGroupBox.SuspendLayout();
        this.SuspendLayout();
        //入力マス
        this.tabControl1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.tabControl1.Controls.Add(this.tabPage1);
        this.tabControl1.Controls.Add(this.tabPage2);
        this.tabControl1.Controls.Add(this.tabPage3);
        this.tabControl1.Controls.Add(this.tabPage4);
        this.tabControl1.Controls.Add(this.tabPage5);
        this.tabControl1.Controls.Add(this.tabPage6);
        this.tabControl1.Controls.Add(this.tabPage7);
        this.tabControl1.Controls.Add(this.tabPage8);
        this.tabControl1.Location = new System.Drawing.Point(0, 4);
        this.tabControl1.Name = StringResolver.Resolve(-605707133);
        this.tabControl1.SelectedIndex = 0;
        this.tabControl1.Size = new System.Drawing.Size(520, 517);
        this.tabControl1.TabIndex = 0;
        this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
        this.tabPage1.Controls.Add(this.groupBox1);
        this.tabPage1.Controls.Add(this.label2);
        this.tabPage1.Location = new System.Drawing.Point(4, 23);
        this.tabPage1.Name = StringResolver.Resolve(-605707083);
        this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage1.Size = new System.Drawing.Size(512, 490);
        this.tabPage1.TabIndex = 0;
        this.tabPage1.Text = StringResolver.Resolve(-605698048);
        this.tabPage1.UseVisualStyleBackColor = true;
        this.groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox1.Controls.Add(this.inputCellText6);
        this.groupBox1.Controls.Add(this.inputCellButton6);
        this.groupBox1.Controls.Add(this.label18);
        this.groupBox1.Controls.Add(this.inputCellText5);
        this.groupBox1.Controls.Add(this.inputCellButton5);
        this.groupBox1.Controls.Add(this.label19);
        this.groupBox1.Controls.Add(this.label5);
        this.groupBox1.Controls.Add(this.inputCellText3);
        this.groupBox1.Controls.Add(this.inputCellButton3);
        this.groupBox1.Controls.Add(this.inputCellText4);
        this.groupBox1.Controls.Add(this.inputCellButton4);
        this.groupBox1.Controls.Add(this.label3);
        this.groupBox1.Controls.Add(this.label4);
        this.groupBox1.Controls.Add(this.inputCellText1);
        this.groupBox1.Controls.Add(this.inputCellButton1);
        this.groupBox1.Controls.Add(this.label1);
        this.groupBox1.Controls.Add(this.inputCellText2);
        this.groupBox1.Controls.Add(this.inputCellButton2);
        this.groupBox1.Location = new System.Drawing.Point(10, 64);
        this.groupBox1.Name = StringResolver.Resolve(-605695032);
        this.groupBox1.Size = new System.Drawing.Size(489, 371);
        this.groupBox1.TabIndex = 0;
        this.groupBox1.TabStop = false;
        this.inputCellText6.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText6.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText6.Location = new System.Drawing.Point(12, 312);
        this.inputCellText6.Name = StringResolver.Resolve(-605707098);
        this.inputCellText6.Size = new System.Drawing.Size(438, 20);
        this.inputCellText6.TabIndex = 20;
        this.inputCellButton6.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton6.Location = new System.Drawing.Point(450, 310);
        this.inputCellButton6.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton6.Name = StringResolver.Resolve(-605707169);
        this.inputCellButton6.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton6.TabIndex = 21;
        this.inputCellButton6.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton6.UseVisualStyleBackColor = true;
        this.label18.AutoSize = true;
        this.label18.Location = new System.Drawing.Point(7, 292);
        this.label18.Name = StringResolver.Resolve(-605707138);
        this.label18.Size = new System.Drawing.Size(329, 14);
        this.label18.TabIndex = 22;
        this.label18.Text = StringResolver.Resolve(-605707168);
        this.inputCellText5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText5.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText5.Location = new System.Drawing.Point(12, 256);
        this.inputCellText5.Name = StringResolver.Resolve(-605706796);
        this.inputCellText5.Size = new System.Drawing.Size(438, 20);
        this.inputCellText5.TabIndex = 17;
        this.inputCellButton5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton5.Location = new System.Drawing.Point(450, 255);
        this.inputCellButton5.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton5.Name = StringResolver.Resolve(-605706803);
        this.inputCellButton5.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton5.TabIndex = 18;
        this.inputCellButton5.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton5.UseVisualStyleBackColor = true;
        this.label19.AutoSize = true;
        this.label19.Location = new System.Drawing.Point(7, 236);
        this.label19.Name = StringResolver.Resolve(-605706778);
        this.label19.Size = new System.Drawing.Size(311, 14);
        this.label19.TabIndex = 19;
        this.label19.Text = StringResolver.Resolve(-605706776);
        this.label5.AutoSize = true;
        this.label5.Location = new System.Drawing.Point(8, 125);
        this.label5.Name = StringResolver.Resolve(-605695265);
        this.label5.Size = new System.Drawing.Size(317, 14);
        this.label5.TabIndex = 16;
        this.label5.Text = StringResolver.Resolve(-605706927);
        this.inputCellText3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText3.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText3.Location = new System.Drawing.Point(11, 145);
        this.inputCellText3.Name = StringResolver.Resolve(-605707001);
        this.inputCellText3.Size = new System.Drawing.Size(438, 20);
        this.inputCellText3.TabIndex = 4;
        this.inputCellButton3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton3.Location = new System.Drawing.Point(450, 144);
        this.inputCellButton3.Name = StringResolver.Resolve(-605706957);
        this.inputCellButton3.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton3.TabIndex = 5;
        this.inputCellButton3.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton3.UseVisualStyleBackColor = true;
        this.inputCellText4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText4.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText4.Location = new System.Drawing.Point(12, 202);
        this.inputCellText4.Name = StringResolver.Resolve(-605706961);
        this.inputCellText4.Size = new System.Drawing.Size(438, 20);
        this.inputCellText4.TabIndex = 6;
        this.inputCellButton4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton4.Location = new System.Drawing.Point(450, 201);
        this.inputCellButton4.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton4.Name = StringResolver.Resolve(-605706533);
        this.inputCellButton4.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton4.TabIndex = 7;
        this.inputCellButton4.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton4.UseVisualStyleBackColor = true;
        this.label3.AutoSize = true;
        this.label3.Location = new System.Drawing.Point(7, 182);
        this.label3.Name = StringResolver.Resolve(-605695045);
        this.label3.Size = new System.Drawing.Size(322, 14);
        this.label3.TabIndex = 11;
        this.label3.Text = StringResolver.Resolve(-605706505);
        this.label4.AutoSize = true;
        this.label4.Location = new System.Drawing.Point(8, 68);
        this.label4.Name = StringResolver.Resolve(-605694891);
        this.label4.Size = new System.Drawing.Size(262, 14);
        this.label4.TabIndex = 10;
        this.label4.Text = StringResolver.Resolve(-605706564);
        this.inputCellText1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText1.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText1.Location = new System.Drawing.Point(12, 36);
        this.inputCellText1.Name = StringResolver.Resolve(-605706625);
        this.inputCellText1.Size = new System.Drawing.Size(438, 20);
        this.inputCellText1.TabIndex = 0;
        this.inputCellButton1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton1.Location = new System.Drawing.Point(450, 34);
        this.inputCellButton1.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton1.Name = StringResolver.Resolve(-605706642);
        this.inputCellButton1.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton1.TabIndex = 1;
        this.inputCellButton1.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton1.UseVisualStyleBackColor = true;
        this.label1.AutoSize = true;
        this.label1.Location = new System.Drawing.Point(8, 15);
        this.label1.Name = StringResolver.Resolve(-605695211);
        this.label1.Size = new System.Drawing.Size(286, 14);
        this.label1.TabIndex = 7;
        this.label1.Text = StringResolver.Resolve(-605706723);
        this.inputCellText2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText2.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText2.Location = new System.Drawing.Point(12, 89);
        this.inputCellText2.Name = StringResolver.Resolve(-605706279);
        this.inputCellText2.Size = new System.Drawing.Size(438, 20);
        this.inputCellText2.TabIndex = 2;
        this.inputCellButton2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton2.Location = new System.Drawing.Point(450, 87);
        this.inputCellButton2.Name = StringResolver.Resolve(-605706252);
        this.inputCellButton2.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton2.TabIndex = 3;
        this.inputCellButton2.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton2.UseVisualStyleBackColor = true;
        this.label2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label2.Location = new System.Drawing.Point(11, 10);
        this.label2.Name = StringResolver.Resolve(-605695160);
        this.label2.Size = new System.Drawing.Size(488, 51);
        this.label2.TabIndex = 8;
        this.label2.Text = StringResolver.Resolve(-605706257);
        this.tabPage2.Controls.Add(this.optionEighteenCheckBox);
        this.tabPage2.Controls.Add(this.optionEighteenGroupBox);
        this.tabPage2.Location = new System.Drawing.Point(4, 23);
        this.tabPage2.Name = StringResolver.Resolve(-605706030);
        this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage2.Size = new System.Drawing.Size(512, 490);
        this.tabPage2.TabIndex = 5;
        this.tabPage2.Text = StringResolver.Resolve(-605706034);
        this.tabPage2.UseVisualStyleBackColor = true;
        this.optionEighteenCheckBox.AutoSize = true;
        this.optionEighteenCheckBox.Location = new System.Drawing.Point(24, 7);
        this.optionEighteenCheckBox.Name = StringResolver.Resolve(-605705989);
        this.optionEighteenCheckBox.Size = new System.Drawing.Size(190, 18);
        this.optionEighteenCheckBox.TabIndex = 2;
        this.optionEighteenCheckBox.Text = StringResolver.Resolve(-605706089);
        this.optionEighteenCheckBox.UseVisualStyleBackColor = true;
        this.optionEighteenCheckBox.CheckedChanged += new System.EventHandler((sender, e) =>
        {
            this.optionEighteenGroupBox.Enabled = this.optionEighteenCheckBox.Checked;
        });
        this.optionEighteenGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionEighteenGroupBox.Controls.Add(this.inputCellText11);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellButton11);
        this.optionEighteenGroupBox.Controls.Add(this.label30);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellText10);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellButton10);
        this.optionEighteenGroupBox.Controls.Add(this.label31);
        this.optionEighteenGroupBox.Controls.Add(this.label32);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellText9);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellButton9);
        this.optionEighteenGroupBox.Controls.Add(this.label33);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellText7);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellButton7);
        this.optionEighteenGroupBox.Controls.Add(this.label34);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellText8);
        this.optionEighteenGroupBox.Controls.Add(this.inputCellButton8);
        this.optionEighteenGroupBox.Controls.Add(this.label29);
        this.optionEighteenGroupBox.Location = new System.Drawing.Point(10, 7);
        this.optionEighteenGroupBox.Name = StringResolver.Resolve(-605706050);
        this.optionEighteenGroupBox.Size = new System.Drawing.Size(491, 413);
        this.optionEighteenGroupBox.TabIndex = 3;
        this.optionEighteenGroupBox.TabStop = false;
        this.inputCellText11.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText11.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText11.Location = new System.Drawing.Point(12, 369);
        this.inputCellText11.Name = StringResolver.Resolve(-605706070);
        this.inputCellText11.Size = new System.Drawing.Size(438, 20);
        this.inputCellText11.TabIndex = 36;
        this.inputCellButton11.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton11.Location = new System.Drawing.Point(450, 367);
        this.inputCellButton11.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton11.Name = StringResolver.Resolve(-605706162);
        this.inputCellButton11.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton11.TabIndex = 37;
        this.inputCellButton11.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton11.UseVisualStyleBackColor = true;
        this.label30.AutoSize = true;
        this.label30.Location = new System.Drawing.Point(7, 349);
        this.label30.Name = StringResolver.Resolve(-605706142);
        this.label30.Size = new System.Drawing.Size(329, 14);
        this.label30.TabIndex = 37;
        this.label30.Text = StringResolver.Resolve(-605707168);
        this.inputCellText10.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText10.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText10.Location = new System.Drawing.Point(12, 305);
        this.inputCellText10.Name = StringResolver.Resolve(-605706220);
        this.inputCellText10.Size = new System.Drawing.Size(438, 20);
        this.inputCellText10.TabIndex = 34;
        this.inputCellButton10.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton10.Location = new System.Drawing.Point(450, 304);
        this.inputCellButton10.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton10.Name = StringResolver.Resolve(-605706232);
        this.inputCellButton10.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton10.TabIndex = 35;
        this.inputCellButton10.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton10.UseVisualStyleBackColor = true;
        this.label31.AutoSize = true;
        this.label31.Location = new System.Drawing.Point(7, 285);
        this.label31.Name = StringResolver.Resolve(-605706196);
        this.label31.Size = new System.Drawing.Size(311, 14);
        this.label31.TabIndex = 34;
        this.label31.Text = StringResolver.Resolve(-605706776);
        this.label32.AutoSize = true;
        this.label32.Location = new System.Drawing.Point(8, 221);
        this.label32.Name = StringResolver.Resolve(-605705762);
        this.label32.Size = new System.Drawing.Size(269, 14);
        this.label32.TabIndex = 31;
        this.label32.Text = StringResolver.Resolve(-605705792);
        this.inputCellText9.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText9.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText9.Location = new System.Drawing.Point(11, 241);
        this.inputCellText9.Name = StringResolver.Resolve(-605705855);
        this.inputCellText9.Size = new System.Drawing.Size(439, 20);
        this.inputCellText9.TabIndex = 27;
        this.inputCellButton9.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton9.Location = new System.Drawing.Point(450, 240);
        this.inputCellButton9.Name = StringResolver.Resolve(-605705800);
        this.inputCellButton9.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton9.TabIndex = 28;
        this.inputCellButton9.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton9.UseVisualStyleBackColor = true;
        this.label33.AutoSize = true;
        this.label33.Location = new System.Drawing.Point(8, 156);
        this.label33.Name = StringResolver.Resolve(-605705889);
        this.label33.Size = new System.Drawing.Size(262, 14);
        this.label33.TabIndex = 30;
        this.label33.Text = StringResolver.Resolve(-605706564);
        this.inputCellText7.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText7.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText7.Location = new System.Drawing.Point(12, 117);
        this.inputCellText7.Name = StringResolver.Resolve(-605705919);
        this.inputCellText7.Size = new System.Drawing.Size(438, 20);
        this.inputCellText7.TabIndex = 23;
        this.inputCellButton7.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton7.Location = new System.Drawing.Point(450, 115);
        this.inputCellButton7.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton7.Name = StringResolver.Resolve(-605705861);
        this.inputCellButton7.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton7.TabIndex = 24;
        this.inputCellButton7.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton7.UseVisualStyleBackColor = true;
        this.label34.AutoSize = true;
        this.label34.Location = new System.Drawing.Point(8, 96);
        this.label34.Name = StringResolver.Resolve(-605705963);
        this.label34.Size = new System.Drawing.Size(286, 14);
        this.label34.TabIndex = 29;
        this.label34.Text = StringResolver.Resolve(-605706723);
        this.inputCellText8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText8.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText8.Location = new System.Drawing.Point(12, 177);
        this.inputCellText8.Name = StringResolver.Resolve(-605705977);
        this.inputCellText8.Size = new System.Drawing.Size(438, 20);
        this.inputCellText8.TabIndex = 25;
        this.inputCellButton8.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton8.Location = new System.Drawing.Point(450, 175);
        this.inputCellButton8.Name = StringResolver.Resolve(-605705923);
        this.inputCellButton8.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton8.TabIndex = 26;
        this.inputCellButton8.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton8.UseVisualStyleBackColor = true;
        this.label29.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label29.Location = new System.Drawing.Point(10, 24);
        this.label29.Name = StringResolver.Resolve(-605705517);
        this.label29.Size = new System.Drawing.Size(468, 60);
        this.label29.TabIndex = 9;
        this.label29.Text = resources.GetString(StringResolver.Resolve(-605705531));
        this.tabPage3.Controls.Add(this.groupBox2);
        this.tabPage3.Controls.Add(this.label9);
        this.tabPage3.Location = new System.Drawing.Point(4, 23);
        this.tabPage3.Name = StringResolver.Resolve(-605705486);
        this.tabPage3.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage3.Size = new System.Drawing.Size(512, 490);
        this.tabPage3.TabIndex = 1;
        this.tabPage3.Text = StringResolver.Resolve(-605697585);
        this.tabPage3.UseVisualStyleBackColor = true;
        this.groupBox2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox2.Controls.Add(this.inputCellText16);
        this.groupBox2.Controls.Add(this.inputCellButton16);
        this.groupBox2.Controls.Add(this.label20);
        this.groupBox2.Controls.Add(this.inputCellText15);
        this.groupBox2.Controls.Add(this.inputCellButton15);
        this.groupBox2.Controls.Add(this.label21);
        this.groupBox2.Controls.Add(this.label6);
        this.groupBox2.Controls.Add(this.inputCellText14);
        this.groupBox2.Controls.Add(this.inputCellButton14);
        this.groupBox2.Controls.Add(this.label7);
        this.groupBox2.Controls.Add(this.inputCellText12);
        this.groupBox2.Controls.Add(this.inputCellButton12);
        this.groupBox2.Controls.Add(this.label8);
        this.groupBox2.Controls.Add(this.inputCellText13);
        this.groupBox2.Controls.Add(this.inputCellButton13);
        this.groupBox2.Location = new System.Drawing.Point(10, 64);
        this.groupBox2.Name = StringResolver.Resolve(-605705501);
        this.groupBox2.Size = new System.Drawing.Size(489, 349);
        this.groupBox2.TabIndex = 0;
        this.groupBox2.TabStop = false;
        this.inputCellText16.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText16.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText16.Location = new System.Drawing.Point(11, 302);
        this.inputCellText16.Name = StringResolver.Resolve(-605705581);
        this.inputCellText16.Size = new System.Drawing.Size(438, 20);
        this.inputCellText16.TabIndex = 26;
        this.inputCellButton16.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton16.Location = new System.Drawing.Point(449, 300);
        this.inputCellButton16.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton16.Name = StringResolver.Resolve(-605705587);
        this.inputCellButton16.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton16.TabIndex = 27;
        this.inputCellButton16.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton16.UseVisualStyleBackColor = true;
        this.label20.AutoSize = true;
        this.label20.Location = new System.Drawing.Point(6, 282);
        this.label20.Name = StringResolver.Resolve(-605705561);
        this.label20.Size = new System.Drawing.Size(301, 14);
        this.label20.TabIndex = 28;
        this.label20.Text = StringResolver.Resolve(-605705559);
        this.inputCellText15.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText15.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText15.Location = new System.Drawing.Point(11, 244);
        this.inputCellText15.Name = StringResolver.Resolve(-605705710);
        this.inputCellText15.Size = new System.Drawing.Size(438, 20);
        this.inputCellText15.TabIndex = 23;
        this.inputCellButton15.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton15.Location = new System.Drawing.Point(449, 243);
        this.inputCellButton15.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton15.Name = StringResolver.Resolve(-605705716);
        this.inputCellButton15.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton15.TabIndex = 24;
        this.inputCellButton15.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton15.UseVisualStyleBackColor = true;
        this.label21.AutoSize = true;
        this.label21.Location = new System.Drawing.Point(6, 224);
        this.label21.Name = StringResolver.Resolve(-605705690);
        this.label21.Size = new System.Drawing.Size(312, 14);
        this.label21.TabIndex = 25;
        this.label21.Text = StringResolver.Resolve(-605705688);
        this.label6.AutoSize = true;
        this.label6.Location = new System.Drawing.Point(6, 157);
        this.label6.Name = StringResolver.Resolve(-605695670);
        this.label6.Size = new System.Drawing.Size(260, 14);
        this.label6.TabIndex = 16;
        this.label6.Text = StringResolver.Resolve(-605705313);
        this.inputCellText14.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText14.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText14.Location = new System.Drawing.Point(11, 178);
        this.inputCellText14.Name = StringResolver.Resolve(-605705391);
        this.inputCellText14.Size = new System.Drawing.Size(438, 20);
        this.inputCellText14.TabIndex = 4;
        this.inputCellButton14.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton14.Location = new System.Drawing.Point(450, 177);
        this.inputCellButton14.Name = StringResolver.Resolve(-605705394);
        this.inputCellButton14.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton14.TabIndex = 5;
        this.inputCellButton14.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton14.UseVisualStyleBackColor = true;
        this.label7.AutoSize = true;
        this.label7.Location = new System.Drawing.Point(7, 91);
        this.label7.Name = StringResolver.Resolve(-605694513);
        this.label7.Size = new System.Drawing.Size(251, 14);
        this.label7.TabIndex = 10;
        this.label7.Text = StringResolver.Resolve(-605705349);
        this.inputCellText12.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText12.BackColor = System.Drawing.Color.OldLace;
        this.inputCellText12.Location = new System.Drawing.Point(12, 48);
        this.inputCellText12.Name = StringResolver.Resolve(-605705409);
        this.inputCellText12.Size = new System.Drawing.Size(438, 20);
        this.inputCellText12.TabIndex = 0;
        this.inputCellButton12.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton12.Location = new System.Drawing.Point(450, 47);
        this.inputCellButton12.Margin = new System.Windows.Forms.Padding(1);
        this.inputCellButton12.Name = StringResolver.Resolve(-605705425);
        this.inputCellButton12.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton12.TabIndex = 1;
        this.inputCellButton12.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton12.UseVisualStyleBackColor = true;
        this.label8.AutoSize = true;
        this.label8.Location = new System.Drawing.Point(7, 26);
        this.label8.Name = StringResolver.Resolve(-605694565);
        this.label8.Size = new System.Drawing.Size(279, 14);
        this.label8.TabIndex = 7;
        this.label8.Text = StringResolver.Resolve(-605704993);
        this.inputCellText13.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText13.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText13.Location = new System.Drawing.Point(12, 111);
        this.inputCellText13.Name = StringResolver.Resolve(-605705060);
        this.inputCellText13.Size = new System.Drawing.Size(438, 20);
        this.inputCellText13.TabIndex = 2;
        this.inputCellButton13.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton13.Location = new System.Drawing.Point(450, 110);
        this.inputCellButton13.Name = StringResolver.Resolve(-605705080);
        this.inputCellButton13.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton13.TabIndex = 3;
        this.inputCellButton13.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton13.UseVisualStyleBackColor = true;
        this.label9.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label9.Location = new System.Drawing.Point(11, 14);
        this.label9.Name = StringResolver.Resolve(-605694532);
        this.label9.Size = new System.Drawing.Size(491, 34);
        this.label9.TabIndex = 10;
        this.label9.Text = StringResolver.Resolve(-605705052);
        this.tabPage4.Controls.Add(this.optionFourteenCheckBox);
        this.tabPage4.Controls.Add(this.optionFourteenGroupBox);
        this.tabPage4.Location = new System.Drawing.Point(4, 23);
        this.tabPage4.Name = StringResolver.Resolve(-605705166);
        this.tabPage4.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage4.Size = new System.Drawing.Size(512, 490);
        this.tabPage4.TabIndex = 4;
        this.tabPage4.Text = StringResolver.Resolve(-605705181);
        this.tabPage4.UseVisualStyleBackColor = true;
        this.optionFourteenCheckBox.AutoSize = true;
        this.optionFourteenCheckBox.Location = new System.Drawing.Point(24, 7);
        this.optionFourteenCheckBox.Name = StringResolver.Resolve(-605704750);
        this.optionFourteenCheckBox.Size = new System.Drawing.Size(226, 18);
        this.optionFourteenCheckBox.TabIndex = 0;
        this.optionFourteenCheckBox.Text = StringResolver.Resolve(-605704765);
        this.optionFourteenCheckBox.UseVisualStyleBackColor = true;
        this.optionFourteenCheckBox.CheckedChanged += new System.EventHandler((sender, e) =>
        {
            UpdateOptionFourteenState();
        });
        this.optionFourteenGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionFourteenGroupBox.Controls.Add(this.optionSeventeenCheckBox);
        this.optionFourteenGroupBox.Controls.Add(this.groupBox6);
        this.optionFourteenGroupBox.Controls.Add(this.optionFifteenCheckBox);
        this.optionFourteenGroupBox.Controls.Add(this.optionSixteenCheckBox);
        this.optionFourteenGroupBox.Controls.Add(this.chartPictureBox);
        this.optionFourteenGroupBox.Controls.Add(this.toolbarPictureBox);
        this.optionFourteenGroupBox.Controls.Add(this.label22);
        this.optionFourteenGroupBox.Controls.Add(this.inputCellText18);
        this.optionFourteenGroupBox.Controls.Add(this.inputCellButton18);
        this.optionFourteenGroupBox.Controls.Add(this.label23);
        this.optionFourteenGroupBox.Controls.Add(this.inputCellText17);
        this.optionFourteenGroupBox.Controls.Add(this.inputCellButton17);
        this.optionFourteenGroupBox.Location = new System.Drawing.Point(10, 7);
        this.optionFourteenGroupBox.Name = StringResolver.Resolve(-605704814);
        this.optionFourteenGroupBox.Size = new System.Drawing.Size(493, 442);
        this.optionFourteenGroupBox.TabIndex = 1;
        this.optionFourteenGroupBox.TabStop = false;
        this.optionSeventeenCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionSeventeenCheckBox.Checked = true;
        this.optionSeventeenCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.optionSeventeenCheckBox.Location = new System.Drawing.Point(21, 398);
        this.optionSeventeenCheckBox.Name = StringResolver.Resolve(-605704829);
        this.optionSeventeenCheckBox.Size = new System.Drawing.Size(462, 34);
        this.optionSeventeenCheckBox.TabIndex = 24;
        this.optionSeventeenCheckBox.Text = StringResolver.Resolve(-605704784);
        this.optionSeventeenCheckBox.UseVisualStyleBackColor = true;
        this.groupBox6.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox6.Controls.Add(this.label25);
        this.groupBox6.Controls.Add(this.inputValueText6);
        this.groupBox6.Controls.Add(this.label24);
        this.groupBox6.Controls.Add(this.statusPictureBox);
        this.groupBox6.Controls.Add(this.label28);
        this.groupBox6.Location = new System.Drawing.Point(18, 226);
        this.groupBox6.Name = StringResolver.Resolve(-605704927);
        this.groupBox6.Size = new System.Drawing.Size(460, 94);
        this.groupBox6.TabIndex = 23;
        this.groupBox6.TabStop = false;
        this.groupBox6.Text = StringResolver.Resolve(-605704485);
        this.label25.AutoSize = true;
        this.label25.Location = new System.Drawing.Point(19, 38);
        this.label25.Name = StringResolver.Resolve(-605704464);
        this.label25.Size = new System.Drawing.Size(100, 14);
        this.label25.TabIndex = 25;
        this.label25.Text = StringResolver.Resolve(-605704468);
        this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.inputValueText6.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputValueText6.BackColor = System.Drawing.Color.OldLace;
        this.inputValueText6.Location = new System.Drawing.Point(18, 60);
        this.inputValueText6.Name = StringResolver.Resolve(-605704574);
        this.inputValueText6.Size = new System.Drawing.Size(251, 20);
        this.inputValueText6.TabIndex = 23;
        this.inputValueText6.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CellText_KeyPress);
        this.label24.AutoSize = true;
        this.label24.Location = new System.Drawing.Point(19, 20);
        this.label24.Name = StringResolver.Resolve(-605704516);
        this.label24.Size = new System.Drawing.Size(157, 14);
        this.label24.TabIndex = 24;
        this.label24.Text = StringResolver.Resolve(-605704536);
        this.label24.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.statusPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.statusPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.statusPictureBox.Image = ImageResources.GetStatusBitmap();
        this.statusPictureBox.Location = new System.Drawing.Point(319, 15);
        this.statusPictureBox.Name = StringResolver.Resolve(-605704591);
        this.statusPictureBox.Size = new System.Drawing.Size(121, 67);
        this.statusPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        this.statusPictureBox.TabIndex = 22;
        this.statusPictureBox.TabStop = false;
        this.label28.Location = new System.Drawing.Point(15, 20);
        this.label28.Name = StringResolver.Resolve(-605704597);
        this.label28.Size = new System.Drawing.Size(204, 57);
        this.label28.TabIndex = 26;
        this.label28.Text = StringResolver.Resolve(-605704700);
        this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.optionFifteenCheckBox.AutoSize = true;
        this.optionFifteenCheckBox.Checked = true;
        this.optionFifteenCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.optionFifteenCheckBox.Location = new System.Drawing.Point(22, 326);
        this.optionFifteenCheckBox.Name = StringResolver.Resolve(-605704300);
        this.optionFifteenCheckBox.Size = new System.Drawing.Size(308, 18);
        this.optionFifteenCheckBox.TabIndex = 21;
        this.optionFifteenCheckBox.Text = StringResolver.Resolve(-605704320);
        this.optionFifteenCheckBox.UseVisualStyleBackColor = true;
        this.optionSixteenCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionSixteenCheckBox.Checked = true;
        this.optionSixteenCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.optionSixteenCheckBox.Location = new System.Drawing.Point(21, 351);
        this.optionSixteenCheckBox.Name = StringResolver.Resolve(-605704369);
        this.optionSixteenCheckBox.Size = new System.Drawing.Size(456, 33);
        this.optionSixteenCheckBox.TabIndex = 19;
        this.optionSixteenCheckBox.Text = StringResolver.Resolve(-605704326);
        this.optionSixteenCheckBox.UseVisualStyleBackColor = true;
        this.chartPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.chartPictureBox.Image = ImageResources.GetChartBitmap();
        this.chartPictureBox.Location = new System.Drawing.Point(179, 20);
        this.chartPictureBox.Name = StringResolver.Resolve(-605703952);
        this.chartPictureBox.Size = new System.Drawing.Size(181, 102);
        this.chartPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        this.chartPictureBox.TabIndex = 18;
        this.chartPictureBox.TabStop = false;
        this.toolbarPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        this.toolbarPictureBox.Image = ImageResources.GetToolbarBitmap();
        this.toolbarPictureBox.Location = new System.Drawing.Point(17, 20);
        this.toolbarPictureBox.Name = StringResolver.Resolve(-605703954);
        this.toolbarPictureBox.Size = new System.Drawing.Size(136, 102);
        this.toolbarPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
        this.toolbarPictureBox.TabIndex = 17;
        this.toolbarPictureBox.TabStop = false;
        this.label22.AutoSize = true;
        this.label22.Location = new System.Drawing.Point(12, 178);
        this.label22.Name = StringResolver.Resolve(-605704034);
        this.label22.Size = new System.Drawing.Size(254, 14);
        this.label22.TabIndex = 16;
        this.label22.Text = StringResolver.Resolve(-605704064);
        this.inputCellText18.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText18.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText18.Location = new System.Drawing.Point(17, 197);
        this.inputCellText18.Name = StringResolver.Resolve(-605704123);
        this.inputCellText18.Size = new System.Drawing.Size(440, 20);
        this.inputCellText18.TabIndex = 14;
        this.inputCellButton18.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton18.Location = new System.Drawing.Point(457, 196);
        this.inputCellButton18.Name = StringResolver.Resolve(-605704077);
        this.inputCellButton18.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton18.TabIndex = 15;
        this.inputCellButton18.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton18.UseVisualStyleBackColor = true;
        this.label23.AutoSize = true;
        this.label23.Location = new System.Drawing.Point(12, 131);
        this.label23.Name = StringResolver.Resolve(-605704095);
        this.label23.Size = new System.Drawing.Size(282, 14);
        this.label23.TabIndex = 13;
        this.label23.Text = StringResolver.Resolve(-605704173);
        this.inputCellText17.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellText17.BackColor = System.Drawing.Color.Wheat;
        this.inputCellText17.Location = new System.Drawing.Point(17, 150);
        this.inputCellText17.Name = StringResolver.Resolve(-605703726);
        this.inputCellText17.Size = new System.Drawing.Size(440, 20);
        this.inputCellText17.TabIndex = 11;
        this.inputCellButton17.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputCellButton17.Location = new System.Drawing.Point(457, 149);
        this.inputCellButton17.Name = StringResolver.Resolve(-605703730);
        this.inputCellButton17.Size = new System.Drawing.Size(24, 24);
        this.inputCellButton17.TabIndex = 12;
        this.inputCellButton17.Text = StringResolver.Resolve(-605707192);
        this.inputCellButton17.UseVisualStyleBackColor = true;
        this.tabPage6.Controls.Add(this.optionNineteenCheckBox);
        this.tabPage6.Controls.Add(this.optionNineteenGroupBox);
        this.tabPage6.Location = new System.Drawing.Point(4, 23);
        this.tabPage6.Name = StringResolver.Resolve(-605703686);
        this.tabPage6.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage6.Size = new System.Drawing.Size(512, 490);
        this.tabPage6.TabIndex = 6;
        this.tabPage6.Text = StringResolver.Resolve(-605703789);
        this.tabPage6.UseVisualStyleBackColor = true;
        this.optionNineteenCheckBox.AutoSize = true;
        this.optionNineteenCheckBox.BackColor = System.Drawing.Color.Transparent;
        this.optionNineteenCheckBox.Location = new System.Drawing.Point(24, 7);
        this.optionNineteenCheckBox.Name = StringResolver.Resolve(-605703795);
        this.optionNineteenCheckBox.Size = new System.Drawing.Size(169, 18);
        this.optionNineteenCheckBox.TabIndex = 1;
        this.optionNineteenCheckBox.Text = StringResolver.Resolve(-605703770);
        this.optionNineteenCheckBox.UseVisualStyleBackColor = false;
        this.optionNineteenCheckBox.CheckedChanged += new System.EventHandler((sender, e) =>
        {
            UpdateOptionNineteenState();
        });
        this.optionNineteenGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionNineteenGroupBox.Controls.Add(this.groupBox7);
        this.optionNineteenGroupBox.Controls.Add(this.zoomLevelComboBox);
        this.optionNineteenGroupBox.Controls.Add(this.label35);
        this.optionNineteenGroupBox.Controls.Add(this.label36);
        this.optionNineteenGroupBox.Location = new System.Drawing.Point(10, 8);
        this.optionNineteenGroupBox.Name = StringResolver.Resolve(-605703872);
        this.optionNineteenGroupBox.Size = new System.Drawing.Size(493, 440);
        this.optionNineteenGroupBox.TabIndex = 2;
        this.optionNineteenGroupBox.TabStop = false;
        this.groupBox7.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox7.Controls.Add(this.label41);
        this.groupBox7.Controls.Add(this.label40);
        this.groupBox7.Controls.Add(this.label38);
        this.groupBox7.Controls.Add(this.label39);
        this.groupBox7.Controls.Add(this.valueTrackBar);
        this.groupBox7.Controls.Add(this.trackBarValueText);
        this.groupBox7.Controls.Add(this.label37);
        this.groupBox7.Location = new System.Drawing.Point(16, 103);
        this.groupBox7.Name = StringResolver.Resolve(-605703815);
        this.groupBox7.Size = new System.Drawing.Size(462, 323);
        this.groupBox7.TabIndex = 24;
        this.groupBox7.TabStop = false;
        this.groupBox7.Text = StringResolver.Resolve(-605703831);
        this.label41.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.label41.AutoSize = true;
        this.label41.Location = new System.Drawing.Point(373, 170);
        this.label41.Name = StringResolver.Resolve(-605703873);
        this.label41.Size = new System.Drawing.Size(73, 14);
        this.label41.TabIndex = 29;
        this.label41.Text = StringResolver.Resolve(-605703903);
        this.label41.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.label40.AutoSize = true;
        this.label40.Location = new System.Drawing.Point(18, 170);
        this.label40.Name = StringResolver.Resolve(-605703458);
        this.label40.Size = new System.Drawing.Size(59, 14);
        this.label40.TabIndex = 28;
        this.label40.Text = StringResolver.Resolve(-605703488);
        this.label40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.label38.AutoSize = true;
        this.label38.Location = new System.Drawing.Point(15, 251);
        this.label38.Name = StringResolver.Resolve(-605703426);
        this.label38.Size = new System.Drawing.Size(88, 14);
        this.label38.TabIndex = 27;
        this.label38.Text = StringResolver.Resolve(-605703456);
        this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.label39.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label39.Location = new System.Drawing.Point(13, 95);
        this.label39.Name = StringResolver.Resolve(-605703527);
        this.label39.Size = new System.Drawing.Size(433, 65);
        this.label39.TabIndex = 26;
        this.label39.Text = resources.GetString(StringResolver.Resolve(-605703541));
        this.valueTrackBar.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.valueTrackBar.Location = new System.Drawing.Point(16, 187);
        this.valueTrackBar.Maximum = 100;
        this.valueTrackBar.Name = StringResolver.Resolve(-605703496);
        this.valueTrackBar.Size = new System.Drawing.Size(430, 45);
        this.valueTrackBar.TabIndex = 25;
        this.valueTrackBar.TickFrequency = 5;
        this.valueTrackBar.ValueChanged += new System.EventHandler(this.valueTrackBar_ValueChanged);
        this.trackBarValueText.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.trackBarValueText.BackColor = System.Drawing.Color.Wheat;
        this.trackBarValueText.Location = new System.Drawing.Point(109, 248);
        this.trackBarValueText.Name = StringResolver.Resolve(-605703599);
        this.trackBarValueText.Size = new System.Drawing.Size(190, 20);
        this.trackBarValueText.TabIndex = 24;
        this.trackBarValueText.TextChanged += new System.EventHandler(this.trackBarValueText_TextChanged);
        this.trackBarValueText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CharacterText_KeyPress);
        this.label37.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label37.Location = new System.Drawing.Point(13, 27);
        this.label37.Name = StringResolver.Resolve(-605703606);
        this.label37.Size = new System.Drawing.Size(433, 65);
        this.label37.TabIndex = 22;
        this.label37.Text = resources.GetString(StringResolver.Resolve(-605703556));
        this.zoomLevelComboBox.BackColor = System.Drawing.Color.Wheat;
        this.zoomLevelComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.zoomLevelComboBox.FormattingEnabled = true;
        this.zoomLevelComboBox.Items.AddRange(new object[] {
            StringResolver.Resolve(-605684525),
            StringResolver.Resolve(-605684715),
            StringResolver.Resolve(-605684707),
            StringResolver.Resolve(-605684731),
            StringResolver.Resolve(-605684723),
            StringResolver.Resolve(-605684683),
            StringResolver.Resolve(-605684675),
            StringResolver.Resolve(-605684699),
            StringResolver.Resolve(-605684691),
            StringResolver.Resolve(-605703575)});
        this.zoomLevelComboBox.Location = new System.Drawing.Point(215, 60);
        this.zoomLevelComboBox.MaxDropDownItems = 10;
        this.zoomLevelComboBox.Name = StringResolver.Resolve(-605703664);
        this.zoomLevelComboBox.Size = new System.Drawing.Size(121, 22);
        this.zoomLevelComboBox.TabIndex = 2;
        this.label35.AutoSize = true;
        this.label35.Location = new System.Drawing.Point(11, 63);
        this.label35.Name = StringResolver.Resolve(-605703671);
        this.label35.Size = new System.Drawing.Size(196, 14);
        this.label35.TabIndex = 21;
        this.label35.Text = StringResolver.Resolve(-605703621);
        this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.label36.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label36.Location = new System.Drawing.Point(11, 20);
        this.label36.Name = StringResolver.Resolve(-605703218);
        this.label36.Size = new System.Drawing.Size(468, 39);
        this.label36.TabIndex = 10;
        this.label36.Text = StringResolver.Resolve(-605703184);
        this.tabPage7.Controls.Add(this.groupBox3);
        this.tabPage7.Controls.Add(this.label11);
        this.tabPage7.Location = new System.Drawing.Point(4, 23);
        this.tabPage7.Name = StringResolver.Resolve(-605703403);
        this.tabPage7.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage7.Size = new System.Drawing.Size(512, 490);
        this.tabPage7.TabIndex = 2;
        this.tabPage7.Text = StringResolver.Resolve(-605697877);
        this.tabPage7.UseVisualStyleBackColor = true;
        this.groupBox3.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox3.Controls.Add(this.optionTwentySixCheckBox);
        this.groupBox3.Controls.Add(this.optionTwentyTwoCheckBox);
        this.groupBox3.Controls.Add(this.optionTwelveCheckBox);
        this.groupBox3.Controls.Add(this.optionTwelveGroupBox);
        this.groupBox3.Controls.Add(this.groupBox4);
        this.groupBox3.Controls.Add(this.registerButton);
        this.groupBox3.Controls.Add(this.optionOneCheckBox);
        this.groupBox3.Controls.Add(this.inputValueText2);
        this.groupBox3.Controls.Add(this.label12);
        this.groupBox3.Controls.Add(this.inputValueText1);
        this.groupBox3.Controls.Add(this.label10);
        this.groupBox3.Location = new System.Drawing.Point(10, 48);
        this.groupBox3.Name = StringResolver.Resolve(-605694478);
        this.groupBox3.Size = new System.Drawing.Size(489, 397);
        this.groupBox3.TabIndex = 0;
        this.groupBox3.TabStop = false;
        this.optionTwentySixCheckBox.AutoSize = true;
        this.optionTwentySixCheckBox.Location = new System.Drawing.Point(12, 220);
        this.optionTwentySixCheckBox.Name = StringResolver.Resolve(-605703421);
        this.optionTwentySixCheckBox.Size = new System.Drawing.Size(255, 18);
        this.optionTwentySixCheckBox.TabIndex = 15;
        this.optionTwentySixCheckBox.Text = StringResolver.Resolve(-605703376);
        this.optionTwentySixCheckBox.UseVisualStyleBackColor = true;
        this.optionTwentyTwoCheckBox.AutoSize = true;
        this.optionTwentyTwoCheckBox.Location = new System.Drawing.Point(12, 194);
        this.optionTwentyTwoCheckBox.Name = StringResolver.Resolve(-605702967);
        this.optionTwentyTwoCheckBox.Size = new System.Drawing.Size(327, 18);
        this.optionTwentyTwoCheckBox.TabIndex = 14;
        this.optionTwentyTwoCheckBox.Text = StringResolver.Resolve(-605702941);
        this.optionTwentyTwoCheckBox.UseVisualStyleBackColor = true;
        this.optionTwelveCheckBox.AutoSize = true;
        this.optionTwelveCheckBox.Location = new System.Drawing.Point(23, 243);
        this.optionTwelveCheckBox.Name = StringResolver.Resolve(-605703008);
        this.optionTwelveCheckBox.Size = new System.Drawing.Size(229, 18);
        this.optionTwelveCheckBox.TabIndex = 12;
        this.optionTwelveCheckBox.Text = StringResolver.Resolve(-605703080);
        this.optionTwelveCheckBox.UseVisualStyleBackColor = true;
        this.optionTwelveCheckBox.CheckedChanged += new System.EventHandler(this.optionTwelveCheckBox_CheckedChanged);
        this.optionTwelveGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionTwelveGroupBox.Controls.Add(this.inputValueText5);
        this.optionTwelveGroupBox.Controls.Add(this.label26);
        this.optionTwelveGroupBox.Controls.Add(this.label27);
        this.optionTwelveGroupBox.Location = new System.Drawing.Point(12, 245);
        this.optionTwelveGroupBox.Name = StringResolver.Resolve(-605703147);
        this.optionTwelveGroupBox.Size = new System.Drawing.Size(463, 108);
        this.optionTwelveGroupBox.TabIndex = 13;
        this.optionTwelveGroupBox.TabStop = false;
        this.optionTwelveGroupBox.Text = StringResolver.Resolve(-605703165);
        this.inputValueText5.BackColor = System.Drawing.Color.OldLace;
        this.inputValueText5.Location = new System.Drawing.Point(179, 81);
        this.inputValueText5.Name = StringResolver.Resolve(-605703158);
        this.inputValueText5.Size = new System.Drawing.Size(103, 20);
        this.inputValueText5.TabIndex = 18;
        this.inputValueText5.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CharacterText_KeyPress);
        this.label26.AutoSize = true;
        this.label26.Location = new System.Drawing.Point(13, 83);
        this.label26.Name = StringResolver.Resolve(-605703133);
        this.label26.Size = new System.Drawing.Size(157, 14);
        this.label26.TabIndex = 19;
        this.label26.Text = StringResolver.Resolve(-605702699);
        this.label26.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.label27.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label27.Location = new System.Drawing.Point(10, 19);
        this.label27.Name = StringResolver.Resolve(-605702657);
        this.label27.Size = new System.Drawing.Size(440, 60);
        this.label27.TabIndex = 13;
        this.label27.Text = resources.GetString(StringResolver.Resolve(-605702687));
        this.groupBox4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox4.Controls.Add(this.inputValueText4);
        this.groupBox4.Controls.Add(this.label13);
        this.groupBox4.Controls.Add(this.inputValueText3);
        this.groupBox4.Controls.Add(this.label14);
        this.groupBox4.Location = new System.Drawing.Point(12, 108);
        this.groupBox4.Name = StringResolver.Resolve(-605702754);
        this.groupBox4.Size = new System.Drawing.Size(463, 50);
        this.groupBox4.TabIndex = 4;
        this.groupBox4.TabStop = false;
        this.groupBox4.Text = StringResolver.Resolve(-605702770);
        this.inputValueText4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.inputValueText4.BackColor = System.Drawing.Color.OldLace;
        this.inputValueText4.Location = new System.Drawing.Point(347, 22);
        this.inputValueText4.Name = StringResolver.Resolve(-605702752);
        this.inputValueText4.Size = new System.Drawing.Size(103, 20);
        this.inputValueText4.TabIndex = 16;
        this.inputValueText4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CellText_KeyPress);
        this.label13.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.label13.AutoSize = true;
        this.label13.Location = new System.Drawing.Point(312, 25);
        this.label13.Name = StringResolver.Resolve(-605694391);
        this.label13.Size = new System.Drawing.Size(28, 14);
        this.label13.TabIndex = 17;
        this.label13.Text = StringResolver.Resolve(-605702817);
        this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.inputValueText3.BackColor = System.Drawing.Color.OldLace;
        this.inputValueText3.Location = new System.Drawing.Point(71, 22);
        this.inputValueText3.Name = StringResolver.Resolve(-605702844);
        this.inputValueText3.Size = new System.Drawing.Size(103, 20);
        this.inputValueText3.TabIndex = 14;
        this.inputValueText3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CellText_KeyPress);
        this.label14.AutoSize = true;
        this.label14.Location = new System.Drawing.Point(9, 25);
        this.label14.Name = StringResolver.Resolve(-605694631);
        this.label14.Size = new System.Drawing.Size(57, 14);
        this.label14.TabIndex = 15;
        this.label14.Text = StringResolver.Resolve(-605702787);
        this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.registerButton.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.registerButton.Location = new System.Drawing.Point(12, 363);
        this.registerButton.Name = StringResolver.Resolve(-605702804);
        this.registerButton.Size = new System.Drawing.Size(466, 26);
        this.registerButton.TabIndex = 11;
        this.registerButton.Text = StringResolver.Resolve(-605702885);
        this.registerButton.UseVisualStyleBackColor = true;
        this.registerButton.Click += new System.EventHandler(this.registerButton_Click);
        this.optionOneCheckBox.AutoSize = true;
        this.optionOneCheckBox.Checked = true;
        this.optionOneCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
        this.optionOneCheckBox.Location = new System.Drawing.Point(12, 169);
        this.optionOneCheckBox.Name = StringResolver.Resolve(-605702441);
        this.optionOneCheckBox.Size = new System.Drawing.Size(206, 18);
        this.optionOneCheckBox.TabIndex = 3;
        this.optionOneCheckBox.Text = StringResolver.Resolve(-605702459);
        this.optionOneCheckBox.UseVisualStyleBackColor = true;
        this.inputValueText2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputValueText2.BackColor = System.Drawing.Color.OldLace;
        this.inputValueText2.Location = new System.Drawing.Point(12, 81);
        this.inputValueText2.Name = StringResolver.Resolve(-605702424);
        this.inputValueText2.Size = new System.Drawing.Size(464, 20);
        this.inputValueText2.TabIndex = 2;
        this.inputValueText2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CellText_KeyPress);
        this.label12.AutoSize = true;
        this.label12.Location = new System.Drawing.Point(7, 63);
        this.label12.Name = StringResolver.Resolve(-605694500);
        this.label12.Size = new System.Drawing.Size(161, 14);
        this.label12.TabIndex = 10;
        this.label12.Text = StringResolver.Resolve(-605702521);
        this.inputValueText1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.inputValueText1.BackColor = System.Drawing.Color.OldLace;
        this.inputValueText1.Location = new System.Drawing.Point(12, 34);
        this.inputValueText1.Name = StringResolver.Resolve(-605702481);
        this.inputValueText1.Size = new System.Drawing.Size(464, 20);
        this.inputValueText1.TabIndex = 1;
        this.inputValueText1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.CellText_KeyPress);
        this.label10.AutoSize = true;
        this.label10.Location = new System.Drawing.Point(7, 16);
        this.label10.Name = StringResolver.Resolve(-605694227);
        this.label10.Size = new System.Drawing.Size(187, 14);
        this.label10.TabIndex = 7;
        this.label10.Text = StringResolver.Resolve(-605702563);
        this.label11.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label11.Location = new System.Drawing.Point(11, 14);
        this.label11.Name = StringResolver.Resolve(-605694305);
        this.label11.Size = new System.Drawing.Size(491, 34);
        this.label11.TabIndex = 12;
        this.label11.Text = StringResolver.Resolve(-605702545);
        this.tabPage8.Controls.Add(this.optionTwentyFourCheckBox);
        this.tabPage8.Controls.Add(this.optionElevenCheckBox);
        this.tabPage8.Controls.Add(this.optionTwentyThreeCheckBox);
        this.tabPage8.Controls.Add(this.optionTenCheckBox);
        this.tabPage8.Controls.Add(this.optionNineCheckBox);
        this.tabPage8.Controls.Add(this.optionEightCheckBox);
        this.tabPage8.Controls.Add(this.optionSevenCheckBox);
        this.tabPage8.Controls.Add(this.groupBox5);
        this.tabPage8.Controls.Add(this.optionThreeCheckBox);
        this.tabPage8.Controls.Add(this.optionThreeGroupBox);
        this.tabPage8.Controls.Add(this.label15);
        this.tabPage8.Controls.Add(this.optionSevenGroupBox);
        this.tabPage8.Location = new System.Drawing.Point(4, 23);
        this.tabPage8.Name = StringResolver.Resolve(-605702247);
        this.tabPage8.Padding = new System.Windows.Forms.Padding(3);
        this.tabPage8.Size = new System.Drawing.Size(512, 490);
        this.tabPage8.TabIndex = 3;
        this.tabPage8.Text = StringResolver.Resolve(-605702264);
        this.tabPage8.UseVisualStyleBackColor = true;
        this.optionTwentyFourCheckBox.AutoSize = true;
        this.optionTwentyFourCheckBox.Location = new System.Drawing.Point(22, 318);
        this.optionTwentyFourCheckBox.Name = StringResolver.Resolve(-605702214);
        this.optionTwentyFourCheckBox.Size = new System.Drawing.Size(342, 18);
        this.optionTwentyFourCheckBox.TabIndex = 25;
        this.optionTwentyFourCheckBox.Text = StringResolver.Resolve(-605702320);
        this.optionTwentyFourCheckBox.UseVisualStyleBackColor = true;
        this.optionElevenCheckBox.AutoSize = true;
        this.optionElevenCheckBox.Location = new System.Drawing.Point(22, 273);
        this.optionElevenCheckBox.Name = StringResolver.Resolve(-605702397);
        this.optionElevenCheckBox.Size = new System.Drawing.Size(227, 18);
        this.optionElevenCheckBox.TabIndex = 22;
        this.optionElevenCheckBox.Text = StringResolver.Resolve(-605702337);
        this.optionElevenCheckBox.UseVisualStyleBackColor = true;
        this.optionTwentyThreeCheckBox.AutoSize = true;
        this.optionTwentyThreeCheckBox.Location = new System.Drawing.Point(22, 296);
        this.optionTwentyThreeCheckBox.Name = StringResolver.Resolve(-605701937);
        this.optionTwentyThreeCheckBox.Size = new System.Drawing.Size(172, 18);
        this.optionTwentyThreeCheckBox.TabIndex = 23;
        this.optionTwentyThreeCheckBox.Text = StringResolver.Resolve(-605701894);
        this.optionTwentyThreeCheckBox.UseVisualStyleBackColor = true;
        this.optionTenCheckBox.AutoSize = true;
        this.optionTenCheckBox.Location = new System.Drawing.Point(22, 250);
        this.optionTenCheckBox.Name = StringResolver.Resolve(-605702009);
        this.optionTenCheckBox.Size = new System.Drawing.Size(250, 18);
        this.optionTenCheckBox.TabIndex = 21;
        this.optionTenCheckBox.Text = StringResolver.Resolve(-605701967);
        this.optionTenCheckBox.UseVisualStyleBackColor = true;
        this.optionNineCheckBox.AutoSize = true;
        this.optionNineCheckBox.Location = new System.Drawing.Point(23, 203);
        this.optionNineCheckBox.Name = StringResolver.Resolve(-605702068);
        this.optionNineCheckBox.Size = new System.Drawing.Size(226, 18);
        this.optionNineCheckBox.TabIndex = 19;
        this.optionNineCheckBox.Text = StringResolver.Resolve(-605702047);
        this.optionNineCheckBox.UseVisualStyleBackColor = true;
        this.optionEightCheckBox.AutoSize = true;
        this.optionEightCheckBox.Location = new System.Drawing.Point(22, 226);
        this.optionEightCheckBox.Name = StringResolver.Resolve(-605702094);
        this.optionEightCheckBox.Size = new System.Drawing.Size(213, 18);
        this.optionEightCheckBox.TabIndex = 20;
        this.optionEightCheckBox.Text = StringResolver.Resolve(-605701677);
        this.optionEightCheckBox.UseVisualStyleBackColor = true;
        this.optionSevenCheckBox.AutoSize = true;
        this.optionSevenCheckBox.Location = new System.Drawing.Point(22, 153);
        this.optionSevenCheckBox.Name = StringResolver.Resolve(-605701661);
        this.optionSevenCheckBox.Size = new System.Drawing.Size(193, 18);
        this.optionSevenCheckBox.TabIndex = 17;
        this.optionSevenCheckBox.Text = StringResolver.Resolve(-605701741);
        this.optionSevenCheckBox.UseVisualStyleBackColor = true;
        this.optionSevenCheckBox.CheckedChanged += new System.EventHandler(this.optionSevenCheckBox_CheckedChanged);
        this.groupBox5.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.groupBox5.Controls.Add(this.optionSixOffRadioButton);
        this.groupBox5.Controls.Add(this.optionSixRadioButton);
        this.groupBox5.Controls.Add(this.precisionComboBox);
        this.groupBox5.Controls.Add(this.label17);
        this.groupBox5.Location = new System.Drawing.Point(10, 342);
        this.groupBox5.Name = StringResolver.Resolve(-605701702);
        this.groupBox5.Size = new System.Drawing.Size(489, 106);
        this.groupBox5.TabIndex = 24;
        this.groupBox5.TabStop = false;
        this.groupBox5.Text = StringResolver.Resolve(-605701716);
        this.optionSixOffRadioButton.AutoSize = true;
        this.optionSixOffRadioButton.Checked = true;
        this.optionSixOffRadioButton.Location = new System.Drawing.Point(22, 81);
        this.optionSixOffRadioButton.Name = StringResolver.Resolve(-605701771);
        this.optionSixOffRadioButton.Size = new System.Drawing.Size(144, 18);
        this.optionSixOffRadioButton.TabIndex = 6;
        this.optionSixOffRadioButton.TabStop = true;
        this.optionSixOffRadioButton.Text = StringResolver.Resolve(-605701791);
        this.optionSixOffRadioButton.UseVisualStyleBackColor = true;
        this.optionSixRadioButton.AutoSize = true;
        this.optionSixRadioButton.Location = new System.Drawing.Point(186, 82);
        this.optionSixRadioButton.Name = StringResolver.Resolve(-605701886);
        this.optionSixRadioButton.Size = new System.Drawing.Size(138, 18);
        this.optionSixRadioButton.TabIndex = 5;
        this.optionSixRadioButton.Text = StringResolver.Resolve(-605701825);
        this.optionSixRadioButton.UseVisualStyleBackColor = true;
        this.precisionComboBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.precisionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.precisionComboBox.FormattingEnabled = true;
        this.precisionComboBox.Items.AddRange(new object[] {
            StringResolver.Resolve(-605697648),
            StringResolver.Resolve(-605697622),
            StringResolver.Resolve(-605697712),
            StringResolver.Resolve(-605697713),
            StringResolver.Resolve(-605697665),
            StringResolver.Resolve(-605697685),
            StringResolver.Resolve(-605697786),
            StringResolver.Resolve(-605697651)});
        this.precisionComboBox.Location = new System.Drawing.Point(22, 54);
        this.precisionComboBox.Name = StringResolver.Resolve(-605701423);
        this.precisionComboBox.Size = new System.Drawing.Size(441, 22);
        this.precisionComboBox.TabIndex = 3;
        this.label17.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label17.Location = new System.Drawing.Point(12, 19);
        this.label17.Name = StringResolver.Resolve(-605701428);
        this.label17.Size = new System.Drawing.Size(465, 30);
        this.label17.TabIndex = 2;
        this.label17.Text = StringResolver.Resolve(-605701378);
        this.optionThreeCheckBox.AutoSize = true;
        this.optionThreeCheckBox.Location = new System.Drawing.Point(22, 40);
        this.optionThreeCheckBox.Name = StringResolver.Resolve(-605701544);
        this.optionThreeCheckBox.Size = new System.Drawing.Size(173, 18);
        this.optionThreeCheckBox.TabIndex = 15;
        this.optionThreeCheckBox.Text = StringResolver.Resolve(-605701513);
        this.optionThreeCheckBox.UseVisualStyleBackColor = true;
        this.optionThreeCheckBox.CheckedChanged += new System.EventHandler((sender, e) =>
        {
            UpdateGroupStates();
        });
        this.optionThreeGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionThreeGroupBox.Controls.Add(this.optionFourCheckBox);
        this.optionThreeGroupBox.Controls.Add(this.optionTwoCheckBox);
        this.optionThreeGroupBox.Controls.Add(this.label16);
        this.optionThreeGroupBox.Controls.Add(this.optionFiveCheckBox);
        this.optionThreeGroupBox.Location = new System.Drawing.Point(10, 43);
        this.optionThreeGroupBox.Name = StringResolver.Resolve(-605701612);
        this.optionThreeGroupBox.Size = new System.Drawing.Size(489, 104);
        this.optionThreeGroupBox.TabIndex = 14;
        this.optionThreeGroupBox.TabStop = false;
        this.optionFourCheckBox.AutoSize = true;
        this.optionFourCheckBox.Location = new System.Drawing.Point(22, 81);
        this.optionFourCheckBox.Name = StringResolver.Resolve(-605701628);
        this.optionFourCheckBox.Size = new System.Drawing.Size(250, 18);
        this.optionFourCheckBox.TabIndex = 3;
        this.optionFourCheckBox.Text = StringResolver.Resolve(-605701582);
        this.optionFourCheckBox.UseVisualStyleBackColor = true;
        this.optionTwoCheckBox.AutoSize = true;
        this.optionTwoCheckBox.Location = new System.Drawing.Point(22, 58);
        this.optionTwoCheckBox.Name = StringResolver.Resolve(-605701174);
        this.optionTwoCheckBox.Size = new System.Drawing.Size(170, 18);
        this.optionTwoCheckBox.TabIndex = 2;
        this.optionTwoCheckBox.Text = StringResolver.Resolve(-605701125);
        this.optionTwoCheckBox.UseVisualStyleBackColor = true;
        this.label16.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label16.Location = new System.Drawing.Point(10, 17);
        this.label16.Name = StringResolver.Resolve(-605701241);
        this.label16.Size = new System.Drawing.Size(465, 17);
        this.label16.TabIndex = 1;
        this.label16.Text = StringResolver.Resolve(-605701239);
        this.optionFiveCheckBox.AutoSize = true;
        this.optionFiveCheckBox.Location = new System.Drawing.Point(22, 36);
        this.optionFiveCheckBox.Name = StringResolver.Resolve(-605701304);
        this.optionFiveCheckBox.Size = new System.Drawing.Size(168, 18);
        this.optionFiveCheckBox.TabIndex = 0;
        this.optionFiveCheckBox.Text = StringResolver.Resolve(-605701273);
        this.optionFiveCheckBox.UseVisualStyleBackColor = true;
        this.label15.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label15.Location = new System.Drawing.Point(11, 7);
        this.label15.Name = StringResolver.Resolve(-605693995);
        this.label15.Size = new System.Drawing.Size(491, 32);
        this.label15.TabIndex = 13;
        this.label15.Text = StringResolver.Resolve(-605701375);
        this.optionSevenGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionSevenGroupBox.Controls.Add(this.optionThirteenRadioButton);
        this.optionSevenGroupBox.Controls.Add(this.optionThirteenOffRadioButton);
        this.optionSevenGroupBox.Location = new System.Drawing.Point(10, 154);
        this.optionSevenGroupBox.Name = StringResolver.Resolve(-605700986);
        this.optionSevenGroupBox.Size = new System.Drawing.Size(489, 45);
        this.optionSevenGroupBox.TabIndex = 18;
        this.optionSevenGroupBox.TabStop = false;
        this.optionThirteenRadioButton.AutoSize = true;
        this.optionThirteenRadioButton.Checked = true;
        this.optionThirteenRadioButton.Location = new System.Drawing.Point(22, 19);
        this.optionThirteenRadioButton.Name = StringResolver.Resolve(-605700938);
        this.optionThirteenRadioButton.Size = new System.Drawing.Size(132, 18);
        this.optionThirteenRadioButton.TabIndex = 8;
        this.optionThirteenRadioButton.TabStop = true;
        this.optionThirteenRadioButton.Text = StringResolver.Resolve(-605700948);
        this.optionThirteenRadioButton.UseVisualStyleBackColor = true;
        this.optionThirteenOffRadioButton.AutoSize = true;
        this.optionThirteenOffRadioButton.Location = new System.Drawing.Point(186, 20);
        this.optionThirteenOffRadioButton.Name = StringResolver.Resolve(-605701041);
        this.optionThirteenOffRadioButton.Size = new System.Drawing.Size(132, 18);
        this.optionThirteenOffRadioButton.TabIndex = 7;
        this.optionThirteenOffRadioButton.Text = StringResolver.Resolve(-605701018);
        this.optionThirteenOffRadioButton.UseVisualStyleBackColor = true;
        this.panel1.Controls.Add(this.okButton);
        this.panel1.Controls.Add(this.cancelButton);
        this.panel1.Controls.Add(this.runButton);
        this.panel1.Controls.Add(this.helpButton);
        this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.panel1.Location = new System.Drawing.Point(0, 485);
        this.panel1.Name = StringResolver.Resolve(-605694974);
        this.panel1.Size = new System.Drawing.Size(520, 36);
        this.panel1.TabIndex = 1;
        this.okButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.okButton.Location = new System.Drawing.Point(438, 5);
        this.okButton.Name = StringResolver.Resolve(-605694923);
        this.okButton.Size = new System.Drawing.Size(75, 25);
        this.okButton.TabIndex = 3;
        this.okButton.Text = StringResolver.Resolve(-605701095);
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        this.cancelButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.cancelButton.Location = new System.Drawing.Point(357, 5);
        this.cancelButton.Name = StringResolver.Resolve(-605693835);
        this.cancelButton.Size = new System.Drawing.Size(75, 25);
        this.cancelButton.TabIndex = 2;
        this.cancelButton.Text = StringResolver.Resolve(-605693851);
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new System.EventHandler((sender, e) =>
        {
            Close();
        });
        this.runButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
        this.runButton.Location = new System.Drawing.Point(275, 5);
        this.runButton.Name = StringResolver.Resolve(-605701105);
        this.runButton.Size = new System.Drawing.Size(75, 25);
        this.runButton.TabIndex = 1;
        this.runButton.Text = StringResolver.Resolve(-605701070);
        this.runButton.UseVisualStyleBackColor = true;
        this.runButton.Click += new System.EventHandler(this.runButton_Click);
        this.helpButton.Location = new System.Drawing.Point(8, 6);
        this.helpButton.Name = StringResolver.Resolve(-605701081);
        this.helpButton.Size = new System.Drawing.Size(75, 25);
        this.helpButton.TabIndex = 0;
        this.helpButton.Text = StringResolver.Resolve(-605701079);
        this.helpButton.UseVisualStyleBackColor = true;
        this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
        this.tabPage5.Controls.Add(this.optionTwentyCheckBox);
        this.tabPage5.Controls.Add(this.optionTwentyGroupBox);
        this.tabPage5.Location = new System.Drawing.Point(4, 23);
        this.tabPage5.Name = StringResolver.Resolve(-605700643);
        this.tabPage5.Size = new System.Drawing.Size(512, 490);
        this.tabPage5.TabIndex = 7;
        this.tabPage5.Text = StringResolver.Resolve(-605700617);
        this.tabPage5.UseVisualStyleBackColor = true;
        this.optionTwentyGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionTwentyGroupBox.Controls.Add(this.optionTwentyOneCheckBox);
        this.optionTwentyGroupBox.Controls.Add(this.optionTwentyFiveCheckBox);
        this.optionTwentyGroupBox.Controls.Add(this.optionTwentyOneGroupBox);
        this.optionTwentyGroupBox.Controls.Add(this.label42);
        this.optionTwentyGroupBox.Location = new System.Drawing.Point(10, 8);
        this.optionTwentyGroupBox.Name = StringResolver.Resolve(-605700638);
        this.optionTwentyGroupBox.Size = new System.Drawing.Size(493, 399);
        this.optionTwentyGroupBox.TabIndex = 3;
        this.optionTwentyGroupBox.TabStop = false;
        this.rowCountComboBox.BackColor = System.Drawing.Color.Wheat;
        this.rowCountComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.rowCountComboBox.FormattingEnabled = true;
        this.rowCountComboBox.Items.AddRange(new object[] {
            StringResolver.Resolve(-605684525),
            StringResolver.Resolve(-605684715),
            StringResolver.Resolve(-605684707),
            StringResolver.Resolve(-605684731),
            StringResolver.Resolve(-605684723),
            StringResolver.Resolve(-605684683),
            StringResolver.Resolve(-605684675),
            StringResolver.Resolve(-605684699),
            StringResolver.Resolve(-605684691),
            StringResolver.Resolve(-605703575)});
        this.rowCountComboBox.Location = new System.Drawing.Point(244, 90);
        this.rowCountComboBox.MaxDropDownItems = 10;
        this.rowCountComboBox.Name = StringResolver.Resolve(-605700708);
        this.rowCountComboBox.Size = new System.Drawing.Size(121, 22);
        this.rowCountComboBox.TabIndex = 2;
        this.label42.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label42.Location = new System.Drawing.Point(11, 28);
        this.label42.Name = StringResolver.Resolve(-605700685);
        this.label42.Size = new System.Drawing.Size(468, 57);
        this.label42.TabIndex = 10;
        this.label42.Text = resources.GetString(StringResolver.Resolve(-605700699));
        this.optionTwentyOneGroupBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.optionTwentyOneGroupBox.Controls.Add(this.label43);
        this.optionTwentyOneGroupBox.Controls.Add(this.label44);
        this.optionTwentyOneGroupBox.Controls.Add(this.rowCountComboBox);
        this.optionTwentyOneGroupBox.Location = new System.Drawing.Point(14, 90);
        this.optionTwentyOneGroupBox.Name = StringResolver.Resolve(-605700782);
        this.optionTwentyOneGroupBox.Size = new System.Drawing.Size(463, 128);
        this.optionTwentyOneGroupBox.TabIndex = 22;
        this.optionTwentyOneGroupBox.TabStop = false;
        this.optionTwentyOneGroupBox.Text = StringResolver.Resolve(-605703165);
        this.label43.AutoSize = true;
        this.label43.Location = new System.Drawing.Point(13, 94);
        this.label43.Name = StringResolver.Resolve(-605700745);
        this.label43.Size = new System.Drawing.Size(217, 14);
        this.label43.TabIndex = 19;
        this.label43.Text = StringResolver.Resolve(-605700743);
        this.label43.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.label44.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
        this.label44.Location = new System.Drawing.Point(10, 24);
        this.label44.Name = StringResolver.Resolve(-605700856);
        this.label44.Size = new System.Drawing.Size(441, 60);
        this.label44.TabIndex = 13;
        this.label44.Text = resources.GetString(StringResolver.Resolve(-605700806));
        this.optionTwentyFiveCheckBox.AutoSize = true;
        this.optionTwentyFiveCheckBox.BackColor = System.Drawing.Color.Transparent;
        this.optionTwentyFiveCheckBox.Location = new System.Drawing.Point(14, 238);
        this.optionTwentyFiveCheckBox.Name = StringResolver.Resolve(-605700393);
        this.optionTwentyFiveCheckBox.Size = new System.Drawing.Size(237, 18);
        this.optionTwentyFiveCheckBox.TabIndex = 24;
        this.optionTwentyFiveCheckBox.Text = StringResolver.Resolve(-605700404);
        this.optionTwentyFiveCheckBox.UseVisualStyleBackColor = false;
        this.optionTwentyCheckBox.AutoSize = true;
        this.optionTwentyCheckBox.BackColor = System.Drawing.Color.Transparent;
        this.optionTwentyCheckBox.Location = new System.Drawing.Point(24, 5);
        this.optionTwentyCheckBox.Name = StringResolver.Resolve(-605700451);
        this.optionTwentyCheckBox.Size = new System.Drawing.Size(142, 18);
        this.optionTwentyCheckBox.TabIndex = 7;
        this.optionTwentyCheckBox.Text = StringResolver.Resolve(-605700426);
        this.optionTwentyCheckBox.UseVisualStyleBackColor = false;
        this.optionTwentyCheckBox.CheckedChanged += new System.EventHandler(this.optionTwentyCheckBox_CheckedChanged);
        this.optionTwentyOneCheckBox.AutoSize = true;
        this.optionTwentyOneCheckBox.BackColor = System.Drawing.Color.Transparent;
        this.optionTwentyOneCheckBox.Location = new System.Drawing.Point(24, 87);
        this.optionTwentyOneCheckBox.Name = StringResolver.Resolve(-605700439);
        this.optionTwentyOneCheckBox.Size = new System.Drawing.Size(217, 18);
        this.optionTwentyOneCheckBox.TabIndex = 25;
        this.optionTwentyOneCheckBox.Text = StringResolver.Resolve(-605700530);
        this.optionTwentyOneCheckBox.UseVisualStyleBackColor = false;
        this.optionTwentyOneCheckBox.CheckedChanged += new System.EventHandler(this.optionTwentyOneCheckBox_CheckedChanged);
        this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
        this.CancelButton = this.cancelButton;
        this.ClientSize = new System.Drawing.Size(520, 521);
        this.Controls.Add(this.panel1);
        this.Controls.Add(this.tabControl1);
        this.Font = new System.Drawing.Font(StringResolver.Resolve(-605695674), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
        this.Icon = ((System.Drawing.Icon)(resources.GetObject(StringResolver.Resolve(-605693030))));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.MinimumSize = new System.Drawing.Size(450, 560);
        this.Name = StringResolver.Resolve(-605700592);
        this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
        this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        this.Text = StringResolver.Resolve(-605700597);
        this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OptionsForm_FormClosing);
        this.tabControl1.ResumeLayout(false);
        this.tabPage1.ResumeLayout(false);
        this.groupBox1.ResumeLayout(false);
        this.groupBox1.PerformLayout();
        this.tabPage2.ResumeLayout(false);
        this.tabPage2.PerformLayout();
        this.optionEighteenGroupBox.ResumeLayout(false);
        this.optionEighteenGroupBox.PerformLayout();
        this.tabPage3.ResumeLayout(false);
        this.groupBox2.ResumeLayout(false);
        this.groupBox2.PerformLayout();
        this.tabPage4.ResumeLayout(false);
        this.tabPage4.PerformLayout();
        this.optionFourteenGroupBox.ResumeLayout(false);
        this.optionFourteenGroupBox.PerformLayout();
        this.groupBox6.ResumeLayout(false);
        this.groupBox6.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.statusPictureBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.chartPictureBox)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.toolbarPictureBox)).EndInit();
        this.tabPage6.ResumeLayout(false);
        this.tabPage6.PerformLayout();
        this.optionNineteenGroupBox.ResumeLayout(false);
        this.optionNineteenGroupBox.PerformLayout();
        this.groupBox7.ResumeLayout(false);
        this.groupBox7.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.valueTrackBar)).EndInit();
        this.tabPage7.ResumeLayout(false);
        this.groupBox3.ResumeLayout(false);
        this.groupBox3.PerformLayout();
        this.optionTwelveGroupBox.ResumeLayout(false);
        this.optionTwelveGroupBox.PerformLayout();
        this.groupBox4.ResumeLayout(false);
        this.groupBox4.PerformLayout();
        this.tabPage8.ResumeLayout(false);
        this.tabPage8.PerformLayout();
        this.groupBox5.ResumeLayout(false);
        this.groupBox5.PerformLayout();
        this.optionThreeGroupBox.ResumeLayout(false);
        this.optionThreeGroupBox.PerformLayout();
        this.optionSevenGroupBox.ResumeLayout(false);
        this.optionSevenGroupBox.PerformLayout();
        this.panel1.ResumeLayout(false);
        this.tabPage5.ResumeLayout(false);
        this.tabPage5.PerformLayout();
        this.optionTwentyGroupBox.ResumeLayout(false);
        this.optionTwentyGroupBox.PerformLayout();
        this.optionTwentyOneGroupBox.ResumeLayout(false);
        this.optionTwentyOneGroupBox.PerformLayout();
        this.ResumeLayout(false);
    }

    private Microsoft.Office.Interop.Excel.Worksheet GetSettingsSheet()
    {
        Microsoft.Office.Interop.Excel.Worksheet sheet = null;
        // Any failure is swallowed, so callers get null when the sheet can be neither found nor
        // created.
        try
        {
            sheet = this.excel.FindWorksheet(StringResolver.Resolve(-605692699));
            if (sheet == null)
            {
                if (this.excel.ExcelApplication.ActiveWorkbook == null)
                {
                    this.excel.ExcelApplication.Workbooks.Add(this.missing);
                }
                // Inserted as one worksheet and made very hidden, which the Excel user interface
                // cannot unhide. A workbook is created first if none is open.
                sheet = (Microsoft.Office.Interop.Excel.Worksheet)this.excel.ExcelApplication.ActiveWorkbook.Worksheets.Add(this.missing, this.missing, 1, Microsoft.Office.Interop.Excel.XlSheetType.xlWorksheet);
                sheet.Visible = Microsoft.Office.Interop.Excel.XlSheetVisibility.xlSheetVeryHidden;
                sheet.Name = StringResolver.Resolve(-605692699);
            }
        }
        catch
        {
        }
        return sheet;
    }

    private void UpdateTitle()
    {
        // The title is reset to its base text first, so repeated calls never append the suffix
        // twice.
        this.Text = StringResolver.Resolve(-605700567);
        if (this.license.Activate())
        {
            // Once activated, the register button is hidden; nothing in this form shows it again.
            this.registerButton.Hide();
            return;
        }
        this.Text = this.Text + StringResolver.Resolve(-605700097);
    }

    public void LoadSettings(ExcelHelper excelHelper)
    {
        UpdateTitle();
        // The bindings and the settings sheet are created only when a different helper is passed
        // in. The cells are rebound and reloaded on every call.
        if (this.excel != excelHelper)
        {
            this.excel = excelHelper;
            this.bindings = new SheetBindings(this.excel, GetSettingsSheet());
        }
        BindCells();
        // Runs after BindCells on every call; the control values below are read from the bindings
        // only after this load.
        this.bindings.LoadFromSheet();
        this.optionOneCheckBox.Checked = this.bindings.IsOptionOne();
        this.optionTwelveCheckBox.Checked = this.bindings.IsOptionTwelve();
        this.optionThreeCheckBox.Checked = this.bindings.IsOptionThree();
        this.optionFiveCheckBox.Checked = this.bindings.IsOptionFive();
        this.optionFourCheckBox.Checked = this.bindings.IsOptionFour();
        this.optionTwoCheckBox.Checked = this.bindings.IsOptionTwo();
        // Stored as the list index itself, so only 0 to 7 match the eight entries.
        this.precisionComboBox.SelectedIndex = this.bindings.PrecisionDigits();
        this.optionSixRadioButton.Checked = this.bindings.IsOptionSix();
        // Both buttons of each pair are set, so one of them is always checked whatever the stored
        // flag was.
        this.optionSixOffRadioButton.Checked = !this.optionSixRadioButton.Checked;
        this.optionSevenCheckBox.Checked = this.bindings.IsOptionSeven();
        this.optionThirteenRadioButton.Checked = this.bindings.IsOptionThirteen();
        this.optionThirteenOffRadioButton.Checked = !this.optionThirteenRadioButton.Checked;
        this.optionEightCheckBox.Checked = this.bindings.IsOptionEight();
        this.optionNineCheckBox.Checked = this.bindings.IsOptionNine();
        this.optionTenCheckBox.Checked = this.bindings.IsOptionTen();
        this.optionElevenCheckBox.Checked = this.bindings.IsOptionEleven();
        this.optionFourteenCheckBox.Checked = this.bindings.IsOptionFourteen();
        // The check box shows the inverse of the stored flag. SaveSettings inverts it back, so
        // both sides must change together.
        this.optionFifteenCheckBox.Checked = !this.bindings.IsOptionFifteen();
        this.optionSixteenCheckBox.Checked = this.bindings.IsOptionSixteen();
        this.optionSeventeenCheckBox.Checked = this.bindings.IsOptionSeventeen();
        this.optionEighteenCheckBox.Checked = this.bindings.IsOptionEighteen();
        this.optionTwentyTwoCheckBox.Checked = this.bindings.IsOptionTwentyTwo();
        this.optionTwentyThreeCheckBox.Checked = this.bindings.IsOptionTwentyThree();
        this.optionTwentyFourCheckBox.Checked = this.bindings.IsOptionTwentyFour();
        this.optionNineteenCheckBox.Checked = this.bindings.IsOptionNineteen();
        this.optionTwentySixCheckBox.Checked = this.bindings.IsOptionTwentySix();
        // Stored as 1 to 10 against the ten list entries at index 0 to 9. A stored 0 clears the
        // selection, and a value above 10 makes the setter throw.
        this.zoomLevelComboBox.SelectedIndex = this.bindings.ZoomLevel() - 1;
        this.optionTwentyCheckBox.Checked = this.bindings.IsOptionTwenty();
        this.optionTwentyOneCheckBox.Checked = this.bindings.IsOptionTwentyOne();
        // Uses the same 1-based mapping as the zoom level; SaveSettings adds the 1 back.
        this.rowCountComboBox.SelectedIndex = this.bindings.RowCount() - 1;
        this.optionTwentyFiveCheckBox.Checked = this.bindings.IsOptionTwentyFive();
        // Setting Checked to the value it already has raises no CheckedChanged, so the dependent
        // enabled states are applied here explicitly.
        UpdateGroupStates();
        UpdateOptionSevenState();
        UpdateOptionFourteenState();
        UpdateOptionNineteenState();
        UpdateOptionTwentyState();
        // Restored last, after all controls are set. StartPosition is Manual, so this location is
        // used as it is.
        this.Location = new System.Drawing.Point(this.bindings.DialogLeft(), this.bindings.DialogTop());
        this.Size = new System.Drawing.Size(this.bindings.DialogWidth(), this.bindings.DialogHeight());
    }

    private void SaveSettings()
    {
        this.bindings.SetOptionOne(this.optionOneCheckBox.Checked);
        this.bindings.SetOptionTwelve(this.optionTwelveCheckBox.Checked);
        this.bindings.SetOptionThree(this.optionThreeCheckBox.Checked);
        this.bindings.SetOptionFive(this.optionFiveCheckBox.Checked);
        this.bindings.SetOptionFour(this.optionFourCheckBox.Checked);
        this.bindings.SetOptionTwo(this.optionTwoCheckBox.Checked);
        this.bindings.SetPrecisionDigits(this.precisionComboBox.SelectedIndex);
        this.bindings.SetOptionSix(this.optionSixRadioButton.Checked);
        this.bindings.SetOptionSeven(this.optionSevenCheckBox.Checked);
        this.bindings.SetOptionThirteen(this.optionThirteenRadioButton.Checked);
        this.bindings.SetOptionEight(this.optionEightCheckBox.Checked);
        this.bindings.SetOptionNine(this.optionNineCheckBox.Checked);
        this.bindings.SetOptionTen(this.optionTenCheckBox.Checked);
        this.bindings.SetOptionEleven(this.optionElevenCheckBox.Checked);
        this.bindings.SetOptionFourteen(this.optionFourteenCheckBox.Checked);
        this.bindings.SetOptionFifteen(!this.optionFifteenCheckBox.Checked);
        this.bindings.SetOptionSixteen(this.optionSixteenCheckBox.Checked);
        this.bindings.SetOptionSeventeen(this.optionSeventeenCheckBox.Checked);
        this.bindings.SetOptionEighteen(this.optionEighteenCheckBox.Checked);
        this.bindings.SetOptionTwentyTwo(this.optionTwentyTwoCheckBox.Checked);
        this.bindings.SetOptionTwentyThree(this.optionTwentyThreeCheckBox.Checked);
        this.bindings.SetOptionTwentyFour(this.optionTwentyFourCheckBox.Checked);
        this.bindings.SetOptionNineteen(this.optionNineteenCheckBox.Checked);
        // Converts the 0-based index back to the stored 1-based level; an empty selection is saved
        // as 0.
        this.bindings.SetZoomLevel(this.zoomLevelComboBox.SelectedIndex + 1);
        this.bindings.SetOptionTwentySix(this.optionTwentySixCheckBox.Checked);
        this.bindings.SetOptionTwenty(this.optionTwentyCheckBox.Checked);
        this.bindings.SetOptionTwentyOne(this.optionTwentyOneCheckBox.Checked);
        this.bindings.SetRowCount(this.rowCountComboBox.SelectedIndex + 1);
        this.bindings.SetOptionTwentyFive(this.optionTwentyFiveCheckBox.Checked);
        this.bindings.SaveToSheet();
    }

    /// <summary>
    /// Pairs each text box with its button, or with null for the plain value boxes, and with three
    /// resolved strings.
    /// </summary>
    private void BindCells()
    {
        this.bindings.BindControl(this.inputCellText1, this.inputCellButton1, StringResolver.Resolve(-605698316), StringResolver.Resolve(-605692775), StringResolver.Resolve(-605692791));
        this.bindings.BindControl(this.inputCellText2, this.inputCellButton2, StringResolver.Resolve(-605698309), StringResolver.Resolve(-605692812), StringResolver.Resolve(-605692832));
        this.bindings.BindControl(this.inputCellText3, this.inputCellButton3, StringResolver.Resolve(-605698334), StringResolver.Resolve(-605692457), StringResolver.Resolve(-605692478));
        this.bindings.BindControl(this.inputCellText4, this.inputCellButton4, StringResolver.Resolve(-605698327), StringResolver.Resolve(-605692496), StringResolver.Resolve(-605700119));
        this.bindings.BindControl(this.inputCellText5, this.inputCellButton5, StringResolver.Resolve(-605698416), StringResolver.Resolve(-605700261), StringResolver.Resolve(-605700235));
        this.bindings.BindControl(this.inputCellText6, this.inputCellButton6, StringResolver.Resolve(-605698425), StringResolver.Resolve(-605700316), StringResolver.Resolve(-605716282));
        this.bindings.BindControl(this.inputCellText7, this.inputCellButton7, StringResolver.Resolve(-605698780), StringResolver.Resolve(-605692312), StringResolver.Resolve(-605692414));
        this.bindings.BindControl(this.inputCellText8, this.inputCellButton8, StringResolver.Resolve(-605698773), StringResolver.Resolve(-605691954), StringResolver.Resolve(-605691932));
        this.bindings.BindControl(this.inputCellText9, this.inputCellButton9, StringResolver.Resolve(-605698350), StringResolver.Resolve(-605691988), StringResolver.Resolve(-605692095));
        this.bindings.BindControl(this.inputCellText10, this.inputCellButton10, StringResolver.Resolve(-605698344), StringResolver.Resolve(-605716290), StringResolver.Resolve(-605716398));
        this.bindings.BindControl(this.inputCellText11, this.inputCellButton11, StringResolver.Resolve(-605698354), StringResolver.Resolve(-605716478), StringResolver.Resolve(-605716434));
        this.bindings.BindControl(this.inputCellText12, this.inputCellButton12, StringResolver.Resolve(-605698418), StringResolver.Resolve(-605708184), StringResolver.Resolve(-605708263));
        this.bindings.BindControl(this.inputCellText13, this.inputCellButton13, StringResolver.Resolve(-605698379), StringResolver.Resolve(-605707835), StringResolver.Resolve(-605707790));
        this.bindings.BindControl(this.inputCellText14, this.inputCellButton14, StringResolver.Resolve(-605698372), StringResolver.Resolve(-605707846), StringResolver.Resolve(-605707947));
        this.bindings.BindControl(this.inputCellText15, this.inputCellButton15, StringResolver.Resolve(-605698397), StringResolver.Resolve(-605716089), StringResolver.Resolve(-605707969));
        this.bindings.BindControl(this.inputCellText16, this.inputCellButton16, StringResolver.Resolve(-605698390), StringResolver.Resolve(-605716047), StringResolver.Resolve(-605716141));
        this.bindings.BindControl(this.inputCellText17, this.inputCellButton17, StringResolver.Resolve(-605698479), StringResolver.Resolve(-605716213), StringResolver.Resolve(-605716192));
        this.bindings.BindControl(this.inputCellText18, this.inputCellButton18, StringResolver.Resolve(-605698472), StringResolver.Resolve(-605715837), StringResolver.Resolve(-605715778));
        // Plain value boxes are bound without a button and with empty extra strings.
        this.bindings.BindControl(this.inputValueText1, null, StringResolver.Resolve(-605698508), string.Empty, string.Empty);
        this.bindings.BindControl(this.inputValueText2, null, StringResolver.Resolve(-605698547), string.Empty, string.Empty);
        this.bindings.BindControl(this.inputValueText3, null, StringResolver.Resolve(-605698501), string.Empty, string.Empty);
        this.bindings.BindControl(this.inputValueText4, null, StringResolver.Resolve(-605698526), string.Empty, string.Empty);
        this.bindings.BindControl(this.inputValueText5, null, StringResolver.Resolve(-605694199), string.Empty, string.Empty);
        this.bindings.BindControl(this.inputValueText6, null, StringResolver.Resolve(-605698519), string.Empty, string.Empty);
        this.bindings.BindControl(this.trackBarValueText, null, StringResolver.Resolve(-605698158), string.Empty, string.Empty);
    }

    private void runButton_Click(object sender, System.EventArgs e)
    {
        // Settings are written before the license check, so they are kept even when the run is
        // refused.
        SaveSettings();
        this.license.GetMachineId();
        // Runs while the trial has not expired or the license activates. The form closes only when
        // the export dialog reports completion.
        if (!this.license.IsTrialExpired() || this.license.Activate())
        {
            if (ShowExportDialog())
            {
                Close();
                return;
            }
        }
        else
        {
            System.Windows.Forms.MessageBox.Show(StringResolver.Resolve(-605707338), StringResolver.Resolve(-605715945), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
            // After the notice, the code entry dialog offers activation at once.
            ShowCodeEntryDialog();
        }
    }

    private bool ShowExportDialog()
    {
        ExportDialog dialog = new ExportDialog();
        dialog.Bindings = this.bindings;
        dialog.Excel = this.excel;
        dialog.License = this.license;
        dialog.ShowDialog();
        // The export dialog shares this form's bindings, Excel helper and license; its Completed
        // flag decides whether the options form closes.
        return dialog.Completed;
    }

    private bool HasListSeparator(string text)
    {
        // A match at position 0 does not count: "3 5" and "3/5" match, " 35" and "/35" do not.
        return text.IndexOf(' ') > 0 || text.IndexOf('/') > 0;
    }

    private bool IsDecimalText(string text)
    {
        char decimalSeparator = '.';
        // Falls back to '.' when the culture gives an empty separator; only its first character is
        // tested.
        if (System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.Length > 0)
        {
            decimalSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0];
        }
        // An exponent letter also marks decimal text. As with separators, position 0 is ignored,
        // so "1.5" and "1e3" count but ".5" does not.
        return text.IndexOf(decimalSeparator) > 0 || text.IndexOf('E') > 0 || text.IndexOf('e') > 0;
    }

    private void CellText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
        System.Windows.Forms.TextBox textBox = (System.Windows.Forms.TextBox)sender;
        int selectionStart = textBox.SelectionStart;
        int selectionLength = textBox.SelectionLength;
        char keyChar = e.KeyChar;
        // The current text picks the validator: list text uses KeyFilter, decimal text uses
        // NumericInputValidator, and other text accepts a key that either one allows.
        if (HasListSeparator(textBox.Text))
        {
            e.Handled = !KeyFilter.IsAllowedKeyAt(textBox.Text, keyChar, selectionStart, selectionLength);
        }
        else if (IsDecimalText(textBox.Text))
        {
            e.Handled = !NumericInputValidator.IsValidEdit(textBox.Text, keyChar, selectionStart, selectionLength);
        }
        else
        {
            e.Handled = !NumericInputValidator.IsValidEdit(textBox.Text, keyChar, selectionStart, selectionLength);
            if (e.Handled)
            {
                e.Handled = !KeyFilter.IsAllowedKeyAt(textBox.Text, keyChar, selectionStart, selectionLength);
            }
        }
        // Passes the event on to the form's OnKeyPress, which raises the form's KeyPress event
        // with the same arguments, Handled included.
        base.OnKeyPress(e);
    }

    private void okButton_Click(object sender, System.EventArgs e)
    {
        // Cancel closes without SaveSettings; only this button and Run write the controls back.
        SaveSettings();
        Close();
    }

    private void helpButton_Click(object sender, System.EventArgs e)
    {
        string url = string.Empty;
        switch (this.tabControl1.SelectedIndex)
        {
            case 0:
                url = StringResolver.Resolve(-605715956);
                break;
            case 1:
                url = StringResolver.Resolve(-605715519);
                break;
            case 2:
                url = StringResolver.Resolve(-605715583);
                break;
            case 3:
                url = StringResolver.Resolve(-605715641);
                break;
            case 4:
                url = StringResolver.Resolve(-605715684);
                break;
            case 5:
                url = StringResolver.Resolve(-605715237);
                break;
            case 6:
                url = StringResolver.Resolve(-605715303);
                break;
            case 7:
                url = StringResolver.Resolve(-605715364);
                break;
            // Indices 0 to 7 follow the order of the eight tab pages in tabControl1; any other
            // index takes the default string.
            default:
                url = StringResolver.Resolve(-605715440);
                break;
        }
        System.Diagnostics.Process.Start(url);
    }

    private void registerButton_Click(object sender, System.EventArgs e)
    {
        ShowCodeEntryDialog();
    }

    private void ShowInfoDialog(string code, string key, bool manual)
    {
        InfoDialog dialog = new InfoDialog();
        dialog.SetDetails(code, key, manual);
        dialog.ShowDialog();
    }

    private void ShowCodeEntryDialog()
    {
        CodeEntryDialog dialog = new CodeEntryDialog();
        string machineId = this.license.GetMachineId();
        dialog.SetAutoCode(machineId);
        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            // A manual code is saved as the user key before the returned code is stored, whether
            // or not activation then succeeds.
            bool manual = !string.IsNullOrEmpty(dialog.GetManualCode());
            if (manual)
            {
                this.license.SaveUserKey(dialog.GetManualCode());
            }
            // An empty returned code leaves the stored key as it was; only a manual code, if any,
            // has been saved.
            if (dialog.GetCode() != string.Empty)
            {
                this.license.SaveStoredKey(dialog.GetCode());
                if (!this.license.Activate())
                {
                    // On failed activation, the info dialog gets the manual code as key when one
                    // was entered, and the machine id otherwise.
                    ShowInfoDialog(dialog.GetCode(), manual ? dialog.GetManualCode() : machineId, manual);
                    return;
                }
                // The title is refreshed only after a successful activation.
                UpdateTitle();
            }
        }
    }

    /// <summary>
    /// Applies the Three, Twelve and Eighteen check boxes to their groups. The Twelve and Eighteen
    /// boxes also do this directly when they change.
    /// </summary>
    private void UpdateGroupStates()
    {
        this.optionThreeGroupBox.Enabled = this.optionThreeCheckBox.Checked;
        this.optionTwelveGroupBox.Enabled = this.optionTwelveCheckBox.Checked;
        this.optionEighteenGroupBox.Enabled = this.optionEighteenCheckBox.Checked;
    }

    private void UpdateOptionFourteenState()
    {
        this.optionFourteenGroupBox.Enabled = this.optionFourteenCheckBox.Checked;
        // The TwentySix check box is disabled while Fourteen is on.
        this.optionTwentySixCheckBox.Enabled = !this.optionFourteenCheckBox.Checked;
    }

    private void optionSevenCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        UpdateOptionSevenState();
    }

    private void UpdateOptionSevenState()
    {
        this.optionSevenGroupBox.Enabled = this.optionSevenCheckBox.Checked;
    }

    /// <summary>
    /// Records the bounds on every close, including Cancel and the close after a run.
    /// </summary>
    private void OptionsForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
        this.bindings.SetDialogTop(this.Top);
        this.bindings.SetDialogLeft(this.Left);
        this.bindings.SetDialogWidth(this.Width);
        this.bindings.SetDialogHeight(this.Height);
    }

    private void optionTwelveCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        this.optionTwelveGroupBox.Enabled = this.optionTwelveCheckBox.Checked;
    }

    /// <summary>
    /// Used by the track bar's text box and inputValueText5; here KeyFilter2 alone decides from the
    /// current text and the key.
    /// </summary>
    private void CharacterText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
        System.Windows.Forms.TextBox textBox = (System.Windows.Forms.TextBox)sender;
        char keyChar = e.KeyChar;
        e.Handled = !KeyFilter2.IsAcceptedKey(textBox.Text, keyChar);
        base.OnKeyPress(e);
    }

    private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // Recomputed only when the tab changes. With inputCellText5 or inputCellText15 filled,
        // label28 takes the place of the value entry in groupBox6.
        bool hasCells = !string.IsNullOrEmpty(this.inputCellText5.Text) || !string.IsNullOrEmpty(this.inputCellText15.Text);
        this.label24.Visible = !hasCells;
        this.label25.Visible = !hasCells;
        this.inputValueText6.Visible = !hasCells;
        this.label28.Visible = hasCells;
    }

    private void UpdateOptionNineteenState()
    {
        this.optionNineteenGroupBox.Enabled = this.optionNineteenCheckBox.Checked;
    }

    private void UpdateOptionTwentyState()
    {
        this.optionTwentyGroupBox.Enabled = this.optionTwentyCheckBox.Checked;
        // The TwentyOne group needs both check boxes, so turning Twenty off disables it even when
        // TwentyOne stays checked.
        this.optionTwentyOneGroupBox.Enabled = this.optionTwentyCheckBox.Checked && this.optionTwentyOneCheckBox.Checked;
    }

    private void valueTrackBar_ValueChanged(object sender, System.EventArgs e)
    {
        this.trackBarValueText.Text = this.valueTrackBar.Value.ToString();
    }

    private void trackBarValueText_TextChanged(object sender, System.EventArgs e)
    {
        int value = 0;
        if (!string.IsNullOrEmpty(this.trackBarValueText.Text))
        {
            if (!int.TryParse(this.trackBarValueText.Text, out value))
            {
                value = 0;
            }
        }
        else
        {
            // Empty text is replaced by 0, which raises TextChanged once more with a parseable
            // value.
            this.trackBarValueText.Text = value.ToString();
        }
        // Clamped to the bar's 0 to 100 range. Setting Value raises ValueChanged, which rewrites
        // the text only when the value really changes, so typing 150 with the bar already at 100
        // leaves 150 in the box.
        this.valueTrackBar.Value = System.Math.Max(this.valueTrackBar.Minimum, System.Math.Min(this.valueTrackBar.Maximum, value));
    }

    private void optionTwentyCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        UpdateOptionTwentyState();
    }

    private void optionTwentyOneCheckBox_CheckedChanged(object sender, System.EventArgs e)
    {
        UpdateOptionTwentyState();
    }
}
