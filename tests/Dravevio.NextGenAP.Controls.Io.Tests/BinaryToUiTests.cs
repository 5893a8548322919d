/*
 * Checks that a sequence program written by ProgramBinaryGenerator and read back by
 * ProgramBinaryParser maps into SequenceStateElement objects. MapperWithTemplates puts the block
 * templates, IO templates and the parser's data and comment sections into a Mapper's Properties.
 * Each SequenceStateContainer is then mapped into its own new state through that one mapper. The
 * first test follows the states, blocks, inputs, connection and diagram outputs that come out; the
 * second takes away the data section or the block templates and expects the mapping to throw.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.BinaryToUi;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.Converters;
using Xunit;
using static Dravevio.NextGenAP.Controls.Abstract.Primitives.ValueInverter;
using Keys = Dravevio.NextGenAP.Core.Converters.MappingResolver<Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection.SequenceStateContainer, Dravevio.NextGenAP.Controls.SequenceElements.SequenceStateElement>;

public class BinaryToUiTests
{
    /// <summary>
    /// Block, input and diagram output templates as BlockDefinitionFileBlockFactory makes them.
    /// </summary>
    private static Mapper<SequenceStateContainer, SequenceStateElement> MapperWithTemplates(ProgramBinaryParser parser)
    {
        // Read blocks are matched to these templates by BlockIdentifier: the refusal test empties
        // the collection and gets an error naming block 10. The placeholder order set here (two
        // digital inputs; then analog, analog, digital) is the order the assertions index into.
        var boolean = new BlockElement(BlockType.Boolean) { BlockIdentifier = 10 };
        boolean.InputPlaceholders.Add(new DigitalInputPlaceholder());
        boolean.InputPlaceholders.Add(new DigitalInputPlaceholder());
        var numeric = new BlockElement(BlockType.Numeric) { BlockIdentifier = 20 };
        numeric.InputPlaceholders.Add(new AnalogInputPlaceholder());
        numeric.InputPlaceholders.Add(new AnalogInputPlaceholder());
        numeric.InputPlaceholders.Add(new DigitalInputPlaceholder());
        // Only the drive input template is given an IoElementIdentifier, Diagrams.DriveInputId.
        // The first input of the mapped block 10 is expected to come out as a DigitalIoElement.
        var inputs = new List<BaseBlockIoElement>
        {
            new DigitalIoElement("Start", "DI1") { IoElementIdentifier = Diagrams.DriveInputId },
            new ConstantNumericIoElement("SU_IN_16", "Block status"),
            new ConstantBooleanIoElement("SU_BOOL_1", "Param"),
            new ParameterNumericIoElement("Status", "Block status"),
            new ParameterBooleanIoElement("SU_BOOL_PARAM", "Param")
        };
        var outputs = new List<BaseDiagramOutputElement>
        {
            new DigitalDiagramOutput("Relay", "DO1") { IoElementIdentifier = 101 },
            new ParameterNumericDiagramOutput("Status", "Block status"),
            new ParameterBooleanDiagramOutput("Status", "Param")
        };
        // Keys is the alias for MappingResolver's key constants, so these are the names a resolver
        // finds in the Properties it is handed.
        var mapper = new Mapper<SequenceStateContainer, SequenceStateElement>();
        mapper.Properties.Add(Keys.BlockElementCollectionKey, new[] { boolean, numeric });
        mapper.Properties.Add(BlockFactoryConstants.InputIoElementTemplatesName, inputs);
        mapper.Properties.Add(Keys.DiagramOutputDataSectionKey, outputs);
        mapper.Properties.Add(Keys.DataSectionKey, parser.DataSection);
        mapper.Properties.Add(Keys.CommentSectionKey, parser.CommentSection);
        mapper.Properties.Add(Keys.TargetPlcProtocolTypeKey, null);
        return mapper;
    }

    [Fact]
    public void TurnsTheStatesOfAReadSequenceProgramIntoEditorElements()
    {
        var generator = new ProgramBinaryGenerator();
        // Engine version 2 is set before writing; the refusal test below writes with the
        // generator's default instead.
        generator.ProgramInfo.EngineVersion = 0x02000000;
        var parser = new ProgramBinaryParser();
        // The program is written and parsed again, so the mapping starts from parsed containers,
        // as it would when the program is read from a file.
        parser.ReadStream(new MemoryStream(generator.WriteToBinaryArray(Sequences.BaseProgramAndTwoStates())));
        var mapper = MapperWithTemplates(parser);

        // Each container is mapped into a fresh SequenceStateElement passed by ref; both states
        // share the same mapper and Properties.
        var states = parser.ProgramSection.SequenceStateContainers.Select(container =>
        {
            var state = new SequenceStateElement();
            mapper.Map(container, ref state);
            return state;
        }).ToList();

        // States keep their Order and DisplayName in container order: 1 Filling, then 2 Draining.
        Assert.Equal(new[] { (1, "Filling"), (2, "Draining") }, states.Select(x => (x.Order, x.DisplayName)));
        // The single block of state 1 has an output whose IO element holds a diagram output
        // placeholder. That placeholder's element must be a StateTransitionDiagramOutput whose
        // Order, 2, is the Order of the Draining state.
        var transition = ((BaseBlockIoElement)states[0].DiagramHost.Items.OfType<BlockElement>().Single().OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement;
        Assert.Equal(2, Assert.IsType<StateTransitionDiagramOutput>(transition).Order);

        var blocks = states[1].DiagramHost.Items.OfType<BlockElement>().ToList();
        // Blocks 10 and 20 keep execution ids 4 and 5 and the positions (40, 80) and (50, 100).
        Assert.Equal(new[] { (10u, 4u, 40.0, 80.0), (20u, 5u, 50.0, 100.0) }, blocks.Select(x => (x.BlockIdentifier, x.ExecutionId, x.X, x.Y)));
        var driveInput = Assert.IsType<DigitalIoElement>(blocks[0].InputPlaceholders[0].IoElement);
        // The label comes out split into header and content, the two halves of a comment text in
        // the form "Start|button" that DiagramBinaryTests reads from the comment section.
        Assert.Equal(("Start", "button"), (driveInput.LabelHeader, driveInput.LabelContent));
        var constant = Assert.IsType<ConstantBooleanIoElement>(blocks[0].InputPlaceholders[1].IoElement);
        // The inversion is kept on the inverter and not in the value: the constant reads 0.0 while
        // its selected item is Inverted.
        Assert.Equal((0.0, ValueInverterType.Inverted), (constant.GetValue(), constant.ValueInverter.SelectedItem.ValueType));
        var numeric = Assert.IsType<ConstantNumericIoElement>(blocks[1].InputPlaceholders[0].IoElement);
        // -2.5 is the value of a constant stored as the integer -25 with one decimal, the form
        // ConstantOf decodes in DiagramBinaryTests.
        Assert.Equal((-2.5, "Speed", "rpm"), (numeric.GetValue(), numeric.LabelHeader, numeric.LabelContent));
        var parameter = Assert.IsType<ParameterNumericIoElement>(blocks[1].InputPlaceholders[1].IoElement);
        Assert.Equal((Diagrams.ParameterAddress, 1u, "3.4"), (parameter.ParameterAddress, parameter.ParameterAddressType, parameter.ShortName));
        // This third input of block 20 is the one the connection below feeds from block 10. It
        // comes out as a BooleanIoElement whose inverter is Inverted.
        Assert.Equal(ValueInverterType.Inverted, Assert.IsType<BooleanIoElement>(blocks[1].InputPlaceholders[2].IoElement).ValueInverter.SelectedItem.ValueType);

        var connection = states[1].DiagramHost.Items.OfType<DiagramHostConnectionElement>().Single();
        // The single connection must run from block 10's output placeholder to block 20's third
        // input placeholder.
        Assert.Equal((blocks[0].OutputPlaceholder, blocks[1].InputPlaceholders[2]), (connection.OutputElement, connection.InputElement));
        // Block 20's output holds a ParameterNumericDiagramOutput whose address and labels "Out"
        // and "torque" come back from the program.
        var output = Assert.IsType<ParameterNumericDiagramOutput>(((BaseBlockIoElement)blocks[1].OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement);
        Assert.Equal((Diagrams.OutputParameterAddress, "Out", "torque"), (output.ParameterAddress, output.LabelHeader, output.LabelContent));
    }

    [Fact]
    public void RefusesBlocksWithoutTemplateAndInputsWithoutDataSection()
    {
        var parser = new ProgramBinaryParser();
        parser.ReadStream(new MemoryStream(new ProgramBinaryGenerator().WriteToBinaryArray(Sequences.BaseProgramAndTwoStates())));
        // Container 1 is the Draining state, which holds blocks 10 and 20.
        var container = parser.ProgramSection.SequenceStateContainers[1];
        var state = new SequenceStateElement();

        var mapper = MapperWithTemplates(parser);
        // Assert.Throws checks the exact type, so the error for a missing data section must be a
        // plain System.Exception.
        mapper.Properties[Keys.DataSectionKey] = null;
        Assert.Equal("Data section not found", Assert.Throws<System.Exception>(() => mapper.Map(container, ref state)).Message);

        // A fresh mapper is built so that the data section is back and only the block templates
        // are missing.
        mapper = MapperWithTemplates(parser);
        mapper.Properties[Keys.BlockElementCollectionKey] = new BlockElement[0];
        // With no templates at all, the first block, identifier 10, is the one reported.
        Assert.Equal("BlockId 10 could not be found", Assert.Throws<System.ArgumentException>(() => mapper.Map(container, ref state)).Message);
    }
}
