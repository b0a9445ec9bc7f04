/*
 * Base for elements loaded from metadata rather than parsed from source: it reports no files or
 * ranges, and it ignores location edits. It also defines the binary format used to store and
 * rebuild element trees. Each element is written as a type tag byte from
 * LiteMetaDataElementRegistry, then its name string, then subclass data from WriteData. Read
 * reverses this: it creates an instance for the tag, sets its name and calls ReadData. A tag of
 * zero stands for a null element.
 */
using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteMetaDataElement : LiteElement {
		public LiteMetaDataElement() {
		}
		static LiteMetaDataElement CreateInstance(LiteMetaDataElementType elementType) {
			return LiteMetaDataElementRegistry.CreateInstance(elementType);
		}
		static LiteMetaDataElementType ReadElementType(BinaryReader reader) {
			return (LiteMetaDataElementType)reader.ReadByte();
		}
		static string ReadElementName(BinaryReader reader) {
			return reader.ReadString();
		}
		static void WriteElementType(LiteMetaDataElement element, BinaryWriter writer) {
			writer.Write((byte)LiteMetaDataElementRegistry.GetMetaDataElementType(element));
		}
		static void WriteElementName(LiteMetaDataElement element, BinaryWriter writer) {
			writer.Write(element.Name);
		}
		/// <summary>
		/// Reads an Int32 count followed by that many tagged elements, adding each to the
		/// collection with this element as owner; this matches the list layout written by Write.
		/// </summary>
		protected void ReadElements(NodeList collection, BinaryReader reader) {
			int count = reader.ReadInt32();
			for(int i = 0; i < count; ++i){
				LiteElement element = Read(reader);
				LiteElementHelper.AddElement(this, collection, element);
			}
		}
		/// <summary>
		/// A null list is written as a count of zero, so it reads back as an empty list.
		/// </summary>
		protected void Write(BinaryWriter writer, NodeList list) {
			if(list == null) {
				writer.Write(0);
				return;
			}
			int count = list.Count;
			writer.Write(count);
			foreach(object item in list) {
				LiteMetaDataElement element = item as LiteMetaDataElement;
				element.Write(writer);
			}
		}
		public override void AddLocation(SourceFile file, TextRange range, TextRange nameRange) {
		}
		public override void RemoveLocation(SourceFile file) {
		}
		public override void RemoveLocationAt(int index) {
		}
		/// <summary>
		/// Subclasses override this and ReadData as a pair, calling the base first so that payloads
		/// stack in the same order for writing and reading.
		/// </summary>
		public virtual void WriteData(BinaryWriter writer) {
		}
		public virtual void ReadData(BinaryReader reader) {
		}
		public override ISourceFile FirstFile {
			get { return null; }
		}
		public override TextRange FirstRange {
			get { return SourceRange.Empty; }
		}
		public override ISourceFileCollection Files {
			get { return EmptyLiteElements.EmptyISourceFileCollection; }
		}
		public override TextRange FirstNameRange {
			get { return SourceRange.Empty; }
		}
		public override ITextRangeCollection NameRanges {
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		public override ITextRangeCollection Ranges {
			get { return EmptyLiteElements.EmptyTextRangeCollection; }
		}
		/// <summary>
		/// Header first (tag, then name), then payload; Read consumes the same three parts in this
		/// order.
		/// </summary>
		public void Write(BinaryWriter writer) {
			WriteElementType(this, writer);
			WriteElementName(this, writer);
			WriteData(writer);
		}
		/// <summary>
		/// Writes one zero byte for null, so optional children such as a missing base type take a
		/// single byte.
		/// </summary>
		public static void Write(BinaryWriter writer, LiteMetaDataElement element) {
			if(element == null) {
				writer.Write((byte)0);
				return;
			}
			element.Write(writer);
		}
		/// <summary>
		/// When the tag byte is zero nothing further is consumed and null is returned, matching the
		/// single byte written for a null element.
		/// </summary>
		public static LiteMetaDataElement Read(BinaryReader reader) {
		   LiteMetaDataElementType elementType = ReadElementType(reader);
			if(elementType == 0)
				return null;
			LiteMetaDataElement element = CreateInstance(elementType);
			element.Name = ReadElementName(reader);
			element.ReadData(reader);
			return element;
		}
	}
}
