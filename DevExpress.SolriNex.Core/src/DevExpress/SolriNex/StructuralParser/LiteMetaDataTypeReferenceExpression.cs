/*
 * Base for all metadata type references. It supplies defaults that describe a plain, non-array,
 * non-generic type, and derived classes override only the properties they carry. Comparison,
 * element-type lookup and type-parameter checks are handed to shared helpers. CreateArrayReference
 * wraps this reference in an array node. FullSignature builds a dotted name from this element's
 * signature part and its Source.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	abstract class LiteMetaDataTypeReferenceExpression : LiteMetaDataExpression, ITypeReferenceExpression, ITypeReferenceExpressionModifier {
		public LiteMetaDataTypeReferenceExpression() {
		}
		public abstract void AddTypeArgument(ITypeReferenceExpression argument);
		/// <summary>
		/// After the base copy, copies the type flags from any source of this family through
		/// SetTypeProperties.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom (source, options);
			if(!(source is LiteMetaDataTypeReferenceExpression))
				return;
			LiteMetaDataTypeReferenceExpression type = (LiteMetaDataTypeReferenceExpression)source;
			this.SetTypeProperties(type);
		}
		protected override void Accept(IElementVisitor visitor) {
		}
		/// <summary>
		/// Returns null rather than an empty sequence; classes with children override it.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			return null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetTypeProperties(ITypeReferenceExpression type) {
			if(type == null) 
				return;
			this.TypeReferenceType = type.TypeReferenceType;
			this.IsConst = type.IsConst;
			this.IsVolatile = type.IsVolatile;
			this.IsManaged = type.IsManaged;
		}
		public bool IsIdenticalTo(ITypeReferenceExpression typeRef) {
			return TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, this, typeRef);
		}
		public ITypeReferenceExpression GetElementType() {
			return SourceModelUtils.GetInnerType(this);
		}
		public bool UsesTypeParameters(IGenericElement generic) {
			return ArgumentsHelper.UsesTypeParameters((ITypeReferenceExpression)this, generic);
		}
		public bool IsTypeParameter(IGenericElement generic) {
			return ArgumentsHelper.IsTypeParameter(this, generic);
		}
		/// <summary>
		/// The rank is narrowed to ushort to fit the array node's field.
		/// </summary>
		public ITypeReferenceExpression CreateArrayReference(int rank) {
			return new LiteMetaDataArrayTypeReferenceExpression(this, (ushort)rank);
		}
		/// <summary>
		/// Adds the arguments one by one by index; classes whose AddTypeArgument is empty ignore
		/// them all.
		/// </summary>
		public virtual void AddTypeArguments(ITypeReferenceExpressionCollection arguments) {
			if(arguments == null)
				return;
			int count = arguments.Count;
			for(int i = 0; i < count; ++i)
				this.AddTypeArgument(arguments[i]);
		}
		public override LanguageElementType ElementType {
			get { return LanguageElementType.TypeReferenceExpression; }
		}
		public override int ImageIndex {
			get { return 94; }
		}
		public virtual bool IsNullable {
			get { return false; }
		}
		public virtual bool IsGeneric {
			get { return this.TypeArguments != null && this.TypeArguments.Count > 0; }
		}
		/// <summary>
		/// Defaults to BaseType, so a qualified name's qualifier or an array's element type becomes
		/// the candidate prefix in FullSignature.
		/// </summary>
		public virtual IExpression Source {
			get { return this.BaseType; }
		}
		public virtual ITypeReferenceExpression BaseType {
			get { return null; }
		}
		public virtual int Rank {
			get { return 0; }
		}
		public virtual IExpressionCollection ArrayBounds {
			get { return EmptyLiteElements.EmptyIExpressionCollection; }
		}
		public virtual bool IsArrayType {
			get { return false; }
		}
		public virtual bool IsPointerType {
			get { return false; }
		}
		public virtual bool IsConst {
			get { return false; }
			set {}
		}
		public virtual bool IsUnbound {
			get { return false; }
		}
		public virtual bool IsReferenceType {
			get { return false; }
		}
		public virtual bool IsManaged {
			get { return false; }
			set {}
		}
		public virtual bool IsVolatile {
			get { return false; }
			set {}
		}
		public virtual TypeReferenceType TypeReferenceType {
			get { return DevExpress.SolriNex.StructuralParser.TypeReferenceType.None; }
			set { }
		}
		/// <summary>
		/// True for arrays, whose TypeReferenceType is Array; false for the None default.
		/// </summary>
		public bool HasElementType {
			get { return this.TypeReferenceType != DevExpress.SolriNex.StructuralParser.TypeReferenceType.None; }
		}
		public virtual ITypeReferenceExpressionCollection TypeArguments { 
			get { return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; } 
		}
		public int TypeArity { 
			get { return 0; } 
		}
		/// <summary>
		/// Joins the Source's signature and this element's part with a dot. For example, source
		/// "Outer" and part "Inner" give "Outer.Inner". If either side is empty, the other is
		/// returned alone. A Source that is not an IReferenceExpression contributes nothing.
		/// </summary>
		public virtual string FullSignature {
			get {
				string signature = this.GetSignaturePart();
				if(this.Source == null)
					return signature;
				string sourceSig = string.Empty;
				if(this.Source != null && this.Source is IReferenceExpression)
					sourceSig = ((IReferenceExpression)this.Source).FullSignature;
				if(sourceSig == null || sourceSig.Length == 0)
					return signature;
				if(signature == null || signature.Length == 0)
					return sourceSig;
				return string.Format("{0}.{1}", sourceSig, signature);
			}
		}
		/// <summary>
		/// Each call returns a new wrapper around this reference.
		/// </summary>
		public virtual ITypeReferenceExpression CreateResolvePoint() {
			return new LiteTypeReferenceExpressionWrapper(this);
		}
		public bool IsMulOperator {
			get { return false; }
		}
		public IExpression NameQualifier {
			get { return null; }
		}
	}
}
