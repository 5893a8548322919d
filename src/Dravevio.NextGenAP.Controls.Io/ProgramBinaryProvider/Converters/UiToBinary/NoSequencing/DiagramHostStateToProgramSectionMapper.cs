/*
 * Builds a program section from a diagram's state by turning each block into a block container,
 * then sets the section's size to the total of the container sizes. Map reads a dictionary from IO
 * states to numeric ids out of Properties, so that entry must be set before Map runs. The
 * connection map is built once and shared by all blocks.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.UiToBinary.NoSequencing
{
    [Export(typeof(IMappingResolver<DiagramHostState, ProgramSection>))]
    public class DiagramHostStateToProgramSectionMapper : MappingResolver<DiagramHostState, ProgramSection>
    {
        public override void Map(DiagramHostState sourceInstance, ref ProgramSection targetInstance)
        {
            // The as cast gives null if the entry holds another type.
            var ioStatesWithId = Properties[MapperHelper.IoStatesWithId] as Dictionary<IoState, uint>;
            var connectedInputsToOutputs = MapperHelper.CollectConnectionsToInputs(sourceInstance);

            foreach (var blockState in sourceInstance.Blocks)
            {
                var blockContainer = new BlockContainer();
                blockContainer.ProcessData(blockState, connectedInputsToOutputs, ioStatesWithId);
                targetInstance.BlockContainers.Add(blockContainer);
            }

            targetInstance.Size = (ushort)CalculateSize(targetInstance);
        }

        /// <summary>
        /// Sums the Size of every container in the section; a section with no blocks gives zero.
        /// </summary>
        private uint CalculateSize(ProgramSection targetInstance)
        {
            uint size = default;

            foreach (var caContainer in targetInstance.BlockContainers)
            {
                size += caContainer.Size;
            }

            return size;
        }
    }
}
