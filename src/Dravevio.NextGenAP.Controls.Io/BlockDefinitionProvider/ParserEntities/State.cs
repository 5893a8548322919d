using System.IO;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// Contains the optional block description of the input pin.
    /// </summary>
    public class State
    {
        /// <summary>
        /// Gets or sets the length of the entity.
        /// </summary>
        public ushort Len { get; internal set; }
        
        /// <summary>
        /// Gets or sets the sequence id
        /// </summary>
        public uint SequenceId { get; internal set; }
        
        /// <summary>
        /// Gets or sets the text type.
        /// </summary>
        public BlockDefinitionParser.TextType TextType { get; internal set; }
        
        /// <summary>
        /// Gets or sets the length of the text.
        /// </summary>
        public ushort TextLen { get; internal set; }
        
        /// <summary>
        /// Gets or sets the text data.
        /// </summary>
        public string TextData { get; internal set; }
        
        /// <summary>
        /// Parse the state binary.
        /// </summary>
        /// <param name="reader">The states binary as binary reader stream.</param>
        public void Parse(BinaryReader reader)
        {
            // offset includes the 2 bytes of Len itself, matching how Len is compared below.
            int offset = 0;
            Len = reader.ReadUInt16();
            offset += 2;
            SequenceId = reader.ReadUInt32();
            offset += 4;
            // TextType takes two bytes in the stream, but only the low byte is kept when casting
            // to the enum.
            TextType = (BlockDefinitionParser.TextType)(byte)reader.ReadUInt16();
            offset += 2;
            TextLen = reader.ReadUInt16();
            offset += 2;
            var textData = new StringBuilder();
            TextData = textData.Append(reader.ReadChars(TextLen)).ToString();
            offset += TextLen;
            // The rest of the entity is skipped so the reader lands on whatever follows. The fixed
            // part is 10 bytes, so TextLen 8 and Len 20 skip 2 bytes. A negative difference skips
            // nothing.
            var totalTextLendiff = Len - offset;
            for (int i = 0; i < totalTextLendiff; i++)
            {
                reader.ReadByte();
            }
        }
    }
}
