using System.Collections.Generic;

namespace jj7cQEVKIT4cqBsVWx
{
	/// <summary>
	/// Messages of the program entities, looked up by their number.
	/// </summary>
	internal static class YGXXQdeNG56VeXJSHR
	{
		private static readonly Dictionary<int, string> _messages = new Dictionary<int, string>
		{
			{ 1056, "The container is not a program info container." }
		};

		internal static string hoTiY4typj(int id)
		{
			return _messages[id];
		}
	}
}
