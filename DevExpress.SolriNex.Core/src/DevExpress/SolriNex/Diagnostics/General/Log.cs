/*
 * Writes general-layer messages to the trace listeners under the category "General"; errors carry
 * an "Error: " prefix, the stack-trace form adds the current stack on a new line, and exceptions
 * are written in their string form after "Exception: ".
 */
using System;
using System.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.General
{
	/// <summary>
	/// The general log, as 004 calls it. Messages go to the trace listeners.
	/// </summary>
	public static class Log
	{
		public static void SendMsg(string message)
		{
			Trace.WriteLine(message, "General");
		}
		public static void SendError(string message)
		{
			Trace.WriteLine("Error: " + message, "General");
		}
		public static void SendErrorWithStackTrace(string message)
		{
			Trace.WriteLine("Error: " + message + Environment.NewLine + Environment.StackTrace, "General");
		}
		public static void SendException(Exception exception)
		{
			Trace.WriteLine("Exception: " + exception, "General");
		}
		public static void SendException(string message, Exception exception)
		{
			Trace.WriteLine("Exception: " + message + ": " + exception, "General");
		}
	}
}
