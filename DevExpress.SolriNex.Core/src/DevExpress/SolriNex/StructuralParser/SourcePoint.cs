using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A position in a text: 1-based line and 1-based offset (column). (0, 0) is the empty point.
	/// </summary>
	[Serializable]
	public struct SourcePoint : IComparable
	{
		int _Line;
		int _Offset;

		public SourcePoint(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}
		public SourcePoint(EnvDTE.TextPoint point)
		{
			_Line = point.Line;
			_Offset = point.LineCharOffset;
		}

		public static SourcePoint Empty { get { return new SourcePoint(0, 0); } }

		public void Set(int line, int offset)
		{
			_Line = line;
			_Offset = offset;
		}
		public SourcePoint OffsetPoint(int lineDelta, int offsetDelta)
		{
			return new SourcePoint(_Line + lineDelta, _Offset + offsetDelta);
		}

		public int Line { get { return _Line; } set { _Line = value; } }
		public int Offset { get { return _Offset; } set { _Offset = value; } }
		public bool IsEmpty { get { return _Line == 0 && _Offset == 0; } }

		public int CompareTo(object obj)
		{
			SourcePoint other = (SourcePoint)obj;
			if (_Line != other._Line)
				return _Line.CompareTo(other._Line);
			return _Offset.CompareTo(other._Offset);
		}
		public override bool Equals(object obj)
		{
			return obj is SourcePoint && this == (SourcePoint)obj;
		}
		public override int GetHashCode()
		{
			return (_Line << 12) ^ _Offset;
		}
		public override string ToString()
		{
			return String.Format("({0},{1})", _Line, _Offset);
		}

		public static bool operator ==(SourcePoint a, SourcePoint b) { return a._Line == b._Line && a._Offset == b._Offset; }
		public static bool operator !=(SourcePoint a, SourcePoint b) { return !(a == b); }
		public static bool operator <(SourcePoint a, SourcePoint b) { return a.CompareTo(b) < 0; }
		public static bool operator >(SourcePoint a, SourcePoint b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(SourcePoint a, SourcePoint b) { return a.CompareTo(b) >= 0; }

		/// <summary>
		/// Where this point lands after the text from editStart to oldEnd was replaced by text
		/// ending at newEnd. Points before the edit stay; points inside the replaced text move to
		/// the start of the edit; points after it shift with the text.
		/// </summary>
		public SourcePoint AfterEdit(SourcePoint editStart, SourcePoint oldEnd, SourcePoint newEnd)
		{
			if (this < editStart || IsEmpty)
				return this;
			if (this < oldEnd)
				return editStart;
			if (_Line == oldEnd._Line)
				return new SourcePoint(newEnd._Line, newEnd._Offset + (_Offset - oldEnd._Offset));
			return new SourcePoint(_Line + (newEnd._Line - oldEnd._Line), _Offset);
		}
	}
}
