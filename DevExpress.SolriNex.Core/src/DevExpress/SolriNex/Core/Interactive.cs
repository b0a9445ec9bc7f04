using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.Core
{
	public enum AnimationSpeed
	{
		NoAnimation,
		Normal,
		SuperSlow
	}
	public enum BehaviorIcon
	{
		None,
		Arrows,
		Checkmark,
		Check,
		Accept,
		Cancel,
		X
	}
	public enum RowStyle
	{
		Default,
		Normal,
		Alternate,
		AlternateColor,
		Highlight,
		Arm,
		Bottom
	}

	/// <summary>A row of a shortcuts hint: the action, what it does, how the row looks.</summary>
	public class ShortcutsHintRow
	{
		public string ActionName;
		public string Behavior;
		public string RowName;
		public BehaviorIcon Icon;
		public RowStyle RowStyle;
	}

	/// <summary>The hint that lists the keys of an interactive step; Show makes it the hint shown.</summary>
	public class ShortcutsHint : Component
	{
		readonly ArrayList _Shortcuts = new ArrayList();
		AnimationSpeed _AnimationSpeed;
		string _Behavior, _Key, _Title, _UserGuidePage;
		object _FeatureDetail;

		public ShortcutsHint()
		{
		}
		public ShortcutsHint(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public AnimationSpeed AnimationSpeed { get { return _AnimationSpeed; } set { _AnimationSpeed = value; } }
		public string Behavior { get { return _Behavior; } set { _Behavior = value; } }
		public string Key { get { return _Key; } set { _Key = value; } }
		public string Title { get { return _Title; } set { _Title = value; } }
		public object FeatureDetail { get { return _FeatureDetail; } set { _FeatureDetail = value; } }
		public string UserGuidePage { get { return _UserGuidePage; } set { _UserGuidePage = value; } }
		public IList Shortcuts { get { return _Shortcuts; } }
		public string UndefinedText { get; set; }
		public string OrText { get; set; }
		/// <summary>Sets the behavior text of the rows of the action.</summary>
		public void ChangeBehaviorDescription(string actionName, string behavior)
		{
			foreach (ShortcutsHintRow row in _Shortcuts)
				if (row.ActionName == actionName)
					row.Behavior = behavior;
		}
		public void Show()
		{
			SolriNex.Hints.Shown = this;
		}
	}

	/// <summary>A short message shown big over the editor (a refactoring cancelled).</summary>
	public class BigFeedback : Component
	{
		string _Text;

		public BigFeedback()
		{
		}
		public BigFeedback(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public string Text { get { return _Text; } set { _Text = value; } }
	}

	public class HintServices
	{
		ShortcutsHint _Shown;
		/// <summary>The shortcuts hint shown; null when none is.</summary>
		public ShortcutsHint Shown { get { return _Shown; } internal set { _Shown = value; } }
		public void HideShortcutsHint()
		{
			_Shown = null;
		}
	}

	/// <summary>The insertion point a target picker shows while it runs; the refactorings' shared state and searches in the code;
	/// the references of a declaration (ParserServices.RefactoringService; one of a parsed file through its symbol), found by the ReferenceSearcher.</summary>
	public class RefactoringServices : IRefactoringService
	{
		public IElementCollection FindAllReferences(IElement scope, IElement element)
		{
			return new ReferenceSearcher().FindLiteReferences(scope, SolriNex.Source.GetSymbol(element));
		}
		SourcePoint _InsertionPoint = SourcePoint.Empty;
		EnvDTE.EditPoint _InsertionEditPoint;
		public SourcePoint InsertionPoint { get { return _InsertionPoint; } set { _InsertionPoint = value; } }
		public void CleanUpInsertionPoint()
		{
			_InsertionPoint = SourcePoint.Empty;
			_InsertionEditPoint = null;
		}
		public void StoreInsertionPoint(EnvDTE.EditPoint point)
		{
			_InsertionEditPoint = point;
		}
		/// <summary>The point stored by the target picker (where «GotoInsertionPoint» goes).</summary>
		public EnvDTE.EditPoint GetInsertionPoint()
		{
			return _InsertionEditPoint;
		}
		/// <summary>The local or parameter a plain reference names.</summary>
		public LanguageElement FindLocalDeclaration(LanguageElement reference)
		{
			ElementReferenceExpression expression = reference as ElementReferenceExpression;
			if (expression == null || expression.Qualifier != null)
				return null;
			BaseVariable declaration = BaseVariable.FindDeclaration(expression, !SolriNex.Language.IsBasic);
			return declaration == null || declaration.IsField ? null : declaration;
		}
		/// <summary>The assignments to the variable (statements and expressions), in text order.</summary>
		public ArrayList CollectAssignments(LanguageElement local)
		{
			ArrayList result = new ArrayList();
			BaseVariable variable = local as BaseVariable;
			if (variable == null)
				return result;
			foreach (LanguageElement reference in variable.References)
			{
				LanguageElement parent = reference.Parent;
				if (parent is Assignment && ((Assignment)parent).LeftSide == reference || parent is AssignmentExpression && ((AssignmentExpression)parent).LeftSide == reference)
					result.Add(parent);
			}
			return result;
		}
		/// <summary>The type of the expression where it can be read from the code: a literal's, a
		/// created object's, a cast's, or a variable's declared type.</summary>
		public IElement GetExpressionType(Expression expression)
		{
			if (expression is PrimitiveExpression)
			{
				PrimitiveExpression literal = (PrimitiveExpression)expression;
				return new TypeReferenceExpression(PrimitiveTypeUtils.GetFullTypeName(PrimitiveTypeUtils.GetPrimitiveType(literal.PrimitiveValue)));
			}
			if (expression is ObjectCreationExpression)
				return ((ObjectCreationExpression)expression).ObjectType;
			if (expression is TypeCastExpression)
				return ((TypeCastExpression)expression).TypeReference;
			BaseVariable variable = FindLocalDeclaration(expression) as BaseVariable;
			if (variable != null && variable.MemberTypeReference != null)
				return variable.MemberTypeReference;
			return null;
		}
	}

	public sealed partial class SolriNex
	{
		static readonly HintServices _Hints = new HintServices();
		static readonly RefactoringServices _Refactoring = new RefactoringServices();
		public static HintServices Hints { get { return _Hints; } }
		public static RefactoringServices Refactoring { get { return _Refactoring; } }
	}

	/// <summary>An edit of a document's text, undone by putting the old text back.</summary>
	internal class TextEditUndoUnit
	{
		readonly TextDocument _Document;
		readonly SourcePoint _Start, _End;
		readonly string _OldText;

		public TextEditUndoUnit(TextDocument document, SourcePoint start, SourcePoint end, string oldText)
		{
			_Document = document;
			_Start = start;
			_End = end;
			_OldText = oldText;
		}
		public void Undo()
		{
			_Document.SetText(new SourceRange(_Start, _End), _OldText);
		}
	}

	/// <summary>Undo units grouped so that they are undone as one step.</summary>
	public class ParentUndoUnit
	{
		readonly string _Name;
		internal readonly ArrayList Units = new ArrayList();
		public ParentUndoUnit(string name)
		{
			_Name = name;
		}
		public string Name { get { return _Name; } }
	}

	/// <summary>The undo stack: text edits (grouped by open parent units) and the units refactorings add;
	/// a marker is a position in it, and rolling back to it undoes the text edits made since, last first.</summary>
	public partial class UndoServices
	{
		readonly Stack _Open = new Stack();
		bool _RollingBack;

		internal void TextEdited(TextDocument document, SourcePoint start, SourcePoint newEnd, string oldText)
		{
			if (_RollingBack)
				return;
			TextEditUndoUnit unit = new TextEditUndoUnit(document, start, newEnd, oldText);
			if (_Open.Count > 0)
				((ParentUndoUnit)_Open.Peek()).Units.Add(unit);
			else
				_Units.Add(unit);
		}
		public int InsertMarker(string text)
		{
			return _Units.Count;
		}
		public void RollbackToMarker(int position)
		{
			_RollingBack = true;
			try
			{
				while (_Units.Count > position)
				{
					Undo(_Units[_Units.Count - 1]);
					_Units.RemoveAt(_Units.Count - 1);
				}
			}
			finally
			{
				_RollingBack = false;
			}
		}
		static void Undo(object unit)
		{
			ParentUndoUnit parent = unit as ParentUndoUnit;
			if (parent != null)
				for (int i = parent.Units.Count - 1; i >= 0; i--)
					Undo(parent.Units[i]);
			else if (unit is TextEditUndoUnit)
				((TextEditUndoUnit)unit).Undo();
		}
		/// <summary>The active document's undo: null with no document open.</summary>
		public object ActiveUndoManager { get { return SolriNex.Documents.ActiveTextDocument; } }
		public ParentUndoUnit OpenParentUnit(string name)
		{
			ParentUndoUnit unit = new ParentUndoUnit(name);
			_Open.Push(unit);
			return unit;
		}
		public void CommitParentUnit(ParentUndoUnit unit)
		{
			if (_Open.Count == 0 || _Open.Peek() != unit)
				return;
			_Open.Pop();
			if (_Open.Count > 0)
				((ParentUndoUnit)_Open.Peek()).Units.Add(unit);
			else
				_Units.Add(unit);
		}
	}
}

namespace DevExpress.SolriNex.Core.Replacement
{
	using DevExpress.SolriNex.Core;

	public interface IDocChangeElementCollection : ICollection
	{
	}
	public class DocChangeElementCollection : ArrayList, IDocChangeElementCollection
	{
	}

	/// <summary>A change of a document's text: the range's text set.</summary>
	public class SetTextChange
	{
		readonly DocChangeElement _Owner;
		readonly SourceRange _Range;
		readonly string _Text;

		public SetTextChange(DocChangeElement owner, SourceRange range, string text)
		{
			_Owner = owner;
			_Range = range;
			_Text = text;
		}
		public DocChangeElement Owner { get { return _Owner; } }
		public SourceRange Range { get { return _Range; } }
		public string Text { get { return _Text; } }
		public void Apply()
		{
			_Owner.TextDocument.SetText(_Range, _Text);
		}
	}

	/// <summary>The changes to make in one document.</summary>
	public class DocChangeElement
	{
		readonly TextDocument _TextDocument;
		readonly ArrayList _Changes = new ArrayList();

		public DocChangeElement(TextDocument document)
		{
			_TextDocument = document;
		}
		public TextDocument TextDocument { get { return _TextDocument; } }
		public IList Changes { get { return _Changes; } }
		public void AddChange(SetTextChange change)
		{
			_Changes.Add(change);
		}
	}
}

namespace DevExpress.SolriNex.Win32
{
	/// <summary>A device context handle.</summary>
	public struct HDC
	{
		readonly IntPtr _Handle;
		HDC(IntPtr handle)
		{
			_Handle = handle;
		}
		public static explicit operator HDC(IntPtr handle)
		{
			return new HDC(handle);
		}
		public IntPtr Handle { get { return _Handle; } }
	}

	public sealed partial class NativeMethods
	{
		const int SRCCOPY = 0x00CC0020;

		[DllImport("gdi32.dll", EntryPoint = "BitBlt")]
		static extern bool GdiBitBlt(IntPtr hdcDest, int x, int y, int width, int height, IntPtr hdcSrc, int xSrc, int ySrc, int rop);

		/// <summary>Copies the pixels of a rectangle from one device context to another (gdi32).</summary>
		public static bool BitBlt(HDC dest, int x, int y, int width, int height, HDC src, int xSrc, int ySrc)
		{
			return GdiBitBlt(dest.Handle, x, y, width, height, src.Handle, xSrc, ySrc, SRCCOPY);
		}
	}
}

namespace DevExpress.SolriNex.Interop.OLE.Helpers { internal static class OleHelpersImportMarker { } }
