/*
 * Computes a table-driven CRC-32 with the reflected polynomial 0xEDB88320: the constructor fills a
 * 256-entry lookup table, and both hashing methods fold one byte at a time through it. The
 * register starts at 0xFFFFFFFF and is returned as it stands after the last byte, so empty input
 * yields 0xFFFFFFFF.
 */
namespace MathService
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public sealed class HashCRC32
    {
        private const uint CRC32_BASE = 0xedb88320;
        private uint[] CRC32Table;
        private bool TableFilled;

        public HashCRC32()
        {
            this.CRC32Table = new uint[0x100];
            // TableFilled is false on every new instance, so each construction builds its own
            // table.
            if (!this.TableFilled)
            {
                this.FillTable();
            }
        }

        public uint BytesCRC(byte[] Data)
        {
            uint num = 4294967295;
            for (int i = 0; i < Data.Length; i++)
            {
                num = ((num >> 8) & 0xffffff) ^ this.CRC32Table[((num ^ Data[i]) & 0xff)];
            }
            return num;
        }

        private void FillTable()
        {
            for (uint i = 0; i < 0x100; i++)
            {
                uint num = i;
                for (int j = 8; j > 0; j--)
                {
                    if ((num & 1) != 0)
                    {
                        num = (num >> 1) ^ CRC32_BASE;
                    }
                    else
                    {
                        num = num >> 1;
                    }
                }
                this.CRC32Table[i] = num;
            }
            this.TableFilled = true;
        }

        public uint StringCRC(string Data)
        {
            uint num = 4294967295;
            for (int i = 0; i < Data.Length; i++)
            {
                // Keeps only the low 8 bits of each UTF-16 char, so 'A' (0x41) and U+0141 hash
                // alike.
                byte index = unchecked((byte)Data[i]);
                num = ((num >> 8) & 0xffffff) ^ this.CRC32Table[((num ^ index) & 0xff)];
            }
            return num;
        }
    }
}
