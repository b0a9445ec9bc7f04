/*
 * Keeps a two-way mapping between concrete metadata element classes and LiteMetaDataElementType
 * values. RegisterLiteMetaDataElements fills a static dictionary from class to enum value, and
 * GetMetaDataElementType reads that dictionary. CreateInstance goes the other way, using a switch
 * to build a fresh element for an enum value. The two directions are kept separately. A new
 * element kind must be added both to the registration list and to the switch, or one direction
 * will fail for it. Registration must run before GetMetaDataElementType is used, because the
 * dictionary starts empty.
 */
using System;
using System.Windows.Forms;

namespace DevExpress.SolriNex.StructuralParser {
  internal class LiteMetaDataElementRegistry {
    /// <summary>
    /// The static constructor only creates the empty dictionary; nothing is registered until
    /// RegisterLiteMetaDataElements is called.
    /// </summary>
    static LiteMetaDataElementRegistry() {
			_TypeToEnum = new System.Collections.Generic.Dictionary<Type, LiteMetaDataElementType>();
    }
    /// <summary>
    /// Registers each element class with its kind. Register uses Dictionary.Add, so a second call
    /// to this method throws ArgumentException on the first class already present; it must run only
    /// once.
    /// </summary>
    internal static void RegisterLiteMetaDataElements() {
      Register<LiteMetaDataAttributeElement                        >(LiteMetaDataElementType.AttributeElement);
      Register<LiteMetaDataClassElement                            >(LiteMetaDataElementType.ClassElement);
      Register<LiteMetaDataDelegateElement                         >(LiteMetaDataElementType.DelegateElement);
      Register<LiteMetaDataEnumerationElement                      >(LiteMetaDataElementType.EnumerationElement);
      Register<LiteMetaDataInterfaceElement                        >(LiteMetaDataElementType.InterfaceElement);
      Register<LiteMetaDataModuleElement                           >(LiteMetaDataElementType.ModuleElement);
      Register<LiteMetaDataStructElement                           >(LiteMetaDataElementType.StructElement);
      Register<LiteMetaDataFieldElement                            >(LiteMetaDataElementType.FieldElement);
      Register<LiteMetaDataNamespaceElement                        >(LiteMetaDataElementType.NamespaceElement);
      Register<LiteMetaDataDestructorElement                       >(LiteMetaDataElementType.DestructorElement);
      Register<LiteMetaDataDestructorPrototype                     >(LiteMetaDataElementType.DestructorPrototype);
      Register<LiteMetaDataFinalizerElement                        >(LiteMetaDataElementType.FinalizerElement);
      Register<LiteMetaDataFinalizerPrototype                      >(LiteMetaDataElementType.FinalizerPrototype);
      Register<LiteMetaDataQualifiedTypeReferenceExpression        >(LiteMetaDataElementType.QualifiedTypeReferenceExpression);
      Register<LiteMetaDataConstructorElement                      >(LiteMetaDataElementType.ConstructorElement);
      Register<LiteMetaDataConstructorPrototype                    >(LiteMetaDataElementType.ConstructorPrototype);
      Register<LiteMetaDataArrayTypeReferenceExpression            >(LiteMetaDataElementType.ArrayTypeReferenceExpression);
      Register<LiteMetaDataEventElement                            >(LiteMetaDataElementType.EventElement);
      Register<LiteMetaDataFunctionElement                         >(LiteMetaDataElementType.FunctionElement);
      Register<LiteMetaDataQualifiedGenericTypeReferenceExpression >(LiteMetaDataElementType.QualifiedGenericTypeReferenceExpression);
      Register<LiteMetaDataSimpleGenericTypeReferenceExpression    >(LiteMetaDataElementType.SimpleGenericTypeReferenceExpression);
      Register<LiteMetaDataSimpleTypeReferenceExpression           >(LiteMetaDataElementType.SimpleTypeReferenceExpression);
      Register<LiteMetaDataEnumElement                             >(LiteMetaDataElementType.EnumElement);
      Register<LiteMetaDataFunctionPrototype                       >(LiteMetaDataElementType.FunctionPrototype);
      Register<LiteMetaDataIndexerPropertyElement                  >(LiteMetaDataElementType.IndexerPropertyElement);
      Register<LiteMetaDataParameterElement                        >(LiteMetaDataElementType.ParameterElement);
      Register<LiteMetaDataOptionalParameterElement                >(LiteMetaDataElementType.OptionalParameterElement);
      Register<LiteMetaDataProcedureElement                        >(LiteMetaDataElementType.ProcedureElement);
      Register<LiteMetaDataProcedurePrototype                      >(LiteMetaDataElementType.ProcedurePrototype);
      Register<LiteMetaDataPropertyElement                         >(LiteMetaDataElementType.PropertyElement);
      Register<LiteMetaDataTypeParameterElement                    >(LiteMetaDataElementType.TypeParameterElement);
    }
		
