/*
 * XML processing-instruction node holding its instruction text; Clone creates a new node, and
 * CloneDataFrom copies base data and then the text.
 */
using System.Xml;

namespace DevExpress.SolriNex.StructuralParser
{
	public class XmlProcessingInstruction : BaseXmlNode
	{
		public override XmlNodeType XmlNodeType
		{
			get { return SolriNex.StructuralParser.XmlNodeType.ProcessingInstruction; }
		}

		/// <summary>
		/// Has no initializer, so the text is null until it is set.
		/// </summary>
		private string _InstructionText;
		public string InstructionText
		{
			get { return _InstructionText; }
			set { _InstructionText = value; }
		}

		public override BaseElement Clone(ElementCloneOptions options)
		{
			XmlProcessingInstruction clone = new XmlProcessingInstruction();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			// A null source leaves the clone untouched; a source of another node type supplies
			// only base data.
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is XmlProcessingInstruction))
				return;
			XmlProcessingInstruction element = (XmlProcessingInstruction) source;
			_InstructionText = element._InstructionText;
		}
	}

}
