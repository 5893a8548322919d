using System;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    /// <summary>
    /// Class that defines how to save the point of connections.
    /// </summary>
    [Serializable]
    public class PointState
    {
        /// <summary>
        /// Gets or sets the x position.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the y position.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointState"/> class.
        /// </summary>
        public PointState()
        {

        }
    }
}
