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
using System.Runtime.CompilerServices;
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override SequenceHostState GetSequenceHostState(SequenceHost sequenceHost)
        {
            var hostState = new SequenceHostState();
            var sequenceStateElements = sequenceHost.Items.OfType<SequenceStateElement>().ToList();

            if (sequenceHost.BaseProgramSequenceState != null)
            {
                hostState.BaseProgramStateElement = GetSeqStateElementState((SequenceStateElement)sequenceHost.BaseProgramSequenceState);
            }

            hostState.OrderOfActiveState = SequenceHost.GetOrderOfActiveSequenceState(sequenceHost);

            hostState.Id = sequenceHost.Id.ToString();

            foreach (var sequenceStateElement in sequenceStateElements)
            {
                hostState.SequenceProgramStateElements.Add(GetSeqStateElementState(sequenceStateElement));
            }

            foreach (var baseConnectionElement in sequenceHost.Items.OfType<BaseConnectionElement>())
            {
                hostState.Connections.Add(GetConnectionState(baseConnectionElement));
            }

            foreach (var crossingPoint in ((BaseConnectionFactory)sequenceHost.ConnectionFactory).CrossingPoints)
            {
                var pointState = new PointState();
                pointState.X = crossingPoint.X;
                pointState.Y = crossingPoint.Y;
                hostState.CrossingPoints.Add(pointState);
            }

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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DiagramHostState GetDiagramHostState(DiagramHost diagramHost)
        {
            var hostState = new DiagramHostState();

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

            foreach (var baseBlockIoElement in diagramHost.GetStandAloneIoElements())
            {
                hostState.StandAloneInputStates.Add(GetIoState(baseBlockIoElement));
            }

            foreach (var block in diagramHost.Items.OfType<BlockElement>().OrderBy(x => x.Order))
            {
                hostState.Blocks.Add(GetBlockState(block));
            }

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
        [MethodImpl(MethodImplOptions.NoInlining)]
        SequenceStateElementState GetSeqStateElementState(SequenceStateElement seqState)
        {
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
        /// <param name="b">The block element.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        BlockState GetBlockState(BlockElement b)
        {
            var blockState = new BlockState
            {
                Id = b.Id.ToString(),
                BlockIdentifier = b.BlockIdentifier,
                Order = b.Order,
                ExecutionId = b.ExecutionId,
                DisplayName = b.DisplayName,
                ShortName = b.ShortName,
                Type = b.GetType().ToString(),
                X = b.X,
                Y = b.Y,
                IsExtendable = b.IsExtendable,
                MaxVisibleInputCount = b.MaxVisibleInputCount,
                MinVisibleInputCount = b.MinVisibleInputCount,
                BlockType = b.BlockType
            };

            var allInputs = new List<BlockIoPlaceholder>();
            allInputs.AddRange(b.InputPlaceholders);
            allInputs.Add(b.OutputPlaceholder);
            allInputs.AddRange(b.GetAdditionalOutputs());


            // add all additive input groups
            foreach (var additiveInputGroup in b.ExtensionHandle.AdditiveInputGroups)
            {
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

            blockState.NextAdditiveInputGroup = b.ExtensionHandle.NextAdditiveInputGroup;
            blockState.NextAdditiveInputInOnlyInputGroup = b.ExtensionHandle.NextAdditiveInputInOnlyInputGroup;
            blockState.DestinationIndexForNextAdditiveInputGroup =
                b.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup;

            
            foreach (var blockIoPlaceholder in allInputs)
            {
                AddIoPlaceholderState(blockIoPlaceholder, blockState);
            }

            return blockState;
        }

        /// <summary>
        /// Gets the state of the connection.
        /// </summary>
        /// <param name="b">The connection element.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        ConnectionState GetConnectionState(BaseConnectionElement b)
        {
            var conState = new ConnectionState
            {
                Id = b.Id.ToString(),
                OutputElement = b.OutputElement.Id.ToString(),
                InputElement = b.InputElement.Id.ToString()
            };

            if (b.Path != null)
            {
                conState.IsFound = b.Path.IsFound;

                b.Path.AllPoints.ForEach(x => conState.AllPoints.Add(GetConnectionPoint(x.X, x.Y)));
                b.Path.PathPoints.ForEach(x => conState.PathPoints.Add(GetConnectionPoint(x.X, x.Y)));
                b.Path.MergedPoints.ForEach(x => conState.MergedPoints.Add(GetConnectionPoint(x.X, x.Y)));
            }

            foreach (var crossingInfo in b.CrossingInfos)
            {
                var cInfo = new CrossingInfoState();
                cInfo.Directions = (int)crossingInfo.Value;
                cInfo.Point.X = crossingInfo.Key.X;
                cInfo.Point.Y = crossingInfo.Key.Y;
                conState.CrossingInfos.Add(cInfo);
            }

            return conState;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        PointState GetConnectionPoint(double x, double y)
        {
            var p= new PointState();
            p.X = x;
            p.Y = y;
            return p;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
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

            if (ioPlaceHolder.IoElement != null)
            {
                placeholderState.IoElementState = GetIoState(ioPlaceHolder.IoElement);
            }

            state.PlaseholderStates.Add(placeholderState);
        }



        /// <summary>
        /// Gets the state of the io.
        /// </summary>
        /// <param name="b">The b.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        IoState GetIoState(BaseIoElement b)
        {
            var ioState = new IoState
            {
                DisplayName = b.DisplayName,
                ShortName = b.ShortName,
                Id = b.Id.ToString(),
                Type = b.GetType().ToString(),
                X = b.X,
                Y = b.Y,
                IoElementIdentifier = b.IoElementIdentifier,
                ParameterAddressType = b.ParameterAddressType,
                ParameterAddress = b.ParameterAddress,
                FormattedParameterAddress = b.FormattedParameterAddress,
                PinInitValue = b.PinInitValue
            };

            if (b.GetValue() != null)
            {
                ioState.Value = b.GetStringValue();
            }

            BooleanIoElement boolEl = b as BooleanIoElement;

            if (boolEl?.ValueInverter != null)
            {
                ioState.ValueInverterType = (int)((ValueInverter)boolEl.ValueInverter).SelectedItem.ValueType;
            }

            ioState.HasLabel = b.HasLabel;

            if (!string.IsNullOrWhiteSpace(b.LabelHeader))
            {
                ioState.LabelHeader = b.LabelHeader;
            }

            if (!string.IsNullOrWhiteSpace(b.LabelContent))
            {
                ioState.LabelContent = b.LabelContent;
            }

            if (((BaseBlockIoElement)b).DiagramOutputPlaceholder != null)
            {
                AddDiagramPlaceholderState(b, ioState);
            }

            return ioState;
        }

        /// <summary>
        /// Adds the state of the diagram output placeholder of the io element.
        /// </summary>
        /// <param name="b">The io element.</param>
        /// <param name="o">The io state.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddDiagramPlaceholderState(BaseIoElement b, IoState o)
        {
            var placeholder = ((BaseBlockIoElement)b).DiagramOutputPlaceholder;

            var placeholderState = new IoPlaceholderState
            {
                Type = placeholder.GetType().ToString(),
                Id = placeholder.Id.ToString(),
                X = placeholder.X,
                Y = placeholder.Y
            };

            if (placeholder.IoElement != null)
            {
                AddDiagramIoState(placeholder.IoElement, placeholderState);
            }

            o.DiagramPlaceholderState = placeholderState;
        }

        /// <summary>
        /// Adds the state of the io element of a diagram output placeholder.
        /// </summary>
        /// <param name="b">The io element.</param>
        /// <param name="o">The placeholder state.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddDiagramIoState(BaseIoElement b, IoPlaceholderState o)
        {
            var ioState = new IoState
            {
                DisplayName = b.DisplayName,
                ShortName = b.ShortName,
                Id = b.Id.ToString(),
                Type = b.GetType().ToString(),
                IoElementIdentifier = b.IoElementIdentifier,
                ParameterAddressType = b.ParameterAddressType,
                ParameterAddress = b.ParameterAddress,
                FormattedParameterAddress = b.FormattedParameterAddress,
                PinInitValue = b.PinInitValue,
                X = b.X,
                Y = b.Y,
                Order = (uint)(b.Order >= 0 ? b.Order : 0)
            };

            o.IoElementState = ioState;

            if (b.GetValue() != null)
            {
                ioState.Value = b.GetStringValue();
            }

            ioState.HasLabel = b.HasLabel;

            if (!string.IsNullOrWhiteSpace(b.LabelHeader))
            {
                ioState.LabelHeader = b.LabelHeader;
            }

            if (!string.IsNullOrWhiteSpace(b.LabelContent))
            {
                ioState.LabelContent = b.LabelContent;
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
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RestoreFromState(SequenceHostState hostState, out IEnumerable<IStateExtractable> sequenceProgramStates, out IStateExtractable baseProgramState, BaseConnectionFactory connectionFactory, out List<BaseConnectionElement> connections)
        {
            if (hostState.BaseProgramStateElement == null)
            {
                baseProgramState = null;
            }
            else
            {
                baseProgramState = GetSequenceState(hostState.BaseProgramStateElement);
            }
            ObservableCollection<SequenceStateElement> sequenceProgramStates1 = new ObservableCollection<SequenceStateElement>();

            foreach (var seqStateState in hostState.SequenceProgramStateElements)
            {
                sequenceProgramStates1.Add(GetSequenceState(seqStateState));
            }

            connections = new List<BaseConnectionElement>();
            foreach (var conState in hostState.Connections)
            {
                connections.Add(GetConnectionElement(sequenceProgramStates1.ToList(), conState, connectionFactory));
            }


            
            foreach (var crossingPoint in hostState.CrossingPoints)
            {
                AddPoint(connectionFactory, crossingPoint);
            }

            foreach (var crossingPoint in hostState.ArrowPositions)
            {
                AddArrowPoint(connectionFactory, crossingPoint);
            }

            sequenceProgramStates = sequenceProgramStates1
                                    .Select(x => (IStateExtractable)x);
        }


        /// <summary>
        /// initializates a <see cref="SequenceStateElement"/> from the <see cref="SequenceStateElementState"/>
        /// </summary>
        /// <param name="state">The state.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        SequenceStateElement GetSequenceState(SequenceStateElementState state)
        {
            SequenceStateElement seqState;

            var type = Type.GetType(state.Type);

            if (type == null)
            {
                throw new Exception($"Type: {state.Type} could not be created.");
            }

            seqState = (SequenceStateElement)Activator.CreateInstance(type);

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

            RestoreDiagramHost(state, seqState);

            return seqState;
        }


        /// <summary>
        /// Restores the diagram host of the sequence state element.
        /// </summary>
        /// <param name="b">The sequence state element state.</param>
        /// <param name="o">The sequence state element.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RestoreDiagramHost(SequenceStateElementState b, SequenceStateElement o)
        {
            o.DiagramHost = new DiagramHost();

            foreach (var blockState in b.DiagramHostState.Blocks)
            {
                AddBlockState(blockState, o.DiagramHost);
            }

            foreach (var conState in b.DiagramHostState.Connections)
            {
                SetConnectionState(o.DiagramHost, conState);
            }

            foreach (var crossingPoint in b.DiagramHostState.CrossingPoints)
            {
                AddPoint((BaseConnectionFactory)o.DiagramHost.ConnectionFactory, crossingPoint);
            }

            foreach (var arrowPosition in b.DiagramHostState.ArrowPositions)
            {
                AddArrowPoint((BaseConnectionFactory)o.DiagramHost.ConnectionFactory, arrowPosition);
            }

            foreach (var ioState in b.DiagramHostState.StandAloneInputStates)
            {
                AddIoElement(ioState, null, o);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetConnectionState(DiagramHost b, ConnectionState o)
        {
            var output = Guid.Parse(o.OutputElement);
            var input = Guid.Parse(o.InputElement);

            BlockIoPlaceholder ioPlaceholder1 = (BlockIoPlaceholder)b.GetIoPlaceholder(output);

            while (ioPlaceholder1 == null)
            {
                throw new Exception($"Could not get ioPlaceholder with guid: {output}");
            }

            BlockIoPlaceholder ioPlaceholder2 = (BlockIoPlaceholder)b.GetIoPlaceholder(input);

            while (ioPlaceholder2 == null)
            {
                throw new Exception($"Could not get ioPlaceholder with guid: {input}");
            }

            DiagramHostConnectionElement conEl = new DiagramHostConnectionElement((BaseConnectionFactory)b.ConnectionFactory, ioPlaceholder1, ioPlaceholder2);
            AddConnection(conEl, o);
            b.Items.Add(conEl);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddConnection(object conEl, object o)
        {
            BaseConnectionElement newCon = (BaseConnectionElement) conEl;
            ConnectionState bPath = (ConnectionState) o;

            newCon.Path = new Path();
            newCon.Path.IsFound = bPath.IsFound;
            foreach (var allPoste in bPath.AllPoints)
                newCon.Path.AllPoints.Add(new Point(allPoste.X, allPoste.Y));

            foreach (var pathPoint in bPath.PathPoints)
                newCon.Path.PathPoints.Add(new Point(pathPoint.X, pathPoint.Y));

            foreach (var mergedPoint in bPath.MergedPoints)
                newCon.Path.MergedPoints.Add(new Point(mergedPoint.X, mergedPoint.Y));


            foreach (var cInfo in bPath.CrossingInfos)
            {
                newCon.CrossingInfos.Add(new Point(cInfo.Point.X, cInfo.Point.Y), (BaseConnectionElement.CrossingStatus) cInfo.Directions);
            }

        }


        /// <summary>
        /// Adds the point.
        /// </summary>
        /// <param name="b">The b.</param>
        /// <param name="o">The o.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddPoint(BaseConnectionFactory b, PointState o)
        {
            b.CrossingPoints.Add(new Point(o.X, o.Y));
        }


        /// <summary>
        /// Adds the arrow point.
        /// </summary>
        /// <param name="b">The b.</param>
        /// <param name="o">The arrow position to add.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddArrowPoint(BaseConnectionFactory b, PointState o)
        {
            b.ArrowPositions.Add(new Point(o.X, o.Y));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        BaseConnectionElement GetConnectionElement(List<SequenceStateElement> seqElements, ConnectionState o,
                                                 BaseConnectionFactory connectionFactory)
        {
            var element1Guid = new Guid(o.OutputElement);
            var element2Guid = new Guid(o.InputElement);

            var element1 = seqElements.FirstOrDefault(x => x.Id == element1Guid);
            var element2 = seqElements.FirstOrDefault(x => x.Id == element2Guid);


            BaseConnectionElement conEl = new SequenceHostConnectionElement(connectionFactory, element1, element2);
            AddConnection(conEl, o);

            return conEl;
        }


        /// <summary>
        /// initializates a <see cref="BlockElement"/> from the <see cref="BlockState"/>
        /// </summary>
        /// <param name="b">The b.</param>
        /// <param name="diagramHost">The diagram host to which the block should be added.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddBlockState(BlockState b, DiagramHost diagramHost)
        {
            BlockElement el;

#pragma warning disable CC0031 // Check for null before calling a delegate
            var type = Type.GetType(b.Type);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (type == null)
            {
                throw new Exception($"Block Type: {b.Type} could not be created.");
            }

            el = (BlockElement)Activator.CreateInstance(type);

            if (b.Id == null)
            {
                throw new Exception("The block does not contain information for the block id.");
            }

            el.SetId(new Guid(b.Id));


            el.BlockIdentifier = b.BlockIdentifier;
            el.Order = b.Order;
            el.ExecutionId = b.ExecutionId;
            el.DisplayName = b.DisplayName;
            el.ShortName = b.ShortName;
            el.X = b.X;
            el.Y = b.Y;
            el.IsExtendable = b.IsExtendable;
            el.MaxVisibleInputCount = b.MaxVisibleInputCount;
            el.MinVisibleInputCount = b.MinVisibleInputCount;

            foreach (var additiveInputGroup in b.AdditiveInputGroups)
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

            el.ExtensionHandle.NextAdditiveInputGroup = b.NextAdditiveInputGroup;
            el.ExtensionHandle.NextAdditiveInputInOnlyInputGroup = b.NextAdditiveInputInOnlyInputGroup;
            el.ExtensionHandle.DestinationIndexForNextAdditiveInputGroup =
                b.DestinationIndexForNextAdditiveInputGroup;

            if (el.OutputPlaceholder == null)
            {
                if (b.BlockType != default(BlockType))
                {
                    el.OutputPlaceholder = new AnalogInputPlaceholder();
                }
                else
                {
                    el.OutputPlaceholder = new DigitalInputPlaceholder();
                }
            }

            var inputPlaceholders = new ObservableCollection<BlockIoPlaceholder>();

            int outputOrder = 0;

            foreach (var ioPlaceholder in b.PlaseholderStates)
            {
                AddIoPlaceholder(ioPlaceholder, inputPlaceholders, el, ref outputOrder);
            }

            el.InputPlaceholders = inputPlaceholders;
            diagramHost.Items.Add(el);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddIoPlaceholder(IoPlaceholderState b, ICollection<BlockIoPlaceholder> o, BlockElement x, ref int y)
        {


            if (b.Type == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter type information.");
            }

#pragma warning disable CC0031 // Check for null before calling a delegate
            var type = Type.GetType(b.Type);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (type == null)
            {
                throw new Exception($"Type: {b.Type} could not be created.");
            }

            var ioPlaceholder = (BlockIoPlaceholder)Activator.CreateInstance(type);

            if (b.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }

            ioPlaceholder.SetId(new Guid(b.Id));

            if (b.IoGroupType == null)
            { 
                throw new Exception("The state does not contain information for individual property gridparameter IoGroup information.");
            }


#pragma warning disable CC0031 // Check for null before calling a delegate
            var iogroupType = Type.GetType(b.IoGroupType);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (iogroupType == null)
            {
                throw new Exception($"IoGroup: {b.IoGroupType} could not be created.");
            }


            var ioGroup = (BaseIoGroup)Activator.CreateInstance(iogroupType);

            if (!string.IsNullOrEmpty(b.IoGroupName))
            {
                ioGroup.IoGroupName = b.IoGroupName;
            }

            ioPlaceholder.IoGroup = ioGroup;
            ioPlaceholder.ParentBlock = x;

            ioPlaceholder.X = b.X;
            ioPlaceholder.Y = b.Y;

            if (b.IoElementState != null)
            {
                AddIoElement(b, ioPlaceholder);
            }

            if (ioPlaceholder.Type == BlockIoPlaceholderType.Input)
            {
                o.Add(ioPlaceholder);
                return;
            }

            if (ioPlaceholder.Type == BlockIoPlaceholderType.Output)
            {
                if (y == 0)
                {
                    x.OutputPlaceholder = ioPlaceholder;
                }
                else
                {
                    x.AddAdditionalOutput(ioPlaceholder);
                }

                y++;
            }
        }


        /// <summary>
        /// initializates the <see cref="BaseIoElement"/> of a placeholder from the <see cref="IoPlaceholderState"/>
        /// </summary>
        /// <param name="b">The placeholder state.</param>
        /// <param name="o">The placeholder.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AddIoElement(IoPlaceholderState b, BlockIoPlaceholder o)
        {
            if (Type.GetType(b.IoElementState.Type) == null)
            {
                throw new Exception($"Type: {b.IoElementState.Type} could not be created.");
            }

            BaseIoElement ioElement = AddIoElement(b.IoElementState, o, null);
            o.SetIoElement(ioElement);
        }


        /// <summary>
        /// initializates a <see cref="BaseIoElement"/> from the <see cref="IoState"/>
        /// </summary>
        /// <param name="b">The b.</param>
        /// <param name="o">The o.</param>
        /// <param name="x">The sequence state element whose diagram host receives the io element.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        BaseIoElement AddIoElement(IoState b, BlockIoPlaceholder o, SequenceStateElement x)
        {
            IoState state = b;
            BaseBlockIoElement baseIoElement;



#pragma warning disable CC0031 // Check for null before calling a delegate
            var type = Type.GetType(state.Type);
#pragma warning restore CC0031 // Check for null before calling a delegate

            if (type == null)
            {
                throw new Exception($"Type: {b.Type} could not be created.");
            }

            if (state.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }


            baseIoElement = (BaseBlockIoElement)Activator.CreateInstance(type);

            if (o != null)
            {
                o.SetIoElement(baseIoElement);
            }
            else
            {
                baseIoElement.ConvertsToStandAloneInput();
            }

            baseIoElement.SetId(new Guid(state.Id));
            baseIoElement.DisplayName = state.DisplayName;
            baseIoElement.ShortName = state.ShortName;

            if (state.Value != null)
            {
                baseIoElement.SetValue(state.Value);
            }

            baseIoElement.X = state.X;
            baseIoElement.Y = state.Y;
            baseIoElement.HasLabel = state.HasLabel;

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

            if (state.DiagramPlaceholderState != null)
            {
                RestoreDiagramPlaceholder(state.DiagramPlaceholderState, o, baseIoElement);
                baseIoElement.DiagramOutputPlaceholder.ParentIoElement = baseIoElement;
            }

            BooleanIoElement boolEl = baseIoElement as BooleanIoElement;

            if (boolEl?.ValueInverter != null)
            {
                var valueInverter = (ValueInverter)boolEl.ValueInverter;
                valueInverter.SelectedItem = valueInverter.InverterItems
                    .FirstOrDefault(item => (int)item.ValueType == state.ValueInverterType);
            }

            if (x != null)
            {
                x.DiagramHost.Items.Add(baseIoElement);
            }

            return baseIoElement;
        }


        /// <summary>
        /// Restores the diagram output placeholder of an io element.
        /// </summary>
        /// <param name="b">The placeholder state.</param>
        /// <param name="o">The placeholder holding the io element.</param>
        /// <param name="x">The io element.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RestoreDiagramPlaceholder(IoPlaceholderState b, BlockIoPlaceholder o, BaseBlockIoElement x)
        {
            var type = Type.GetType(b.Type);

            if (type == null)
            {
                throw new Exception($"Type: {b.Type} could not be created.");
            }

            var placeholder = (BlockIoPlaceholder)Activator.CreateInstance(type);

            if (b.Id == null)
            {
                throw new Exception("The state does not contain information for individual property gridparameter guid information.");
            }

            placeholder.SetId(new Guid(b.Id));

            if (o != null)
            {
                placeholder.ParentBlock = o.ParentBlock;
            }

            if (b.IoElementState != null)
            {
                RestoreDiagramOutputElement(b, placeholder);
            }

            x.DiagramOutputPlaceholder = placeholder;
            x.DiagramOutputPlaceholder.ParentIoElement = x;
        }


        /// <summary>
        /// Restores the diagram output element of a diagram output placeholder.
        /// </summary>
        /// <param name="b">The placeholder state.</param>
        /// <param name="o">The diagram output placeholder.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void RestoreDiagramOutputElement(IoPlaceholderState b, BlockIoPlaceholder o)
        {
            var ioState = b.IoElementState;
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
            outputElement.X = b.X;
            outputElement.Y = b.Y;
            outputElement.IoElementIdentifier = ioState.IoElementIdentifier;
            outputElement.ParameterAddress = ioState.ParameterAddress;
            outputElement.ParameterAddressType = ioState.ParameterAddressType;
            outputElement.FormattedParameterAddress = ioState.FormattedParameterAddress;
            outputElement.PinInitValue = ioState.PinInitValue;
            outputElement.Order = (int)ioState.Order;

            if (ioState.Value != null)
            {
                outputElement.SetValue(ioState.Value);
            }

            outputElement.HasLabel = ioState.HasLabel;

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

            try
            {
                o.SetIoElement(outputElement);
            }
            catch (ArgumentException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion
    }
}
