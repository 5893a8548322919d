namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    /// <summary>
    /// Class that defines how to save every crossing info.
    /// </summary>
    [System.Serializable]
    public class CrossingInfoState
    {
        /// <summary>
        /// Gets or sets the point.
        /// </summary>
        public PointState Point { get; set; }

        /// <summary>
        /// Gets or sets the directions of the crossing.
        /// </summary>
        public int Directions { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CrossingInfoState"/> class.
        /// </summary>
        public CrossingInfoState()
        {
            // Point starts as a PointState at 0,0 instead of null, so X and Y can be set directly
            // on a new crossing info.
            Point = new PointState();
        }
    }
}
