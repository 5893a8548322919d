/*
 * Holds one block's execution id and x/y coordinates as a fixed record of two 16-bit and three
 * 32-bit fields, and moves it between a binary stream and a ProgramSection. A record is either
 * built from a BlockContainer and then written with WriteToFile, or filled by Parse. Parse then
 * copies the coordinates onto the block container in the section with the same execution id. Size
 * is derived at construction, and Parse overwrites it with the value stored in the stream.
 */
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using System;
using System.IO;
using System.Linq;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection
{
    public class ExtraBlockData
    {
        /// <summary>
        /// Set to Block by both constructors; Parse replaces it with whatever 16-bit value the
        /// stream holds, unchecked.
        /// </summary>
        public ContainerType Type { get; internal set; }

        public ushort Size { get; internal set; }

        public uint ExecutionId { get; private set; }

        public uint CoordX { get; private set; }

        public uint CoordY { get; private set; }

        public ExtraBlockData()
        {
            this.Type = ContainerType.Block;
            this.Size = this.CalcSize();
        }

        public ExtraBlockData(BlockContainer sourceBlockContainer)
        {
            this.Type = ContainerType.Block;
            // Parameters are copied before Size is computed, so CalcSize sees the final field
            // values.
            this.SetBlockParameters(sourceBlockContainer);
            this.Size = this.CalcSize();
        }

        private void SetBlockParameters(BlockContainer blockContainer)
        {
            // A missing container throws here instead of producing a record with zero coordinates.
            if (blockContainer == null)
            {
                throw new ArgumentNullException(nameof(blockContainer), "The Block container cannot be null");
            }

            this.ExecutionId = blockContainer.ExecutionId;
            this.CoordX = blockContainer.CoordX;
            this.CoordY = blockContainer.CoordY;
        }

        private ushort CalcSize()
        {
            // Sums GetNumberOf32BitBlocks over all five serialized fields; the Size term uses
            // Size's current value, which is 0 during construction, and the total is cast to 16
            // bits.
            return (ushort)(this.Size.GetNumberOf32BitBlocks() +
                                    ((ushort)this.Type).GetNumberOf32BitBlocks() +
                                    this.ExecutionId.GetNumberOf32BitBlocks() +
                                    this.CoordX.GetNumberOf32BitBlocks() +
                                    this.CoordY.GetNumberOf32BitBlocks());
        }

        public void WriteToFile(BinaryWriter writer)
        {
            // On little-endian hosts Type is written before Size; otherwise the two 16-bit fields
            // swap places, while the three 32-bit fields follow in the same order either way.
            if (BitConverter.IsLittleEndian)
            {
                writer.Write((ushort)this.Type);
                writer.Write(this.Size);
                writer.Write(this.ExecutionId);
                writer.Write(this.CoordX);
                writer.Write(this.CoordY);
            }
            else
            {
                writer.Write(this.Size);
                writer.Write((ushort)this.Type);
                writer.Write(this.ExecutionId);
                writer.Write(this.CoordX);
                writer.Write(this.CoordY);
            }
        }

        public void Parse(BinaryReader reader, ProgramSection.ProgramSection programSection)
        {
            // Mirrors WriteToFile's field order for the same host byte order, so a record reads
            // back the way it was written.
            if (BitConverter.IsLittleEndian)
            {
                this.Type = (ContainerType)reader.ReadUInt16();
                this.Size = reader.ReadUInt16();
                this.ExecutionId = reader.ReadUInt32();
                this.CoordX = reader.ReadUInt32();
                this.CoordY = reader.ReadUInt32();
            }
            else
            {
                this.Size = reader.ReadUInt16();
                this.Type = (ContainerType)reader.ReadUInt16();
                this.ExecutionId = reader.ReadUInt32();
                this.CoordX = reader.ReadUInt32();
                this.CoordY = reader.ReadUInt32();
            }

            // Top-level blocks are searched first, and the first match wins.
            BlockContainer blockContainer = programSection.BlockContainers.FirstOrDefault(b => b.ExecutionId == ExecutionId);
            if (blockContainer != null)
            {
                blockContainer.CoordX = CoordX;
                blockContainer.CoordY = CoordY;
                return;
            }

            // Fallback search through each sequence state's blocks stops at the first match; if no
            // block matches anywhere, nothing is updated.
            foreach (SequenceStateContainer x in programSection.SequenceStateContainers)
            {
                BlockContainer y = x.BlockContainers.FirstOrDefault(b => b.ExecutionId == ExecutionId);
                if (y != null)
                {
                    y.CoordX = CoordX;
                    y.CoordY = CoordY;
                    break;
                }
            }
        }
    }
}
