/*
 * Gives an element a single source location: one file and one name range, with bit 0 of gn holding
 * the fake-node flag. AddLocation sets the location, RemoveLocation or RemoveLocationAt(0) clears
 * it, and CloneDataFrom copies all three fields.
 */
using System;
using System.ComponentModel;
using DevExpress.SolriNex.StructuralParser.EditorHelpers;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	abstract class LiteSolidElement : LiteElement
	{
		protected byte gn;
		[NonSerialized]
		ISourceFile _File;
		TextRange _NameRange;

		public LiteSolidElement() : base()
		{
			ClearLocation();
		}

		private void ClearLocation()
		{
			_NameRange.Start.Set(-1, -1);
			_NameRange.End.Set(-1, -1);
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteSolidElement))
				return;
			LiteSolidElement sourceElement = (LiteSolidElement)source;
			gn = sourceElement.gn;
			_File = sourceElement._File;
			_NameRange = sourceElement._NameRange.Clone();
		}
		/// <summary>
		/// A null file leaves the current location unchanged. The full range is not stored; it
		/// serves only as the name range when nameRange is empty, and FirstRange and Ranges stay
		/// empty in either case.
		/// </summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
			if (file == null)
				return;
			_File = file;

			_NameRange = nameRange;
			if (nameRange.IsEmpty)
				_NameRange = range;
		}

		public override void RemoveLocation(SourceFile file)
		{
			// Clears only when the given file is the one stored.
			if (file != _File)
				return;
			RemoveLocationAt(0);
		}
		public override void RemoveLocationAt(int index)
		{
			// Only one location is kept, so index 0 is the only one that exists and other indices
			// are ignored.
			if (index != 0)
				return;
			_File = null;
			ClearLocation();
			return;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void SetFakeFlag(bool isFakeNode)
		{
			LiteElementHelper.ChangeBit(ref gn, 0, isFakeNode);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool IsFakeNode
		{
			get { return LiteElementHelper.BitIsSet(gn, 0); }
		}
		public override ISourceFileCollection Files
		{
			get
			{
				// A new one-item collection is built on each access; with no file, the shared
				// empty collection is returned.
				if (_File == null)
					return EmptyLiteElements.EmptyISourceFileCollection;
				LiteSourceFileCollection sourceFiles = new LiteSourceFileCollection();
				sourceFiles.Add(_File);
				return sourceFiles;
			}
		}
		public override ISourceFile FirstFile
		{
			get { return _File; }
		}
		public override ITextRangeCollection NameRanges
		{
			get
			{
				if (_NameRange.IsEmpty)
					return EmptyLiteElements.EmptyTextRangeCollection;
				TextRangeCollection ranges = new TextRangeCollection();
				ranges.Add(_NameRange);
				return ranges;
			}
		}
		public override TextRange FirstNameRange
		{
			get { return _NameRange; }
		}
		public override ITextRangeCollection Ranges
		{
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		public override TextRange FirstRange
		{
			get { return TextRange.Empty; }
		}
	}
}
