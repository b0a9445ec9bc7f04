using System;
using System.Collections;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.Refactor.Core.ASP
{
	using SolriNex = DevExpress.SolriNex.Core.SolriNex;

	/// <summary>Reading pages and their style rules for the style refactorings.</summary>
	public static class AspHelper
	{
		/// <summary>Whether the language is a page's (HTML, ASP.NET).</summary>
		public static bool IsAspLanguage(string languageID)
		{
			return languageID == "HTML" || languageID == "HTML/XML";
		}

		/// <summary>The language id of a page or script language ("CSharp", "Basic", "JavaScript"); empty when unknown.</summary>
		public static string GetAspPageLanguageID(DotNetLanguageType language)
		{
			return SolriNex.Language.GetLanguageID(language);
		}
		/// <summary>The code-behind path of a page in the language: "D.aspx" gives "D.aspx.cs" (or ".vb").
		/// A path without the page extension gets it first.</summary>
		public static string GetCodeBehindFileName(string pagePath, string languageID, string pageExtension)
		{
			if (String.IsNullOrEmpty(pagePath))
				return String.Empty;
			if (!String.IsNullOrEmpty(pageExtension) && !pagePath.EndsWith(pageExtension, StringComparison.OrdinalIgnoreCase) && System.IO.Path.GetExtension(pagePath).Length == 0)
				pagePath += pageExtension;
			return pagePath + (languageID == "Basic" ? ".vb" : ".cs");
		}
		/// <summary>A class name for a page's file name: characters not allowed in a name become '_',
		/// and a name starting with a digit gets a '_' before it.</summary>
		public static string GetClassName(string fileName)
		{
			if (String.IsNullOrEmpty(fileName))
				return String.Empty;
			char[] chars = fileName.ToCharArray();
			for (int i = 0; i < chars.Length; i++)
				if (!Char.IsLetterOrDigit(chars[i]) && chars[i] != '_')
					chars[i] = '_';
			string name = new string(chars);
			return Char.IsDigit(name[0]) ? "_" + name : name;
		}
		public static AspDirective GetPageDirective(SourceFile file)
		{
			return file == null ? null : file.FindChildByElementType(LanguageElementType.PageDirective) as AspDirective;
		}
		public static AspDirective GetControlDirective(SourceFile file)
		{
			return file == null ? null : file.FindChildByElementType(LanguageElementType.UserControlDirective) as AspDirective;
		}
		/// <summary>The namespaces of the page's Import directives.</summary>
		public static ArrayList GetImportDirectives(SourceFile file)
		{
			ArrayList result = new ArrayList();
			if (file == null)
				return result;
			foreach (object node in file.Nodes)
			{
				AspDirective directive = node as AspDirective;
				if (directive != null && String.Compare(directive.Name, "Import", StringComparison.OrdinalIgnoreCase) == 0 && directive.Attributes["Namespace"] != null)
					result.Add(directive.Attributes["Namespace"].Value);
			}
			return result;
		}
		/// <summary>The class of the file with the full name (namespaces and class), e.g. an Inherits value.</summary>
		public static Class GetClassElement(SourceFile file, string fullName)
		{
			return file == null || String.IsNullOrEmpty(fullName) ? null : FindClass(file, String.Empty, fullName);
		}
		static Class FindClass(LanguageElement parent, string prefix, string fullName)
		{
			foreach (object node in parent.Nodes)
			{
				if (!(node is Namespace) && !(node is Class))
					continue;
				string name = prefix + ((LanguageElement)node).Name;
				if (node is Class && name == fullName)
					return (Class)node;
				Class found = FindClass((LanguageElement)node, name + ".", fullName);
				if (found != null)
					return found;
			}
			return null;
		}

		static HtmlElement FindElement(LanguageElement root, string name)
		{
			if (root == null)
				return null;
			foreach (object node in root.Nodes)
			{
				HtmlElement element = node as HtmlElement;
				if (element == null)
					continue;
				if (String.Compare(element.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
					return element;
				HtmlElement found = FindElement(element, name);
				if (found != null)
					return found;
			}
			return null;
		}
		public static HtmlElement GetHeadElement(SourceFile file)
		{
			return FindElement(file, "head");
		}
		public static HtmlElement GetHtmlElement(SourceFile file)
		{
			return FindElement(file, "html");
		}
		public static bool HasHtmlElement(LanguageElement fileNode)
		{
			return FindElement(fileNode, "html") != null;
		}
		public static bool HasIDAttribute(HtmlElement element)
		{
			return element != null && element.Attributes["id"] != null;
		}

		/// <summary>A selection inside a style attribute's value is valid when it holds whole
		/// declarations (at least one) and cuts none.</summary>
		public static bool IsPartialSelectionValid(HtmlAttribute attribute)
		{
			TextView view = SolriNex.TextViews.Active;
			if (attribute == null || view == null || !view.Selection.Exists)
				return false;
			SourceRange selection = view.Selection.Range;
			int whole = 0;
			foreach (object node in attribute.Nodes)
			{
				CssPropertyDeclaration declaration = node as CssPropertyDeclaration;
				if (declaration == null)
					continue;
				if (selection.Contains(declaration.Range))
					whole++;
				else if (declaration.Range.Intersects(selection) && declaration.Range.End != selection.Start && declaration.Range.Start != selection.End)
					return false;
			}
			return whole > 0;
		}

		public static ILinkedIdentifierList CreateNewLIDList(TextDocument document)
		{
			return document == null ? null : SolriNex.LinkedIdentifiers.NewList(document);
		}

		/// <summary>A name for a new style of the element: "{name}Style{n}" (without a tag prefix
		/// such as "asp:"), with the first n that no selector of the document names.</summary>
		public static string GetStyleName(TextDocument document, string baseName)
		{
			string name = baseName == null ? String.Empty : baseName.Substring(baseName.IndexOf(':') + 1);
			name += "Style";
			ArrayList used = new ArrayList();
			SourceFile file = document == null ? null : document.FileNode;
			if (file != null)
				foreach (LanguageElement node in file)
					if (node is CssSelector)
						used.Add(node.Name.ToLowerInvariant());
			int number = 1;
			while (used.Contains((name + number).ToLowerInvariant()))
				number++;
			return name + number;
		}

		/// <summary>The name's range of the class rule for the style (in the page's style blocks);
		/// scoped to an element, the rule's selector descends from that element's.</summary>
		public static SourceRange GetStyleDefinitionRange(StyleScopes scope, SourceFile file, string styleName, string cssClassIndicator, string elementType)
		{
			if (file == null)
				return SourceRange.Empty;
			foreach (LanguageElement node in file)
			{
				CssSelector selector = node as CssSelector;
				if (selector == null || selector.SelectorType != CssSelectorType.Class || String.Compare(selector.Name, styleName, StringComparison.OrdinalIgnoreCase) != 0)
					continue;
				if (scope == StyleScopes.Element && (selector.Ancestor == null || String.Compare(selector.Ancestor.Name, elementType, StringComparison.OrdinalIgnoreCase) != 0))
					continue;
				return selector.NameRange.Clone();
			}
			return SourceRange.Empty;
		}

		/// <summary>The selectors of the rules under the element (a style block or a style sheet).</summary>
		public static CssSelectorCollection GetCssSelectors(LanguageElement styleOrFile)
		{
			CssSelectorCollection result = new CssSelectorCollection();
			if (styleOrFile != null)
				CollectSelectors(styleOrFile, result);
			return result;
		}
		static void CollectSelectors(LanguageElement parent, CssSelectorCollection result)
		{
			foreach (object node in parent.Nodes)
			{
				CssStyleRuleBase rule = node as CssStyleRuleBase;
				if (rule != null)
				{
					foreach (CssSelector selector in rule.Selectors)
						result.Add(selector);
				}
				else if (node is LanguageElement)
					CollectSelectors((LanguageElement)node, result);
			}
		}
		/// <summary>The selector a rule names ("b" of "a b"): the one the given selector is an
		/// ancestor of, or itself.</summary>
		public static CssSelector GetLeafSelector(CssSelector selector)
		{
			while (selector != null && selector.Parent is CssSelector && ((CssSelector)selector.Parent).Ancestor == selector)
				selector = (CssSelector)selector.Parent;
			return selector;
		}

		static bool NamesClass(string value, string className)
		{
			if (value == null)
				return false;
			foreach (string name in value.Split(' ', '\t', '\r', '\n'))
				if (String.Compare(name, className, StringComparison.OrdinalIgnoreCase) == 0)
					return true;
			return false;
		}
		static bool HasAncestorElement(LanguageElement element, string ancestor)
		{
			for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent)
			{
				HtmlElement html = parent as HtmlElement;
				if (html != null && (String.Compare(html.Name, ancestor, StringComparison.OrdinalIgnoreCase) == 0
					|| html.Attributes["id"] != null && String.Compare(html.Attributes["id"].Value, ancestor, StringComparison.OrdinalIgnoreCase) == 0))
					return true;
			}
			return false;
		}
		/// <summary>Whether a server control among the nodes (or under them) has the attribute
		/// naming the value among its classes.</summary>
		public static bool ServerControlAttributeWithValueExists(NodeList nodes, string attributeName, string value)
		{
			foreach (object node in nodes)
			{
				HtmlElement element = node as HtmlElement;
				if (element == null)
					continue;
				HtmlAttribute attribute = element.Attributes[attributeName];
				if (element is ServerControlElement && attribute != null && NamesClass(attribute.Value, value))
					return true;
				if (ServerControlAttributeWithValueExists(element.Nodes, attributeName, value))
					return true;
			}
			return false;
		}
		/// <summary>The element with that id (compared without case); null when none has it.</summary>
		public static HtmlElement FindByID(SourceFile file, string id)
		{
			if (file == null)
				return null;
			foreach (LanguageElement node in file)
			{
				HtmlElement element = node as HtmlElement;
				if (element != null && element.Attributes["id"] != null && String.Compare(element.Attributes["id"].Value, id, StringComparison.OrdinalIgnoreCase) == 0)
					return element;
			}
			return null;
		}
		/// <summary>Adds the ranges of the class name in each attribute (e.g. class or CssClass)
		/// among the nodes that names it; with an ancestor and no scope, only in elements inside
		/// an element of that name or id.</summary>
		public static void GetAllAttributeRanges(FileSourceRangeCollection collection, NodeList nodes, string attributeName, string value, SourceFile file, string ancestor, StyleScopes scopes)
		{
			foreach (object node in nodes)
			{
				HtmlElement element = node as HtmlElement;
				if (element == null)
					continue;
				HtmlAttribute attribute = element.Attributes[attributeName];
				if (attribute != null && attribute.ValueRange != null && NamesClass(attribute.Value, value)
					&& (String.IsNullOrEmpty(ancestor) || scopes != StyleScopes.None || HasAncestorElement(element, ancestor)))
				{
					int index = (" " + attribute.Value.ToLowerInvariant() + " ").IndexOf(" " + value.ToLowerInvariant() + " ");
					SourcePoint start = attribute.ValueRange.Start.OffsetPoint(0, Math.Max(index, 0));
					collection.Add(new FileSourceRange(file, new SourceRange(start, start.OffsetPoint(0, value.Length))));
				}
				GetAllAttributeRanges(collection, element.Nodes, attributeName, value, file, ancestor, scopes);
			}
		}

		/// <summary>The declarations of the selector's rule as "name:value" texts.</summary>
		public static ArrayList GetSelectorValues(CssSelector selector)
		{
			ArrayList result = new ArrayList();
			CssStyleRuleBase rule = selector == null ? null : GetLeafSelector(selector).Parent as CssStyleRuleBase;
			if (rule == null)
				return result;
			foreach (CssPropertyDeclaration property in rule.Properties)
			{
				string value = String.Empty;
				for (int i = 0; i < property.Values.Count; i++)
					value += (i > 0 ? " " : String.Empty) + property.Values[i].Name;
				result.Add(property.Name + ":" + value);
			}
			return result;
		}
		/// <summary>Whether both lists hold the same texts (without case, in any order).</summary>
		public static bool AreEqualArrayLists(ArrayList first, ArrayList second)
		{
			if (first == null || second == null || first.Count != second.Count)
				return false;
			ArrayList rest = new ArrayList();
			foreach (object item in second)
				rest.Add(item.ToString().ToLowerInvariant());
			foreach (object item in first)
			{
				int index = rest.IndexOf(item.ToString().ToLowerInvariant());
				if (index < 0)
					return false;
				rest.RemoveAt(index);
			}
			return true;
		}
	}
}
