/*
 * Describes an enum member taken from metadata: an element with ElementType EnumElement, no value
 * expression and a fixed image index of 15. Visiting, child enumeration and serialization pass
 * straight to the member base, so the element keeps no state of its own. Clone creates the
 * concrete type before copying base data.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
	internal class LiteMetaDataEnumElement : LiteMetaDataMemberElement, IEnumElement
	{
		public LiteMetaDataEnumElement() : base() { }
		public LiteMetaDataEnumElement( string name) : base( name) { }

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
			LiteMetaDataEnumElement result = new LiteMetaDataEnumElement();
			result.CloneDataFrom(this, options);
			return result;
		}
		#endregion
		#region ReadWrite support
		public override void WriteData(System.IO.BinaryWriter writer)
		{
			base.WriteData(writer);
		}
		public override void ReadData(System.IO.BinaryReader reader)
		{
			base.ReadData(reader);
		}
		#endregion
		#region EnumElement Members
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.EnumElement; }
		}
		/// <summary>
		/// Always returns null, so callers cannot read the member's value from this element.
		/// </summary>
		public IExpression ValueExpression
		{
			get { return null;}
		}
        #endregion

		public override int ImageIndex
		{
			get { return 15;}
		}
	}
}
