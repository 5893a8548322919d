/*
 * Builds, reads and writes the extra container: after the base header come Version, Format and a
 * run of extra block records. ProcessData builds one record per given block and recomputes Size.
 * Parse reads the records back using the Type and Size already set on the container. WriteToFile
 * emits the header, Version, Format and records in that same order.
 */
using System.Collections.Generic;
using System.IO;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using System.Linq;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ExtraSection
{
  public class ExtraContainer : BaseContainer
  {
    public uint Version { get; private set; }
    public uint Format { get; private set; }
    public List<ExtraBlockData> ExtraBlocksData { get; private set; }

    public void ProcessData(IEnumerable<BlockContainer> blocks)
    {
      Type = ContainerType.Extra;
      ExtraBlocksData = new List<ExtraBlockData>();
      foreach (BlockContainer block in blocks)
      {
        ExtraBlocksData.Add(new ExtraBlockData(block));
      }

       Size = CalculateSize();
    }

    internal ushort CalculateSize()
    {
      // Size counts 32-bit blocks: the base part, Version, Format and each record's Size. The
      // ushort cast wraps if the sum passes 65535.
      return (ushort)(base.CalculateSize() + (ushort)Version.GetNumberOf32BitBlocks() + (ushort)Format.GetNumberOf32BitBlocks() + this.ExtraBlocksData.Sum(x => x.Size));
    }

    public override void WriteToFile(BinaryWriter writer)
    {
      base.WriteToFile(writer);

      writer.Write(Version);
      writer.Write(Format);
      foreach (ExtraBlockData extraBlock in ExtraBlocksData)
      {
        extraBlock.WriteToFile(writer);
      }
    }

    public void Parse(BinaryReader reader, ProgramSection.ProgramSection programSection)
    {
      Version = reader.ReadUInt32();
      Format = reader.ReadUInt32();
      // Subtracting the Size, Type, Version and Format fields leaves the record area, whose length
      // in bytes sets where reading stops.
      float lengthWithoutContainerInfo = Size - Size.GetNumberOf32BitBlocks() - ((uint) Type).GetNumberOf32BitBlocks() - Version.GetNumberOf32BitBlocks() - Format.GetNumberOf32BitBlocks();
      float endPosition = reader.BaseStream.Position + lengthWithoutContainerInfo.Get32BitBlocksInBytes();
      ExtraBlocksData = new List<ExtraBlockData>();

      while (reader.BaseStream.Position < endPosition)
      {
        ExtraBlockData extraBlockData = new ExtraBlockData();
        extraBlockData.Parse(reader, programSection);
        ExtraBlocksData.Add(extraBlockData);
      }
    }
  }
}
