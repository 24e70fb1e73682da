/*
 * Tests of the HardInfo library: CRC32 check values, sorting in DoubleVector, IntegerVector and
 * PointDVector, the trial licence kept under CurrentUser, and the machine id read from
 * LocalMachine. The licence tests use a subclass with its own product key and delete that key in
 * finally. The machine-id tests run in a new AppDomain with MONO_REGISTRY_PATH pointed at a
 * temporary folder, then restore the variable and delete the folder.
 */
using System;
using System.IO;
using System.Text;
using GeometryObject;
using LicenseCheck;
using MathService;
using Microsoft.Win32;
using Vectors;
using Win32;
using Xunit;

// The HardInfo library as a caller uses it. Runs under Mono: the registry is Mono's folder registry
// (CurrentUser under HOME/.mono/registry, LocalMachine under MONO_REGISTRY_PATH or /etc/mono/registry).
public class HardInfoTests
{
    // A product's licence class: what LicenseWin32_Base asks its subclasses for.
    private class TrialLicense : LicenseWin32_Base
    {
        /// <summary>
        /// A new GUID per instance gives each test its own registry subtree, so tests do not see
        /// each other's trial start.
        /// </summary>
        public readonly string SubKey = "HardInfoTests" + Guid.NewGuid().ToString("N");

        public TrialLicense() : base(false)
        {
        }

        protected override int Denominator()
        {
            return 10000;
        }

        protected override string GetSubKey()
        {
            return SubKey;
        }

        protected override string KeyRegPath()
        {
            return SubKey + "\\Licence";
        }

        // Writes the trial start the way CreateTrialKey stores it.
        public void SetTrialStart(object aValue, RegistryValueKind aKind)
        {
            // Takes the product key's first subkey as the trial key and reopens it writable.
            // TrialExpired must therefore have created the keys first, as both tests ensure.
            using (RegistryKey product = Registry.CurrentUser.OpenSubKey("Software\\" + SubKey))
            using (RegistryKey trial = Registry.CurrentUser.OpenSubKey("Software\\" + SubKey + "\\" + product.GetSubKeyNames()[0], true))
            {
                // The empty name addresses the key's default value.
                trial.SetValue("", aValue, aKind);
            }
        }

        public void SetTrialStart(DateTime d)
        {
            // The date is packed as year*20000 + month*200 + day*2. month*200 stays under 20000
            // and day*2 under 200, so the parts never overlap.
            SetTrialStart((long)(d.Year * 20000 + d.Month * 200 + d.Day * 2), RegistryValueKind.QWord);
        }

        public void Delete()
        {
            // Passing false means no exception if the subtree is already gone.
            Registry.CurrentUser.DeleteSubKeyTree("Software\\" + SubKey, false);
        }
    }

    [Fact]
    public void HashCRC32_is_the_standard_CRC32_without_the_final_inversion()
    {
        HashCRC32 crc = new HashCRC32();
        // The standard CRC-32 check value of "123456789" is 0xCBF43926; HashCRC32 returns it before the final XOR.
        Assert.Equal(~0xCBF43926u, crc.StringCRC("123456789"));
        // The byte and string forms agree on ASCII input.
        Assert.Equal(~0xCBF43926u, crc.BytesCRC(Encoding.ASCII.GetBytes("123456789")));
        // The machine id hashes with Crc32Calculator, the same CRC.
        Assert.Equal(~0xCBF43926u, new Crc32Calculator().ComputeString("123456789"));
    }

    [Fact]
    public void DoubleVector_sorts_its_values_and_an_order_and_finds_the_extremes()
    {
        DoubleVector lengths = new DoubleVector();
        foreach (double d in new double[] { 2400, 6000, 1200, 3600 })
        {
            lengths.Add(d);
        }
        // 6000 at index 1 is the largest value and 1200 at index 2 the smallest.
        Assert.Equal(1, lengths.IndexOfMax());
        Assert.Equal(2, lengths.IndexOfMin());

        IntegerVector order = new IntegerVector();
        order.FillOrder(lengths.Count);
        lengths.SortExternalIndices(order, false);
        // order lists the lengths' indices from 6000 down to 1200, so only order is sorted, by the
        // values it points to.
        Assert.Equal(new[] { 1, 3, 0, 2 }, new[] { order[0], order[1], order[2], order[3] });

        lengths.Sort();
        Assert.Equal(new double[] { 1200, 2400, 3600, 6000 }, new[] { lengths[0], lengths[1], lengths[2], lengths[3] });
    }

    [Fact]
    public void SortCustom_orders_by_the_callers_CompareFunc()
    {
        IntegerVector values = new IntegerVector();
        foreach (int i in new[] { 7, 12, 3, 10 })
        {
            values.Add(i);
        }
        // last digit first
        values.SortCustom(delegate(int a, int b) { return values[a] % 10 - values[b] % 10; });
        // The last digits are 0, 2, 3 and 7. The delegate reads values at the indices it receives,
        // which are the current positions during the sort.
        Assert.Equal(new[] { 10, 12, 3, 7 }, new[] { values[0], values[1], values[2], values[3] });
    }

