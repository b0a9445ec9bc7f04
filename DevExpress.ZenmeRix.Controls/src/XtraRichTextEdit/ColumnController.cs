/*
 * Supplies layout columns: the base controller returns none, while the print controller stacks
 * columns of its set Size one under another and records each one in Columns.
 */
using System.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class ColumnsController {
		public virtual Column GetNextColumn(Column column) {
			return null;
		}
	}
	public class PrintColumnsController : ColumnsController {
		ColumnCollection columns = new ColumnCollection();
		Size size;
		public Size Size { get { return size; } set { size = value; } }
		public override Column GetNextColumn(Column column) {
			Column result = new Column();
			if (column == null)
				result.Bounds = new Rectangle(0, 0, size.Width, size.Height);
			else
				result.Bounds = new Rectangle(0, column.Bounds.Bottom, size.Width, size.Height);
			columns.Add(result);
			return result;
		}
		public ColumnCollection Columns { get { return columns; } }
	}
}
