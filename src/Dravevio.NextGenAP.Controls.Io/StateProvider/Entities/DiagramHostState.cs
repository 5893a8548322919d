/*
 * Holds a diagram's saved layout as plain serializable lists of blocks, connections, crossing
 * points, arrow positions and stand-alone input states, with no behaviour beyond creating those
 * lists.
 */
using System;
using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    [Serializable]
    public class DiagramHostState
    {
        public List<BlockState> Blocks { get; set; }
        public List<ConnectionState> Connections { get; set; }
        public List<PointState> CrossingPoints { get; set; }
        public List<PointState> ArrowPositions { get; set; }
        public List<IoState> StandAloneInputStates { get; set; }

        /// <summary>
        /// Every list starts empty instead of null, so code that reads a freshly built state can
        /// enumerate it without null checks.
        /// </summary>
        public DiagramHostState()
        {
            StandAloneInputStates = new List<IoState>();
            Blocks = new List<BlockState>();
            Connections = new List<ConnectionState>();
            CrossingPoints = new List<PointState>();
            ArrowPositions = new List<PointState>();
        }
    }
}
