// The settings dialog (OptionsForm) on the Excel stand-in (stubs/Office), its key filters, the trial that
// gates Run and the licence key entered through CodeEntryDialog (refused keys open InfoDialog).
// The trial lives in Mono's registry under HOME, shared by the whole test run: what a test changes there it puts back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using Xunit;

public class DialogTests
{
	const BindingFlags Inside = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// Reads a private designer field by name, so renaming a control breaks these tests.
	/// </summary>
	static T Get<T>(object owner, string field)
	{
		return (T)owner.GetType().GetField(field, Inside).GetValue(owner);
	}

	static ExcelHelper NewBook()
	{
		Microsoft.Office.Interop.Excel.Application excel = new Microsoft.Office.Interop.Excel.Application();
		excel.Workbooks.Add(Missing.Value);
		((Worksheet)excel.ActiveSheet).Name = "Input";
		ExcelHelper host = new ExcelHelper();
		host.ExcelApplication = excel;
		return host;
	}

	// Answers each modal window the click opens once, as a user would, while the click's modal loop runs.
	sealed class Answerer : IDisposable
	{
		/// <summary>
		/// A WinForms Timer ticks on the UI thread's message loop. That lets it fire inside the
		/// modal loop the click enters. Every 100 ms.
		/// </summary>
		readonly Timer timer = new Timer { Interval = 100 };
		/// <summary>
		/// Each window is answered only once, even if it is still open at the next tick.
		/// </summary>
		readonly List<Form> seen = new List<Form>();

		public Answerer(Action<Form> answer)
		{
			timer.Tick += delegate
			{
				// Copied first, because answering closes forms and changes OpenForms.
				foreach (Form form in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToArray())
				{
					if (form.Visible && form.Modal && !seen.Contains(form))
					{
						seen.Add(form);
						answer(form);
					}
				}
			};
			timer.Start();
		}

		public void Dispose()
		{
			timer.Dispose();
		}
	}

	// The stamp EnsureTrialStarted writes for the first day of the trial.
	static void SetTrialStart(string path, DateTime day)
	{
		using (RegistryKey key = Registry.CurrentUser.OpenSubKey(path, true))
		{
			key.SetValue("", (long)(day.Year * 20000 + day.Month * 200 + day.Day * 2), RegistryValueKind.QWord);
		}
	}

	[Fact]
	public void SettingsRoundTripThroughTheHiddenSheet()
	{
		ExcelHelper host = NewBook();
		OptionsForm form = new OptionsForm();
		form.LoadSettings(host);
		Workbook book = host.ExcelApplication.ActiveWorkbook;
		// LoadSettings adds exactly one very hidden settings sheet, so the book holds Input plus
		// that sheet.
		Worksheet[] hidden = Enumerable.Range(1, book.Worksheets.Count).Select(i => (Worksheet)book.Worksheets[i])
			.Where(s => s.Visible == XlSheetVisibility.xlSheetVeryHidden).ToArray();
		Assert.Single(hidden);
		Assert.Equal(2, book.Worksheets.Count);

		// the "..." button beside a cell box asks Excel for a range and puts its address in the box
		Worksheet input = host.FindWorksheet("Input");
		string asked = null;
		host.ExcelApplication.InputBoxAnswer = (prompt, title, address) => { asked = title; return input.get_Range("B2", "B5"); };
		// The form is shown because Button.PerformClick does nothing unless the button can be
		// selected, which needs it visible.
		form.Show();
		Get<Button>(form, "inputCellButton2").PerformClick();
		Assert.Equal("Input!$B$2:$B$5", Get<TextBox>(form, "inputCellText2").Text);
		Assert.Equal(StringResolver.Resolve(-605692812), asked);
		// Cancel in the InputBox leaves the box as it was
		host.ExcelApplication.InputBoxAnswer = null;
		Get<Button>(form, "inputCellButton2").PerformClick();
		Assert.Equal("Input!$B$2:$B$5", Get<TextBox>(form, "inputCellText2").Text);

		Get<CheckBox>(form, "optionOneCheckBox").Checked = false;
		Get<CheckBox>(form, "optionEighteenCheckBox").Checked = true;
		Get<ComboBox>(form, "precisionComboBox").SelectedIndex = 2;
		Get<ComboBox>(form, "zoomLevelComboBox").SelectedIndex = 4;
		Get<TextBox>(form, "inputValueText5").Text = "7";
		Get<TextBox>(form, "trackBarValueText").Text = "35";
		// OK saves to the hidden sheet and disposes the form. The second form must read back every
		// value.
		Get<Button>(form, "okButton").PerformClick();
		Assert.True(form.IsDisposed);

		OptionsForm again = new OptionsForm();
		again.LoadSettings(host);
		Assert.Equal("Input!$B$2:$B$5", Get<TextBox>(again, "inputCellText2").Text);
		Assert.False(Get<CheckBox>(again, "optionOneCheckBox").Checked);
		Assert.True(Get<CheckBox>(again, "optionEighteenCheckBox").Checked);
		Assert.Equal(2, Get<ComboBox>(again, "precisionComboBox").SelectedIndex);
		Assert.Equal(4, Get<ComboBox>(again, "zoomLevelComboBox").SelectedIndex);
		Assert.Equal("7", Get<TextBox>(again, "inputValueText5").Text);
		Assert.Equal(35, Get<TrackBar>(again, "valueTrackBar").Value);

		// Cancel closes without saving
		again.Show();
		Get<TextBox>(again, "inputCellText2").Text = "Input!$C$2";
		Get<Button>(again, "cancelButton").PerformClick();
		Assert.True(again.IsDisposed);
		OptionsForm third = new OptionsForm();
		third.LoadSettings(host);
		Assert.Equal("Input!$B$2:$B$5", Get<TextBox>(third, "inputCellText2").Text);
		third.Dispose();
	}