    [Fact]
    public void PointDVector_sorts_by_its_RoundMode()
    {
        PointDVector points = new PointDVector();
        points.Add(new PointD(1, 5));
        points.Add(new PointD(3, 2));
        points.Add(new PointD(2, 2));
        points.RoundMode = PointDRoundMode.by_Y;
        points.Sort();
        // By Y, both points with Y 2 come before (1,5), and the assertion expects (2,2) ahead of
        // (3,2).
        Assert.Equal(new[] { 2.0, 3.0, 1.0 }, new[] { points[0].X, points[1].X, points[2].X });
        // by distance from the origin: (2,2) 2.8, (0,3) 3, (3,2) 3.6, (1,5) 5.1
        points.Add(new PointD(0, 3));
        points.RoundMode = PointDRoundMode.by_Distance;
        points.Sort();
        Assert.Equal(new[] { 2.0, 0.0, 3.0, 1.0 }, new[] { points[0].X, points[1].X, points[2].X, points[3].X });
    }

    [Fact]
    public void Trial_starts_on_first_use_and_expires_after_15_days()
    {
        TrialLicense licence = new TrialLicense();
        try
        {
            // The first call finds no start and records one, so the trial is fresh.
            Assert.False(licence.TrialExpired());
            licence.SetTrialStart(DateTime.Today.AddDays(-15));
            // 15 days back is still within the trial, while 16 days back is past it.
            Assert.False(licence.TrialExpired());
            licence.SetTrialStart(DateTime.Today.AddDays(-16));
            Assert.True(licence.TrialExpired());
        }
        finally
        {
            // Removes the test's subtree even when an assertion fails.
            licence.Delete();
        }
    }

    [Fact]
    public void Trial_counts_as_expired_when_its_start_cannot_be_read()
    {
        TrialLicense licence = new TrialLicense();
        try
        {
            Assert.False(licence.TrialExpired());
            // A string stored where a QWord date is expected cannot be read as a start, so the
            // licence counts as expired.
            licence.SetTrialStart("tampered", RegistryValueKind.String);
            Assert.True(licence.TrialExpired());
        }
        finally
        {
            licence.Delete();
        }
    }

    // HardwareInfo keeps its id in static fields, and Mono reads MONO_REGISTRY_PATH once per domain,
    // so each case runs in a fresh AppDomain over its own LocalMachine folder.
    private static string[] MachineIdInFreshDomain(string aMachineGuid)
    {
        string registry = Path.Combine(Path.GetTempPath(), "hardinfo-registry-" + Guid.NewGuid().ToString("N"));
        string old = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        // Set before CreateDomain so the new domain picks it up, and restored in finally.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", registry);
        AppDomain domain = AppDomain.CreateDomain("HardwareInfo", null, AppDomain.CurrentDomain.SetupInformation);
        try
        {
            // Inputs and results travel through AppDomain data slots; null makes ReadMachineId
            // skip writing a MachineGuid.
            domain.SetData("MachineGuid", aMachineGuid);
            domain.DoCallBack(ReadMachineId);
            // Returns HardwareStr, HardwareIDStr and the folder path.
            return new[] { (string)domain.GetData("HardwareStr"), (string)domain.GetData("HardwareIDStr"), registry };
        }
        finally
        {
            AppDomain.Unload(domain);
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", old);
            if (Directory.Exists(registry))
            {
                Directory.Delete(registry, true);
            }
        }
    }

    private static void ReadMachineId()
    {
        // Runs inside the new domain through DoCallBack, so HardwareInfo's static fields there
        // start unset.
        AppDomain domain = AppDomain.CurrentDomain;
        string guid = (string)domain.GetData("MachineGuid");
        if (guid != null)
        {
            // CreateSubKey builds the path in the temporary hive if it is missing.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Cryptography"))
            {
                key.SetValue("MachineGuid", guid);
            }
        }
        domain.SetData("HardwareStr", HardwareInfo.HardwareStr);
        domain.SetData("HardwareIDStr", HardwareInfo.HardwareIDStr);
    }

    [Fact]
    public void Machine_id_follows_the_MachineGuid()
    {
        string[] id = MachineIdInFreshDomain("6f1c2d3e-4a5b-4c6d-8e7f-90a1b2c3d4e5");
        // HardwareStr is the MachineGuid exactly as written.
        Assert.Equal("6f1c2d3e-4a5b-4c6d-8e7f-90a1b2c3d4e5", id[0]);
        // CRC32 of each half, high and low 32 bits, as little-endian hex in groups of four
        Assert.Equal("AE94-51C7-9FC5-4B5E", id[1]);
    }

    [Fact]
    public void Machine_id_without_a_MachineGuid_falls_back_without_crashing()
    {
        string[] id = MachineIdInFreshDomain(null);
        // Registry64 (advapi32) is missing under Mono; the exception is caught and the id is made from "Error".
        Assert.Equal("Error", id[0]);
        Assert.Equal("ABFD-A50B-5046-238D", id[1]);
    }
}
