/*
 * Lightweight syntax node for a using directive that names a namespace. It holds one namespace
 * reference as its only child, and makes itself that reference's parent whenever the reference is
 * assigned. The reference is exposed to visitors, child enumeration, cloning and child
 * replacement, while the node reports no text ranges of its own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	internal class LiteUsingDeclarationStatement : LiteStatement, IUsingDeclarationStatement
	{
		LiteNamespaceReference _NamespaceReference;

		#region Ctor
		/// <summary>
		/// Used by Clone to create an empty instance before CloneDataFrom copies data into it.
		/// </summary>
		protected LiteUsingDeclarationStatement() 	{ }

		public LiteUsingDeclarationStatement(LiteNamespaceReference expression)
		{
			SetNamespaceReference(expression);
		}
		#endregion

		protected override void Accept(IElementVisitor visitor)
		{
			if (_NamespaceReference != null)
				visitor.Visit(_NamespaceReference);
		}
		protected override System.Collections.Generic.IEnumerable<IElement> GetAllChildren()
		{
			if (_NamespaceReference != null)
				yield return _NamespaceReference;

		}

		/// <summary>
		/// Base data is always copied. The namespace reference is cloned with the same options only
		/// when the source is also a using declaration, and through SetNamespaceReference so the
		/// clone gets this node as its parent.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteUsingDeclarationStatement))
				return;
			LiteUsingDeclarationStatement sourceElement = (LiteUsingDeclarationStatement)source;
			if (sourceElement._NamespaceReference != null)
				SetNamespaceReference(sourceElement._NamespaceReference.Clone(options) as LiteNamespaceReference);
		}
		/// <summary>
		/// Acts only when oldElement is the current reference. A replacement that is not a
		/// LiteNamespaceReference turns into null through the as cast and clears the field.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if (_NamespaceReference == oldElement)
				SetNamespaceReference(newElement as LiteNamespaceReference);
		}
		/// <summary>
		/// Null is accepted and simply clears the reference.
		/// </summary>
		public void SetNamespaceReference(LiteNamespaceReference expression)
		{
			_NamespaceReference = expression;
			if (_NamespaceReference != null)
				_NamespaceReference.SetParent(this);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteUsingDeclarationStatement result = new LiteUsingDeclarationStatement();
			result.CloneDataFrom(this, options);
			return result;
		}
		public INamespaceReference NamespaceReference { get { return _NamespaceReference; } }
		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public override int ImageIndex { get { return 58; } }
		public override ITextRangeCollection Ranges { get { return EmptyLiteElements.EmptyTextRangeCollection; } }
		public override TextRange FirstRange { get { return TextRange.Empty; } }
	}
}
