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
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.pinDataType;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.pinDataType = value;
        }
    }

    public BlockDefinitionParser.TextType TextType
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.textType;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.textType = value;
        }
    }

    public ushort TextLen
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.textLen;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.textLen = value;
        }
    }

    public string TextData
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.textData;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.textData = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int Parse(BinaryReader reader)
    {
        int length = 0;
        this.PinDataType = (PinElement.PinType)reader.ReadUInt16();
        length += 2;
        this.TextType = (BlockDefinitionParser.TextType)(byte)reader.ReadUInt16();
        length += 2;
        this.TextLen = reader.ReadUInt16();
        length += 2;
        StringBuilder stringBuilder = new StringBuilder();
        this.TextData = stringBuilder.Append(reader.ReadChars(this.TextLen)).ToString();
        length += this.TextLen;
        return length;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public PinElement()
    {
    }

    public enum PinType : ushort
    {
        Boolean = 0,
        Numeric = 1,
        InvertedBoolean = 2,
        InvertedNumeric = 3,
    }

    public enum PinAddressType : ushort
    {
        ParameterGroupAndIndex = 1,
        ParameterPointer = 2,
        ParameterBitPointer = 3,
    }
}
