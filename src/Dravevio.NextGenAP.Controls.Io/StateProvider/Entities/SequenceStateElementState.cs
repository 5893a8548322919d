/*
 * A plain, serializable property bag for one sequence state, pairing its ordering and canvas
 * coordinates with a nested DiagramHostState.
 */
using System;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    [Serializable]
    public class SequenceStateElementState
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
        public int Order { get; set; }
        public string Type { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public DiagramHostState DiagramHostState { get; set; }
    }
}
