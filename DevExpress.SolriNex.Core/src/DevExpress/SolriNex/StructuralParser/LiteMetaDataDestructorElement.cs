/*
 * Represents a destructor from metadata by overriding IsDestructor to true and MethodType to
 * Destructor. Because IsExtensionMethod in the method base returns false whenever IsDestructor is
 * set, these elements never count as extension methods.
 */
using System;
using System.IO;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	internal class LiteMetaDataDestructorElement : LiteMetaDataMethodElement
	{
		public LiteMetaDataDestructorElement() : base() { }
		public LiteMetaDataDestructorElement( string name) : base( name) { }

		#region Clone
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteMetaDataDestructorElement result = new LiteMetaDataDestructorElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		#region ReadWrite support
		/// <summary>
		/// Adds no fields, so the stream layout is exactly the method base's.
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

		#region TagDestructorElement Members
		public override bool IsDestructor
		{
			get { return true;}
		}
		public override MethodTypeEnum MethodType
		{
			get { return MethodTypeEnum.Destructor; }
		}
		#endregion
	}
}
