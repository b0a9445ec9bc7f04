/*
 * Represents an interface declaration whose structure comes from LiteTypeElement. This type fixes
 * the element kind and the icon, and makes Clone return an interface that is created empty and
 * then filled by CloneDataFrom.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteInterfaceElement : LiteTypeElement, IInterfaceElement
	{
		protected LiteInterfaceElement()
			: base()
		{
		}
		public LiteInterfaceElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInterfaceElement result = new LiteInterfaceElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Interface; }
		}
		public override int ImageIndex
		{
			get { return (int)ElementIcon.Interface; }
		}
	}
}
