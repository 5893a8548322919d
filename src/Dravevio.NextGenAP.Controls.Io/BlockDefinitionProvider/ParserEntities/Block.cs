using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// Contains the block definition header.
    /// </summary>
    public class Block
    {
        /// <summary>
        /// Gets or sets the length of the the block definition header and its following components.
        /// The size of the other entities of the block does not count.
        /// </summary>
        public ushort Len { get; internal set; }
        
        /// <summary>
        /// Gets or sets the block type.
        /// </summary>
        public BlockTypeEnum BlockType { get; internal set; }
        
        /// <summary>
        /// Gets or sets the block identifier.
        /// </summary>
        public uint BlockIdentifier { get; internal set; }

        /// <summary>
        /// Gets or sets the BlockNameText Id.
        /// This value is a cyclic identifier that increases with every new text written to the file.
        /// </summary>
        public uint BlockNameTextId { get; internal set; }
        
        /// <summary>
        /// Gets or sets the length of the block name text.
        /// </summary>
        public ushort BlockNameTextLen { get; internal set; }

        /// <summary>
        /// Gets or sets the name of the block text.
        /// </summary>
        public string BlockNameText { get; internal set; }
        
        /// <summary>
        /// Gets or sets the amount of pin groups.
        /// </summary>
        public ushort NumberOfInputPinGroups { get; internal set; }

        /// <summary>
        /// Gets or sets the input pin groups.
        /// </summary>
        public List<PinGroup> InputPinGroups { get; internal set; }
        
        /// <summary>
        /// Gets or sets the number of outputs.
        /// </summary>
        public ushort NumberOfOutputs { get; internal set; }

        /// <summary>
        /// Gets or sets the output pins.
        /// </summary>
        public List<PinElement> OutputPins { get; internal set; }

        /// <summary>
        /// Parse binary block parameters.
        /// </summary>
        /// <param name="reader">The block parameters as binary reader stream.</param>
        public void Parse(BinaryReader reader)
        {            
            // offset counts every byte consumed since the start of this block, including the 2
            // bytes of Len itself, so it can be compared directly against Len at the end.
            int offset = 0;
            int remainingToRead;
            StringBuilder textData;

            Len = reader.ReadUInt16();
            offset += 2;
            BlockType = (Block.BlockTypeEnum)reader.ReadUInt16();
            offset += 2;
            BlockIdentifier = reader.ReadUInt32();
            offset += 4;
            BlockNameTextId = reader.ReadUInt32();
            offset += 4;
            BlockNameTextLen = reader.ReadUInt16();
            offset += 2;
            textData = new StringBuilder();
            BlockNameText = textData.Append(reader.ReadChars(BlockNameTextLen)).ToString();
            // After the 14 fixed header bytes (2+2+4+4+2) and a 5-character name, offset is 19.
            offset += BlockNameTextLen;

            NumberOfInputPinGroups = reader.ReadUInt16();
            offset += 2;
            InputPinGroups = new List<PinGroup>();
            for (var sequence = 0; sequence < NumberOfInputPinGroups; sequence++)
            {
                var pinGroup = new PinGroup();
                // The count returned by PinGroup.Parse is added to offset, keeping offset in step
                // with the reader.
                offset += pinGroup.Parse(reader);
                InputPinGroups.Add(pinGroup);
            }

            NumberOfOutputs = reader.ReadUInt16();
            offset += 2;
            OutputPins = new List<PinElement>();
            for (var output = 0; output < NumberOfOutputs; output++)
            {
                var tempPin = new PinElement();
                offset += tempPin.Parse(reader);
                OutputPins.Add(tempPin);
            }

            // Bytes covered by Len but not parsed are skipped, so the reader ends where the next
            // block starts. For example, Len 40 with offset 33 skips 7 bytes. When offset exceeds
            // Len, the result is negative and nothing is skipped.
            remainingToRead = Len - offset;
            for (int k = 0; k < remainingToRead; k++)
            {
                reader.ReadByte();
            }
        }

        /// <summary>
        /// Indicates the block type.
        /// </summary>
        public enum BlockTypeEnum : ushort
        {
            /// <summary>
            /// Boolean; Logic Data Type
            /// </summary>
            Boolean = 0x00,
            
            /// <summary>
            /// Numeric; Numeric Data Type
            /// </summary>
            Numeric = 0x01
        }
    }
}
