/*
 * Formats each message as a line, indented two spaces per unmatched Enter and tagged with its
 * kind, then either traces it or queues it. All public writers take one lock, so indent, update
 * depth and the pending queue change together; Write itself relies on its callers holding that
 * lock. Enter and Exit should be paired, because Exit only undoes Enter's indent.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace DevExpress.SolriNex.Diagnostics
{
	/// <summary>
	/// The framework's one logger: indented lines written to System.Diagnostics.Trace under a
	/// category (under Mono, MONO_TRACE_LISTENER=Console.Out shows them). Lines sent between
	/// BeginUpdate and the matching EndUpdate are written together. Each area's Log class forwards
	/// to one of these.
	/// </summary>
	public class Logger
	{
		readonly string _Category;
		readonly object _Lock = new object();
		int _Indent;
		int _UpdateLevel;
		System.Collections.ArrayList _Pending = new System.Collections.ArrayList();

		public Logger(string category)
		{
			_Category = category;
		}
		public string Category { get { return _Category; } }
		public void BeginUpdate()
		{
			lock (_Lock)
				_UpdateLevel++;
		}
		public void EndUpdate()
		{
			lock (_Lock)
			{
				if (_UpdateLevel > 0)
					_UpdateLevel--;
				// Only the outermost EndUpdate flushes: after two BeginUpdate calls, the first
				// EndUpdate leaves the depth at 1 and the lines stay queued.
				if (_UpdateLevel == 0)
				{
					foreach (string line in _Pending)
						Trace.WriteLine(line, _Category);
					_Pending.Clear();
				}
			}
		}
		public void Enter(string kind, string message)
		{
			lock (_Lock)
			{
				Write(kind, "> " + message);
				_Indent++;
			}
		}
		public void Exit(string message)
		{
			lock (_Lock)
			{
				if (_Indent > 0)
					_Indent--;
				Write(null, message == null ? "<" : "< " + message);
			}
		}
		public void Send(string kind, string message)
		{
			lock (_Lock)
				Write(kind, message);
		}
		public void SendException(string message, Exception exception)
		{
			Send("Exception", message + Environment.NewLine + exception);
		}
		public static string Format(string format, object[] args)
		{
			if (format == null)
				return string.Empty;
			// With no arguments the format is returned as it is, so braces in it need no escaping.
			if (args == null || args.Length == 0)
				return format;
			return string.Format(format, args);
		}
		void Write(string kind, string message)
		{
			StringBuilder line = new StringBuilder();
			// With an indent of 2 and kind "Info", the line becomes four spaces, then "[Info] ",
			// then the message.
			line.Append(' ', _Indent * 2);
			if (kind != null)
				line.Append('[').Append(kind).Append("] ");
			line.Append(message);
			if (_UpdateLevel > 0)
				_Pending.Add(line.ToString());
			else
				Trace.WriteLine(line.ToString(), _Category);
		}
	}
}
