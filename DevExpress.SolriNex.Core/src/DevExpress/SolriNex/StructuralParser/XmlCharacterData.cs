/*
 * XML node of kind CharacterData with no fields of its own; Clone creates a fresh instance and
 * fills it through CloneDataFrom.
 */
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public class XmlCharacterData : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType
		{
			get { return SolriNex.StructuralParser.XmlNodeType.CharacterData; }
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlCharacterData clone = new XmlCharacterData();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// A null source leaves the target untouched; otherwise only base data is copied, as
		/// nothing else is stored here.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlCharacterData))
				return;
			XmlCharacterData element = (XmlCharacterData) source;
		}
	}

}
