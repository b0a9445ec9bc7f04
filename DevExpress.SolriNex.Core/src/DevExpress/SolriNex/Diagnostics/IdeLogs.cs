/*
 * Gives the menu, core and project layers each a static log class that forwards to its own Logger,
 * created once and named for its layer; private constructors keep the classes from being
 * instantiated. Format strings and their arguments pass through Logger.Format before Send.
 */
using System;

namespace DevExpress.SolriNex.Diagnostics.Menus
{
	/// <summary>The menu layer's log.</summary>
	public sealed class Log
	{
		static readonly Logger _Logger = new Logger("Menus");
		private Log() { }
		public static void SendMsg(string format, params object[] args)
		{
			_Logger.Send(null, Logger.Format(format, args));
		}
		public static void SendException(string message, Exception exception)
		{
			_Logger.SendException(message, exception);
		}
	}
	/// <summary>The menu layer's debug output (the log, in this build).</summary>
	public sealed class Debug
	{
		/// <summary>
		/// Has no members and cannot be instantiated.
		/// </summary>
		private Debug() { }
	}
}

namespace DevExpress.SolriNex.Diagnostics.Core
{
	/// <summary>The framework core's log.</summary>
	public sealed class Log
	{
		static readonly Logger _Logger = new Logger("Core");
		private Log() { }
		public static void SendMsg(string format, params object[] args)
		{
			_Logger.Send(null, Logger.Format(format, args));
		}
		public static void SendException(string message, Exception exception)
		{
			_Logger.SendException(message, exception);
		}
		public static void SendErrorWithStackTrace(string format, params object[] args)
		{
			// Sent with "Error" as the first argument, and the current stack trace on a new line
			// after the formatted message.
			_Logger.Send("Error", Logger.Format(format, args) + Environment.NewLine + Environment.StackTrace);
		}
	}
}

namespace DevExpress.SolriNex.Diagnostics.Projects
{
	/// <summary>The project layer's log.</summary>
	public sealed class Log
	{
		static readonly Logger _Logger = new Logger("Projects");
		private Log() { }
		public static void SendException(string message, Exception exception)
		{
			_Logger.SendException(message, exception);
		}
	}
}
