/*
 * Declares a popup contract (close, window and a mouse-click check) and a popup service. The
 * service takes visibility changes and window messages, returning bool results, is notified when
 * popups show and close, and updates topmost state and form focus by handle.
 */
using System;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.Utils.Win {
	public interface IPopupControl {
		void ClosePopup();
		Control PopupWindow { get; }
		bool AllowMouseClick(Control control, System.Drawing.Point mousePosition);
	}
	public interface IPopupServiceControl {
		bool SetVisibleCore(Control control, bool newVisible);
		bool SetSimpleVisibleCore(Control control, IntPtr parentForm, bool newVisible);
		bool WndProc(ref Message m);
		bool IsDummy { get; }
		void UpdateTopMost(IntPtr handle);
		void PopupShowing(IPopupControl popup);
		void PopupClosed(IPopupControl popup);
		void EmulateFormFocus(IntPtr formHandle);
	}
}
