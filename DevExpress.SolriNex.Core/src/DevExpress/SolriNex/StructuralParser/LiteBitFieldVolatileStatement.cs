/*
 * Adds a bit-field size expression to the inherited volatile declaration and reports itself as a
 * bit field. The size is owned as a child: SetBitFieldSize stores and parents it, and
 * construction, cloning and replacement all use that method. The inherited children come before
 * the size when visiting or enumerating.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteBitFieldVolatileStatement: LiteVolatileStatement
	{
		private LiteExpression _BitFieldSize;

		protected LiteBitFieldVolatileStatement()
		{ 
		}
			
		public LiteBitFieldVolatileStatement(string name, LiteTypeReferenceExpression type, LiteExpression size) : base(name, type)
		{
			this.SetBitFieldSize(size);
		}

		/// <summary>
		/// With null the size is cleared and no parent is set.
		/// </summary>
		protected void SetBitFieldSize(LiteExpression expression)
		{
			_BitFieldSize = expression;

			if(_BitFieldSize == null)
				return;

			_BitFieldSize.SetParent(this);
		}

		/// <summary>
		/// After the inherited copy, a source that is not a bit-field volatile statement stops
		/// here. Otherwise its size, if any, is cloned with the given options and parented to this
		/// copy.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteBitFieldVolatileStatement))
				return;
				
			LiteBitFieldVolatileStatement LiteBitFieldVolatileStatement = (LiteBitFieldVolatileStatement) source;

			if(LiteBitFieldVolatileStatement._BitFieldSize != null)
				this.SetBitFieldSize(LiteBitFieldVolatileStatement._BitFieldSize.Clone(options) as LiteExpression);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);

			if(_BitFieldSize != null)
				visitor.Visit(_BitFieldSize);
		}

		/// <summary>
		/// Moves the base access out of the iterator below into an ordinary method.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren(); 
		}

		/// <summary>
		/// Inherited children come first, then the size, which is skipped when null.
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
			LiteBitFieldVolatileStatement clone = new LiteBitFieldVolatileStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		/// <summary>
		/// The size is matched by reference before deferring to the base. A replacement that is not
		/// a LiteExpression leaves the size null.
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
			get { return LanguageElementType.BitFieldVolatile; } 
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
