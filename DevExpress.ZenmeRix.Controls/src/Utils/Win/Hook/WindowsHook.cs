/*
 * Declares hook contracts: a handler that takes the message by ref, a delegate shaped like a
 * native Win32 hook procedure, and controllers exposing an owner handle and pre- and post-filter
 * methods that return bool.
 */
using System;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.Utils.Win.Hook {
	public delegate void MsgEventHandler(object sender, ref Message msg);
	public delegate int Hook(int ncode, IntPtr wParam, IntPtr lParam);
	public interface IHookController {
		IntPtr OwnerHandle { get; }
		bool InternalPreFilterMessage(int Msg, Control wnd, IntPtr HWnd, IntPtr WParam, IntPtr LParam);
		bool InternalPostFilterMessage(int Msg, Control wnd, IntPtr HWnd, IntPtr WParam, IntPtr LParam);
	}
	public interface IHookController2 : IHookController {
		/// <summary>
		/// Extends the controller with a by-ref message callback, so the message can be changed in
		/// place.
		/// </summary>
		void WndGetMessage(ref Message msg);
	}
}
