/*
 * XML node of kind CharReference with no data of its own; Clone makes a new instance and fills it
 * through CloneDataFrom.
 */
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public class XmlCharReference : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType
		{
			get { return SolriNex.StructuralParser.XmlNodeType.CharReference; }
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlCharReference clone = new XmlCharReference();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// A null source is ignored; only base data is copied, since this type adds no fields.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlCharReference))
				return;
			XmlCharReference element = (XmlCharReference) source;
		}
	}

}
