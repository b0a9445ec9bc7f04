using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>
	/// A panel that scrolls its content; scroll events carry the XtraEditors orientation.
	/// </summary>
	public class XtraScrollableControl : ScrollableControl {
		public XtraScrollableControl() { AutoScroll = true; }
	}
	public class XtraScrollEventArgs : EventArgs {
		ScrollOrientation orientation;
		int oldValue, newValue;
		public XtraScrollEventArgs(ScrollOrientation orientation, int oldValue, int newValue) {
			this.orientation = orientation;
			this.oldValue = oldValue;
			this.newValue = newValue;
		}
		public ScrollOrientation ScrollOrientation { get { return orientation; } }
		public int OldValue { get { return oldValue; } }
		public int NewValue { get { return newValue; } }
	}
	public class GroupCaptionCustomDrawEventArgs : EventArgs {
		GraphicsCache cache;
		Rectangle captionBounds;
		public GroupCaptionCustomDrawEventArgs(GraphicsCache cache, Rectangle captionBounds) {
			this.cache = cache;
			this.captionBounds = captionBounds;
		}
		public GraphicsCache Cache { get { return cache; } }
		public Rectangle CaptionBounds { get { return captionBounds; } }
		public bool Handled;
	}
}
namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>
	/// Draws a scroll bar from its view info.
	/// </summary>
	public class ScrollBarPainterBase { }
	/// <summary>
	/// Layout of a scroll bar: the whole bounds and its current state.
	/// </summary>
	public class ScrollBarViewInfo {
		public Rectangle Bounds;
		public ScrollBarState State;
	}
}
