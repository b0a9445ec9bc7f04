/*
 * Declares the read-only contracts through which the program sees code-model nodes: elements,
 * expressions, statements, members, types, their collections, and the services that resolve, cache
 * and search them. Most node contracts extend IElement. IExpression adds a Resolve method that
 * takes an ISourceTreeResolver, and that resolver declares one Resolve overload for each
 * expression contract. Collection contracts extend ICollection and add a typed indexer and usually
 * IndexOf. Many contracts declare no members at all, so a node is recognised only by the interface
 * it implements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Marker contracts like this one declare nothing; a node counts as that kind only by
	/// implementing it.
	/// </summary>
	public interface IAddHandlerStatement
	{
	}
	public interface IAddressOfExpression
	{
		/// <summary>
		/// Some small contracts like this one do not extend IElement, so code holding only this
		/// interface sees just the members listed here.
		/// </summary>
		IExpression Expression { get; }
	}
	public interface IAliasDeclaration : IElement
	{
		string AliasName { get; }
		IExpression Expression { get; }
	}
	public interface IAnonymousMethodExpression : IExpression
	{
		IParameterElementCollection Parameters { get; }
	}
	public interface IAnonymousTypeElement : ITypeElement
	{
	}
	public interface IAnonymousTypeReferenceExpression : IElement
	{
		IAnonymousTypeElement AnonymousType { get; }
	}
	public interface IArgumentDirectionExpression
	{
		ArgumentDirection Direction { get; }
		IExpression Expression { get; }
	}
	public interface IArrayCreateExpression : IExpression
	{
		ITypeReferenceExpression BaseType { get; }
		IExpressionCollection Dimensions { get; }
		IArrayInitializerExpression Initializer { get; }
	}
	public interface IArrayInitializerExpression
	{
		IExpressionCollection Initializers { get; }
	}
	public interface IArrayNameModifier : IElement
	{
		IExpressionCollection SizeInitializers { get; }
	}
	public interface IArrayTypeElement : ITypeElement
	{
		ITypeElement BaseType { get; }
		int Rank { get; }
	}
	public interface IAspCodeEmbedding : IHtmlElement
	{
	}
	/// <summary>
	/// CompleteElement takes an element and a full flag, CompleteElementIfNeeded takes only the
	/// element, and FindElementByFullName lets the caller choose case sensitivity.
	/// </summary>
	public interface IAssemblyModel
	{
		void CompleteElement(IElement element, bool full);
		void CompleteElementIfNeeded(IElement element);
		IElement FindElementByFullName(string fullName, bool caseSensitive);
	}
	public interface IAssignmentExpression : IExpression
	{
		IExpression LeftSide { get; }
		IExpression RightSide { get; }
		AssignmentOperatorType AssignmentOperator { get; }
	}
	public interface IAssignmentStatement
	{
		IExpression Expression { get; }
		IExpression LeftSide { get; }
	}
	public interface IAttributeElement : IElement
	{
		IExpressionCollection Arguments { get; }
		IExpression Qualifier { get; }
	}
	/// <summary>
	/// Collection contracts that repeat Count hide ICollection.Count, and a single public Count
	/// property on the implementing class satisfies both declarations.
	/// </summary>
	public interface IAttributeElementCollection : ICollection
	{
		IAttributeElement this[int index] { get; }
		int IndexOf(IAttributeElement e);
		int Count { get; }
	}
	public interface IAttributeVariableInitializer : IExpression
	{
		IExpression LeftSide { get; }
		IExpression RightSide { get; }
	}
	public interface IBaseReferenceExpression : IElement
	{
	}
	/// <summary>
	/// LiteVariableDeclarationStatement answers IsLocal with true and IsField, IsParameter,
	/// IsAspxTag and IsRunAtServer with false, and takes IsTypeDef from its own flag.
	/// </summary>
	public interface IBaseVariable : IElement
	{
		bool IsAspxTag { get; }
		bool IsField { get; }
		bool IsLocal { get; }
		bool IsParameter { get; }
		bool IsRunAtServer { get; }
		bool IsTypeDef { get; }
		IExpression NameQualifier { get; }
	}
	public interface IBaseXmlNode : IXmlNode
	{
	}
	/// <summary>
	/// LiteBinaryOperatorExpression implements this; the operands are read-only through this
	/// contract.
	/// </summary>
	public interface IBinaryOperatorExpression : IElement, IExpression
	{
		BinaryOperatorType BinaryOperator { get; }
		IExpression LeftSide { get; }
		IExpression RightSide { get; }
	}
	public interface IBreakStatement
	{
	}
	public interface ICTypeExpression
	{
	}
	public interface ICaseClauseStatement : IStatement
	{
	}
	public interface ICaseClausesList
	{
	}
	public interface ICaseStatement
	{
	}
	public interface ICaseStatementCollection : ICollection
	{
		ICaseStatement this[int index] { get; }
		int Count { get; }
	}
	public interface ICastTargetExpression
	{
	}
	public interface ICatchStatement : IElement
	{
	}
	public interface ICheckedExpression
	{
		IExpression Expression { get; }
	}
	public interface IClassElement : ITypeElement
	{
	}
	public interface IClassTemplateParameter
	{
	}
	public interface IClassTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	public interface IComplexExpression
	{
	}
	public interface IConditionalExpression : IExpression
	{
		IExpression FalseExpression { get; }
		IExpression TrueExpression { get; }
	}
	/// <summary>
	/// Redeclares RightSide from IBinaryOperatorExpression, so code holding an IConditionalTypeCast
	/// sees this declaration; one public property on the implementing class satisfies both.
	/// </summary>
	public interface IConditionalTypeCast : IBinaryOperatorExpression
	{
		IExpression RightSide { get; }
	}
	/// <summary>
	/// LiteConstructorInitializerElement implements this and returns a new empty Arguments
	/// collection when it holds no arguments.
	/// </summary>
	public interface IConstructorInitializerElement : IElement
	{
		IExpressionCollection Arguments { get; }
		InitializerTarget Target { get; }
	}
	public interface IContinueStatement
	{
	}
	public interface ICppQualifiedElementReferenceExpression : IQualifiedElementReferenceExpression
	{
	}
	/// <summary>
	/// Reads and writes one boolean under two string keys; ReadBoolean takes a third, boolean
	/// argument alongside the keys.
	/// </summary>
	public interface IDecoupledStorage
	{
		bool ReadBoolean(string sTR_General, string sTR_SearchInAssemblies, bool bOOL_SearchInAssembliesDefault);
		void WriteBoolean(string sTR_General, string sTR_SearchInAssemblies, bool SearchInAssemblies);
	}
	public interface IDefaultValueExpression
	{
		ITypeReferenceExpression TypeReference { get; }
	}
	public interface IDelegateElement : ITypeElement
	{
		IElementCollection DelegateMethods { get; }
		IParameterElementCollection Parameters { get; }
		ITypeReferenceExpression Type { get; }
	}
	public interface IDeleteExpression
	{
	}
	public interface IDirectCastExpression : IElement
	{
	}
	public interface IDistinctExpression
	{
	}
	public interface IDoStatement
	{
	}
	public interface IElaboratedTypeElement : ITypeElement
	{
	}
	/// <summary>
	/// Root contract of the model. It offers navigation upward (Parent and the typed Parent
	/// properties), downward (Children, AllChildren, FindChildByName), to source locations (Files,
	/// Ranges, NameRanges) and to the project and assembly context.
	/// </summary>
	public interface IElement
	{
		void Accept(IElementVisitor visitor);
		IElementCollection FindAllReferences();
		IElementCollection FindAllReferences(IElement scope);
		IElement FindChildByName(string name);
		IElement GetDeclaration();
		IElement GetDeclaration(bool restore);
		/// <summary>
		/// Takes one required element type and any number of further types through params, so a
		/// caller can name several kinds in one call.
		/// </summary>
		IElement GetParent(LanguageElementType type, params LanguageElementType[] types);
		bool IsParentedBy(IElement element);
		LanguageElement ToLanguageElement();
		/// <summary>
		/// AllChildren is an IEnumerable of IElement, which lets an implementation yield children
		/// lazily instead of building a list.
		/// </summary>
		IEnumerable<IElement> AllChildren { get; }
		IAssemblyModel AssemblyModel { get; }
		IElementCollection Children { get; }
		LanguageElementType ElementType { get; }
		ISourceFileCollection Files { get; }
		ISourceFile FirstFile { get; }
		TextRange FirstNameRange { get; }
		TextRange FirstRange { get; }
		string FullName { get; }
		bool InReferencedAssembly { get; }
		bool IsFakeNode { get; }
		string Name { get; }
		ITextRangeCollection NameRanges { get; }
		IElement Parent { get; }
		IEventElement ParentEvent { get; }
		IMemberElement ParentMember { get; }
		IMethodElement ParentMethod { get; }
		IElement ParentMethodOrAccessor { get; }
		INamespaceElement ParentNamespace { get; }
		IPropertyElement ParentProperty { get; }
		ITypeElement ParentType { get; }
		IProjectElement Project { get; }
		ITextRangeCollection Ranges { get; }
		string RootNamespaceFullName { get; }
		IElement Clone();
		IElement Clone(ElementCloneOptions options);
	}
	public interface IElementCollectionFilter
	{
		IElementCollection Apply(IElementCollection members);
	}
	public interface IElementFilter
	{
		bool Apply(IElement element);
		bool SkipChildren(IElement element);
	}
	/// <summary>
	/// Carries the two operations that change the shape of the tree, both typed on IElement rather
	/// than on a concrete node class.
	/// </summary>
	public interface IElementModifier : IElement
	{
		void ReplaceChild(IElement oldNode, IElement newNode);
		void SetParent(IElement parent);
	}
	/// <summary>
	/// Source is declared by both IReferenceExpression and IWithSource; redeclaring it here removes
	/// the ambiguity for code that holds this contract.
	/// </summary>
	public interface IElementReferenceExpression : IReferenceExpression, IWithSource
	{
		IExpression Source { get; }
	}
	/// <summary>
	/// Visit receives one element per call; in the lite nodes, Accept passes each direct non-null
	/// child in a fixed order and does not recurse itself.
	/// </summary>
	public interface IElementVisitor
	{
		void Visit(IElement element);
	}
	public interface IElseIfStatement : IIfStatement
	{
	}
	public interface IElseStatement : IStatement
	{
	}
	public interface IEnumElement : IMemberElement
	{
	}
	public interface IEnumerationElement : ITypeElement
	{
	}
	public interface IEqualsExpression : IExpression
	{
	}
	public interface IEventElement : IElement, IMemberElement, IHasType
	{
		IElement Initializer { get; }
	}
	/// <summary>
	/// Every expression contract inherits Resolve. LiteBinaryOperatorExpression and
	/// LiteTypeCastExpression implement it by passing themselves to the resolver and return null
	/// for a null resolver.
	/// </summary>
	public interface IExpression : IElement
	{
		IElement Resolve(ISourceTreeResolver resolver);
	}
	/// <summary>
	/// Typed view over ICollection: the indexer and IndexOf use IExpression, while enumeration
	/// remains the non-generic one from ICollection.
	/// </summary>
	public interface IExpressionCollection : ICollection
	{
		IExpression this[int index] { get; }
		int IndexOf(IExpression e);
		int Count { get; }
	}
	public interface IExtensionMethodParam : IElement
	{
	}
	public interface IExternDeclaration : IElement
	{
	}
	/// <summary>
	/// Combines the member, variable, array-modifier and type contracts; IsTypeDef repeats the
	/// IBaseVariable member, and one public property covers both.
	/// </summary>
	public interface IFieldElement : IMemberElement, IBaseVariable, IHasArrayNameModifier, IHasType
	{
		IExpression Expression { get; }
		bool IsConst { get; }
		bool IsExtern { get; }
		bool IsFixedSizeBuffer { get; }
		bool IsTypeDef { get; }
		IElement NodeLink { get; }
	}
	public interface IFinallyStatement
	{
	}
	public interface IFixedStatement : IStatement
	{
	}
	public interface IFlowBreakStatement : IStatement
	{
	}
	public interface IForEachStatement
	{
	}
	public interface IForStatement
	{
	}
	public interface IFunctionPointerTypeReference : IElement
	{
		ITypeReferenceExpression ReturnType { get; }
	}
	/// <summary>
	/// GenericTemplate, IsActivatedGeneric, IsGeneric and TypeParameters are repeated by
	/// IMethodElement and ITypeElement where they overlap other bases.
	/// </summary>
	public interface IGenericElement : IElement
	{
		IGenericElement GenericTemplate { get; }
		bool IsActivatedGeneric { get; }
		bool IsGeneric { get; }
		ITypeParameterCollection TypeParameters { get; }
	}
	public interface IGenericExpression : IElement
	{
		ITypeReferenceExpressionCollection TypeArguments { get; }
	}
	public interface IGetXmlNamespaceOperator : IMethodCallExpression, IGenericExpression, IWithSource
	{
	}
	public interface IHandlerStatement : IElement
	{
	}
	public interface IHasArrayNameModifier
	{
		ICollection Modifiers { get; }
	}
	public interface IHasAttributes : IElement
	{
		IAttributeElementCollection Attributes { get; }
	}
	public interface IHasResolvePoint
	{
		IElement ResolvePoint { get; }
	}
	public interface IHasType : IElement
	{
		ITypeReferenceExpression Type { get; }
	}
	public interface IHtmlAttribute : IXmlAttribute
	{
	}
	/// <summary>
	/// Some collection contracts, like this one, do not repeat Count; they still expose it through
	/// ICollection.
	/// </summary>
	public interface IHtmlAttributeCollection : ICollection
	{
		IHtmlAttribute this[int index] { get; }
		int IndexOf(IHtmlAttribute e);
	}
	/// <summary>
	/// IHtmlElement and IHtmlAttribute refine the XML element and attribute contracts, and
	/// IAspCodeEmbedding refines IHtmlElement.
	/// </summary>
	public interface IHtmlElement : IXmlElement
	{
	}
	public interface IIfOperatorExpression : IConditionalExpression
	{
	}
	public interface IIfStatement : IStatement
	{
	}
	public interface IImplicitVariable
	{
	}
	public interface IInExpression
	{
		IExpression Expression { get; }
	}
	/// <summary>
	/// Redeclares Resolve from IExpression with the same signature, so one implementation serves
	/// both.
	/// </summary>
	public interface IIndexerExpression : IExpression
	{
		IElement Resolve(ISourceTreeResolver resolver);
		IExpressionCollection Arguments { get; }
		IExpression Source { get; }
	}
	public interface IInterfaceClassElement : IInterfaceElement
	{
	}
	public interface IInterfaceElement : ITypeElement
	{
		IMemberElementCollection Members { get; }
	}
	public interface IInterfaceStructElement : IInterfaceElement
	{
	}
	public interface IIsExpression : ITypeCheckExpression
	{
	}
	public interface IIsNotExpression : ITypeCheckExpression
	{
	}
	public interface IJoinExpression
	{
	}
	public interface IJoinExpressionCollection : ICollection
	{
		IJoinExpression this[int index] { get; }
		int IndexOf(IJoinExpression e);
	}
	/// <summary>
	/// Parameters reaches this contract through both IAnonymousMethodExpression and
	/// IWithParameters. Redeclaring it lets code holding an ILambdaExpression read Parameters
	/// without ambiguity.
	/// </summary>
	public interface ILambdaExpression : IAnonymousMethodExpression, IExpression, IElement, IWithParameters
	{
		IParameterElementCollection Parameters { get; }
	}
	public interface ILambdaImplicitlyTypedParam : IParameterElement
	{
	}
	public interface ILocalDeclaration : IElement
	{
		bool IsImplicit { get; }
		bool IsReturnedValue { get; }
	}
	public interface ILockStatement : IStatement
	{
	}
	/// <summary>
	/// Redeclares Expression from IUnaryOperatorExpression; one public property on the implementer
	/// satisfies both.
	/// </summary>
	public interface ILogicalInversionExpression : IUnaryOperatorExpression
	{
		IExpression Expression { get; }
	}
	/// <summary>
	/// Redeclares LeftSide from IBinaryOperatorExpression; a single implementation covers both
	/// declarations.
	/// </summary>
	public interface ILogicalOperationExpression : IBinaryOperatorExpression
	{
		IExpression LeftSide { get; }
	}
	public interface IMemberAccessExpression : IExpression
	{
		IWithStatement ParentWith { get; }
	}
	public interface IMemberElement : IElement
	{
		IExpressionCollection Implements { get; }
		bool IsAbstract { get; }
		bool IsExplicitInterfaceMember { get; }
		bool IsNew { get; }
		bool IsStatic { get; }
		bool IsVirtual { get; }
		IExpression NameQualifier { get; }
		MemberVisibility Visibility { get; }
	}
	/// <summary>
	/// Offers two ways to enumerate: GetEnumerable yields IElement items as a generic sequence,
	/// while GetEnumerator repeats the non-generic IEnumerable member.
	/// </summary>
	public interface IMemberElementCollection : ICollection
	{
		IMemberElement this[int index] { get; }
		IEnumerable<IElement> GetEnumerable();
		IEnumerator GetEnumerator();
		int IndexOf(IMemberElement m);
		int Count { get; }
	}
	public interface IMemberInitializerExpression : IExpression
	{
		IExpression Value { get; }
	}
	public interface IMethodCallExpression : IExpression
	{
		IExpressionCollection Arguments { get; }
		IExpression Source { get; }
	}
	public interface IMethodCallStatement : IStatement
	{
		IExpressionCollection Arguments { get; }
		IExpression Source { get; }
	}
	/// <summary>
	/// Redeclares IsActivatedGeneric, IsExplicitInterfaceMember, IsStatic, NameQualifier and
	/// Parameters from its base contracts, so reading them through IMethodElement is unambiguous,
	/// and one public member per name satisfies every declaration.
	/// </summary>
	public interface IMethodElement : IMemberElement, IGenericElement, IWithParameters
	{
		bool IsExtensionMethod();
		IExpressionCollection HandlesExpressions { get; }
		bool HasImplicitVariable { get; }
		IBaseVariable ImplicitVariable { get; }
		bool IsActivatedGeneric { get; }
		bool IsClassOperator { get; }
		bool IsConstructor { get; }
		bool IsDestructor { get; }
		bool IsExplicitInterfaceMember { get; }
		bool IsExtern { get; }
		bool IsOverride { get; }
		bool IsStatic { get; }
		IExpression NameQualifier { get; }
		IParameterElementCollection Parameters { get; }
	}
	public interface IMethodGroupElement : IMemberElement
	{
	}
	public interface IMethodPrototypeElement : IMethodElement
	{
	}
	public interface IMethodReferenceExpression : IReferenceExpression, IWithSource
	{
		IExpression Source { get; }
	}
	public interface IModuleElement : ITypeElement
	{
	}
	public interface INamedTemplateParameter
	{
	}
	public interface INamedTypeParameterConstraint : ITypeParameterConstraint
	{
		/// <summary>
		/// All constraint contracts extend ITypeParameterConstraint; of the ones declared here,
		/// only the named constraint carries a TypeReference.
		/// </summary>
		ITypeReferenceExpression TypeReference { get; }
	}
	public interface INamespaceElement : IElement
	{
		INamespaceElementCollection Namespaces { get; }
		ITypeElementCollection Types { get; }
	}
	public interface INamespaceElementCollection : ICollection
	{
		INamespaceElement this[int index] { get; }
		int IndexOf(INamespaceElement e);
	}
	public interface INamespaceReference : IElement
	{
		IExpression Expression { get; }
		bool IsAlias { get; }
		IExpression NameExpression { get; }
	}
	public interface INestedTemplateParameter : IElement
	{
	}
	public interface INewExternalIDLink : IBaseXmlNode
	{
	}
	public interface INewExternalIDSystemLink : IBaseXmlNode
	{
	}
	public interface INewExternalPublicLink : INewExternalIDLink
	{
	}
	public interface INewTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	public interface INullCoalescingExpression : IBinaryOperatorExpression
	{
	}
	public interface IObjectCreationExpression : IExpression
	{
		IExpressionCollection Arguments { get; }
		IObjectInitializerExpression ObjectInitializer { get; }
		ITypeReferenceExpression ObjectType { get; }
	}
	public interface IObjectInitializerExpression : IExpression
	{
		IExpressionCollection Initializers { get; }
	}
	/// <summary>
	/// IBaseVariable, IParameterModifier and IHasType all extend IElement, which a parameter
	/// implements only once.
	/// </summary>
	public interface IParameterElement : IBaseVariable, IParameterModifier, IHasType
	{
		ArgumentDirection Direction { get; }
		bool IsOptional { get; }
		bool IsParamArray { get; }
	}
	public interface IParameterElementCollection : ICollection
	{
		IParameterElement this[int index] { get; }
		int IndexOf(IParameterElement e);
		int Count { get; }
	}
	public interface IParameterModifier : IElement
	{
		void SetType(ITypeReferenceExpression type);
	}
	public interface IParenthesizedExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IPointerElementReference : ICppQualifiedElementReferenceExpression
	{
	}
	public interface IPrimitiveExpression : IExpression
	{
		PrimitiveType PrimitiveType { get; }
		object Value { get; }
	}
	public interface IProfilingTask
	{
	}
	/// <summary>
	/// Lookup entry point of a project. The longer overloads of the Find methods add flags for
	/// searching in assemblies, caching and case sensitivity, while the shorter forms leave those
	/// choices to the implementation.
	/// </summary>
	public interface IProjectElement : IElement
	{
		IElement FindByFullNameInsideAssemblies(string fullName, bool cache, bool caseSensitive);
		ISourceFile FindDiskFile(ISourceFile file);
		ISourceFile FindDiskFile(string path);
		FilteredSourceFile[] FilterDiskFiles(string name);
		/// <summary>
		/// This overload takes a System.Collections.Specialized.StringCollection, so several names
		/// can be passed in one call.
		/// </summary>
		FilteredSourceFile[] FilterDiskFiles(System.Collections.Specialized.StringCollection names);
		IElement FindElementByFullName(string fullName);
		IElement FindElementByFullName(string fullName, bool searchInAssemblies, bool cache, bool caseSensitive);
		IElement FindElementInsideDefaultNamespace(string name);
		IElement FindElementInsideDefaultNamespace(string name, bool isCaseSensitive);
		IElement FindElementInsideIncludes(string filePath, string name);
		IElement FindElementInsideNamespace(string namespaceFullName, string name);
		IElement FindElementInsideNamespace(string namespaceFullName, string name, bool isCaseSensitive);
		IElement FindElementInsideParentNamespace(string namespaceFullName, string name);
		IElement FindElementInsideParentNamespace(string namespaceFullName, string name, bool isCaseSensitive);
		IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive);
		IElement FindTypeOrNamespaceByFullName(string fullName, bool searchInAssemblies, bool cache);
		ISourceFileCollection GetAllFiles();
		IElementFilter GetDirectlyVisibleMembersFilter();
		System.Collections.Specialized.StringCollection GetFileImportedNamespaces(ISourceFile file);
		string GetFullTypeName(IElement element, string name);
		IElementCollection GetModuleMembers(string name);
		bool IsBuiltInType(IElement element, string name);
		bool IsCaseSensitive(IElement element);
		void ReleaseAllDiskFiles();
		bool CanUseAspImportedNamespaces { get; }
		bool HasNativeCompileOptions { get; }
		bool HasRootNamespace { get; }
		bool IsCaseSensitiveLanguage { get; }
		bool IsClosed { get; }
		string Language { get; }
		string RootNamespace { get; }
		ISolutionElement Solution { get; }
		ProjectSourceModelCache SourceModel { get; }
	}
	public interface IProjectElementCollection : ICollection
	{
		IProjectElement this[int index] { get; }
		int IndexOf(IProjectElement e);
	}
	public interface IPropertyElement : IMemberElement, IWithParameters, IHasType
	{
		IMethodElement GetMethod { get; }
		bool IsIndexed { get; }
		IMethodElement SetMethod { get; }
	}
	public interface IQualifiedAliasExpression : IElementReferenceExpression
	{
		bool IsGlobal { get; }
	}
	public interface IQualifiedElementReferenceExpression : IElementReferenceExpression
	{
	}
	public interface IQueryExpression : IExpression
	{
		IExpression Translation { get; }
	}
	public interface IQueryExpressionBase
	{
	}
	public interface IQueryIdent : IElement
	{
	}
	public interface IQueryIdentCollection : ICollection
	{
		IQueryIdent this[int index] { get; }
		int IndexOf(IQueryIdent e);
	}
	public interface IRefClassElement : IClassElement
	{
	}
	public interface IRefStructElement : IStructElement
	{
	}
	public interface IRefactoringService
	{
		IElementCollection FindAllReferences(IElement scope, IElement element);
	}
	public interface IReferenceExpression : IGenericExpression, IExpression
	{
		string FullSignature { get; }
		bool IsMulOperator { get; }
		IExpression NameQualifier { get; }
		IExpression Source { get; }
	}
	public interface IRelationalOperationExpression : IBinaryOperatorExpression
	{
	}
	public interface IRemoveHandlerStatement : IElement
	{
	}
	/// <summary>
	/// Four keyed stores, each with Add, Contains and Get: element modules and element types are
	/// keyed by an element, module members by a parent and a name, and resolved elements by an
	/// expression. Only Contains and Get for module members take a case-sensitivity flag;
	/// AddModuleMembers does not.
	/// </summary>
	public interface IResolvingCache
	{
		void AddElementModules(IElement parent, IElementCollection modules);
		void AddElementType(IElement element, IElement result);
		void AddModuleMembers(IElement parent, string name, IElementCollection resultModuleMembers);
		void AddResolvedElement(IExpression expression, IElement resolvedElement);
		bool ContainsElementModules(IElement parent);
		bool ContainsElementType(IElement element);
		bool ContainsModuleMembers(IElement parent, string name, bool caseSensitive);
		bool ContainsResolvedElement(IExpression expression);
		IElementCollection GetElementModules(IElement parent);
		IElement GetElementType(IElement element);
		IElementCollection GetModuleMembers(IElement parent, string name, bool caseSensitive);
		IElement GetResolvedElement(IExpression expression);
	}
	public interface IReturnStatement : IElement
	{
		IExpression Expression { get; }
	}
	/// <summary>
	/// Search takes either one scope or a collection of scopes, plus a declaration and a count;
	/// Supports tests a declaration on its own.
	/// </summary>
	public interface ISearcher
	{
		IElementCollection Search(IElement scope, IElement declaration, int count);
		IElementCollection Search(IElementCollection scopes, IElement declaration, int count);
		bool Supports(IElement declaration);
		event FarReferenceFoundHandler ReferenceFound;
		event FarStartHandler Start;
		event FarStopHandler Stop;
	}
	public interface IShortInitializeExpression : IExpression
	{
	}
	public interface ISizeOfExpression : IExpression
	{
	}
	/// <summary>
	/// ResolvingCache gives the solution access to the IResolvingCache store.
	/// </summary>
	public interface ISolutionElement : IElement
	{
		IProjectElementCollection Projects { get; }
		IResolvingCache ResolvingCache { get; }
	}
	public interface ISolutionParseControllerListener
	{
		void OnSolutionParsed();
	}
	/// <summary>
	/// AssemblyList is a non-generic SortedList, so its keys and values come back typed as object.
	/// </summary>
	public interface ISourceFile : IElement
	{
		string AspPageBaseType { get; }
		SortedList AssemblyList { get; }
	}
	public interface ISourceFileCollection : ICollection
	{
		ISourceFile this[int index] { get; }
		int IndexOf(ISourceFile f);
		int Count { get; }
	}
	public partial interface ISourceModelService
	{
		IElement GetDeclaration(IElement element);
		IElement GetDeclaration(IElement element, bool restore);
		ITypeElement[] GetAllBaseTypes(ITypeElement type);
		/// <summary>
		/// GetStorage has a form with two strings and a form with three strings, and both return
		/// IDecoupledStorage.
		/// </summary>
		IDecoupledStorage GetStorage(object p0, string page);
		IDecoupledStorage GetStorage(object p0, string category, string page);
		void OnAfterCacheElementUpdate(string fileName);
		void OnBeforeCacheElementUpdate(string fileName);
		void OnFarCacheChanged();
		void OnFarCacheInSync();
		/// <summary>
		/// ActiveSolution is typed as SolutionElement rather than as the ISolutionElement contract.
		/// </summary>
		SolutionElement ActiveSolution { get; }
		/// <summary>The name of the project's active build configuration ("Debug").</summary>
		string GetProjectConfigurationName(ProjectElement project);
	}
	/// <summary>
	/// Holds one Resolve overload per expression contract. When a node passes itself to Resolve, C#
	/// picks the most specific applicable overload at compile time from the node's static type, and
	/// the call does not compile if no overload applies.
	/// </summary>
	public interface ISourceTreeResolver
	{
		SourceTreeResolverOptions Options { get; }
		IMethodPrototypeElement FindPrototype(IMethodElement method);
		IElement Resolve(IAddressOfExpression expression);
		IElement Resolve(IAnonymousMethodExpression expression);
		IElement Resolve(IArgumentDirectionExpression expression);
		IElement Resolve(IArrayCreateExpression expression);
		IElement Resolve(IArrayInitializerExpression expression);
		IElement Resolve(IAssignmentExpression expression);
		IElement Resolve(IBaseReferenceExpression expression);
		IElement Resolve(IBinaryOperatorExpression expression);
		IElement Resolve(ICheckedExpression expression);
		IElement Resolve(IConditionalExpression expression);
		IElement Resolve(IConditionalTypeCast expression);
		IElement Resolve(IDefaultValueExpression expression);
		IElement Resolve(IGetXmlNamespaceOperator expression);
		IElement Resolve(IIndexerExpression expression);
		IElement Resolve(IIsNotExpression expression);
		IElement Resolve(ILambdaExpression expression);
		IElement Resolve(ILogicalInversionExpression expression);
		IElement Resolve(ILogicalOperationExpression expression);
		IElement Resolve(IMemberAccessExpression expression);
		IElement Resolve(IMemberInitializerExpression expression);
		IElement Resolve(IMethodCallExpression expression);
		IElement Resolve(IMethodReferenceExpression expression);
		IElement Resolve(IObjectCreationExpression expression);
		IElement Resolve(IParenthesizedExpression expression);
		IElement Resolve(IPrimitiveExpression expression);
		IElement Resolve(IQueryExpression expression);
		IElement Resolve(IRelationalOperationExpression expression);
		IElement Resolve(ISizeOfExpression expression);
		IElement Resolve(IThisReferenceExpression expression);
		IElement Resolve(ITypeCastExpression expression);
		IElement Resolve(ITypeCheckExpression expression);
		IElement Resolve(ITypeOfExpression expression);
		IElement Resolve(ITypeOfIsExpression expression);
		IElement Resolve(ITypeReferenceExpression expression);
		IElement Resolve(IUnaryOperatorExpression expression);
		IElement Resolve(IUncheckedExpression expression);
		IElement Resolve(IXmlAttributeReferenceExpression expression);
		IElement Resolve(IXmlElementReferenceExpression expression);
		IElement Resolve(IXmlExpression expression);
		IElement Resolve(IXmlNode expression);
		void BeginResolve();
		void EndResolve();
		IElement FindFieldDeclaration(IElement element);
		IElement FindFirstDeclaration(IExpression expression);
		IElement FindFirstElementDeclaration(IElement element);
		IElement FindLocalDeclaration(IElement element);
		ITypeElement FindParentType(IElement element);
		IFieldElement FindPrototype(IBaseVariable variable);
		IFieldElement[] FindPrototypes(IBaseVariable variable);
		bool IsAttributeMemberAssignment(IExpression expression);
		bool IsDeclarationOverriden(IElement declaration, IElement target);
		bool IsTypeReference(IElement type, IElement start);
		/// <summary>
		/// Returns a non-generic ArrayList, while ResolveFirst with the same parameters returns a
		/// single IElement.
		/// </summary>
		System.Collections.ArrayList Resolve(IElement start, string fullName);
		IElement Resolve(IElement start, PrimitiveType type);
		IElement Resolve(IElementReferenceExpression expression);
		ITypeElement[] ResolveBaseTypes(ITypeElement type);
		IElement ResolveElementType(IElement element);
		IElement ResolveExpression(IExpression expression);
		IElement ResolveFirst(IElement start, string fullName);
		IElement ResolveMethodGroup(IExpression expression);
		IElement ResolveNullable(ITypeReferenceExpression typeRef);
		IElement ResolveType(ITypeReferenceExpression typeRef);
		IElement ResolveType(IElement start, string typeName);
	}
	public interface IStatement : IElement
	{
	}
	public interface IStructElement : ITypeElement
	{
	}
	public interface IStructTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	public interface ISwitchStatement : IStatement
	{
	}
	public interface ITemplateParameter : ITypeParameter
	{
		IExpression DefaultValue { get; }
	}
	public interface IThisReferenceExpression : IExpression
	{
	}
	public interface IThrowStatement
	{
	}
	public interface ITryStatement
	{
	}
	/// <summary>
	/// LiteTypeCastExpression implements this: TypeReference and Target are the T and the x of
	/// "(T)x".
	/// </summary>
	public interface ITypeCastExpression : IExpression
	{
		IExpression Target { get; }
		ITypeReferenceExpression TypeReference { get; }
	}
	public interface ITypeCheckExpression : IBinaryOperatorExpression
	{
	}
	/// <summary>
	/// DescendsFrom and Is each come in six forms: the target as a full name, an ITypeElement or a
	/// System.Type, each with or without an explicit resolver. IsActivatedGeneric, IsGeneric,
	/// IsStatic and TypeParameters repeat base members, so reading them through ITypeElement is
	/// unambiguous.
	/// </summary>
	public interface ITypeElement : IMemberElement, IGenericElement
	{
		bool DescendsFrom(string fullTypeName);
		bool DescendsFrom(ITypeElement type);
		bool DescendsFrom(Type type);
		bool DescendsFrom(ISourceTreeResolver resolver, string fullTypeName);
		bool DescendsFrom(ISourceTreeResolver resolver, ITypeElement type);
		bool DescendsFrom(ISourceTreeResolver resolver, Type type);
		IMemberElement FindMember(string name);
		IMemberElement FindMember(string name, bool searchInAncestors);
		IMemberElement FindMember(string name, IElementFilter filter, bool searchInAncestors);
		IMemberElementCollection FindMembers(string name);
		IMemberElementCollection FindMembers(string name, bool searchInAncestors);
		IMemberElementCollection FindMembers(string name, IElementFilter filter, bool searchInAncestors);
		ITypeElement[] GetBaseTypes();
		ITypeElement[] GetBaseTypes(ISourceTreeResolver resolver);
		bool Is(string fullTypeName);
		bool Is(ITypeElement type);
		bool Is(Type type);
		bool Is(ISourceTreeResolver resolver, string fullTypeName);
		bool Is(ISourceTreeResolver resolver, ITypeElement type);
		bool Is(ISourceTreeResolver resolver, Type type);
		bool IsActivatedGeneric { get; }
		bool IsGeneric { get; }
		bool IsStatic { get; }
		bool IsTypeParameter { get; }
		IMemberElementCollection Members { get; }
		ITypeReferenceExpression PrimaryAncestor { get; }
		ITypeReferenceExpressionCollection SecondaryAncestors { get; }
		ITypeParameterCollection TypeParameters { get; }
	}
	public interface ITypeElementCollection : ICollection
	{
		ITypeElement this[int index] { get; }
		int IndexOf(ITypeElement t);
	}
	public interface ITypeOfExpression : IExpression
	{
	}
	public interface ITypeOfIsExpression : ITypeCheckExpression
	{
	}
	/// <summary>
	/// LiteTemplateParameterElement implements this contract.
	/// </summary>
	public interface ITypeParameter : IElement
	{
		ITypeReferenceExpression ActivatedType { get; }
		ITypeParameterConstraintCollection Constraints { get; }
		bool IsActivated { get; }
	}
	public interface ITypeParameterCollection : ICollection
	{
		ITypeParameter this[int index] { get; }
		/// <summary>
		/// Find looks a type parameter up by name, in addition to the positional indexer.
		/// </summary>
		ITypeParameter Find(string name);
		int IndexOf(ITypeParameter t);
		int Count { get; }
	}
	public interface ITypeParameterConstraint : IElement
	{
	}
	public interface ITypeParameterConstraintCollection : ICollection
	{
		ITypeParameterConstraint this[int index] { get; }
		int IndexOf(ITypeParameterConstraint t);
		int Count { get; }
	}
	public interface ITypeParameterModifier : IElement
	{
		void SetActivatedType(ITypeReferenceExpression type);
	}
	public interface ITypeReferenceExpression : IExpression
	{
		ITypeReferenceExpression GetElementType();
		/// <summary>
		/// Redeclares Resolve from IExpression with the same signature, so one implementation
		/// serves both.
		/// </summary>
		IElement Resolve(ISourceTreeResolver resolver);
		bool UsesTypeParameters(IGenericElement generic);
		ITypeReferenceExpression BaseType { get; }
		string FullSignature { get; }
		bool HasElementType { get; }
		bool IsArrayType { get; }
		bool IsConst { get; }
		bool IsGeneric { get; }
		bool IsManaged { get; }
		bool IsNullable { get; }
		bool IsPointerType { get; }
		bool IsVolatile { get; }
		int Rank { get; }
		IExpression Source { get; }
		ITypeReferenceExpressionCollection TypeArguments { get; }
		int TypeArity { get; }
		TypeReferenceType TypeReferenceType { get; }
	}
	public partial interface ITypeReferenceExpressionCollection : ICollection
	{
		ITypeReferenceExpression this[int index] { get; }
		int IndexOf(ITypeReferenceExpression t);
		int Count { get; }
	}
	public interface ITypeReferenceExpressionModifier : IExpression
	{
	}
	public interface ITypedElementReferenceExpression : IElementReferenceExpression
	{
	}
	public interface IUnaryDecrementExpression : IUnaryOperatorExpression
	{
	}
	public interface IUnaryIncrementExpression : IUnaryOperatorExpression
	{
	}
	public interface IUnaryOperatorExpression : IExpression
	{
		IExpression Expression { get; }
		UnaryOperatorType UnaryOperator { get; }
	}
	public interface IUncheckedExpression : IExpression
	{
		IExpression Expression { get; }
	}
	public interface IUnionElement : IClassElement
	{
	}
	public interface IUsingDeclarationStatement : IStatement
	{
		INamespaceReference NamespaceReference { get; }
	}
	public interface IUsingStatement
	{
	}
	public interface IValueClassElement : IClassElement
	{
	}
	public interface IValueStructElement : IStructElement
	{
	}
	/// <summary>
	/// LiteVariableDeclarationStatement implements this. Expression is null for a plain declaration
	/// and the initializer for LiteInitializedVariableStatement, and IterationExpression is
	/// implemented explicitly alongside a settable public property.
	/// </summary>
	public interface IVariableDeclarationStatement : IElement, IHasType
	{
		IExpression Expression { get; }
		bool HasIterationExpression { get; }
		bool IsConst { get; }
		bool IsFixedSizeBuffer { get; }
		bool IsImplicit { get; }
		bool IsReturnedValue { get; }
		IExpression IterationExpression { get; }
	}
	public interface IVariableDeclarationStatementCollection : ICollection
	{
		IVariableDeclarationStatement this[int index] { get; }
		int Count { get; }
	}
	public interface IWhileStatement
	{
	}
	public interface IWithParameters : IElement
	{
		IParameterElementCollection Parameters { get; }
	}
	/// <summary>
	/// Single-member extension of IElement. Contracts such as IElementReferenceExpression and
	/// IMethodReferenceExpression list it among their bases and redeclare Source.
	/// </summary>
	public interface IWithSource : IElement
	{
		IExpression Source { get; }
	}
	public interface IWithStatement : IStatement
	{
		IExpression Expression { get; }
	}
	public interface IXmlAnyContentSpec : IXmlBaseContentSpec
	{
	}
	public interface IXmlAttribute : IXmlNode
	{
	}
	public interface IXmlAttributeDeclaration : IBaseXmlNode
	{
	}
	public interface IXmlAttributeDeclarationCollection : ICollection
	{
		IXmlAttributeDeclaration this[int index] { get; }
		int IndexOf(IXmlAttributeDeclaration e);
	}
	public interface IXmlAttributeListDeclaration : IBaseXmlNode
	{
	}
	public interface IXmlAttributeReferenceExpression : IElement
	{
	}
	public interface IXmlBaseContentSpec : IBaseXmlNode
	{
	}
	public interface IXmlCharReference : IBaseXmlNode
	{
	}
	public interface IXmlCharacterData : IBaseXmlNode
	{
	}
	public interface IXmlChildrenContentSpec : IXmlBaseContentSpec
	{
	}
	public interface IXmlChoiceContentParticle : IXmlSequencedContentParticle
	{
	}
	public interface IXmlContentParticle : IBaseXmlNode
	{
	}
	public interface IXmlContentParticleCollection : ICollection
	{
		IXmlContentParticle this[int index] { get; }
		int IndexOf(IXmlContentParticle e);
	}
	public interface IXmlElement : IXmlNode
	{
	}
	public interface IXmlElementReferenceExpression : IElement
	{
	}
	public interface IXmlEmptyContentSpec : IXmlBaseContentSpec
	{
	}
	public interface IXmlExpression : IElement
	{
	}
	public interface IXmlMixedContentSpec : IXmlBaseContentSpec
	{
	}
	public interface IXmlName : IBaseXmlNode
	{
	}
	public interface IXmlNamedContentParticle : IBaseXmlNode
	{
	}
	public interface IXmlNamespaceReference : INamespaceReference
	{
	}
	/// <summary>
	/// Root of the XML node contracts: IXmlElement, IXmlAttribute and IBaseXmlNode derive from it,
	/// and the content-spec, particle, name and declaration contracts derive from IBaseXmlNode.
	/// </summary>
	public interface IXmlNode : IElement
	{
	}
	public interface IXmlSequenceContentParticle : IXmlSequencedContentParticle
	{
	}
	public interface IXmlSequencedContentParticle : IXmlContentParticle
	{
	}
	public interface IYieldBreakStatement
	{
	}
	public interface IYieldReturnStatement
	{
	}
	public interface IYieldStatement : IFlowBreakStatement
	{
	}
	/// <summary>
	/// The query clause contracts from here on are all expressions with no members of their own.
	/// </summary>
	public interface IAggregateExpression : IExpression
	{
	}
	public interface IFromExpression : IExpression
	{
	}
	public interface IGroupByExpression : IExpression
	{
	}
	public interface IIntoExpression : IExpression
	{
	}
	public interface IJoinIntoExpression : IExpression
	{
	}
	public interface ILetExpression : IExpression
	{
	}
	public interface IOrderByExpression : IExpression
	{
	}
	public interface IOrderingExpression : IExpression
	{
	}
	public interface IReDimExpression : IExpression
	{
	}
	public interface ISelectExpression : IExpression
	{
	}
	public interface IWhereExpression : IExpression
	{
	}
}
