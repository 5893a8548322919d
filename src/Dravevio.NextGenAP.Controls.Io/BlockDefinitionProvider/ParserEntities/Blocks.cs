using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// List of block definitions contained in the *.ebd file.
    /// </summary>
    public class Blocks : ItemList
    {
        /// <summary>
        /// Gets or sets the blocks.
        /// </summary>
        public List<Block> Items { get; internal set; }

        /// <summary>
        /// Parses the block definitions.
        /// </summary>
        /// <param name="reader">The block definition file stream.</param>
        public override void Parse(BinaryReader reader)
        {         
            ListCount = reader.ReadUInt16();
            ListSize = reader.ReadUInt32();
            Items = new List<Block>();
            // Blocks are read back to back, so each Block.Parse must leave the reader at the first
            // byte of the next block. A ListCount of zero gives an empty Items list.
            for (var i = 0; i < ListCount; i++)
            {
                var block = new Block();
                block.Parse(reader);
                Items.Add(block);
            }
        }
    }
}
