/*
 * Turns one IoState entry into a controller data section entry and moves that entry to and from a
 * binary stream. ProcessData chooses the connection type, Id and payload from the entry's runtime
 * type, fills the payload and then computes Size. WriteToFile and Parse handle an 8-byte header of
 * Id, type and size, followed by the payload. The ref dynamicId carries the last assigned Id from
 * one item on to the next.
 */
using System;
using System.IO;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection
{
    /// <summary>download DataSectionItem in controller
    /// 1. In DataSection the blocks are non static -> their position can vary.
    /// 2. The BlockIdentifier can link to this DataSectionItem
    /// </summary>
    public class DataSectionItem
    {
        /// <summary>
        /// Static (=position zero) or dynamic/normal (incl. block going to controller)
        /// </summary>
        public uint Id { get; internal set; }

        /// <summary>
        /// If static with curvy brackets, if normal with square brackets
        /// </summary>
        public ConnectionType Type { get; internal set; }

        /// <summary>
        /// Size of this item
        /// </summary>
        public ushort Size { get; internal set; }

        /// <summary>
        /// Item containing the details
        /// </summary>
        public IDataItem DataItem { get; internal set; }

#pragma warning disable 675
        /// <summary>
        /// Handle Data of IoState
        /// </summary>
        /// <param name="input"></param>
        /// <param name="dynamicId">current dynamicId, set to the Id of this item</param>
        /// <returns></returns>
        public bool ProcessData(IoState input, ref uint dynamicId)
        {
            // Type.GetType returns null for a name it cannot resolve, so an unknown type falls
            // through to the last branch and takes its Id from IoElementIdentifier.
            var entryType = System.Type.GetType(input.Type); //declaration ioElement command

            if (entryType == typeof(ConstantNumericIoElement))
            {
                Type = ConnectionType.Constant;
                Id = dynamicId; // DataSectionItem ID is not send by server
                DataItem = new Constant();
            }
            else if (entryType == typeof(ParameterNumericIoElement))
            {
                // A zero parameter address returns false before any property or dynamicId is
                // touched, so this item keeps its earlier values.
                if (input.ParameterAddress == 0) return false;
                // The address type is narrowed to ushort before the enum cast, so its numeric
                // value becomes the ConnectionType written to the header.
                Type = (ConnectionType)(ushort)input.ParameterAddressType;
                Id = dynamicId;
                DataItem = new Parameter();
            }
            else if (entryType == typeof(ConstantBooleanIoElement))
            {
                Type = ConnectionType.Constant;
                Id = dynamicId; // DataSectionItem ID is not send by server
                DataItem = new Constant();
            }
            else if (entryType == typeof(ParameterBooleanIoElement))
            {
                if (input.ParameterAddress == 0) return false;
                Type = (ConnectionType)(ushort)input.ParameterAddressType;
                Id = dynamicId;
                DataItem = new Parameter();
            }
            else if (entryType == typeof(ParameterBooleanDiagramOutput))
            {
                if (input.ParameterAddress == 0) return false;
                Type = (ConnectionType)(ushort)input.ParameterAddressType;
                Id = dynamicId;
                DataItem = new Parameter();
            }
            else if (entryType == typeof(StateTransitionDiagramOutput))
            {
                Type = ConnectionType.StateTransition;
                // State transitions take their Id from the entry order instead of dynamicId. For
                // example, Order 3 gives 0x20000003, and that value is also passed back through
                // dynamicId. They carry no payload.
                Id = 0x20000000u + input.Order;
                DataItem = null;
            }
            else if (entryType == typeof(ParameterNumericDiagramOutput))
            {
                if (input.ParameterAddress == 0) return false;
                Type = (ConnectionType)(ushort)input.ParameterAddressType;
                Id = dynamicId;
                DataItem = new Parameter();
            }
            else
            {
                Type = (ConnectionType)(ushort)input.ParameterAddressType;
                Id = input.IoElementIdentifier;
                DataItem = new Parameter();
            }

            // The payload is filled before sizing because CalculateBlockSize adds the payload's
            // own size.
            if (DataItem != null)
                DataItem.ProcessData(input);
            Size = (ushort)CalculateBlockSize();
            dynamicId = Id;
            return true;
        }

        private uint CalculateBlockSize()
        {
            // Sums the block counts of Id, type and size plus the payload size, and the float
            // total is truncated on return. Size still holds its earlier value here, which is zero
            // on a new item, because it is assigned only from this result.
            float size = BinaryHelper.GetNumberOf32BitBlocks(Id);
            size += BinaryHelper.GetNumberOf32BitBlocks((ushort)Type);
            size += BinaryHelper.GetNumberOf32BitBlocks(Size);
            if (DataItem != null)
                size += DataItem.CalculateSize();

            return (uint)size;
        }
#pragma warning restore 675

        public void WriteToFile(BinaryWriter writer)
        {
            writer.Write(Id);

            // BinaryWriter always writes little-endian, so this order puts the type before the
            // size on little-endian hosts and swaps them on big-endian hosts, while Parse always
            // reads the type first.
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

            // A null payload, as for state transitions, leaves only the 8-byte header.
            DataItem?.WriteToFile(writer);
        }

        public void Parse(BinaryReader reader)
        {
            Id = reader.ReadUInt32();
            Type = (ConnectionType)reader.ReadUInt16();
            Size = reader.ReadUInt16();

            // The payload class is chosen from the type code just read, and state transitions have
            // no payload. Size is read but is not used to skip bytes.
            if (Type == ConnectionType.Constant)
                DataItem = new Constant();
            else if (Type == ConnectionType.Parameter || Type == ConnectionType.ParameterPointer || Type == ConnectionType.ParameterBitPointer)
                DataItem = new Parameter();
            else if (Type == ConnectionType.StateTransition)
                DataItem = null;
            DataItem?.Parse(reader);
        }
    }
}
