/*
 * Overloads of user32 SendMessage for different wParam and lParam types, so callers pass integers,
 * native integers, strings or byte arrays without converting them first. SetLastError lets
 * Marshal.GetLastWin32Error read the failure code after a call.
 */
using System;
using System.Runtime.InteropServices;

[System.Runtime.InteropServices.ComVisible(false)]
public sealed class NativeMessaging
{
	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, int wParam, int lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, nint wParam, int lParam);

	/// <summary>
	/// This overload alone takes an unsigned message and parameters, and it returns the result as
	/// int.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern int SendMessage(nint windowHandle, uint message, uint wParam, uint lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, int wParam, nint lParam);

	/// <summary>
	/// No CharSet is given, so with ExactSpelling false the runtime can bind to the ANSI entry
	/// point and marshals the string as ANSI text.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, int wParam, string lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, nint wParam, string lParam);

	/// <summary>
	/// The array goes across as a pointer to its data, for messages whose lParam is a buffer.
	/// </summary>
	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, int wParam, byte[] lParam);

	[DllImport("user32.dll", EntryPoint = "SendMessage", ExactSpelling = false, SetLastError = true)]
	public static extern nint SendMessage(nint windowHandle, int message, nint wParam, byte[] lParam);

	public NativeMessaging()
	{
	}
}
