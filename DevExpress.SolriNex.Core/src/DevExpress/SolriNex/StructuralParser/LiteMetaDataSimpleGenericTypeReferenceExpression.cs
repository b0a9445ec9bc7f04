/*
 * A simple type reference that also carries a list of type argument expressions, created on first
 * use. The list is the only child content this class visits and enumerates. Cloning, replacement
 * and serialization handle the list together with the base class data.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.IO;
  using System.ComponentModel;
	using System.Collections.Generic;

	[Serializable()]
  internal class LiteMetaDataSimpleGenericTypeReferenceExpression : LiteMetaDataSimpleTypeReferenceExpression {

		LiteTypeReferenceExpressionCollection _TypeArgumentsList;

		public LiteMetaDataSimpleGenericTypeReferenceExpression() : base() {
		}
		public LiteMetaDataSimpleGenericTypeReferenceExpression(string name) : base(name) {
		}

		protected override void Accept(IElementVisitor visitor) {
			if (_TypeArgumentsList != null) LiteModelUtils.VisitNodeList(_TypeArgumentsList, visitor);
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			if (_TypeArgumentsList != null) 
				foreach (IElement element in _TypeArgumentsList) yield return element;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null) return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteMetaDataSimpleGenericTypeReferenceExpression)) return;
			LiteMetaDataSimpleGenericTypeReferenceExpression sourceSimpleGenericTypeReferenceExpression = (LiteMetaDataSimpleGenericTypeReferenceExpression)source;
			if (sourceSimpleGenericTypeReferenceExpression._TypeArgumentsList != null) {
				_TypeArgumentsList = sourceSimpleGenericTypeReferenceExpression._TypeArgumentsList.DeepClone(options) as LiteTypeReferenceExpressionCollection;
				SetParent(_TypeArgumentsList);
			}
		}
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (LiteElementHelper.Contains(_TypeArgumentsList, oldElement)) {
				LiteElementHelper.Replace(_TypeArgumentsList, oldElement, newElement);
				return;
			}
			base.ReplaceChild(oldElement, newElement);
		}
		/// <summary>
		/// An argument that is not a LiteMetaDataTypeReferenceExpression becomes null through the
		/// cast and is then ignored by the overload below.
		/// </summary>
		public override void AddTypeArgument(ITypeReferenceExpression argument) {
			AddTypeArgument(argument as LiteMetaDataTypeReferenceExpression);
		}
		public void AddTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
			if (argument == null) return;
			LiteElementHelper.AddElement(this, TypeArgumentsList, argument);
		}
		public void RemoveTypeArgument(LiteMetaDataTypeReferenceExpression argument) {
			LiteElementHelper.RemoveElement(_TypeArgumentsList, argument);
		}
    /// <summary>
    /// Creates an empty instance of this exact class and copies all data into it through
    /// CloneDataFrom, including a deep copy of the type arguments.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteMetaDataSimpleGenericTypeReferenceExpression clone = new LiteMetaDataSimpleGenericTypeReferenceExpression();
			clone.CloneDataFrom(this, options);
			return clone;
		}
		/// <summary>
		/// Always installs a new list, so a read element never hands out the shared empty
		/// placeholder collection.
		/// </summary>
		public override void ReadData(System.IO.BinaryReader reader) {
			base.ReadData(reader);
			_TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
			ReadElements(_TypeArgumentsList, reader);
		}
		/// <summary>
		/// Goes through TypeArgumentsList, which creates an empty list when none exists. The output
		/// therefore always holds a list for ReadData to consume. After writing, TypeArguments no
		/// longer returns the shared empty collection.
		/// </summary>
		public override void WriteData(System.IO.BinaryWriter writer) {
			base.WriteData(writer);
			Write(writer, TypeArgumentsList);
		}

		LiteTypeReferenceExpressionCollection TypeArgumentsList {
			get {
				if (_TypeArgumentsList == null) _TypeArgumentsList = new LiteTypeReferenceExpressionCollection();
				return _TypeArgumentsList;
			}
		}
		/// <summary>
		/// Returns a shared empty collection when no list has been created, without allocating one.
		/// </summary>
		public override ITypeReferenceExpressionCollection TypeArguments {
			get { 
				if (_TypeArgumentsList == null) return EmptyLiteElements.EmptyITypeReferenceExpressionCollection; 
				return _TypeArgumentsList; 
			}
		}
	}
}
