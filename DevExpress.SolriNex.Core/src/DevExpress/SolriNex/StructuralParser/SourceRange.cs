using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A document that keeps its bound ranges in step with its edits: after each edit it calls
	/// SourceRange.ApplyEdit on every range bound to it.
	/// </summary>
	public interface ISourceRangeBinder
	{
		void AddBinding(SourceRange range);
		void RemoveBinding(SourceRange range);
	}

	/// <summary>
	/// A range of text between two SourcePoints. A reference type with value equality: two
	/// ranges with the same ends are equal. A range bound to a document (BindToCode) follows the
	/// document's edits in place.
	/// </summary>
	[Serializable]
	public partial class SourceRange : ICloneable
	{
		SourcePoint _Start;
		SourcePoint _End;
		[NonSerialized]
		ArrayList _Bindings;

		public SourceRange()
		{
		}
		public SourceRange(SourcePoint start, SourcePoint end)
		{
			_Start = start;
			_End = end;
		}
		public SourceRange(SourcePoint point) : this(point, point)
		{
		}
		public SourceRange(int startLine, int startOffset, int endLine, int endOffset)
			: this(new SourcePoint(startLine, startOffset), new SourcePoint(endLine, endOffset))
		{
		}
		public SourceRange(SourceRange source)
		{
			if (source == null)
				return;
			_Start = source._Start;
			_End = source._End;
		}

		public static SourceRange Empty { get { return new SourceRange(); } }

		public SourcePoint Start { get { return _Start; } set { _Start = value; } }
		public SourcePoint End { get { return _End; } set { _End = value; } }
		public SourcePoint Top { get { return _Start; } }
		public int Bottom { get { return _End.Line; } }
		public int LineCount { get { return _End.Line - _Start.Line + 1; } }
		public bool IsEmpty { get { return _Start == _End; } }
		public bool IsBound { get { return _Bindings != null && _Bindings.Count > 0; } }

		public void Set(SourcePoint start, SourcePoint end)
		{
			_Start = start;
			_End = end;
		}
		public bool Contains(SourcePoint point)
		{
			return point >= _Start && point <= _End;
		}
		public bool Contains(int line, int offset)
		{
			return Contains(new SourcePoint(line, offset));
		}
		public bool Contains(SourceRange range)
		{
			if (range == null)
				return false;
			return range._Start >= _Start && range._End <= _End;
		}
		public bool Intersects(SourceRange range)
		{
			if (range == null)
				return false;
			return range._Start <= _End && range._End >= _Start;
		}
		/// <summary>
		/// The smallest range holding both; an empty range adds nothing.
		/// </summary>
		public static SourceRange Union(SourceRange first, SourceRange second)
		{
			if (first == null || first.IsEmpty && first.Start.IsEmpty)
				return second == null ? Empty : new SourceRange(second);
			if (second == null || second.IsEmpty && second.Start.IsEmpty)
				return new SourceRange(first);
			SourcePoint start = first._Start < second._Start ? first._Start : second._Start;
			SourcePoint end = first._End > second._End ? first._End : second._End;
			return new SourceRange(start, end);
		}

		public SourceRange Clone()
		{
			return new SourceRange(this);
		}
		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Binds this instance to a document (an ISourceRangeBinder): from now on it follows the
		/// document's edits.
		/// </summary>
		public void BindToCode(object document)
		{
			ISourceRangeBinder binder = document as ISourceRangeBinder;
			if (binder == null)
				throw new ArgumentException("The document can't hold range bindings.", "document");
			if (_Bindings == null)
				_Bindings = new ArrayList();
			if (_Bindings.Contains(binder))
				return;
			_Bindings.Add(binder);
			binder.AddBinding(this);
		}
		/// <summary>
		/// Removes the most recent binding.
		/// </summary>
		public void RemoveBinding()
		{
			if (!IsBound)
				return;
			ISourceRangeBinder binder = (ISourceRangeBinder)_Bindings[_Bindings.Count - 1];
			_Bindings.RemoveAt(_Bindings.Count - 1);
			binder.RemoveBinding(this);
		}
		public void RemoveAllBindings()
		{
			while (IsBound)
				RemoveBinding();
		}
		/// <summary>
		/// Moves both ends for an edit that replaced the text from editStart to oldEnd with text
		/// ending at newEnd.
		/// </summary>
		public void ApplyEdit(SourcePoint editStart, SourcePoint oldEnd, SourcePoint newEnd)
		{
			_Start = _Start.AfterEdit(editStart, oldEnd, newEnd);
			_End = _End.AfterEdit(editStart, oldEnd, newEnd);
		}

		public override bool Equals(object obj)
		{
			SourceRange other = obj as SourceRange;
			if (other == null)
				return false;
			return _Start == other._Start && _End == other._End;
		}
		public override int GetHashCode()
		{
			return _Start.GetHashCode() ^ (_End.GetHashCode() << 3);
		}
		public static bool operator ==(SourceRange a, SourceRange b)
		{
			if (ReferenceEquals(a, b))
				return true;
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return false;
			return a.Equals(b);
		}
		public static bool operator !=(SourceRange a, SourceRange b)
		{
			return !(a == b);
		}
		public override string ToString()
		{
			return String.Format("{0}-{1}", _Start, _End);
		}
		/// <summary>An empty range at the point.</summary>
		public SourceRange(int line, int offset) : this(new SourcePoint(line, offset))
		{
		}
		/// <summary>The range with its start before its end.</summary>
		public SourceRange LogicalRange { get { return _End < _Start ? new SourceRange(_End, _Start) : this; } }
	}

	/// <summary>
	/// The value-type range kept by the lite model; converts to and from SourceRange.
	/// </summary>
	[Serializable]
	public struct TextRange
	{
		public SourcePoint Start;
		public SourcePoint End;

		public TextRange(SourcePoint start, SourcePoint end)
		{
			Start = start;
			End = end;
		}

		public static TextRange Empty { get { return new TextRange(); } }
		public bool IsEmpty { get { return Start == End; } }

		public TextRange Clone()
		{
			return new TextRange(Start, End);
		}
		public SourceRange ToSourceRange()
		{
			return new SourceRange(Start, End);
		}
		public static bool operator ==(TextRange first, TextRange second)
		{
			return first.Start == second.Start && first.End == second.End;
		}
		public static bool operator !=(TextRange first, TextRange second)
		{
			return !(first == second);
		}
		public static implicit operator TextRange(SourceRange range)
		{
			if (range == null)
				return Empty;
			return new TextRange(range.Start, range.End);
		}
		public static implicit operator SourceRange(TextRange range)
		{
			return range.ToSourceRange();
		}
		public override bool Equals(object obj)
		{
			if (obj is SourceRange)
				obj = (TextRange)(SourceRange)obj;
			if (!(obj is TextRange))
				return false;
			TextRange other = (TextRange)obj;
			return Start == other.Start && End == other.End;
		}
		public override int GetHashCode()
		{
			return Start.GetHashCode() ^ (End.GetHashCode() << 3);
		}
		public override string ToString()
		{
			return String.Format("{0}-{1}", Start, End);
		}
	}
}
