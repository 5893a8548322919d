// Stand-in for the connection path of the editor's core library (Dravevio.NextGenAP.Core.Models.Pathfinding).
using System.Collections.Generic;
using System.Windows;

namespace Dravevio.NextGenAP.Core.Models.Pathfinding
{
    public class Path
    {
        public bool IsFound { get; set; }

        public List<Point> AllPoints { get; } = new List<Point>();

        public List<Point> PathPoints { get; } = new List<Point>();

        public List<Point> MergedPoints { get; } = new List<Point>();
    }
}
