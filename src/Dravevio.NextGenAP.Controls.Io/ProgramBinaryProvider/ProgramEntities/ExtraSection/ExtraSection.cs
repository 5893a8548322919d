/*
 * Wraps one extra container for a program section, either building it from the section's blocks or
 * reading it from a binary stream.
 */
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection
{
  public class ExtraSection
  {
    public ExtraContainer ExtraContainer { get; private set; }

    public void ProcessData(ProgramSection.ProgramSection programSection)
    {
      ExtraContainer = new ExtraContainer();
      // The section's own blocks come first, then each sequence state container's blocks, which
      // fixes the order the records are written in.
      List<BlockContainer> blockContainers = new List<BlockContainer>();
      blockContainers.AddRange(programSection.BlockContainers);
      foreach (SequenceStateContainer sequenceStateContainer in programSection.SequenceStateContainers)
      {
        blockContainers.AddRange(sequenceStateContainer.BlockContainers);
      }

      this.ExtraContainer.ProcessData(blockContainers);
    }

    public void WriteToFile(BinaryWriter writer)
    {
      // Before ProcessData or Parse there is no container, so nothing is written.
      if (ExtraContainer != null)
        ExtraContainer.WriteToFile(writer);
    }

    /// <summary>
    /// Read the extra section information from reader to the extra section
    /// </summary>
    public void Parse(BinaryReader reader, ProgramSection.ProgramSection programSection, ContainerType type, ushort size)
    {
      // Type and Size come from a header already read by the caller. They must be set before
      // Parse, which uses them to find where the records end.
      ExtraContainer extraContainer = new ExtraContainer()
      {
        Type = type,
        Size = size
      };
      ExtraContainer = extraContainer;
      this.ExtraContainer.Parse(reader, programSection);
    }
  }
}
