/*
 * Destructor prototype from metadata: it inherits destructor behavior and reports ElementType
 * MethodPrototype. Clone builds this subclass so the prototype type survives copying. The read and
 * write overrides add nothing, so the serialized form matches a plain destructor element's.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;

using EnvDTE;
using VSLangProj;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteMetaDataDestructorPrototype : LiteMetaDataDestructorElement, IMethodPrototypeElement
	{
		public LiteMetaDataDestructorPrototype() : base() { }
		public LiteMetaDataDestructorPrototype( string name) : base( name) { }

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataDestructorPrototype result = new LiteMetaDataDestructorPrototype();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		#region ReadWrite support
		/// <summary>
		/// Writer and reader must stay symmetric; both only delegate.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#endregion

        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.MethodPrototype; }
        }
	}
}
