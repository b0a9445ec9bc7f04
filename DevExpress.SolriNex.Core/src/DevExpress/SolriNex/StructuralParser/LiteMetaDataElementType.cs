/*
 * Assigns the one-byte type codes that tag each stored element of a library cache, so a reader can
 * tell which element class follows.
 */
namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The type code stored, as one byte, before each element of a library cache.
	/// </summary>
	internal enum LiteMetaDataElementType : byte
	{
		/// <summary>
		/// Values are implicit and count up from 0 in declaration order, so None is 0. Inserting or
		/// reordering a member shifts every later code and no longer matches caches already
		/// written.
		/// </summary>
		None,
		AttributeElement,
		ClassElement,
		DelegateElement,
		EnumerationElement,
		InterfaceElement,
		ModuleElement,
		StructElement,
		FieldElement,
		NamespaceElement,
		DestructorElement,
		DestructorPrototype,
		FinalizerElement,
		FinalizerPrototype,
		QualifiedTypeReferenceExpression,
		ConstructorElement,
		ConstructorPrototype,
		ArrayTypeReferenceExpression,
		EventElement,
		FunctionElement,
		QualifiedGenericTypeReferenceExpression,
		SimpleGenericTypeReferenceExpression,
		SimpleTypeReferenceExpression,
		EnumElement,
		FunctionPrototype,
		IndexerPropertyElement,
		ParameterElement,
		OptionalParameterElement,
		ProcedureElement,
		ProcedurePrototype,
		PropertyElement,
		TypeParameterElement,
	}
}
