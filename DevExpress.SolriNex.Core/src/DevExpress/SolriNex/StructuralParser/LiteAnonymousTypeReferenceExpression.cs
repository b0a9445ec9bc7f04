/*
 * Represents a reference to an anonymous type by holding the anonymous type element itself along
 * with its name, so resolving needs no lookup. Cloning copies both fields, while visiting, child
 * replacement and adding type arguments do nothing.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAnonymousTypeReferenceExpression : LiteTypeReferenceExpression, IAnonymousTypeReferenceExpression
	{
		private string _Name;
		private IAnonymousTypeElement _AnonymousType;

		protected LiteAnonymousTypeReferenceExpression()
		{ }
		public LiteAnonymousTypeReferenceExpression(IAnonymousTypeElement anonymousType)
			: this()
		{
			// The name is copied once here, so a later rename of the anonymous type element does
			// not show up in Name unless Name is set again.
			_Name = anonymousType.Name;
			_AnonymousType = anonymousType;
		}
		protected override void Accept(IElementVisitor visitor)
		{
			// Intentionally Empty
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteAnonymousTypeReferenceExpression))
				return;
			LiteAnonymousTypeReferenceExpression typedSource = (LiteAnonymousTypeReferenceExpression)source;

			_Name = typedSource._Name;
			// The clone shares the same anonymous type element object as the source rather than
			// cloning it.
			_AnonymousType = typedSource._AnonymousType;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Intentionally empty
		}
		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			// A null resolver yields null even though the target is already known; any other
			// resolver is never consulted.
			if (resolver == null)
				return null;
			return _AnonymousType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAnonymousTypeReferenceExpression result = new LiteAnonymousTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override void AddTypeArgument(ITypeReferenceExpression argument)
		{
			// Intentionally empty
		}

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public IAnonymousTypeElement AnonymousType
		{
			get { return _AnonymousType; }
			set { _AnonymousType = value; }
		}
	}
}
