/*
 * Finalizer from metadata: only MethodType differs, reporting Finalizer. IsDestructor stays false,
 * so the constructor and destructor check in IsExtensionMethod does not exclude it.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteMetaDataFinalizerElement : LiteMetaDataMethodElement
	{
		public LiteMetaDataFinalizerElement() : base() { }
		public LiteMetaDataFinalizerElement( string name) : base( name) { }

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataFinalizerElement result = new LiteMetaDataFinalizerElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion

		public override MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Finalizer; }
		}
	}
}
