using System;
using System.Collections;
using System.Text;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.ASP
{
	/// <summary>How an extracted class rule is scoped: ".name", or "element.name" for the
	/// element it came from.</summary>
	public enum StyleScopes
	{
		None,
		Element
	}
	public class StyleScopesOptions
	{
		StyleScopes _StyleScope;
		public StyleScopesOptions(StyleScopes scope)
		{
			_StyleScope = scope;
		}
		public StyleScopes StyleScope { get { return _StyleScope; } }
	}

	/// <summary>A new style rule for a page: its name and declarations, and (Insert) written into
	/// a style block of the page's head.</summary>
	public class StyleDefinition
	{
		readonly TextDocument _Document;
		string _StyleName;
		readonly string _StyleValue;
		readonly string _ElementType;

		public StyleDefinition(TextDocument document, string styleName, string styleValue, string elementType)
		{
			_Document = document;
			_StyleName = styleName;
			_StyleValue = styleValue == null ? String.Empty : styleValue.Trim();
			_ElementType = elementType;
		}
		public string StyleName { get { return _StyleName; } set { _StyleName = value; } }
		/// <summary>The declarations ("color:red").</summary>
		public string StyleValue { get { return _StyleValue; } }
		public string ElementType { get { return _ElementType; } }
		public virtual string CssClassIndicator { get { return "."; } }
		protected virtual string Selector { get { return CssClassIndicator + _StyleName; } }
		/// <summary>The rule's text: ".name{declarations}".</summary>
		public string StyleCode { get { return Selector + "{" + _StyleValue + "}"; } }
		protected TextDocument Document { get { return _Document; } }

		/// <summary>The head's first style block; null when it has none.</summary>
		HtmlStyleDefinition GetStyleBlock(HtmlElement head)
		{
			foreach (object node in head.Nodes)
				if (node is HtmlStyleDefinition)
					return (HtmlStyleDefinition)node;
			return null;
		}
		/// <summary>Where the rule goes: the end of the head's style block, else the end of the head.</summary>
		public SourcePoint PreviewPoint
		{
			get
			{
				HtmlElement head = _Document == null ? null : AspHelper.GetHeadElement(_Document.FileNode);
				if (head == null)
					return SourcePoint.Empty;
				HtmlStyleDefinition block = GetStyleBlock(head);
				return block != null ? block.InnerRange.End : head.InnerRange.End;
			}
		}
		/// <summary>Writes the rule on its own line at the end of the head's style block, or in a
		/// new style block at the end of the head.</summary>
		public void Insert()
		{
			HtmlElement head = _Document == null ? null : AspHelper.GetHeadElement(_Document.FileNode);
			if (head == null)
				return;
			HtmlStyleDefinition block = GetStyleBlock(head);
			SourcePoint point = block != null ? block.InnerRange.End : head.InnerRange.End;
			string lineStart = point.Offset > 1 ? "\r\n" : String.Empty;
			if (block != null)
				_Document.InsertText(point, lineStart + StyleCode + "\r\n");
			else
				_Document.InsertText(point, lineStart + "<style type=\"text/css\">\r\n" + StyleCode + "\r\n</style>\r\n");
		}
	}
	/// <summary>A class rule for the element's style, scoped as the options say.</summary>
	public class StyleClassDefinition : StyleDefinition
	{
		readonly StyleScopesOptions _Options;
		public StyleClassDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options)
			: base(document, styleName, styleValue, elementType)
		{
			_Options = options;
		}
		protected override string Selector
		{
			get
			{
				if (_Options != null && _Options.StyleScope == StyleScopes.Element && !String.IsNullOrEmpty(ElementType))
					return ElementType + base.Selector;
				return base.Selector;
			}
		}
	}
	/// <summary>A class rule for a server control's CssClass.</summary>
	public class StyleCssClassDefinition : StyleDefinition
	{
		public StyleCssClassDefinition(TextDocument document, string styleName, string styleValue, string elementType)
			: base(document, styleName, styleValue, elementType)
		{
		}
	}

	/// <summary>The attribute that applies a new style: name="value".</summary>
	public abstract class AttributeDefinition
	{
		readonly string _Value;
		protected AttributeDefinition(string value)
		{
			_Value = value;
		}
		public string Value { get { return _Value; } }
		protected abstract string Name { get; }
		public string AttributeString { get { return Name + "=\"" + _Value + "\""; } }
	}
	public class AttributeClassDefinition : AttributeDefinition
	{
		public AttributeClassDefinition(string value) : base(value)
		{
		}
		protected override string Name { get { return "class"; } }
	}
	public class AttributeCssClassDefinition : AttributeDefinition
	{
		public AttributeCssClassDefinition(string value) : base(value)
		{
		}
		protected override string Name { get { return "CssClass"; } }
	}

	/// <summary>A server control's style attributes (BackColor, Font-Bold, Width, ...) and the CSS
	/// declarations they stand for.</summary>
	public class StyleProperties
	{
		static readonly string[] Names = { "BackColor", "ForeColor", "BorderColor", "BorderStyle", "BorderWidth", "Font-Bold", "Font-Italic", "Font-Names", "Font-Size", "Font-Underline", "Font-Overline", "Font-Strikeout", "Height", "Width" };
		static readonly string[] CssNames = { "background-color", "color", "border-color", "border-style", "border-width", "font-weight", "font-style", "font-family", "font-size", "text-decoration", "text-decoration", "text-decoration", "height", "width" };

		static int IndexOf(string name)
		{
			for (int i = 0; i < Names.Length; i++)
				if (String.Compare(Names[i], name, StringComparison.OrdinalIgnoreCase) == 0)
					return i;
			return -1;
		}
		static bool IsFlag(string name)
		{
			return name.StartsWith("Font-", StringComparison.OrdinalIgnoreCase) && "Font-Names Font-Size".IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0;
		}
		/// <summary>Whether the attribute is a style attribute with a value CSS can take.</summary>
		public bool Contains(string name, string value)
		{
			int index = IndexOf(name);
			if (index < 0 || value == null || value.Trim().Length == 0 || String.Compare(value.Trim(), "NotSet", StringComparison.OrdinalIgnoreCase) == 0)
				return false;
			bool flag;
			return !IsFlag(Names[index]) || Boolean.TryParse(value.Trim(), out flag);
		}
		/// <summary>The declarations for the style attributes, in their order ("name:value;"); the
		/// text decorations join in one.</summary>
		public string GetStyleCode(HtmlAttributeCollection attributes)
		{
			StringBuilder code = new StringBuilder();
			string decorations = String.Empty;
			foreach (HtmlAttribute attribute in attributes)
			{
				if (!Contains(attribute.Name, attribute.Value))
					continue;
				int index = IndexOf(attribute.Name);
				string name = Names[index], value = attribute.Value.Trim();
				if (IsFlag(name))
				{
					bool on = Boolean.Parse(value);
					if (name == "Font-Bold")
						value = on ? "bold" : "normal";
					else if (name == "Font-Italic")
						value = on ? "italic" : "normal";
					else
					{
						if (on)
							decorations += (decorations.Length > 0 ? " " : String.Empty) + (name == "Font-Strikeout" ? "line-through" : name.Substring(5).ToLowerInvariant());
						continue;
					}
				}
				else if (name == "BorderStyle" || name == "Font-Size")
					value = value.ToLowerInvariant();
				code.Append(CssNames[index]).Append(':').Append(value).Append(';');
			}
			if (decorations.Length > 0)
				code.Append("text-decoration:").Append(decorations).Append(';');
			return code.ToString();
		}
	}
}
