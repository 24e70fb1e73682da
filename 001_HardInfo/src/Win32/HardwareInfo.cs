/*
 * Derives a machine identifier from the MachineGuid value under
 * HKLM\SOFTWARE\Microsoft\Cryptography, computing it once and caching the raw string, its hash and
 * the hash's hex form in static fields. Each property runs Get_SYSTEM_ID when its own cache looks
 * empty.
 */
namespace Win32
{
    using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using System.Security.AccessControl;

    [ComVisible(false)]
    public sealed class HardwareInfo
    {
        /// <summary>
        /// 0 means not yet computed; if the hash itself is 0, every read of HardwareID or
        /// HardwareIDStr recomputes it.
        /// </summary>
        private static ulong fHardwareID = 0L;
        private static string fHardwareIDStr = string.Empty;
        private static string fHardwareStr = string.Empty;

        /// <summary>
        /// A missing key makes OpenSubKey return null, so the GetValue call throws and the catch
        /// returns null, as it does for any other failure.
        /// </summary>
        private static object GetCryptoRegKeyValue()
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Cryptography", RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.ExecuteKey))
                {
                    return key.GetValue("MachineGuid");
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Falls back to the 64-bit registry view through Registry64 when the managed read gives
        /// null, and to the literal "empty_guid" when that also yields nothing.
        /// </summary>
        private static string GenerateMachineIdentification()
        {
            object obj2 = GetCryptoRegKeyValue();
            if (obj2 == null)
            {
                string aValue = Registry64.ReadKeyLocalMachine(@"SOFTWARE\Microsoft\Cryptography", "MachineGuid");
                if (!string.IsNullOrEmpty(aValue))
                {
                    return aValue;
                }
                return "empty_guid";
            }
            return obj2.ToString();
        }

        private static void Get_SYSTEM_ID()
        {
            try
            {
                fHardwareStr = GenerateMachineIdentification();
            }
            catch
            {
                fHardwareStr = "Error";
            }
            // The hash also runs on the "Error" and "empty_guid" fallbacks, so those give a fixed
            // ID rather than none.
            fHardwareID = TextConvert.TextSupport.GetHashCode(fHardwareStr);
            fHardwareIDStr = HexConverter.ToHexFromUlong(fHardwareID, true);
        }
        public static ulong HardwareID
        {
            get
            {
                if (fHardwareID == 0L)
                {
                    Get_SYSTEM_ID();
                }
                return fHardwareID;
            }
        }
        public static string HardwareIDStr
        {
            get
            {
                if (fHardwareID == 0L)
                {
                    Get_SYSTEM_ID();
                }
                return fHardwareIDStr;
            }
        }

        public static string HardwareStr
        {
            get
            {
                if (string.IsNullOrEmpty(fHardwareStr))
                {
                    Get_SYSTEM_ID();
                }
                return fHardwareStr;
            }
        }
    }
}
