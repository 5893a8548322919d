using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// List of block, output or input groups contained in the *.ebd file.
    /// </summary>
    public class Groups : ItemList
    {
        /// <summary>
        /// Gets or sets the groups.
        /// </summary>
        public List<Group> Items { get; internal set; }

        /// <summary>
        /// Parses the groups.
        /// </summary>
        /// <param name="reader">The block definition file stream.</param>
        public override void Parse(BinaryReader reader)
        {
            ListCount = reader.ReadUInt16();
            ListSize = reader.ReadUInt32();
            Items = new List<Group>();
            for (var i = 0; i < ListCount; i++)
            {
                var group = new Group();
                group.Parse(reader);
                Items.Add(group);
            }
        }
    }
}
