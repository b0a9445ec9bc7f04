/*
 * XML node of kind AttributeListDecl carrying a collection of attribute declarations that is
 * created on first access; cloning copies base data and then deep-clones that collection.
 */
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public class XmlAttributeListDeclaration : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType
		{
			get { return SolriNex.StructuralParser.XmlNodeType.AttributeListDecl; }
		}

		private LanguageElementCollection _AttributesDecl;
		public LanguageElementCollection AttributesDecl 
		{
			get
			{
				if (_AttributesDecl == null)
					_AttributesDecl = new LanguageElementCollection();
				return _AttributesDecl;
			}
		}
		/// <summary>
		/// Reports 0 without creating the collection when AttributesDecl was never read.
		/// </summary>
		public int AttributesDeclCount 
		{
			get
			{
				if (_AttributesDecl == null)
					return 0;
				return _AttributesDecl.Count;
			}
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlAttributeListDeclaration clone = new XmlAttributeListDeclaration();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlAttributeListDeclaration))
				return;
			XmlAttributeListDeclaration element = (XmlAttributeListDeclaration) source;
			// Reading AttributesDecl creates an empty collection on the source if it had none, so
			// the clone receives a deep clone instead of sharing the source's collection.
			_AttributesDecl = element.AttributesDecl.DeepClone() as LanguageElementCollection;
		}
	}

}
