// Stand-in for the connections of the editor (Dravevio.NextGenAP.Controls.Models.ConnectionFactory and
// .ConnectionElements): the factory keeps the crossing points and arrow positions of a canvas,
// a connection links an output element to an input element.
using System.Collections.Generic;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Models.ConnectionFactory
{
    public class BaseConnectionFactory
    {
        public List<Point> CrossingPoints { get; } = new List<Point>();

        public List<Point> ArrowPositions { get; } = new List<Point>();
    }
}

namespace Dravevio.NextGenAP.Controls.ConnectionElements
{
    public class DiagramHostConnectionElement : BaseConnectionElement
    {
        public DiagramHostConnectionElement(BaseConnectionFactory connectionFactory, BlockIoPlaceholder outputPlaceholder, BlockIoPlaceholder inputPlaceholder)
            : base(outputPlaceholder, inputPlaceholder)
        {
        }
    }

    public class SequenceHostConnectionElement : BaseConnectionElement
    {
        public SequenceHostConnectionElement(BaseConnectionFactory connectionFactory, SequenceStateElement outputState, SequenceStateElement inputState)
            : base(outputState, inputState)
        {
        }
    }
}
