/*
 * Models named type references loaded from metadata in three layers: a simple name, a qualified
 * name that adds a base (qualifier) type, and a qualified generic name that also holds type
 * arguments. Each layer's CloneDataFrom, ReadData and WriteData call the base first and then
 * handle the layer's own field. The binary payload and the copy order therefore grow in that same
 * layered order. Clone builds an empty instance and fills it through CloneDataFrom. ReplaceChild
 * checks the layer's own children before deferring to the base.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
	[Serializable]
	class LiteMetaDataSimpleTypeReferenceExpression : LiteMetaDataTypeReferenceExpression {
		/// <summary>
		/// Backs the Name override, so the name that LiteMetaDataElement.Read sets and that its
		/// Write emits is stored here.
		/// </summary>
		string _Name;
		public LiteMetaDataSimpleTypeReferenceExpression() {
		}
		public LiteMetaDataSimpleTypeReferenceExpression(string name) {
			_Name = name;
		}
		/// <summary>
		/// Goes through the virtual BaseType and TypeArguments properties, so derived layers that
		/// override them are visited without overriding this method.
		/// </summary>
		protected override void Accept(IElementVisitor visitor) {
			if(this.BaseType != null)
				visitor.Visit(this.BaseType);
			if(this.TypeArguments != null) {
				foreach(IElement element in this.TypeArguments)
					visitor.Visit(element);
			}
		}
		/// <summary>
		/// Yields children in the same order Accept visits them: the base type first, then each
		/// type argument.
		/// </summary>
		protected override IEnumerable<IElement> GetAllChildren() {
			if(this.BaseType != null)
				yield return this.BaseType;
			if(this.TypeArguments != null) {
				foreach(IElement element in this.TypeArguments)
					yield return element;
			}
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom (source, options);
			if(!(source is LiteMetaDataSimpleTypeReferenceExpression))
				return;
			LiteMetaDataSimpleTypeReferenceExpression expression = (LiteMetaDataSimpleTypeReferenceExpression)source;
			_Name = expression._Name;
		}
		/// <summary>
		/// Simple names own no replaceable children, so derived ReplaceChild calls end here as a
		/// no-op.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
		}
		public override IElement Resolve(ISourceTreeResolver resolver) {
			if(resolver == null)
				return null;
			return resolver.Resolve(this);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataSimpleTypeReferenceExpression result = new LiteMetaDataSimpleTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Adds no payload, because the name already travels in the element header.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
		}
		/// <summary>
		/// Simple and non-generic qualified names ignore type arguments.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
		}
		public override string Name {
			get { return _Name; }
			set { _Name = value; }
		}
	}
	[Serializable]
	class LiteMetaDataQualifiedTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression {
		/// <summary>
		/// Qualifier type of the name; it is set only through SetBaseType, so the child gets this
		/// node as its parent.
		/// </summary>
		ITypeReferenceExpression _BaseType;
		public LiteMetaDataQualifiedTypeReferenceExpression() {
		}
		public LiteMetaDataQualifiedTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression baseType)
			: base(name) {
			this.SetBaseType(baseType);
		}
		protected void SetBaseType(ITypeReferenceExpression baseType) {
			_BaseType = baseType;
			if(baseType is IElementModifier)
				((IElementModifier)baseType).SetParent(this);
		}
		/// <summary>
		/// After the name is copied by the base layer, the qualifier is cloned with the same
		/// options; a null source qualifier leaves this one unset.
		/// </summary>
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom (source, options);
			if(!(source is LiteMetaDataQualifiedTypeReferenceExpression))
				return;
			LiteMetaDataQualifiedTypeReferenceExpression expression = (LiteMetaDataQualifiedTypeReferenceExpression)source;
			if(expression._BaseType != null)
				SetBaseType(((IElement)expression._BaseType).Clone(options) as ITypeReferenceExpression);
		}
		/// <summary>
		/// The base type follows the base payload as a tagged element, or as a single zero byte
		/// when there is none.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			this.SetBaseType(LiteMetaDataElement.Read(reader) as ITypeReferenceExpression);
		}
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			LiteMetaDataElement.Write(writer, _BaseType as LiteMetaDataElement);
		}
		/// <summary>
		/// A replacement that is not a LiteMetaDataTypeReferenceExpression leaves the base type
		/// null.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(oldElement == _BaseType) {
				this.SetBaseType(newElement as LiteMetaDataTypeReferenceExpression);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataQualifiedTypeReferenceExpression result = 
				new LiteMetaDataQualifiedTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		public override LanguageElementType ElementType { 
			get { return LanguageElementType.QualifiedTypeReferenceExpression; } 
		}
		public override ITypeReferenceExpression BaseType {
			get { return _BaseType; }
		}
	}
	[Serializable]
	class LiteMetaDataQualifiedGenericTypeReferenceExpression : LiteMetaDataQualifiedTypeReferenceExpression {
		/// <summary>
		/// Created lazily by TypeArgumentsList; it stays null until an argument is added, a list is
		/// read, or WriteData runs.
		/// </summary>
		LiteTypeReferenceExpressionCollection _TypeArgumentsList;
		public LiteMetaDataQualifiedGenericTypeReferenceExpression() {
		}
		public LiteMetaDataQualifiedGenericTypeReferenceExpression(string name, LiteMetaDataTypeReferenceExpression baseType) : 
			base(name, baseType) {
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if(source == null)
				return;
			base.CloneDataFrom (source, options);
			if(!(source is LiteMetaDataQualifiedGenericTypeReferenceExpression))
				return;
			LiteMetaDataQualifiedGenericTypeReferenceExpression expression = 
				(LiteMetaDataQualifiedGenericTypeReferenceExpression)source;
			// The argument list is copied with DeepClone rather than shared, and the copy is then
			// passed to SetParent.
			if(expression._TypeArgumentsList != null){
				_TypeArgumentsList = expression._TypeArgumentsList.DeepClone(options) as
					LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArgumentsList);
			}
		}
		/// <summary>
		/// Replaces the element inside the argument list when the list holds it; otherwise the
		/// qualified layer checks its base type.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if(LiteElementHelper.Contains(_TypeArgumentsList, oldElement)) {
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// Arguments of other classes become null here and are skipped by the typed overload; C#
		/// picks that overload because it is declared in this class.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
			this.AddTypeArgument(argument as LiteMetaDataTypeReferenceExpression);
		}
		public void AddTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
			if(argument == null)
				return;
			LiteElementHelper.AddElement(this, this.TypeArgumentsList, argument);
		}
		public void RemoveTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
			LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataQualifiedGenericTypeReferenceExpression result = 
				new LiteMetaDataQualifiedGenericTypeReferenceExpression();
			result.CloneDataFrom(this, options);
			return result;
		}
		/// <summary>
		/// Always starts a fresh list, discarding any existing arguments, then reads the count and
		/// the elements that WriteData wrote after the base type.
		/// </summary>
		public override void ReadData(BinaryReader reader) {
			base.ReadData(reader);
			_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
			this.ReadElements(_TypeArgumentsList, reader);
		}
		/// <summary>
		/// Uses the lazy property, so an element with no arguments writes a count of zero and from
		/// then on holds an empty list.
		/// </summary>
		public override void WriteData(BinaryWriter writer) {
			base.WriteData(writer);
			this.Write(writer, this.TypeArgumentsList);
		}
		LiteTypeReferenceExpressionCollection TypeArgumentsList {
			get {
				if(_TypeArgumentsList == null)
					_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
				return _TypeArgumentsList;
			}
		}
		/// <summary>
		/// Returns the shared empty collection while no list exists, so IsGeneric stays false until
		/// a list with arguments is present.
		/// </summary>
		public override ITypeReferenceExpressionCollection TypeArguments { 
			get { return _TypeArgumentsList == null ? EmptyLiteElements.EmptyITypeReferenceExpressionCollection : _TypeArgumentsList;} 
		}
	}
}
