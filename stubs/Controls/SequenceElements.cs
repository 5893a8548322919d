// Stand-in for the sequence state of the editor (Dravevio.NextGenAP.Controls.SequenceElements): a state with its own diagram.
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.Io;

namespace Dravevio.NextGenAP.Controls.SequenceElements
{
    public class SequenceStateElement : BaseElement, IStateExtractable
    {
        public string DisplayName { get; set; }

        public int Order { get; set; }

        public int OrderInGroup { get; set; }

        public DiagramHost DiagramHost { get; set; } = new DiagramHost();

        /// <summary>
        /// Lays the state out again; nothing is drawn here.
        /// </summary>
        public void InvalidateMeasure()
        {
        }

        /// <summary>
        /// Lays the state out again; nothing is drawn here.
        /// </summary>
        public void InvalidateArrange()
        {
        }

        /// <summary>
        /// Draws the state again; nothing is drawn here.
        /// </summary>
        public void InvalidateVisual()
        {
        }
    }
}
