/*
 * Holds one CommentContainer, building it from a program section or reading it from a stream, and
 * writes it back only if one exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection
{
	public class CommentSection
	{
		public CommentContainer CommentContainer
		{
			get;
			private set;
		}

		public void ProcessData(ProgramSection.ProgramSection programSection)
		{
			// Top-level blocks and the blocks nested in each sequence state go into one list, so
			// all their comments end up in a single container.
			var blocks = new List<BlockContainer>();
			blocks.AddRange(programSection.BlockContainers);
			foreach (var sequenceStateContainer in programSection.SequenceStateContainers)
			{
				blocks.AddRange(sequenceStateContainer.BlockContainers);
			}
			CommentContainer = new CommentContainer();
			CommentContainer.ProcessData(blocks, programSection.SequenceStateContainers);
		}

		public void WriteToFile(BinaryWriter writer)
		{
			if (CommentContainer != null)
			{
				CommentContainer.WriteToFile(writer);
			}
		}

		public void Parse(BinaryReader reader, ContainerType type, ushort size)
		{
			// Type and Size come from the caller and are set before Parse, which uses them to work
			// out how many comment bytes follow.
			var container = new CommentContainer();
			container.Type = type;
			container.Size = size;
			CommentContainer = container;
			CommentContainer.Parse(reader);
		}
	}
}
