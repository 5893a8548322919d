/*
 * Builds a five-field parameter record from an IO state and reads or writes it as three 32-bit
 * values followed by two 16-bit ones. ProcessData copies the initial pin value and the parameter
 * address and zeroes the other fields. WriteToFile and Parse share one order in which ParValueType
 * and Info swap on big-endian hosts.
 */
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using System;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems
{
    public class Parameter : IDataItem
    {
        public uint ParValue { get; internal set; }
        public uint ParGroupIdxBit { get; internal set; }
        public uint ParAddress { get; internal set; }
        public ushort ParValueType { get; internal set; }
        public ushort Info { get; internal set; }

        public void ProcessData(IoState ioElement)
        {
            ParValue = ioElement.PinInitValue;
            ParGroupIdxBit = ioElement.ParameterAddress;
            // Only ParValue and ParGroupIdxBit come from the state; the other fields always start
            // at zero here.
            ParAddress = 0u;
            ParValueType = 0;
            Info = 0;
        }

        public void WriteToFile(BinaryWriter writer)
        {
            writer.Write(ParValue);
            writer.Write(ParGroupIdxBit);
            writer.Write(ParAddress);

            if (BitConverter.IsLittleEndian)
            {
                writer.Write(ParValueType);
                writer.Write(Info);
            }
            else
            {
                writer.Write(Info);
                writer.Write(ParValueType);
            }
        }

        public uint CalculateSize()
        {
            return (uint)(BinaryHelper.GetNumberOf32BitBlocks(ParValue) + BinaryHelper.GetNumberOf32BitBlocks(ParGroupIdxBit) + BinaryHelper.GetNumberOf32BitBlocks(ParAddress) + BinaryHelper.GetNumberOf32BitBlocks(ParValueType) + BinaryHelper.GetNumberOf32BitBlocks(Info));
        }

        public void Parse(BinaryReader reader)
        {
            ParValue = reader.ReadUInt32();
            ParGroupIdxBit = reader.ReadUInt32();
            ParAddress = reader.ReadUInt32();

            // Mirrors the write order, so a record read back on a host with the same byte order
            // returns ParValueType and Info to their own fields.
            if (BitConverter.IsLittleEndian)
            {
                ParValueType = reader.ReadUInt16();
                Info = reader.ReadUInt16();
            }
            else
            {
                Info = reader.ReadUInt16();
                ParValueType = reader.ReadUInt16();
            }
        }
    }
}
