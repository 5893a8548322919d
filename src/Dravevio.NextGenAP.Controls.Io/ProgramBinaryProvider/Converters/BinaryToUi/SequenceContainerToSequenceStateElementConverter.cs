/*
 * Turns a binary sequence-state container into a UI sequence state element. It names and orders
 * the state, then clones a block template into the state's diagram host for each block container,
 * and afterwards wires block-to-block connections and attaches diagram outputs. The work runs in
 * two passes over the same container list. The first pass builds every block and records which
 * element belongs to which container, so the second pass can connect an input to a block that
 * appears later in the list. The shared Properties dictionary supplies block templates, data and
 * comment sections and diagram-output templates, and part of it is forwarded to a nested block
 * mapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.CommentSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.DataSection.DataItems;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities.ProgramSection;
using Dravevio.NextGenAP.Core.Converters;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Controls.SequenceElements;


namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters.BinaryToUi
{
    /// <summary>
    /// MEF registers this class as the mapping resolver for the container-to-element pair.
    /// </summary>
    [Export(typeof(IMappingResolver<SequenceStateContainer, SequenceStateElement>))]
    public class SequenceContainerToSequenceStateElementConverter : MappingResolver<SequenceStateContainer, SequenceStateElement>
    {
        public SequenceContainerToSequenceStateElementConverter()
        {
        }

        public override void Map(SequenceStateContainer sourceInstance, ref SequenceStateElement targetInstance)
        {
            // The state number gives both the label and the sort position: StateNum 3 yields
            // "State3" with Order 3.
            targetInstance.DisplayName = "State" + sourceInstance.StateNum;
            targetInstance.Order = sourceInstance.StateNum;
            var blockElements = Properties[BlockElementCollectionKey] as IEnumerable<BlockElement>;
            // Without block templates the state keeps only its name and order and gets no blocks.
            if (blockElements == null) return;

            // The nested block mapper gets only the keys copied below, taken from this resolver's
            // own Properties.
            var blockResolver = new Mapper<BlockContainer, BlockElement>();
            blockResolver.Properties.Add(TargetPlcProtocolTypeKey, Properties[TargetPlcProtocolTypeKey]);
            blockResolver.Properties.Add(DiagramOutputDataSectionKey, Properties[DiagramOutputDataSectionKey]);
            blockResolver.Properties.Add(DataSectionKey, Properties[DataSectionKey]);
            blockResolver.Properties.Add(CommentSectionKey, Properties[CommentSectionKey]);
            blockResolver.Properties.Add(BlockFactoryConstants.InputIoElementTemplatesName, Properties[BlockFactoryConstants.InputIoElementTemplatesName]);
            var commentSection = Properties[CommentSectionKey] as CommentSection;

            // Keyed by container instance, so the second pass can find the element built for any
            // container, including ones referenced by earlier containers.
            var binaryToBlockMap = new Dictionary<BlockContainer, BlockElement>();
            foreach (var container in sourceInstance.BlockContainers)
            {
                // The template is the first element whose BlockIdentifier equals the container's
                // BlockId, and a missing template aborts the whole state.
                var currentBlock = blockElements?.FirstOrDefault(x => x.BlockIdentifier == container.BlockId);
                if (currentBlock == null) throw new ArgumentException(string.Format("BlockId {0} could not be found", container.BlockId));

                // Each occurrence gets its own deep copy, so mapping and placing it leaves the
                // shared template unchanged.
                var blockElement = currentBlock.DeepCopy() as BlockElement;
                blockResolver.Map(container, ref blockElement);
                // The block must be in the host before the second pass, because GetParent below
                // looks the host up through the element's parents.
                targetInstance.DiagramHost.Items.Add(blockElement);

                // Dictionary.Add throws if the same container instance occurs twice in
                // BlockContainers.
                binaryToBlockMap.Add(container, blockElement);
            }

            foreach (var container in sourceInstance.BlockContainers)
            {
                var blockElement = binaryToBlockMap[container];
                var diagramHost = blockElement.GetParent<DiagramHost>();
                if (diagramHost == null) throw new Exception("Block is not yet placed on canvas");
                foreach (var inputItem in container.InputItems)
                {
                    // The input's position in InputItems selects the matching input placeholder on
                    // the block.
                    var inputIndex = container.InputItems.IndexOf(inputItem);
                    if (inputItem.Connection == ConnectionType.OutputOfBlock)
                    {
                        // For a block-output connection, IdOrValueOrAddr holds the source block's
                        // ExecutionId, and First throws if no container in this state has it.
                        var otherContainer = sourceInstance.BlockContainers.First(x => x.ExecutionId == inputItem.IdOrValueOrAddr);
                        var otherBlockElement = binaryToBlockMap[otherContainer];
                        var inputPlaceholder = blockElement.InputPlaceholders[inputIndex];
                        var outputPlaceholder = otherBlockElement.OutputPlaceholder;
                        // Links the source block's single output placeholder to this block's input
                        // placeholder.
                        diagramHost.AddConnection(outputPlaceholder, inputPlaceholder);
                        if (inputItem.Type == InputItem.InputType.InvertedBoolean)
                        {
                            var ioElement = (BooleanIoElement)inputPlaceholder.IoElement;
                            // Inverted boolean inputs get the inverter item of type Inverted
                            // selected after they are connected.
                            ioElement.ValueInverter.SelectedItem = ioElement.ValueInverter.InverterItems.First(x => x.ValueType == Dravevio.NextGenAP.Controls.Abstract.Primitives.ValueInverter.ValueInverterType.Inverted);
                        }
                    }
                }

                // Without diagram-output templates this block still gets its connections and only
                // its diagram outputs are skipped.
                var diagramOutputElements = Properties[DiagramOutputDataSectionKey] as IEnumerable<BaseDiagramOutputElement>;
                if (diagramOutputElements == null) continue;
                var dataSection = Properties[DataSectionKey] as DataSection;
                if (dataSection == null) throw new Exception("DataSectionKey parameter not provided");
                foreach (var diagramOutputItem in container.DiagramOutputItems)
                {
                    var outputIoElement = blockElement.OutputPlaceholder.IoElement as BaseBlockIoElement;
                    if (outputIoElement == null) throw new Exception("Block output is not a BaseBlockIoElement");
                    var uiDiagramOutput = outputIoElement.DiagramOutputPlaceholder;

                    // An existing output is reused when a template has the same identifier and its
                    // type derives from the type the block's output placeholder expects.
                    var baseDiagramOutputControl = diagramOutputElements.FirstOrDefault(x => x.IoElementIdentifier == diagramOutputItem.IdOrAddress && x.GetType().IsSubclassOf(uiDiagramOutput.IoElementType));
                    if (baseDiagramOutputControl != null)
                    {
                        var diagramOutputControl = baseDiagramOutputControl.DeepCopy() as BaseDiagramOutputElement;
                        blockElement.AddDiagramOutput(diagramOutputControl);
                        NetwayGeneration.NameBehavior.SetIoNameOnLoad(diagramOutputControl, commentSection, blockElement, container.ExecutionId);
                        // A reused template skips the address-range checks below.
                        continue;
                    }

                    // Unmatched outputs must have an entry in the data section, and First throws
                    // if the id is absent.
                    var dataSectionItem = dataSection.DataSectionItems.First(x => x.Id == diagramOutputItem.IdOrAddress);
                    var parameter = dataSectionItem.DataItem as Parameter;
                    // Addresses from 0x10000001 to 0x1FFFFFFF that resolve to a Parameter become
                    // parameter outputs, non-parameter addresses from 0x20000001 to 0x2FFFFFFF
                    // become state transitions, and anything else throws.
                    if (parameter != null && diagramOutputItem.IdOrAddress >= 0x10000001 && diagramOutputItem.IdOrAddress <= 0x1fffffff)
                    {
                        // This is a parameter diagram output
                        BaseDiagramOutputElement parameterTemplate = null;
                        // The parameter template is chosen by exact type from the placeholder's
                        // numeric or boolean type, and any other placeholder type leaves it null
                        // and throws.
                        if (uiDiagramOutput.IoElementType == typeof(NumericDiagramOutput))
                        {
                            parameterTemplate = diagramOutputElements.FirstOrDefault(x => x.GetType() == typeof(ParameterNumericDiagramOutput));
                        }
                        else if (uiDiagramOutput.IoElementType == typeof(BooleanDiagramOutput))
                        {
                            parameterTemplate = diagramOutputElements.FirstOrDefault(x => x.GetType() == typeof(ParameterBooleanDiagramOutput));
                        }
                        if (parameterTemplate == null) throw new Exception("No parameter diagram output found");

                        var parameterDiagramOutputControl = parameterTemplate.DeepCopy() as BaseDiagramOutputElement;
                        if (parameterDiagramOutputControl == null) throw new Exception("No parameter diagram output found");
                        // The address and its type come from the data section and must be set
                        // before the formatted address is computed from them.
                        parameterDiagramOutputControl.ParameterAddress = parameter.ParGroupIdxBit;
                        parameterDiagramOutputControl.ParameterAddressType = (ushort)dataSectionItem.Type;
                        parameterDiagramOutputControl.FormattedParameterAddress = parameterDiagramOutputControl.GetFormattedParameterAddress();
                        // The formatted address also serves as the short name.
                        parameterDiagramOutputControl.ShortName = parameterDiagramOutputControl.FormattedParameterAddress;
                        blockElement.AddDiagramOutput(parameterDiagramOutputControl);
                        // The address viewer is refreshed only after the output is attached to the
                        // block.
                        parameterDiagramOutputControl.UpdateAddressViewer();
                        NetwayGeneration.NameBehavior.SetIoNameOnLoad(parameterDiagramOutputControl, commentSection, blockElement, container.ExecutionId);
                    }
                    else if (parameter == null && diagramOutputItem.IdOrAddress >= 0x20000001 && diagramOutputItem.IdOrAddress <= 0x2fffffff)
                    {
                        StateTransitionDiagramOutput stateTransitionDiagramOutput = null;
                        if (uiDiagramOutput.IoElementType == typeof(BooleanDiagramOutput))
                        {
                            stateTransitionDiagramOutput = new StateTransitionDiagramOutput();
                        }
                        if (stateTransitionDiagramOutput == null) throw new Exception("Expected a BooleanDiagramOutput");
                        // The transition order is the address with its top byte cleared, so
                        // 0x20000005 gives Order 5.
                        stateTransitionDiagramOutput.Order = (int)GetNextStateBit(diagramOutputItem.IdOrAddress);
                        blockElement.AddStateTransitionOutput(stateTransitionDiagramOutput);
                    }
                    else
                    {
                        throw new Exception("Unknown diagramOutputItem type");
                    }
                }
            }

            // State comments are applied only after all blocks and outputs of the state exist.
            NetwayGeneration.NameBehavior.SetSeqStateCommentsOnLoad(targetInstance, commentSection);
        }

        /// <summary>
        /// Clears byte 3 of the value's BitConverter byte array and reads it back, which on a
        /// little-endian machine removes the most significant byte, and otherwise returns 0.
        /// </summary>
        private uint GetNextStateBit(uint val)
        {
            byte[] byteData = BitConverter.GetBytes(val);
            if (byteData.Count() == 4)
            {
                byteData[3] = 0x00;
                return BitConverter.ToUInt32(byteData, 0);
            }
            return 0;
        }
    }
}
