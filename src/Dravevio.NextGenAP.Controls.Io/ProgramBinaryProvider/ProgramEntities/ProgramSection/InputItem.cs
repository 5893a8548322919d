/*
 * Builds a block input record from an IoState and reads or writes it as an 8-byte binary record.
 * ProcessData sorts the element's runtime type into a ConnectionType, and SetConnection can
 * override that result afterwards. WriteToFile writes two 2-byte fields and a 4-byte value, and
 * Parse reads them back in the same order.
 */
using System;
using System.IO;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection
{
  public class InputItem
  {
    /// <summary>
    /// The enum is backed by ushort so each value (0 to 3) fits the 2-byte field that WriteToFile
    /// writes.
    /// </summary>
    public enum InputType : ushort
    {
      Boolean,
      Numeric,
      InvertedBoolean,
      InvertedNumeric
    }

    public InputItem.InputType Type { get; private set; }
    public ConnectionType Connection { get; private set; }
    public void SetConnection(ConnectionType connection) => Connection = connection;
    public uint IdOrValueOrAddr { get; private set; }
    public string CommentText { get; set; }

    public void ProcessData(
      IoState ioElement,
      InputItem.InputType inputType,
      uint diagramInputIdOrConnectedBlockId)
    {
      Type = inputType;
      Connection = ConnectionType.NoConnection;
      // With a null element, only Type and Connection (NoConnection) are set; IdOrValueOrAddr and
      // CommentText keep their earlier values.
      if (ioElement == null)
        return;

      System.Type type = System.Type.GetType(ioElement.Type);
      // The exact-type checks run before the subclass test, so they take priority. Subclasses and
      // parameter elements take their connection from ParameterAddressType. Any other type stays
      // NoConnection.
      if (type == typeof (ConstantBooleanIoElement) ||
          type == typeof (ConstantNumericIoElement))
        Connection = ConnectionType.Constant;
      else if (type == typeof (BooleanIoElement) || type == typeof (NumericIoElement))
        Connection = ConnectionType.OutputOfBlock;
      else if (type.IsSubclassOf(typeof (BooleanIoElement)) || type.IsSubclassOf(typeof (NumericIoElement)) ||
               type == typeof (ParameterBooleanIoElement) ||
               type == typeof (ParameterNumericIoElement))
        Connection = (ConnectionType) (ushort) ioElement.ParameterAddressType;

      IdOrValueOrAddr = diagramInputIdOrConnectedBlockId;
      CommentText = string.Format(Resources.Multimedia.verbalComment_DrawReferenceTo,
        ioElement.LabelHeader ?? string.Empty, ioElement.LabelContent ?? string.Empty);
    }

    public void WriteToFile(BinaryWriter writer)
    {
      // The order of the two ushort fields depends on host endianness. On a little-endian host,
      // Type = InvertedBoolean writes 02 00 first, then Connection's two bytes, then the uint.
      // Parse checks the same flag, so the layout only round-trips between hosts of the same
      // endianness.
      if (BitConverter.IsLittleEndian)
      {
        writer.Write((ushort) Type);
        writer.Write((ushort) Connection);
        writer.Write(IdOrValueOrAddr);
      }
      else
      {
        writer.Write((ushort) Connection);
        writer.Write((ushort) Type);
        writer.Write(IdOrValueOrAddr);
      }
    }

    public void Parse(BinaryReader reader)
    {
      if (BitConverter.IsLittleEndian)
      {
        Type = (InputType) reader.ReadUInt16();
        Connection = (ConnectionType) reader.ReadUInt16();
        IdOrValueOrAddr = reader.ReadUInt32();
      }
      else
      {
        Connection = (ConnectionType) reader.ReadUInt16();
        Type = (InputType) reader.ReadUInt16();
        IdOrValueOrAddr = reader.ReadUInt32();
      }
    }
  }
}
