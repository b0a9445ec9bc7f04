/*
 * Represents an XML namespace reference. It passes its prefix and expression to the base namespace
 * reference and stores the namespace name itself. Cloning builds an empty instance and copies the
 * base data, then the name.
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
	class LiteXmlNamespaceReference : LiteNamespaceReference, IXmlNamespaceReference
	{
		/// <summary>
		/// Starts empty for instances made by the protected constructor; the public constructor may
		/// overwrite it with null.
		/// </summary>
		private string _NamespaceName = string.Empty;
		protected LiteXmlNamespaceReference(){}
		public LiteXmlNamespaceReference(string prefixName, string namespaceName, LiteExpression expression)
			: base(prefixName, expression)
		{
			_NamespaceName = namespaceName;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteXmlNamespaceReference clone = new LiteXmlNamespaceReference();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			// With a source of another type, only the base data is copied and the name keeps its
			// current value.
			if (!(source is LiteXmlNamespaceReference))
				return;
			LiteXmlNamespaceReference src = (LiteXmlNamespaceReference)source;
			_NamespaceName = src._NamespaceName;
		}
		public string NamespaceName
		{
			get { return _NamespaceName; }
			set { _NamespaceName = value; }
		}
		public override LanguageElementType ElementType
		{
			get { return LanguageElementType.XmlNamespaceReference; }
		}
	}
}
