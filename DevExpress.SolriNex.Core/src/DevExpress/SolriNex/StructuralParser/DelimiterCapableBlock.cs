using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public abstract partial class DelimiterCapableBlock
	{
		SourceRange _BlockStart = SourceRange.Empty;
		SourceRange _BlockEnd = SourceRange.Empty;

		/// <summary>
		/// The range of the block's opening delimiter ("{"); empty when the parser met none.
		/// </summary>
		public SourceRange BlockStart
		{
			get { return _BlockStart; }
			set { _BlockStart = value == null ? SourceRange.Empty : value; }
		}
		/// <summary>
		/// The range of the block's closing delimiter ("}").
		/// </summary>
		public SourceRange BlockEnd
		{
			get { return _BlockEnd; }
			set { _BlockEnd = value == null ? SourceRange.Empty : value; }
		}
		/// <summary>
		/// The text between the delimiters: from after "{" to "}" (where code inserted into the
		/// block goes); the element's range when it has no delimited block.
		/// </summary>
		public SourceRange BlockCodeRange
		{
			get
			{
				if (_BlockStart.IsEmpty && _BlockStart.Start.IsEmpty || _BlockEnd.Start.IsEmpty)
					return Range.Clone();
				return new SourceRange(_BlockStart.End, _BlockEnd.Start);
			}
		}
	}
}
