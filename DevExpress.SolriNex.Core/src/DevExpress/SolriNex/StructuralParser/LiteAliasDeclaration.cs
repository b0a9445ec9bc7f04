/*
 * Represents an alias declaration as a leaf element that holds an alias name and an expression and
 * exposes the name through both AliasName and Name. The expression is not reported as a child,
 * because visiting, child enumeration and child replacement all do nothing, so tree walks stop at
 * this element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.Xml;
using DevExpress.Xml.Serialization;
using DevExpress.ZenmeRix.MetaData.SolriNex.LanguageElements.CSharp;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable]
	class LiteAliasDeclaration : LiteSolidElement, IAliasDeclaration
	{
		private string _AliasName;
		private IExpression _Expression;

		/// <summary>
		/// Used by Clone to build an empty instance that CloneDataFrom then fills.
		/// </summary>
		protected LiteAliasDeclaration() : this(string.Empty, null) {}
		public LiteAliasDeclaration(string name, LiteExpression expression)
		{
			this._AliasName = name;
			this._Expression = expression;
		}
		protected override void Accept(IElementVisitor visitor){}
		protected override IEnumerable<IElement> GetAllChildren()
		{
			yield break;
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement){}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteAliasDeclaration))
				return;
			LiteAliasDeclaration src = (LiteAliasDeclaration)source;
			this._AliasName = src._AliasName;
			// Copies the reference, so the clone and the source share one expression object rather
			// than each holding its own copy.
			this._Expression = src._Expression;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteAliasDeclaration clone = new LiteAliasDeclaration();
			clone.CloneDataFrom(this, options);
			return clone;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		public override int ImageIndex { get { return 6; } }
		public string AliasName { get { return this._AliasName; } }
		public override string Name { get { return this._AliasName; } }
		public IExpression Expression { get { return this._Expression; } }
	}
}
