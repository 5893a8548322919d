#nullable disable
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;

public class PinGroup
{
    private ushort index;
    private ushort nPins;
    private PinGroup.PinGroupType type;
    private ushort size;
    private List<PinElement> pins;

    public ushort Index
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.index;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.index = value;
        }
    }

    public ushort NPins
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.nPins;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.nPins = value;
        }
    }

    public PinGroup.PinGroupType Type
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.type;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.type = value;
        }
    }

    public ushort Size
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.size;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.size = value;
        }
    }

    public List<PinElement> Pins
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.pins;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.pins = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public int Parse(BinaryReader reader)
    {
        int length = 0;
        this.Index = reader.ReadUInt16();
        length += 2;
        this.NPins = reader.ReadUInt16();
        length += 2;
        this.Type = (PinGroup.PinGroupType)reader.ReadUInt16();
        length += 2;
        this.Size = reader.ReadUInt16();
        length += 2;
        this.Pins = new List<PinElement>();
        for (int pinIndex = 0; pinIndex < this.NPins; pinIndex++)
        {
            PinElement pinElement = new PinElement();
            length += pinElement.Parse(reader);
            this.Pins.Add(pinElement);
        }
        return length;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public PinGroup()
    {
    }

    public enum PinGroupType : ushort
    {
        Fixed = 0,
        Additive = 1,
        Hidden = 3,
    }
}
