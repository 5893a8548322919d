/*
 * Pairs each input placeholder in a diagram with the block at the other end of its connection. For
 * every connection, both endpoint ids are resolved to placeholder states and their owning blocks
 * by a linear search over the diagram's blocks. Each placeholder's runtime type is loaded from its
 * stored type name, and the side whose type derives from the boolean or numeric input placeholder
 * class is recorded. The constant reuses BinaryProcessor's IO address key, so mappers that
 * exchange the address dictionary share one name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.ProgramEntities;
using Dravevio.NextGenAP.Controls.Io.StateProvider.Entities;
using Dravevio.NextGenAP.Core.Converters;

namespace Dravevio.NextGenAP.Controls.Io.ProgramBinaryProvider.Converters
{
    public static class MapperHelper
    {
        /// <summary>
        /// Name of the mapper property holding the data section address of each mapped IO element state.
        /// </summary>
        public const string IoStatesWithId = BinaryProcessor.ValueIoAddressesNextStart;

        /// <summary>
        /// Convenience overload that inspects only the sequence step's own diagram.
        /// </summary>
        public static IDictionary<IoPlaceholderState, BlockState> CollectConnectionsToInputs(SequenceStateElementState sequenceStepState)
        {
            return CollectConnectionsToInputs(sequenceStepState.DiagramHostState);
        }

        public static IDictionary<IoPlaceholderState, BlockState> CollectConnectionsToInputs(DiagramHostState diagramHostState)
        {
            var inputsAndCorrespondingBlock = new Dictionary<IoPlaceholderState, BlockState>();
            // If the output end is an input-derived placeholder, it becomes the key; otherwise the
            // input end is checked. A connection with neither end qualifying is skipped, and when
            // both qualify only the output end is recorded.
            foreach (var connection in diagramHostState.Connections)
            {
                var outPlaceholder = GetPlaceHolderStateById(diagramHostState.Blocks, connection.OutputElement);
                // Type.GetType returns null for a name it cannot resolve, such as a type in an
                // assembly that is not loaded, and that case is raised as an exception here.
                var outPlaceholderType = Type.GetType(outPlaceholder.Type);
                if (outPlaceholderType == null)
                {
                    throw new Exception("Type of IOPlaceholderState not found!");
                }

                var inPlaceholder = GetPlaceHolderStateById(diagramHostState.Blocks, connection.InputElement);
                var inPlaceholderType = Type.GetType(inPlaceholder.Type);
                if (inPlaceholderType == null)
                {
                    throw new Exception("Type of IOPlaceholderState not found!");
                }

                var outBlock = GetBlockStateById(diagramHostState.Blocks, connection.OutputElement);
                if (outBlock == null)
                {
                    throw new Exception("Block with given IoPlaceholderState was not found.");
                }

                var inBlock = GetBlockStateById(diagramHostState.Blocks, connection.InputElement);
                if (inBlock == null)
                {
                    throw new Exception("Block with given IoPlaceholderState was not found.");
                }

                // IsSubclassOf is false for the class itself, so only derived placeholder types
                // count. Add throws if the placeholder is already a key, for example when it
                // appears in two connections.
                if (outPlaceholderType.IsSubclassOf(typeof(BooleanInputPlaceholder)) || outPlaceholderType.IsSubclassOf(typeof(NumericInputPlaceholder)))
                {
                    inputsAndCorrespondingBlock.Add(outPlaceholder, inBlock);
                }
                else if (inPlaceholderType.IsSubclassOf(typeof(BooleanInputPlaceholder)) || inPlaceholderType.IsSubclassOf(typeof(NumericInputPlaceholder)))
                {
                    inputsAndCorrespondingBlock.Add(inPlaceholder, outBlock);
                }
            }

            return inputsAndCorrespondingBlock;
        }

        private static BlockState GetBlockStateById(IEnumerable<BlockState> blockStates, object id)
        {
            // Ids arrive as object and must be strings, or the cast throws; the first block owning
            // that placeholder is returned, or null.
            var placeholderId = (string)id;
            return blockStates.FirstOrDefault(blockState => blockState.PlaseholderStates.Any(y => y.Id.Equals(placeholderId)));
        }

        private static IoPlaceholderState GetPlaceHolderStateById(IEnumerable<BlockState> blockStates, object id)
        {
            // Returns the first match in block order, or null when no block holds the id.
            var placeholderId = (string)id;
            foreach (BlockState blockState in blockStates)
            {
                foreach (var plaseholderState in blockState.PlaseholderStates)
                {
                    if (plaseholderState.Id.Equals(placeholderId))
                    {
                        return plaseholderState;
                    }
                }
            }

            return null;
        }
    }
}
