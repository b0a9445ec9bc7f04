/*
 * Writes parser messages to the trace listeners under the category "Parser"; errors carry an
 * "Error: " prefix, the stack-trace form adds the current stack on a new line, and exceptions are
 * written in their string form after "Exception: ".
 */
using System;
using System.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Parser
{
	/// <summary>
	/// The parser's log, as 004 calls it. Messages go to the trace listeners.
	/// </summary>
	public static partial class Log
	{
		public static void SendMsg(string message)
		{
			Trace.WriteLine(message, "Parser");
		}
		public static void SendError(string message)
		{
			Trace.WriteLine("Error: " + message, "Parser");
		}
		public static void SendErrorWithStackTrace(string message)
		{
			Trace.WriteLine("Error: " + message + Environment.NewLine + Environment.StackTrace, "Parser");
		}
		public static void SendException(Exception exception)
		{
			Trace.WriteLine("Exception: " + exception, "Parser");
		}
		public static void SendException(string message, Exception exception)
		{
			Trace.WriteLine("Exception: " + message + ": " + exception, "Parser");
		}
	}
}
