/*
 * Reads and writes the program section of a binary program file, a run of containers whose extent
 * is given by Size. ProgramSection.Parse passes its two lists to BaseBlockContainer.Parse on each
 * pass. WriteToFile emits those lists in an order set by the write mode. SequenceStateContainer
 * either builds itself from a sequence state element, with one BlockContainer per diagram block,
 * or reads back its state number, reserved word and nested block containers.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection
{
    public class ProgramSection
    {
        #region ProgramFile attributes
        public ushort Size { get; internal set; }
        #endregion

        #region SequenceState (WSequence) attributes

        /// <summary>
        /// Sequence state containers.
        /// </summary>
        public List<SequenceStateContainer> SequenceStateContainers { get; private set; }
        #endregion

        #region Program (WSysProg) attributes
        public List<BlockContainer> BlockContainers { get; private set; }
        #endregion

        public ProgramSection()
        {
            SequenceStateContainers = new List<SequenceStateContainer>();
            BlockContainers = new List<BlockContainer>();
        }

        /// <summary>
        /// Sequence programming writes all block containers before all sequence state containers.
        /// Program programming writes only the block containers, and any other mode writes nothing.
        /// </summary>
        public void WriteToFile(BinaryWriter writer, BinGeneratorWriteMode writeMode)
        {
            switch (writeMode)
            {
                case BinGeneratorWriteMode.SequenceProgramming:
                    foreach (var container in BlockContainers)
                    {
                        container.WriteToFile(writer);
                    }
                    foreach (var container in SequenceStateContainers)
                    {
                        container.WriteToFile(writer);
                    }
                    break;

                case BinGeneratorWriteMode.ProgramProgramming:
                    foreach (var container in BlockContainers)
                    {
                        container.WriteToFile(writer);
                    }
                    break;
            }

        }
        public void Parse(BinaryReader reader,ProgramInfo programInfo)
        {
            var startPos = reader.BaseStream.Position;
            // The end bound is Size converted by BinaryHelper.Get32BitBlocksInBytes, measured from
            // where this section starts, so each pass must consume bytes for the loop to reach it.
            while (reader.BaseStream.Position < startPos + BinaryHelper.Get32BitBlocksInBytes(this.Size))
            {
                BaseBlockContainer tmpContainer = new BaseBlockContainer();
                tmpContainer.Parse(reader,programInfo, SequenceStateContainers, BlockContainers);
            }
        }
    }
    public class SequenceStateContainer : BaseBlockContainer
    {
        public ushort StateNum { get; private set; }
        public ushort Reserved1 { get; private set; }

        public List<BlockContainer> BlockContainers { get; private set; }
        public string StateName { get; private set; }

        public void ProcessData(Dravevio.NextGenAP.Controls.Io.StateProvider.Entities.SequenceStateElementState sequenceStateElementState,
            Dictionary<Dravevio.NextGenAP.Controls.Io.StateProvider.Entities.IoState, uint> dataSectionItemIds)
        {
            Type = ContainerType.Sequence;
            // Outside a checked context the cast keeps only the low 16 bits, so an Order of 65536
            // becomes 0.
            StateNum = (ushort)sequenceStateElementState.Order;
            var connectionMap = ProgramBinaryProvider.Converters.MapperHelper.CollectConnectionsToInputs(sequenceStateElementState);
            BlockContainers = new List<BlockContainer>();
            //Process Blocks
            foreach (var block in sequenceStateElementState.DiagramHostState.Blocks)
            {
                var container = new BlockContainer();
                container.ProcessData(block, connectionMap, dataSectionItemIds);
                BlockContainers.Add(container);
            }
            // Size is computed only after BlockContainers is filled, because GetSizeInBytes adds
            // each block's Size.
            Size = (ushort)GetSizeInBytes();
            StateName = sequenceStateElementState.DisplayName;
        }
        /// <summary>
        /// Header fields count through BinaryHelper.GetNumberOf32BitBlocks and each block adds its
        /// Size. The uint cast truncates the float total, so 7.5 yields 7.
        /// </summary>
        private uint GetSizeInBytes()
        {
            float dSize = 0f;
            dSize += BinaryHelper.GetNumberOf32BitBlocks((ushort)this.Type);
            dSize += BinaryHelper.GetNumberOf32BitBlocks(this.Size);
            dSize += BinaryHelper.GetNumberOf32BitBlocks(this.StateNum);
            dSize += BinaryHelper.GetNumberOf32BitBlocks(this.Reserved1);
           
            foreach (var blockContainer in this.BlockContainers)
            {
                dSize += blockContainer.Size;
            }
            return (uint)dSize;
        }
        public void WriteToFile(BinaryWriter writer)
        {
            base.WriteToFile(writer);
            // BinaryWriter writes each ushort little-endian on any host, so this branch only
            // changes which half comes first. Parse reads the pair in the same host-dependent
            // order.
            if (BitConverter.IsLittleEndian)
            {
                writer.Write(this.StateNum);
                writer.Write(this.Reserved1);
            }
            else
            {
                writer.Write(this.Reserved1);
                writer.Write(this.StateNum);
            }
            foreach (var state in this.BlockContainers)
            {
                state.WriteToFile(writer);
            }

        }
        /// <summary>
        /// Type and Size must already hold this container's header before the call, since bytesLeft
        /// is derived from them.
        /// </summary>
        public void Parse(BinaryReader reader)
        {
            if (BitConverter.IsLittleEndian)
            {
                StateNum = reader.ReadUInt16();
                Reserved1 = reader.ReadUInt16();
            }
            else
            {
                Reserved1 = reader.ReadUInt16();
                StateNum = reader.ReadUInt16();
            }
            BlockContainers = new List<BlockContainer>();
            // startPos is taken after StateNum and Reserved1, so bytesLeft first subtracts all
            // four header fields from Size.
            var startPos = reader.BaseStream.Position;
            float bytesLeft = Size - BinaryHelper.GetNumberOf32BitBlocks((ushort)this.Type) - BinaryHelper.GetNumberOf32BitBlocks(this.Size) - BinaryHelper.GetNumberOf32BitBlocks(this.StateNum) - BinaryHelper.GetNumberOf32BitBlocks(this.Reserved1);
            while (reader.BaseStream.Position < startPos + BinaryHelper.Get32BitBlocksInBytes(bytesLeft))
            {
                ContainerType containerType;
                ushort containerSize;
                if (BitConverter.IsLittleEndian)
                {
                    containerType = (ContainerType)reader.ReadUInt16();
                    containerSize = reader.ReadUInt16();
                }
                else
                {
                    containerSize = reader.ReadUInt16();
                    containerType = (ContainerType)reader.ReadUInt16();
                }
                // A non-block container ends parsing at once, leaving the stream just past its
                // four header bytes with its body unread.
                if (containerType != ContainerType.Block)
                {
                    return;
                }
                BlockContainer container = new BlockContainer();
                // The header already read is copied in before container.Parse reads the body.
                container.Type = containerType;
                container.Size = containerSize;
                container.Parse(reader);
                BlockContainers.Add(container);
            }
        }
    }
}
