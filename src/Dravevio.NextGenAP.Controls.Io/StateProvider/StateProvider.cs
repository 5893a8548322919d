/*
 * Abstract base for turning an object into a state value and rebuilding program states and
 * connections from that state.
 */
using System.Collections.Generic;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Core.Io;

namespace Dravevio.NextGenAP.Controls.Io.StateProvider
{
    public abstract class StateProvider<TObject, TState>
    {
        public abstract TState GetSequenceHostState(TObject obj);

        /// <summary>
        /// Sequence states, the base program state and the connection list all come back through
        /// out parameters, built with the given connection factory.
        /// </summary>
        public abstract void RestoreFromState(TState state,
            out IEnumerable<IStateExtractable> sequenceProgramStates,
            out IStateExtractable baseProgramState, BaseConnectionFactory connectionFactory,
            out List<BaseConnectionElement> connections);
    }
}
