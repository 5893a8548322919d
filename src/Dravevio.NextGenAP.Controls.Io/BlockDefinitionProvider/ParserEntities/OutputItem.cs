#nullable disable
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;

public class OutputItem
{
    private ushort len;
    private PinElement pinElement;
    private uint id;
    private PinElement.PinAddressType pinAddressType;
    private uint pinAddress;
    private uint pinInitValue;

    public ushort Len
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.len;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.len = value;
        }
    }

    public PinElement PinElement
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.pinElement;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.pinElement = value;
        }
    }

    public uint Id
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.id;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.id = value;
        }
    }

    public PinElement.PinAddressType PinAddressType
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.pinAddressType;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.pinAddressType = value;
        }
    }

    public uint PinAddress
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.pinAddress;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.pinAddress = value;
        }
    }

    public uint PinInitValue
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.pinInitValue;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.pinInitValue = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void Parse(BinaryReader reader)
    {
        int length = 0;
        this.Len = reader.ReadUInt16();
        length += 2;
        this.PinElement = new PinElement();
        length += this.PinElement.Parse(reader);
        this.Id = reader.ReadUInt32();
        length += 4;
        this.PinAddressType = (PinElement.PinAddressType)reader.ReadUInt16();
        length += 2;
        this.PinAddress = reader.ReadUInt32();
        length += 4;
        if (this.Len > length)
        {
            this.PinInitValue = reader.ReadUInt32();
            length += 4;
        }
        int remaining = this.Len - length;
        for (int index = 0; index < remaining; index++)
        {
            reader.ReadByte();
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public OutputItem()
    {
    }
}
