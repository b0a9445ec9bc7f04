/*
 * Model classes for style and markup: a CSS class selector whose selector and element types are
 * fixed to Class, and the HTML document element.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>".name": a class selector; its element type is Class.</summary>
	[Serializable]
	public class CssClassSelector : CssSelector
	{
		public CssClassSelector()
		{
			SelectorType = CssSelectorType.Class;
		}
		public CssClassSelector(string name) : base(name, CssSelectorType.Class)
		{
		}
		public override CssLanguageElementType CssElementType { get { return CssLanguageElementType.Class; } }
		/// <summary>
		/// The parameterless constructor has already set the selector type; the rest of the data is
		/// then copied from this instance.
		/// </summary>
		public override BaseElement Clone(ElementCloneOptions options)
		{
			CssClassSelector e = new CssClassSelector();
			e.CloneDataFrom(this, options);
			return e;
		}
	}

	/// <summary>"&lt;html&gt;": the document element of a page.</summary>
	[Serializable]
	public class HtmlDocumentElement : HtmlElement
	{
		public HtmlDocumentElement()
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Document; } }
	}
}
