/*
 * Builds one data section for a sequence program by mapping the base program's diagram and then
 * each step's diagram into a fresh item list. It then sets the section size and republishes the
 * mapper's IO address dictionary in its own Properties for later mappers.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.Sequencing
{
    [Export(typeof(IMappingResolver<SequenceHostState, DataSection>))]
    public class SequenceHostStateToDataSectionMapper : MappingResolver<SequenceHostState, DataSection>
    {
        public override void Map(SequenceHostState sourceInstance, ref DataSection targetInstance)
        {
            targetInstance.DataSectionItems = new List<DataSectionItem>();

            // One mapper instance is reused for every diagram, and its address dictionary is read
            // only after the last diagram is mapped.
            var mapper = new Mapper<DiagramHostState, DataSection>();
            mapper.Map(sourceInstance.BaseProgramStateElement.DiagramHostState, ref targetInstance);

            foreach (var sequenceStateElementState in sourceInstance.SequenceProgramStateElements)
            {
                mapper.Map(sequenceStateElementState.DiagramHostState, ref targetInstance);
            }

            // Set Size of DataSection with overhead
            targetInstance.Size = ((ushort)CalculateSize(targetInstance));

            // The as cast yields null if the entry is not a Dictionary<IoState, uint>.
            var connectedIos = mapper.Properties[BinaryProcessor.ValueIoAddressesNextStart] as Dictionary<IoState, uint>;
            Properties.Add(BinaryProcessor.ValueIoAddressesNextStart, connectedIos);
        }

        private uint CalculateSize(DataSection dataSection)
        {
            // Starts from the 32-bit block count of the Size already on the section, before it is
            // overwritten, then adds each item's size; the ushort cast at the call truncates
            // totals above 65535.
            uint size = (uint)BinaryHelper.GetNumberOf32BitBlocks(dataSection.Size);

            foreach (var x in dataSection.DataSectionItems)
            {
                size += x.Size;
            }

            return size;
        }
    }
}
