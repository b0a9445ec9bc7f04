/*
 * Adds a bit-field size expression to the inherited constant declaration (name, type, initializing
 * expression) and reports itself as a bit field. The size is always stored through
 * SetBitFieldSize, so construction, cloning and child replacement all keep it parented to this
 * statement. Visiting and child enumeration handle the inherited children first and the size last.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteBitFieldConstStatement: LiteConstDeclarationStatement
	{
		private LiteExpression _BitFieldSize;

		protected LiteBitFieldConstStatement()
		{ 
		}
			
		public LiteBitFieldConstStatement(string name, LiteTypeReferenceExpression type, LiteExpression expression, LiteExpression size) : base(name, type, expression)
		{
			this.SetBitFieldSize(size);
		}

		/// <summary>
		/// A null expression clears the size and nothing is parented.
		/// </summary>
		protected void SetBitFieldSize(LiteExpression expression)
		{
			_BitFieldSize = expression;

			if(_BitFieldSize == null)
				return;

			_BitFieldSize.SetParent(this);
		}

		/// <summary>
		/// Inherited data is copied before the type check, so a source of another declaration type
		/// still gives its base state. The size is deep-copied and reparented to this statement. A
		/// source without a size leaves this statement's size as it was.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteBitFieldConstStatement))
				return;
				
			LiteBitFieldConstStatement LiteBitFieldConstStatement = (LiteBitFieldConstStatement) source;

			if(LiteBitFieldConstStatement._BitFieldSize != null)
				this.SetBitFieldSize(LiteBitFieldConstStatement._BitFieldSize.Clone(options) as LiteExpression);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);

			if(_BitFieldSize != null)
				visitor.Visit(_BitFieldSize);
		}

		/// <summary>
		/// Lets the iterator below reach the inherited children through an ordinary method call
		/// rather than a base access inside the iterator body.
		/// </summary>
		private IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren(); 
		}
		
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
			// Starts from the protected empty constructor; CloneDataFrom then supplies both the
			// inherited data and the size.
			LiteBitFieldConstStatement clone = new LiteBitFieldConstStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		/// <summary>
		/// Matching is by reference. A replacement that is not a LiteExpression becomes null
		/// through the as cast and so clears the size.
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
			get { return LanguageElementType.BitFieldConst; } 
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
