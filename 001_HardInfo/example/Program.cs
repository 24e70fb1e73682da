/*
 * Prints, in turn, the machine id with the hardware string it is derived from, a CRC32 checksum,
 * four bar lengths sorted in place beside an index vector, a timestamped log line, and whether
 * ExampleLicense's trial has expired. Only the sorting steps depend on their order; the other
 * steps stand alone.
 */
using System;
using LicenseCheck;
using MathService;
using Vectors;
using Win32;

namespace HardInfoExample
{
    // What a product built on HardInfo provides to the licence base class.
    public class ExampleLicense : LicenseWin32_Base
    {
        public ExampleLicense() : base(true)
        {
        }

        protected override int Denominator()
        {
            return 10000;
        }

        protected override string GetSubKey()
        {
            return "HardInfoExample";
        }

        protected override string KeyRegPath()
        {
            // The escaped backslash puts one separator in the string, so the path is
            // HardInfoExample followed by Licence.
            return "HardInfoExample\\Licence";
        }
    }

    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("Machine id: " + HardwareInfo.HardwareIDStr + " (from \"" + HardwareInfo.HardwareStr + "\")");

            HashCRC32 crc = new HashCRC32();
            Console.WriteLine("CRC32 of \"123456789\": " + crc.StringCRC("123456789").ToString("X8"));

            DoubleVector lengths = new DoubleVector();
            lengths.Add(2400);
            lengths.Add(6000);
            lengths.Add(1200);
            lengths.Add(3600);
            // With these four values the largest is 6000, the second one added.
            Console.WriteLine("Longest bar at index " + lengths.IndexOfMax() + ": " + lengths[lengths.IndexOfMax()]);
            IntegerVector order = new IntegerVector();
            order.FillOrder(lengths.Count);
            // This has to run before Sort, which rearranges lengths and would leave nothing for
            // the index vector to follow.
            lengths.SortExternalIndices(order, true);
            lengths.Sort();
            for (int i = 0; i < lengths.Count; i++)
            {
                Console.WriteLine("  " + lengths[i] + " (was at " + order[i] + ")");
            }

            LogFileWriter log = new LogFileWriter("HardInfoExample.log", false, true);
            log.UseTimeStamp = true;
            log.AppendLine("machine id " + HardwareInfo.HardwareIDStr);
            Console.Write("Log: " + log.GetAsText());

            ExampleLicense licence = new ExampleLicense();
            Console.WriteLine("Trial expired: " + licence.TrialExpired());
        }
    }
}
