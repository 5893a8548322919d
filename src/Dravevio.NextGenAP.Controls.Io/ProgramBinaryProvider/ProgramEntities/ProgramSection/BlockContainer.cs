/*
 * Turns one editor block state into a block record for the binary program file, and writes or
 * reads that record. ProcessData sets the header fields and builds an InputItem for each input
 * placeholder and a DiagramOutputItem for each output placeholder that has a diagram element
 * behind it. Each reference becomes a numeric id, taken from the upstream block's execution id or
 * from the data-section id map, and then Size is computed. WriteToFile and Parse use the same
 * field order, so ProcessData (or Parse) must run before WriteToFile.
 */
namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection
{
  using global::System;
  using global::System.Collections.Generic;
  using global::System.IO;
  using global::System.Linq;
  using global::Dravevio.NextGenAP.Controls;
  using global::Dravevio.NextGenAP.Controls.BlockElements;
  using global::Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
  using global::Dravevio.NextGenAP.Controls.IOElements;
  using global::Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
  using global::Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
  using global::Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
  using global::Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
  using global::Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
  using global::Dravevio.NextGenAP.Controls.IOGroups;

  public class BlockContainer : BaseBlockContainer
  {
    public enum BlockTypes : ushort
    {
      Boolean,
      Numeric
    }

    public ushort BlockId { get; private set; }

    public string Name { get; private set; }

    public BlockTypes BlockType { get; private set; }

    public uint ExecutionId { get; private set; }

    public float OutputVal { get; private set; }

    public uint CoordX { get; set; }

    public uint CoordY { get; set; }

    public ushort NumInputs { get; private set; }

    public ushort NumWritableOutputs { get; private set; }

    public List<InputItem> InputItems { get; private set; }

    public List<DiagramOutputItem> DiagramOutputItems { get; private set; }

    public void ProcessData(BlockState block,
                                IDictionary<IoPlaceholderState, BlockState> connections,
                                Dictionary<IoState, uint> dataSectionItemIds)
    {
      Type = ContainerType.Block;
      BlockId = (ushort)block.BlockIdentifier;
      Name = block.DisplayName;

      // The block type comes from its output placeholders, and the last one that matches wins.
      // Type names that do not resolve give null and match neither branch, so a block with no
      // output placeholder keeps the BlockType it already had.
      foreach (var item in block.PlaseholderStates)
      {
        Type type = global::System.Type.GetType(item.Type);
        if (type == typeof(NumericOutputPlaceholder))
        {
          BlockType = BlockTypes.Numeric;
        }
        else if (type == typeof(BooleanOutputPlaceholder))
        {
          BlockType = BlockTypes.Boolean;
        }
      }
      ExecutionId = block.ExecutionId;
      OutputVal = 0;
      CoordX = (uint)block.X;
      CoordY = (uint)block.Y;
      InputItems = new List<InputItem>();
      DiagramOutputItems = new List<DiagramOutputItem>();

      // Second pass: placeholders whose type name does not resolve are skipped and produce no
      // item.
      foreach (var x in block.PlaseholderStates)
      {
        Type genericType = global::System.Type.GetType(x.Type);
        if (genericType == null)
        {
          continue;
        }

        Type ioGroupType = global::System.Type.GetType(x.IoGroupType);
        // A wired input takes the upstream block's execution id, and an unwired one falls back to
        // its data-section id. For example, an input fed by a block with execution id 7 gives 7,
        // and an unwired constant mapped to 3 gives 3.
        uint id = GetConnectedId(connections, x);
        uint constID = GetDataSectionId(x.IoElementState, dataSectionItemIds);
        id = id != 0 ? id : constID;
        InputItem item = new InputItem();
        if (genericType.IsSubclassOf(typeof(BooleanInputPlaceholder)))
        {
          // A Boolean input with no element state is written as a plain Boolean. ValueInverterType
          // 1 selects the inverted form.
          if (x.IoElementState == null)
          {
            item.ProcessData(x.IoElementState, InputItem.InputType.Boolean, id);
          }
          else if (x.IoElementState.ValueInverterType == 0)
          {
            item.ProcessData(x.IoElementState, InputItem.InputType.Boolean, id);
          }
          else if (x.IoElementState.ValueInverterType == 1)
          {
            item.ProcessData(x.IoElementState, InputItem.InputType.InvertedBoolean, id);
          }

          InputItems.Add(item);
        }
        else if (genericType.IsSubclassOf(typeof(NumericInputPlaceholder)))
        {
          item = new InputItem();
          item.ProcessData(x.IoElementState, InputItem.InputType.Numeric, id);
          InputItems.Add(item);
        }
        else if (genericType == typeof(BooleanOutputPlaceholder) || genericType == typeof(NumericOutputPlaceholder))
        {
          // An output with no diagram element behind it is skipped entirely. It is not counted in
          // NumWritableOutputs and never reaches the history-group check below.
          if (x.IoElementState.DiagramPlaceholderState.IoElementState == null)
          {
            continue;
          }

          uint destinationId = GetDataSectionId(x.IoElementState.DiagramPlaceholderState.IoElementState, dataSectionItemIds);
          DiagramOutputItem diagramOutputItem = new DiagramOutputItem();
          // A false result from ProcessData drops the output, so it never appears in the list or
          // the count.
          if (!diagramOutputItem.ProcessData(x.IoElementState.DiagramPlaceholderState.IoElementState, destinationId))
          {
            continue;
          }

          DiagramOutputItems.Add(diagramOutputItem);
        }

        // Placeholders in a history group get the History connection type, which is written and
        // sized as the item's Connection field.
        if (ioGroupType != null && ioGroupType == typeof(HistoryIoGroup))
        {
          item.SetConnection(ConnectionType.History);
        }
      }

      // These counts are written into the header, and Parse relies on them to know how many items
      // follow.
      NumInputs = (ushort)InputItems.Count;
      NumWritableOutputs = (ushort)DiagramOutputItems.Count;

      // Size must be computed last because InitSize reads every header field and both lists.
      // Size's own current value only feeds a width calculation.
      Size = (ushort)InitSize();
    }

    /// <summary>
    /// Returns the id stored for an element state, or 0 when the state is null or nothing matches.
    /// The exact key is tried first.
    /// </summary>
    private uint GetDataSectionId(IoState state, Dictionary<IoState, uint> dataSectionItemIds)
    {
      if (state == null)
      {
        return 0;
      }

      uint ioElementId = dataSectionItemIds.Where(item => item.Key == state)
                                       .Select(item => item.Value)
                                       .FirstOrDefault();
      // A result of 0 counts as not found, so the method falls back to matching by content.
      // Constants match on type and value, physical I/O on identifier, parameters on address, and
      // state transitions on order. An unmatched FirstOrDefault gives a default pair whose Value
      // is 0.
      if (ioElementId == 0)
      {
        var type = global::System.Type.GetType(state.Type);
        if (type == typeof(ConstantBooleanIoElement) || type == typeof(ConstantNumericIoElement))
        {
          var ioState = dataSectionItemIds.FirstOrDefault(x => x.Key.Type == state.Type && x.Key.Value == state.Value);
          return ioState.Value;
        }
        else if (type == typeof(DigitalIoElement) || type == typeof(AnalogIoElement) || type == typeof(DigitalDiagramOutput) || type == typeof(AnalogDiagramOutput))
        {
          var ioState = dataSectionItemIds.FirstOrDefault(x => x.Key.Type == state.Type && x.Key.IoElementIdentifier == state.IoElementIdentifier);
          return ioState.Value;
        }
        else if (type == typeof(ParameterBooleanIoElement) || type == typeof(ParameterNumericIoElement) || type == typeof(ParameterBooleanDiagramOutput) || type == typeof(ParameterNumericDiagramOutput))
        {
          var ioState = dataSectionItemIds.FirstOrDefault(x => x.Key.Type == state.Type && x.Key.ParameterAddress == state.ParameterAddress);
          return ioState.Value;
        }
        else if (type == typeof(StateTransitionDiagramOutput))
        {
          var ioState = dataSectionItemIds.FirstOrDefault(x => x.Key.Type == state.Type && x.Key.Order == state.Order);
          return ioState.Value;
        }
      }
      return ioElementId;
    }

    /// <summary>
    /// Returns the execution id of the block wired to this placeholder, or 0 when it is not in the
    /// connection map.
    /// </summary>
    private uint GetConnectedId(IDictionary<IoPlaceholderState, BlockState> connections, IoPlaceholderState placeholderState)
    {
      uint result = 0;
      if (connections.Any(x => x.Key == placeholderState))
      {
        result = connections.FirstOrDefault(x => x.Key == placeholderState).Value.ExecutionId;
      }
      return result;
    }

    /// <summary>
    /// Adds up the 32-bit block counts for every field that WriteToFile emits, in the same order,
    /// including the base Type and Size. It must be changed together with the writer and the item
    /// writers. The float sum is truncated by the final cast.
    /// </summary>
    private uint InitSize()
    {
      float size = 0;

      size += BinaryHelper.GetNumberOf32BitBlocks((ushort)Type);
      size += BinaryHelper.GetNumberOf32BitBlocks(Size);
      size += BinaryHelper.GetNumberOf32BitBlocks(BlockId);
      size += BinaryHelper.GetNumberOf32BitBlocks((ushort)BlockType);
      size += BinaryHelper.GetNumberOf32BitBlocks(ExecutionId);
      size += BinaryHelper.GetNumberOf32BitBlocks(OutputVal);
      size += BinaryHelper.GetNumberOf32BitBlocks(NumInputs);
      size += BinaryHelper.GetNumberOf32BitBlocks(NumWritableOutputs);

      foreach (InputItem x in InputItems)
      {
        size += BinaryHelper.GetNumberOf32BitBlocks((ushort)x.Type);
        size += BinaryHelper.GetNumberOf32BitBlocks((ushort)x.Connection);
        size += BinaryHelper.GetNumberOf32BitBlocks(x.IdOrValueOrAddr);
      }

      // Only IdOrAddress is counted for each diagram output.
      foreach (DiagramOutputItem x2 in DiagramOutputItems)
      {
        size += BinaryHelper.GetNumberOf32BitBlocks(x2.IdOrAddress);
      }

      return (uint)size;
    }

    /// <inheritdoc />
    public override void WriteToFile(BinaryWriter writer)
    {
      base.WriteToFile(writer);

      // The order of the two 16-bit fields depends on host byte order. Parse uses the same branch,
      // so a file round-trips on hosts of the same endianness.
      if (BitConverter.IsLittleEndian)
      {
        writer.Write(BlockId);
        writer.Write((ushort)BlockType);
      }
      else
      {
        writer.Write((ushort)BlockType);
        writer.Write(BlockId);
      }

      writer.Write(ExecutionId);
      writer.Write(OutputVal);

      if (BitConverter.IsLittleEndian)
      {
        writer.Write(NumInputs);
        writer.Write(NumWritableOutputs);
      }
      else
      {
        writer.Write(NumWritableOutputs);
        writer.Write(NumInputs);
      }

      // Inputs are written before outputs, each in list order, matching the two loops in Parse.
      foreach (InputItem x in InputItems)
      {
        x.WriteToFile(writer);
      }

      foreach (DiagramOutputItem x in DiagramOutputItems)
      {
        x.WriteToFile(writer);
      }
    }

    /// <summary>
    /// Reads the binary data to sets the properties of the instance.
    /// </summary>
    public void Parse(BinaryReader reader)
    {
      // Expects the reader to be positioned just after the fields that base.WriteToFile writes.
      // Fields that are not in the record, such as Name and the coordinates, are left unchanged.
      int i;

      if (BitConverter.IsLittleEndian)
      {
        BlockId = reader.ReadUInt16();
        BlockType = (BlockTypes)reader.ReadUInt16();
      }
      else
      {
        BlockType = (BlockTypes)reader.ReadUInt16();
        BlockId = reader.ReadUInt16();
      }

      ExecutionId = reader.ReadUInt32();
      OutputVal = reader.ReadSingle();

      if (BitConverter.IsLittleEndian)
      {
        NumInputs = reader.ReadUInt16();
        NumWritableOutputs = reader.ReadUInt16();
      }
      else
      {
        NumWritableOutputs = reader.ReadUInt16();
        NumInputs = reader.ReadUInt16();
      }

      // The lists are replaced rather than appended to, so parsing into a reused instance drops
      // any earlier items.
      InputItems = new List<InputItem>();

      for (i = 0; i < NumInputs; i++)
      {
        InputItem item = new InputItem();
        item.Parse(reader);
        InputItems.Add(item);
      }

      DiagramOutputItems = new List<DiagramOutputItem>();

      for (i = 0; i < NumWritableOutputs; i++)
      {
        DiagramOutputItem diagramOutputItem = new DiagramOutputItem();
        diagramOutputItem.Parse(reader);
        DiagramOutputItems.Add(diagramOutputItem);
      }
    }
  }
}
