using System;
using DevExpress.SolriNex.Diagnostics;

namespace DevExpress.SolriNex.Diagnostics.Wizards
{
	/// <summary>The wizards' log: the framework's logger under the category "Wizards".</summary>
	public sealed class Log
	{
		static readonly Logger _Logger = new Logger("Wizards");

		private Log() { }

		public static void SendException(string message, Exception exception) { _Logger.SendException(message, exception); }
		public static void SendException(Exception exception) { _Logger.SendException(null, exception); }
	}
}
