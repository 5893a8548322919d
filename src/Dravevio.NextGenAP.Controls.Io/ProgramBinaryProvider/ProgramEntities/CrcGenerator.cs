/*
 * Computes CRC-16 check values over arrays of 16-bit words, starting from seed 0xFFFF and folding
 * each word in through the lookup table four bits at a time. Parse only keeps the 32-bit value
 * read from the stream, exposed through Crc, while the WriteToFile overloads compute fresh
 * checksums from the supplied arrays and write them as a uint.
 */
using System;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities
{
    /// <summary>
    /// CRC-16 check values, calculated nibble-wise with a lookup table and the seed 0xFFFF.
    /// </summary>
    public class CrcGenerator
    {
        private uint _crc;
        private UInt16[] _crcTable = { 0x0000, 0xCC01, 0xD801, 0x1400, 0xF001, 0x3C00, 0x2800, 0xE401, 0xA001, 0x6C00, 0x7800, 0xB401, 0x5000, 0x9C01, 0x8801, 0x4400 }; // reflected polynomial 0xA001

        public uint Crc { get { return _crc; } }

        public uint GetCrc(UInt16[] data)
        {
            if (data == null)
                throw new ArgumentNullException("data", "can't be null");

            // An empty array skips the loop and returns the seed 0xFFFF unchanged.
            UInt16 result = 0xFFFF;
            for (int i = 0; i < data.Length; i++)
            {
                var item = data[i];

                result = this.Crc16(item, result);
            }
            return result;
        }

        private UInt16 Crc16(UInt16 newData, UInt16 seed)
        {
            byte index;

            // low byte first
            byte dataSec = (byte)(newData & 0xFF);
            // XORs a data nibble with the low nibble of the running value to pick a table entry,
            // then XORs that entry into the value shifted right by four bits.
            index = (byte)((dataSec ^ seed) & 0x0F);
            seed = (UInt16)(_crcTable[index] ^ (seed >> 4));
            index = (byte)(((byte)(dataSec >> 4) ^ seed) & 0x0F);
            seed = (UInt16)(_crcTable[index] ^ (seed >> 4));

            // high byte
            byte dataFirst = (byte)((newData & 0xFF00) >> 8);
            index = (byte)((dataFirst ^ seed) & 0x0F);
            seed = (UInt16)(_crcTable[index] ^ (seed >> 4));
            index = (byte)(((byte)(dataFirst >> 4) ^ seed) & 0x0F);
            seed = (UInt16)(_crcTable[index] ^ (seed >> 4));
            return seed;
        }

        public void WriteToFile(BinaryWriter writer, UInt16[] data)
        {
            uint crc = GetCrc(data);
            writer.Write(crc);
        }

        public void WriteToFile(BinaryWriter writer, UInt16[] programdata, UInt16[] datasectiondata)
        {
            uint crcProgramSection = this.GetCrc(programdata);
            uint crcAPVariables;

            // datasection is not necessary
            if (datasectiondata.Length != 0)
                crcAPVariables = this.GetCrc(datasectiondata);
            else
                crcAPVariables = 0;

            // The data-section CRC goes to the high 16 bits and the program CRC to the low 16, so
            // 0x1234 and 0xABCD give 0x1234ABCD. An empty data section leaves the high half zero.
            writer.Write(((uint)(crcAPVariables << 16)) + crcProgramSection);
        }

        public void Parse(BinaryReader reader)
        {
            _crc = reader.ReadUInt32();
        }
    }
}
