/*
 * Records where an I/O element sits on a diagram: its group type and name, type, id, X/Y position
 * and the nested state of the element it holds.
 */
using System;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    [Serializable]
    public class IoPlaceholderState
    {
        public string IoGroupType { get; set; }
        public string IoGroupName { get; set; }
        public IoState IoElementState { get; set; }
        public string Type { get; set; }
        public string Id { get; set; }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
