/*
 * Gathers the comments of a program's blocks and sequence states into one container and moves it
 * to and from a binary stream. ProcessData makes one Comment per block input item, per diagram
 * output item and per state, then stores the size. WriteToFile emits the base part, Version,
 * Format and the comments in the order Parse reads them back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection
{
	public class CommentContainer : BaseContainer
	{
		public uint Version
		{
			get;
			private set;
		}

		public uint Format
		{
			get;
			private set;
		}

		public List<Comment> Comments
		{
			get;
			private set;
		}

		public void ProcessData(IEnumerable<BlockContainer> blocks, List<SequenceStateContainer> states)
		{
			Type = ContainerType.Comments;
			Comments = new List<Comment>();
			foreach (var blockContainer in blocks)
			{
				foreach (var inputItem in blockContainer.InputItems)
				{
					var comment = new Comment();
					comment.ProcessData(blockContainer, inputItem);
					Comments.Add(comment);
				}
				foreach (var inputItem in blockContainer.DiagramOutputItems)
				{
					var comment = new Comment();
					comment.ProcessData(blockContainer, inputItem);
					Comments.Add(comment);
				}
			}
			foreach (var state in states)
			{
				var comment = new Comment();
				comment.ProcessData(state);
				Comments.Add(comment);
			}
			// Size is computed only after every comment exists, since CalculateSize sums their
			// sizes.
			Size = CalculateSize();
		}

		/// <summary>
		/// Totals the size in 32-bit blocks: the base part, Version, Format and each comment's own
		/// size.
		/// </summary>
		internal override ushort CalculateSize()
		{
			return (ushort)(base.CalculateSize() +
						   (ushort)BinaryHelper.GetNumberOf32BitBlocks(Version) +
						   (ushort)BinaryHelper.GetNumberOf32BitBlocks(Format) +
						   (ushort)Comments.Sum(x => (long)x.CalculateSize()));
		}

		public override void WriteToFile(BinaryWriter writer)
		{
			base.WriteToFile(writer);
			writer.Write(Version);
			writer.Write(Format);
			foreach (var comment in Comments)
			{
				comment.WriteToFile(writer);
			}
		}

		/// <summary>
		/// The caller must have read past the header and set Type and Size, because Size bounds how
		/// much comment data is read.
		/// </summary>
		public override void Parse(BinaryReader reader)
		{
			Version = reader.ReadUInt32();
			Format = reader.ReadUInt32();
			Comments = new List<Comment>();
			// Removes the Size, Type, Version and Format fields from Size and converts the rest to
			// bytes; if each field counts one block and Size is 10, six blocks of comment data
			// follow.
			var length = BinaryHelper.Get32BitBlocksInBytes(Size - BinaryHelper.GetNumberOf32BitBlocks(Size) - BinaryHelper.GetNumberOf32BitBlocks((uint)Type) - BinaryHelper.GetNumberOf32BitBlocks(Version) - BinaryHelper.GetNumberOf32BitBlocks(Format));
			var start = reader.BaseStream.Position;
			// Each Comment.Parse must consume exactly its own bytes, or this loop reads past or
			// stops short of the comment data.
			while (reader.BaseStream.Position < start + length)
			{
				var comment = new Comment();
				comment.Parse(reader);
				Comments.Add(comment);
			}
		}
	}
}
