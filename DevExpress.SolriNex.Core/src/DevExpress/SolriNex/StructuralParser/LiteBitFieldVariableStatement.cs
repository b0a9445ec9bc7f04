/*
 * Extends the inherited variable declaration, which has a name and type but no initializer, with a
 * bit-field size expression and reports itself as a bit field. SetBitFieldSize is the single place
 * the size is stored and parented, and the constructor, CloneDataFrom and ReplaceChild all go
 * through it. Accept and GetAllChildren run the inherited part before the size.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteBitFieldVariableStatement: LiteVariableDeclarationStatement
	{
		private LiteExpression _BitFieldSize;

		protected LiteBitFieldVariableStatement()
		{ 
		}
			
		public LiteBitFieldVariableStatement(string name, LiteTypeReferenceExpression type, LiteExpression size) : base(name, type)
		{
			this.SetBitFieldSize(size);
		}

		/// <summary>
		/// Passing null leaves the size unset and skips parenting.
		/// </summary>
		protected void SetBitFieldSize(LiteExpression expression)
		{
			_BitFieldSize = expression;

			if(_BitFieldSize == null)
				return;

			_BitFieldSize.SetParent(this);
		}

		/// <summary>
		/// The base copy runs even when the source is some other declaration type, and only a
		/// bit-field variable source gets past the type check. Its size is cloned with the same
		/// options and reparented here. A null size on the source is not copied over.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteBitFieldVariableStatement))
				return;
				
			LiteBitFieldVariableStatement LiteBitFieldVariableStatement = (LiteBitFieldVariableStatement) source;

			if(LiteBitFieldVariableStatement._BitFieldSize != null)
				this.SetBitFieldSize(LiteBitFieldVariableStatement._BitFieldSize.Clone(options) as LiteExpression);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);

			if(_BitFieldSize != null)
				visitor.Visit(_BitFieldSize);
		}
		
		/// <summary>
		/// Keeps the base access out of the iterator body below.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren(); 
		}
		
		/// <summary>
		/// For example, if the base yields a type reference, the sequence is that reference and
		/// then the size, when one is set.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach(IElement element in GetBaseAllChildren())
				yield return element;
			if(_BitFieldSize != null)
				yield return _BitFieldSize;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteBitFieldVariableStatement clone = new LiteBitFieldVariableStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		/// <summary>
		/// If the size is not the element being replaced, the base class handles it. A
		/// non-expression replacement clears the size.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if(_BitFieldSize == oldElement)
			{
				this.SetBitFieldSize(newElement as LiteExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		
		public override LanguageElementType ElementType
		{ 
			get { return LanguageElementType.BitFieldVariable; } 
		}

		public override bool IsBitField
		{ 
			get { return true; } 
		}
		
		public override IExpression BitFieldSize
		{ 
			get 
			{ 
				return this._BitFieldSize; 
			} 
		}
	}
}
