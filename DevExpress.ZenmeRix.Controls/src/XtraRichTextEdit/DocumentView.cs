/*
 * Holds a view's caret and its pages; construction adds one new page, so Pages starts with exactly
 * one entry.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class DocumentView {
		Caret caret;
		PageCollection pages;
		public DocumentView() {
			this.caret = new Caret();
			this.pages = new PageCollection();
			this.InsertInitialPage();
		}
		public Caret Caret { get { return caret; } }
		public PageCollection Pages { get { return pages; } }

		void InsertInitialPage() {
			this.Pages.Add(new Page());
		}
	}
}
