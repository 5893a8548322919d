/*
 * Reads a data section's items from a binary stream until the span given by Size is used up, and
 * writes them back in the same order.
 */
using System.Collections.Generic;
using System.IO;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection
{
  public class DataSection
  {
    public List<DataSectionItem> DataSectionItems { get; internal set; }
    public ushort Size { get; internal set; }

    public DataSection()
    {
    }

    public void WriteToFile(BinaryWriter writer)
    {
      foreach (DataSectionItem dataSectionItem in DataSectionItems)
      {
        dataSectionItem.WriteToFile(writer);
      }
    }

    /// <summary>
    /// Read the datasection information from reader to the datasection
    /// </summary>
    public void Parse(BinaryReader reader)
    {
      long startPosition = reader.BaseStream.Position;
      DataSectionItem dataSectionItem;
      DataSectionItems = new List<DataSectionItem>();

      // Size must be assigned before Parse. The check runs only between items, so the last item is
      // always read in full even if it ends past the limit.
      while (reader.BaseStream.Position < startPosition + Size.Get32BitBlocksInBytes())
      {
        dataSectionItem = new DataSectionItem();
        dataSectionItem.Parse(reader);
        DataSectionItems.Add(dataSectionItem);
      }
    }
  }
}
