/*
 * Writes each string as the Int32 index that the string table gives for it. WriteTable writes the
 * table's count and entries, in index order, to a separate table writer, in the layout
 * LiteMetaDataReader.ReadTable reads back. Disposing also closes the table writer.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	public class LiteMetaDataWriter : BinaryWriter {
		public LiteMetaDataWriter(Stream output, BinaryWriter table) : base(output) {
			_Strings = new LiteMetaDataStringTable();
			_Table = table;
		}
		public void WriteTable() {
			int count = _Strings.Count;
			_Table.Write(count);

			for (int i = 0; i < count; i++) {
				string s = _Strings.GetString(i);
				_Table.Write(s);
			}
		}
		public override void Write(string value) {
			int index = _Strings.IndexOf(value);
			Write(index);
		}
		protected override void Dispose(bool disposing) {
			_Table.Close();
			base.Dispose(disposing);
		}

		private LiteMetaDataStringTable _Strings;
		private BinaryWriter _Table;
	}
}
