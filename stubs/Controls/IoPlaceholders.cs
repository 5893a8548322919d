// Stand-in for the IO placeholders of the editor's block elements (Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders).
// A placeholder holds the IO element set on it; IoElementType is the base type of the elements it takes.
using System;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IoGroups;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs;

namespace Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders
{
    public enum BlockIoPlaceholderType
    {
        Input,
        Output
    }

    public abstract class BlockIoPlaceholder : BaseElement
    {
        public BaseIoGroup IoGroup { get; set; } = new BaseIoGroup();

        public BaseIoElement IoElement { get; private set; }

        public BlockElement ParentBlock { get; set; }

        public BaseBlockIoElement ParentIoElement { get; set; }

        public abstract BlockIoPlaceholderType Type { get; }

        public abstract Type IoElementType { get; }

        public void SetIoElement(BaseIoElement ioElement)
        {
            IoElement = ioElement;
        }

        internal BlockIoPlaceholder CopyFor(BlockElement parentBlock)
        {
            var copy = (BlockIoPlaceholder)CopyWithNewId();
            copy.ParentBlock = parentBlock;
            copy.IoElement = (BaseIoElement)IoElement?.DeepCopy();
            return copy;
        }
    }

    public abstract class BooleanInputPlaceholder : BlockIoPlaceholder
    {
        public override BlockIoPlaceholderType Type => BlockIoPlaceholderType.Input;

        public override Type IoElementType => typeof(BooleanIoElement);
    }

    public abstract class NumericInputPlaceholder : BlockIoPlaceholder
    {
        public override BlockIoPlaceholderType Type => BlockIoPlaceholderType.Input;

        public override Type IoElementType => typeof(NumericIoElement);
    }

    public class DigitalInputPlaceholder : BooleanInputPlaceholder
    {
    }

    public class AnalogInputPlaceholder : NumericInputPlaceholder
    {
    }

    public class BooleanOutputPlaceholder : BlockIoPlaceholder
    {
        public override BlockIoPlaceholderType Type => BlockIoPlaceholderType.Output;

        public override Type IoElementType => typeof(BooleanIoElement);
    }

    public class NumericOutputPlaceholder : BlockIoPlaceholder
    {
        public override BlockIoPlaceholderType Type => BlockIoPlaceholderType.Output;

        public override Type IoElementType => typeof(NumericIoElement);
    }

    /// <summary>
    /// The placeholder of the diagram output that the IO element of a block output holds.
    /// </summary>
    public class DiagramOutputPlaceholder : BlockIoPlaceholder
    {
        public override BlockIoPlaceholderType Type => BlockIoPlaceholderType.Output;

        public override Type IoElementType => ParentIoElement is NumericIoElement ? typeof(NumericDiagramOutput) : typeof(BooleanDiagramOutput);
    }
}
