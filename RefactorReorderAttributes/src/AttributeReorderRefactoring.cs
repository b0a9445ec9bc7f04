/*
 * Moves one attribute of an HTML or server-control tag up or down among its siblings in the editor
 * text. Initialize copies the tag's attributes into an AttrCollection and marks the active one.
 * MoveActiveAttribute swaps the active attribute with its neighbour in that list and recomputes
 * both text ranges. It writes each intermediate step to the document through ChangeInCode, which
 * replaces the span covering both attributes, reformats it and reparses so that Initialize
 * rebuilds state from the new tree. The last swap is written only when ChangeActiveMethodCode is
 * called, and GetReplacementDescriptions builds animation data for the two attributes trading
 * places.
 */
using System;

using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.Refactor.Core;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.PlugInCore;

namespace Refactor_ReorderAttributes
{
	internal class AttributeReorderRefactoring
	{
		/// <summary>
		/// Whether the active attribute is first, last, in between or unknown; this decides whether
		/// a move is tried at all.
		/// </summary>
		private SelectorPosition _ActiveAttributePosition;
		private HtmlAttribute _ActiveAttribute;
		/// <summary>
		/// The neighbour picked by the last move or animation query, overwritten on each
		/// GetNearAttribute call.
		/// </summary>
		private HtmlAttribute _NearAttribute;
		private AttrCollection _Attributes;
		/// <summary>
		/// The text span covering both attributes, set by RefreshDatas and replaced as a whole by
		/// ChangeInCode.
		/// </summary>
		private SourceRange _InsertionRange;
		/// <summary>
		/// The index the active attribute takes after a swap; UpdateElement uses it to find the
		/// same attribute in the reparsed tag.
		/// </summary>
		private int _ActiveIndex;

		/// <summary>
		/// Set when a swap changed the list order, meaning the document text still has to be
		/// rewritten.
		/// </summary>
		private bool _HeaderWasChanged = false;
		bool _ExpansionWasChanged = false;

		/// <summary>
		/// Reads and writes go straight to the attribute node's own range, so setting this moves
		/// that node's recorded position.
		/// </summary>
		public SourceRange ActiveAttributeRange
		{
			get
			{
				return _ActiveAttribute.Range;
			}
			set
			{
				_ActiveAttribute.SetRange(value);
			}
		}
		public SourceRange InsertionRange
		{
			get
			{
				return _InsertionRange;
			}
			set
			{
				_InsertionRange = value;
			}
		}
		public SourceRange NearAttributeRange
		{
			get
			{
				return _NearAttribute.Range;
			}
			set
			{
				_NearAttribute.SetRange(value);
			}
		}
		public SelectorPosition ActiveAttributePosition
		{
			get
			{
				return _ActiveAttributePosition;
			}
		}
		public TextDocument TextDocument
		{
			get
			{
				return SolriNex.Documents.ActiveTextDocument;
			}
		}
		public TextView TextView
		{
			get
			{
				return TextDocument.FirstView;
			}
		}
		public bool ExpansionWasChanged
		{
			get
			{
				return _ExpansionWasChanged;
			}
		}

