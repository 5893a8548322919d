/*
 * Reads a pin group header of four two-byte fields (index, pin count, group type, size), followed
 * by pin-count PinElement records. It returns the bytes counted: 8 for the header plus each pin's
 * returned length.
 */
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
        get
        {
            return this.index;
        }
        internal set
        {
            this.index = value;
        }
    }

    public ushort NPins
    {
        get
        {
            return this.nPins;
        }
        internal set
        {
            this.nPins = value;
        }
    }

    public PinGroup.PinGroupType Type
    {
        get
        {
            return this.type;
        }
        internal set
        {
            this.type = value;
        }
    }

    public ushort Size
    {
        get
        {
            return this.size;
        }
        internal set
        {
            this.size = value;
        }
    }

    public List<PinElement> Pins
    {
        get
        {
            return this.pins;
        }
        internal set
        {
            this.pins = value;
        }
    }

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
        // With NPins 2 and pins of 10 and 12 bytes, the method returns 8+10+12 = 30; with NPins 0
        // it returns 8 and Pins is an empty list.
        for (int pinIndex = 0; pinIndex < this.NPins; pinIndex++)
        {
            PinElement pinElement = new PinElement();
            length += pinElement.Parse(reader);
            this.Pins.Add(pinElement);
        }
        return length;
    }

    public PinGroup()
    {
    }

    /// <summary>
    /// Value 2 has no member, and any value read from the stream is kept by the cast even when
    /// unnamed.
    /// </summary>
    public enum PinGroupType : ushort
    {
        Fixed = 0,
        Additive = 1,
        Hidden = 3,
    }
}
