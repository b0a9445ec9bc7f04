/*
 * Orientation of a line, either horizontal or vertical; Horizontal is the default value.
 */
using System.Windows.Forms;

namespace DevExpress.SolriNex.Wizards.Controls 
{
	public enum LineDirection { Horizontal, Vertical };
}