		private AttributeReorderRefactoring(HtmlAttribute attribute)
		{
			Initialize(attribute);
		}
		/// <summary>
		/// Writes to the text only when the last move changed the order; otherwise the document is
		/// left as it is.
		/// </summary>
		private void ApplyTemporaryChanges()
		{
			if (_HeaderWasChanged)
				ChangeInCode();
		}
		private void ChangeInCode()
		{
			ChangeInCode(false);
		}
		/// <summary>
		/// Both attributes are regenerated from their nodes and pasted in swapped order over
		/// InsertionRange. If the active attribute already starts at or after the near one, the
		/// near text goes first. The finally block formats and reparses even when the edit throws,
		/// so the in-memory list is rebuilt from the document either way.
		/// </summary>
		private void ChangeInCode(bool isFinalPaste)
		{
			TextDocument doc = TextDocument;
			if (doc == null)
				return;
			SourceRange srcAttributeRange = SourceRange.Empty;
			SourceRange dstAttributeRange = SourceRange.Empty;
			string pasteText;
			string newParamText = SolriNex.Language.GenerateElement(_ActiveAttribute);
			string substParamText = SolriNex.Language.GenerateElement(_NearAttribute);
			if (ActiveAttributeRange.Start >= NearAttributeRange.Start)
				pasteText = substParamText + newParamText;
			else
				pasteText = newParamText + substParamText;

			try
			{
				doc.DeleteText(InsertionRange);
				doc.InsertText(InsertionRange.Start, pasteText);
			}
			finally
			{
				FormatPasteRange(InsertionRange);
				UpdateElement();
			}
		}
		public void ClearFields()
		{
			_ActiveAttribute = null;
			_ActiveAttributePosition = 0;
			_ActiveIndex = 0;
			_Attributes = null;
			_ExpansionWasChanged = false;
			_HeaderWasChanged = false;
			_NearAttribute = null;
		}
		private void FillAttributes(HtmlAttribute attribute)
		{
			_Attributes = new AttrCollection();
			// Attributes come from the parent if it is an HtmlElement, else from a
			// ServerControlElement; any other parent leaves the collection empty.
			HtmlElement tag = attribute.Parent as HtmlElement;
			if (tag != null)
			{
				foreach (HtmlAttribute attr in tag.Attributes)
				{
					_Attributes.Add(attr);
				}
				return;
			}
			ServerControlElement serverControlTag = attribute.Parent as ServerControlElement;
			if (serverControlTag != null)
				foreach (HtmlAttribute attr in serverControlTag.Attributes)
				{
					_Attributes.Add(attr);
				}
		}
		private void FormatPasteRange(SourceRange pastateRange)
		{
			TextDocument doc = TextDocument;
			if (doc == null)
				return;

			doc.Format(pastateRange);
		}
		private SelectorPosition GetActiveAttributePosition()
		{
			if (_ActiveAttribute != null)
				return GetAttributePosition(_ActiveAttribute);
			return SelectorPosition.spIntermediate;
		}

		/// <summary>
		/// A one-attribute list is both first and last, so neither move is possible and the result
		/// is spUnknown. With three attributes, index 0 is spFirst, 1 is spIntermediate and 2 is
		/// spLast.
		/// </summary>
		private SelectorPosition GetAttributePosition(HtmlAttribute attribute)
		{
			bool moveLeft = GetLeftMoveAbility(attribute);
			bool moveRight = GetRightMoveAbility(attribute);
			if (moveLeft)
				if (moveRight)
					return SelectorPosition.spIntermediate;
			if (moveLeft && !moveRight)
				return SelectorPosition.spLast;
			if (!moveLeft)
				if (moveRight)
					return SelectorPosition.spFirst;
			return SelectorPosition.spUnknown;
		}
		private SourceRange GetAttributeRange(HtmlAttribute lNearAttribute)
		{
			SourceRange attributeRange;

			attributeRange = lNearAttribute.Range;

			return attributeRange;
		}
		/// <summary>
		/// Describes the neighbour sliding into the active attribute's place, checked from the
		/// neighbour's side in the opposite direction. It returns null when the neighbour is the
		/// active attribute itself, cannot move that way, or has an empty range.
		/// </summary>
		private AnimationDescription GetDestinationAnimationDescription(MoveDirection direction)
		{
			HtmlAttribute lNearAttribute = GetNearAttribute(direction);

			_NearAttribute = lNearAttribute;

			if (lNearAttribute == _ActiveAttribute) return null;
			MoveDirection directionDest = MoveDirection.Down;
			if (direction == MoveDirection.Down) directionDest = MoveDirection.Up;
			bool moveable = GetMoveAvailability(directionDest, lNearAttribute, _ActiveAttribute);
			if (!moveable) return null;

			SourceRange attributeRange = GetAttributeRange(lNearAttribute);
			if (attributeRange.IsEmpty || attributeRange.Start == attributeRange.End)
				return null;
			SourcePoint srcPoint = GetSourceRangeTarget(_NearAttribute.Range, _ActiveAttribute.Range, _ActiveAttribute, directionDest);

			string lParamText = SolriNex.Language.GenerateElement(lNearAttribute);

			AnimationDescription description = new AnimationDescription(attributeRange, lParamText, srcPoint);
			return description;
		}
		/// <summary>
		/// Any index except 0 counts as movable, including -1 for an attribute not in the list.
		/// </summary>
		private bool GetLeftMoveAbility(HtmlAttribute attribute)
		{
			int lParamIndex = _Attributes.Find(attribute);
			if (lParamIndex == 0)
				return false;
			return true;
		}
		/// <summary>
		/// Refuses any move from spUnknown, a move down from the last slot and a move up from the
		/// first.
		/// </summary>
		private bool GetMoveAvailability(MoveDirection direction, HtmlAttribute attribute, HtmlAttribute lNearAttribute)
		{
			SelectorPosition lPosition = GetAttributePosition(attribute);
			if (lPosition == SelectorPosition.spUnknown)
				return false;
			if ((direction == MoveDirection.Down && lPosition == SelectorPosition.spLast) || (direction == MoveDirection.Up && lPosition == SelectorPosition.spFirst))
				return false;
			return true;
		}

