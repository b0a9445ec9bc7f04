using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>The IDE's events as a plug-in hooks them: each handler goes to the framework's event hub.</summary>
	public partial class StandardPlugIn
	{
		DefaultHandler _AfterClosingSolution;
		DocumentEventHandler _DocumentClosing;

		public event EditorPaintEventHandler EditorPaintForeground
		{
			add { EventNexus.EditorPaintForeground += value; }
			remove { EventNexus.EditorPaintForeground -= value; }
		}
		public event OptionsChangedEventHandler OptionsChanged
		{
			add { EventNexus.OptionsChanged += value; }
			remove { EventNexus.OptionsChanged -= value; }
		}
		public event TextChangedEventHandler TextChanged
		{
			add { EventNexus.TextChanged += value; }
			remove { EventNexus.TextChanged -= value; }
		}
		/// <summary>Raised before a document closes (the IDE stand-in closes none while a plug-in runs).</summary>
		public event DocumentEventHandler DocumentClosing
		{
			add { _DocumentClosing += value; }
			remove { _DocumentClosing -= value; }
		}
		/// <summary>Raised after the solution closed.</summary>
		public event DefaultHandler AfterClosingSolution
		{
			add { _AfterClosingSolution += value; }
			remove { _AfterClosingSolution -= value; }
		}
	}
}
