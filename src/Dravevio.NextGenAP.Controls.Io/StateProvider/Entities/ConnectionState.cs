using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    /// <summary>
    /// Class that defines how to save every connection.
    /// </summary>
    [System.Serializable]
    public class ConnectionState
    {
        /// <summary>
        /// Gets or sets the connectio identifire.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the output element.
        /// </summary>
        public string OutputElement { get; set; }

        /// <summary>
        /// Gets or sets the id of the input element.
        /// </summary>
        public string InputElement { get; set; }

        /// <summary>
        /// Gets or sets the points of the pathfinder.
        /// </summary>
        public List<PointState> PathPoints { get; set; }

        /// <summary>
        /// Gets or sets all points.
        /// </summary>
        public List<PointState> AllPoints { get; set; }

        /// <summary>
        /// Gets or sets the merged points.
        /// </summary>
        public List<PointState> MergedPoints { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is found.
        /// </summary>
        public bool IsFound { get; set; }

        /// <summary>
        /// Gets or sets the crossing infos.
        /// </summary>
        public List<CrossingInfoState> CrossingInfos { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionState"/> class.
        /// </summary>
        public ConnectionState()
        {
            // All point and crossing lists start empty, so a connection whose path has not been
            // computed yet still holds non-null collections that can be iterated or added to
            // without null checks.
            PathPoints = new List<PointState>();

            AllPoints = new List<PointState>();

            MergedPoints = new List<PointState>();

            // A connection without crossings keeps an empty list here rather than null.
            CrossingInfos = new List<CrossingInfoState>();
        }

    }
}
