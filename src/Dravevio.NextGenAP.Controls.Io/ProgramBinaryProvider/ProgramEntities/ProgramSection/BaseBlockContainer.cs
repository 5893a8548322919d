/*
 * Reads one container header from the program section and, by its type, builds a sequence-state or
 * block container. It copies the header values onto the new container, lets it parse its own body
 * and appends it to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection
{
    public class BaseBlockContainer : BaseContainer
    {
        public void Parse(BinaryReader reader, ProgramInfo programInfoContainer, List<SequenceStateContainer> sequenceStateContainers, List<BlockContainer> blockContainers)
        {
            base.Parse(reader);
            // For any other type only the four header bytes are consumed, and nothing is added to
            // either list.
            if (this.Type == ContainerType.Sequence)
            {
                SequenceStateContainer sequenceState = new SequenceStateContainer();
                sequenceState.Size = this.Size;
                sequenceState.Type = this.Type;
                sequenceState.Parse(reader);
                sequenceStateContainers.Add(sequenceState);
            }
            else if (this.Type == ContainerType.Block)
            {
                BlockContainer blockContainer = new BlockContainer();
                blockContainer.Size = this.Size;
                blockContainer.Type = this.Type;
                blockContainer.Parse(reader);
                blockContainers.Add(blockContainer);
            }
        }
    }
}
