/*
 * Models an attribute usage as a name plus an optional qualifier expression and a lazily created
 * list of argument expressions, all parented to the attribute. Visiting and child enumeration both
 * walk the arguments before the qualifier, so consumers see the same order either way. Cloning
 * builds an empty instance through the protected constructor and then copies data into it. The
 * qualifier is cloned and the argument list deep-cloned, so the copy gets its own child nodes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteAttributeElement : LiteSolidElement, IAttributeElement, IWithSource
	{
		private string _Name;
		private LiteExpression _Qualifier;
		private LiteExpressionCollection _ArgumentsList;

		protected LiteAttributeElement()
			: base()
		{
		}
		public LiteAttributeElement(string name)
		{
			_Name = name;
		}
		public LiteAttributeElement(string name, LiteExpression qualifier)
		{
			_Name = name;
			SetQualifier(qualifier);
		}

		/// <summary>
		/// Keeps the parent link in step with the field; a null qualifier is stored without any
		/// parent update.
		/// </summary>
		protected void SetQualifier(LiteExpression qualifier)
		{
			_Qualifier = qualifier;
			if (_Qualifier != null)
				_Qualifier.SetParent(this);
		}

		protected override void Accept(IElementVisitor visitor)
		{
			// Visit the argument collection first
			if (_ArgumentsList != null)
				LiteModelUtils.VisitNodeList(_ArgumentsList, visitor);
			// Then visit the qualifier
			if (_Qualifier != null)
				visitor.Visit(_Qualifier);
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_ArgumentsList != null)
				foreach (LiteElement arg in _ArgumentsList)
					yield return arg;

			if (_Qualifier != null)
				yield return _Qualifier;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// Precondidion:
			if (source == null)
				return;

			// First clone basic data
			base.CloneDataFrom(source, options);

			// Precondition: valid cast to LiteAttributeElement
			if (!(source is LiteAttributeElement))
				return;

			// A source of another element kind has already received the base data above and stops
			// there, so only attribute sources reach this point.
			LiteAttributeElement typedElement = (LiteAttributeElement)source;

			_Name = typedElement.Name;

			if (typedElement._Qualifier != null)
				SetQualifier(typedElement._Qualifier.Clone(options) as LiteExpression);

			if (typedElement._ArgumentsList != null)
			{
				_ArgumentsList = typedElement._ArgumentsList.DeepClone(options) as LiteExpressionCollection;
				SetParent(_ArgumentsList);
			}
		}

		/// <summary>
		/// The qualifier is matched first, and a replacement that is not a LiteExpression leaves
		/// the qualifier null. When neither the qualifier nor an argument matches, nothing changes,
		/// because the base class is not consulted.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Check for qualifier
			if (_Qualifier == oldElement)
			{
				SetQualifier(newElement as LiteExpression);
				return;
			}

			// Check for argument
			if (LiteElementHelper.Contains(_ArgumentsList, oldElement))
				LiteElementHelper.Replace(_ArgumentsList, oldElement, newElement);
		}

		/// <summary>
		/// Creates the argument list on first use, so AddArgument allocates it while the public
		/// Arguments getter never does.
		/// </summary>
		private LiteExpressionCollection ArgumentsList
		{
			get
			{
				if(_ArgumentsList == null)
					_ArgumentsList = new LiteExpressionCollection();
				return _ArgumentsList;
			}
		}

		public void AddArgument(LiteExpression argument)
		{
			// Precondidion:
			if (argument == null)
				return;

			LiteElementHelper.AddElement(this, ArgumentsList, argument);
		}

		public void RemoveArgument(LiteExpression argument)
		{
			// Passes the backing field rather than the lazy property, so removing from an
			// attribute with no arguments never creates the list.
			LiteElementHelper.RemoveElement(_ArgumentsList, argument);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAttributeElement result = new LiteAttributeElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public IExpressionCollection Arguments
		{
			get
			{
				if (_ArgumentsList == null)
					return EmptyLiteElements.EmptyIExpressionCollection;
				return _ArgumentsList;
			}
		}
		public IExpression Qualifier
		{
			get { return _Qualifier; }
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Attribute; }
		}
		public override int ImageIndex
		{
			get { return (int)ElementIcon.Attribute; }
		}

		IExpression IWithSource.Source
		{
			get { return Qualifier; }
		}
	}
}
