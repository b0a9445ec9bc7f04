using System;
using System.Collections;

namespace DevExpress.SolriNex.Core
{
	public partial class OptionsChangedEventArgs : EventArgs
	{
		Type[] _Pages;

		public OptionsChangedEventArgs(Type[] pages)
		{
			_Pages = pages == null ? new Type[0] : pages;
		}
		public Type[] Pages { get { return _Pages; } }
	}
	public delegate void OptionsChangedEventHandler(OptionsChangedEventArgs ea);

	/// <summary>The framework's event hub.</summary>
	public sealed partial class EventNexus
	{
		static ArrayList _EventGroups = new ArrayList();

		private EventNexus() { }

		public static event OptionsChangedEventHandler OptionsChanged;

		public static void OnOptionsChanged(OptionsChangedEventArgs ea)
		{
			OptionsChangedEventHandler handler = OptionsChanged;
			if (handler != null)
				handler(ea);
		}
		/// <summary>Asks for the IDE event group (e.g. solution or build events) to be hooked, because a
		/// plug-in waits for one of its events; the host hooks the groups listed in <see cref="EventGroups"/>.</summary>
		public static void EnsureVSEventGroup(string eventGroup)
		{
			if (eventGroup == null || eventGroup.Length == 0)
				return;
			if (!_EventGroups.Contains(eventGroup))
				_EventGroups.Add(eventGroup);
		}
		public static string[] EventGroups { get { return (string[])_EventGroups.ToArray(typeof(string)); } }
	}
}
