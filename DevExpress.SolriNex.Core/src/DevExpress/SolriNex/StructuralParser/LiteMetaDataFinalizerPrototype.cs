/*
 * Prototype form of the metadata finalizer: it keeps finalizer behavior, but ElementType reports
 * MethodPrototype. Clone instantiates this subclass, so copies keep both the Finalizer method type
 * and the prototype element type.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using EnvDTE;
using VSLangProj;
namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataFinalizerPrototype : LiteMetaDataFinalizerElement, IMethodPrototypeElement
	{
		public LiteMetaDataFinalizerPrototype() : base() { }
		public LiteMetaDataFinalizerPrototype( string name) : base( name) { }

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataFinalizerPrototype result = new LiteMetaDataFinalizerPrototype();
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
