/*
 * Builds a diagram output record from an IoState and reads or writes it as a single 4-byte
 * unsigned id. Call ProcessData first and keep the item only if it returns true; Name and
 * CommentText are never written to or read from the stream.
 */
using System.IO;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection
{
  public class DiagramOutputItem
  {
    public uint IdOrAddress { get; private set; }
    public string CommentText { get; set; }
    public string Name { get; private set; }

    public bool ProcessData(IoState diagramOutputState, uint id)
    {
      if (diagramOutputState.Type == typeof(ParameterBooleanDiagramOutput).ToString() ||
          diagramOutputState.Type == typeof(ParameterNumericDiagramOutput).ToString())
      {
        // A parameter-type output with address 0 is rejected, and its properties are left
        // unchanged; all other types skip this check.
        if (diagramOutputState.ParameterAddress == 0)
        {
          return false;
        }
      }

      IdOrAddress = id;
      Name = diagramOutputState.DisplayName;
      CommentText =
        string.Format(Resources.Multimedia.verbalComment_DrawReferenceTo,
          diagramOutputState.LabelHeader ?? string.Empty, diagramOutputState.LabelContent ?? string.Empty);
      return true;
    }

    public void WriteToFile(BinaryWriter writer)
    {
      // Parse reads back exactly these 4 bytes, so the two methods must stay in step.
      writer.Write(IdOrAddress);
    }

    public void Parse(BinaryReader reader)
    {
      IdOrAddress = reader.ReadUInt32();
    }
  }
}
