/*
 * Settings dialog with four key-filtered boxes that GetCode joins with dashes. Two radio buttons
 * switch between a panel showing the read-only text given to SetAutoCode and a panel whose
 * editable box GetManualCode returns. Closing with OK is cancelled until every box holds four
 * characters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;
using System.Xml.Serialization;

public sealed class CodeEntryDialog : Form
{
  private IContainer components;
  private Panel pnButtons;
  private Button btOk;
  private Button btCancel;
  private GroupBox grGlobal;
  private GroupBox grSolverSettings;
  private GroupBox grInfo;
  private Label lbAdvanced;
  private Label lbBasic;
  private GroupBox grAdvanced;
  private TextBox tbTimeLimit;
  private TextBox tbConvergence;
  private TextBox tbGridSize;
  private TextBox tbNumThreads;
  private Label lbTimeLimit;
  private Label lbMinConvergence;
  private Label lbGridSize;
  private Label lbNumSol;
  private Label lbThreads;
  private RadioButton optBasic;
  private RadioButton optAdvanced;
  private Label lbAdvIno;
  private Label lbBasicInfo;
  private Panel pnBasic;
  private TextBox tbBasic;
  private Label lbBasicPath;
  private Label btNoBasic;
  private Panel pnAdvanced;
  private Label btNoAdv;
  private TextBox tbAdvanced;
  private Label lbAdvancedPath;

  public CodeEntryDialog()
  {
    InitializeComponent();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    pnButtons = new Panel();
    btOk = new Button();
    btCancel = new Button();
    grGlobal = new GroupBox();
    grAdvanced = new GroupBox();
    lbGridSize = new Label();
    lbMinConvergence = new Label();
    lbTimeLimit = new Label();
    tbTimeLimit = new TextBox();
    tbConvergence = new TextBox();
    tbGridSize = new TextBox();
    tbNumThreads = new TextBox();
    lbNumSol = new Label();
    grSolverSettings = new GroupBox();
    pnBasic = new Panel();
    lbBasicPath = new Label();
    btNoBasic = new Label();
    tbBasic = new TextBox();
    pnAdvanced = new Panel();
    btNoAdv = new Label();
    tbAdvanced = new TextBox();
    lbAdvancedPath = new Label();
    lbThreads = new Label();
    optAdvanced = new RadioButton();
    optBasic = new RadioButton();
    grInfo = new GroupBox();
    lbAdvanced = new Label();
    lbAdvIno = new Label();
    lbBasic = new Label();
    lbBasicInfo = new Label();
    pnButtons.SuspendLayout();
    grGlobal.SuspendLayout();
    grAdvanced.SuspendLayout();
    grSolverSettings.SuspendLayout();
    pnBasic.SuspendLayout();
    pnAdvanced.SuspendLayout();
    grInfo.SuspendLayout();
    SuspendLayout();
    // 
    // pnButtons
    // 
    pnButtons.Controls.Add(btOk);
    pnButtons.Controls.Add(btCancel);
    pnButtons.Dock = DockStyle.Bottom;
    pnButtons.Location = new Point(0, 469);
    pnButtons.Name = "pnButtons";
    pnButtons.Size = new Size(419, 36);
    pnButtons.TabIndex = 1;
    // 
    // btOk
    // 
    btOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
    btOk.Location = new Point(337, 5);
    btOk.Name = "btOk";
    btOk.Size = new Size(75, 25);
    btOk.TabIndex = 0;
    btOk.Text = "OK";
    btOk.UseVisualStyleBackColor = true;
    btOk.Click += btOk_Click;
    // 
    // btCancel
    // 
    btCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
    btCancel.DialogResult = DialogResult.Cancel;
    btCancel.Location = new Point(256, 5);
    btCancel.Name = "btCancel";
    btCancel.Size = new Size(75, 25);
    btCancel.TabIndex = 1;
    btCancel.Text = "Annuller";
    btCancel.UseVisualStyleBackColor = true;
    btCancel.Click += (sender, e) =>
    {
      DialogResult = DialogResult.Cancel;
    };
    // 
    // grGlobal
    // 
    grGlobal.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    grGlobal.Controls.Add(grAdvanced);
    grGlobal.Controls.Add(grSolverSettings);
    grGlobal.Controls.Add(grInfo);
    grGlobal.Location = new Point(8, 4);
    grGlobal.Name = "grGlobal";
    grGlobal.Size = new Size(406, 458);
    grGlobal.TabIndex = 0;
    grGlobal.TabStop = false;
    // 
    // grAdvanced
    // 
    grAdvanced.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    grAdvanced.Controls.Add(lbGridSize);
    grAdvanced.Controls.Add(lbMinConvergence);
    grAdvanced.Controls.Add(lbTimeLimit);
    grAdvanced.Controls.Add(tbTimeLimit);
    grAdvanced.Controls.Add(tbConvergence);
    grAdvanced.Controls.Add(tbGridSize);
    grAdvanced.Controls.Add(tbNumThreads);
    grAdvanced.Controls.Add(lbNumSol);
    grAdvanced.Location = new Point(9, 366);
    grAdvanced.Name = "grAdvanced";
    grAdvanced.Size = new Size(387, 70);
    grAdvanced.TabIndex = 14;
    grAdvanced.TabStop = false;
    grAdvanced.Text = "Retning Mod";
    // 
    // lbGridSize
    // 
    lbGridSize.AutoSize = true;
    lbGridSize.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
    lbGridSize.Location = new Point(237, 33);
    lbGridSize.Name = "lbGridSize";
    lbGridSize.Size = new Size(14, 20);
    lbGridSize.TabIndex = 6;
    lbGridSize.Text = ":";
    lbGridSize.TextAlign = ContentAlignment.MiddleCenter;
    // 
    // lbMinConvergence
    // 
    lbMinConvergence.AutoSize = true;
    lbMinConvergence.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
    lbMinConvergence.Location = new Point(157, 33);
    lbMinConvergence.Name = "lbMinConvergence";
    lbMinConvergence.Size = new Size(14, 20);
    lbMinConvergence.TabIndex = 5;
    lbMinConvergence.Text = ":";
    lbMinConvergence.TextAlign = ContentAlignment.MiddleCenter;
    // 
    // lbTimeLimit
    // 
    lbTimeLimit.AutoSize = true;
    lbTimeLimit.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, 204);
    lbTimeLimit.Location = new Point(78, 34);
    lbTimeLimit.Name = "lbTimeLimit";
    lbTimeLimit.Size = new Size(14, 20);
    lbTimeLimit.TabIndex = 4;
    lbTimeLimit.Text = ":";
    lbTimeLimit.TextAlign = ContentAlignment.MiddleCenter;
    // 
    // tbTimeLimit
    // 
    tbTimeLimit.CharacterCasing = CharacterCasing.Upper;
    tbTimeLimit.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 204);
    tbTimeLimit.Location = new Point(14, 34);
    tbTimeLimit.MaxLength = 4;
    tbTimeLimit.Name = "tbTimeLimit";
    tbTimeLimit.Size = new Size(60, 23);
    tbTimeLimit.TabIndex = 0;
    tbTimeLimit.KeyPress += TextNumber_KeyPress;
    // 
    // tbConvergence
    // 
    tbConvergence.CharacterCasing = CharacterCasing.Upper;
    tbConvergence.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 204);
    tbConvergence.Location = new Point(94, 34);
    tbConvergence.MaxLength = 4;
    tbConvergence.Name = "tbConvergence";
    tbConvergence.Size = new Size(60, 23);
    tbConvergence.TabIndex = 1;
    tbConvergence.KeyPress += TextNumber_KeyPress;
    // 
    // tbGridSize
    // 
    tbGridSize.CharacterCasing = CharacterCasing.Upper;
    tbGridSize.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 204);
    tbGridSize.Location = new Point(174, 34);
    tbGridSize.MaxLength = 4;
    tbGridSize.Name = "tbGridSize";
    tbGridSize.Size = new Size(60, 23);
    tbGridSize.TabIndex = 2;
    tbGridSize.KeyPress += TextNumber_KeyPress;
    // 
    // tbNumThreads
    // 
    tbNumThreads.CharacterCasing = CharacterCasing.Upper;
    tbNumThreads.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 204);
    tbNumThreads.Location = new Point(254, 34);
    tbNumThreads.MaxLength = 4;
    tbNumThreads.Name = "tbNumThreads";
    tbNumThreads.Size = new Size(60, 23);
    tbNumThreads.TabIndex = 3;
    tbNumThreads.KeyPress += TextNumber_KeyPress;
    // 
    // lbNumSol
    // 
    lbNumSol.AutoSize = true;
    lbNumSol.Location = new Point(11, 16);
    lbNumSol.Name = "lbNumSol";
    lbNumSol.Size = new Size(300, 14);
    lbNumSol.TabIndex = 2;
    lbNumSol.Text = "Antal mellemliggende evalueringer. (Sidste = Endelig)";
    // 
    // grSolverSettings
    // 
    grSolverSettings.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    grSolverSettings.Controls.Add(pnBasic);
    grSolverSettings.Controls.Add(pnAdvanced);
    grSolverSettings.Controls.Add(lbThreads);
    grSolverSettings.Controls.Add(optAdvanced);
    grSolverSettings.Controls.Add(optBasic);
    grSolverSettings.Location = new Point(9, 157);
    grSolverSettings.Name = "grSolverSettings";
    grSolverSettings.Size = new Size(387, 203);
    grSolverSettings.TabIndex = 9;
    grSolverSettings.TabStop = false;
    grSolverSettings.Text = "Løsning";
    // 
    // pnBasic
    // 
    pnBasic.Controls.Add(lbBasicPath);
    pnBasic.Controls.Add(btNoBasic);
    pnBasic.Controls.Add(tbBasic);
    pnBasic.Location = new Point(15, 66);
    pnBasic.Name = "pnBasic";
    pnBasic.Size = new Size(348, 115);
    pnBasic.TabIndex = 7;
    // 
    // lbBasicPath
    // 
    lbBasicPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    lbBasicPath.Location = new Point(16, 12);
    lbBasicPath.Name = "lbBasicPath";
    lbBasicPath.Size = new Size(320, 33);
    lbBasicPath.TabIndex = 8;
    lbBasicPath.Text = "Alle nødvendige værktøjer er inkluderet. Dette setup er igangværende arbejde; søg efter opdateringer for udviklingshastighed og flere funktioner.";
    // 
    // btNoBasic
    // 
    btNoBasic.AutoSize = true;
    btNoBasic.Cursor = Cursors.Hand;
    btNoBasic.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 204);
    btNoBasic.ForeColor = Color.Blue;
    btNoBasic.Location = new Point(16, 87);
    btNoBasic.Name = "btNoBasic";
    btNoBasic.Size = new Size(204, 15);
    btNoBasic.TabIndex = 7;
    btNoBasic.TabStop = true;
    btNoBasic.Text = "Hjælp til licens";
    btNoBasic.Click += new EventHandler(btNoAdv_MouseLinkClicked);
    // 
    // tbBasic
    // 
    tbBasic.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    tbBasic.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 204);
    tbBasic.Location = new Point(17, 48);
    tbBasic.Name = "tbBasic";
    tbBasic.ReadOnly = true;
    tbBasic.Size = new Size(320, 23);
    tbBasic.TabIndex = 3;
    // 
    // pnAdvanced
    // 
    pnAdvanced.Controls.Add(btNoAdv);
    pnAdvanced.Controls.Add(tbAdvanced);
    pnAdvanced.Controls.Add(lbAdvancedPath);
    pnAdvanced.Location = new Point(15, 69);
    pnAdvanced.Name = "pnAdvanced";
    pnAdvanced.Size = new Size(349, 114);
    pnAdvanced.TabIndex = 9;
    // 
    // btNoAdv
    // 
    btNoAdv.AutoSize = true;
    btNoAdv.Cursor = Cursors.Hand;
    btNoAdv.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 204);
    btNoAdv.ForeColor = Color.Blue;
    btNoAdv.Location = new Point(17, 19);
    btNoAdv.Name = "btNoAdv";
    btNoAdv.Size = new Size(228, 15);
    btNoAdv.TabIndex = 8;
    btNoAdv.TabStop = true;
    btNoAdv.Text = "Licens kunne ikke.";
    btNoAdv.Click += new EventHandler(btNoAdv_MouseLinkClicked);
    // 
    // tbAdvanced
    // 
    tbAdvanced.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    tbAdvanced.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 204);
    tbAdvanced.Location = new Point(15, 75);
    tbAdvanced.Name = "tbAdvanced";
    tbAdvanced.Size = new Size(321, 23);
    tbAdvanced.TabIndex = 3;
    // 
    // lbAdvancedPath
    // 
    lbAdvancedPath.AutoSize = true;
    lbAdvancedPath.Location = new Point(16, 51);
    lbAdvancedPath.Name = "lbAdvancedPath";
    lbAdvancedPath.Size = new Size(284, 14);
    lbAdvancedPath.TabIndex = 5;
    lbAdvancedPath.Text = "Mappen med dine licensfiler. For at ændre brug Ohmni til at fjerne licens (fjern licens og væv på); Derefter sæt stien til Extensibility-mappen i Office.";
    // 
    // lbThreads
    // 
    lbThreads.AutoSize = true;
    lbThreads.Location = new Point(19, 18);
    lbThreads.Name = "lbThreads";
    lbThreads.Size = new Size(229, 14);
    lbThreads.TabIndex = 8;
    lbThreads.Text = "Max Tilgængelige Behandlingskerner:";
    // 
    // optAdvanced
    // 
    optAdvanced.AutoSize = true;
    optAdvanced.Location = new Point(149, 38);
    optAdvanced.Name = "optAdvanced";
    optAdvanced.Size = new Size(84, 18);
    optAdvanced.TabIndex = 6;
    optAdvanced.Text = "Avanceret (Licens)";
    optAdvanced.UseVisualStyleBackColor = true;
    optAdvanced.Click += optAdvanced_CheckedChanged;
    // 
    // optBasic
    // 
    optBasic.AutoSize = true;
    optBasic.Checked = true;
    optBasic.Location = new Point(35, 38);
    optBasic.Name = "optBasic";
    optBasic.Size = new Size(95, 18);
    optBasic.TabIndex = 5;
    optBasic.TabStop = true;
    optBasic.Text = "Grundlæggende";
    optBasic.UseVisualStyleBackColor = true;
    optBasic.Click += optAdvanced_CheckedChanged;
    // 
    // grInfo
    // 
    grInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    grInfo.Controls.Add(lbAdvanced);
    grInfo.Controls.Add(lbAdvIno);
    grInfo.Controls.Add(lbBasic);
    grInfo.Controls.Add(lbBasicInfo);
    grInfo.Location = new Point(9, 12);
    grInfo.Name = "grInfo";
    grInfo.Size = new Size(388, 139);
    grInfo.TabIndex = 10;
    grInfo.TabStop = false;
    grInfo.Text = "Information";
    // 
    // lbAdvanced
    // 
    lbAdvanced.AutoSize = true;
    lbAdvanced.Cursor = Cursors.Hand;
    lbAdvanced.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 204);
    lbAdvanced.ForeColor = Color.Blue;
    lbAdvanced.Location = new Point(12, 78);
    lbAdvanced.Name = "lbAdvanced";
    lbAdvanced.Size = new Size(247, 15);
    lbAdvanced.TabIndex = 3;
    lbAdvanced.TabStop = true;
    lbAdvanced.Text = "Hvorfor avanceret version?";
    lbAdvanced.Click += (sender, e) =>
    {
      Process.Start("https://ortools.org/");
    };
    // 
    // lbAdvIno
    // 
    lbAdvIno.AutoSize = true;
    lbAdvIno.Location = new Point(19, 110);
    lbAdvIno.Name = "lbAdvIno";
    lbAdvIno.Size = new Size(312, 14);
    lbAdvIno.TabIndex = 2;
    lbAdvIno.Text = "Langt muligt at lave flere brug af et tog (indeholder nedenstående forbehold):";
    // 
    // lbBasic
    // 
    lbBasic.AutoSize = true;
    lbBasic.Cursor = Cursors.Hand;
    lbBasic.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Bold | FontStyle.Underline, GraphicsUnit.Point, 204);
    lbBasic.ForeColor = Color.Blue;
    lbBasic.Location = new Point(12, 51);
    lbBasic.Name = "lbBasic";
    lbBasic.Size = new Size(256, 15);
    lbBasic.TabIndex = 1;
    lbBasic.TabStop = true;
    lbBasic.Text = "Installs webside";
    lbBasic.Click += lbHelp_Click;
    // 
    // lbBasicInfo
    // 
    lbBasicInfo.Location = new Point(11, 16);
    lbBasicInfo.Name = "lbBasicInfo";
    lbBasicInfo.Size = new Size(340, 35);
    lbBasicInfo.TabIndex = 0;
    lbBasicInfo.Text = "Den valgfri avancerede løser har tidsbegrænsninger. Derfor kan din 32 aps forbes nu kun have en enkel lappe at lave pr tog forsigtig med at hente for meget lag fra stock. (Skal lige testes )";
    // 
    // CodeEntryDialog
    // 
    AutoScaleDimensions = new SizeF(96F, 96F);
    AutoScaleMode = AutoScaleMode.Dpi;
    CancelButton = btCancel;
    ClientSize = new Size(419, 505);
    Controls.Add(grGlobal);
    Controls.Add(pnButtons);
    Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 204);
    FormBorderStyle = FormBorderStyle.FixedDialog;
    MaximizeBox = false;
    MinimizeBox = false;
    MinimumSize = new Size(409, 524);
    Name = "CodeEntryDialog";
    ShowIcon = false;
    ShowInTaskbar = false;
    SizeGripStyle = SizeGripStyle.Hide;
    Text = "Linear Cutter - Indstillinger";
    Load += (sender, e) =>
    {
      tbBasic.Focus();
      tbBasic.SelectAll();
    };
    FormClosing += (sender, e) =>
    {
      if (DialogResult == DialogResult.OK)
      {
        e.Cancel = !IsValidDrawingRule(tbTimeLimit) | !IsValidDrawingRule(tbConvergence) | !IsValidDrawingRule(tbGridSize) | !IsValidDrawingRule(tbNumThreads);
        if (e.Cancel)
        {
          MessageBox.Show("Udfyld alle fire felter med fire tegn.", "Linear Cutter", MessageBoxButtons.OK);
        }
      }
    };
    pnButtons.ResumeLayout(false);
    grGlobal.ResumeLayout(false);
    grAdvanced.ResumeLayout(false);
    grAdvanced.PerformLayout();
    grSolverSettings.ResumeLayout(false);
    grSolverSettings.PerformLayout();
    pnBasic.ResumeLayout(false);
    pnBasic.PerformLayout();
    pnAdvanced.ResumeLayout(false);
    pnAdvanced.PerformLayout();
    grInfo.ResumeLayout(false);
    grInfo.PerformLayout();
    ResumeLayout(false);
  }
  private string GetDirectionRule()
  {
    // After a validated OK each part has four characters, so the result is 4 × 4 + 3 = 19
    // characters long.
    return tbTimeLimit.Text + "-" + tbConvergence.Text + "-" + tbGridSize.Text + "-" + tbNumThreads.Text;
  }
  public string GetCode()
  {
    return GetDirectionRule();
  }
  public string GetManualCode()
  {
    // Returns an empty string while the basic option is selected, even if the advanced box has
    // text.
    if (optAdvanced.Checked)
    {
      return tbAdvanced.Text.Trim();
    }
    else
    {
      return string.Empty;
    }
  }
  public void SetAutoCode(string s)
  {
    tbBasic.Text = s;
  }
  private void TextNumber_KeyPress(object sender, KeyPressEventArgs e)
  {
    var tb = (TextBox)sender;
    char t = e.KeyChar;
    // KeyPress fires before the character is inserted. A length of 3 with an accepted key
    // therefore means this key completes the box, and focus moves to the next tab stop, wrapping
    // at the end.
    var isNumber = KeyFilter2.IsAcceptedKey(tb.Text, t);
    e.Handled = !isNumber;
    base.OnKeyPress(e);
    if (isNumber && tb.Text.Length == 3)
    {
      tb.Enabled = false;
      try
      {
        tb.SelectNextControl(tb, true, true, false, true);
      }
      finally
      {
        tb.Enabled = true;
      }
    }
  }

  private void btOk_Click(object sender, EventArgs e)
  {
    DialogResult = DialogResult.OK;
  }
  private void lbHelp_Click(object sender, EventArgs e)
  {
    // The text set through SetAutoCode is opened as a file URI.
    string arg = @"file:///" + tbBasic.Text;
    Process.Start(arg);
  }

  private void optAdvanced_CheckedChanged(object sender, EventArgs e)
  {
    // Wired to the Click of both radio buttons, so each panel is visible only while its option is
    // checked.
    pnAdvanced.Visible = optAdvanced.Checked;
    pnBasic.Visible = optBasic.Checked;
  }

  private void btNoAdv_MouseLinkClicked(object sender, EventArgs e)
  {
    Process.Start(@"https://ortools.org/");
  }
  private bool IsValidDrawingRule(TextBox tb)
  {
    // MaxLength is 4, so only exactly four characters pass, and a failing box takes focus. The
    // closing check joins the tests with a non-short-circuit |, so every box is tested and the
    // last failing one ends with focus.
    if (string.IsNullOrEmpty(tb.Text) || tb.Text.Length < 4)
    {
      tb.Focus();
      return false;
    }
    else
    {
      return true;
    }
  }
}
