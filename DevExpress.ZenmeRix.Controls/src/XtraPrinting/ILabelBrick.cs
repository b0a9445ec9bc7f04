using DevExpress.ZenmeRix.Controls.Utils;
namespace DevExpress.ZenmeRix.Controls.XtraPrinting {
	public interface ILabelBrick : ITextBrick {
		/// <summary>
		/// Angle at which the label text is drawn.
		/// </summary>
		float Angle { get; set; }
	}
}
