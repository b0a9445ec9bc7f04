/*
 * XML entity declaration node recording whether it is a parameter entity, plus an immediate value,
 * an external link and an NData value. Clone builds a new node, and CloneDataFrom copies base data
 * first, then these fields only when the source is also an XmlEntityDecl.
 */
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public class XmlEntityDecl : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType
		{
			get { return SolriNex.StructuralParser.XmlNodeType.EntityDecl; }
		}

		private bool _IsParameterEntity;
		public bool IsParameterEntity 
		{
			get { return _IsParameterEntity; }
			set { _IsParameterEntity = value; }
		}

		/// <summary>
		/// Starts as an empty string rather than null, as NDataValue does.
		/// </summary>
		private string _ImmediateValue = string.Empty;
		public string ImmediateValue
		{
			get { return _ImmediateValue; }
			set { _ImmediateValue = value; }
		}

		private NewExternalIDLink _ExternalLinkValue;
		public NewExternalIDLink ExternalLinkValue
		{
			get { return _ExternalLinkValue; }
			set { _ExternalLinkValue = value; }
		}

		private string _NDataValue = string.Empty;
		public string NDataValue
		{
			get { return _NDataValue; }
			set { _NDataValue = value; }
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlEntityDecl clone = new XmlEntityDecl();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlEntityDecl))
				return;
			XmlEntityDecl element = (XmlEntityDecl) source;
			_IsParameterEntity = element._IsParameterEntity;
			_ImmediateValue = element._ImmediateValue;
			// The link is replaced by the result of its own Clone() cast with "as"; a null link
			// stays null.
			_ExternalLinkValue = (element._ExternalLinkValue == null) ? null : element._ExternalLinkValue.Clone() as NewExternalIDLink;
			_NDataValue = element._NDataValue;
		}
	}

}
