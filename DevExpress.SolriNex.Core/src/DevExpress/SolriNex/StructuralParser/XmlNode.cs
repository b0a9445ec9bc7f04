/*
 * Base for XML documentation nodes in the language tree; Resolve hands the node to the given
 * resolver and returns null when no resolver is supplied.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	public abstract class XmlNode : LanguageElement, IXmlNode
	{
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;

			return resolver.Resolve(this);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.XmlDocElement; } }
	}

}
