using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.Core
{
	/// <summary>Asks the options dialog to show the page with that name.</summary>
	public class SetNewOptionPageEventArgs : EventArgs
	{
		string _PageName;

		public SetNewOptionPageEventArgs(string pageName)
		{
			_PageName = pageName;
		}
		public string PageName { get { return _PageName; } }
	}
	public delegate void SetNewOptionPageEventHandler(SetNewOptionPageEventArgs ea);

	public sealed partial class EventNexus
	{
		public static event SetNewOptionPageEventHandler SetNewOptionPage;

		public static void OnSetNewOptionPage(SetNewOptionPageEventArgs ea)
		{
			SetNewOptionPageEventHandler handler = SetNewOptionPage;
			if (handler != null)
				handler(ea);
		}
	}

	/// <summary>A page is built by the designer's InitializeComponent, which brackets it with BeginInit/EndInit.</summary>
	public partial class OptionsPage : ISupportInitialize
	{
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
	}

	public sealed partial class SolriNex
	{
		/// <summary>String helpers.</summary>
		public static partial class StrUtil
		{
			public static bool IsNullOrEmpty(string text)
			{
				return text == null || text.Length == 0;
			}
		}
	}
}
