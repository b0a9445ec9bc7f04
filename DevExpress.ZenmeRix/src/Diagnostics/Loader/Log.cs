/*
 * Static front for the loader's logging. Every method forwards to one shared Logger: format
 * strings go through Logger.Format first, and the ImageType's enum name is passed as the line's
 * kind, or null for plain lines. Enter and Exit are passed through as a pair.
 */
using System;
using System.Diagnostics;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.ZenmeRix.Diagnostics.Loader
{
	/// <summary>The loader's log: the framework's logger under the category "Loader"; the image type
	/// names the line's kind.</summary>
	public sealed class Log
	{
		static readonly Logger _Logger = new Logger("Loader");

		/// <summary>
		/// The constructor is private, so the class has no instances.
		/// </summary>
		private Log() { }

		public static void BeginUpdate() { _Logger.BeginUpdate(); }
		public static void EndUpdate() { _Logger.EndUpdate(); }
		public static void Enter(string message) { _Logger.Enter(null, message); }
		public static void Enter(ImageType imageType, string format, params object[] args) { _Logger.Enter(imageType.ToString(), Logger.Format(format, args)); }
		public static void Exit() { _Logger.Exit(null); }
		public static void Exit(string format, params object[] args) { _Logger.Exit(Logger.Format(format, args)); }
		public static void SendMsg(string format, params object[] args) { _Logger.Send(null, Logger.Format(format, args)); }
		public static void SendMsg(ImageType imageType, string format, params object[] args) { _Logger.Send(imageType.ToString(), Logger.Format(format, args)); }
		/// <summary>
		/// A warning is an ordinary Send whose kind is the Warning image type's name.
		/// </summary>
		public static void SendWarning(string format, params object[] args) { _Logger.Send(ImageType.Warning.ToString(), Logger.Format(format, args)); }
		public static void SendException(string message, Exception exception) { _Logger.SendException(message, exception); }
		/// <summary>
		/// Skipping one frame starts the trace at the caller of SendStackTrace, and false leaves
		/// out file and line information.
		/// </summary>
		public static void SendStackTrace(string message) { _Logger.Send(ImageType.CallStack.ToString(), message + Environment.NewLine + new StackTrace(1, false)); }
	}
}