		/// <summary>
		/// Without cycling, the neighbour at either end is the active attribute itself, which
		/// callers treat as no move.
		/// </summary>
		private HtmlAttribute GetNearAttribute(MoveDirection direction)
		{
			if (_ActiveAttribute == null)
				return null;
			if (direction == MoveDirection.Up)
				return _Attributes.GetPrior(_ActiveAttribute, false);
			else
				return _Attributes.GetNext(_ActiveAttribute, false);
		}
		/// <summary>
		/// Walks from the active attribute in the given direction until it reaches one whose
		/// position is known, records that position and returns it. It falls back to the active
		/// attribute when the walk comes back to it, gets null, or, without cycling, reaches the
		/// end of the list.
		/// </summary>
		private HtmlAttribute GetNearestAttribute(MoveDirection direction, bool useCycle)
		{
			HtmlAttribute attribute = null;
			if (_ActiveAttribute == null)
				return null;
			attribute = _ActiveAttribute;
			do
			{
				switch (direction)
				{
					case MoveDirection.Up:
						attribute = _Attributes.GetPrior(attribute, useCycle);
						break;
					case MoveDirection.Down:
						attribute = _Attributes.GetNext(attribute, useCycle);
						break;
				}
				if (attribute == _ActiveAttribute)
					break;
				if (attribute == null)
				{
					attribute = _ActiveAttribute;
					break;
				}
				SelectorPosition position = GetAttributePosition(attribute);
				if (position != SelectorPosition.spUnknown)
				{
					_ActiveAttributePosition = position;
					break;
				}
				if (!useCycle)
				{
					if (direction == MoveDirection.Down && _Attributes.IndexOf(attribute) == _Attributes.Count - 1)
					{
						attribute = _ActiveAttribute;
						break;
					}
					if (direction == MoveDirection.Up && _Attributes.IndexOf(attribute) == 0)
					{
						attribute = _ActiveAttribute;
						break;
					}
				}
			} while (true);
			return attribute;
		}
		private HtmlAttribute GetNextMoveableParameter(bool useCycle)
		{
			return GetNearestAttribute(MoveDirection.Down, useCycle);
		}
		private HtmlAttribute GetPriorMoveableParameter(bool useCycle)
		{
			return GetNearestAttribute(MoveDirection.Up, useCycle);
		}
		private bool GetRightMoveAbility(HtmlAttribute attribute)
		{
			int lParamIndex = _Attributes.Find(attribute);
			if (lParamIndex == _Attributes.Count - 1)
				return false;
			return true;
		}
		/// <summary>
		/// For Up the target is the start of destRange. For Down it is the end of destRange when
		/// both ranges are equal, a computed offset when both start on one line, or the start of
		/// destRange across lines. The length used is the generated text up to its first CRLF. A
		/// source at offsets 10..20, a dest starting at 21 and dest text of 8 characters give 10 +
		/// 8 + (21 - 20) - 2 = 17.
		/// </summary>
		private SourcePoint GetSourceRangeTarget(SourceRange srcRange, SourceRange destRange, HtmlAttribute destAttribute, MoveDirection direction)
		{
			SourcePoint srcPoint = SourcePoint.Empty;
			if (direction == MoveDirection.Up)
				srcPoint = destRange.Start;
			else
			{
				string destText = SolriNex.Language.GenerateElement(destAttribute);
				if (destText == null || destText == String.Empty)
					srcPoint = destRange.Start;
				else
				{
					int destTextLen = destText.Length;
					int caretLastPos = destText.IndexOf("\r\n");
					if (caretLastPos > -1)
						destTextLen = caretLastPos;

					if (srcRange == destRange)
						srcPoint = destRange.End;
					else if (srcRange.Start.Line == destRange.Start.Line)
						srcPoint = new SourcePoint(destRange.Start.Line, srcRange.Start.Offset + destTextLen + (destRange.Start.Offset - srcRange.End.Offset) - 2);
					else
						srcPoint = destRange.Start;
				}
			}
			return srcPoint;
		}
		/// <summary>
		/// Describes the active attribute's text moving toward its neighbour, or null when the
		/// active attribute cannot move in that direction.
		/// </summary>
		private AnimationDescription GetSourceAnimationDescription(MoveDirection direction)
		{
			HtmlAttribute lNearAttribute = GetNearAttribute(direction);

			_NearAttribute = lNearAttribute;

			bool moveable = GetMoveAvailability(direction, _ActiveAttribute, lNearAttribute);
			if (!moveable) return null;
			SourcePoint srcPoint = GetSourceRangeTarget(_ActiveAttribute.Range, lNearAttribute.Range, lNearAttribute, direction);

			SourceRange attributeRange = ActiveAttributeRange;
			string lParamText = SolriNex.Language.GenerateElement(_ActiveAttribute);
			AnimationDescription description = new AnimationDescription(attributeRange, lParamText, srcPoint);
			return description;
		}
		private void MoveAttributeInList(MoveDirection direction)
		{
			HtmlAttribute lNearAttribute = GetNearAttribute(direction);
			_NearAttribute = lNearAttribute;
			bool moveable = GetMoveAvailability(direction, _ActiveAttribute, lNearAttribute);

			if (moveable)
				if (_ActiveAttribute != lNearAttribute)
					TransposeAttributes(_ActiveAttribute, lNearAttribute);
		}
		private void MoveActiveAttribute(MoveDirection direction)
		{
			SelectorPosition position = GetActiveAttributePosition();
			if (_ActiveAttribute != null && position != SelectorPosition.spUnknown)
			{
				MoveAttributeInList(direction);
			}
		}
		/// <summary>
		/// The old index is read before the move so the finally block can tell whether the list
		/// changed; position and ranges are refreshed even if the move throws.
		/// </summary>
		private void MakeReordering(MoveDirection direction)
		{
			if (_ActiveAttribute == null)
				return;
			int lOldParamPos = _Attributes.Find(_ActiveAttribute);
			try
			{
				MoveActiveAttribute(direction);
			}
			finally
			{
				SetFlagsForExpansionChanges(lOldParamPos);
				SetActiveAttributePosition(_ActiveAttribute);
				RefreshDatas(direction);
			}
		}
		/// <summary>
		/// The list must exist before the position is computed, because that computation searches
		/// it.
		/// </summary>
		private void Initialize(HtmlAttribute attribute)
		{
			FillAttributes(attribute);
			_ActiveAttribute = attribute;
			SetActiveAttributePosition(attribute);
			ActiveAttributeRange = attribute.Range;
		}
		/// <summary>
		/// InsertionRange runs from the start of the earlier attribute to the end of the later one:
		/// active start to near end going down, near start to active end going up. Both ranges are
		/// then rebuilt as one-line spans as long as each regenerated text.
		/// </summary>
		private void RefreshDatas(MoveDirection direction)
		{
			MoveDirection reversedDirection = MoveDirection.Down;
			if (direction == MoveDirection.Down)
			{
				InsertionRange = new SourceRange(ActiveAttributeRange.Start, NearAttributeRange.End);
				reversedDirection = MoveDirection.Up;
			}
			else
				InsertionRange = new SourceRange(NearAttributeRange.Start, ActiveAttributeRange.End);
			string activeParamText = SolriNex.Language.GenerateElement(_ActiveAttribute);
			string nearParamText = SolriNex.Language.GenerateElement(_NearAttribute);
			SourcePoint srcPoint = GetSourceRangeTarget(ActiveAttributeRange, NearAttributeRange, _NearAttribute, direction);
			SourcePoint dstPoint = GetSourceRangeTarget(NearAttributeRange, ActiveAttributeRange, _ActiveAttribute, reversedDirection);
			ActiveAttributeRange = new SourceRange(srcPoint, new SourcePoint(srcPoint.Line, srcPoint.Offset + activeParamText.Length));
			NearAttributeRange = new SourceRange(dstPoint, new SourcePoint(dstPoint.Line, dstPoint.Offset + nearParamText.Length));
		}
		private void SetActiveAttributePosition(HtmlAttribute attribute)
		{
			_ActiveAttributePosition = GetActiveAttributePosition();
		}
		private void SetFlagsForExpansionChanges(int lOldParamPos)
		{
			int lNewParamPos = _Attributes.Find(_ActiveAttribute);
			_ExpansionWasChanged = (lOldParamPos != lNewParamPos);
		}
		/// <summary>
		/// _ActiveIndex gets the neighbour's old index, which is where the active attribute ends up
		/// after the swap.
		/// </summary>
		private void TransposeAttributes(HtmlAttribute param1, HtmlAttribute param2)
		{
			int paramPos1 = _Attributes.Find(param1);
			int paramPos2 = _Attributes.Find(param2);
			_ActiveIndex = paramPos2;
			TransposeAttributes(paramPos1, paramPos2);
		}
		private void TransposeAttributes(int Pos1, int Pos2)
		{
			int iMin = Math.Min(Pos1, Pos2);
			int iMax = Math.Max(Pos1, Pos2);

			HtmlAttribute prev = _Attributes[iMin];
			_Attributes[iMin] = _Attributes[iMax];
			_Attributes[iMax] = prev;
		}
		public void ChangeActiveMethodCode()
		{
			ApplyTemporaryChanges();
		}
		public void ChangeActiveMoveableAttribute(MoveDirection direction)
		{
			if (_Attributes.Count == 0)
				return;
			// Selection cycles, so stepping past the last attribute lands on the first and the
			// reverse.
			bool useCycle = true;
			switch (direction)
			{
				case MoveDirection.Down:
					_ActiveAttribute = GetNextMoveableParameter(useCycle);
					break;
				case MoveDirection.Up:
					_ActiveAttribute = GetPriorMoveableParameter(useCycle);
					break;
			}
		}
		/// <summary>
		/// With the caret on an attribute, that attribute becomes active; otherwise the active
		/// tag's first attribute does.
		/// </summary>
		public static AttributeReorderRefactoring FromCaret()
		{
			AttributeReorderRefactoring inst = null;
			if (RefactorUtils.CaretOnAttribute())
				inst = new AttributeReorderRefactoring(RefactorUtils.GetActiveElement() as HtmlAttribute);
			else
				inst = new AttributeReorderRefactoring(RefactorUtils.GetActiveTag().Attributes[0]);
			return inst;
		}
		/// <summary>
		/// The comma descriptions are always returned null, and the destination description is
		/// built only when a source description exists.
		/// </summary>
		public void GetReplacementDescriptions(MoveDirection direction, out AnimationDescription srcDescription, out AnimationDescription destDescription, out AnimationDescription srcCommaDescription, out AnimationDescription destCommaDescription)
		{
			srcDescription = null;
			destDescription = null;
			srcCommaDescription = null;
			destCommaDescription = null;
			srcDescription = GetSourceAnimationDescription(direction);
			if (srcDescription != null)
				destDescription = GetDestinationAnimationDescription(direction);
			else
			{
				destDescription = null;
				srcCommaDescription = null;
				destCommaDescription = null;
			}
		}
		/// <summary>
		/// Repeats single swaps until positionsCount of them have changed the order. It stops early
		/// at the end the direction points to and returns at once for an unknown position.
		/// </summary>
		public void MoveActiveAttribute(MoveDirection direction, int positionsCount)
		{
			_HeaderWasChanged = false;
			for (int i = 0; i < positionsCount; )
			{
				if ((ActiveAttributePosition == SelectorPosition.spFirst && direction == MoveDirection.Up) ||
					(ActiveAttributePosition == SelectorPosition.spLast && direction == MoveDirection.Down))
					break;
				if (ActiveAttributePosition == SelectorPosition.spUnknown)
					return;

				int oldParamIndex = _Attributes.Find(_ActiveAttribute);
				MakeReordering(direction);
				if (!_HeaderWasChanged)
					_HeaderWasChanged = ExpansionWasChanged;

				int newParamIndex = _Attributes.Find(_ActiveAttribute);
				if (newParamIndex != oldParamIndex)
					i++;
				// A step before the last is written to the text at once, so the next one takes its
				// ranges from the new parse; the last is left to ChangeActiveMethodCode.
				if (i < positionsCount)
				{
					ApplyTemporaryChanges();
					_HeaderWasChanged = false;
				}
			}
		}
		/// <summary>
		/// Reparses only if the text changed, then picks the attribute at _ActiveIndex in the
		/// freshly parsed active tag, so the list and ranges are rebuilt from the current tree.
		/// </summary>
		public void UpdateElement()
		{
			SolriNex.Source.ParseIfTextChanged(TextDocument);

			HtmlElement tag = RefactorUtils.GetActiveTag();
			Initialize(tag.Attributes[_ActiveIndex]);
		}
	}
}
