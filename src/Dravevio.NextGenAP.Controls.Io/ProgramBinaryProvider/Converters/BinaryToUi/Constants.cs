using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.BinaryToUi
{
    /// <summary>
    /// Names of the mapper properties that the binary to UI converters read.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The data section read from the program binary.
        /// </summary>
        public const string DataSectionName = MappingResolver<BlockContainer, BlockElement>.DataSectionKey;

        /// <summary>
        /// The comment section read from the program binary.
        /// </summary>
        public const string CommentSectionName = MappingResolver<BlockContainer, BlockElement>.CommentSectionKey;
    }
}
