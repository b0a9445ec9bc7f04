/*
 * Marks a metadata constructor as a prototype. It keeps every constructor behavior but reports
 * ElementType MethodPrototype instead of Method, and Clone builds this subclass so that copies
 * stay prototypes.
 */
using System;
using System.ComponentModel;

using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataConstructorPrototype : LiteMetaDataConstructorElement, IMethodPrototypeElement
	{
		public LiteMetaDataConstructorPrototype() : base() { }
		public LiteMetaDataConstructorPrototype( string name) : base( name) { }

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataConstructorPrototype result = new LiteMetaDataConstructorPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.MethodPrototype; }
		}
	}
}
