/*
 * Represents a class declaration. All structure comes from LiteTypeElement; this type only fixes
 * the element kind, the icon and the concrete type that cloning produces.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteClassElement : LiteTypeElement, IClassElement
	{
		protected LiteClassElement()
			: base()
		{
		}
		public LiteClassElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// Created empty; CloneDataFrom then fills in every value.
			LiteClassElement result = new LiteClassElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Class; }
		}
		public override int ImageIndex
		{
			get { return (int)ElementIcon.Class; }
		}
	}
}
