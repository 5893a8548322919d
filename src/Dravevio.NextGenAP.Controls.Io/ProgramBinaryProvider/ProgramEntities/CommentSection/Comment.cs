/*
 * Holds one comment record of a program binary: a header of 16-bit and 32-bit fields followed by
 * the comment text. One of the ProcessData overloads fills the fields from a block input, a block
 * diagram output or a sequence state, and each sets Size last because CalculateSize reads the
 * other fields. WriteToFile emits the fields in a fixed order, and Parse reads them back in the
 * same order, switching the order of the 16-bit fields when the host is big-endian.
 */
using System;
using System.IO;
using System.Text;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection
{
    public class Comment
    {
        public ushort Type { get; private set; }
        public ushort Size { get; private set; }
        public ushort AssocType { get; private set; }
        public ushort Padding { get; private set; }
        public uint ExecutionId { get; private set; }
        public ushort PinNumber { get; private set; }
        public ushort TextLen { get; private set; }
        public string Text { get; private set; }

        public Comment()
        {
            // Type starts at 7; Parse overwrites it with the value read.
            Type = 7;
            TextLen = 0;
            Text = string.Empty;
        }

        public void ProcessData(BlockContainer block)
        {
            // This overload always throws NotSupportedException, so callers must pass an input
            // item, a diagram output or a sequence state.
            throw new System.NotSupportedException($"This comment {nameof(AssocType)} is not supported.");
        }

        public void ProcessData(BlockContainer block, InputItem input)
        {
            AssocType = (ushort)ASSOCIATION.INPUT;
            ExecutionId = block.ExecutionId;
            // Pin numbers are 1-based positions in InputItems: the first input gives 1, and an
            // input not in the list gives IndexOf -1 and so pin 0.
            PinNumber = (ushort)(block.InputItems.IndexOf(input) + 1);
            Text = input.CommentText;
            // TextLen is 0 for null, empty or whitespace-only text, even though Text itself keeps
            // whitespace such as "  ".
            TextLen = string.IsNullOrWhiteSpace(Text)
                ? (ushort)0
                : (ushort)Text.Length;
            Padding = 0;
            // Size is computed last because CalculateSize reads every other field, including Text.
            Size = (ushort)CalculateSize();
        }

        public void ProcessData(BlockContainer block, DiagramOutputItem diagramOutput)
        {
            Text = diagramOutput.CommentText;
            TextLen = string.IsNullOrWhiteSpace(Text)
                ? (ushort)0
                : (ushort)Text.Length;
            AssocType = (ushort)ASSOCIATION.INPUT;
            ExecutionId = block.ExecutionId;

            var pinNumber = block.DiagramOutputItems.IndexOf(diagramOutput) + 1;
            // The pin must fit in the low 12 bits, because the top four bits are set below.
            if (pinNumber > 0xfff)
            {
                throw new System.ArgumentOutOfRangeException(nameof(Comment.PinNumber),
                    $"The assoication {diagramOutput.Name} with comment '{diagramOutput.CommentText}' of block {block.Name} has pin number {pinNumber} which exceeds range.");
            }

            // OR-ing in 0xF000 sets the top four bits, so the third output (index 2, pin 3) is
            // stored as 0xF003.
            PinNumber = (ushort)(0xf000 | pinNumber);
            Padding = 0;
            Size = (ushort)CalculateSize();
        }

        public void ProcessData(SequenceStateContainer state)
        {
            AssocType = (ushort)ASSOCIATION.SEQ_STATE;
            Text = state.StateName;
            TextLen = string.IsNullOrWhiteSpace(Text)
                ? (ushort)0
                : (ushort)Text.Length;
            // For a sequence state, the state number goes into ExecutionId and the pin is 0.
            ExecutionId = state.StateNum;
            PinNumber = 0;
            Padding = 0;
            Size = (ushort)CalculateSize();
        }

        /// <summary>
        /// On a little-endian host the header goes Type, Size, AssocType, Padding, ExecutionId,
        /// PinNumber, TextLen. On a big-endian host each group of 16-bit fields is written in
        /// reverse order, so Padding comes first and TextLen comes before PinNumber.
        /// </summary>
        public void WriteToFile(BinaryWriter writer)
        {
            //Type
            if (BitConverter.IsLittleEndian)
                writer.Write(Type);
            else
                writer.Write(Padding);

            //Size
            if (BitConverter.IsLittleEndian)
                writer.Write(Size);
            else
                writer.Write(AssocType);

            //AccType
            if (BitConverter.IsLittleEndian)
                writer.Write(AssocType);
            else
                writer.Write(Size);

            //Paddings
            if (BitConverter.IsLittleEndian)
                writer.Write(Padding);
            else
                writer.Write(Type);

            writer.Write(ExecutionId);

            //PinNo
            if (BitConverter.IsLittleEndian)
                writer.Write(PinNumber);
            else
                writer.Write(TextLen);

            //TextLen
            if (BitConverter.IsLittleEndian)
                writer.Write(TextLen);
            else
                writer.Write(PinNumber);
            // Text is written in BinaryWriter's string format, which is a length prefix followed
            // by the encoded characters.
            writer.Write(Text);
        }

        public uint CalculateSize()
        {
            // Sums the 32-bit block count that BinaryHelper reports for each field and the text,
            // then narrows the sum to ushort before returning it as uint.
            return (ushort)(BinaryHelper.GetNumberOf32BitBlocks(Type)
                   + BinaryHelper.GetNumberOf32BitBlocks(Size)
                   + BinaryHelper.GetNumberOf32BitBlocks(AssocType)
                   + BinaryHelper.GetNumberOf32BitBlocks(Padding)
                   + BinaryHelper.GetNumberOf32BitBlocks(ExecutionId)
                   + BinaryHelper.GetNumberOf32BitBlocks(PinNumber)
                   + BinaryHelper.GetNumberOf32BitBlocks(TextLen)
                   + BinaryHelper.GetNumberOf32BitBlocks(Text));
        }

        public void Parse(BinaryReader reader)
        {
            //Type
            if (BitConverter.IsLittleEndian)
                Type = reader.ReadUInt16();
            else
                Padding = reader.ReadUInt16();

            //Size
            if (BitConverter.IsLittleEndian)
                Size = reader.ReadUInt16();
            else
                AssocType = reader.ReadUInt16();

            //AccType
            if (BitConverter.IsLittleEndian)
                AssocType = reader.ReadUInt16();
            else
                Size = reader.ReadUInt16();

            //Paddings
            if (BitConverter.IsLittleEndian)
                Padding = reader.ReadUInt16();
            else
                Type = reader.ReadUInt16();

            ExecutionId = reader.ReadUInt32();

            //PinNo
            if (BitConverter.IsLittleEndian)
                PinNumber = reader.ReadUInt16();
            else
                TextLen = reader.ReadUInt16();

            //TextLen
            if (BitConverter.IsLittleEndian)
                TextLen = reader.ReadUInt16();
            else
                PinNumber = reader.ReadUInt16();

            //read text
            var data = new StringBuilder();
            // Reads exactly TextLen chars, so whitespace-only text written with TextLen 0 comes
            // back as an empty string.
            Text = data.Append(reader.ReadChars(TextLen)).ToString();
            var sizeOfTextCeiling32BitBlocks = (int)BinaryHelper.Get32BitBlocksInBytes((ushort)BinaryHelper.GetNumberOf32BitBlocks(Text));
            // The padding length is the text's block-rounded byte size minus TextLen.
            var stringBufferLength = sizeOfTextCeiling32BitBlocks - TextLen;
            // These chars are appended to data after Text has been set, so they advance the reader
            // without changing Text.
            data.Append(reader.ReadChars(stringBufferLength));
        }
    }
}
