// Stand-in for the Unity engine: Debug (the log goes to standard output).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object gate = new object();

		// Writes the message on its own line; safe to call from any thread.
		public static void Log(object message)
		{
			lock (gate)
			{
				Console.WriteLine(message == null ? "Null" : message.ToString());
			}
		}

		// Pausing the editor has no meaning here.
		public static void Break()
		{
		}
	}
}
