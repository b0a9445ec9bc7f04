using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Wizards.Controls
{
	/// <summary>
	/// A panel filled with a blend of two colours and framed with a blend of two others; a
	/// percent gives the share of the first colour. The blended fill becomes BackColor, so child
	/// controls and BackColorChanged handlers see it.
	/// </summary>
	public class BorderedPanel : Panel
	{
		private Color _BackColor1 = SystemColors.Control;
		private Color _BackColor2 = SystemColors.Control;
		private int _BackColor1Percent = 100;
		private Color _BorderColor1 = SystemColors.ControlDark;
		private Color _BorderColor2 = SystemColors.ControlDark;
		private int _BorderColor1Percent = 100;

		public BorderedPanel()
		{
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
			DockPadding.All = 1;
		}

		/// <summary>The colour that is percent parts first and the rest second.</summary>
		internal static Color Blend(Color first, Color second, int percent)
		{
			if (percent < 0)
				percent = 0;
			if (percent > 100)
				percent = 100;
			return Color.FromArgb(
				(first.R * percent + second.R * (100 - percent)) / 100,
				(first.G * percent + second.G * (100 - percent)) / 100,
				(first.B * percent + second.B * (100 - percent)) / 100);
		}

		private void UpdateBackColor()
		{
			BackColor = Blend(_BackColor1, _BackColor2, _BackColor1Percent);
		}

		public Color BackColor1
		{
			get { return _BackColor1; }
			set { _BackColor1 = value; UpdateBackColor(); }
		}
		public Color BackColor2
		{
			get { return _BackColor2; }
			set { _BackColor2 = value; UpdateBackColor(); }
		}
		[DefaultValue(100)]
		public int BackColor1Percent
		{
			get { return _BackColor1Percent; }
			set { _BackColor1Percent = value; UpdateBackColor(); }
		}
		public Color BorderColor1
		{
			get { return _BorderColor1; }
			set { _BorderColor1 = value; Invalidate(); }
		}
		public Color BorderColor2
		{
			get { return _BorderColor2; }
			set { _BorderColor2 = value; Invalidate(); }
		}
		[DefaultValue(100)]
		public int BorderColor1Percent
		{
			get { return _BorderColor1Percent; }
			set { _BorderColor1Percent = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			using (SolidBrush brush = new SolidBrush(BackColor))
				e.Graphics.FillRectangle(brush, ClientRectangle);
			using (Pen pen = new Pen(Blend(_BorderColor1, _BorderColor2, _BorderColor1Percent)))
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			base.OnPaint(e);
		}
	}
}
