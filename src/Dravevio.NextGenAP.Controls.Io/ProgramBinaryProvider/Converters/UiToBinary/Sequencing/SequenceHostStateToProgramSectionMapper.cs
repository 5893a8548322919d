/*
 * Builds the program section for a sequence program. The base program's diagram goes through a
 * diagram mapper, and each sequence step becomes its own SequenceStateContainer, all using the IO
 * address dictionary taken from Properties. That dictionary must already be present under the key
 * the data section mapper publishes, so the data section is mapped first.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.Sequencing
{
    [Export(typeof(IMappingResolver<SequenceHostState, ProgramSection>))]
    public class SequenceHostStateToProgramSectionMapper : MappingResolver<SequenceHostState, ProgramSection>
    {
        public override void Map(SequenceHostState sourceInstance, ref ProgramSection targetInstance)
        {
            var connectedIos = Properties[BinaryProcessor.ValueIoAddressesNextStart] as Dictionary<IoState, uint>;
            // MapperHelper.IoStatesWithId equals BinaryProcessor.ValueIoAddressesNextStart, so the
            // addresses are passed on under the same key they were read from.
            new Mapper<DiagramHostState, ProgramSection> { Properties = { { MapperHelper.IoStatesWithId, connectedIos } } }.Map(sourceInstance.BaseProgramStateElement.DiagramHostState, ref targetInstance);

            foreach (var sequenceStateElementState in sourceInstance.SequenceProgramStateElements)
            {
                var sequenceStateContainer = new SequenceStateContainer();
                sequenceStateContainer.ProcessData(sequenceStateElementState, connectedIos);
                // Containers are appended in step order to the section's existing list.
                targetInstance.SequenceStateContainers.Add(sequenceStateContainer);
            }

            // Set Size of Program Section with overhead
            targetInstance.Size = ((ushort)CalculateSize(targetInstance));
        }

        private uint CalculateSize(ProgramSection programSection)
        {
            // Sums block container and sequence container sizes with no added constant; the ushort
            // cast at the call truncates totals above 65535.
            uint size = 0;
            foreach (var x in programSection.BlockContainers)
            {
                size += x.Size;
            }

            foreach (SequenceStateContainer d in programSection.SequenceStateContainers)
            {
                size += d.Size;
            }

            return size;
        }
    }
}
