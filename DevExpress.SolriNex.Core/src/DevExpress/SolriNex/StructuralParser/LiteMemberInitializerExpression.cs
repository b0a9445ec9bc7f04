/*
 * Models a name-to-value pair inside an initializer: the name is a plain string and the value is
 * the only child expression, kept parented to this node. Construction and child replacement route
 * the value through SetValue, and cloning re-parents its copy the same way. Resolve hands the
 * whole node to the resolver passed in.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteMemberInitializerExpression : LiteExpression, IMemberInitializerExpression
	{
		#region Properties

		string _Name;
		LiteExpression _Value;

		protected LiteMemberInitializerExpression()
		{
		}

		public LiteMemberInitializerExpression(string name, LiteExpression value)
			: this()
		{
			_Name = name;
			SetValue(value);
		}

		/// <summary>
		/// This is where the value gets attached to this node; a null value is stored without
		/// parenting, which leaves the node with no children.
		/// </summary>
		protected void SetValue(LiteExpression value)
		{
			_Value = value;
			if (_Value != null)
				_Value.SetParent(this);
		}

		#endregion

		#region Resolve

		public override IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.Resolve(this);
		}

		#endregion

		#region Replace

		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
		{
			// Only the value can be replaced; a replacement that is not a LiteExpression becomes
			// null and clears the value.
			if (oldElement == _Value)
				SetValue(newElement as LiteExpression);
		}

		#endregion

		#region Clone

		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMemberInitializerExpression result = new LiteMemberInitializerExpression();
			result.CloneDataFrom(this, options);
			return result;
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMemberInitializerExpression))
				return;
			LiteMemberInitializerExpression typedSource = source as LiteMemberInitializerExpression;
			if (typedSource.Value != null)
			{
				// The value is cloned and re-parented to the new node rather than shared with the
				// source.
				_Value = typedSource.Value.Clone() as LiteExpression;
				_Value.SetParent(this);
			}
			_Name = typedSource._Name;
		}

		#endregion

		#region IElement implementation

		protected override void Accept(IElementVisitor visitor)
		{
			// Visiting walks only into the value, because the name is a string and not a node.
			if (visitor != null)
				if (this.Value != null)
					visitor.Visit(this.Value);
		}

		protected override IEnumerable<IElement> GetAllChildren()
		{
			if (_Value != null)
				yield return _Value;
		}

		#endregion

		#region IMemberInitializerExpression implementation

		public override string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public IExpression Value
		{
			get { return _Value; }
		}

		#endregion

		public override LanguageElementType ElementType { get { return LanguageElementType.MemberInitializerExpression; } }

		#region LiteExpression Members

		public override int ImageIndex { get { return 18; } }

		#endregion
	}
}
