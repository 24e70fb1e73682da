/*
 * Checks a license key stored under the current user's registry and tracks a trial period. The key
 * string is stripped of dashes and parsed. It is then unscrambled digit by digit and compared with
 * the system folder's creation time in ticks, divided by a subclass-supplied denominator.
 * GetUniqueSystemID exposes that same divided value as a dashed string. Separately, the trial
 * subkey is created with today's packed date only if it is absent, and TrialExpired reads that
 * date back to count elapsed days.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.IO;

namespace LicenseCheck
{
	[ComVisibleAttribute(false)]
	public abstract class LicenseWin32_Base
	{
		public int MAX_STOCK_SIZES = 5;
		public int MAX_PART_SIZES = 10;

        public LicenseWin32_Base(bool aCreateTrialKey)
        {
			if (aCreateTrialKey)
			{
				this.CreateTrialKey();
			}
        }

		/// <summary>
		/// Shifts each character of the fixed literal up by one plus twice the count of characters
		/// already emitted; the result is used only as the last segment of the trial-key registry
		/// path.
		/// </summary>
		private string GetModifiedManufacturerKey()
		{
			string res = string.Empty;
			string s = "IULTQOQIG";
			foreach (char a in s)
			{
				int ci = (int)a;
				ci = ci + 1 + (res.Length*2);
				res += System.Convert.ToChar(ci);
			}
			return res;
		}

		/// <summary>
		/// Adds the position and keeps the last decimal digit, e.g. digit 8 at position 5 gives 13
		/// % 10 = 3.
		/// </summary>
		private int ScrambleDigit(int aForward, int aPos)
		{
			int res = aForward + aPos;
			res = res%10;
			return res;
		}

		/// <summary>
		/// Inverse of ScrambleDigit; adding 100 keeps the value non-negative before the modulo, so
		/// 3 at position 5 gives 98 % 10 = 8.
		/// </summary>
		private int UnScrambleDigit(int aBackward, int aPos)
		{
			int res = 100 + aBackward - aPos;
			res = res%10;
			return res;
		}

		/// <summary>
		/// Index 0 receives the ones digit; digits beyond the sixteenth are dropped and shorter
		/// values are padded with zeros at the high indices.
		/// </summary>
		private int[] makeDigitsArrayFromLongAndPadToSixteen(Int64 aKey)
		{
			Int64 digit;
			int[] res = new int[16];
			for (int i=0;i<16;i++)
			{
				digit = aKey % 10;
				res[i] = (int)digit;
				aKey /= 10;
			}
			return res;
		}

		/// <summary>
		/// Walks from the highest index down, so index 0 becomes the ones digit again, exactly
		/// reversing makeDigitsArrayFromLongAndPadToSixteen.
		/// </summary>
		private Int64 longFromDigits(int[] aKey)
		{
			Int64 res = 0;
			for (int i=aKey.Length-1;i>=0;i--)
			{
				res = (res * 10) + aKey[i];
			}
			return res;
		}

		private void Swap(ref int[] aKey, int aPos1, int aPos2)
		{
			int temp = aKey[aPos2];
			aKey[aPos2] = aKey[aPos1];
			aKey[aPos1] = temp;
		}

        /// <summary>
        /// Shifts every digit by its position, then swaps six disjoint index pairs; 16 digits
        /// always fit in Int64.
        /// </summary>
        public Int64 Scrambler(Int64 aKey)
        {
            int[] ti = makeDigitsArrayFromLongAndPadToSixteen(aKey);

            //Key is 16 digits.
            for (int i = 0; i < 16; i++)
            {
                ti[i] = ScrambleDigit(ti[i], i);
            }

            Swap(ref ti, 1, 7);
            Swap(ref ti, 0, 10);
            Swap(ref ti, 5, 12);
            Swap(ref ti, 3, 11);
            Swap(ref ti, 8, 15);
            Swap(ref ti, 9, 13);

            return longFromDigits(ti);
        }

        private Int64 Unscrambler(Int64 aKey)
        {
            int[] ti = makeDigitsArrayFromLongAndPadToSixteen(aKey);

            // The pairs are disjoint, so repeating the same swaps restores the original positions
            // before the position-based shift is undone.
            Swap(ref ti, 1, 7);
            Swap(ref ti, 0, 10);
            Swap(ref ti, 5, 12);
            Swap(ref ti, 3, 11);
            Swap(ref ti, 8, 15);
            Swap(ref ti, 9, 13);

            for (int i = 0; i < 16; i++)
            {
                ti[i] = UnScrambleDigit(ti[i], i);
            }

            return longFromDigits(ti);
        }

        public string GetUniqueSystemID()
		{
			//Find creation date of system.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.System);

			//GetCreationTime gets directory creation time.
			DateTime created = System.IO.Directory.GetCreationTime(path);
			
            // Must yield at least 12 digits or the first Insert throws; inserting from the right
            // keeps lower indices valid, e.g. 1234567890123456 becomes 1234-5678-9012-3456.
            long longKey = created.Ticks / Denominator();

			string lk = longKey.ToString();

			lk = lk.Insert(12,"-");
			lk = lk.Insert(8,"-");
			lk = lk.Insert(4,"-");

			return lk;
		}

		//Denominator is for converting ticks to a smaller value or 'smaller resolution'.
        protected abstract int Denominator();

		private bool CheckLicenseKey(Int64 aValue)
		{
            string path = Environment.GetFolderPath(Environment.SpecialFolder.System);
            DateTime created = System.IO.Directory.GetCreationTime(path);
            return CheckLicenseKeyInternal(created.Ticks, aValue);
		}

        /// <summary>
        /// The stored key matches only if it equals the same divided tick value that
        /// GetUniqueSystemID shows.
        /// </summary>
        protected virtual bool CheckLicenseKeyInternal(long aTicks, Int64 aValue)
        {
            Int64 longKey = aTicks / Denominator();

            return (longKey == aValue);
        }

        protected abstract string GetSubKey();

		protected string GetLicenseKeyStr()
		{
			string res = string.Empty;

			RegistryKey theKey = Registry.CurrentUser.OpenSubKey("Software\\" + KeyRegPath(), false);

			if (theKey != null)
			{
				try
				{					
					// A missing value returns null, which GetLicenseKey treats like an empty
					// string.
					res = (string)theKey.GetValue("Key");
				}
				finally
				{
					theKey.Close();
				}
			}

			return res;
		}

        protected abstract string KeyRegPath();

		private Int64 GetLicenseKey()
		{
			//get key string from registry
			string keyStr = GetLicenseKeyStr();

			if(!string.IsNullOrEmpty(keyStr))
			{
				return GetLicenseKeyAsLong(keyStr);
			}
			
			//return 0 if key not available
			return 0;
		}

		/// <summary>
		/// Any parse failure, including empty input, non-digits or overflow, returns 0, which
		/// CheckLicenseKey treats as no key.
		/// </summary>
		public Int64 GetLicenseKeyAsLong(string aKey)
		{
			string temp = string.Empty;

			for (int i = 0; i < aKey.Length; i++)
			{
				if (aKey[i] != '-')
				{
					temp += aKey[i];
				}
			}

			try
			{
				return Int64.Parse(temp);
			}
			catch
			{
				return 0;
			}
		}

		public string GetLicenseKeyAsString(Int64 aKey)
		{
			string res = aKey.ToString();
			// Dashes are added only above 12 digits, e.g. 123456789012345 becomes
			// 1234-5678-9012-345.
			if (res.Length > 12)
			{
				res = res.Insert(12,"-");
				res = res.Insert(8,"-");
				res = res.Insert(4,"-");
			}

			return res;
		}

		private string GetSubKeyPath()
		{
			return "Software\\" + GetSubKey() + "\\" + GetModifiedManufacturerKey();
		}

		/// <summary>
		/// Returns true without touching an existing key, so the first stored date is kept.
		/// </summary>
		private bool CreateTrialKey()
		{
            RegistryKey manufacturerKey = null;
			try
			{
				manufacturerKey = Registry.CurrentUser.OpenSubKey(GetSubKeyPath(), false);

				if (manufacturerKey != null)
				{
					manufacturerKey.Close();
					return true;
				}
			}
			catch
			{
			}

			try
			{
				manufacturerKey = Registry.CurrentUser.CreateSubKey(GetSubKeyPath(), RegistryKeyPermissionCheck.Default);
				if (manufacturerKey == null)
				{
					return false;
				}
			}
			catch
			{
				return false;
			}

			try
			{
                DateTime d = DateTime.Now;
				// Packs the date so it can be split by division, e.g. month 3, day 15 adds 600 +
				// 30, both below 20000 and 200 respectively.
				Int64 iVal = d.Year*20000 + d.Month*200 + d.Day*2; 
				try
				{
					manufacturerKey.SetValue("",iVal, RegistryValueKind.QWord);
				}
				catch
				{
					return false;
				}
			}
			finally
			{
				manufacturerKey.Close();
			}

			return true;
		}

		public bool TrialExpired()
		{
			DateTime trialDate = new DateTime(2012,2,15);

			TimeSpan diff = DateTime.Now.Subtract(trialDate);
			// Before the period has elapsed from the fixed reference date, the registry is not
			// consulted.
			if (diff.Days<TrialPeriodDays())
			{
				return false;
			}

            RegistryKey manufacturerKey = null;
			try
			{
                manufacturerKey = Registry.CurrentUser.OpenSubKey(GetSubKeyPath(), false);

				if (manufacturerKey == null)
				{
					// A missing key is created now, so a first run counts as not expired unless
					// creation fails.
					return !CreateTrialKey(); //trial expired if creating failed
				}
			}
			catch
			{
				return true;
			}

			Int64 year = 0;
			Int64 month = 0;
			Int64 day = 0;
			try
			{
				// A missing value returns the boxed int default, whose cast to Int64 throws, so
				// that case is also reported as expired.
				Int64 iVal = (Int64)manufacturerKey.GetValue("", 0);
				year = iVal / 20000;
				iVal = iVal % 20000;
				month = iVal / 200;
				iVal = iVal % 200;
				day = iVal / 2;
			}
			catch
			{
				return true; //trial expired if reading failed
			}
			finally
			{
				manufacturerKey.Close();
			}

			trialDate = new DateTime((int)year,(int)month,(int)day);
			
			diff = DateTime.Now.Subtract(trialDate);
			// Uses strictly greater, so the trial is still valid on day TrialPeriodDays itself.
			return diff.Days>TrialPeriodDays();
		}

		protected virtual int TrialPeriodDays()
		{
			return 15;
		}

		public void WriteLicenseKey(string aKey)
		{
			RegistryKey theKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyRegPath());
            
            if (theKey != null)
			{
				try
				{
					// Stored as given; dashes are removed only when the key is read back.
					theKey.SetValue("Key",aKey);
				}
				finally
				{
					theKey.Close();
				}
			}
		}

		protected virtual void SendWebLogRequest()
		{
		}

		private void CheckLogTime()
		{
			RegistryKey theKey = Registry.CurrentUser.CreateSubKey("Software\\" + KeyRegPath());
            
            if (theKey != null)
			{
				try
				{
					Int64 lastTime = 1L;
					try
					{
						// A missing or unreadable stamp falls back to binary 1, a date near year
						// one, so the first check always triggers the log call.
						lastTime = (Int64)theKey.GetValue("LogTime", 1L);
					}
					catch
					{
						lastTime = 1L;
					}
					
					DateTime last = DateTime.FromBinary(lastTime);
					TimeSpan diff = DateTime.Now.Subtract(last);
					if (diff.Days>7)
					{
						// The stamp is saved before the hook runs, so a throwing hook still waits
						// another seven days.
						lastTime = DateTime.Now.ToBinary();
						theKey.SetValue("LogTime", lastTime, RegistryValueKind.QWord);
                        SendWebLogRequest(GetLicenseKeyStr());
					}
				}
				finally
				{
					theKey.Close();
				}
			}
		}

		public virtual void SendWebLogRequest(string aLogMessage)
		{
		}

		public bool CheckLicenseKey()
		{
			// Runs before validation, so the log hook fires even when no key is present.
			CheckLogTime();

			Int64 licKey = GetLicenseKey();
			if (licKey == 0)
			{
				return false;	//no key or no valid key there
			}

			licKey = Unscrambler(licKey);

            return CheckLicenseKey(licKey);
		}

		public int DenomVal
		{
			get { return Denominator(); }
		}
	}
}
