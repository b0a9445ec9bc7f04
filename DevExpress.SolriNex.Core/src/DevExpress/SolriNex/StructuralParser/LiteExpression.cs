/*
 * Adds the IsStatement flag to solid elements and requires every expression to implement Resolve.
 * CloneDataFrom copies the flag after the base has copied location and fake-node data.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	abstract class LiteExpression : LiteSolidElement, IExpression
	{
		#region Fields
		bool _IsStatement;
		#endregion
		public LiteExpression() : base()
		{
		}
		#region Protected methods
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteExpression))
				return;
			LiteExpression expressionSource = (LiteExpression)source;
			_IsStatement = expressionSource._IsStatement;
		}
		#endregion
		#region IExpression Members
		public bool IsStatement { get { return _IsStatement; } set { _IsStatement = value; } }
		/// <summary>
		/// The primitive and conditional subclasses return null for a null resolver and otherwise
		/// hand themselves to it.
		/// </summary>
		public abstract IElement Resolve(ISourceTreeResolver resolver);
		#endregion
	}
}
