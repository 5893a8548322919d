// Stand-in for the canvases of the editor (Dravevio.NextGenAP.Controls.Hosts): a diagram host holds blocks,
// stand-alone IO elements and connections; a sequence host holds sequence states and their connections.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public class DiagramHost
    {
        public DiagramHost()
        {
            Items.CollectionChanged += (sender, e) =>
            {
                foreach (var block in e.NewItems?.OfType<BlockElement>() ?? Enumerable.Empty<BlockElement>())
                    block.Parent = this;
            };
        }

        public BaseConnectionFactory ConnectionFactory { get; } = new BaseConnectionFactory();

        public ObservableCollection<object> Items { get; } = new ObservableCollection<object>();

        public IEnumerable<BaseBlockIoElement> GetStandAloneIoElements()
        {
            return Items.OfType<BaseBlockIoElement>();
        }

        public BlockIoPlaceholder GetIoPlaceholder(Guid id)
        {
            return Items.OfType<BlockElement>()
                .SelectMany(x => x.InputPlaceholders.Concat(x.GetAdditionalOutputs()).Concat(new[] { x.OutputPlaceholder }))
                .FirstOrDefault(x => x != null && x.Id == id);
        }

        /// <summary>
        /// Connects a block output to a block input; an empty input takes the plain IO element of its type.
        /// </summary>
        public void AddConnection(BlockIoPlaceholder outputPlaceholder, BlockIoPlaceholder inputPlaceholder)
        {
            if (inputPlaceholder.IoElement == null)
                inputPlaceholder.SetIoElement((BaseIoElement)Activator.CreateInstance(inputPlaceholder.IoElementType));
            Items.Add(new DiagramHostConnectionElement(ConnectionFactory, outputPlaceholder, inputPlaceholder));
        }
    }

    public class SequenceHost
    {
        public Guid Id { get; } = Guid.NewGuid();

        public BaseConnectionFactory ConnectionFactory { get; } = new BaseConnectionFactory();

        public SequenceStateElement BaseProgramSequenceState { get; set; }

        public SequenceStateElement ActiveSequenceState { get; set; }

        public List<object> Items { get; } = new List<object>();

        public static int GetOrderOfActiveSequenceState(SequenceHost sequenceHost)
        {
            return sequenceHost.ActiveSequenceState?.Order ?? 0;
        }
    }
}
