/*
 * Models a statement built from a call source expression and an ordered list of argument
 * expressions, both owned as children. SetSource stores and parents the source. The argument list
 * is created only on the first AddArgument through the private ArgumentsList property, while the
 * public Arguments property hands out a shared empty collection until then. Visiting, enumeration
 * and replacement deal with the source before the arguments and never call the base class. Name
 * and the generic type arguments are read from the source.
 */
using System;
using DevExpress.SolriNex.StructuralParser;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteMethodCallStatement : LiteStatement, IMethodCallStatement, IStatement, IElement, IGenericExpression, IWithSource
	{
		/// <summary>
		/// While this is null, Name returns an empty string and TypeArguments falls back to the
		/// shared empty collection.
		/// </summary>
		private LiteExpression _Source = null;

		private LiteExpressionCollection _ArgumentsList = null;

		protected LiteMethodCallStatement()
		{ 
		}

		public LiteMethodCallStatement(LiteExpression source)
		{
			this.SetSource(source);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			if(_Source != null)
				visitor.Visit(_Source);
			if(_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
		}
		
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if(_Source != null)
				yield return _Source;
			if(_ArgumentsList != null)
				foreach(IElement element in _ArgumentsList)
					yield return element;
		}

		protected void SetSource(LiteExpression source)
		{ 
			_Source = source;

			if(_Source == null)
				return;

			_Source.SetParent(this);
		}

		/// <summary>
		/// The source is cloned and reparented. The argument list is deep-cloned with the same
		/// options. A source of another type contributes only its base data.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if(source == null)
				return;

			base.CloneDataFrom(source, options);

			if(!(source is LiteMethodCallStatement))
				return;
				
			LiteMethodCallStatement LiteMethodCallStatement = (LiteMethodCallStatement)source;

			if(LiteMethodCallStatement._Source != null)
				this.SetSource(LiteMethodCallStatement._Source.Clone(options) as LiteExpression);
			if(LiteMethodCallStatement._ArgumentsList != null)
			{
				this._ArgumentsList = LiteMethodCallStatement._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				this.SetParent(this._ArgumentsList);
			}
		}

		/// <summary>
		/// The source is checked before the arguments, and an element found in neither place leaves
		/// the statement unchanged.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			if(_Source == oldElement)
			{
				this.SetSource(newElement as LiteExpression);
				return;
			}
			
			if(LiteElementHelper.Contains(_ArgumentsList, oldElement))
			{
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
				return;
			}
		}

		/// <summary>
		/// A null argument is ignored; others go through ArgumentsList, so the first call creates
		/// the collection.
		/// </summary>
		public void AddArgument(LiteExpression argument)
		{
			if(argument == null)
				return;

			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}
		
		public void RemoveArgument(LiteExpression argument)
		{
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMethodCallStatement clone = new LiteMethodCallStatement();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		private LiteExpressionCollection ArgumentsList
		{
			get 
			{ 
				if(_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList; 
			}
		}

		public override LanguageElementType ElementType
		{ 
			get { return LanguageElementType.MethodCall; } 
		}

		public override int ImageIndex
		{
			get { return 31; }
		}

		/// <summary>
		/// Assignments are discarded because the value always comes from the source.
		/// </summary>
		public override string Name
		{ 
			get 
			{ 
				if(this.Source != null)
					return this.Source.Name;

				return string.Empty; 
			} 
			set { }
		}

		public IExpression Source
		{
			get { return this._Source; }
		}

		/// <summary>
		/// For example, a LiteGenericExpression source with two type arguments gives true. Any
		/// other source, or none, falls back to the shared empty collection, so the result is
		/// false.
		/// </summary>
		public bool IsGeneric 
		{ 
			get
			{
				return this.TypeArguments != null && this.TypeArguments.Count > 0;
			}
		}

		public ITypeReferenceExpressionCollection TypeArguments 
		{ 
			get 
			{ 
				if(this.Source != null && this.Source is LiteGenericExpression)
					return ((LiteGenericExpression)this.Source).TypeArguments;
		
				return EmptyLiteElements.EmptyITypeReferenceExpressionCollection;
			} 
		}

		public int TypeArity
		{ 
			get 
			{ 
				return 0;
			} 
		}

		/// <summary>
		/// Returns a shared empty collection rather than allocating, so reading arguments never
		/// creates the list.
		/// </summary>
		public IExpressionCollection Arguments
		{ 
			get 
			{ 
				if(_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList; 
			}
		}
	}
}