		/// <summary>
		/// Keys on the exact Type of T, not on its base types. Registering the same class twice
		/// throws ArgumentException from Dictionary.Add. Enum values are not checked for
		/// uniqueness, so two classes may map to the same kind.
		/// </summary>
		public static void Register<T>(LiteMetaDataElementType elementType) {
			Type type = typeof(T);
			_TypeToEnum.Add(type, elementType);
		}

    /// <summary>
    /// Builds a new element in its default constructor state for the given kind, leaving the caller
    /// to fill in its data. The switch does not use the registry dictionary, so it works whether or
    /// not registration has run.
    /// </summary>
    public static LiteMetaDataElement CreateInstance(LiteMetaDataElementType elementType) {
      switch (elementType) {
        case LiteMetaDataElementType.NamespaceElement				: return new LiteMetaDataNamespaceElement();
        case LiteMetaDataElementType.ClassElement						: return new LiteMetaDataClassElement();
        case LiteMetaDataElementType.TypeParameterElement		: return new LiteMetaDataTypeParameterElement();
        case LiteMetaDataElementType.ModuleElement					: return new LiteMetaDataModuleElement();
        case LiteMetaDataElementType.StructElement					: return new LiteMetaDataStructElement();
        case LiteMetaDataElementType.InterfaceElement				: return new LiteMetaDataInterfaceElement();
        case LiteMetaDataElementType.AttributeElement				: return new LiteMetaDataAttributeElement();
        case LiteMetaDataElementType.ProcedureElement				: return new LiteMetaDataProcedureElement();
        case LiteMetaDataElementType.ProcedurePrototype			: return new LiteMetaDataProcedurePrototype();
        case LiteMetaDataElementType.DelegateElement				: return new LiteMetaDataDelegateElement();
        case LiteMetaDataElementType.PropertyElement				: return new LiteMetaDataPropertyElement();
        case LiteMetaDataElementType.EnumerationElement			: return new LiteMetaDataEnumerationElement();
        case LiteMetaDataElementType.ConstructorElement			: return new LiteMetaDataConstructorElement();
        case LiteMetaDataElementType.ConstructorPrototype		: return new LiteMetaDataConstructorPrototype();
        case LiteMetaDataElementType.DestructorElement			: return new LiteMetaDataDestructorElement();
        case LiteMetaDataElementType.DestructorPrototype		: return new LiteMetaDataDestructorPrototype();
        case LiteMetaDataElementType.FinalizerElement				: return new LiteMetaDataFinalizerElement();
        case LiteMetaDataElementType.FinalizerPrototype			: return new LiteMetaDataFinalizerPrototype();
        case LiteMetaDataElementType.EnumElement						: return new LiteMetaDataEnumElement();
        case LiteMetaDataElementType.EventElement						: return new LiteMetaDataEventElement();
        case LiteMetaDataElementType.FieldElement						: return new LiteMetaDataFieldElement();
        case LiteMetaDataElementType.FunctionElement				: return new LiteMetaDataFunctionElement();
        case LiteMetaDataElementType.FunctionPrototype			: return new LiteMetaDataFunctionPrototype();
        case LiteMetaDataElementType.IndexerPropertyElement	: return new LiteMetaDataIndexerPropertyElement();
        case LiteMetaDataElementType.ParameterElement				: return new LiteMetaDataParameterElement();
        case LiteMetaDataElementType.OptionalParameterElement			: return new LiteMetaDataOptionalParameterElement();
        case LiteMetaDataElementType.ArrayTypeReferenceExpression	: return new LiteMetaDataArrayTypeReferenceExpression();
        case LiteMetaDataElementType.QualifiedGenericTypeReferenceExpression : return new LiteMetaDataQualifiedGenericTypeReferenceExpression();
        case LiteMetaDataElementType.QualifiedTypeReferenceExpression : return new LiteMetaDataQualifiedTypeReferenceExpression();
        case LiteMetaDataElementType.SimpleGenericTypeReferenceExpression : return new LiteMetaDataSimpleGenericTypeReferenceExpression();
        case LiteMetaDataElementType.SimpleTypeReferenceExpression : return new LiteMetaDataSimpleTypeReferenceExpression();
      }
      // A kind with no case, such as one added to the enum but not to the switch, yields null
      // rather than an exception, so callers must check the result.
      return null;
    }
    /// <summary>
    /// Looks up the element's runtime type. A subclass that was never registered itself throws
    /// KeyNotFoundException even if its base class is registered, and so does every element while
    /// registration has not yet run. A null element throws NullReferenceException from GetType.
    /// </summary>
    public static LiteMetaDataElementType GetMetaDataElementType(LiteMetaDataElement element) {
      return _TypeToEnum[element.GetType()];
    }

    private delegate object CreateInstanceHandler();

    /// <summary>
    /// Maps each registered concrete element class to its kind; filled only through Register and
    /// never cleared.
    /// </summary>
    private static System.Collections.Generic.Dictionary<Type, LiteMetaDataElementType> _TypeToEnum;
  }
}
