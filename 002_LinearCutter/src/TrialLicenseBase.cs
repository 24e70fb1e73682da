/*
 * Checks whether this copy is unlocked and tracks a trial period, using values stored under the
 * current user's registry hive. Activate reads a stored hexadecimal key, parses it to a 64-bit
 * value and reorders its bytes. It then compares that value with a number derived from a saved
 * user text, falling back to the machine identity, each divided by the subclass's scale factor; a
 * match raises both demo limits. Separately, the constructor can record a first-run date stamp
 * under a product-specific key, and IsTrialExpired reads it back and compares the elapsed days
 * with GetTrialDays. Subclasses supply the product name, id and scale factor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

[ComVisible(false)]
public abstract class TrialLicenseBase
{
	/// <summary>
	/// Both limits start small (10 and 20), and a successful VerifyMachineKey or VerifyUserKey
	/// raises each to 10000.
	/// </summary>
	public int DemoUseLimit = 10;
	public int DemoTimeLimit = 20;

	protected abstract string GetProductName();
	protected abstract int GetScaleFactor();
	protected abstract string GetProductId();

	public TrialLicenseBase(bool startTrial)
	{
		if (startTrial == true)
		{
			EnsureTrialStarted();
		}
	}

	/// <summary>
	/// Shifts each character of a resolved string upward by an amount that grows with its position:
	/// character i gains 1 + 2i, so the first rises by 1, the second by 3 and the third by 5.
	/// </summary>
	private string GetTrialKeyName()
	{
		string name = string.Empty;
		string encoded = StringResolver.Resolve(-605700075);
		int code;
		for (int i = 0; i < encoded.Length; i++)
		{
			code = encoded[i];
			code += (1 + (i * 2));
			name += Convert.ToChar(code);
		}
		return name;
	}

	private void SwapBytes(ref byte[] bytes, int first, int second)
	{
		byte temp = bytes[second];
		bytes[second] = bytes[first];
		bytes[first] = temp;
	}

	/// <summary>
	/// Reorders the eight bytes with four swaps whose pairs (1,7), (0,2), (5,6) and (3,4) don't
	/// overlap, so applying it twice returns the input. That is why DecodeKeyBits repeats the same
	/// swaps and why Activate can compare EncodeKeyBits of the decoded value with the stored one.
	/// </summary>
	public ulong EncodeKeyBits(ulong value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		SwapBytes(ref bytes, 1, 7);
		SwapBytes(ref bytes, 0, 2);
		SwapBytes(ref bytes, 5, 6);
		SwapBytes(ref bytes, 3, 4);
		return BitConverter.ToUInt64(bytes, 0);
	}

	private ulong DecodeKeyBits(ulong value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		SwapBytes(ref bytes, 1, 7);
		SwapBytes(ref bytes, 0, 2);
		SwapBytes(ref bytes, 5, 6);
		SwapBytes(ref bytes, 3, 4);
		return BitConverter.ToUInt64(bytes, 0);
	}

	public string GetMachineId()
	{
		return MachineIdentity.GetHashKey();
	}

	/// <summary>
	/// The machine code and hash are logged before the check, so a log shows them even when
	/// verification fails.
	/// </summary>
	private bool VerifyMachineKey(ulong key, List<string> log)
	{
		if (log != null)
		{
			log.Add(string.Format(StringResolver.Resolve(-605700071), MachineIdentity.GetMachineCode()));
			log.Add(string.Format(StringResolver.Resolve(-605700086), MachineIdentity.GetHashKey()));
		}

		if (VerifyKeyCore(MachineIdentity.GetHashValue(), key, log) == true)
		{
			DemoUseLimit = 10 * 1000;
			DemoTimeLimit = 10 * 1000;
			return true;
		}
		return false;
	}

	public ulong ParseKey(string text)
	{
		return TextConvert.TextSupport.GetHashCode(text);
	}

	private bool VerifyUserKey(ulong key, string text)
	{
		if (VerifyKeyCore(ParseKey(text), key, null) == true)
		{
			DemoUseLimit = 10 * 1000;
			DemoTimeLimit = 10 * 1000;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Integer division truncates, so any value from expected*divisor to expected*divisor + divisor
	/// - 1 matches: with divisor 1000 and expected 42, every value from 42000 to 42999 passes. A
	/// scale factor of zero throws DivideByZeroException. Only mismatches are logged.
	/// </summary>
	protected virtual bool VerifyKeyCore(ulong value, ulong expected, List<string> log)
	{
		ulong divisor;
		ulong result;

		divisor = (ulong)GetScaleFactor();

		result = value / divisor;

		if (log != null && result != expected)
		{
			log.Add(string.Format(StringResolver.Resolve(-605700038), result));
			log.Add(string.Format(StringResolver.Resolve(-605700055), expected));
		}

		return (result == expected);
	}

	/// <summary>
	/// Opens the key read-only and returns an empty string when the key is missing. If the key
	/// exists but the value doesn't, GetValue yields null. A non-string value makes the cast throw.
	/// </summary>
	protected string ReadRegistryValue(string name, List<string> log)
	{
		string value = string.Empty;
		Microsoft.Win32.RegistryKey key;
		key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(StringResolver.Resolve(-605699624) + GetProductId(), false);
		if (key != null)
		{
			try
			{
				value = (string)key.GetValue(name);
			}
			finally
			{
				key.Close();
			}
		}
		else if (log != null)
		{
			log.Add(string.Format(StringResolver.Resolve(-605699586), name));
		}
		return value;
	}

	protected virtual string GetStoredKey(List<string> log)
	{
		return ReadRegistryValue(StringResolver.Resolve(-605699709), log);
	}

	protected virtual string GetUserKey()
	{
		return ReadRegistryValue(StringResolver.Resolve(-605699658), null);
	}

	/// <summary>
	/// Returns 0 when no stored text exists, and Activate treats 0 as having no key.
	/// </summary>
	ulong LoadStoredKey(List<string> log)
	{
		string text;

		text = GetStoredKey(log);

		if (log != null)
		{
			log.Add(string.Format(StringResolver.Resolve(-605699677), text));
		}

		if (string.IsNullOrEmpty(text) == false)
		{
			ulong key;
			key = ParseKeyString(text);
			if (log != null)
			{
				log.Add(string.Format(StringResolver.Resolve(-605699773), key));
			}
			return key;
		}

		return 0;
	}

	/// <summary>
	/// Dashes are stripped first, so grouped forms such as "AAAA-BBBB-..." parse like plain hex.
	/// Any exception from the parse or from BitConverter, for example fewer than eight bytes, gives
	/// 0, the same as a missing key; only the first eight bytes are read.
	/// </summary>
	public ulong ParseKeyString(string text)
	{
		string digits = string.Empty;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] != '-')
			{
				digits += text[i];
			}
		}

		try
		{
			byte[] bytes;
			HexConverter.ParseHex(digits, out bytes);
			return BitConverter.ToUInt64(bytes, 0);
		}
		catch
		{
		}

		return 0;
	}

	string GetTrialKeyPath()
	{
		return StringResolver.Resolve(-605699718) + GetProductName() + StringResolver.Resolve(-605699824) + GetTrialKeyName();
	}

	/// <summary>
	/// An existing trial key is left untouched, so later constructions don't move the start date.
	/// Otherwise the key is created and today's stamp is written as its QWord default value.
	/// Returns false when creation or writing fails.
	/// </summary>
	bool EnsureTrialStarted()
	{
		Microsoft.Win32.RegistryKey key = null;
		try
		{
			key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetTrialKeyPath(), false);
			if (key != null)
			{
				key.Close();
				return true;
			}
		}
		catch
		{
		}

		try
		{
			key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(GetTrialKeyPath(), Microsoft.Win32.RegistryKeyPermissionCheck.Default);
			if (key == null)
			{
				return false;
			}
		}
		catch
		{
			return false;
		}

		DateTime now;
		long stamp;
		try
		{
			now = DateTime.Now;
			// Packs the date as year*20000 + month*200 + day*2; year Y, month 3, day 7 becomes
			// Y*20000 + 600 + 14.
			stamp = now.Year * 20000 + now.Month * 200 + now.Day * 2;
			try
			{
				key.SetValue("", stamp, Microsoft.Win32.RegistryValueKind.QWord);
			}
			catch
			{
				return false;
			}
		}
		finally
		{
			key.Close();
		}

		return true;
	}

	/// <summary>
	/// A missing key means no trial has started yet: one is started, and the trial counts as
	/// expired only if that fails. An unreadable stamp also counts as expired.
	/// </summary>
	public bool IsTrialExpired()
	{
		long stamp;
		Microsoft.Win32.RegistryKey key = null;
		try
		{
			key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GetTrialKeyPath(), false);
			if (key == null)
			{
				return (!EnsureTrialStarted());
			}
		}
		catch
		{
			return true;
		}

		long year = 0;
		long month = 0;
		long day = 0;
		try
		{
			try
			{
				// Reverses the packing: a remainder of 614 after dividing by 20000 gives month
				// 614/200 = 3, then day 14/2 = 7. When the value is absent, the default is a boxed
				// int, so the long cast throws and the catch reports expiry.
				stamp = (long)key.GetValue("", 0);
				year = stamp / 20000;
				stamp %= 20000;
				month = stamp / 200;
				stamp %= 200;
				day = stamp / 2;
			}
			catch
			{
				return true;
			}
		}
		finally
		{
			key.Close();
		}

		DateTime started = new DateTime((int)year, (int)month, (int)day);

		TimeSpan elapsed = DateTime.Now.Subtract(started);

		// Days counts whole days only, so with the default of 15 the trial expires once 16 full
		// days have passed.
		return elapsed.Days > GetTrialDays();
	}

	protected virtual int GetTrialDays()
	{
		return 15;
	}

	/// <summary>
	/// CreateSubKey opens the product key, or creates it if it is missing, before writing.
	/// </summary>
	protected bool WriteRegistryValue(string name, string value)
	{
		Microsoft.Win32.RegistryKey key;
		bool written;
		key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(StringResolver.Resolve(-605699624) + GetProductId());
		if (key != null)
		{
			try
			{
				key.SetValue(name, value);
				written = true;
			}
			finally
			{
				key.Close();
			}
		}
		else
		{
			return false;
		}
		return written;
	}

	public bool SaveStoredKey(string value)
	{
		return WriteRegistryValue(StringResolver.Resolve(-605699709), value);
	}

	public bool SaveUserKey(string value)
	{
		return WriteRegistryValue(StringResolver.Resolve(-605699658), value);
	}

	public bool Activate()
	{
		return Activate(null);
	}

	/// <summary>
	/// A stored key is required. The user-text check runs first and the machine-identity check only
	/// if that fails. A failed encode/decode round trip is only logged and doesn't stop
	/// verification.
	/// </summary>
	public bool Activate(List<string> log)
	{
		ulong key = LoadStoredKey(log);
		if (key == 0)
		{
			if (log != null)
			{
				log.Add(StringResolver.Resolve(-605699816));
			}
			return false;
		}
		ulong original = key;
		key = DecodeKeyBits(key);
		if (log != null && EncodeKeyBits(key) != original)
		{
			log.Add(StringResolver.Resolve(-605699356));
		}

		string userKey = GetUserKey();
		bool valid = false;

		if (string.IsNullOrEmpty(userKey) == false)
		{
			if (log != null)
			{
				log.Add(StringResolver.Resolve(-605699452) + userKey);
			}
			valid = VerifyUserKey(key, userKey);
		}

		if (!valid)
		{
			valid = VerifyMachineKey(key, log);
		}

		return valid;
	}

	public int GetDivisor()
	{
		return GetScaleFactor();
	}
}
