/*
 * Represents an array type reference loaded from metadata. It holds a rank and one element-type
 * child, and makes this node that child's parent whenever the child is set. Cloning, visiting,
 * child replacement and binary serialization all carry the rank and the child. Its binary payload
 * is the base data, then the rank as a 16-bit value, then the element type in the tagged form that
 * LiteMetaDataElement.Write produces.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteMetaDataArrayTypeReferenceExpression : LiteMetaDataTypeReferenceExpression {
		/// <summary>
		/// Element type of the array; it is the only child this node hands to visitors and to child
		/// enumeration.
		/// </summary>
		ITypeReferenceExpression _BaseType;
		ushort _Rank;
		public LiteMetaDataArrayTypeReferenceExpression() {
		}
		public LiteMetaDataArrayTypeReferenceExpression(LiteMetaDataTypeReferenceExpression baseType, ushort rank) {
			_Rank = rank;
			SetBaseType(baseType);
		}
		/// <summary>
		/// Every assignment of the element type goes through here, so a child that implements
		/// IElementModifier gets this node as its parent; null only clears the field.
		/// </summary>
		protected void SetBaseType(ITypeReferenceExpression baseType) {
			_BaseType = baseType;
			if(baseType == null)
				return;
			if(baseType is IElementModifier)
				((IElementModifier)baseType).SetParent(this);
		}
		/// <summary>
		/// Runs the base copy first, then copies the rank and a clone of the source's element type
		/// made with the same options; a source of another class stops after the base part.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom(source, options);
			if(!(source is LiteMetaDataArrayTypeReferenceExpression))
				return;
			LiteMetaDataArrayTypeReferenceExpression expression = (LiteMetaDataArrayTypeReferenceExpression)source;
			_Rank = expression._Rank;
			if(expression._BaseType != null)
				SetBaseType(((IElement)expression._BaseType).Clone(options) as ITypeReferenceExpression);
		}
		/// <summary>
		/// Only the element type can be replaced; any other old element is ignored.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(_BaseType == oldElement)
				this.SetBaseType(newElement as ITypeReferenceExpression);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataArrayTypeReferenceExpression result =
				new LiteMetaDataArrayTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		protected override void Accept(IElementVisitor visitor) {
			if(_BaseType != null)
				visitor.Visit(_BaseType);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if(_BaseType != null)
				yield return _BaseType;
		}
		/// <summary>
		/// Arrays take no type arguments, so added arguments are dropped.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}
		/// <summary>
		/// Must read in the order WriteData writes: base data, then the rank, then the element
		/// type, which comes back null when its tag byte is zero.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_Rank = reader.ReadUInt16();
			SetBaseType(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			writer.Write(_Rank);
			LiteMetaDataElement.Write(writer, _BaseType as LiteMetaDataElement);
		}
		public override ITypeReferenceExpression BaseType { get { return _BaseType; } }
		public override int Rank {
			get { return _Rank; }
		}
		public override bool IsArrayType {
			get { return true; }
		}
		public override TypeReferenceType TypeReferenceType {
			get { return DevExpress.SolriNex.StructuralParser.TypeReferenceType.Array; }
		}
	}
}
