/*
 * Attaches the wrapped command bar button's Click event to ehClick, and the combo box's Change
 * event to ehChange, only while a handler is stored in _Click or _Change. The matching flag is set
 * when a handler is attached, so each one is added once and removed once.
 */
using System;

namespace DevExpress.SolriNex.Menus
{
	public partial class MenuButton70
	{
		void HookClickIfNeeded()
		{
			if (!_ClickHooked && _Click != null)
			{
				Button.Click += new Microsoft.VisualStudio.CommandBars._CommandBarButtonEvents_ClickEventHandler(ehClick);
				_ClickHooked = true;
			}
		}
		void UnhookClickIfNeeded()
		{
			if (_ClickHooked && _Click == null)
			{
				Button.Click -= new Microsoft.VisualStudio.CommandBars._CommandBarButtonEvents_ClickEventHandler(ehClick);
				_ClickHooked = false;
			}
		}
	}

	public partial class MenuComboBox70
	{
		void HookChangeIfNeeded()
		{
			if (!_ChangeHooked && _Change != null)
			{
				ComboBox.Change += new Microsoft.VisualStudio.CommandBars._CommandBarComboBoxEvents_ChangeEventHandler(ehChange);
				_ChangeHooked = true;
			}
		}
		void UnhookChangeIfNeeded()
		{
			if (_ChangeHooked && _Change == null)
			{
				ComboBox.Change -= new Microsoft.VisualStudio.CommandBars._CommandBarComboBoxEvents_ChangeEventHandler(ehChange);
				_ChangeHooked = false;
			}
		}
	}
}
