/*
 * Builds a program binary from a sequence host state in the same step order as
 * DiagramHostStateToBinaryMapper. Program info is processed first, then the data section is
 * mapped, and the IO address table its mapper leaves in Properties is passed to the program
 * section mapper. Both section sizes are recorded in program info, and the comment and extra
 * sections are derived from the finished program section.
 */
namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.Sequencing
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection;
    using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
    using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
    using Dravevio.NextGenAP.Core.Converters;

    /// <summary>
    ///     Mapper that maps host state to binary data.
    /// </summary>
    [Export(typeof(IMappingResolver<SequenceHostState, ProgramBinaryGenerator>))]
    public class SequenceHostStateToBinaryMapper : MappingResolver<SequenceHostState, ProgramBinaryGenerator>
    {
        /// <inheritdoc />
        public override void Map(SequenceHostState sourceInstance, ref ProgramBinaryGenerator targetInstance)
        {
            // This is filled only after the data section has been mapped.
            Dictionary<IoState, uint> addresses = null;

            var programInfo = targetInstance.ProgramInfo;

            programInfo.ProcessData();

            var dataSectionMapper = new Mapper<SequenceHostState, DataSection>();
            var dataSection = targetInstance.DataSection;

            // The program ident value must already be in this mapper's Properties; the caller
            // supplies it, and it is forwarded to both section mappers.
            dataSectionMapper.Properties.Add(BinaryProcessor.ValueProgramIdentCmd, this.Properties[BinaryProcessor.ValueProgramIdentCmd]);
            dataSectionMapper.Map(sourceInstance, ref dataSection);
            addresses = dataSectionMapper.Properties[BinaryProcessor.ValueIoAddressesNextStart] as Dictionary<IoState, uint>;

            var programSectionMapper = new Mapper<SequenceHostState, ProgramSection>();
            programSectionMapper.Properties.Add(BinaryProcessor.ValueProgramIdentCmd, this.Properties[BinaryProcessor.ValueProgramIdentCmd]);
            // Order matters here: the program section relies on addresses assigned while the data
            // section was mapped.
            programSectionMapper.Properties.Add(BinaryProcessor.ValueIoAddressesNextStart, addresses);
            var programSection = targetInstance.ProgramSection;
            programSectionMapper.Map(sourceInstance, ref programSection);
            // Sizes are read after mapping, so they reflect the filled sections.
            targetInstance.ProgramInfo.ProgramSectionSize = targetInstance.ProgramSection.Size;

            targetInstance.ProgramInfo.DataSectionSize = targetInstance.DataSection.Size;

            var commentSectionMapper = new Mapper<ProgramSection, CommentSection>();
            var commentSection = targetInstance.CommentSection;
            // This uses the completed program section as input, so it must follow the program
            // section mapping.
            commentSectionMapper.Map(targetInstance.ProgramSection, ref commentSection);

            var extraSectionMapper = new Mapper<ProgramSection, ExtraSection>();
            var extraSection = targetInstance.ExtraSection;
            extraSectionMapper.Map(targetInstance.ProgramSection, ref extraSection);
        }
    }
}
