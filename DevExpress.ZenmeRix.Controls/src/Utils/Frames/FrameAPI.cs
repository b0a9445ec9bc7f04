/*
 * Declares frame contracts: handlers for label item clicks and wizard refresh, a label-info host,
 * and an owner of embedded frames. The host exposes its text collection, font, client geometry and
 * scrollbar width, and takes text-changed and invalidate calls.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using DevExpress.ZenmeRix.Controls.Utils.Design;
namespace DevExpress.ZenmeRix.Controls.Utils.Frames {
	public delegate void LabelInfoItemClickEvent(object sender, LabelInfoItemClickEventArgs e);
	public delegate void RefreshWizardEventHandler(object sender, RefreshWizardEventArgs e);
	public interface ILabelInfo {
		void TextInfoChanged();
		void Invalidate();
		LabelInfoTextCollection Texts { get; }
		int ScrollBarWidth { get; }
		Font Font { get; }
		Size ClientSize { get; }
		Point ClientLocation { get; }
	}
	public interface IEmbeddedFrameOwner {
		/// <summary>
		/// Receives the changed frame with standard PropertyGrid change args, which carry the
		/// changed item and its old value.
		/// </summary>
		void SourceObjectChanged(IEmbeddedFrame frame, PropertyValueChangedEventArgs e);
	}
}
