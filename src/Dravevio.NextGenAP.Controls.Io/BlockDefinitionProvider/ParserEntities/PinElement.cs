/*
 * Reads a pin description: a two-byte data type, a text type, a two-byte text length and that many
 * characters. It returns the number of bytes counted so callers such as PinGroup and OutputItem
 * can total their record sizes.
 */
#nullable disable
using System.IO;
using System.Text;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;

public class PinElement
{
    private PinElement.PinType pinDataType;
    private BlockDefinitionParser.TextType textType;
    private ushort textLen;
    private string textData;

    public PinElement.PinType PinDataType
    {
        get
        {
            return this.pinDataType;
        }
        internal set
        {
            this.pinDataType = value;
        }
    }

    public BlockDefinitionParser.TextType TextType
    {
        get
        {
            return this.textType;
        }
        internal set
        {
            this.textType = value;
        }
    }

    public ushort TextLen
    {
        get
        {
            return this.textLen;
        }
        internal set
        {
            this.textLen = value;
        }
    }

    public string TextData
    {
        get
        {
            return this.textData;
        }
        internal set
        {
            this.textData = value;
        }
    }

    public int Parse(BinaryReader reader)
    {
        int length = 0;
        this.PinDataType = (PinElement.PinType)reader.ReadUInt16();
        length += 2;
        // The text type takes two bytes in the stream, but the cast through byte keeps only the
        // low byte.
        this.TextType = (BlockDefinitionParser.TextType)(byte)reader.ReadUInt16();
        length += 2;
        this.TextLen = reader.ReadUInt16();
        length += 2;
        StringBuilder stringBuilder = new StringBuilder();
        this.TextData = stringBuilder.Append(reader.ReadChars(this.TextLen)).ToString();
        // TextLen is added as a byte count, so the total equals the bytes read when each character
        // takes one byte in the reader's encoding. For example, the text "Enable" gives 2+2+2+6 =
        // 12.
        length += this.TextLen;
        return length;
    }

    public PinElement()
    {
    }

    /// <summary>
    /// The stream value is cast directly, so a number outside these members is kept unnamed rather
    /// than rejected.
    /// </summary>
    public enum PinType : ushort
    {
        Boolean = 0,
        Numeric = 1,
        InvertedBoolean = 2,
        InvertedNumeric = 3,
    }

    /// <summary>
    /// There is no member for 0, so a zero read from the stream, or a default field, has no name
    /// here.
    /// </summary>
    public enum PinAddressType : ushort
    {
        ParameterGroupAndIndex = 1,
        ParameterPointer = 2,
        ParameterBitPointer = 3,
    }
}
