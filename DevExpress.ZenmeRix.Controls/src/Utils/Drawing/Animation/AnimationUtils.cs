/*
 * Declares callback signatures for animation: acting on an animation info, drawing text through a
 * GraphicsCache, and returning a Bitmap.
 */
using System.Drawing;
using System.Windows.Forms;
namespace DevExpress.ZenmeRix.Controls.Utils.Drawing.Animation {
	public delegate void CustomAnimationInvoker(BaseAnimationInfo animationInfo);
	public delegate void DrawTextInvoker(GraphicsCache cache, object info);
	public delegate Bitmap BitmapAnimationImageCallback(BaseAnimationInfo animationInfo);
}
