/*
 * Represents an enumeration declaration that adds only an optional underlying type name, kept as
 * plain text, to what LiteTypeElement stores. Cloning creates an empty instance and copies the
 * base data before the underlying type.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	internal class LiteEnumerationElement : LiteTypeElement, IEnumerationElement
	{
		private string _UnderlyingType;

		protected LiteEnumerationElement()
			: base()
		{
		}
		public LiteEnumerationElement(string name)
			: base(name)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			// Precondidion:
			if (source == null)
				return;

			// First clone basic data
			base.CloneDataFrom(source, options);

			// Precondition: valid cast to LiteEnumerationElement
			if (!(source is LiteEnumerationElement))
				return;

			LiteEnumerationElement typedElement = source as LiteEnumerationElement;

			// A null underlying type in the source leaves the target's value as it was. For a
			// fresh instance from Clone, that value is already null.
			if (typedElement._UnderlyingType != null)
				_UnderlyingType = typedElement._UnderlyingType;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteEnumerationElement result = new LiteEnumerationElement();
			result.CloneDataFrom(this, options);
			return result;
		}

		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.Enum; }
		}
		public override int ImageIndex
		{
			get { return (int)ElementIcon.Enum; }
		}
		public string UnderlyingType
		{
			get { return _UnderlyingType; }
			set { _UnderlyingType = value; }
		}
	}
}
