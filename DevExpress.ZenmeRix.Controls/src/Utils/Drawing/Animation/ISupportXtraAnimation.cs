/*
 * Declares contracts for animated objects: an owner control with a can-animate flag, and settable
 * bounds with an end-of-bounds-animation callback.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.Utils.Drawing.Animation {
	public interface ISupportXtraAnimation {
		Control OwnerControl { get; }
		bool CanAnimate { get; }
	}
	public interface IXtraObjectWithBounds {
		Rectangle AnimatedBounds { get; set; }
		void OnEndBoundAnimation(BoundsAnimationInfo anim);
	}
}
