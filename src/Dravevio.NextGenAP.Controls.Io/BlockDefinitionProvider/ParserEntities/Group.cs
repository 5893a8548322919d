using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// Contains a named group of block, output or input identifiers.
    /// </summary>
    public class Group
    {
        /// <summary>
        /// Gets or sets the length of the entity.
        /// </summary>
        public ushort Len { get; internal set; }

        /// <summary>
        /// Gets or sets the text type.
        /// </summary>
        public BlockDefinitionParser.TextType TextType { get; internal set; }

        /// <summary>
        /// Gets or sets the length of the text.
        /// </summary>
        public ushort TextLen { get; internal set; }

        /// <summary>
        /// Gets or sets the name of the group.
        /// </summary>
        public string TextData { get; internal set; }

        /// <summary>
        /// Gets or sets the amount of identifiers in the group.
        /// </summary>
        public ushort NumOfIDs { get; internal set; }

        /// <summary>
        /// Gets or sets the identifiers in the group.
        /// </summary>
        public List<uint> IDdata { get; internal set; }

        /// <summary>
        /// Parse the group binary.
        /// </summary>
        /// <param name="reader">The group binary as binary reader stream.</param>
        public void Parse(BinaryReader reader)
        {
            int offset = 0;
            Len = reader.ReadUInt16();
            offset += 2;
            TextType = (BlockDefinitionParser.TextType)(byte)reader.ReadUInt16();
            offset += 2;
            TextLen = reader.ReadUInt16();
            offset += 2;
            var textData = new StringBuilder();
            TextData = textData.Append(reader.ReadChars(TextLen)).ToString();
            offset += TextLen;
            NumOfIDs = reader.ReadUInt16();
            offset += 2;
            IDdata = new List<uint>();
            for (int i = 0; i < NumOfIDs; i++)
            {
                IDdata.Add(reader.ReadUInt32());
                offset += 4;
            }

            var remainingToRead = Len - offset;
            for (int i = 0; i < remainingToRead; i++)
            {
                reader.ReadByte();
            }
        }
    }
}
