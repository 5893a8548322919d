// Stand-in for the diagram outputs of the editor's diagram controls (Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs):
// drive outputs, parameter outputs and state transitions that a block output writes to.
using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs
{
    public class BooleanDiagramOutput : BaseDiagramOutputElement
    {
        public BooleanDiagramOutput()
        {
        }

        public BooleanDiagramOutput(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class DigitalDiagramOutput : BooleanDiagramOutput
    {
        public DigitalDiagramOutput()
        {
        }

        public DigitalDiagramOutput(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class ParameterBooleanDiagramOutput : BooleanDiagramOutput
    {
        public ParameterBooleanDiagramOutput()
        {
        }

        public ParameterBooleanDiagramOutput(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    /// <summary>
    /// Switches the sequence program to the state whose order is <see cref="BaseIoElement.Order"/>.
    /// </summary>
    public class StateTransitionDiagramOutput : BooleanDiagramOutput
    {
    }
}

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.NumericDiagramOutputs
{
    public class NumericDiagramOutput : BaseDiagramOutputElement
    {
        public NumericDiagramOutput()
        {
        }

        public NumericDiagramOutput(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class AnalogDiagramOutput : NumericDiagramOutput
    {
        public AnalogDiagramOutput()
        {
        }

        public AnalogDiagramOutput(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }

    public class ParameterNumericDiagramOutput : NumericDiagramOutput
    {
        public ParameterNumericDiagramOutput()
        {
        }

        public ParameterNumericDiagramOutput(string displayName, string shortName) : base(displayName, shortName)
        {
        }
    }
}
