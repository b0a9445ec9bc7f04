/*
 * Draws one straight line across the control's centre, horizontal or vertical, with a gradient
 * brush running from a blend of both colours to the second colour. Each property setter calls
 * Invalidate, so any change repaints at once.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DevExpress.SolriNex.Wizards.Controls
{
	/// <summary>
	/// A line through the middle of the control that fades from a blend of its two colours
	/// (LineColor1Percent parts of the first) to the second.
	/// </summary>
	public class Line : Control
	{
		private Color _LineColor1 = SystemColors.Highlight;
		private Color _LineColor2 = SystemColors.Control;
		private int _LineColor1Percent = 100;
		private float _LineWidth = 1F;
		private LineDirection _Direction = LineDirection.Horizontal;

		public Line()
		{
			// ResizeRedraw repaints the whole control on resize, since the line's length and
			// centre depend on the size; SupportsTransparentBackColor lets the next line set a
			// transparent background.
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true);
			BackColor = Color.Transparent;
		}

		public Color LineColor1
		{
			get { return _LineColor1; }
			set { _LineColor1 = value; Invalidate(); }
		}
		public Color LineColor2
		{
			get { return _LineColor2; }
			set { _LineColor2 = value; Invalidate(); }
		}
		[DefaultValue(100)]
		public int LineColor1Percent
		{
			get { return _LineColor1Percent; }
			set { _LineColor1Percent = value; Invalidate(); }
		}
		[DefaultValue(1F)]
		public float LineWidth
		{
			get { return _LineWidth; }
			set { _LineWidth = value; Invalidate(); }
		}
		[DefaultValue(LineDirection.Horizontal)]
		public LineDirection Direction
		{
			get { return _Direction; }
			set { _Direction = value; Invalidate(); }
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// With no width or height the gradient's start and end points would coincide, so
			// nothing is drawn.
			if (Width <= 0 || Height <= 0)
				return;
			PointF start, end;
			if (_Direction == LineDirection.Horizontal)
			{
				start = new PointF(0, Height / 2F);
				end = new PointF(Width, Height / 2F);
			}
			else
			{
				start = new PointF(Width / 2F, 0);
				end = new PointF(Width / 2F, Height);
			}
			// Brush and pen are disposed after the single DrawLine call.
			using (LinearGradientBrush brush = new LinearGradientBrush(start, end, BorderedPanel.Blend(_LineColor1, _LineColor2, _LineColor1Percent), _LineColor2))
			using (Pen pen = new Pen(brush, _LineWidth))
				e.Graphics.DrawLine(pen, start, end);
		}
	}
}
