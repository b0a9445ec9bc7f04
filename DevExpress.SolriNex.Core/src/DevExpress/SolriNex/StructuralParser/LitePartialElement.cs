/*
 * Keeps every place a lite node is declared as three parallel lists, where the file, its range and
 * its name range share one index. The lists are created together on the first added location and
 * are always added to and removed from together, so their counts stay equal. Reads build fresh
 * collections and fall back to empty collections, null or TextRange.Empty when no location exists.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A lite node that may be declared in several places (a partial type, a namespace opened in
	/// many files): one file, range and name range per location, in the order they were added.
	/// </summary>
	[Serializable]
	internal abstract class LitePartialElement : LiteElement
	{
		/// <summary>
		/// Holds only what SetFakeFlag stores, and it carries over when the node is cloned.
		/// </summary>
		bool _IsFakeNode;
		ArrayList _Files;
		ArrayList _Ranges;
		ArrayList _NameRanges;

		protected LitePartialElement()
		{
		}

		/// <summary>
		/// Copies the fake flag and makes new lists holding the same files and ranges. Later adds
		/// or removes on the clone therefore leave the source's lists unchanged.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LitePartialElement partial = source as LitePartialElement;
			if (partial == null)
				return;
			_IsFakeNode = partial._IsFakeNode;
			_Files = partial._Files == null ? null : new ArrayList(partial._Files);
			_Ranges = partial._Ranges == null ? null : new ArrayList(partial._Ranges);
			_NameRanges = partial._NameRanges == null ? null : new ArrayList(partial._NameRanges);
		}
		/// <summary>
		/// Adds a location; a file already listed gets its ranges replaced.
		/// </summary>
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange)
		{
			if (file == null)
				return;
			if (_Files == null)
			{
				_Files = new ArrayList();
				_Ranges = new ArrayList();
				_NameRanges = new ArrayList();
			}
			// IndexOf compares files with Equals. Adding A, then B, then A again leaves the order
			// A, B, with A's ranges replaced.
			int index = _Files.IndexOf(file);
			if (index >= 0)
			{
				_Ranges[index] = range;
				_NameRanges[index] = nameRange;
				return;
			}
			_Files.Add(file);
			_Ranges.Add(range);
			_NameRanges.Add(nameRange);
		}
		/// <summary>
		/// A file that was never added, or a list not yet created, leaves everything unchanged.
		/// </summary>
		public override void RemoveLocation(SourceFile file)
		{
			if (_Files == null)
				return;
			int index = _Files.IndexOf(file);
			if (index >= 0)
				RemoveLocationAt(index);
		}
		/// <summary>
		/// Out-of-range indexes are ignored. Removing index 0 makes the next location the first,
		/// and FirstFile, FirstRange and FirstNameRange then report that one.
		/// </summary>
		public override void RemoveLocationAt(int index)
		{
			if (_Files == null || index < 0 || index >= _Files.Count)
				return;
			_Files.RemoveAt(index);
			_Ranges.RemoveAt(index);
			_NameRanges.RemoveAt(index);
		}
		public override void SetFakeFlag(bool isFakeNode)
		{
			_IsFakeNode = isFakeNode;
		}
		public override bool IsFakeNode
		{
			get { return _IsFakeNode; }
		}
		public override ISourceFileCollection Files
		{
			get
			{
				// Returns a new collection on each call, so changes to it do not reach this node.
				if (_Files == null || _Files.Count == 0)
					return EmptyLiteElements.EmptyISourceFileCollection;
				LiteSourceFileCollection files = new LiteSourceFileCollection();
				foreach (ISourceFile file in _Files)
					files.Add(file);
				return files;
			}
		}
		public override ITextRangeCollection Ranges
		{
			get { return ToCollection(_Ranges); }
		}
		public override ITextRangeCollection NameRanges
		{
			get { return ToCollection(_NameRanges); }
		}
		static ITextRangeCollection ToCollection(ArrayList ranges)
		{
			if (ranges == null || ranges.Count == 0)
				return EmptyLiteElements.EmptyTextRangeCollection;
			TextRangeCollection result = new TextRangeCollection();
			foreach (TextRange range in ranges)
				result.Add(range);
			return result;
		}
		public override ISourceFile FirstFile
		{
			get { return _Files == null || _Files.Count == 0 ? null : (ISourceFile)_Files[0]; }
		}
		public override TextRange FirstRange
		{
			get { return _Ranges == null || _Ranges.Count == 0 ? TextRange.Empty : (TextRange)_Ranges[0]; }
		}
		public override TextRange FirstNameRange
		{
			get { return _NameRanges == null || _NameRanges.Count == 0 ? TextRange.Empty : (TextRange)_NameRanges[0]; }
		}
	}
}
