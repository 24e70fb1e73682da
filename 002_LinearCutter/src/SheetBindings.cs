/*
 * Stores settings either in worksheet cells addressed by string or, when no worksheet is given, in
 * in-memory bindings keyed by the same address. ReadCell and WriteCell pick the store, and every
 * typed getter and setter resolves its address through StringResolver and goes through them.
 * LoadFromSheet fills text boxes bound with BindControl and SaveToSheet writes them back; an
 * optional button opens a range prompt while the owning form is hidden. Flags are written as one
 * of two resolved strings, and numbers fall back to a default when the text is not an integer.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class SheetBindings
{
	ExcelHelper utils;
	Microsoft.Office.Interop.Excel.Worksheet sheet;
	/// <summary>
	/// The form of the first bound text box; it is hidden while the range prompt is open and shown
	/// again afterwards.
	/// </summary>
	private System.Windows.Forms.Form topFields;
	public bool IsDirty;
	
	/// <summary>
	/// Bindings are found by linear search on Key, so with duplicate keys the first one added wins.
	/// </summary>
	List<ControlBinding> controlItems = new List<ControlBinding>();
	
	public SheetBindings(ExcelHelper utils, Microsoft.Office.Interop.Excel.Worksheet sheet) {
		this.utils = utils;
		this.sheet = sheet;
	}
	
	public string ReadCell(string address)
	{
		Microsoft.Office.Interop.Excel.Range range;
		
		if(sheet != null) {
			
		range = sheet.get_Range(address, address);
		
		if(range!=null) {
			// Only the top-left cell of the range is read, and Text gives its displayed text
			// rather than the raw value.
			Microsoft.Office.Interop.Excel.Range cell = (Microsoft.Office.Interop.Excel.Range)range[1,1];
			return cell.Text.ToString();
		} else {
			return String.Empty;
		}
		
		} else {
			
			// Without a worksheet the binding's CurrentValue serves as the stored value, and an
			// unknown address reads as empty.
			ControlBinding controlItem = FindBinding(address);
			
			if(controlItem!=null) {
				return controlItem.CurrentValue;
			}
			
			return String.Empty;
			
		}
	}// ReadCell(string address)
	
	public void SetCachedValue(string address, string value)
	{
		ControlBinding controlItem = FindBinding(address);
		if(controlItem != null) {
			controlItem.CachedValue = value;
		}
	}
	
	/// <summary>
	/// Returns whatever SetCachedValue stored, or empty when the address has no binding or nothing
	/// was cached.
	/// </summary>
	public string GetFormat(string address)
	{			
		ControlBinding controlItem = FindBinding(address);
		
		if(controlItem != null) {
			return controlItem.CachedValue;
		}
		
		return String.Empty;
	}
	
	public bool WriteCell(string address, string text)
	{
		// Without a worksheet a write succeeds only when a binding with this key exists; otherwise
		// nothing is stored and false is returned.
		if(sheet == null) {
			ControlBinding controlItem = FindBinding(address);
			if(controlItem != null) {
				controlItem.CurrentValue = text;
				return true;
			}
			return false;
		}
		Microsoft.Office.Interop.Excel.Range range = sheet.get_Range(address, address);
		Object m_objOpt = System.Reflection.Missing.Value;
		if (range!=null) {
			// Any exception while setting the format or the value is swallowed and reported as
			// false.
			try {
				range.NumberFormat = StringResolver.Resolve(-605693972);
				range.get_Value(m_objOpt);
				range.set_Value(m_objOpt, text);
			} catch {
				return false;
			}
			return true;
		} else {
			return false;
		}
	}// WriteCell
	
	private ControlBinding FindBinding(string address) {
		foreach(var item in this.controlItems) {
			// Keys are compared with ordinal, case-sensitive string equality.
			if(item.Key==address) return item;
		}
		return null;
	}
	
	public void BindControl(TextBox textControl, Button buttonControl, String key, String defaultValue, string options) {
		// Only the first bound control sets the form, so buttons of controls on other forms still
		// hide and show this one.
		if(topFields==null) {
			topFields = textControl.FindForm();
		}
		
		var item = new ControlBinding(textControl, buttonControl, key, defaultValue, options);
		controlItems.Add(item);
		
		if(item.ActionButton != null) {				
			item.ActionButton.Click += delegate(object sender, EventArgs args) {
				
				// The binding is looked up from the clicked button at click time, so after
				// ClearBindings the handler stays attached but finds nothing and returns.
				Button b = (Button)sender;
				
				ControlBinding item2 = null;
				
				foreach(var candidate in this.controlItems) {
					if(candidate.ActionButton != null && candidate.ActionButton.Equals(b)) {
						item2 = candidate;
						break;
					}
				}
				
				if(item2==null) return;
				
			string number = item2.Control.Text;
			
			// The form is shown and brought to front in finally, so it comes back even if the
			// prompt throws; the text box changes only when the prompt returns true.
			try {
			this.topFields.Hide();
			
			if(utils.PromptForRange(ref number, item2.DefaultValue, item2.Options)) {
			item2.Control.Text = number;
			}
			
			} finally {
			this.topFields.Show();
			this.topFields.BringToFront();
			}
			
			};
		}
	}
	
	public void ClearBindings()
	{
		controlItems.Clear();
	}
	
	public void BindCell(string value, string key, string defaultValue, string options) {
		// A binding without a control keeps its value in CurrentValue and is skipped by Load and
		// Save; the value is also written to the worksheet when there is one.
		var item = new ControlBinding(value, key, defaultValue, options);
		controlItems.Add(item);
		WriteCell(key, value);
	}
	
	public void LoadFromSheet() {
		foreach(var item in this.controlItems) {
			// Each text box is filled from its key; without a worksheet this is CurrentValue,
			// which starts empty for text box bindings.
			if(item.Control != null) item.Control.Text = ReadCell(item.Key);
		}
	}
	
	public void SaveToSheet() {
		foreach(var item in this.controlItems) {
			if(item.Control != null) WriteCell(item.Key, item.Control.Text);
		}
	}
	
	public string GetDefault(string key) {
		var item = FindBinding(key);
		if(item != null) return item.DefaultValue;
		return String.Empty;
	}
	
	public void FocusBinding(string key) {
		var item = FindBinding(key);
		if(item!=null && item.Control!=null) {
			
			// A hidden control is made reachable by selecting its nearest enclosing TabPage in
			// that page's TabControl; only that one level of tabs is switched.
			if(!item.Control.Visible) {
				System.Windows.Forms.Control parentControl = item.Control.Parent;
				while(parentControl!=null && !(parentControl is TabPage)) {
					parentControl = parentControl.Parent;
				}
				if(parentControl!=null) {
					TabControl tb = parentControl.Parent as TabControl;
					if (tb!=null) {
						tb.SelectedTab = (TabPage)parentControl;
					}
				}
			}
			
			item.Control.Focus();
			
		}
	}
	
	public int GetPrecisionDigitsOld() {
		string stringValue = ReadCell(StringResolver.Resolve(-605699004));
		int x = 1;			
		// TryParse sets x to 0 on failure, so the default of 1 must be assigned again afterwards.
		if(!Int32.TryParse(stringValue, out x)) {
			x = 1;
		}
		return x;
	}
	
	public void SetPrecisionDigitsOld(int x) {			
		WriteCell(StringResolver.Resolve(-605699004), x.ToString());
	}
	
	/// <summary>
	/// Delegates to the protected flag pair, which reads and writes its own resolved address.
	/// </summary>
	public bool IsOptionOne() {
		return IsCheckedFlag();
	}
	
	public void SetOptionOne(bool value) {
		SetCheckedFlag(value);
	}
	
	public bool IsOptionTwo()
	{
		string stringValue = ReadCell(StringResolver.Resolve(-605694060));
		// Anything other than the string written for false counts as true, so an empty or unbound
		// value reads as true.
		return stringValue!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionTwo(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694060), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694060), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionThree()
	{
		string stringValue = ReadCell(StringResolver.Resolve(-605694072));
		return stringValue!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionThree(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694072), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694072), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionFour()
	{
		string stringValue = ReadCell(StringResolver.Resolve(-605694017));
		return stringValue!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionFour(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694017), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694017), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionFive()
	{
		string stringValue = ReadCell(StringResolver.Resolve(-605694043));
		return stringValue!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionFive(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694043), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694043), StringResolver.Resolve(-605694053));
		}
	}
	
	public int PrecisionDigits()
	{
		string stringValue = ReadCell(StringResolver.Resolve(-605694036));
		int x;
		if(!int.TryParse(stringValue, out x)) {
			// Falls back to 5 digits when the text is not an integer, empty text included.
			return 5;
		}
		return x;
	}
	
	public void SetPrecisionDigits(int value) {
		WriteCell(StringResolver.Resolve(-605694036), value.ToString());
	}
	
	public bool IsOptionSix() {
		string value = ReadCell(StringResolver.Resolve(-605694126));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionSix(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694126), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694126), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionSeven() {
		string value = ReadCell(StringResolver.Resolve(-605694120));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionSeven(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694120), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694120), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionEight() {
		string value = ReadCell(StringResolver.Resolve(-605694130));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionEight(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694130), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694130), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionNine() {
		string value = ReadCell(StringResolver.Resolve(-605694092));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionNine(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694092), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694092), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionTen() {
		string value = ReadCell(StringResolver.Resolve(-605694086));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionTen(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694086), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694086), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionEleven() {
		string value = ReadCell(StringResolver.Resolve(-605694112));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionEleven(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694112), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694112), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionTwelve() {
		string value = ReadCell(StringResolver.Resolve(-605694186));				
		// This flag reads the other way: only the exact string written for true counts as true, so
		// an empty value reads as false.
		return value==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwelve(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694186), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694186), StringResolver.Resolve(-605694053));
		}
	}
	
	public bool IsOptionThirteen() {
		string value = ReadCell(StringResolver.Resolve(-605694180));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	public void SetOptionThirteen(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694180), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694180), StringResolver.Resolve(-605694053));
		}
	}
	
	protected bool IsCheckedFlag() {
		string value = ReadCell(StringResolver.Resolve(-605694206));				
		return value!=StringResolver.Resolve(-605694053);
	}
	
	protected void SetCheckedFlag(bool value) {
		if(value) {
			WriteCell(StringResolver.Resolve(-605694206), StringResolver.Resolve(-605694078));
		} else {
			WriteCell(StringResolver.Resolve(-605694206), StringResolver.Resolve(-605694053));
		}
	}
	
	public string GetTrailingTrimText()
	{
		// The margin and limit getters return the raw cell text unparsed, or empty for an unknown
		// key without a worksheet.
		return ReadCell(StringResolver.Resolve(-605698508));
	}
	
	public string GetCutLimitText()
	{
		return ReadCell(StringResolver.Resolve(-605694199));
	}
	
	public string GetLeadingTrimText()
	{
		return ReadCell(StringResolver.Resolve(-605698547));
	}
	
	public string GetKerfText()
	{
		return ReadCell(StringResolver.Resolve(-605698501));
	}
	
	public string GetMinRemnantText()
	{
		return ReadCell(StringResolver.Resolve(-605698526));
	}
	
	public int DialogLeft() {
		int detect_x, result;
		System.Drawing.Rectangle sb = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
		// The largest left edge that keeps the dialog on screen: a 1920-wide screen and a 540-wide
		// dialog give 1380.
		detect_x = sb.Width - DialogWidth();
		result=1;
		string value = ReadCell(StringResolver.Resolve(-605694145));
		if(!int.TryParse(value, out result)) {
			System.Drawing.Rectangle r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			// With no stored integer the dialog is centred: 960 minus 270 gives 690.
			result = (r.Width/2) - (DialogWidth()/2);
		}
		// A value past the right limit is pulled back to it; otherwise a value left of the
		// screen's left edge moves 10 pixels inside, so -50 on a screen starting at 0 gives 10.
		if(result > detect_x) {
			result = detect_x;
		} else {
			if(result < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left) {
				result = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Left + 10;
			}
		}
		return result;
	}
	
	public void SetDialogLeft(int x) {
		WriteCell(StringResolver.Resolve(-605694145), x.ToString());
	}
	
	public int DialogTop() {
		int detect_y, result;
		
		System.Drawing.Rectangle sb = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
		// For a 1080-high screen and a 560-high dialog the top is capped at 520, and the unset
		// default is 540 minus 280, which is 260.
		detect_y = sb.Height - DialogHeight();
		
		result=1;
		string value = ReadCell(StringResolver.Resolve(-605694170));
		if(!int.TryParse(value, out result)) {
			System.Drawing.Rectangle r = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
			result = (r.Height/2) - (DialogHeight()/2);
		}
		
		if(result > detect_y) {
			result = detect_y;
		} else {
		if(result < System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top) {
			result = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Top + 10;
		}
		}
		
		return result;
	}
	
	public void SetDialogTop(int y) {
		WriteCell(StringResolver.Resolve(-605694170), y.ToString());
	}
	
	public int DialogWidth() {
		int result;
		string value = ReadCell(StringResolver.Resolve(-605694163));
		if(!int.TryParse(value, out result)) {
			// 540 is the fallback width, which DialogLeft also uses when no width is stored.
			result = 540;
		}
		return result;
	}
	
	public void SetDialogWidth(int width) {
		WriteCell(StringResolver.Resolve(-605694163), width.ToString());
	}
	
	public int DialogHeight() {
		int result;
		string value = ReadCell(StringResolver.Resolve(-605693740));
		if(!int.TryParse(value, out result)) {
			// 560 is the fallback height, which DialogTop also uses.
			result = 560;
		}
		return result;
	}
	
	public void SetDialogHeight(int height) {
		WriteCell(StringResolver.Resolve(-605693740), height.ToString());
	}
	
	public bool IsOptionFourteen() {
		// From here on the flags use the strict form: only the string written for true reads as
		// true.
		return ReadCell(StringResolver.Resolve(-605693733))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionFourteen(bool value) {
		WriteCell(StringResolver.Resolve(-605693733), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionFifteen() {
		return ReadCell(StringResolver.Resolve(-605693759))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionFifteen(bool value) {
		WriteCell(StringResolver.Resolve(-605693759), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionSixteen() {
		return ReadCell(StringResolver.Resolve(-605693705))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionSixteen(bool value) {
		WriteCell(StringResolver.Resolve(-605693705), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionSeventeen() {
		return ReadCell(StringResolver.Resolve(-605693699))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionSeventeen(bool value) {
		WriteCell(StringResolver.Resolve(-605693699), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionEighteen() {
		return ReadCell(StringResolver.Resolve(-605693725))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionEighteen(bool value) {
		WriteCell(StringResolver.Resolve(-605693725), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionNineteen() {
		return ReadCell(StringResolver.Resolve(-605693719))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionNineteen(bool value) {
		WriteCell(StringResolver.Resolve(-605693719), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public int ZoomLevel() {
		string value = ReadCell(StringResolver.Resolve(-605693793));				
		int x;
		if(!int.TryParse(value, out x)) {
			// Zoom level falls back to 1 when the text is not an integer.
			return 1;
		}
		return x;
	}
	
	public void SetZoomLevel(int value) {
		WriteCell(StringResolver.Resolve(-605693793), value.ToString());
	}
	
	public bool IsOptionTwenty() {
		return ReadCell(StringResolver.Resolve(-605693819))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwenty(bool value) {
		WriteCell(StringResolver.Resolve(-605693819), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionTwentyOne() {
		return ReadCell(StringResolver.Resolve(-605693813))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwentyOne(bool value) {
		WriteCell(StringResolver.Resolve(-605693813), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public int RowCount() {
		string value = ReadCell(StringResolver.Resolve(-605693775));				
		int x;
		if(!int.TryParse(value, out x)) {
			// The row count also falls back to 1, including for an empty cell.
			return 1;
		}
		return x;
	}
	
	public void SetRowCount(int value) {
		WriteCell(StringResolver.Resolve(-605693775), value.ToString());
	}
	
	public bool IsOptionTwentyTwo() {
		return ReadCell(StringResolver.Resolve(-605693785))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwentyTwo(bool value) {
		WriteCell(StringResolver.Resolve(-605693785), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionTwentyThree() {
		return ReadCell(StringResolver.Resolve(-605693779))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwentyThree(bool value) {
		WriteCell(StringResolver.Resolve(-605693779), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public string GetDefaultWidthText() {
		return ReadCell(StringResolver.Resolve(-605698519));
	}
	
	public bool IsOptionTwentyFour() {
		return ReadCell(StringResolver.Resolve(-605693869))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwentyFour(bool value) {
		WriteCell(StringResolver.Resolve(-605693869), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionTwentyFive() {
		return ReadCell(StringResolver.Resolve(-605693863))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwentyFive(bool value) {
		WriteCell(StringResolver.Resolve(-605693863), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	public bool IsOptionTwentySix() {
		return ReadCell(StringResolver.Resolve(-605693873))==StringResolver.Resolve(-605694078);
	}
	
	public void SetOptionTwentySix(bool value) {
		WriteCell(StringResolver.Resolve(-605693873), value?StringResolver.Resolve(-605694078):StringResolver.Resolve(-605694053));
	}
	
	/// <summary>
	/// Ties an address key either to a text box with an optional button or to a plain in-memory
	/// value.
	/// </summary>
	private sealed class ControlBinding {
		public TextBox Control;
		public Button ActionButton;
		
		public string Key;
		public string DefaultValue;
		public string Options;
		public string CurrentValue;
		
		/// <summary>
		/// Starts empty, so GetFormat returns empty until SetCachedValue is called.
		/// </summary>
		public string CachedValue = String.Empty;
					
		public ControlBinding(TextBox textBoxControl, Button buttonControl, String key, String defaultValue, string options) {
			this.Control = textBoxControl;
			this.ActionButton = buttonControl;
			// Text box bindings start with an empty CurrentValue; without a worksheet they read
			// empty until WriteCell stores a value.
			this.CurrentValue = String.Empty;
			this.Key = key;
			this.DefaultValue = defaultValue;
			this.Options = options;
		}
		
		public ControlBinding(String value, String key, String defaultValue, string options) {
			this.Control = null;
			this.ActionButton = null;
			this.CurrentValue = value;
			this.Key = key;
			this.DefaultValue = defaultValue;
			this.Options = options;
		}
		
	}
}
