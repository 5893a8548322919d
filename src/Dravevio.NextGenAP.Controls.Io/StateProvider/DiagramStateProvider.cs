/*
 * Converts a sequence host, and the diagram hosts nested in its sequence state elements, into
 * plain state objects, and rebuilds those elements from such objects. Saving walks down from the
 * sequence host to each sequence state element, then to its diagram host, blocks, io placeholders,
 * io elements and diagram output placeholders. Ids are written as strings and concrete types by
 * their full name, and connection paths and the connection factories' crossing points and arrow
 * positions are copied as point lists. Restoring goes the other way: it creates each element by
 * reflection from its stored type name and reapplies its saved Guid so connections can find their
 * endpoints by id. Inside a diagram host, blocks are restored before connections, because
 * connections look up their endpoint placeholders in that host.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using static Dravevio.NextGenAP.Controls.Abstract.Primitives.ExtensionHandle;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IoGroups;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Controls.SequenceElements;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Core.Io;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using System.Windows;
using Dravevio.NextGenAP.Controls.Models;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider
{
    /// <summary>
    /// Contains methods for restoring a diagram from state
    /// </summary>
    public class DiagramStateProvider : StateProvider<SequenceHost, SequenceHostState>
    {
        #region Methods

        /// <summary>
        /// Gets the state of the diagram host.
        /// </summary>
        /// <param name="sequenceHost">The sequence host.</param>
        public override SequenceHostState GetSequenceHostState(SequenceHost sequenceHost)
        {
            // Builds a fresh state object on each call; nothing is kept between calls.
            var hostState = new SequenceHostState();
            // Only items that are SequenceStateElement are saved as program states; connections
            // are collected separately below.
            var sequenceStateElements = sequenceHost.Items.OfType<SequenceStateElement>().ToList();

            // The base program element is optional; when absent BaseProgramStateElement stays
            // unset and RestoreFromState returns a null base program state.
            if (sequenceHost.BaseProgramSequenceState != null)
            {
                // The cast requires the base program state to be a SequenceStateElement; anything
                // else throws InvalidCastException.
                hostState.BaseProgramStateElement = GetSeqStateElementState((SequenceStateElement)sequenceHost.BaseProgramSequenceState);
            }

            // Stores the value SequenceHost computes for the active sequence state;
            // RestoreFromState below does not read this field back.
            hostState.OrderOfActiveState = SequenceHost.GetOrderOfActiveSequenceState(sequenceHost);

            hostState.Id = sequenceHost.Id.ToString();

            foreach (var sequenceStateElement in sequenceStateElements)
            {
                // Each element's whole diagram host is serialized inside its entry through
                // GetSeqStateElementState.
                hostState.SequenceProgramStateElements.Add(GetSeqStateElementState(sequenceStateElement));
            }

            // Sequence-level connections are stored by endpoint id; on restore
            // GetConnectionElement resolves these ids against the restored program elements.
            foreach (var baseConnectionElement in sequenceHost.Items.OfType<BaseConnectionElement>())
            {
                hostState.Connections.Add(GetConnectionState(baseConnectionElement));
            }

            // The connection factory must be a BaseConnectionFactory, because crossing points and
            // arrow positions are only read through that type; otherwise the cast throws. Each
            // point is copied as a plain X/Y pair.
            foreach (var crossingPoint in ((BaseConnectionFactory)sequenceHost.ConnectionFactory).CrossingPoints)
            {
                var pointState = new PointState();
                pointState.X = crossingPoint.X;
                pointState.Y = crossingPoint.Y;
                hostState.CrossingPoints.Add(pointState);
            }

            // Arrow positions are copied the same way into their own list; restore feeds them back
            // through AddArrowPoint.
            foreach (var crossingPoint in ((BaseConnectionFactory)sequenceHost.ConnectionFactory).ArrowPositions)
            {
                var pointState = new PointState();
                pointState.X = crossingPoint.X;
                pointState.Y = crossingPoint.Y;
                hostState.ArrowPositions.Add(pointState);
            }

            return hostState;
        }

        /// <summary>
        /// Gets the diagram host state.
        /// </summary>
        /// <param name="diagramHost">The diagram host.</param>
        public DiagramHostState GetDiagramHostState(DiagramHost diagramHost)
        {
            // Saves one diagram host: the connection factory's points, stand-alone io elements,
            // blocks and connections.
            var hostState = new DiagramHostState();

            // The factory's crossing points go to CrossingPoints and its arrow positions go to
            // ArrowPositions. RestoreDiagramHost reads both back into the new host's factory.
            foreach (var arrowPosition in ((BaseConnectionFactory)diagramHost.ConnectionFactory).CrossingPoints)
            {
                var pointState = new PointState();
                pointState.X = arrowPosition.X;
                pointState.Y = arrowPosition.Y;
                hostState.CrossingPoints.Add(pointState);
            }

            foreach (var crossingPoint in ((BaseConnectionFactory)diagramHost.ConnectionFactory).ArrowPositions)
            {
                var pointState = new PointState();
                pointState.X = crossingPoint.X;
                pointState.Y = crossingPoint.Y;
                hostState.ArrowPositions.Add(pointState);
            }

            // Stand-alone io elements belong to no block placeholder; on restore they are
            // recreated through AddIoElement with a null placeholder and added directly to the
            // host items.
            foreach (var baseBlockIoElement in diagramHost.GetStandAloneIoElements())
            {
                hostState.StandAloneInputStates.Add(GetIoState(baseBlockIoElement));
            }

            // Blocks are written sorted by Order, and restore adds them to the host in list order,
            // so a reloaded host holds its blocks in ascending Order.
            foreach (var block in diagramHost.Items.OfType<BlockElement>().OrderBy(x => x.Order))
            {
                hostState.Blocks.Add(GetBlockState(block));
            }

            // Connections are written after blocks. On restore they also come after blocks,
            // because their endpoint placeholders are looked up in the host.
            foreach (var connection in diagramHost.Items.OfType<BaseConnectionElement>())
            {
                hostState.Connections.Add(GetConnectionState(connection));
            }

            return hostState;
        }

        /// <summary>
        /// Gets the state of the sequence state element.
        /// </summary>
        /// <param name="seqState">The sequence state.</param>
        SequenceStateElementState GetSeqStateElementState(SequenceStateElement seqState)
        {
            // Type stores the runtime type's full name from ToString so GetSequenceState can
            // recreate the same concrete class; the nested diagram host is saved recursively here.
            var seqStateState = new SequenceStateElementState
            {
                Id = seqState.Id.ToString(),
                DisplayName = seqState.DisplayName,
                Order = seqState.Order,
                Type = seqState.GetType().ToString(),
                X = seqState.X,
                Y = seqState.Y,
                DiagramHostState = GetDiagramHostState(seqState.DiagramHost)
            };

            return seqStateState;
        }

        /// <summary>
        /// Gets the state of the block.
        /// </summary>
        /// <param name="block">The block element.</param>
        BlockState GetBlockState(BlockElement block)
        {
            // BlockType is saved, but AddBlockState uses it only to choose the kind of default
            // output placeholder; it is not assigned back to the block there.
            var blockState = new BlockState
            {
                Id = block.Id.ToString(),
                BlockIdentifier = block.BlockIdentifier,
                Order = block.Order,
                ExecutionId = block.ExecutionId,
                DisplayName = block.DisplayName,
                ShortName = block.ShortName,
                Type = block.GetType().ToString(),
                X = block.X,
                Y = block.Y,
                IsExtendable = block.IsExtendable,
                MaxVisibleInputCount = block.MaxVisibleInputCount,
                MinVisibleInputCount = block.MinVisibleInputCount,
                BlockType = block.BlockType
            };

            // The order matters: inputs first, then the main output, then additional outputs.
            // AddIoPlaceholder treats the first output-type placeholder it meets as the main
            // output, so [in, in, out, extra out] restores the third entry as OutputPlaceholder
            // and the fourth through AddAdditionalOutput.
            var allInputs = new List<BlockIoPlaceholder>();
            allInputs.AddRange(block.InputPlaceholders);
            allInputs.Add(block.OutputPlaceholder);
            allInputs.AddRange(block.GetAdditionalOutputs());


            // add all additive input groups
            foreach (var additiveInputGroup in block.ExtensionHandle.AdditiveInputGroups)
            {
                // Each group becomes an InputGroupState that lists its inputs by name and by the
                // integer value of their type enum; AddBlockState casts that integer back to
                // AdditiveInput.InputType.
                var extensionHandleState = new BlockState.InputGroupState();

                foreach (var additiveInput in additiveInputGroup.Inputs)
                {
                    var inputState = new BlockState.InputState
                    {
                        Name = additiveInput.Name,
                        Type = (int)additiveInput.Type
                    };
                    extensionHandleState.Inputs.Add(inputState);
                }

                blockState.AdditiveInputGroups.Add(extensionHandleState);
            }

            // The extension handle's cursor values are copied unchanged; AddBlockState writes them
            // back to the handle after rebuilding its groups.
            blockState.NextAdditiveInputGroup = block.ExtensionHandle.NextAdditiveInputGroup;
            blockState.NextAdditiveInputInOnlyInputGroup = block.ExtensionHandle.NextAdditiveInputInOnlyInputGroup;
            blockState.DestinationIndexForNextAdditiveInputGroup =
                block.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup;

            
            // Input and output placeholders share the one PlaseholderStates list; on restore, each
            // placeholder's own Type property sorts it back into inputs or outputs.
            foreach (var blockIoPlaceholder in allInputs)
            {
                AddIoPlaceholderState(blockIoPlaceholder, blockState);
            }

            return blockState;
        }

        /// <summary>
        /// Gets the state of the connection.
        /// </summary>
        /// <param name="connection">The connection element.</param>
        ConnectionState GetConnectionState(BaseConnectionElement connection)
        {
            // Endpoints are stored by the Id of the output and input elements; both elements must
            // be non-null, or reading Id throws NullReferenceException.
            var conState = new ConnectionState
            {
                Id = connection.Id.ToString(),
                OutputElement = connection.OutputElement.Id.ToString(),
                InputElement = connection.InputElement.Id.ToString()
            };

            // Without a path the point lists stay empty and IsFound keeps its default;
            // AddConnection still gives the restored connection a new, empty Path.
            if (connection.Path != null)
            {
                conState.IsFound = connection.Path.IsFound;

                // All three point lists are copied in order into PointState entries through
                // GetConnectionPoint.
                connection.Path.AllPoints.ForEach(x => conState.AllPoints.Add(GetConnectionPoint(x.X, x.Y)));
                connection.Path.PathPoints.ForEach(x => conState.PathPoints.Add(GetConnectionPoint(x.X, x.Y)));
                connection.Path.MergedPoints.ForEach(x => conState.MergedPoints.Add(GetConnectionPoint(x.X, x.Y)));
            }

            // Each crossing info pairs a point (Key) with a crossing status (Value); the status is
            // stored as its integer value and cast back to BaseConnectionElement.CrossingStatus in
            // AddConnection.
            foreach (var crossingInfo in connection.CrossingInfos)
            {
                var cInfo = new CrossingInfoState();
                cInfo.Directions = (int)crossingInfo.Value;
                cInfo.Point.X = crossingInfo.Key.X;
                cInfo.Point.Y = crossingInfo.Key.Y;
                conState.CrossingInfos.Add(cInfo);
            }

            return conState;
        }


        /// <summary>
        /// Wraps a coordinate pair in a new PointState.
        /// </summary>
        PointState GetConnectionPoint(double x, double y)
        {
            var p= new PointState();
            p.X = x;
            p.Y = y;
            return p;
        }


        /// <summary>
        /// Records the placeholder's concrete type, its IoGroup's type and name, its id and its
        /// position; the io element, when present, is nested as IoElementState.
        /// </summary>
        void AddIoPlaceholderState(BlockIoPlaceholder ioPlaceHolder, BlockState state)
        {
            IoPlaceholderState placeholderState;
            placeholderState = new IoPlaceholderState
            {
                Type = ioPlaceHolder.GetType().ToString(),
                IoGroupType = ioPlaceHolder.IoGroup.GetType().ToString(),
                IoGroupName = ioPlaceHolder.IoGroup.IoGroupName,
                Id = ioPlaceHolder.Id.ToString(),
                X = ioPlaceHolder.X,
                Y = ioPlaceHolder.Y
            };

            // An empty placeholder leaves IoElementState null, and AddIoPlaceholder then skips
            // creating an io element.
            if (ioPlaceHolder.IoElement != null)
            {
                placeholderState.IoElementState = GetIoState(ioPlaceHolder.IoElement);
            }

            state.PlaseholderStates.Add(placeholderState);
        }



        /// <summary>
        /// Gets the state of the io.
        /// </summary>
        /// <param name="ioElement">The io element.</param>
        IoState GetIoState(BaseIoElement ioElement)
        {
            // Order is not written here; only io elements saved through AddDiagramIoState carry
            // it.
            var ioState = new IoState
            {
                DisplayName = ioElement.DisplayName,
                ShortName = ioElement.ShortName,
                Id = ioElement.Id.ToString(),
                Type = ioElement.GetType().ToString(),
                X = ioElement.X,
                Y = ioElement.Y,
                IoElementIdentifier = ioElement.IoElementIdentifier,
                ParameterAddressType = ioElement.ParameterAddressType,
                ParameterAddress = ioElement.ParameterAddress,
                FormattedParameterAddress = ioElement.FormattedParameterAddress,
                PinInitValue = ioElement.PinInitValue
            };

            // A null value is not stored, so on restore SetValue is skipped and the new element
            // keeps its default value; any other value travels as the string from GetStringValue.
            if (ioElement.GetValue() != null)
            {
                ioState.Value = ioElement.GetStringValue();
            }

            // Only a BooleanIoElement with a ValueInverter records an inverter. The cast requires
            // the concrete ValueInverter type, and the selected item's ValueType is saved as an
            // integer.
            BooleanIoElement boolEl = ioElement as BooleanIoElement;

            if (boolEl?.ValueInverter != null)
            {
                ioState.ValueInverterType = (int)((ValueInverter)boolEl.ValueInverter).SelectedItem.ValueType;
            }

            ioState.HasLabel = ioElement.HasLabel;

            // Whitespace-only label texts are not stored, and restore applies only non-whitespace
            // texts, so such labels come back with the new element's default text.
            if (!string.IsNullOrWhiteSpace(ioElement.LabelHeader))
            {
                ioState.LabelHeader = ioElement.LabelHeader;
            }

            if (!string.IsNullOrWhiteSpace(ioElement.LabelContent))
            {
                ioState.LabelContent = ioElement.LabelContent;
            }

            // This cast requires every io element passed here to be a BaseBlockIoElement; the
            // diagram output placeholder is saved only when one exists.
            if (((BaseBlockIoElement)ioElement).DiagramOutputPlaceholder != null)
            {
                AddDiagramPlaceholderState(ioElement, ioState);
            }

            return ioState;
        }

        /// <summary>
        /// Adds the state of the diagram output placeholder of the io element.
        /// </summary>
        /// <param name="ioElement">The io element.</param>
        /// <param name="ioState">The io state.</param>
        void AddDiagramPlaceholderState(BaseIoElement ioElement, IoState ioState)
        {
            // The diagram output placeholder is stored without IoGroup data;
            // RestoreDiagramPlaceholder restores only its type, id, position and element.
            var placeholder = ((BaseBlockIoElement)ioElement).DiagramOutputPlaceholder;

            var placeholderState = new IoPlaceholderState
            {
                Type = placeholder.GetType().ToString(),
                Id = placeholder.Id.ToString(),
                X = placeholder.X,
                Y = placeholder.Y
            };

            // When the placeholder holds an element, it is saved through AddDiagramIoState, which
            // also records Order.
            if (placeholder.IoElement != null)
            {
                AddDiagramIoState(placeholder.IoElement, placeholderState);
            }

            ioState.DiagramPlaceholderState = placeholderState;
        }

        /// <summary>
        /// Adds the state of the io element of a diagram output placeholder.
        /// </summary>
        /// <param name="ioElement">The io element.</param>
        /// <param name="placeholderState">The placeholder state.</param>
        void AddDiagramIoState(BaseIoElement ioElement, IoPlaceholderState placeholderState)
        {
            // A negative Order is clamped to zero before the cast to uint: an Order of -1 is saved
            // as 0, and an Order of 3 as 3. RestoreDiagramOutputElement casts it back to int.
            // Unlike GetIoState, no value inverter and no nested diagram placeholder are recorded.
            var ioState = new IoState
            {
                DisplayName = ioElement.DisplayName,
                ShortName = ioElement.ShortName,
                Id = ioElement.Id.ToString(),
                Type = ioElement.GetType().ToString(),
                IoElementIdentifier = ioElement.IoElementIdentifier,
                ParameterAddressType = ioElement.ParameterAddressType,
                ParameterAddress = ioElement.ParameterAddress,
                FormattedParameterAddress = ioElement.FormattedParameterAddress,
                PinInitValue = ioElement.PinInitValue,
                X = ioElement.X,
                Y = ioElement.Y,
                Order = (uint)(ioElement.Order >= 0 ? ioElement.Order : 0)
            };

            placeholderState.IoElementState = ioState;

            // Follows the same value and label rules as GetIoState: null values and
            // whitespace-only labels are not written.
            if (ioElement.GetValue() != null)
            {
                ioState.Value = ioElement.GetStringValue();
            }

            ioState.HasLabel = ioElement.HasLabel;

            if (!string.IsNullOrWhiteSpace(ioElement.LabelHeader))
            {
                ioState.LabelHeader = ioElement.LabelHeader;
            }

            if (!string.IsNullOrWhiteSpace(ioElement.LabelContent))
            {
                ioState.LabelContent = ioElement.LabelContent;
            }
        }
        #endregion
        #region Restore


        /// <summary>
        ///  Restores the diagram from state
        /// </summary>
        /// <param name="hostState">The host state.</param>
        /// <param name="sequenceProgramStates">The sequence program states.</param>
        /// <param name="baseProgramState">State of the base program.</param>
        /// <param name="connectionFactory"> The connection factory</param>
        public override void RestoreFromState(SequenceHostState hostState, out IEnumerable<IStateExtractable> sequenceProgramStates, out IStateExtractable baseProgramState, BaseConnectionFactory connectionFactory, out List<BaseConnectionElement> connections)
        {
            // A missing base program element yields a null base program state rather than an
            // exception.
            if (hostState.BaseProgramStateElement == null)
            {
                baseProgramState = null;
            }
            else
            {
                // The base program element is rebuilt like any other, but it is not added to the
                // list used below to resolve connection endpoints.
                baseProgramState = GetSequenceState(hostState.BaseProgramStateElement);
            }
            // Collects the restored sequence program elements; connection endpoints are matched
            // only against these.
            ObservableCollection<SequenceStateElement> sequenceProgramStates1 = new ObservableCollection<SequenceStateElement>();

            foreach (var seqStateState in hostState.SequenceProgramStateElements)
            {
                sequenceProgramStates1.Add(GetSequenceState(seqStateState));
            }

            // Connections are returned to the caller through the out list and are not added to any
            // host here.
            connections = new List<BaseConnectionElement>();
            foreach (var conState in hostState.Connections)
            {
                // Every element is restored before the first connection is built, so each endpoint
                // id can be searched in the full list; each call gets its own list copy.
                connections.Add(GetConnectionElement(sequenceProgramStates1.ToList(), conState, connectionFactory));
            }


            
            // Crossing points and arrow positions are appended to the supplied factory's lists;
            // nothing here clears those lists first.
            foreach (var crossingPoint in hostState.CrossingPoints)
            {
                AddPoint(connectionFactory, crossingPoint);
            }

            foreach (var crossingPoint in hostState.ArrowPositions)
            {
                AddArrowPoint(connectionFactory, crossingPoint);
            }

            // Select is deferred, but the elements are already built, so enumerating the result
            // only casts each one to IStateExtractable.
            sequenceProgramStates = sequenceProgramStates1
                                    .Select(x => (IStateExtractable)x);
        }


        /// <summary>
        /// initializates a <see cref="SequenceStateElement"/> from the <see cref="SequenceStateElementState"/>
        /// </summary>
        /// <param name="state">The state.</param>
        SequenceStateElement GetSequenceState(SequenceStateElementState state)
        {
            SequenceStateElement seqState;

            // Type.GetType resolves the saved full name and returns null for an unknown name. A
            // name without an assembly part is looked up only in the calling assembly and the core
            // library.
            var type = Type.GetType(state.Type);

            if (type == null)
            {
                throw new Exception($"Type: {state.Type} could not be created.");
            }

            // Activator.CreateInstance needs the concrete type to have a public parameterless
            // constructor; the cast throws if the type is not a SequenceStateElement.
            seqState = (SequenceStateElement)Activator.CreateInstance(type);

            // The saved id is reapplied so connections that refer to this element by Guid can find
            // it; a malformed id string makes new Guid throw FormatException.
            if (state.Id != null)
            {
                seqState.SetId(new Guid(state.Id));
            }
            else
            {
                throw new Exception("The id of the seqstatelement was null");
            }

            seqState.DisplayName = state.DisplayName;
            seqState.Order = state.Order;

            seqState.X = state.X;
            seqState.Y = state.Y;

            // The nested diagram host is rebuilt after the element's own fields are set.
            RestoreDiagramHost(state, seqState);

            return seqState;
        }


        /// <summary>
        /// Restores the diagram host of the sequence state element.
        /// </summary>
        /// <param name="sequenceStateElementState">The sequence state element state.</param>
        /// <param name="sequenceStateElement">The sequence state element.</param>
        void RestoreDiagramHost(SequenceStateElementState sequenceStateElementState, SequenceStateElement sequenceStateElement)
        {
            // Replaces any host the element already had with a new DiagramHost.
            sequenceStateElement.DiagramHost = new DiagramHost();

            // Blocks are added before connections, since SetConnectionState looks up each endpoint
            // placeholder by id in this host and throws when the lookup returns null.
            foreach (var blockState in sequenceStateElementState.DiagramHostState.Blocks)
            {
                AddBlockState(blockState, sequenceStateElement.DiagramHost);
            }

            foreach (var conState in sequenceStateElementState.DiagramHostState.Connections)
            {
                SetConnectionState(sequenceStateElement.DiagramHost, conState);
            }

            // Crossing points and arrow positions go into the new host's own connection factory,
            // which must be a BaseConnectionFactory.
            foreach (var crossingPoint in sequenceStateElementState.DiagramHostState.CrossingPoints)
            {
                AddPoint((BaseConnectionFactory)sequenceStateElement.DiagramHost.ConnectionFactory, crossingPoint);
            }

            foreach (var arrowPosition in sequenceStateElementState.DiagramHostState.ArrowPositions)
            {
                AddArrowPoint((BaseConnectionFactory)sequenceStateElement.DiagramHost.ConnectionFactory, arrowPosition);
            }

            // Stand-alone io elements are created last and with no placeholder; AddIoElement puts
            // each one into this element's diagram host items.
            foreach (var ioState in sequenceStateElementState.DiagramHostState.StandAloneInputStates)
            {
                AddIoElement(ioState, null, sequenceStateElement);
            }
        }


        void SetConnectionState(DiagramHost diagramHost, ConnectionState conState)
        {
            // Guid.Parse throws FormatException on a malformed id and ArgumentNullException on
            // null.
            var output = Guid.Parse(conState.OutputElement);
            var input = Guid.Parse(conState.InputElement);

            // The cast requires the found item to be a BlockIoPlaceholder; a placeholder that
            // cannot be found stops the whole restore with an Exception naming its Guid.
            BlockIoPlaceholder ioPlaceholder1 = (BlockIoPlaceholder)diagramHost.GetIoPlaceholder(output);

            while (ioPlaceholder1 == null)
            {
                throw new Exception($"Could not get ioPlaceholder with guid: {output}");
            }

            BlockIoPlaceholder ioPlaceholder2 = (BlockIoPlaceholder)diagramHost.GetIoPlaceholder(input);

            while (ioPlaceholder2 == null)
            {
                throw new Exception($"Could not get ioPlaceholder with guid: {input}");
            }

            // The new connection uses the host's factory; AddConnection copies the saved path
            // before the connection joins the host items.
            DiagramHostConnectionElement conEl = new DiagramHostConnectionElement((BaseConnectionFactory)diagramHost.ConnectionFactory, ioPlaceholder1, ioPlaceholder2);
            AddConnection(conEl, conState);
            diagramHost.Items.Add(conEl);
        }

        /// <summary>
        /// Shared by both connection kinds. The object parameters are cast, so anything other than
        /// a BaseConnectionElement and a ConnectionState throws InvalidCastException.
        /// </summary>
        static void AddConnection(object conEl, object state)
        {
            BaseConnectionElement newCon = (BaseConnectionElement) conEl;
            ConnectionState bPath = (ConnectionState) state;

            // A new Path is assigned before the points are copied, so the connection ends up with
            // exactly the saved IsFound flag and point lists.
            newCon.Path = new Path();
            newCon.Path.IsFound = bPath.IsFound;
            foreach (var allPoste in bPath.AllPoints)
                newCon.Path.AllPoints.Add(new Point(allPoste.X, allPoste.Y));

            foreach (var pathPoint in bPath.PathPoints)
                newCon.Path.PathPoints.Add(new Point(pathPoint.X, pathPoint.Y));

            foreach (var mergedPoint in bPath.MergedPoints)
                newCon.Path.MergedPoints.Add(new Point(mergedPoint.X, mergedPoint.Y));


            // Crossing infos are keyed by point, and each integer direction is cast back to
            // CrossingStatus.
            foreach (var cInfo in bPath.CrossingInfos)
            {
                newCon.CrossingInfos.Add(new Point(cInfo.Point.X, cInfo.Point.Y), (BaseConnectionElement.CrossingStatus) cInfo.Directions);
            }

        }


        /// <summary>
        /// Adds the point.
        /// </summary>
        /// <param name="connectionFactory">The connection factory.</param>
        /// <param name="crossingPoint">The crossing point to add.</param>
        void AddPoint(BaseConnectionFactory connectionFactory, PointState crossingPoint)
        {
            // Appends the point without checking for duplicates.
            connectionFactory.CrossingPoints.Add(new Point(crossingPoint.X, crossingPoint.Y));
        }


        /// <summary>
        /// Adds the arrow point.
        /// </summary>
        /// <param name="connectionFactory">The connection factory.</param>
        /// <param name="arrowPosition">The arrow position to add.</param>
        void AddArrowPoint(BaseConnectionFactory connectionFactory, PointState arrowPosition)
        {
            connectionFactory.ArrowPositions.Add(new Point(arrowPosition.X, arrowPosition.Y));
        }


        /// <summary>
        /// Builds one sequence-level connection from the restored program elements.
        /// </summary>
        BaseConnectionElement GetConnectionElement(List<SequenceStateElement> seqElements, ConnectionState conState,
                                                 BaseConnectionFactory connectionFactory)
        {
            // new Guid throws on a null or malformed id.
            var element1Guid = new Guid(conState.OutputElement);
            var element2Guid = new Guid(conState.InputElement);

            // FirstOrDefault returns null when no restored element has the id, and that null is
            // passed to the connection constructor as the endpoint.
            var element1 = seqElements.FirstOrDefault(x => x.Id == element1Guid);
            var element2 = seqElements.FirstOrDefault(x => x.Id == element2Guid);


            // The connection is created with the caller's factory, and AddConnection applies its
            // saved path.
            BaseConnectionElement conEl = new SequenceHostConnectionElement(connectionFactory, element1, element2);
            AddConnection(conEl, conState);

            return conEl;
        }


        /// <summary>
        /// initializates a <see cref="BlockElement"/> from the <see cref="BlockState"/>
        /// </summary>
        /// <param name="blockState">The block state.</param>
        /// <param name="diagramHost">The diagram host to which the block should be added.</param>
        void AddBlockState(BlockState blockState, DiagramHost diagramHost)
        {
            BlockElement el;

#pragma warning disable CC0031 // Check for null before calling a delegate
            // The same reflection rules as in GetSequenceState apply: the type must resolve from
            // the saved name and have a public parameterless constructor.
            var type = Type.GetType(blockState.Type);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (type == null)
            {
                throw new Exception($"Block Type: {blockState.Type} could not be created.");
            }

            // The instance is created before the id check, so a missing id throws only after
            // construction.
            el = (BlockElement)Activator.CreateInstance(type);

            if (blockState.Id == null)
            {
                throw new Exception("The block does not contain information for the block id.");
            }

            el.SetId(new Guid(blockState.Id));


            el.BlockIdentifier = blockState.BlockIdentifier;
            el.Order = blockState.Order;
            el.ExecutionId = blockState.ExecutionId;
            el.DisplayName = blockState.DisplayName;
            el.ShortName = blockState.ShortName;
            el.X = blockState.X;
            el.Y = blockState.Y;
            el.IsExtendable = blockState.IsExtendable;
            el.MaxVisibleInputCount = blockState.MaxVisibleInputCount;
            el.MinVisibleInputCount = blockState.MinVisibleInputCount;

            // Additive input groups are appended to whatever the new block's extension handle
            // already holds; each input type integer is cast back to AdditiveInput.InputType.
            foreach (var additiveInputGroup in blockState.AdditiveInputGroups)
            {
                var group = new AdditiveInputGroup();

                foreach (var gateInput in additiveInputGroup.Inputs)
                {
                    var input = new AdditiveInput();
                    input.Name = gateInput.Name;
                    input.Type = (AdditiveInput.InputType)gateInput.Type;
                    group.Inputs.Add(input);
                }

                el.ExtensionHandle.AdditiveInputGroups.Add(group);
            }

            // The cursor values are written after the groups are added, restoring the values
            // GetBlockState saved.
            el.ExtensionHandle.NextAdditiveInputGroup = blockState.NextAdditiveInputGroup;
            el.ExtensionHandle.NextAdditiveInputInOnlyInputGroup = blockState.NextAdditiveInputInOnlyInputGroup;
            el.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup =
                blockState.DestinationIndexForNextAdditiveInputGroup;

            // A default output placeholder is supplied only when the new block has none: a
            // non-default BlockType gets an AnalogInputPlaceholder and the default BlockType gets
            // a DigitalInputPlaceholder. The first saved output placeholder below replaces it, so
            // the default remains only when the state holds no output placeholder.
            if (el.OutputPlaceholder == null)
            {
                if (blockState.BlockType != default(BlockType))
                {
                    el.OutputPlaceholder = new AnalogInputPlaceholder();
                }
                else
                {
                    el.OutputPlaceholder = new DigitalInputPlaceholder();
                }
            }

            // Inputs are gathered in a new collection and assigned in one step after all
            // placeholders are processed, replacing the block's previous input list.
            var inputPlaceholders = new ObservableCollection<BlockIoPlaceholder>();

            // Passed by ref so the count of outputs carries across calls: 0 sends the next output
            // to OutputPlaceholder, and any higher count sends it to AddAdditionalOutput.
            int outputOrder = 0;

            foreach (var ioPlaceholder in blockState.PlaseholderStates)
            {
                AddIoPlaceholder(ioPlaceholder, inputPlaceholders, el, ref outputOrder);
            }

            el.InputPlaceholders = inputPlaceholders;
            // The block is added to the host only after its placeholders are complete.
            diagramHost.Items.Add(el);
        }

        /// <summary>
        /// Rebuilds one placeholder from state and files it by kind: inputs go to the caller's
        /// collection, and outputs are set on the block directly.
        /// </summary>
        void AddIoPlaceholder(IoPlaceholderState placeholderState, ICollection<BlockIoPlaceholder> inputPlaceholders, BlockElement block, ref int outputOrder)
        {


            // Each required field is checked before use, and each failure throws a plain Exception
            // with a message.
            if (placeholderState.Type == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter type information.");
            }

#pragma warning disable CC0031 // Check for null before calling a delegate
            var type = Type.GetType(placeholderState.Type);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (type == null)
            {
                throw new Exception($"Type: {placeholderState.Type} could not be created.");
            }

            var ioPlaceholder = (BlockIoPlaceholder)Activator.CreateInstance(type);

            if (placeholderState.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }

            // Reapplying the saved id lets SetConnectionState find this placeholder by Guid.
            ioPlaceholder.SetId(new Guid(placeholderState.Id));

            if (placeholderState.IoGroupType == null)
            { 
                throw new Exception("The state does not contain information for individual property gridparameter IoGroup information.");
            }


#pragma warning disable CC0031 // Check for null before calling a delegate
            // The IoGroup is rebuilt as a new instance from its saved type name; only its name is
            // carried over, and only when non-empty.
            var iogroupType = Type.GetType(placeholderState.IoGroupType);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (iogroupType == null)
            {
                throw new Exception($"IoGroup: {placeholderState.IoGroupType} could not be created.");
            }


            var ioGroup = (BaseIoGroup)Activator.CreateInstance(iogroupType);

            if (!string.IsNullOrEmpty(placeholderState.IoGroupName))
            {
                ioGroup.IoGroupName = placeholderState.IoGroupName;
            }

            ioPlaceholder.IoGroup = ioGroup;
            // ParentBlock must be set before the io element is restored below, because
            // RestoreDiagramPlaceholder copies this placeholder's ParentBlock.
            ioPlaceholder.ParentBlock = block;

            ioPlaceholder.X = placeholderState.X;
            ioPlaceholder.Y = placeholderState.Y;

            if (placeholderState.IoElementState != null)
            {
                AddIoElement(placeholderState, ioPlaceholder);
            }

            // Sorting uses the placeholder's own Type after construction; a placeholder of any
            // other type is built but attached neither as an input nor as an output.
            if (ioPlaceholder.Type == BlockIoPlaceholderType.Input)
            {
                inputPlaceholders.Add(ioPlaceholder);
                return;
            }

            if (ioPlaceholder.Type == BlockIoPlaceholderType.Output)
            {
                // Outputs met in the order A, B, C make A the OutputPlaceholder and B and C
                // additional outputs, matching the order GetBlockState wrote them.
                if (outputOrder == 0)
                {
                    block.OutputPlaceholder = ioPlaceholder;
                }
                else
                {
                    block.AddAdditionalOutput(ioPlaceholder);
                }

                outputOrder++;
            }
        }


        /// <summary>
        /// initializates the <see cref="BaseIoElement"/> of a placeholder from the <see cref="IoPlaceholderState"/>
        /// </summary>
        /// <param name="placeholderState">The placeholder state.</param>
        /// <param name="placeholder">The placeholder.</param>
        void AddIoElement(IoPlaceholderState placeholderState, BlockIoPlaceholder placeholder)
        {
            // Checks that the element type resolves before delegating; the overload repeats this
            // check.
            if (Type.GetType(placeholderState.IoElementState.Type) == null)
            {
                throw new Exception($"Type: {placeholderState.IoElementState.Type} could not be created.");
            }

            // Passing null for the sequence state element means the overload adds the element to
            // no host items.
            BaseIoElement ioElement = AddIoElement(placeholderState.IoElementState, placeholder, null);
            // The overload already attached the element before restoring its fields; it is set on
            // the placeholder again once all fields are in place.
            placeholder.SetIoElement(ioElement);
        }


        /// <summary>
        /// initializates a <see cref="BaseIoElement"/> from the <see cref="IoState"/>
        /// </summary>
        /// <param name="state">The io state.</param>
        /// <param name="placeholder">The placeholder receiving the io element, or null for a stand-alone input.</param>
        /// <param name="sequenceStateElement">The sequence state element whose diagram host receives the io element.</param>
        BaseIoElement AddIoElement(IoState state, BlockIoPlaceholder placeholder, SequenceStateElement sequenceStateElement)
        {
            BaseBlockIoElement baseIoElement;



#pragma warning disable CC0031 // Check for null before calling a delegate
            var type = Type.GetType(state.Type);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (type == null)
            {
                throw new Exception($"Type: {state.Type} could not be created.");
            }

            if (state.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }


            // The cast requires the type to derive from BaseBlockIoElement.
            baseIoElement = (BaseBlockIoElement)Activator.CreateInstance(type);

            // The element is attached to its placeholder, or converted to a stand-alone input,
            // before its id and other fields are set.
            if (placeholder != null)
            {
                placeholder.SetIoElement(baseIoElement);
            }
            else
            {
                baseIoElement.ConvertsToStandAloneInput();
            }

            baseIoElement.SetId(new Guid(state.Id));
            baseIoElement.DisplayName = state.DisplayName;
            baseIoElement.ShortName = state.ShortName;

            // Only a value present in the state is applied, as a string through SetValue.
            if (state.Value != null)
            {
                baseIoElement.SetValue(state.Value);
            }

            baseIoElement.X = state.X;
            baseIoElement.Y = state.Y;
            baseIoElement.HasLabel = state.HasLabel;

            // HasLabel true also makes the label visible; false leaves IsLabelVisible at the new
            // element's default.
            if (baseIoElement.HasLabel)
            {
                baseIoElement.IsLabelVisible = true;
            }

            if (!string.IsNullOrWhiteSpace(state.LabelHeader))
            {
                baseIoElement.LabelHeader = state.LabelHeader;
            }

            if (!string.IsNullOrWhiteSpace(state.LabelContent))
            {
                baseIoElement.LabelContent = state.LabelContent;
            }

            baseIoElement.IoElementIdentifier = state.IoElementIdentifier;
            baseIoElement.ParameterAddress = state.ParameterAddress;
            baseIoElement.ParameterAddressType = state.ParameterAddressType;
            baseIoElement.FormattedParameterAddress = state.FormattedParameterAddress;
            baseIoElement.PinInitValue = state.PinInitValue;

            // The diagram output placeholder copies ParentBlock from this element's block
            // placeholder; for stand-alone inputs that placeholder is null.
            if (state.DiagramPlaceholderState != null)
            {
                RestoreDiagramPlaceholder(state.DiagramPlaceholderState, placeholder, baseIoElement);
                baseIoElement.DiagramOutputPlaceholder.ParentIoElement = baseIoElement;
            }

            BooleanIoElement boolEl = baseIoElement as BooleanIoElement;

            // The first inverter item whose ValueType equals the saved integer is selected; when
            // none matches, FirstOrDefault's default is assigned.
            if (boolEl?.ValueInverter != null)
            {
                var valueInverter = (ValueInverter)boolEl.ValueInverter;
                valueInverter.SelectedItem = valueInverter.InverterItems
                    .FirstOrDefault(item => (int)item.ValueType == state.ValueInverterType);
            }

            // Only the stand-alone path passes a sequence state element, so only stand-alone
            // inputs are added to a diagram host's items here.
            if (sequenceStateElement != null)
            {
                sequenceStateElement.DiagramHost.Items.Add(baseIoElement);
            }

            return baseIoElement;
        }


        /// <summary>
        /// Restores the diagram output placeholder of an io element.
        /// </summary>
        /// <param name="placeholderState">The placeholder state.</param>
        /// <param name="ioPlaceholder">The placeholder holding the io element.</param>
        /// <param name="ioElement">The io element.</param>
        void RestoreDiagramPlaceholder(IoPlaceholderState placeholderState, BlockIoPlaceholder ioPlaceholder, BaseBlockIoElement ioElement)
        {
            // The same reflection and id rules as in the other restore methods apply.
            var type = Type.GetType(placeholderState.Type);

            if (type == null)
            {
                throw new Exception($"Type: {placeholderState.Type} could not be created.");
            }

            var placeholder = (BlockIoPlaceholder)Activator.CreateInstance(type);

            if (placeholderState.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }

            placeholder.SetId(new Guid(placeholderState.Id));
            placeholder.X = placeholderState.X;
            placeholder.Y = placeholderState.Y;

            // For stand-alone inputs there is no block placeholder, so ParentBlock keeps whatever
            // the constructor set.
            if (ioPlaceholder != null)
            {
                placeholder.ParentBlock = ioPlaceholder.ParentBlock;
            }

            // An empty diagram output placeholder is left without an element.
            if (placeholderState.IoElementState != null)
            {
                RestoreDiagramOutputElement(placeholderState, placeholder);
            }

            // Links both ways: the io element holds the placeholder, and the placeholder points
            // back to the element.
            ioElement.DiagramOutputPlaceholder = placeholder;
            ioElement.DiagramOutputPlaceholder.ParentIoElement = ioElement;
        }


        /// <summary>
        /// Restores the diagram output element of a diagram output placeholder.
        /// </summary>
        /// <param name="placeholderState">The placeholder state.</param>
        /// <param name="placeholder">The diagram output placeholder.</param>
        void RestoreDiagramOutputElement(IoPlaceholderState placeholderState, BlockIoPlaceholder placeholder)
        {
            // Rebuilds a BaseDiagramOutputElement from the state AddDiagramIoState wrote.
            var ioState = placeholderState.IoElementState;
            var type = Type.GetType(ioState.Type);

            if (type == null)
            {
                throw new Exception($"Type: {ioState.Type} could not be created.");
            }

            var outputElement = (BaseDiagramOutputElement)Activator.CreateInstance(type);

            if (ioState.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }

            outputElement.SetId(new Guid(ioState.Id));
            outputElement.DisplayName = ioState.DisplayName;
            outputElement.ShortName = ioState.ShortName;
            outputElement.X = ioState.X;
            outputElement.Y = ioState.Y;
            outputElement.IoElementIdentifier = ioState.IoElementIdentifier;
            outputElement.ParameterAddress = ioState.ParameterAddress;
            outputElement.ParameterAddressType = ioState.ParameterAddressType;
            outputElement.FormattedParameterAddress = ioState.FormattedParameterAddress;
            outputElement.PinInitValue = ioState.PinInitValue;
            // Order was saved as a non-negative uint taken from an int, so the cast back keeps the
            // value; for example 3 stays 3.
            outputElement.Order = (int)ioState.Order;

            if (ioState.Value != null)
            {
                outputElement.SetValue(ioState.Value);
            }

            outputElement.HasLabel = ioState.HasLabel;

            // HasLabel true makes the label visible; false leaves IsLabelVisible at the element's
            // default.
            if (outputElement.HasLabel)
            {
                outputElement.IsLabelVisible = true;
            }

            if (!string.IsNullOrWhiteSpace(ioState.LabelHeader))
            {
                outputElement.LabelHeader = ioState.LabelHeader;
            }

            if (!string.IsNullOrWhiteSpace(ioState.LabelContent))
            {
                outputElement.LabelContent = ioState.LabelContent;
            }

            // An ArgumentException from SetIoElement is rethrown as a plain Exception that carries
            // only its message; the original exception is not kept as the inner exception.
            try
            {
                placeholder.SetIoElement(outputElement);
            }
            catch (ArgumentException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion
    }
}
