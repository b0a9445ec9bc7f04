/*
 * XML node of kind Reference with no fields of its own; Clone makes a new instance and copies into
 * it through CloneDataFrom.
 */
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public class XmlReference : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType
		{
			get { return SolriNex.StructuralParser.XmlNodeType.Reference; }
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlReference clone = new XmlReference();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// Null sources are ignored; only the base data is copied.
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlReference))
				return;
			XmlReference element = (XmlReference) source;
		}
	}

}
