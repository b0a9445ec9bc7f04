/*
 * Declares menu contracts: a manager that shows a DXPopupMenu at a point over a control and can be
 * cloned for another form, a drop-down variant that returns an object, and drop-down controls that
 * can be shown and hidden.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.Utils.Menu {
	/// <summary>
	/// The Message is passed by ref, so a handler can change it before later handlers or the caller
	/// see it.
	/// </summary>
	public delegate void DXMenuWndProcHandler(object sender, ref Message m);
	[System.Runtime.InteropServices.ComVisible(false)]
	public interface IDXMenuSupport {
		event DXMenuWndProcHandler WndProc;
	}
	public interface IDXMenuManager {
		void ShowPopupMenu(DXPopupMenu menu, Control control, Point pos);
		IDXMenuManager Clone(Form newForm);
		void DisposeManager();
	}
	public interface IDXDropDownMenuManager : IDXMenuManager {
		object ShowDropDownMenu(DXPopupMenu menu, Control control, Point pos);
	}
	public interface IDXDropDownControl {
		bool Visible { get; }
		void Show(IDXMenuManager manager, Control control, Point pos);
		void Hide();
	}
	public interface IDXDropDownControlEx : IDXDropDownControl {
		/// <summary>
		/// Overload that shows without a manager; Popup and CloseUp mark the open and close.
		/// </summary>
		void Show(Control control, Point pos);
		event EventHandler Popup;
		event EventHandler CloseUp;
	}
}
