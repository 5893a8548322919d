/*
 * Builds the editor diagrams and sequence programs that the binary and state tests share. `Block`
 * places a block whose order and position follow its execution id. `Input` and `Element` wrap
 * configured IO elements in placeholders, and `DriveInput` and `Parameter` preset addresses taken
 * from the public constants. `TwoBlocks` links a boolean block's output into a numeric block's
 * empty third input and can fill a host passed in. `Sequences` reuses it for the base program and
 * for the second state, so the whole program uses execution ids 1 to 5.
 */
using System.Linq;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.SequenceElements;
using static Dravevio.NextGenAP.Controls.Abstract.Primitives.ValueInverter;

/// <summary>
/// Diagrams built with the editor stand-ins, as the editor would hold them.
/// </summary>
internal static class Diagrams
{
    public const uint DriveInputId = 5;
    public const uint DriveInputAddress = 0x00010002;
    public const uint ParameterAddress = 0x00030004;
    public const uint OutputParameterAddress = 0x00050006;

    public static BlockElement Block(BlockType type, uint blockId, uint executionId, params BlockIoPlaceholder[] inputs)
    {
        // Order copies the execution id, and X and Y scale with it: execution id 2 gives X 20 and
        // Y 40. Each block therefore gets its own position, which a restore must reproduce.
        var block = new BlockElement(type) { BlockIdentifier = blockId, ExecutionId = executionId, Order = (int)executionId, X = 10 * executionId, Y = 20 * executionId };
        // Inputs keep argument order, and the tests index into them (`InputPlaceholders[1]`,
        // `[2]`), so reordering the arguments changes what the tests check.
        foreach (var input in inputs)
            block.InputPlaceholders.Add(input);
        return block;
    }

    public static T Input<T>(BaseIoElement ioElement = null) where T : BlockIoPlaceholder, new()
    {
        var placeholder = new T();
        // Called without an element, this yields an empty placeholder; `TwoBlocks` uses one as the
        // target that `AddConnection` later gives an element.
        placeholder.SetIoElement(ioElement);
        return placeholder;
    }

    public static T Element<T>(string shortName, string value = null, string labelHeader = null, string labelContent = null) where T : BaseIoElement, new()
    {
        // DisplayName and ShortName both take `shortName`. HasLabel is set only when a header is
        // given, so content alone leaves it false.
        var element = new T { DisplayName = shortName, ShortName = shortName, LabelHeader = labelHeader, LabelContent = labelContent, HasLabel = labelHeader != null };
        // The value is parsed only when one is passed; otherwise the element keeps its own default
        // value.
        if (value != null)
            element.SetValue(value);
        return element;
    }

    public static DigitalIoElement DriveInput()
    {
        var input = Element<DigitalIoElement>("DI1", labelHeader: "Start", labelContent: "button");
        // These ids come from public constants so tests can refer to the same numbers.
        input.IoElementIdentifier = DriveInputId;
        input.ParameterAddress = DriveInputAddress;
        input.ParameterAddressType = 1;
        input.PinInitValue = 7;
        return input;
    }

    public static T Parameter<T>(uint address) where T : BaseIoElement, new()
    {
        // The name is "P" plus the decimal address, so `Parameter<T>(0x00030004)` is named
        // "P196612".
        var parameter = Element<T>("P" + address);
        parameter.ParameterAddress = address;
        parameter.ParameterAddressType = 1;
        return parameter;
    }

    /// <summary>
    /// A boolean block (drive input, inverted boolean constant) whose output feeds a numeric block
    /// (numeric constant, parameter, the inverted connection) with a parameter diagram output.
    /// </summary>
    public static DiagramHost TwoBlocks(DiagramHost host = null, uint firstExecutionId = 1)
    {
        // Passing a host lets a sequence state's own DiagramHost be filled instead of a new one.
        host ??= new DiagramHost();
        var constant = Element<ConstantBooleanIoElement>("C1", "False");
        // The stored value stays "False" and only the inverter selection changes; `First` throws
        // if no Inverted item exists.
        constant.ValueInverter.SelectedItem = constant.ValueInverter.InverterItems.First(x => x.ValueType == ValueInverterType.Inverted);
        // The two blocks take `firstExecutionId` and the next id: 1 and 2 by default, 4 and 5 when
        // called with 4.
        var first = Block(BlockType.Boolean, 10, firstExecutionId,
            Input<DigitalInputPlaceholder>(DriveInput()),
            Input<DigitalInputPlaceholder>(constant));
        // Left without an element so it can serve as the connection's input end.
        var connected = Input<DigitalInputPlaceholder>();
        var second = Block(BlockType.Numeric, 20, firstExecutionId + 1,
            Input<AnalogInputPlaceholder>(Element<ConstantNumericIoElement>("C2", "-2.5", "Speed", "rpm")),
            Input<AnalogInputPlaceholder>(Parameter<ParameterNumericIoElement>(ParameterAddress)),
            connected);
        // `Parameter` takes no labels, so the output's header and content are set afterwards.
        var output = Parameter<ParameterNumericDiagramOutput>(OutputParameterAddress);
        output.LabelHeader = "Out";
        output.LabelContent = "torque";
        second.AddDiagramOutput(output);
        // Both blocks are in Items before `AddConnection` links the first block's output
        // placeholder to the second block's empty third input.
        host.Items.Add(first);
        host.Items.Add(second);
        host.AddConnection(first.OutputPlaceholder, connected);
        // After the connection, the placeholder holds a boolean element (the cast throws
        // otherwise), and that element's inverter is set to Inverted.
        var inverter = ((BooleanIoElement)connected.IoElement).ValueInverter;
        inverter.SelectedItem = inverter.InverterItems.First(x => x.ValueType == ValueInverterType.Inverted);
        return host;
    }
}

/// <summary>
/// Sequence programs built with the editor stand-ins.
/// </summary>
internal static class Sequences
{
    /// <summary>
    /// A base program and two states; the first state's block switches to the second state.
    /// </summary>
    public static SequenceHost BaseProgramAndTwoStates()
    {
        // The base state has Order 0, and its host gets the two linked blocks with execution ids 1
        // and 2.
        var host = new SequenceHost { BaseProgramSequenceState = new SequenceStateElement { DisplayName = "Base", Order = 0 } };
        Diagrams.TwoBlocks(host.BaseProgramSequenceState.DiagramHost);

        var first = new SequenceStateElement { DisplayName = "Filling", Order = 1, X = 100, Y = 50 };
        // Filling's single block takes execution id 3, between the base program's 1–2 and
        // Draining's 4–5.
        var block = Diagrams.Block(BlockType.Boolean, 10, 3, Diagrams.Input<DigitalInputPlaceholder>(Diagrams.DriveInput()));
        // The transition output's Order 2 equals Draining's Order, which the state round trip
        // checks again after restore.
        block.AddStateTransitionOutput(new StateTransitionDiagramOutput { Order = 2 });
        first.DiagramHost.Items.Add(block);

        var second = new SequenceStateElement { DisplayName = "Draining", Order = 2, X = 300, Y = 50 };
        Diagrams.TwoBlocks(second.DiagramHost, 4);

        host.Items.Add(first);
        host.Items.Add(second);
        // The state connection runs from Filling to Draining, matching the transition output on
        // Filling's block.
        host.Items.Add(new SequenceHostConnectionElement(host.ConnectionFactory, first, second));
        // Draining is left active; the restore test rebuilds its host with the same active state.
        host.ActiveSequenceState = second;
        return host;
    }
}
