/*
 * Round-trips the shared sequence program through DiagramStateProvider. The test adds routing
 * data, a stand-alone element and output positions that the builders don't set. It restores into
 * new elements with a fresh connection factory and compares ids, values, links and points with the
 * original. It then captures the rebuilt host again and compares XML with ids and arrow points
 * stripped. A second test changes a captured block type and expects the restore to fail with a
 * fixed message.
 */
using StringWriter = System.IO.StringWriter;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.Io.StateProvider;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using Xunit;
using static Dravevio.NextGenAP.Controls.Abstract.Primitives.ValueInverter;

public class StateTests
{
    [Fact]
    public void CapturesASequenceProgramAndRestoresIt()
    {
        var original = Sequences.BaseProgramAndTwoStates();
        var baseHost = original.BaseProgramSequenceState.DiagramHost;
        var connection = baseHost.Items.OfType<DiagramHostConnectionElement>().Single();
        // Path, crossing and factory points are set by hand, since building the diagram leaves
        // them empty and the round trip should carry them.
        connection.Path = new Path { IsFound = true };
        connection.Path.AllPoints.Add(new Point(1, 2));
        connection.Path.PathPoints.Add(new Point(3, 4));
        connection.Path.MergedPoints.Add(new Point(5, 6));
        connection.CrossingInfos.Add(new Point(7, 8), BaseConnectionElement.CrossingStatus.Vertical);
        baseHost.ConnectionFactory.CrossingPoints.Add(new Point(9, 10));
        original.ConnectionFactory.ArrowPositions.Add(new Point(11, 12));
        // Added straight to Draining's host items, outside any block, so the restore must return
        // it through `GetStandAloneIoElements`.
        var standAlone = Diagrams.Element<ParameterBooleanIoElement>("P1", labelHeader: "Alone");
        original.Items.OfType<SequenceStateElement>().Last().DiagramHost.Items.Add(standAlone);
        // The last block in the base program is the numeric one. Its diagram output placeholder
        // and element get different X values, so the check can tell which X was restored (the
        // element's 40).
        var originalOutput = (BaseBlockIoElement)baseHost.Items.OfType<BlockElement>().Last().OutputPlaceholder.IoElement;
        originalOutput.DiagramOutputPlaceholder.X = 30;
        originalOutput.DiagramOutputPlaceholder.IoElement.X = 40;
        var provider = new DiagramStateProvider();

        var state = provider.GetSequenceHostState(original);
        var factory = new BaseConnectionFactory();
        // Arrow positions go into the factory passed here, not into a host, which is why the check
        // reads `factory.ArrowPositions`.
        provider.RestoreFromState(state, out var states, out var baseState, factory, out var connections);

        var restoredBase = (SequenceStateElement)baseState;
        Assert.Equal((original.BaseProgramSequenceState.Id, "Base"), (restoredBase.Id, restoredBase.DisplayName));
        var blocks = restoredBase.DiagramHost.Items.OfType<BlockElement>().ToList();
        var originalBlocks = baseHost.Items.OfType<BlockElement>().ToList();
        // Ids must survive the restore, not be regenerated, along with block identifiers,
        // execution ids, types and X positions.
        Assert.Equal(originalBlocks.Select(x => (x.Id, x.BlockIdentifier, x.ExecutionId, x.BlockType, x.X)), blocks.Select(x => (x.Id, x.BlockIdentifier, x.ExecutionId, x.BlockType, x.X)));
        Assert.Equal(originalBlocks[1].InputPlaceholders.Select(x => (x.Id, x.GetType(), x.IoElement.Id, x.IoElement.GetType())),
            blocks[1].InputPlaceholders.Select(x => (x.Id, x.GetType(), x.IoElement.Id, x.IoElement.GetType())));
        // The constant keeps "False" with an Inverted selection, showing that value and inverter
        // are restored separately.
        var constant = (ConstantBooleanIoElement)blocks[0].InputPlaceholders[1].IoElement;
        Assert.Equal(("False", ValueInverterType.Inverted), (constant.GetStringValue(), constant.ValueInverter.SelectedItem.ValueType));
        var numeric = blocks[1].InputPlaceholders[0].IoElement;
        Assert.Equal(("-2.5", "Speed", "rpm"), (numeric.GetStringValue(), numeric.LabelHeader, numeric.LabelContent));
        Assert.Equal(Diagrams.ParameterAddress, blocks[1].InputPlaceholders[1].IoElement.ParameterAddress);
        var output = (ParameterNumericDiagramOutput)((BaseBlockIoElement)blocks[1].OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement;
        Assert.Equal((Diagrams.OutputParameterAddress, "Out", "torque", 40.0), (output.ParameterAddress, output.LabelHeader, output.LabelContent, output.X));

        var restoredConnection = restoredBase.DiagramHost.Items.OfType<DiagramHostConnectionElement>().Single();
        // The connection's ends must be the restored blocks' own placeholders, so it is relinked
        // rather than copied.
        Assert.Equal((blocks[0].OutputPlaceholder, blocks[1].InputPlaceholders[2]), (restoredConnection.OutputElement, restoredConnection.InputElement));
        // Only IsFound, the single PathPoint and one crossing entry are compared, not the other
        // point lists.
        Assert.Equal((true, new Point(3, 4), BaseConnectionElement.CrossingStatus.Vertical),
            (restoredConnection.Path.IsFound, restoredConnection.Path.PathPoints.Single(), restoredConnection.CrossingInfos[new Point(7, 8)]));
        Assert.Equal(new Point(9, 10), restoredBase.DiagramHost.ConnectionFactory.CrossingPoints.Single());

        var restoredStates = states.Cast<SequenceStateElement>().ToList();
        var originalStates = original.Items.OfType<SequenceStateElement>().ToList();
        Assert.Equal(originalStates.Select(x => (x.Id, x.Order, x.DisplayName)), restoredStates.Select(x => (x.Id, x.Order, x.DisplayName)));
        // The restored transition output keeps Order 2, which equals Draining's Order.
        Assert.Equal(2, ((BaseBlockIoElement)restoredStates[0].DiagramHost.Items.OfType<BlockElement>().Single().OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement.Order);
        Assert.Equal((standAlone.Id, "Alone"), restoredStates[1].DiagramHost.GetStandAloneIoElements().Select(x => (x.Id, x.LabelHeader)).Single());
        Assert.Equal((restoredStates[0], restoredStates[1]), (connections.Single().OutputElement, connections.Single().InputElement));
        Assert.Equal(new Point(11, 12), factory.ArrowPositions.Single());

        // A host is rebuilt from the restored pieces so that capturing it again can be compared
        // with the first capture.
        var restored = new SequenceHost { BaseProgramSequenceState = restoredBase, ActiveSequenceState = restoredStates[1] };
        restored.Items.AddRange(restoredStates);
        restored.Items.AddRange(connections);
        // `Xml` modifies `state` in place, clearing fields that a restore recreates, before both
        // captures are serialized.
        Assert.Equal(Xml(state), Xml(provider.GetSequenceHostState(restored)));
    }

    [Fact]
    public void RefusesAStateWithAnUnknownBlockType()
    {
        var provider = new DiagramStateProvider();
        var state = provider.GetSequenceHostState(Sequences.BaseProgramAndTwoStates());
        // Only the first state's first block gets a type name the provider can't create.
        state.SequenceProgramStateElements[0].DiagramHostState.Blocks[0].Type = "Unknown.Block";

        // `Assert.Throws` requires exactly `System.Exception`; a derived exception type would fail
        // the test.
        var error = Assert.Throws<System.Exception>(() => provider.RestoreFromState(state, out _, out _, new BaseConnectionFactory(), out _));
        Assert.Equal("Block Type: Unknown.Block could not be created.", error.Message);
    }

    /// <summary>
    /// The state as XML, without what a restore creates anew: the host's and the connections' ids and the host's points.
    /// </summary>
    private static string Xml(SequenceHostState state)
    {
        // The state passed in is changed, not copied; the host id is cleared, and the arrow point
        // list is cleared just below.
        state.Id = null;
        state.ArrowPositions.Clear();
        // Connection ids are cleared at the host level and inside the base program's and every
        // state's diagram host.
        foreach (var connection in state.Connections.Concat(new[] { state.BaseProgramStateElement }.Concat(state.SequenceProgramStateElements).SelectMany(x => x.DiagramHostState.Connections)))
            connection.Id = null;
        var writer = new StringWriter();
        // The whole state is serialized with `XmlSerializer`, so any differing property left in it
        // makes the two strings unequal.
        new XmlSerializer(typeof(SequenceHostState)).Serialize(writer, state);
        return writer.ToString();
    }
}
