/*
 * Models the parsed parts of a style sheet as tree elements: selectors, property declarations and
 * style rules, along with the enums that classify them. A rule keeps its selectors as detail nodes
 * and its declarations as ordinary nodes. It also holds typed collections of both. Reading
 * Selectors or Properties pushes any typed entry that is not yet a child into the node lists and
 * makes the rule its parent. A descendant chain is held through Ancestor, each simple selector
 * pointing to the one read before it. Cloning resolves these references through MapClonedChild
 * with the source element.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public enum CssLanguageElementType
	{
		Unknown,
		StyleRule,
		Selector,
		PropertyDeclaration,
		AngleLiteral,
		CharsetDeclaration,
		ColorReference,
		CommentTag,
		Expression,
		FrequencyLiteral,
		FunctionReference,
		IdentifierReference,
		LengthLiteral,
		MediaDirective,
		NumberLiteral,
		PageStyleDefinition,
		PercentLiteral,
		PseudoFunction,
		PseudoId,
		StringLiteral,
		TimeLiteral,
		URI,
		Class
	}
	public enum CssSelectorType
	{
		Any,
		Element,
		Class,
		ID,
		PseudoId,
		PseudoFunction
	}
	public enum CssMeasureUnit
	{
		None,
		Percent,
		Px,
		Em,
		Ex,
		In,
		Cm,
		Mm,
		Pt,
		Pc,
		Deg,
		Rad,
		Grad,
		Ms,
		S,
		Hz,
		KHz
	}
	/// <summary>
	/// The character between two terms of a CSS value.
	/// </summary>
	public enum ExpressionDelimiter
	{
		None,
		Space,
		Comma,
		Slash
	}
	public enum PrecedingSign
	{
		None,
		Plus,
		Minus
	}
	/// <summary>
	/// Which of the HTML comment marks a CSS comment tag is.
	/// </summary>
	public enum CommentTagKind
	{
		Open,
		Close
	}

	/// <summary>
	/// A selector of a style rule: ".name", "#id", "element", "*". Ancestor is the selector it
	/// descends from in a descendant selector ("div .name").
	/// </summary>
	public class CssSelector : BaseCssElement
	{
		CssSelectorType _SelectorType;
		/// <summary>
		/// The selector read just before this one in the same chain, or null for the first;
		/// ToString and cloning follow it.
		/// </summary>
		CssSelector _Ancestor;

		public CssSelector()
		{
		}
		public CssSelector(string name, CssSelectorType selectorType)
		{
			Name = name;
			_SelectorType = selectorType;
		}
		public override CssLanguageElementType CssElementType { get { return CssLanguageElementType.Selector; } }
		public virtual CssSelectorType SelectorType
		{
			get { return _SelectorType; }
			set { _SelectorType = value; }
		}
		public CssSelector Ancestor
		{
			get { return _Ancestor; }
			set { SetDetail(ref _Ancestor, value); }
		}
		/// <summary>
		/// Builds the text by recursion up the Ancestor chain, joined with one space: a class
		/// selector "a" whose Ancestor is the element "div" gives "div .a". Pseudo kinds fall to
		/// the default branch and print only Name.
		/// </summary>
		public override string ToString()
		{
			string own;
			switch (SelectorType)
			{
				case CssSelectorType.Class:
					own = "." + Name;
					break;
				case CssSelectorType.ID:
					own = "#" + Name;
					break;
				case CssSelectorType.Any:
					own = "*";
					break;
				default:
					own = Name;
					break;
			}
			return _Ancestor == null ? own : _Ancestor.ToString() + " " + own;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CssSelector selector = source as CssSelector;
			if (selector == null)
				return;
			_SelectorType = selector._SelectorType;
			// The ancestor is resolved through MapClonedChild with the source rather than kept as
			// the source's own reference.
			_Ancestor = MapClonedChild(selector, selector._Ancestor);
		}
	}

	public class CssSelectorCollection : NodeList
	{
		protected override NodeList CreateInstance()
		{
			return new CssSelectorCollection();
		}
		public new CssSelector this[int index]
		{
			// The cast means an element that is not a CssSelector, stored through the base list,
			// throws InvalidCastException when read here.
			get { return (CssSelector)base[index]; }
			set { base[index] = value; }
		}
	}

	/// <summary>
	/// "name: value value, value !important". The value terms are its nodes.
	/// </summary>
	public class CssPropertyDeclaration : BaseCssElement
	{
		bool _IsImportant;

		public CssPropertyDeclaration()
		{
		}
		public CssPropertyDeclaration(string name)
		{
			Name = name;
		}
		public override CssLanguageElementType CssElementType { get { return CssLanguageElementType.PropertyDeclaration; } }
		public bool IsImportant { get { return _IsImportant; } set { _IsImportant = value; } }
		CssExpressionCollection _Values;
		/// <summary>
		/// The value expressions (CssExpression), in order; the same collection each time, holding
		/// the declaration's nodes as they are now.
		/// </summary>
		public CssExpressionCollection Values
		{
			// Cleared and refilled from Nodes on each read. A reference kept from an earlier read
			// changes on the next one, and anything added to it directly is lost then, so values
			// go in through AddValue.
			get
			{
				if (_Values == null)
					_Values = new CssExpressionCollection();
				_Values.Clear();
				((NodeList)_Values).AddRange(Nodes);
				return _Values;
			}
		}
		public void AddValue(CssExpression value)
		{
			AddNode(value);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// Only the important flag is copied here; a source of another type leaves it
			// unchanged.
			if (source is CssPropertyDeclaration)
				_IsImportant = ((CssPropertyDeclaration)source)._IsImportant;
		}
	}

	/// <summary>
	/// A rule with selectors (detail nodes) and property declarations (nodes).
	/// </summary>
	public abstract class CssStyleRuleBase : BaseCssElement
	{
		CssSelectorCollection _Selectors;
		CssPropertyDeclarationCollection _Properties;

		/// <summary>
		/// The rule's selectors; one added here joins the rule's detail nodes when the rule is
		/// next read through Selectors.
		/// </summary>
		public CssSelectorCollection Selectors
		{
			// Adopt runs on every read and only adds children; it never removes anything from the
			// typed list.
			get
			{
				if (_Selectors == null)
					_Selectors = new CssSelectorCollection();
				Adopt(_Selectors, DetailNodes);
				return _Selectors;
			}
		}
		public CssPropertyDeclarationCollection Properties
		{
			get
			{
				if (_Properties == null)
					_Properties = new CssPropertyDeclarationCollection();
				Adopt(_Properties, Nodes);
				return _Properties;
			}
		}
		/// <summary>
		/// Adds the selector both to the typed list and to the detail nodes, so the later Adopt
		/// finds it already a child and does not add it twice; null is ignored.
		/// </summary>
		public void AddSelector(CssSelector selector)
		{
			if (selector == null)
				return;
			Selectors.Add(selector);
			AddDetailNode(selector);
		}
		public void AddProperty(CssPropertyDeclaration property)
		{
			if (property == null)
				return;
			Properties.Add(property);
			AddNode(property);
		}
		/// <summary>
		/// Every entry of typed that is a LanguageElement not yet in children is appended and given
		/// this rule as parent. The Contains check makes repeated calls add nothing, at the cost of
		/// one linear search per entry.
		/// </summary>
		void Adopt(NodeList typed, NodeList children)
		{
			for (int i = 0; i < typed.Count; i++)
			{
				LanguageElement element = typed[i] as LanguageElement;
				if (element != null && !children.Contains(element))
				{
					children.Add(element);
					element.SetParent(this);
				}
			}
		}
		/// <summary>
		/// Keeps the typed list in step when a child is swapped or removed. The list is chosen by
		/// the old node's type: the selector list for a CssSelector, the properties otherwise. A
		/// null newNode removes the entry instead of replacing it.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			NodeList typed = oldNode is CssSelector ? (NodeList)_Selectors : _Properties;
			if (typed == null)
				return;
			int index = typed.IndexOf(oldNode);
			if (index < 0)
				return;
			if (newNode == null)
				typed.RemoveAt(index);
			else
				typed[index] = newNode;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CssStyleRuleBase rule = source as CssStyleRuleBase;
			if (rule == null)
				return;
			// A list is rebuilt only when the source had created one, each entry replaced by what
			// MapClonedChild returns for it.
			if (rule._Selectors != null)
			{
				_Selectors = new CssSelectorCollection();
				for (int i = 0; i < rule._Selectors.Count; i++)
					_Selectors.Add(MapClonedChild(rule, rule._Selectors[i]));
			}
			if (rule._Properties != null)
			{
				_Properties = new CssPropertyDeclarationCollection();
				for (int i = 0; i < rule._Properties.Count; i++)
					((NodeList)_Properties).Add(MapClonedChild(rule, (LanguageElement)((NodeList)rule._Properties)[i]));
			}
		}
		/// <summary>
		/// Goes through Properties, so reading the count also runs Adopt.
		/// </summary>
		public int PropertiesCount { get { return Properties.Count; } }
	}

	/// <summary>
	/// "selectors { declarations }".
	/// </summary>
	public class CssStyleRule : CssStyleRuleBase
	{
		public override CssLanguageElementType CssElementType { get { return CssLanguageElementType.StyleRule; } }
	}
}
