/*
 * Describes a mail-merge field by name, start and end position and text encoding, and keeps such
 * descriptions in a typed collection.
 */
namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	using System;
	using System.Collections;
	using System.Text;
	public class MailMergeFieldInfo {
		string fieldName = String.Empty;
		int startPosition;
		int endPosition;
		/// <summary>
		/// On the .NET Framework, Encoding.Default is the system's current ANSI code page.
		/// </summary>
		Encoding encoding = Encoding.Default; 
		public MailMergeFieldInfo() {
		}
		public int StartPosition { get { return startPosition; } set { startPosition = value; } }
		public int EndPosition { get { return endPosition; } set { endPosition = value; } }
		public string FieldName {
			get { return fieldName; }
			set { fieldName = value; }
		}
		public Encoding Encoding {
			get { return encoding; }
			set { encoding = value; }
		}
	}
	public class MailMergeFieldInfoCollection : CollectionBase {
		public MailMergeFieldInfo this[int index] { get { return (MailMergeFieldInfo)List[index]; }  }
		public void CopyTo(MailMergeFieldInfo[] array, int index) {
			 ((ICollection)this).CopyTo(array, index);
		}
		/// <summary>
		/// Returns the existing index instead of adding twice; because MailMergeFieldInfo does not
		/// override Equals, only the same instance counts as a duplicate, and two objects with
		/// equal field names are both stored.
		/// </summary>
		public int Add(MailMergeFieldInfo item) {
			int index = IndexOf(item);
			if (index < 0) return List.Add(item);
			return index;
		}
		public int IndexOf(MailMergeFieldInfo item) {
			return List.IndexOf(item);
		}
		public bool Contains(MailMergeFieldInfo item) {
			return List.Contains(item);
		}
		/// <summary>
		/// Removing an item that is not in the list does nothing.
		/// </summary>
		public void Remove(MailMergeFieldInfo item) {
			int index = IndexOf(item);
			if (index >= 0)  List.RemoveAt(index); 
		}
		public void Insert(int index, MailMergeFieldInfo item) {
			List.Insert(index, item);
		}
	}
}
