/*
 * Fills a comment section from a program section by handing the source to the target's
 * ProcessData. The class is exported through MEF under the resolver interface for this type pair,
 * and the host-state mappers request that pair only after the program section is complete.
 */
namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.NoSequencing
{
    using System.ComponentModel.Composition;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
    using Dravevio.NextGenAP.Core.Converters;

    /// <summary>
    ///     Mapper that maps program section to comment section
    /// </summary>
    [Export(typeof(IMappingResolver<ProgramSection, CommentSection>))]
    public class ProgramSectionToCommentSectionMapper : MappingResolver<ProgramSection, CommentSection>
    {
        /// <inheritdoc />
        public override void Map(ProgramSection sourceInstance, ref CommentSection targetInstance)
        {
            targetInstance.ProcessData(sourceInstance);
        }
    }
}