	/// <summary>
	/// Puts the caret at the end, since the filters judge a key by what precedes it. Returns true
	/// when the key gets through (not Handled).
	/// </summary>
	static bool Typed(TextBox box, string text, char key)
	{
		box.Text = text;
		box.SelectionStart = text.Length;
		box.SelectionLength = 0;
		KeyPressEventArgs e = new KeyPressEventArgs(key);
		// OnKeyPress is protected, so it is called through reflection.
		typeof(Control).GetMethod("OnKeyPress", Inside).Invoke(box, new object[] { e });
		return !e.Handled;
	}

	[Fact]
	public void KeyFiltersOfTheBoxes()
	{
		OptionsForm form = new OptionsForm();
		// number boxes: fractions go through KeyFilter, decimals through NumericInputValidator
		TextBox kerf = Get<TextBox>(form, "inputValueText3");
		Assert.True(Typed(kerf, "12", '5'));
		// "1 1" then '/' starts a mixed fraction. A slash after a decimal point, or a second
		// slash, is refused.
		Assert.True(Typed(kerf, "1 1", '/'));
		Assert.True(Typed(kerf, "1.5", 'e'));
		Assert.False(Typed(kerf, "1.5", '/'));
		Assert.False(Typed(kerf, "1 1/2", '/'));
		Assert.False(Typed(kerf, "12", 'x'));
		Assert.True(Typed(kerf, "12", '\b'));
		// whole-number boxes: CharacterFilter (KeyFilter2)
		TextBox threshold = Get<TextBox>(form, "trackBarValueText");
		Assert.True(Typed(threshold, "3", '5'));
		Assert.False(Typed(threshold, "3", '.'));
		Assert.False(Typed(threshold, "3", '-'));
		Assert.False(Typed(threshold, "3", 'x'));
		form.Dispose();
		// the licence key boxes take hexadecimal digits
		CodeEntryDialog code = new CodeEntryDialog();
		TextBox part = Get<TextBox>(code, "tbTimeLimit");
		Assert.True(Typed(part, "01", 'f'));
		Assert.True(Typed(part, "01", 'C'));
		Assert.False(Typed(part, "01", 'g'));
		code.Dispose();
	}

	[Fact]
	public void ExpiredTrialBlocksRun()
	{
		StringOption license = new StringOption(false);
		Assert.False(license.IsTrialExpired());   // the first check starts the trial
		string path = (string)typeof(TrialLicenseBase).GetMethod("GetTrialKeyPath", Inside).Invoke(license, null);
		try
		{
			// 15 days back is still inside the trial and 16 is past it, which fixes the boundary.
			SetTrialStart(path, DateTime.Now.AddDays(-15));
			Assert.False(license.IsTrialExpired());
			SetTrialStart(path, DateTime.Now.AddDays(-16));
			Assert.True(license.IsTrialExpired());
			Assert.False(license.Activate());

			OptionsForm form = new OptionsForm();
			form.LoadSettings(NewBook());
			form.Show();
			List<string> shown = new List<string>();
			using (new Answerer(window =>
			{
				shown.Add(window is CodeEntryDialog ? "CodeEntryDialog" : window.GetType().Name + ":" + window.Text);
				window.Close();
			}))
			{
				// PerformClick blocks until the modal windows close; the Answerer closes them.
				Get<Button>(form, "runButton").PerformClick();
			}
			// the code's message, then the licence dialog; no run
			Assert.Equal(2, shown.Count);
			Assert.EndsWith(":" + StringResolver.Resolve(-605715945), shown[0]);
			Assert.Equal("CodeEntryDialog", shown[1]);
			Assert.False(form.IsDisposed);
			form.Close();
		}
		finally
		{
			SetTrialStart(path, DateTime.Now);
		}
	}

