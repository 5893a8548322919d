#nullable disable
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities;

public class Outputs : ItemList
{
    private List<OutputItem> items;

    public List<OutputItem> Items
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] get 
        {
            return this.items;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] internal set 
        {
            this.items = value;
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public override void Parse(BinaryReader reader)
    {
        this.ListCount = reader.ReadUInt16();
        this.ListSize = reader.ReadUInt32();
        this.Items = new List<OutputItem>();
        for (int index = 0; index < this.ListCount; index++)
        {
            OutputItem outputItem = new OutputItem();
            outputItem.Parse(reader);
            this.Items.Add(outputItem);
        }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public Outputs()
    {
    }
}
