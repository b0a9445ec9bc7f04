/*
 * Model nodes for XML and DTD content. Every node reports its kind through the XmlNodeType
 * property: the base answers Default, and each subclass overrides it with its own kind. External
 * identifiers keep their literals as strings that are empty, not null, until set, and copy them
 * when an element is cloned.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The kind of a node of the XML/DTD model.
	/// </summary>
	public enum XmlNodeType
	{
		Default,
		Name,
		AttributeDecl,
		AttributeListDecl,
		CharacterData,
		CharReference,
		EntityDecl,
		ProcessingInstruction,
		Reference,
		ExternalPublicID,
		ExternalSystemID,
		AnyContentSpec,
		EmptyContentSpec,
		MixedContentSpec,
		ChildrenContentSpec,
		NamedCP,
		CPChoice,
		CPSequence
	}

	/// <summary>
	/// Base of the XML and DTD nodes.
	/// </summary>
	[Serializable]
	public abstract class BaseXmlNode : XmlNode
	{
		public virtual XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.Default; }
		}
	}

	/// <summary>
	/// An external identifier: SYSTEM "uri" or PUBLIC "id" "uri".
	/// </summary>
	[Serializable]
	public abstract class NewExternalIDLink : BaseXmlNode
	{
		string _SystemLiteral = String.Empty;

		public string SystemLiteral
		{
			get { return _SystemLiteral; }
			set { _SystemLiteral = value; }
		}
		/// <summary>
		/// Does nothing for a null source. Otherwise it copies the base data first, then this
		/// class's literal only when the source is also an external identifier, so cloning from
		/// another node kind leaves the literal as it was.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is NewExternalIDLink)
				_SystemLiteral = ((NewExternalIDLink)source)._SystemLiteral;
		}
	}

	[Serializable]
	public class NewExternalIDSystemLink : NewExternalIDLink
	{
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.ExternalSystemID; } }
	}

	[Serializable]
	public class NewExternalIDPublicLink : NewExternalIDLink
	{
		string _PubidLiteral = String.Empty;

		public override XmlNodeType XmlNodeType { get { return XmlNodeType.ExternalPublicID; } }
		public string PubidLiteral
		{
			get { return _PubidLiteral; }
			set { _PubidLiteral = value; }
		}
		/// <summary>
		/// Chains to the base copy, so a cloned public identifier gets both its system literal and
		/// its public literal.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is NewExternalIDPublicLink)
				_PubidLiteral = ((NewExternalIDPublicLink)source)._PubidLiteral;
		}
	}

	/// <summary>
	/// An attribute declaration of an ATTLIST.
	/// </summary>
	[Serializable]
	public class XmlAttributeDeclaration : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.AttributeDecl; } }
	}
}
