/*
 * Reads strings by index. ReadString reads an Int32 from the main stream and returns that entry of
 * a string table. ReadTable loads the table from the separate table reader as a count followed by
 * strings. ReadTable must run before any ReadString, and disposing also closes the table reader.
 */
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
  public class LiteMetaDataReader : BinaryReader {
    public LiteMetaDataReader(Stream input, BinaryReader table) : base(input) {
      _Strings = new LiteMetaDataStringTable();
      _Table = table;
    }
    protected override void Dispose(bool disposing) {
      _Table.Close();
      base.Dispose(disposing);
    }
    public void ReadTable() {
      int count = _Table.ReadInt32();
      for (int i = 0; i < count; i++) {
        string s = _Table.ReadString();
        _Strings.RegisterString(s);
      }
    }
    public override string ReadString() {
      int index = ReadInt32();
      return _Strings.GetString(index);          
    }

    private LiteMetaDataStringTable _Strings;
    private BinaryReader _Table;
  }
}
