/*
 * Reads a state list in the same layout as Outputs: a two-byte count and a four-byte size, then
 * count State records parsed one after another.
 */
#nullable disable
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;

public class States : ItemList
{
    private List<State> items;

    public List<State> Items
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
        this.Items = new List<State>();
        // The loop never realigns the reader, so each State.Parse must leave it at the start of
        // the next record; a count of zero yields an empty list.
        for (int index = 0; index < this.ListCount; index++)
        {
            State state = new State();
            state.Parse(reader);
            this.Items.Add(state);
        }
    }

    public States()
    {
    }
}
