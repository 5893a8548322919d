// Stand-in for the IO elements of the editor's diagram controls (Dravevio.NextGenAP.Controls.IOElements.BlockIoElements):
// the plain boolean and numeric elements of block outputs and connected inputs, and the drive inputs,
// constants and parameters derived from them.
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements
{
    public class BooleanIoElement : BaseBlockIoElement
    {
        public BooleanIoElement()
        {
        }

        public BooleanIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }

        public ValueInverter ValueInverter { get; private set; } = new ValueInverter();

        public override object DeepCopy()
        {
            var copy = (BooleanIoElement)base.DeepCopy();
            copy.ValueInverter = new ValueInverter { SelectedItem = ValueInverter.SelectedItem };
            return copy;
        }
    }

    public class NumericIoElement : BaseBlockIoElement
    {
        public NumericIoElement()
        {
        }

        public NumericIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }
}

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.BooleanIoElements
{
    public class DigitalIoElement : BooleanIoElement
    {
        public DigitalIoElement()
        {
        }

        public DigitalIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class ConstantBooleanIoElement : BooleanIoElement
    {
        public ConstantBooleanIoElement()
        {
        }

        public ConstantBooleanIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class ParameterBooleanIoElement : BooleanIoElement
    {
        public ParameterBooleanIoElement()
        {
        }

        public ParameterBooleanIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }
}

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements.DoubleIoElements
{
    public class AnalogIoElement : NumericIoElement
    {
        public AnalogIoElement()
        {
        }

        public AnalogIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class ConstantNumericIoElement : NumericIoElement
    {
        public ConstantNumericIoElement()
        {
        }

        public ConstantNumericIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class ParameterNumericIoElement : NumericIoElement
    {
        public ParameterNumericIoElement()
        {
        }

        public ParameterNumericIoElement(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }
}
