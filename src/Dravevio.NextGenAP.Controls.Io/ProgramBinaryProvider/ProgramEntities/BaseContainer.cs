/*
 * Holds the four-byte header shared by program containers, a 16-bit type and a 16-bit size.
 * WriteToFile and Parse use the same host-dependent order, so Parse reads back what WriteToFile
 * produced.
 */
using System;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities
{
    public class BaseContainer
    {
        public ContainerType Type { get; internal set; }

        public ushort Size { get; internal set; }

        /// <summary>
        /// Adds the 32-bit block counts that BinaryHelper gives for Size and for the numeric type
        /// value, then casts the sum back to ushort.
        /// </summary>
        internal virtual ushort CalculateSize()
        {
            return (ushort)(BinaryHelper.GetNumberOf32BitBlocks(Size) + BinaryHelper.GetNumberOf32BitBlocks((ushort)Type));
        }

        public virtual void WriteToFile(BinaryWriter writer)
        {
            // On little-endian hosts Type comes first, otherwise Size; Parse must keep this same
            // order.
            if (BitConverter.IsLittleEndian)
            {
                writer.Write((ushort)Type);
                writer.Write(Size);
            }
            else
            {
                writer.Write(Size);
                writer.Write((ushort)Type);
            }
        }

        public virtual void Parse(BinaryReader reader)
        {
            if (BitConverter.IsLittleEndian)
            {
                Type = (ContainerType)reader.ReadUInt16();
                Size = reader.ReadUInt16();
            }
            else
            {
                Size = reader.ReadUInt16();
                Type = (ContainerType)reader.ReadUInt16();
            }
        }
    }
}
