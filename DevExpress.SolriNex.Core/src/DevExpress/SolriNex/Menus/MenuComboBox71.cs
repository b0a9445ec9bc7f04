/*
 * Wraps an Office CommandBarComboBox so its list can be used with zero-based indexes and a Change
 * event. Every index passed in or out is shifted by one against Office's one-based list. The
 * Change event is forwarded from Office using a reused args object. The drop-down size setters
 * apply only to custom combo boxes and dropdowns.
 */
using System;
using Microsoft.Office.Core;

namespace DevExpress.SolriNex.Menus
{
	public partial class MenuComboBox71 : MenuControl71, IMenuComboBox
	{
		#region Member Variables
		private bool _ChangeHooked = false;
		private MenuComboBoxEventHandler _Change;
		private MenuComboBoxEventArgs _ChangeArgs;
		#endregion

		#region Constructors
		internal MenuComboBox71(CommandBarComboBox comboBox)
			: base(comboBox)
		{
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Runs whenever Office reports a change; unlike the button click, there is no instance
		/// check on Ctrl. The shared args are filled before the handlers run and cleared
		/// afterwards.
		/// </summary>
		private void ehChange(CommandBarComboBox Ctrl)
		{
			if (_Change != null)
			{
				MenuComboBoxEventArgs ea = ChangeArgs;
				ea.SetValues(this);
				_Change(this, ea);
				ea.ClearValues();
			}
		}
		#endregion

		
		#region Private Attributes
		private MenuComboBoxEventArgs ChangeArgs
		{
			get
			{
				if (_ChangeArgs == null)
					_ChangeArgs = new MenuComboBoxEventArgs();
				return _ChangeArgs;
			}
		}
		#endregion

		
		#region Protected Methods

		protected override void DeleteControl()
		{
			UnhookChangeIfNeeded();
			base.DeleteControl();
		}
		#endregion

		#region Other Public Members
		internal CommandBarComboBox ComboBox { get { return (CommandBarComboBox)Control; } }

		public void AddItem(string text, int index)
		{
			if (text == null)
				throw new ArgumentNullException("text");

			// Shifts the index to Office's one-based position. The single-argument overload passes
			// -1, which reaches Office as 0.
			index++;
			ComboBox.AddItem(text, index);
		}
		public void AddItem(string text)
		{
			AddItem(text, -1);
		}
		public void Clear()
		{
			ComboBox.Clear();
		}
		public void RemoveItem(int index)
		{
			// Index 0 removes Office item 1.
			index++;
			ComboBox.RemoveItem(index);
		}

		public int Count
		{
			get { return ComboBox.ListCount; }
		}
		/// <summary>
		/// The value is written only when the control is not built in and is a combo box or dropdown.
		/// Otherwise the write is silently ignored.
		/// </summary>
		public int DropDownLines
		{
			get { return ComboBox.DropDownLines; }
			set
			{
				if (!BuiltIn)
					if (Type == ControlType.MSOControlComboBox
						|| Type == ControlType.MSOControlDropdown)
						ComboBox.DropDownLines = value;
			}
		}
		public int DropDownWidth
		{
			get { return ComboBox.DropDownWidth; }
			set
			{
				if (!BuiltIn)
					if (Type == ControlType.MSOControlComboBox
						|| Type == ControlType.MSOControlDropdown)
						ComboBox.DropDownWidth = value;
			}
		}
		public int HeaderCount
		{
			get { return ComboBox.ListHeaderCount; }
			set { ComboBox.ListHeaderCount = value; }
		}
		/// <summary>
		/// Gives a zero-based view of ListIndex: an Office index of 3 reads as 2, and writing -1
		/// stores 0.
		/// </summary>
		public int SelectedIndex
		{
			get { return ComboBox.ListIndex - 1; }
			set { ComboBox.ListIndex = (value + 1); }
		}
		public ComboStyle Style
		{
			get { return EnumConverter.ToComboStyle(ComboBox.Style); }
			set { ComboBox.Style = EnumConverter.ToMsoComboStyle(value); }
		}
		/// <summary>
		/// Any failure while reading Text returns a fixed placeholder string instead of throwing;
		/// the setter has no such guard.
		/// </summary>
		public string Text
		{
			get
			{
				try
				{
					return ComboBox.Text;
				}
				catch
				{
					return "<<Problem retrieving property>>";
				}
			}
			set { ComboBox.Text = value; }
		}
		/// <summary>
		/// Both accessors reject indexes outside 0..Count-1 with ArgumentOutOfRangeException before
		/// shifting. With Count 0, the message gives the range as 0 to -1.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", Count - 1));
				index++;
				return ComboBox.get_List(index);
			}
			set
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", Count - 1));

				index++;
				ComboBox.set_List(index, value);
			}
		}
		#endregion
		#region Events
		/// <summary>
		/// The handler is added or removed before the hook helper runs.
		/// </summary>
		public event MenuComboBoxEventHandler Change
		{
			add
			{
				_Change += value;
				HookChangeIfNeeded();
			}
			remove
			{
				_Change -= value;
				UnhookChangeIfNeeded();
			}
		}
		#endregion

	}
}
