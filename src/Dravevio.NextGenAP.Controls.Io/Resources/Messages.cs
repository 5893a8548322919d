using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Io.Resources
{
    /// <summary>
    /// Messages of the program entities, looked up by their number.
    /// </summary>
    internal static class Messages
    {
        private static readonly Dictionary<int, string> _messages = new Dictionary<int, string>
        {
            { 1056, "The container is not a program info container." }
        };

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not in the table.
        /// </summary>
        internal static string GetString(int id)
        {
            return _messages[id];
        }
    }
}
