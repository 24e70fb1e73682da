/*
 * Derives a machine code from a registry value under the local-machine hive, hashes it, and caches
 * the code, the hash and its hex form in static fields. Each getter runs Initialize while its own
 * cached value is still unset. The first call to any getter therefore fills all three fields.
 */
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

[ComVisible(false)]
public sealed class MachineIdentity
{
    private static ulong hashValue = 0uL;
    private static string machineCode = string.Empty;
    private static string hashKey = string.Empty;

    public static ulong GetHashValue()
    {
        if (hashValue == 0L)
        {
            Initialize();
        }
        return hashValue;
    }

    public static string GetHashKey()
    {
        if (hashValue == 0L)
        {
            Initialize();
        }
        return hashKey;
    }

    public static string GetMachineCode()
    {
        if (string.IsNullOrEmpty(machineCode))
        {
            Initialize();
        }
        return machineCode;
    }

    /// <summary>
    /// Opens the subkey for reading only. Any exception, including the one from a missing key
    /// leaving key null, yields null.
    /// </summary>
    private static object ReadProductId()
    {
        try
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(StringResolver.Resolve(-605712812), RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey))
            {
                return key.GetValue(StringResolver.Resolve(-605712770));
            }
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// If the first read returns null, a second registry reader is tried; if that result is empty,
    /// a fixed resolved string is used.
    /// </summary>
    private static string GetProductId()
    {
        object value = ReadProductId();
        if (value == null)
        {
            string fallback = Win32.Registry64.ReadKeyLocalMachine(StringResolver.Resolve(-605712812), StringResolver.Resolve(-605712770));
            if (!string.IsNullOrEmpty(fallback))
            {
                return fallback;
            }
            return StringResolver.Resolve(-605712788);
        }
        return value.ToString();
    }

    private static void Initialize()
    {
        try
        {
            machineCode = GetProductId();
        }
        catch
        {
            // Even after an exception a fixed code is set, so the hash below is always computed
            // from a string.
            machineCode = StringResolver.Resolve(-605693302);
        }
        hashValue = TextConvert.TextSupport.GetHashCode(machineCode);
        hashKey = HexConverter.ToHexFromUlong(hashValue, true);
    }
}
