// Stand-in for the block element of the editor's diagram controls (Dravevio.NextGenAP.Controls.BlockElements).
// A block holds its input placeholders and its output placeholders; the IO element on an output placeholder
// holds the placeholder of the block's diagram output. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    public enum BlockType
    {
        Boolean,
        Numeric
    }

    public class BlockElement : BaseElement
    {
        private List<BlockIoPlaceholder> _additionalOutputs = new List<BlockIoPlaceholder>();

        public BlockElement()
        {
        }

        public BlockElement(BlockType blockType)
        {
            OutputPlaceholder = NewOutput(blockType);
        }

        internal object Parent { get; set; }

        public uint BlockIdentifier { get; set; }
        public int Order { get; set; }
        public uint ExecutionId { get; set; }
        public string DisplayName { get; set; }
        public string ShortName { get; set; }
        public bool IsExtendable { get; set; }
        public int MaxVisibleInputCount { get; set; }
        public int MinVisibleInputCount { get; set; }
        public string GroupName { get; set; }
        public int GroupOrder { get; set; }
        public int OrderInGroup { get; set; }

        public BlockType BlockType => OutputPlaceholder?.IoElementType == typeof(NumericIoElement) ? BlockType.Numeric : BlockType.Boolean;

        public ObservableCollection<BlockIoPlaceholder> InputPlaceholders { get; set; } = new ObservableCollection<BlockIoPlaceholder>();

        public BlockIoPlaceholder OutputPlaceholder { get; set; }

        public ExtensionHandle ExtensionHandle { get; private set; } = new ExtensionHandle();

        public IEnumerable<BlockIoPlaceholder> GetAdditionalOutputs()
        {
            return _additionalOutputs;
        }

        public void AddAdditionalOutput(BlockIoPlaceholder placeholder)
        {
            placeholder.ParentBlock = this;
            _additionalOutputs.Add(placeholder);
        }

        /// <summary>
        /// Adds inputs of the additive input groups, in turn, until the block has the given number of inputs.
        /// </summary>
        public void SetInputCount(int count, bool notify)
        {
            var additiveInputs = ExtensionHandle.AdditiveInputGroups.SelectMany(x => x.Inputs).ToList();
            for (var i = 0; InputPlaceholders.Count < count && additiveInputs.Count > 0; i++)
            {
                var placeholder = additiveInputs[i % additiveInputs.Count].Type == ExtensionHandle.AdditiveInput.InputType.Analog
                    ? (BlockIoPlaceholder)new AnalogInputPlaceholder()
                    : new DigitalInputPlaceholder();
                placeholder.ParentBlock = this;
                InputPlaceholders.Insert(Math.Min(ExtensionHandle.DestinationIndexForNextAdditiveInputGroup++, InputPlaceholders.Count), placeholder);
            }
        }

        /// <summary>
        /// Lays the block out; nothing is drawn here.
        /// </summary>
        public void Measure(Size availableSize)
        {
        }

        public object DeepCopy()
        {
            var copy = (BlockElement)CopyWithNewId();
            copy.Parent = null;
            copy.InputPlaceholders = new ObservableCollection<BlockIoPlaceholder>(InputPlaceholders.Select(x => x.CopyFor(copy)));
            copy.OutputPlaceholder = OutputPlaceholder?.CopyFor(copy);
            copy._additionalOutputs = _additionalOutputs.Select(x => x.CopyFor(copy)).ToList();
            copy.ExtensionHandle = new ExtensionHandle
            {
                AdditiveInputGroups = ExtensionHandle.AdditiveInputGroups.ToList(),
                NextAdditiveInputGroup = ExtensionHandle.NextAdditiveInputGroup,
                NextAdditiveInputInOnlyInputGroup = ExtensionHandle.NextAdditiveInputInOnlyInputGroup,
                DestinationIndexForNextAdditiveInputGroup = ExtensionHandle.DestinationIndexForNextAdditiveInputGroup
            };
            return copy;
        }

        public T GetParent<T>() where T : class
        {
            return Parent as T;
        }

        /// <summary>
        /// Puts the diagram output on the block output, or on a new additional output when that one has one already.
        /// </summary>
        public void AddDiagramOutput(BaseDiagramOutputElement diagramOutput)
        {
            var output = ((BaseBlockIoElement)OutputPlaceholder.IoElement).DiagramOutputPlaceholder.IoElement == null
                ? OutputPlaceholder
                : NewOutput(BlockType);
            if (output != OutputPlaceholder)
                AddAdditionalOutput(output);
            ((BaseBlockIoElement)output.IoElement).DiagramOutputPlaceholder.SetIoElement(diagramOutput);
        }

        public void AddStateTransitionOutput(StateTransitionDiagramOutput stateTransitionOutput)
        {
            AddDiagramOutput(stateTransitionOutput);
        }

        private BlockIoPlaceholder NewOutput(BlockType blockType)
        {
            var placeholder = blockType == BlockType.Numeric ? (BlockIoPlaceholder)new NumericOutputPlaceholder() : new BooleanOutputPlaceholder();
            var ioElement = (BaseBlockIoElement)Activator.CreateInstance(placeholder.IoElementType);
            ioElement.DiagramOutputPlaceholder = new DiagramOutputPlaceholder { ParentIoElement = ioElement };
            placeholder.ParentBlock = this;
            placeholder.SetIoElement(ioElement);
            return placeholder;
        }
    }
}
