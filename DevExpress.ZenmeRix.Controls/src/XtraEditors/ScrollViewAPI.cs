/*
 * Declares scrolling contracts. A scroll bar exposes range, values, large change, size,
 * look-and-feel, painter and view info, and can change its value from a ScrollBarState. A scroll
 * view takes drawing, mouse, keyboard, focus, capture and layout calls and knows its owning
 * XtraScrollableControl.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public enum ScrollBarType { Horizontal, Vertical }
	public interface IScrollBar {
		/// <summary>
		/// Enabled state, width and height are methods here rather than properties.
		/// </summary>
		bool GetEnabled();
		RightToLeft RightToLeft { get; }
		int LargeChange { get; }
		int Maximum { get; }
		int Minimum { get; }
		ScrollBarType ScrollBarType { get; }
		int GetWidth();
		int GetHeight();
		DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo.ScrollBarPainterBase Painter { get; }
		int VisibleValue { get; }
		int Value { get; }
		void Invalidate(Rectangle rect);
		DevExpress.ZenmeRix.Controls.LookAndFeel.UserLookAndFeel LookAndFeel { get; }
		DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo.ScrollBarViewInfo ViewInfo { get; }
		/// <summary>
		/// Takes a part state such as IncAreaPressed rather than a raw value.
		/// </summary>
		void ChangeValueBasedByState(DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo.ScrollBarState state);
	}
	/// <summary>
	/// Names declared in the enclosing namespace win over using imports, so inside this namespace
	/// this type hides System.Windows.Forms.ScrollOrientation; code that imports both namespaces
	/// must qualify the name.
	/// </summary>
	public enum ScrollOrientation { HorizontalScroll, VerticalScroll };
	public delegate void XtraScrollEventHandler(object sender, XtraScrollEventArgs e);
	public interface IScrollView {
		void DoDraw(GraphicsCache g, Rectangle clipRect);
		void OnMouseDown(MouseEventArgs e);
		void OnMouseLeave(EventArgs e);
		void OnMouseMove(MouseEventArgs e);
		void OnMouseUp(MouseEventArgs e);
		void OnKeyDown(KeyEventArgs e);
		void OnLostFocus(EventArgs e);
		void OnLostCapture();
		void Invalidate();
		void PerformLayout();
		Rectangle Bounds { get; set; }
		XtraScrollableControl Owner { get; }
	}
}
