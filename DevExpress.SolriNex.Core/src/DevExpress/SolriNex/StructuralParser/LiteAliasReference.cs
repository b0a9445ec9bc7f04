/*
 * Marks a namespace reference as an alias. It keeps all data and cloning behaviour of the base
 * reference and differs only in IsAlias returning true.
 */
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
	class LiteAliasReference : LiteNamespaceReference
	{
		protected LiteAliasReference() {}
		public LiteAliasReference(LiteElementReferenceExpression nameExpression, LiteExpression expression)
			: base(nameExpression, expression)
		{
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			// The protected constructor gives an empty instance, and the inherited CloneDataFrom
			// fills it, so the clone keeps this subclass type.
			LiteAliasReference clone = new LiteAliasReference();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public override bool IsAlias { get { return true; } }
	}
}
