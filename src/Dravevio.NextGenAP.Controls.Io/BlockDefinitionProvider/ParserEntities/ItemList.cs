using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.BlockDefinitionProvider.ParserEntities
{
    /// <summary>
    /// Base of the lists contained in the *.ebd file.
    /// </summary>
    public abstract class ItemList
    {
        /// <summary>
        /// Gets or sets the type of the list.
        /// </summary>
        public BlockDefinitionParser.ListType ListType { get; internal set; }

        /// <summary>
        /// Gets or sets the amount of items in the list.
        /// </summary>
        public ushort ListCount { get; internal set; }

        /// <summary>
        /// Gets or sets the size of the list.
        /// </summary>
        public uint ListSize { get; internal set; }

        /// <summary>
        /// Parses the list.
        /// </summary>
        /// <param name="reader">The block definition file stream.</param>
        public abstract void Parse(BinaryReader reader);
    }
}
