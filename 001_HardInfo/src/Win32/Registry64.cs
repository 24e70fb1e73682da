/*
 * Reads string values from HKCU or HKLM through advapi32, opening keys with KEY_WOW64_64KEY so a
 * 32-bit process sees the 64-bit registry view. Any failure, whether opening the key or querying
 * the value, yields string.Empty instead of an exception.
 */
namespace Win32
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;

    [ComVisible(false)]
    public sealed class Registry64
    {
        private static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001);
        private static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002);
        private const int KEY_CREATE_SUB_KEY = 4;
        private const int KEY_ENUMERATE_SUB_KEYS = 8;
        private static int KEY_READ = 0x20019;
        private const int KEY_SET_VALUE = 2;
        private const int KEY_WOW64_32KEY = 0x200;
        private const int KEY_WOW64_64KEY = 0x100;

        [DllImport("advapi32.dll", SetLastError=true)]
        private static extern int RegCloseKey(UIntPtr hKey);
        [DllImport("advapi32.dll", CharSet=CharSet.Unicode, SetLastError=true)]
        private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint ulOptions, int samDesired, out UIntPtr hkResult);
        [DllImport("advapi32.dll", EntryPoint="RegQueryValueExW", SetLastError=true, CharSet=CharSet.Unicode)]
        private static extern int RegQueryValueEx(UIntPtr hKey, string lpValueName, IntPtr lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);
        private static string ReadKeyValue(UIntPtr aRoot, string aKey, string aValue)
        {
            string empty = string.Empty;
            UIntPtr ptr;
            if (RegOpenKeyEx(aRoot, aKey, 0, KEY_READ | KEY_WOW64_64KEY, out ptr) == 0)
            {
                // lpcbData is a byte count, so 1024 bytes fits about 512 UTF-16 characters
                // including the terminator; a longer value makes the query fail and the result
                // stays empty.
                uint capacity = 0x400;
                uint num2;
                StringBuilder lpData = new StringBuilder((int) capacity);
                // The value type returned in num2 is not checked, so the data is taken as text
                // whatever its stored type.
                if (RegQueryValueEx(ptr, aValue, IntPtr.Zero, out num2, lpData, ref capacity) == 0)
                {
                    empty = lpData.ToString();
                }
                // Reached only when RegOpenKeyEx succeeded, the only path that yields a handle to
                // close.
                RegCloseKey(ptr);
            }
            return empty;
        }

        public static string ReadKeyCurrentUser(string aKey, string aValue)
        {
            return ReadKeyValue(HKEY_CURRENT_USER, aKey, aValue);
        }

        public static string ReadKeyLocalMachine(string aKey, string aValue)
        {
            return ReadKeyValue(HKEY_LOCAL_MACHINE, aKey, aValue);
        }
    }
}