	[Fact]
	public void WrongKeyIsRefusedAndOpensInfoDialog()
	{
		OptionsForm form = new OptionsForm();
		form.LoadSettings(NewBook());
		form.Show();
		Get<TabControl>(form, "tabControl1").SelectedTab = Get<TabPage>(form, "tabPage7");
		Button register = Get<Button>(form, "registerButton");
		Assert.True(register.Visible);
		string first = null, second = null;
		bool system = false;
		using (new Answerer(window =>
		{
			CodeEntryDialog entry = window as CodeEntryDialog;
			InfoDialog info = window as InfoDialog;
			if (entry != null)
			{
				// The four boxes are joined with dashes into the key that InfoDialog shows.
				Get<TextBox>(entry, "tbTimeLimit").Text = "0123";
				Get<TextBox>(entry, "tbConvergence").Text = "4567";
				Get<TextBox>(entry, "tbGridSize").Text = "89AB";
				Get<TextBox>(entry, "tbNumThreads").Text = "CDEF";
				Get<Button>(entry, "btOk").PerformClick();
			}
			else if (info != null)
			{
				system = Get<GroupBox>(info, "secondaryGroupBox").Visible;
				first = Get<TextBox>(info, "secondaryFirstTextBox").Text;
				second = Get<TextBox>(info, "secondarySecondTextBox").Text;
				Get<Button>(info, "okButton").PerformClick();
			}
			else
			{
				window.Close();
			}
		}))
		{
			register.PerformClick();
		}
		StringOption license = new StringOption(false);
		Assert.True(system);
		Assert.Equal(license.GetMachineId(), first);
		// The key's hex pairs 01 23 45 67 89 AB CD EF are read least significant first, which
		// gives 0xEFCDAB8967452301.
		Assert.Equal("0123-4567-89AB-CDEF", second);
		// the typed key reaches the check whole, and is refused
		Assert.Equal(0xEFCDAB8967452301UL, license.ParseKeyString(second));
		Assert.False(license.Activate());
		Assert.True(register.Visible);
		Assert.EndsWith(StringResolver.Resolve(-605700097), form.Text);
		form.Close();
	}

	// Help opens the page of the tab in front. Mono on Linux hands a URL to no browser: it runs the URL as a program,
	// looked up from the current folder first, so a script standing at that path tells which page Help opened.
	[Fact]
	public void HelpOpensThePageOfTheTabInFront()
	{
		string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		string opened = Path.Combine(folder, "opened");
		// Collapsing "//" turns the page name into a path of folders under the temp folder.
		string page = Path.Combine(folder, StringResolver.Resolve(-605715519).Replace("//", "/"));   // the second tab's page
		Directory.CreateDirectory(Path.GetDirectoryName(page));
		// The script records the path it was run as. It needs chmod +x before Mono can run it.
		File.WriteAllText(page, "#!/bin/sh\necho \"$0\" > '" + opened + "'\n");
		System.Diagnostics.Process.Start("chmod", "+x '" + page + "'").WaitForExit();
		string before = Environment.CurrentDirectory;
		OptionsForm form = new OptionsForm();
		try
		{
			// The lookup starts in the current folder. That setting is process-wide, so it is put
			// back in finally.
			Environment.CurrentDirectory = folder;
			Get<TabControl>(form, "tabControl1").SelectedIndex = 1;
			// The handler is called directly, so the form is never shown.
			typeof(OptionsForm).GetMethod("helpButton_Click", Inside).Invoke(form, new object[] { null, EventArgs.Empty });
			// Waits up to 5 s (50 x 100 ms), because the started process writes the file
			// asynchronously.
			for (int i = 0; i < 50 && !File.Exists(opened); i++)
				System.Threading.Thread.Sleep(100);
			Assert.True(File.Exists(opened));
		}
		finally
		{
			Environment.CurrentDirectory = before;
			form.Dispose();
			Directory.Delete(folder, true);
		}
	}
}
