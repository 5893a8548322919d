using System;
using System.Collections.Generic;
using Dravevio.NextGenAP.Controls.BlockElements;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider.Entities
{
    /// <summary>
    /// Class that defines how to save the DiagramBlocks.
    /// </summary>
    [Serializable]
    public class BlockState
    {
        #region Properties

        /// <summary>
        /// Gets or sets the identifier of the block.
        /// </summary>
        public uint BlockIdentifier;

        /// <summary>
        /// Gets or sets the order of the application (automatically calculated during serialization).
        /// </summary>
        public int Order;

        /// <summary>
        /// Gets or sets the ID (calculated from execution context).
        /// </summary>
        public uint ExecutionId;

        /// <summary>
        /// Gets or sets the identifier of the control.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name as shown in the HMI.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the short or invariant name of the block (unique).
        /// </summary>
        public string ShortName { get; set; }

        /// <summary>
        /// Gets or sets the type of the application.
        /// </summary>
        public string Type { get; set; }

        #region Canvas

        /// <summary>
        /// Gets or sets the x position of the block.
        /// </summary>
        public double X { get; set; }

        /// <summary>
        /// Gets or sets the y position of the block.
        /// </summary>
        public double Y { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this block is extendable, e.g. the block supports additional inputs.
        /// </summary>
        /// <value>
        /// <c>true</c> if this block is extendable; otherwise, <c>false</c>.
        /// </value>
        public bool IsExtendable { get; set; }

        /// <summary>
        /// Gets or sets the placeholders that are defined on this block.
        /// </summary>
        public List<IoPlaceholderState> PlaseholderStates { get; set; }

        /// <summary>
        /// Gets or sets maximum amount of inputs till the automatic placement of another block
        /// </summary>
        public int MaxVisibleInputCount { get; set; }

        /// <summary>
        /// Gets or sets the mimimun amount of inputs till the automatic placement of another block
        /// </summary>
        public int MinVisibleInputCount { get; set; }

        /// <summary>
        /// Gets or sets the block type.
        /// </summary>
        public BlockType BlockType { get; set; }

        #endregion

        #region Additional Inputs

        /// <summary>
        /// Gets or sets the additional input groups
        /// </summary>
        public List<InputGroupState> AdditiveInputGroups { get; set; }

        /// <summary>
        /// Gets or sets the next additional input group with a free input available
        /// </summary>
        public int NextAdditiveInputGroup { get; set; }

        /// <summary>
        /// Gets or sets the index to place the next additional input, 
        /// if the only input group has only one additional input available
        /// </summary>
        public int NextAdditiveInputInOnlyInputGroup { get; set; }

        /// <summary>
        /// Gets or sets the next index to place the next additional input group, 
        /// if the only input group has only one additional input available, 
        /// because the additional input group has to be placed after the next additional input
        /// </summary>
        public int DestinationIndexForNextAdditiveInputGroup { get; set; }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockState"/> class.
        /// </summary>
        public BlockState()
        {
            // Collections start empty rather than null, so code building a state can add
            // placeholders and input groups straight away, and a block without any still carries
            // an empty list instead of null.
            PlaseholderStates = new List<IoPlaceholderState>();

            // An empty list here means the block has no additional input groups; the Next... and
            // DestinationIndex... values below keep their default of 0 until set.
            AdditiveInputGroups = new List<InputGroupState>();
        }

        #endregion

        #region InputGroupState

        /// <summary>
        /// One additional input group of a block; its inputs are kept in the order they were added
        /// to the list.
        /// </summary>
        public class InputGroupState
        {
            #region Propertie

            /// <summary>
            /// Gets or sets the inputs of the additional input group
            /// </summary>
            public List<InputState> Inputs { get; set; }

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="InputGroupState"/> class.
            /// </summary>
            public InputGroupState()
            {
                // Starts empty so a new group can be filled by adding inputs directly, and a group
                // with no inputs holds an empty list rather than null.
                Inputs = new List<InputState>();
            }

            #endregion
        }
        #endregion

        #region InputState

        /// <summary>
        /// One additional input. Its Type is an int, separate from the string Type of the owning
        /// BlockState, so the two are not interchangeable when mapping.
        /// </summary>
        public class InputState
        {
            #region Propertie

            /// <summary>
            /// Gets or sets the name of the additional input
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Gets or sets the type of the additional input
            /// </summary>
            public int Type { get; set; }

            #endregion

            #region Constructor

            /// <summary>
            /// Initializes a new instance of the <see cref="InputState"/> class.
            /// </summary>
            public InputState()
            {

            }

            #endregion
        }

        #endregion
    }
}
