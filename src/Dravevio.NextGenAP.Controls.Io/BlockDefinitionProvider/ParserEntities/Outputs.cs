/*
 * Reads an output list: a two-byte item count and a four-byte list size into the ItemList base
 * properties, then that many OutputItem records in stream order.
 */
#nullable disable
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;

public class Outputs : ItemList
{
    private List<OutputItem> items;

    public List<OutputItem> Items
    {
        get
        {
            return this.items;
        }
        internal set
        {
            this.items = value;
        }
    }

    public override void Parse(BinaryReader reader)
    {
        this.ListCount = reader.ReadUInt16();
        this.ListSize = reader.ReadUInt32();
        this.Items = new List<OutputItem>();
        // Only ListCount drives the loop; each item consumes its own declared length, and a count
        // of zero leaves an empty list rather than null.
        for (int index = 0; index < this.ListCount; index++)
        {
            OutputItem outputItem = new OutputItem();
            outputItem.Parse(reader);
            this.Items.Add(outputItem);
        }
    }

    public Outputs()
    {
    }
}
