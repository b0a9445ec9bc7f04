/*
 * Records one running animation: the animated object, an id that tells its animations apart, and
 * for a bounds animation the rectangles it moves between.
 */
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.Utils.Drawing.Animation {
	/// <summary>
	/// State of one running animation of an object.
	/// </summary>
	public class BaseAnimationInfo {
		ISupportXtraAnimation anim;
		object animationId;
		public BaseAnimationInfo(ISupportXtraAnimation anim, object animationId) {
			this.anim = anim;
			this.animationId = animationId;
		}
		public ISupportXtraAnimation AnimatedObject { get { return anim; } }
		public object AnimationId { get { return animationId; } }
	}
	public class BoundsAnimationInfo : BaseAnimationInfo {
		Rectangle startBounds, endBounds;
		/// <summary>
		/// Both rectangles are fixed at construction, because no setter changes them.
		/// </summary>
		public BoundsAnimationInfo(ISupportXtraAnimation anim, object animationId, Rectangle startBounds, Rectangle endBounds) : base(anim, animationId) {
			this.startBounds = startBounds;
			this.endBounds = endBounds;
		}
		public Rectangle StartBounds { get { return startBounds; } }
		public Rectangle EndBounds { get { return endBounds; } }
	}
}
