/*
 * Represents an interface class: an interface element that reports its own element kind and
 * inherits everything else from LiteInterfaceElement, the interface icon included. Cloning
 * produces this concrete type.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteInterfaceClassElement : LiteInterfaceElement, IInterfaceClassElement
	{
		public LiteInterfaceClassElement()
			: base()
		{
		}
		public LiteInterfaceClassElement(string name)
			: base(name)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteInterfaceClassElement result = new LiteInterfaceClassElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.InterfaceClass; }
		}
	}
}
