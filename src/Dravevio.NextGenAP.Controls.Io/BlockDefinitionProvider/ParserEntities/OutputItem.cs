/*
 * Reads one output record from a binary stream. The record holds a two-byte length, an embedded
 * pin element, a four-byte id, a two-byte address type and a four-byte address, plus an optional
 * four-byte initial value. A running byte count is built up, partly from the value
 * PinElement.Parse returns. That count decides whether the initial value is read and how many
 * trailing bytes are skipped.
 */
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
        get
        {
            return this.len;
        }
        internal set
        {
            this.len = value;
        }
    }

    public PinElement PinElement
    {
        get
        {
            return this.pinElement;
        }
        internal set
        {
            this.pinElement = value;
        }
    }

    public uint Id
    {
        get
        {
            return this.id;
        }
        internal set
        {
            this.id = value;
        }
    }

    public PinElement.PinAddressType PinAddressType
    {
        get
        {
            return this.pinAddressType;
        }
        internal set
        {
            this.pinAddressType = value;
        }
    }

    public uint PinAddress
    {
        get
        {
            return this.pinAddress;
        }
        internal set
        {
            this.pinAddress = value;
        }
    }

    public uint PinInitValue
    {
        get
        {
            return this.pinInitValue;
        }
        internal set
        {
            this.pinInitValue = value;
        }
    }

    public void Parse(BinaryReader reader)
    {
        // The count starts with the Len field's own two bytes, so Len covers the whole record
        // including itself.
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
        // With a 10-byte pin element the fixed part totals 2+10+4+2+4 = 22 bytes. A Len of 26 adds
        // the initial value, while a Len of 22 leaves PinInitValue at 0.
        if (this.Len > length)
        {
            this.PinInitValue = reader.ReadUInt32();
            length += 4;
        }
        // Any declared bytes beyond the known fields are read and discarded so the reader stops at
        // the next record; a zero or negative remainder skips nothing.
        int remaining = this.Len - length;
        for (int index = 0; index < remaining; index++)
        {
            reader.ReadByte();
        }
    }

    public OutputItem()
    {
    }
}
