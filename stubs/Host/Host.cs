// Stands in for Excel itself, as the program the add-in runs in: loads a workbook from a folder, starts ThisAddIn the
// way the VSTO runtime does, shows the ribbon's buttons in a small window and writes the workbook back when it closes.
//
//   mono Host.exe BOOK [button]
//   mono Host.exe BOOK -macro [PROPERTY=VALUE ...]
//
// BOOK is a folder with one tab-separated file per sheet, SHEET.tsv (a very hidden sheet: SHEET.hidden.tsv), loaded in
// name order; the first visible sheet is active. Numbers are written in the invariant culture; text that would read as
// a number, or starts with ', is written with a leading '. Pictures on a sheet are written beside it as
// "SHEET - Picture N.ext". button (its id or label) is pressed as soon as the window shows.
// -macro does a VBA macro's part instead of showing the window: gets the add-in's automation object as
// Application.COMAddIns(...).Object does, sets its properties, prints what Execute() returns and writes the workbook back.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Excel = Microsoft.Office.Interop.Excel;

static class Host
{
	const string RibbonType = "Microsoft.Excel.Workbook";
	const string Hidden = ".hidden";
	const string Macro = "-macro";

	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length < 1 || !Directory.Exists(args[0]))
		{
			Console.Error.WriteLine("usage: mono Host.exe BOOK [button | " + Macro + " [PROPERTY=VALUE ...]]");
			return 2;
		}
		string folder = args[0];
		Excel.Application excel = new Excel.Application();
		Excel.Workbook book = Load(excel, folder);
		excel.InputBoxAnswer = (prompt, title, address) => AskRange(excel, prompt, title, address);

		IEntryPoint addIn = new LinearCutter.ThisAddIn(new Microsoft.Office.Tools.Excel.ApplicationFactory(excel), null);
		addIn.Initialize(null);
		addIn.InitializeDataBindings();
		addIn.FinishInitialization();
		if (args.Length > 1 && args[1] == Macro)
		{
			int result = RunMacro(addIn.RequestComAddInAutomationService(), args.Skip(2).ToArray());
			addIn.OnShutdown();
			if (result == 0)
				Save(book, folder);
			return result;
		}
		RibbonManager ribbon = (RibbonManager)addIn.CreateRibbonExtensibilityObject();
		XElement[] buttons = XDocument.Parse(ribbon.GetCustomUI(RibbonType)).Descendants().Where(e => e.Name.LocalName == "button").ToArray();

		string pressAtStart = null;
		if (args.Length > 1)
		{
			XElement button = buttons.FirstOrDefault(b => string.Equals((string)b.Attribute("id"), args[1], StringComparison.OrdinalIgnoreCase)
				|| string.Equals((string)b.Attribute("label"), args[1], StringComparison.OrdinalIgnoreCase));
			if (button == null)
			{
				Console.Error.WriteLine("no ribbon button " + args[1] + "; there are: " + string.Join(", ", buttons.Select(b => (string)b.Attribute("id"))));
				return 2;
			}
			pressAtStart = (string)button.Attribute("id");
		}

		using (Form window = new Form { Text = "Excel stand-in - " + Path.GetFullPath(folder), Width = 480, Height = 120 })
		{
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill };
			foreach (XElement b in buttons)
			{
				string id = (string)b.Attribute("id");
				Button press = new Button { Text = (string)b.Attribute("label"), AutoSize = true };
				press.Click += delegate { Press(ribbon, id); };
				panel.Controls.Add(press);
			}
			panel.Controls.Add(new Label { Text = "Close this window to save the workbook.", AutoSize = true });
			window.Controls.Add(panel);
			if (pressAtStart != null)
				window.Shown += delegate { Press(ribbon, pressAtStart); };
			Application.Run(window);
		}
		addIn.OnShutdown();
		Save(book, folder);
		return 0;
	}

	// Office keeps running when an add-in's button fails, and reports the error
	static void Press(RibbonManager ribbon, string id)
	{
		try
		{
			ribbon.OnAction(id);
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e);
		}
	}

	// Set o = Application.COMAddIns("LinearCutter").Object: o.PROPERTY = VALUE ...: Debug.Print o.Execute()
	static int RunMacro(object automation, string[] assignments)
	{
		foreach (string assignment in assignments)
		{
			int equals = assignment.IndexOf('=');
			PropertyInfo property = equals < 0 ? null : automation.GetType().GetProperty(assignment.Substring(0, equals));
			if (property == null)
			{
				Console.Error.WriteLine("no property " + assignment + "; give PROPERTY=VALUE");
				return 2;
			}
			property.SetValue(automation, Convert.ChangeType(assignment.Substring(equals + 1), property.PropertyType, CultureInfo.InvariantCulture));
		}
		Console.WriteLine(automation.GetType().GetMethod("Execute").Invoke(automation, null));
		return 0;
	}

	static Excel.Workbook Load(Excel.Application excel, string folder)
	{
		Excel.Workbook book = excel.Workbooks.Add(Missing.Value);
		Excel.Worksheet first = (Excel.Worksheet)book.Worksheets[1];
		string[] files = Directory.GetFiles(folder, "*.tsv").OrderBy(f => f, StringComparer.Ordinal).ToArray();
		foreach (string file in files)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			Excel.Worksheet sheet = file == files[0] ? first
				: (Excel.Worksheet)book.Worksheets.Add(Missing.Value, book.Worksheets[book.Worksheets.Count], 1, Excel.XlSheetType.xlWorksheet);
			sheet.Name = name.EndsWith(Hidden) ? name.Substring(0, name.Length - Hidden.Length) : name;
			string[] lines = File.ReadAllLines(file);
			for (int r = 0; r < lines.Length; r++)
			{
				string[] texts = lines[r].Split('\t');
				for (int c = 0; c < texts.Length; c++)
				{
					string text = texts[c];
					double number;
					Excel.Range cell = (Excel.Range)sheet.Cells[r + 1, c + 1];
					if (text.Length == 0)
						continue;
					if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						cell.set_Value(Missing.Value, number);
					else
					{
						// set through "@" so that text stays text
						cell.NumberFormat = "@";
						cell.set_Value(Missing.Value, text.StartsWith("'") ? text.Substring(1) : text);
						if (!text.StartsWith("'"))
							cell.NumberFormat = "General";
					}
				}
			}
		}
		Excel.Worksheet[] sheets = Enumerable.Range(1, book.Worksheets.Count).Select(i => (Excel.Worksheet)book.Worksheets[i]).ToArray();
		bool[] hidden = sheets.Select((sheet, i) => i < files.Length && Path.GetFileNameWithoutExtension(files[i]).EndsWith(Hidden)).ToArray();
		sheets.Where((sheet, i) => !hidden[i]).DefaultIfEmpty(first).First().Select(Missing.Value);
		for (int i = 0; i < sheets.Length; i++)
			if (hidden[i])
				sheets[i].Visible = Excel.XlSheetVisibility.xlSheetVeryHidden;
		return book;
	}

	static void Save(Excel.Workbook book, string folder)
	{
		foreach (string old in Directory.GetFiles(folder, "*.tsv").Concat(Directory.GetFiles(folder, "* - Picture *")))
			File.Delete(old);
		for (int i = 1; i <= book.Worksheets.Count; i++)
		{
			Excel.Worksheet sheet = (Excel.Worksheet)book.Worksheets[i];
			Excel.Range used = sheet.UsedRange;
			Excel.Range all = sheet.get_Range("A1", "A1").get_Resize(used.Row + used.Rows.Count - 1, used.Column + used.Columns.Count - 1);
			object value = all.get_Value(Excel.XlRangeValueDataType.xlRangeValueDefault);
			object[,] values = value as object[,] ?? new object[,] { { value } };
			using (StreamWriter writer = new StreamWriter(Path.Combine(folder, sheet.Name + (sheet.Visible == Excel.XlSheetVisibility.xlSheetVeryHidden ? Hidden : string.Empty) + ".tsv")))
				for (int r = values.GetLowerBound(0); r <= values.GetUpperBound(0); r++)
					writer.WriteLine(string.Join("\t", Enumerable.Range(values.GetLowerBound(1), values.GetLength(1)).Select(c => Write(values[r, c]))));
			foreach (Excel.Shape picture in sheet.Shapes)
				File.WriteAllBytes(Path.Combine(folder, sheet.Name + " - " + picture.Name + Path.GetExtension(picture.SourceFile)), picture.Picture);
		}
	}

	static string Write(object value)
	{
		double number;
		if (value is double)
			return ((double)value).ToString("R", CultureInfo.InvariantCulture);
		string text = (value as string ?? string.Empty).Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
		return text.StartsWith("'") || double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? "'" + text : text;
	}

	// Excel's InputBox with Type 8: the user types or picks a range; Cancel gives false.
	static object AskRange(Excel.Application excel, string prompt, string title, string address)
	{
		using (Form ask = new Form { Text = title ?? "Input", Width = 400, Height = 130, FormBorderStyle = FormBorderStyle.FixedDialog })
		{
			TextBox box = new TextBox { Text = address ?? string.Empty, Dock = DockStyle.Top };
			Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
			ask.Controls.Add(box);
			ask.Controls.Add(new Label { Text = prompt, Dock = DockStyle.Top });
			ask.Controls.Add(ok);
			ask.AcceptButton = ok;
			if (ask.ShowDialog() != DialogResult.OK)
				return false;
			string text = box.Text.Substring(box.Text.IndexOf(']') + 1);
			int bang = text.LastIndexOf('!');
			try
			{
				Excel.Worksheet sheet = bang < 0 ? (Excel.Worksheet)excel.ActiveSheet : (Excel.Worksheet)excel.ActiveWorkbook.Worksheets[text.Substring(0, bang).Trim('\'')];
				string[] cells = text.Substring(bang + 1).Split(':');
				return sheet.get_Range(cells[0], cells[cells.Length - 1]);
			}
			catch (Exception)
			{
				// Any reference that cannot be resolved gives false here, which ends the dialog.
				// Excel instead reports the invalid reference and keeps asking.
				return false;
			}
		}
	}
}
