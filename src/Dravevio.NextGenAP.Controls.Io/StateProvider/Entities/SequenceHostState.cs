/*
 * Stores a sequence program's saved state: a base element, a list of sequence elements, the order
 * of the active state, an id, and the same connection, crossing-point and arrow-position lists
 * that DiagramHostState uses. The class implements IState.
 */
using System;
using System.Collections.Generic;
using Dravevio.NextGenAP.Core.Io;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    [Serializable]
    public class SequenceHostState : IState
    {
        public SequenceStateElementState BaseProgramStateElement { get; set; }
        public List<SequenceStateElementState> SequenceProgramStateElements { get; set; }
        public int OrderOfActiveState { get; set; }
        public string Id { get; set; }
        public List<ConnectionState> Connections { get; set; }
        public List<PointState> CrossingPoints { get; set; }
        public List<PointState> ArrowPositions { get; set; }

        /// <summary>
        /// Only the four lists are created here, so BaseProgramStateElement and Id stay null and
        /// OrderOfActiveState stays 0 until they are assigned.
        /// </summary>
        public SequenceHostState()
        {
            CrossingPoints = new List<PointState>();
            Connections = new List<ConnectionState>();
            SequenceProgramStateElements = new List<SequenceStateElementState>();
            ArrowPositions = new List<PointState>();
        }
    }
}
