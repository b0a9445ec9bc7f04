/*
 * Defines syntax-tree node classes for CSS pseudo selectors, terms, number literals with units and
 * expressions, typed node lists, a few special CSS declarations, and the node classes for
 * preprocessor and compiler directives. Each element class builds a copy the same way: Clone
 * creates an empty instance of its exact type and calls CloneDataFrom, and each CloneDataFrom
 * override calls its base first and copies its own fields only when the source has its own type.
 * Lists held by nodes are created on first read, and their Count helpers return zero without
 * creating them. Compiler directives share one mutable cursor, the parser's
 * CompilerDirectiveContext. Parsing a directive either attaches it under that context or pushes it
 * as the new context, and an elif first returns to the parent context and then pushes itself.
 */
using System;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser {
	#region CssSelectors

	/// <summary>
	/// Selector node that reports PseudoId as both its selector type and its element type. It adds
	/// no fields, so a clone copies only what the base classes hold.
	/// </summary>
	public class CssPseudoSelector : CssSelector {
		public override DevExpress.SolriNex.StructuralParser.CssSelectorType SelectorType {
			get { return CssSelectorType.PseudoId; }
		}
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.PseudoId; }
		}

		#region Clone()
		/// <summary>
		/// Creates a blank CssPseudoSelector and fills it through CloneDataFrom. A subclass that
		/// does not override Clone would inherit this method and get back a plain
		/// CssPseudoSelector, so every subclass needs its own Clone.
		/// </summary>
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssPseudoSelector e = new CssPseudoSelector();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		/// <summary>
		/// Base data is copied first. The type test after it guards nothing here, because this
		/// class has no fields of its own.
		/// </summary>
		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssPseudoSelector))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Pseudo selector that carries a parameter string. It reports PseudoFunction for both its
	/// selector type and its element type, replacing its parent's PseudoId.
	/// </summary>
	public class CssPseudoFunctionSelector : CssPseudoSelector {
		/// <summary>
		/// Starts as an empty string rather than null, so a fresh node's Param can be read without
		/// a null check until someone assigns null.
		/// </summary>
		private string _Param = string.Empty;
		#region Properties
		public override DevExpress.SolriNex.StructuralParser.CssSelectorType SelectorType {
			get { return CssSelectorType.PseudoFunction; }
		}
		public string Param {
			get { return _Param; }
			set { _Param = value; }
		}
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.PseudoFunction; }
		}
		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssPseudoFunctionSelector e = new CssPseudoFunctionSelector();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		/// <summary>
		/// The CssPseudoSelector chain runs first. Param is copied only when the source is also a
		/// CssPseudoFunctionSelector; from a plain CssPseudoSelector source, the new node keeps its
		/// empty default.
		/// </summary>
		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssPseudoFunctionSelector))
				return;
			CssPseudoFunctionSelector SourceObject = (CssPseudoFunctionSelector)source;
			this._Param = SourceObject._Param;
		}
		#endregion

	}
	#endregion

	#region Css Expressions

	#region Terms

	#region Base class

	/// <summary>
	/// Abstract base for values inside a CSS expression, holding the PrecedingSign and
	/// ExpressionDelimiter shared by all concrete terms. Being abstract, it leaves Clone to each
	/// concrete term and supplies only the copying of these two fields.
	/// </summary>
	public abstract class CssTerm : BaseCssElement {
		private DevExpress.SolriNex.StructuralParser.PrecedingSign _Sign;
		private DevExpress.SolriNex.StructuralParser.ExpressionDelimiter _Delimiter;

		#region CssTerm members
		public DevExpress.SolriNex.StructuralParser.ExpressionDelimiter Delimiter {
			get { return _Delimiter; }
			set { _Delimiter = value; }
		}
		public DevExpress.SolriNex.StructuralParser.PrecedingSign Sign {
			get { return _Sign; }
			set { _Sign = value; }
		}
		#endregion

		#region Clone()
		/// <summary>
		/// Both fields are enums and are copied by value, so a clone's Sign and Delimiter can
		/// change without affecting the source.
		/// </summary>
		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssTerm))
				return;
			CssTerm SourceObject = (CssTerm)source;
			this._Sign = SourceObject._Sign;
			this._Delimiter = SourceObject._Delimiter;
		}
		#endregion

	}
	#endregion

	#region Other terms
	/// <summary>
	/// Term with no fields of its own. All of its data lives in the base classes and is copied by
	/// their CloneDataFrom chain.
	/// </summary>
	public class CssIdentifierReference : CssTerm {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.IdentifierReference; }
		}

		#endregion


		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssIdentifierReference e = new CssIdentifierReference();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssIdentifierReference))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Term for a function reference whose arguments are kept as a list of terms.
	/// </summary>
	public class CssFunctionReference : CssTerm {
		/// <summary>
		/// Stays null until Parameters is first read. ParametersCount checks this field directly,
		/// so asking for the count of a node without arguments returns 0 and does not create the
		/// list.
		/// </summary>
		private CssTermCollection _Parameters;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.FunctionReference; }
		}

		#endregion

		#region Parameters
		/// <summary>
		/// Creates the collection on first access, so this getter does not return null and callers
		/// can add arguments straight into it.
		/// </summary>
		public CssTermCollection Parameters {
			get {
				if (this._Parameters == null)
					this._Parameters = new CssTermCollection();
				return this._Parameters;
			}
		}
		public int ParametersCount {
			get {
				if (this._Parameters == null)
					return 0;
				return this._Parameters.Count;
			}
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssFunctionReference e = new CssFunctionReference();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssFunctionReference))
				return;
			CssFunctionReference SourceObject = (CssFunctionReference)source;
			// Reading SourceObject.Parameters rather than its field creates an empty list on the
			// source if it had none, so DeepClone always has a list to copy. The result replaces
			// this node's list instead of merging into it. If DeepClone returned something that is
			// not a CssTermCollection, the as cast leaves the field null, and Parameters would
			// then lazily create an empty list.
			this._Parameters = SourceObject.Parameters.DeepClone(options) as CssTermCollection;
		}
		#endregion

	}

	/// <summary>
	/// String term whose text is kept in Value. The empty-string default means a fresh node's Value
	/// is not null.
	/// </summary>
	public class CssStringLiteral : CssTerm {
		private string _Value = string.Empty;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.StringLiteral; }
		}
		#endregion

		#region Value
		public string Value {
			get { return _Value; }
			set { _Value = value; }
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssStringLiteral e = new CssStringLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		/// <summary>
		/// After the base chain, the string reference is copied. Strings are immutable, so source
		/// and clone cannot affect each other through it.
		/// </summary>
		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssStringLiteral))
				return;
			CssStringLiteral SourceObject = (CssStringLiteral)source;
			this._Value = SourceObject._Value;
		}
		#endregion

	}

	/// <summary>
	/// Term holding a URI as plain text. Nothing in this class parses or validates the text; it is
	/// only stored and copied.
	/// </summary>
	public class CssURIReference : CssTerm {
		private string _URI = string.Empty;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.URI; }
		}
		#endregion

		#region URI
		public string URI {
			get { return _URI; }
			set { _URI = value; }
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssURIReference e = new CssURIReference();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssURIReference))
				return;
			CssURIReference SourceObject = (CssURIReference)source;
			this._URI = SourceObject._URI;
		}
		#endregion
	}

	/// <summary>
	/// Color term with no fields of its own. Cloning copies only the CssTerm and base data.
	/// </summary>
	public class CssColorReference : CssTerm {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.ColorReference; }
		}

		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssColorReference e = new CssColorReference();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssColorReference))
				return;
		}
		#endregion

	}

	#endregion

	#region Number Literals

	/// <summary>
	/// Base for numeric terms whose Value is an untyped object. ToString below gives special
	/// handling only to a string or a decimal; any other object is just stored and copied.
	/// </summary>
	public abstract class CssNumberLiteralBase : CssTerm {
		private object _Value = null;

		public virtual object Value {
			get { return _Value; }
			set { _Value = value; }
		}

		/// <summary>
		/// Picks the text by the runtime type of Value. A string such as " 12px " is returned
		/// trimmed as "12px". A decimal such as 1.5m uses decimal.ToString, which follows the
		/// current culture, so it may read "1.5" or "1,5". Null or any other type, for example a
		/// boxed int 5, falls back to base.ToString rather than showing the number.
		/// </summary>
		public override string ToString() {
			if (this.Value == null)
				return base.ToString();
			if (this.Value is string)
				return (this.Value as string).Trim();
			if (this.Value is decimal)
				return ((decimal)this.Value).ToString();
			return base.ToString();
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssNumberLiteralBase))
				return;
			CssNumberLiteralBase SourceObject = (CssNumberLiteralBase)source;
			// Copies the reference held in Value. For strings and decimals this is enough because
			// they are immutable, but any mutable object stored here would be shared between
			// source and clone.
			this._Value = SourceObject._Value;
		}
	}


	/// <summary>
	/// Adds a CssMeasureUnit to a numeric term. The property is virtual so that a subclass can fix
	/// the unit, as CssPercentLiteral does.
	/// </summary>
	public abstract class CssMeasuredNumber : CssNumberLiteralBase {
		private DevExpress.SolriNex.StructuralParser.CssMeasureUnit _Unit;

		public virtual DevExpress.SolriNex.StructuralParser.CssMeasureUnit Unit {
			get { return _Unit; }
			set { _Unit = value; }
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssMeasuredNumber))
				return;
			CssMeasuredNumber SourceObject = (CssMeasuredNumber)source;
			// Copies the field rather than the Unit property, so an overridden getter in a
			// subclass does not change what is copied.
			this._Unit = SourceObject._Unit;
		}
	}


	#region Other numbers
	/// <summary>
	/// Number without a unit. It derives from CssNumberLiteralBase directly, not from
	/// CssMeasuredNumber, so it has no Unit property.
	/// </summary>
	public class CssNumberLiteral : CssNumberLiteralBase {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.NumberLiteral; }
		}

		#endregion


		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssNumberLiteral e = new CssNumberLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssNumberLiteral))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Measured number reporting LengthLiteral. It has no fields of its own, so the unit and value
	/// come entirely from CssMeasuredNumber.
	/// </summary>
	public class CssLengthLiteral : CssMeasuredNumber {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.LengthLiteral; }
		}

		#endregion


		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssLengthLiteral e = new CssLengthLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssLengthLiteral))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Measured number whose unit is fixed to Percent regardless of what is stored.
	/// </summary>
	public class CssPercentLiteral : CssMeasuredNumber {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.PercentLiteral; }
		}

		#endregion

		#region Unit
		/// <summary>
		/// Only the getter is overridden, so assigning Unit still runs the inherited setter and
		/// writes the base field. Reading it, however, always returns Percent. CloneDataFrom copies
		/// that stored field, but it is never visible through this class.
		/// </summary>
		public override CssMeasureUnit Unit {
			get { return CssMeasureUnit.Percent; }
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssPercentLiteral e = new CssPercentLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssPercentLiteral))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Measured number reporting TimeLiteral. Like the other measured literals, all of its data
	/// lives in CssMeasuredNumber.
	/// </summary>
	public class CssTimeLiteral : CssMeasuredNumber {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.TimeLiteral; }
		}

		#endregion


		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssTimeLiteral e = new CssTimeLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssTimeLiteral))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Measured number reporting AngleLiteral, with no fields of its own.
	/// </summary>
	public class CssAngleLiteral : CssMeasuredNumber {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.AngleLiteral; }
		}

		#endregion


		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssAngleLiteral e = new CssAngleLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssAngleLiteral))
				return;
		}
		#endregion

	}

	/// <summary>
	/// Measured number reporting FrequencyLiteral, with no fields of its own.
	/// </summary>
	public class CssFrequencyLiteral : CssMeasuredNumber {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.FrequencyLiteral; }
		}

		#endregion


		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssFrequencyLiteral e = new CssFrequencyLiteral();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssFrequencyLiteral))
				return;
		}
		#endregion

	}
	#endregion
	#endregion
	#endregion

	#region CssExpression
	/// <summary>
	/// Expression node holding one term as its primitive value, plus its own ExpressionDelimiter.
	/// This delimiter is separate from the one each CssTerm carries.
	/// </summary>
	public class CssExpression : BaseCssElement {
		private DevExpress.SolriNex.StructuralParser.ExpressionDelimiter _Delimiter;
		private DevExpress.SolriNex.StructuralParser.CssTerm _PrimitiveValue;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.Expression; }
		}
		#endregion

		#region PrimitiveValue
		public DevExpress.SolriNex.StructuralParser.CssTerm PrimitiveValue {
			get { return _PrimitiveValue; }
			set { _PrimitiveValue = value; }
		}
		#endregion

		#region Delimiter
		public DevExpress.SolriNex.StructuralParser.ExpressionDelimiter Delimiter {
			get { return _Delimiter; }
			set { _Delimiter = value; }
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssExpression e = new CssExpression();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssExpression))
				return;
			CssExpression SourceObject = (CssExpression)source;
			this._Delimiter = SourceObject._Delimiter;
			// Unlike the enum delimiter, the term is copied as a new object through its
			// parameterless Clone, so the options passed here are not handed down to it. A missing
			// term stays null rather than being cloned.
			if (SourceObject._PrimitiveValue != null)
				this._PrimitiveValue = SourceObject._PrimitiveValue.Clone() as CssTerm;
			else
				this._PrimitiveValue = null;
		}
		#endregion

	}
	#endregion

	#region NodeLists

	/// <summary>
	/// Typed wrapper over NodeList for CSS terms. The typed Add, AddRange, IndexOf, Insert, Remove,
	/// Find and Contains members are protected, so only subclasses can call them; the public
	/// indexer casts elements to CssTerm.
	/// </summary>
	public class CssTermCollection : DevExpress.SolriNex.StructuralParser.NodeList {

		protected int Add(DevExpress.SolriNex.StructuralParser.CssTerm element) {
			return base.Add(element);
		}

		protected void AddRange(DevExpress.SolriNex.StructuralParser.CssTermCollection collection) {
			base.AddRange(collection);
		}

		protected int IndexOf(DevExpress.SolriNex.StructuralParser.CssTerm element) {
			return base.IndexOf(element);
		}

		protected void Insert(int index, DevExpress.SolriNex.StructuralParser.CssTerm element) {
			base.Insert(index, element);
		}

		protected void Remove(DevExpress.SolriNex.StructuralParser.CssTerm element) {
			base.Remove(element);
		}

		/// <summary>
		/// Returns the element stored at the position IndexOf reports for the argument, or null
		/// when that index is negative. Contains is just this result compared with null.
		/// </summary>
		protected DevExpress.SolriNex.StructuralParser.CssTerm Find(DevExpress.SolriNex.StructuralParser.CssTerm element) {
			int index = this.IndexOf(element);

			if (index >= 0) {
				return this[index];
			} else {
				return null;
			}
		}

		protected bool Contains(DevExpress.SolriNex.StructuralParser.CssTerm element) {
			return (Find(element) != null);
		}

		/// <summary>
		/// Supplies a new empty CssTermCollection wherever NodeList asks for an instance through
		/// this factory, so the new list has this concrete type and not plain NodeList.
		/// </summary>
		protected override DevExpress.SolriNex.StructuralParser.NodeList CreateInstance() {
			return new CssTermCollection();
		}

		/// <summary>
		/// Hides the base indexer with a typed one. The getter uses a direct cast, so an element
		/// that is not a CssTerm throws InvalidCastException instead of returning null.
		/// </summary>
		public new DevExpress.SolriNex.StructuralParser.CssTerm this[int index] {
			get {
				return (DevExpress.SolriNex.StructuralParser.CssTerm)base[index];
			}
			set {
				base[index] = value;
			}
		}
	}

	/// <summary>
	/// Same typed wrapper pattern as CssTermCollection, with every protected member and the indexer
	/// typed to CssExpression.
	/// </summary>
	public class CssExpressionCollection : DevExpress.SolriNex.StructuralParser.NodeList {

		protected int Add(DevExpress.SolriNex.StructuralParser.CssExpression element) {
			return base.Add(element);
		}

		protected void AddRange(DevExpress.SolriNex.StructuralParser.CssExpressionCollection collection) {
			base.AddRange(collection);
		}

		protected int IndexOf(DevExpress.SolriNex.StructuralParser.CssExpression element) {
			return base.IndexOf(element);
		}

		protected void Insert(int index, DevExpress.SolriNex.StructuralParser.CssExpression element) {
			base.Insert(index, element);
		}

		protected void Remove(DevExpress.SolriNex.StructuralParser.CssExpression element) {
			base.Remove(element);
		}

		/// <summary>
		/// Yields the stored element at the index IndexOf finds, or null when the element is
		/// absent.
		/// </summary>
		protected DevExpress.SolriNex.StructuralParser.CssExpression Find(DevExpress.SolriNex.StructuralParser.CssExpression element) {
			int index = this.IndexOf(element);

			if (index >= 0) {
				return this[index];
			} else {
				return null;
			}
		}

		protected bool Contains(DevExpress.SolriNex.StructuralParser.CssExpression element) {
			return (Find(element) != null);
		}

		protected override DevExpress.SolriNex.StructuralParser.NodeList CreateInstance() {
			return new CssExpressionCollection();
		}

		/// <summary>
		/// The getter's direct cast throws when an element is not a CssExpression.
		/// </summary>
		public new DevExpress.SolriNex.StructuralParser.CssExpression this[int index] {
			get {
				return (DevExpress.SolriNex.StructuralParser.CssExpression)base[index];
			}
			set {
				base[index] = value;
			}
		}
	}
	/// <summary>
	/// Same typed wrapper pattern again, typed to CssPropertyDeclaration. CreateInstance returns
	/// this concrete collection type.
	/// </summary>
	public class CssPropertyDeclarationCollection : DevExpress.SolriNex.StructuralParser.NodeList {

		protected int Add(DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration element) {
			return base.Add(element);
		}

		protected void AddRange(DevExpress.SolriNex.StructuralParser.CssPropertyDeclarationCollection collection) {
			base.AddRange(collection);
		}

		protected int IndexOf(DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration element) {
			return base.IndexOf(element);
		}

		protected void Insert(int index, DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration element) {
			base.Insert(index, element);
		}

		protected void Remove(DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration element) {
			base.Remove(element);
		}

		/// <summary>
		/// Yields the stored element at the index IndexOf finds, or null when the element is
		/// absent; Contains relies on that null.
		/// </summary>
		protected DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration Find(DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration element) {
			int index = this.IndexOf(element);

			if (index >= 0) {
				return this[index];
			} else {
				return null;
			}
		}

		protected bool Contains(DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration element) {
			return (Find(element) != null);
		}

		protected override DevExpress.SolriNex.StructuralParser.NodeList CreateInstance() {
			return new CssPropertyDeclarationCollection();
		}

		/// <summary>
		/// The getter's direct cast throws when an element is not a CssPropertyDeclaration.
		/// </summary>
		public new DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration this[int index] {
			get {
				return (DevExpress.SolriNex.StructuralParser.CssPropertyDeclaration)base[index];
			}
			set {
				base[index] = value;
			}
		}
	}
	#endregion

	#region Special declarations

	/// <summary>
	/// Node for a charset declaration. The charset name is kept exactly as assigned and copied on
	/// clone.
	/// </summary>
	public class CssCharsetDeclaration : BaseCssElement {
		private string _Charset = string.Empty;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.CharsetDeclaration; }
		}
		#endregion

		#region Charset
		public string Charset {
			get { return _Charset; }
			set { _Charset = value; }
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssCharsetDeclaration e = new CssCharsetDeclaration();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssCharsetDeclaration))
				return;
			CssCharsetDeclaration SourceObject = (CssCharsetDeclaration)source;
			this._Charset = SourceObject._Charset;
		}
		#endregion

	}

	/// <summary>
	/// Node for a media directive that keeps its media type names as a StringCollection.
	/// </summary>
	public class CssMediaDirective : BaseCssElement {
		/// <summary>
		/// Null until MediaTypes is first read. MediaTypesCount checks this field directly, so
		/// asking for the count does not create the collection.
		/// </summary>
		private StringCollection _MediaTypes;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.MediaDirective; }
		}
		#endregion

		#region MediaTypes
		/// <summary>
		/// Creates the collection on first access, so callers can add names directly without a null
		/// check.
		/// </summary>
		public StringCollection MediaTypes {
			get {
				if (_MediaTypes == null)
					_MediaTypes = new StringCollection();
				return _MediaTypes;
			}
		}
		public int MediaTypesCount {
			get {
				if (_MediaTypes == null)
					return 0;
				return _MediaTypes.Count;
			}
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssMediaDirective e = new CssMediaDirective();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssMediaDirective))
				return;
			CssMediaDirective SourceObject = (CssMediaDirective)source;
			// The clear runs first, so calling CloneDataFrom on a node that already has media
			// types replaces them rather than appending to them. Reading SourceObject.MediaTypes
			// creates an empty collection on the source if it had none. Names are added one by one
			// into this node's own collection, so later edits to either collection do not affect
			// the other.
			this.MediaTypes.Clear();
			for (int i=0; i<SourceObject.MediaTypes.Count; i++ )
				this.MediaTypes.Add(SourceObject.MediaTypes[i]);
		}
		#endregion

	}

	#endregion

	#region Style definitions

	/// <summary>
	/// Page style rule that changes only the element type. It has no CloneDataFrom override, so all
	/// copying is done by CssStyleRuleBase and its bases.
	/// </summary>
	public class CssPageStyle : CssStyleRuleBase {
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.PageStyleDefinition; }
		}

		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssPageStyle e = new CssPageStyle();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}
		#endregion

	}
	#endregion

	#region CssCommentTag
	/// <summary>
	/// Comment node whose only data of its own is a CommentTagKind, copied by value on clone.
	/// </summary>
	public class CssCommentTag : BaseCssElement {
		private DevExpress.SolriNex.StructuralParser.CommentTagKind _Kind;
		#region Properties

		#region CssElementType
		public override DevExpress.SolriNex.StructuralParser.CssLanguageElementType CssElementType {
			get { return CssLanguageElementType.CommentTag; }
		}

		#endregion

		#region Kind
		public DevExpress.SolriNex.StructuralParser.CommentTagKind Kind {
			get { return _Kind; }
			set { _Kind = value; }
		}
		#endregion

		#endregion

		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CssCommentTag e = new CssCommentTag();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}

		protected override void CloneDataFrom(DevExpress.SolriNex.StructuralParser.BaseElement source, DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is CssCommentTag))
				return;
			CssCommentTag SourceObject = (CssCommentTag)source;
			this._Kind = SourceObject._Kind;
		}
		#endregion


	}
	#endregion

	#region Preprocessor Directives

	/// <summary>
	/// Code element for a preprocessor line. CompletesPrevious returns true for this class and
	/// every subclass shown here, since none of them override it.
	/// </summary>
	public class PreprocessorDirective : CodeElement {
		#region Methods

		#region CompletesPrevious
		public override bool CompletesPrevious {
			get { return true; }
		}
		#endregion
		#region Parse
		/// <summary>
		/// The base parse runs before the leading token is dropped, so it sees the full queue. Only
		/// after that are any leftover tokens handed to HandleQueue.
		/// </summary>
		public override void Parse(DevExpress.SolriNex.StructuralParser.ParseData data) {
			base.Parse(data);
			data.Dequeue(); // remove preprocessor token
			if (data.TokenCount > 0) // Recover possible errors
				data.HandleQueue();
		}
		#endregion


		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			PreprocessorDirective e = new PreprocessorDirective();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}
		#endregion


		#endregion


		#region ElementType
		/// <summary>
		/// Reports PreprocessorDirective as the element type for this class and for
		/// CompilerDirective, which does not override it.
		/// </summary>
		public override LanguageElementType ElementType {
			get { return LanguageElementType.PreprocessorDirective; }
		}
		#endregion

	
	}

	/// <summary>
	/// Directive that takes part in nesting. The parser's CompilerDirectiveContext points at the
	/// directive that is currently open, and the helpers below attach to it, push onto it or step
	/// back to its parent.
	/// </summary>
	public class CompilerDirective : PreprocessorDirective {
		#region Methods

		#region AddToContext
		/// <summary>
		/// Attaches the directive under the current context and then makes it the current context,
		/// so later directives nest inside it until GotoParentContext moves back out. The order
		/// matters: swapping the two steps would add the directive as a child of itself.
		/// </summary>
		protected void AddToContext(ParseData data, CompilerDirective directive) {
			if ( !CheckContext(data) )
				return;

  data.Parser.CompilerDirectiveContext.AddNode(directive);
			data.Parser.CompilerDirectiveContext = directive;
		}
		#endregion


		#region AddDirective
		/// <summary>
		/// Attaches the directive under the current context without changing which directive is
		/// current. It is used for directives that do not open a block.
		/// </summary>
		protected void AddDirective(ParseData data, CompilerDirective directive) {
			if (!CheckContext(data))
				return;
			data.Parser.CompilerDirectiveContext.AddNode(directive);
		}
		#endregion


		#region GotoParentContext
		/// <summary>
		/// Closes the current context and moves to its parent. Before moving, if the current
		/// context has no end yet, its end is set from the current token, so its range reaches this
		/// point. When the parent is not a CompilerDirective, an error is logged and the context is
		/// left unchanged, so later directives keep attaching to the same block.
		/// </summary>
		protected void GotoParentContext(ParseData data) {
			if(data == null)
				return;
			if(data.Parser == null) {
				DevExpress.SolriNex.Diagnostics.Parser.Log.SendError("Can't change parent compiler directive context. Parser is null");
				return;
			}
			
			CompilerDirective currentContext = data.Parser.CompilerDirectiveContext;
			if(currentContext == null) {
				DevExpress.SolriNex.Diagnostics.Parser.Log.SendError("Can't change parent compiler directive context. Context is null");
				return;
			}

			if(data.CurrentToken != null) {
				SourcePoint end = currentContext.Range.End;
				if(end.IsEmpty)
					currentContext.SetEnd(data.CurrentToken);
			}

			CompilerDirective parentContext = currentContext.Parent as CompilerDirective;
			if(parentContext == null) {
				DevExpress.SolriNex.Diagnostics.Parser.Log.SendError("Parent of context compiler directive context is null.");
				return;
			}
			data.Parser.CompilerDirectiveContext = parentContext;
		}
		#endregion


		#region CheckContext
		/// <summary>
		/// Gate for both adding helpers. A null ParseData fails silently, while a missing parser or
		/// a missing context is logged before returning false, and the caller then skips the add.
		/// </summary>
		bool CheckContext(ParseData data) {
			if (data == null)
				return false;

			if(data.Parser == null) {
				DevExpress.SolriNex.Diagnostics.Parser.Log.SendError("Can't add compiler directive to context. Parser is null");
				return false;
			}

			if(data.Parser.CompilerDirectiveContext == null) {
				DevExpress.SolriNex.Diagnostics.Parser.Log.SendError("Can't add compiler directive to context. Context is null");
				return false;
			}

			return true;
		}
		#endregion


		#region Clone()
		public override DevExpress.SolriNex.StructuralParser.BaseElement Clone(DevExpress.SolriNex.StructuralParser.ElementCloneOptions options) {
			CompilerDirective e = new CompilerDirective();
			e.CloneDataFrom((BaseElement)this, (ElementCloneOptions)options);
			return e;
		}
		#endregion


		#region GetImageIndex
		/// <summary>
		/// Returns a fixed value for this class and for ConstDirective and ElifDirective, as
		/// neither overrides it.
		/// </summary>
		public override int GetImageIndex() {
			return 9;
		}
		#endregion


		#region Parse
		/// <summary>
		/// Consumes only the first queued token, takes its end as this directive's end, and leaves
		/// any further tokens in the queue. IsNewContext decides whether the directive opens a
		/// context through AddToContext or is only attached through AddDirective. With an empty
		/// queue it returns before touching the context.
		/// </summary>
		public override void Parse(ParseData data) {
			// Do Not Call Base.Parse, we handle all tokens manually
			if (data.TokenCount == 0)
				return;

			Token token = data.Dequeue();
			SetEnd(token.Range.End);

			if (IsNewContext)
				AddToContext(data, this);
			else
				AddDirective(data, this);
		}
		#endregion

	
		#endregion


	}

	/// <summary>
	/// Directive that collects the text after its leading token into Expression and is attached to
	/// the current context without opening one.
	/// </summary>
	public class ConstDirective : CompilerDirective {
		/// <summary>
		/// Starts as null. Parse builds it by concatenation, and C# treats a null operand as empty
		/// there, so the first append works.
		/// </summary>
		private string _Expression;

		#region IElementClonable Members
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);

			if(!(source is ConstDirective))
				return;

			ConstDirective dc = (ConstDirective)source;
			// The expression string is copied by reference, which is enough because strings are
			// immutable.
			this._Expression = dc._Expression;
		}
		#endregion

		#region DevExpress.SolriNex.StructuralParser.CodeElement Members

		#region Clone()
		public override BaseElement Clone(ElementCloneOptions options) {
			ConstDirective d = new ConstDirective();
			d.CloneDataFrom(this, options);
			return d;
		}
		#endregion

		#region ElementType
		public override LanguageElementType ElementType {
			get {return LanguageElementType.ConstDirective;}
		}
		#endregion

		#region Parse(ParseData data)
		/// <summary>
		/// The first token is discarded. Each remaining token's EscapedValue is then appended with
		/// no separator, so tokens "A", "=" and "1" give "A=1"; if no tokens follow the first,
		/// Expression stays null. MarkEndPosition runs for every token, so the end follows the last
		/// one consumed. The directive is added through AddDirective and never becomes the current
		/// context.
		/// </summary>
		public override void Parse(DevExpress.SolriNex.StructuralParser.ParseData data) {
			data.Dequeue();
			while(data.TokenCount > 0) {
				Token token=data.Dequeue();
				this._Expression += token.EscapedValue;
				MarkEndPosition(data, token);
			}
			AddDirective(data, this);
		}
		#endregion

		#endregion


		#region Properties
		public string Expression {
			get { return _Expression; }
			set { _Expression = value; }
		}
		#endregion

	}

	/// <summary>
	/// Directive that closes the branch before it and opens a new branch at the same nesting level.
	/// </summary>
	public class ElifDirective : CompilerDirective {
		private string _Expression;


		#region Parse
		/// <summary>
		/// First steps back from the previous branch's context to its parent, then pushes itself
		/// with AddToContext, so the elif becomes a sibling of the branch it follows and the new
		/// current context. With an empty queue the step back has already happened but nothing is
		/// pushed, leaving the parent current. Only the first token is consumed, and Parse does not
		/// fill Expression.
		/// </summary>
		public override void Parse(ParseData data) {
			// Do Not Call Base.Parse, we handle all tokens manually
			GotoParentContext(data);

			if (data.TokenCount == 0)
				return;

			Token token = data.Dequeue();
			SetEnd(token.Range.End);

			AddToContext(data, this);
		}
		#endregion


		#region Clone()
		/// <summary>
		/// Copies Expression after the CompilerDirective chain has copied the inherited data; the
		/// string is shared by reference, which is harmless because strings are immutable.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);

			if(!(source is ElifDirective))
				return;

			ElifDirective dc = (ElifDirective)source;
			this._Expression = dc._Expression;
		}

		/// <summary>
		/// The inherited data and Expression are copied here.
		/// </summary>
		public override BaseElement Clone(ElementCloneOptions options) {
			// Passes this and the options straight through, as ConstDirective does, without the
			// casts the CSS classes use.
			ElifDirective d = new ElifDirective();
			d.CloneDataFrom(this,options);

			return d;
		}
		#endregion

		#region ElementType
		/// <summary>
		/// Reports ElifDirective, replacing the PreprocessorDirective type inherited through
		/// CompilerDirective.
		/// </summary>
		public override LanguageElementType ElementType {
			get {return LanguageElementType.ElifDirective;}
		}
		#endregion

		#region Properties

		#region Expression
		/// <summary>
		/// Set only through this property or by cloning; Parse leaves it unchanged.
		/// </summary>
		public string Expression {
			get {return _Expression;}
			set {_Expression=value;}
		}
		#endregion

		#endregion



	}
	#endregion
	#endregion
}
