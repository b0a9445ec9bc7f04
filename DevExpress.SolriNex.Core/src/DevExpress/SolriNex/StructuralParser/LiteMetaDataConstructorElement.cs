/*
 * Models a constructor read from metadata: a method element whose IsConstructor is true, whose
 * MethodType is Constructor and whose Initializer is null. Clone creates a fresh instance of this
 * type and fills it through CloneDataFrom, which copies only what the method base copies. Visiting
 * and child enumeration pass straight to the base.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;


namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataConstructorElement : LiteMetaDataMethodElement, IMethodElement
	{
		public LiteMetaDataConstructorElement() : base() { }
		public LiteMetaDataConstructorElement( string name) : base( name) { }

		#region CloneDataFrom
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;

			base.CloneDataFrom(source, options);
			LiteMetaDataConstructorElement template = source as LiteMetaDataConstructorElement;
			if (template == null)
				return;
		}
		#endregion
		#region Visitor support
		protected override void Accept(IElementVisitor visitor)
		{
			base.Accept(visitor);
		}
		#endregion
		#region GetAllChildren
		IEnumerable<IElement> GetBaseAllChildren()
		{
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			foreach(IElement element in GetBaseAllChildren())
				yield return element;
		}
		#endregion
		#region Clone

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Building the concrete type first keeps the copy's IsConstructor and MethodType; the
			// inherited CloneDataFrom then copies parameters, type parameters, flags and extension
			// state.
			LiteMetaDataConstructorElement result = new LiteMetaDataConstructorElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		public override bool IsConstructor
		{
			get { return true; }
		}
		public override MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Constructor; }
		}
		public IConstructorInitializerElement Initializer
		{
			// Always null for this element.
			get { return null;}
		}
	}
}
