/*
 * Resolves declarations and element types for the source tree resolver: qualified member access,
 * implicit `var` locals, lambda parameters, query range variables, prototypes and base types.
 * `FindDeclarationForQualifiedExpression` calls `FindQualifiedExpressionDeclaration`, which
 * resolves the qualifier and then looks the member name up inside it, with `_ActiveProject`
 * temporarily switched to the expression's project. `ResolveElementTypeInternal` guards
 * `DoResolveElementType` with a resolving cache. That method falls through
 * `ResolveElementTypeDeclaration`'s chain of strategies, ending with implicit-type inference
 * memoized in `_ImplicitElements`. Base types are built per type by `ResolveBaseTypesInternal`,
 * cached under a lock, and walked transitively with Hashtables that record visited types so cyclic
 * hierarchies terminate.
 */
#region usings
using System;
using System.Threading;
using System.Collections;
using EnvDTE;
using DevExpress;
using System.IO;
using DevExpress.SolriNex.Common;
#endregion

namespace DevExpress.SolriNex.StructuralParser { 

	public partial class SourceTreeResolver : ISourceTreeResolver {
 
		/// <summary>
		/// Runs under a lock on this resolver. The expression's project becomes the active project
		/// for the whole lookup. Only `IWithSource` expressions are handled; any other expression
		/// falls through to the empty result. `sourceType` is left null unless the qualifier itself
		/// resolves.
		/// </summary>
		private IElementCollection FindQualifiedExpressionDeclaration(IExpression expression, out IElement sourceType) {
			lock(this) {
				sourceType = null;
				IElementCollection result = new IElementCollection();
				if(expression == null)
					return result;
				// Keeps the previous weak reference so the finally block restores it on every exit
				// path, including the early returns below.
				WeakReference oldProject = _ActiveProject;
				IProjectElement project = expression.Project;
				if(project != null) {
					_ActiveProject = new WeakReference(project);
				}
				try {
					if(expression is IWithSource) {
						IExpression currentSource = ((IWithSource)expression).Source;
						// An expression with no qualifier gets an ordinary unqualified declaration
						// lookup.
						if(currentSource == null)
							return FindDeclaration(expression);
 
						IQualifiedAliasExpression aliasExpression = currentSource as IQualifiedAliasExpression;
						// A global alias qualifier bypasses scope lookup entirely: the signature
						// is found by full name and the result holds at most one element.
						if(aliasExpression != null && aliasExpression.IsGlobal) {
							string signature = LiteModelUtils.GetSignaturePart(expression); 
							IElement element = FindElementByFullName(expression, signature);
							IElementCollection fromGlobalScopeResult = new IElementCollection();
							if(element == null)
								return fromGlobalScopeResult;
							fromGlobalScopeResult.Add(element);

							return fromGlobalScopeResult;
						}

						IReferenceExpression referenceExpression = expression as IReferenceExpression;
						// When the reference carries a name qualifier, that qualifier replaces
						// `Source` as the part to resolve.
						if(referenceExpression != null && referenceExpression.NameQualifier != null) {
							currentSource = referenceExpression.NameQualifier;
						}

						IReferenceExpression rCurrentSource = currentSource as IReferenceExpression;
						// Same full-name shortcut as the global alias branch, but for a qualifier
						// that is a global reference expression.
						if(SourceModelUtils.IsGlobalReferenceExpression(rCurrentSource)) {
							string signature = LiteModelUtils.GetSignaturePart(expression); 
							IElement globalElement = FindElementByFullName(expression, signature);
							IElementCollection fromScopeResult = new IElementCollection();
							if(globalElement == null)
								return fromScopeResult;
							fromScopeResult.Add(globalElement);
							return fromScopeResult;
						}

						// For `IsMulOperator` references, declarations are searched by the
						// signature part directly, without resolving the qualifier first.
						if(referenceExpression != null && referenceExpression.IsMulOperator) {
							string filter = LiteModelUtils.GetSignaturePart(expression);
							return FindDeclarations(expression, expression, filter, false);
						}

						// From here the qualifier is resolved. Its declaration is reported as
						// `sourceType` even when the member lookup later finds nothing.
						IElement sourceDeclaration = ResolveSource(currentSource);
						if(sourceDeclaration == null)
							return result;
						sourceType = sourceDeclaration;
						IElement baseTypeDeclaration = null;
						// For a complex pointer, members are looked up in the resolved element
						// type of the pointer reference rather than in the pointer itself.
						if(IsComplexPointer(sourceDeclaration)) {
							ITypeReferenceExpression baseTypeRef = ((ITypeReferenceExpression)sourceDeclaration).GetElementType();
							if(baseTypeRef != null) {
								baseTypeDeclaration = ResolveType(baseTypeRef);
							}
						}

						if(baseTypeDeclaration != null) {
							result.Add(baseTypeDeclaration);
						}
						else {
							// If the qualifier maps to the system array type, members are searched
							// there. Otherwise, if the whole expression resolves to the array
							// type, that is returned directly without a member lookup. Failing
							// both, the qualifier's own declaration is the search context.
							IElement arrayDeclaration = ResolveSystemArrayType(sourceDeclaration as IExpression);
							if(arrayDeclaration != null)
								result.Add(arrayDeclaration);
							else if(sourceDeclaration != null) {
								arrayDeclaration = ResolveSystemArrayType(expression);
								if(arrayDeclaration != null) {
									result.Add(arrayDeclaration);
									return result;
								}
								result.Add(sourceDeclaration);
							}
						}
						if(result.Count == 0)
							return result;
						// The member's simple name is searched within the collected context
						// declarations.
						string signaturePart = GetSimpleName(expression);
						return FindDeclarationsInContext(result, expression, signaturePart);
					}
				}
				finally {
					_ActiveProject = oldProject;
				}
				return result;
			}
		}
		/// <summary>
		/// Never returns null. When qualified lookup yields nothing and the reference has clean
		/// references, its full signature is looked up as a whole name. That element is kept only
		/// if it is a type or namespace.
		/// </summary>
		private IElementCollection FindDeclarationForQualifiedExpression(IExpression expression, out IElement sourceType) {
			IElementCollection result = FindQualifiedExpressionDeclaration(expression, out sourceType);
			if(result != null && result.Count > 0)
				return result;
			result = new IElementCollection();
			if(expression is IReferenceExpression && QualifiedExpressionHelper.HasCleanReferences(expression)) {
				IReferenceExpression reference          = (IReferenceExpression)expression;
				string               fullSignature      = reference.FullSignature;
				IElement             cleanReferenceElem = FindElementByFullName(expression, fullSignature);
				if(cleanReferenceElem != null && ElementFilters.IsTypeOrNamespace(cleanReferenceElem)) {
					result.Add(cleanReferenceElem);
				}
			}
			return result;
		}
		/// <summary>
		/// The type's own indexers are checked before inherited ones, so a declaration in the type
		/// itself wins. Null type or arguments give null.
		/// </summary>
		private IElement FindIndexer(ITypeElement type, IExpressionCollection arguments) {
			if(type == null || arguments == null)
				return null;
			IElement currentResult = FindIndexerInCurrentType(type, arguments);
			if(currentResult != null)
				return currentResult;
			currentResult = FindIndexerInHierarchy(type, arguments);
			if(currentResult != null)
				return currentResult;
			return null;
		}
		/// <summary>
		/// Returns the first member whose resolved element type is the same object reference as
		/// `type`. Equality is by reference, not by name. A null `type` gives null.
		/// </summary>
		private IElement FindMemberByReturnType(IElementCollection members, IElement type) {
			if(type == null)
				return null;
			for(int i = members.Count, j = 0; j < i; j++) {
				IElement memberType = ResolveElementTypeInternal(members[j]);
				if(memberType == type)
					return members[j];
			}
			return null;
		}
		/// <summary>
		/// Maps the file to its disk file through its project, then reads the cached lite elements
		/// from the project's source model file tables. A missing link at any step gives null.
		/// </summary>
		private IElementCollection GetFileRootLiteElements(ISourceFile file) {
			if(file == null)
				return null;
			IProjectElement project = file.Project;
			if(project == null)
				return null;
			file = project.FindDiskFile(file);
			if(file == null)
				return null;
			ProjectSourceModelCache sourceModelCache = project.SourceModel;
			if(sourceModelCache == null || sourceModelCache.FileTables == null)
				return null;
			FileReferencesCache fileCache = sourceModelCache.FileTables[file] as FileReferencesCache;
			if(fileCache == null)
				return null;
			return fileCache.LiteElements;
		}

		/// <summary>
		/// Follows the same cache chain as `GetFileRootLiteElements`. The one difference: a file
		/// with no project is searched through its own `Children`.
		/// </summary>
		private IMemberElement[] FindPrototypesInFile(ISourceFile file, IMemberElement member) {
			if(file == null || member == null)
				return null;
			IProjectElement project = file.Project;
			if(project == null)
				return FindPrototypes(file.Children, member);
			file = project.FindDiskFile(file);
			if(file == null)
				return null;
			ProjectSourceModelCache sourceModelCache = project.SourceModel;
			if(sourceModelCache == null || sourceModelCache.FileTables == null)
				return null;
			FileReferencesCache fileCache = sourceModelCache.FileTables[file] as FileReferencesCache;
			if(fileCache == null)
				return null;
			return FindPrototypes(fileCache.LiteElements, member);
		}
		
		/// <summary>
		/// Members from extern blocks are appended before root-level members, so results keep that
		/// order.
		/// </summary>
		private void CollectPrototypeMembers(IElementCollection members, IElementCollection children, string signature) {
			CollectPrototypeMembersFromExterns(members, children, signature);
			CollectRootPrototypeMembers(members, children, signature);
		}
		
		private void CollectPrototypeMembersFromExterns(IElementCollection members, IElementCollection children, string signature) {
			ElementFilterBase filter = new ElementTypeFilter(LanguageElementType.Extern);
			// Only elements of type `Extern` are kept; the signature is then searched among each
			// one's children.
			IElementCollection externs = filter.Apply(children);
			if(externs == null)
				return;
			for(int i = externs.Count, j = 0; j < i; j++) {
				IElement ext = externs[j];
				IElementCollection set = LiteModelUtils.FindElements(ext.Children, signature);
				if(set != null && set.Count > 0)
					members.AddRange(set);
			}
		}

		private void CollectRootPrototypeMembers(IElementCollection members, IElementCollection children, string signature) {
			IElementCollection set = LiteModelUtils.FindElements(children, signature);
			if(set != null && set.Count > 0)
				members.AddRange(set);
		}
		
		/// <summary>
		/// Gathers elements matching the member's signature part and keeps only functions and
		/// properties. `FindMatchingMembers` then picks those that match `member`. Returns null
		/// rather than an empty array when nothing is found.
		/// </summary>
		private IMemberElement[] FindPrototypes(IElementCollection children, IMemberElement member) {
			if(children == null || children.Count == 0 || member == null)
				return null;
			string signature = LiteModelUtils.GetSignaturePart(member);
			IElementCollection members = new IElementCollection();
			CollectPrototypeMembers(members, children, signature);
			if(members.Count == 0)
				return null;
			System.Predicate<IElement> predicate = 
				delegate (IElement element) { return LiteModelUtils.IsFunctionOrProperty(element); };
			PredicateElementFilter prototypesFilter = new PredicateElementFilter(predicate);
			members = prototypesFilter.Apply(members);
			IElementCollection prototypes = FindMatchingMembers(members, member);
			if(prototypes == null)
				return null;
			return (IMemberElement[])prototypes.ToArray(typeof(IMemberElement));
		}

		/// <summary>
		/// Searches only the member's nearest enclosing namespace; for the outward walk, see
		/// `FindPrototypesInParentNamespaces`.
		/// </summary>
		private IMemberElement[] FindPrototypesInCurrentNamespace(IMemberElement member) {
			if(member == null)
				return null;
			INamespaceElement parentNamespace = GetParentNamespace(member);
			if(parentNamespace == null)
				return null;
			return FindPrototypes(parentNamespace.Children, member);
		}

		/// <summary>
		/// Walks outward from the nearest namespace and returns the first non-empty set, so a match
		/// in an inner namespace hides any in outer ones.
		/// </summary>
		private IMemberElement[] FindPrototypesInParentNamespaces(IMemberElement member) {
			if(member == null)
				return null;
			INamespaceElement parentNamespace = GetParentNamespace(member);
			while(parentNamespace != null) {
				IMemberElement[] prototypes = FindPrototypes(parentNamespace.Children, member);
				if(prototypes != null && prototypes.Length > 0)
					return prototypes;
				parentNamespace = GetParentNamespace(parentNamespace);
			}
			return null;
		}

		/// <summary>
		/// Without a project, only the member's first file is searched, which may return null. With
		/// a project, files are filtered by the member's name and all matches are concatenated.
		/// That path returns an empty array, not null, when none match.
		/// </summary>
		private IMemberElement[] FindPrototypesInDefaultNamespace(IMemberElement member) {
			if(member == null)
				return null;
			IProjectElement project = GetProject(member);
			if(project == null)
				return FindPrototypesInFile(member.FirstFile, member);
			IElementCollection retVal = new IElementCollection();
			FilteredSourceFile[] fileSet = project.FilterDiskFiles(member.Name);
			if(fileSet != null && fileSet.Length > 0) {
				foreach(FilteredSourceFile filteredSourceFile in fileSet) {
					ISourceFile file = filteredSourceFile.File;
					IMemberElement[] prototypes = FindPrototypesInFile(file, member);
					if(prototypes != null && prototypes.Length > 0)
						retVal.AddRange(prototypes);
				}
			}
			return (IMemberElement[])retVal.ToArray(typeof(IMemberElement));
		}
		
		/// <summary>
		/// The flag is set on a clone so the shared resolved element is never changed. The clone is
		/// re-parented to the original's parent. A null `liteElement` is returned as null.
		/// </summary>
		private IElement AddFlagsIfNeeded(IElement liteElement, IElement languageElement)
		{
			LiteMemberElement member = liteElement as LiteMemberElement;
			// Resolved element is not a member
			if(member == null)
				return liteElement;
			Member externalMember = languageElement as Member;
			// Element associated with source element is not a member
			if(externalMember == null)
				return liteElement;
			LanguageElementType elementType = externalMember.ElementType;
			// Only const, volatile and const-volatile source members need flags; every other
			// member type returns the lite element unchanged.
			if(elementType != LanguageElementType.ConstVolatile && elementType != LanguageElementType.Const && elementType != LanguageElementType.Volatile)
				return liteElement;
			LiteMemberElement memberClone = member.Clone() as LiteMemberElement;
			if(memberClone == null)
				return liteElement;
			switch(elementType) {
				case LanguageElementType.Const:
					memberClone.IsConst = true;
					break;
				case LanguageElementType.Volatile:
					memberClone.IsVolatile = true;
					break;
				case LanguageElementType.ConstVolatile:
					memberClone.IsConstVolatile = true;
					break;
			}
			IElement parent = liteElement.Parent;
			if(parent != null) {
				memberClone.SetParent(parent);
			}
			return memberClone;
		}
 
		/// <summary>
		/// Fallback order: an enum element resolves to its parent enum. A reference that has its
		/// own element type (such as an array or pointer) is returned as is. Then come the resolved
		/// reference, a lookup by simple type name, implicit-type inference, and finally typedef
		/// resolution. Results from the resolution strategies pass through `AddFlagsIfNeeded`.
		/// </summary>
		private IElement ResolveElementTypeDeclaration(IElement element) {
			if(element == null)
				return null;
			if(element is IEnumElement)
				return element.Parent;
			ITypeReferenceExpression elementType = LiteModelUtils.GetElementType(element);
			if(elementType != null && elementType.HasElementType)
				return elementType;
			IElement declaration = null;
			// A generic reference returns whatever `ResolveExpression` gives, even null, so the
			// name-based and implicit fallbacks are skipped for generics.
			if(elementType != null && elementType.IsGeneric) {
				declaration = ResolveExpression(elementType);
				declaration = AddFlagsIfNeeded(declaration, element);
				return declaration;
			}
			IElement resolvePoint = element;
			// When a type reference exists, the name lookup starts from that reference's resolve
			// point instead of from the element itself.
			if(elementType != null)
				resolvePoint = GetResolvePoint(elementType);
			if(elementType != null)
				declaration = ResolveExpression(elementType);
			if(declaration != null) {
				declaration = AddFlagsIfNeeded(declaration, element);
				return declaration;
			}
			string typeName = LiteModelUtils.GetSimpleElementTypeName(element);
			declaration = ResolveType(resolvePoint, typeName);
			if(declaration != null) {
				declaration = AddFlagsIfNeeded(declaration, element);
				return declaration;
			}
			declaration = ResolveImplicitElementType(element);
			if(declaration != null) {
				declaration = AddFlagsIfNeeded(declaration, element);
				return declaration;
			}
			// `elementType` may be null here, for example for `var` locals; `ResolveTypeDefType`
			// then returns null.
			declaration = ResolveTypeDefType(elementType);
			declaration = AddFlagsIfNeeded(declaration, element);
			return declaration;
		}

		/// <summary>
		/// Memoizes per element in `_ImplicitElements`, null results included, so a failed
		/// inference is not recomputed. Strategies are tried in order: `var` local, then implicitly
		/// typed lambda parameter, then query identifier.
		/// </summary>
		private IElement ResolveImplicitElementType(IElement element) {
			lock(this) {
				if(element == null)
					return null;
				if(_ImplicitElements != null && _ImplicitElements.ContainsKey(element))
					return _ImplicitElements[element] as IElement;
				IElement declaration = ResolveImplicitVariableType(element);
				if(declaration == null)
				  declaration = ResolveImplicitLambdaParameterType(element);
				if(declaration == null)
					declaration = ResolveQueryIdent(element);
 				// The lock is still held, so the `ContainsKey` check and this `Add` run as one
 				// step for other threads.
 				if(_ImplicitElements != null)
  				_ImplicitElements.Add(element, declaration);
				return declaration;
			}
		}

		/// <summary>
		/// Applies only to locals with an iteration expression, as in a foreach variable. The
		/// collection expression is resolved first and then its element type is taken.
		/// </summary>
		private IElement ResolveImplicitVariableTypeInsideForEach(IVariableDeclarationStatement local) {
			if(local == null)
				return null;
			if(!local.HasIterationExpression)
				return null;
			IExpression iteration = local.IterationExpression;
			if(iteration == null)
				return null;
			IElement resolvedIteration = ResolveExpression(iteration);
			if(resolvedIteration == null)
				return null;
			return ResolveIterationElementType(resolvedIteration);
		}

		/// <summary>
		/// A type reference yields its resolved `BaseType`, so an array reference like `int[]`
		/// gives `int`. An array type element yields its `BaseType`. A type element is tried first
		/// through the generic collection interfaces, then through the `GetEnumerator`/`Current`
		/// pattern. Any other element kind gives null.
		/// </summary>
		private IElement ResolveIterationElementType(IElement element)
		{
			if(element == null)
				return null;
			ITypeReferenceExpression reference = element as ITypeReferenceExpression;
			if(reference != null) {
				ITypeReferenceExpression baseReference = reference.BaseType;
				if(baseReference == null)
					return null;
				return ResolveExpression(baseReference);
			}
			IArrayTypeElement arrayType = element as IArrayTypeElement;
			if(arrayType != null)
				return arrayType.BaseType;
			ITypeElement type = element as ITypeElement;
			if(type == null)
				return null;
			IElement declarationByInterface = ResolveIterationElementTypeFromInterface(type);
			if(declarationByInterface != null)
				return declarationByInterface;
			return ResolveIterationElementTypeFromEnumerator(type);
		}

		/// <summary>
		/// Case-insensitive full-name match against the three generic collection interfaces,
		/// including the `` `1 `` arity suffix.
		/// </summary>
		private bool IsArrayInterface(ITypeElement type) {
			if(type == null)
				return false;
			string name = type.FullName;
			return
				string.Compare(name, "system.collections.generic.IList`1",       true) == 0 ||
				string.Compare(name, "system.collections.generic.ICollection`1", true) == 0 || 
				string.Compare(name, "system.collections.generic.IEnumerable`1", true) == 0;
		}

		private IElement ResolveIterationElementTypeFromInterface(ITypeElement type) {
			Hashtable typesHash = new Hashtable();
			return ResolveIterationElementTypeFromInterface(typesHash, type);
		}

		/// <summary>
		/// Depth-first search through the resolved base types. A matching interface is answered
		/// before it is recorded. Every other type is added to `typesHash` first, so a revisit
		/// returns null and cycles terminate.
		/// </summary>
		private IElement ResolveIterationElementTypeFromInterface(Hashtable typesHash, ITypeElement type) {
			if(type == null)
				return null;
			if(typesHash.ContainsKey(type))
				return null;
			if(IsArrayInterface(type))
				return ResolveIterationElementTypeFromArrayInterface(type);							
			typesHash.Add(type, type);
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if(baseTypes == null)
				return null;
			for(int i = baseTypes.Length, j = 0; j < i; j++) {
				ITypeElement currentType = baseTypes[j];
				IElement declarationByInterface = ResolveIterationElementTypeFromInterface(typesHash, currentType);
				if(declarationByInterface != null)
					return declarationByInterface;
			}
			return null;
		}

		/// <summary>
		/// Uses the activated type of the first type parameter; for `IEnumerable` activated with
		/// `string`, the result is the `string` declaration.
		/// </summary>
		private IElement ResolveIterationElementTypeFromArrayInterface(ITypeElement type) {
			if(type == null)
				return null;
			ITypeParameterCollection typeParameters = type.TypeParameters;
			if(typeParameters == null || typeParameters.Count == 0)
				return null;
			ITypeParameter typeParameter = typeParameters[0];
			ITypeReferenceExpression typeArgument = typeParameter.ActivatedType;
			return ResolveType(typeArgument);
		}

		/// <summary>
		/// Follows the foreach pattern: a public parameterless `GetEnumerator`, its return type,
		/// then the type of that type's `Current` property.
		/// </summary>
		private IElement ResolveIterationElementTypeFromEnumerator(ITypeElement type) {
			if(type == null)
				return null;
			IMethodElement getEnumerator = type.FindMember("GetEnumerator", ElementFilters.PublicParameterLessMethod, true) as IMethodElement;
			if(getEnumerator == null)
				return null;
			ITypeElement enumeratorType = ResolveElementType(getEnumerator) as ITypeElement;
			if(enumeratorType == null)
				return null;
			IPropertyElement currentProperty = enumeratorType.FindMember("Current", ElementFilters.Property, true) as IPropertyElement;
			if(currentProperty == null)
				return null;
			return ResolveElementType(currentProperty);
		}

		/// <summary>
		/// A foreach variable is tried first. Otherwise the type comes from the initializer
		/// expression, as in `var x = expr`. A local with neither yields null.
		/// </summary>
		private IElement ResolveImplicitVariableType(IElement element) {
			if(element == null)
				return null;
			IVariableDeclarationStatement local = element as IVariableDeclarationStatement;
			if(local == null)
				return null;
			IElement resultByEnumerator = ResolveImplicitVariableTypeInsideForEach(local);
			if(resultByEnumerator != null)
				return resultByEnumerator;
			IExpression localInitialization = local.Expression;
			if(localInitialization != null)
				return ResolveExpression(localInitialization);
			return null;
		}
  
		/// <summary>
		/// Applies only to lambda parameters with no declared type whose parent is the anonymous
		/// method expression. The lambda is inferred as a whole and the parameter's type is read
		/// from the `LambdaParameters` table by the parameter's name.
		/// </summary>
		private IElement ResolveImplicitLambdaParameterType(IElement element)
		{
			if(element == null)
				return null;
			ILambdaImplicitlyTypedParam implicitParameter = element as ILambdaImplicitlyTypedParam;
			if(implicitParameter == null)
				return null;
			IAnonymousMethodExpression lambda = implicitParameter.Parent as IAnonymousMethodExpression;
			if(lambda == null)
				return null;
			if(implicitParameter.Type != null)
				return null;
			LambdaInferenceResult inferenceResult = ResolveLambdaExpression(lambda);
			if(inferenceResult == null)
				return null;
			Hashtable table = inferenceResult.LambdaParameters;
			if(table == null)
				return null;
			ITypeReferenceExpression parameterType = table[implicitParameter.Name] as ITypeReferenceExpression;
			return ResolveType(parameterType);
		}

		/// <summary>
		/// For a range variable directly under an in-expression, such as `x` in `from x in source`,
		/// resolves `source` and returns its iteration element type.
		/// </summary>
		private IElement ResolveQueryIdent(IElement element)
		{
			if(element == null)
				return null;
			IQueryIdent queryIdentifier = element as IQueryIdent;
			if(queryIdentifier == null)
				return null;
			IInExpression inExpression = queryIdentifier.Parent as IInExpression;
			if(inExpression == null)
				return null;
			IExpression sourceExpression = inExpression.Expression;
			if(sourceExpression == null)
				return null;
			IElement sourceType = ResolveExpression(sourceExpression);
			if(sourceType == null)
				return null;
			return ResolveIterationElementType(sourceType);
		}

		/// <summary>
		/// Resolves the reference's first declaration; only a field marked `IsTypeDef` yields a
		/// result, namely that field's element type.
		/// </summary>
		private IElement ResolveTypeDefType(IElement type) {
			if(type == null)
				return null;
			IExpression expression = type as IExpression;
			if(expression == null)
				return null;
			IElement typeElement = FindFirstDeclaration(expression);
			if(typeElement == null)
				return null;
			IFieldElement field = typeElement as IFieldElement;
			if(field == null)
				return null;
			if(!field.IsTypeDef)
				return null;
			return ResolveElementType(field);
		}

		/// <summary>
		/// Complex pointers, arrays and nullables are their own type. Constructors and destructors
		/// resolve to their parent type. A declaration equal to the element itself yields null, so
		/// an element is never reported as its own type.
		/// </summary>
		private IElement DoResolveElementType(IElement element) {
			if(IsComplexPointer(element) || IsArray(element) || IsNullable(element))
				return element;
			IMethodElement method  = element as IMethodElement;
			if(method != null) {
				if(method.IsConstructor || method.IsDestructor)
					return method.ParentType;
			}
			IElement typeDeclaration = ResolveElementTypeDeclaration(element);
			if(typeDeclaration == null)
				return null;
			if(typeDeclaration == element)
				return null;
			typeDeclaration = ResolveFixedSizeBuffer(element, typeDeclaration);
			// A resolved field here is a typedef, so resolution recurses until a non-field type is
			// reached.
			if(typeDeclaration is IFieldElement)
				//Typedef
				return DoResolveElementType(typeDeclaration);
			return typeDeclaration;
		}
		/// <summary>
		/// A fixed-size buffer field or local gets its type wrapped in a new type reference built
		/// by `CreateTypeReferenceExpression`. Other elements keep `type` unchanged.
		/// </summary>
		private IElement ResolveFixedSizeBuffer(IElement element, IElement type) {
			bool isFixedSizeBuffer = false;
			IFieldElement field = element as IFieldElement;
			if(field != null)
				isFixedSizeBuffer = field.IsFixedSizeBuffer;
			IVariableDeclarationStatement local = element as IVariableDeclarationStatement;
			if(local != null)
				isFixedSizeBuffer = local.IsFixedSizeBuffer;
			if(isFixedSizeBuffer)
				return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);
			return type;
		}

		/// <summary>
		/// With no resolving cache available, the type is computed directly on every call.
		/// </summary>
		private IElement ResolveElementTypeInternal(IElement element) {
			IResolvingCache resolvingCache = GetResolvingCache();
			if(resolvingCache == null)
				return DoResolveElementType(element);
			if(resolvingCache.ContainsElementType(element))
				return resolvingCache.GetElementType(element);
			IElement result = null;
			// A null placeholder is stored before resolving, so a re-entrant request for the same
			// element gets null instead of recursing forever. The finally block overwrites it with
			// the real result, which is still null if resolving throws.
			resolvingCache.AddElementType(element, result); //Mark entry to prevent recursion
			try {
				result = DoResolveElementType(element);
				return result;
			}
			finally {
				resolvingCache.AddElementType(element, result);
			}
		}
 

		/// <summary>
		/// Each of these helpers resolves a well-known framework type by full name from the context
		/// of `start`. The result is null when the name is not found or is not a type element.
		/// </summary>
		private ITypeElement ResolveSystemObject(IElement start) {
			return ResolveType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object)) as ITypeElement;
		}
		private ITypeElement ResolveSystemString(IElement start) {
			return ResolveType(start, PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.String)) as ITypeElement;
		}
		private ITypeElement ResolveSystemValueType(IElement start) {
			return ResolveType(start, "System.ValueType") as ITypeElement;
		}
		private ITypeElement ResolveSystemEnumType(IElement start) {
			return ResolveType(start, "System.Enum") as ITypeElement;
		}
		private ITypeElement ResolveSystemDelegateType(IElement start) {
			return ResolveType(start, "System.Delegate") as ITypeElement;
		}
		private ITypeElement ResolveSystemMultiCastDelegateType(IElement start) {
			return ResolveType(start, "System.MulticastDelegate") as ITypeElement;
		}
		private ITypeElement ResolveSystemXElement(IElement start) {
			return ResolveType(start, "System.Xml.Linq.XElement") as ITypeElement;
		}
		private ITypeElement ResolveSystemXDocument(IElement start) {
			return ResolveType(start, "System.Xml.Linq.XDocument") as ITypeElement;
		}
		private ITypeElement ResolveXNamespace(IElement start) {
			return ResolveType(start, "System.Xml.Linq.XNamespace") as ITypeElement;
		}
		private ITypeElement ResolveSystemNullable(IElement start) {
			return ResolveType(start, "System.Nullable`1") as ITypeElement;
		}
		/// <summary>
		/// Builds `IEnumerable&lt;XElement&gt;` by activating the generic interface with an
		/// `XElement` type reference. It needs an active element builder and both types resolved,
		/// otherwise returns null.
		/// </summary>
		private ITypeElement ResolveSystemIEnumerableOfXElement(IElement start) {
			ILanguageService languageService = ParserServices.LanguageService;
			ElementBuilder elementBuilder = languageService.GetActiveElementBuilder();
			if(elementBuilder == null)
				return null;
			ITypeElement iEnumerable = ResolveType(start, "System.Collections.Generic.IEnumerable`1") as ITypeElement;
			if(iEnumerable == null)
				return null;
			ITypeElement xElement = ResolveSystemXElement(start);
			if(xElement == null)
				return null;
			ITypeReferenceExpression xElementTypeReference = LiteModelUtils.CreateTypeReferenceExpression(xElement);
			if(xElementTypeReference == null)
				return null;
			ITypeReferenceExpressionCollection arguments = new ITypeReferenceExpressionCollectionImpl();
			arguments.Add(xElementTypeReference);
			return GenericElementActivator.ActivateGenericElementIfNeeded(iEnumerable, arguments) as ITypeElement;
		}
		/// <summary>
		/// Name comparisons in these checks follow the case sensitivity of the type's language.
		/// </summary>
		private bool IsSystemObject(ITypeElement type) {
			if(type == null)
				return false;
			string systemObject = PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object);
			return LiteModelUtils.NamesMatch(systemObject, type.FullName, IsLanguageCaseSensitive(type));
		}
		private bool IsSystemDelegate(ITypeElement type) {
			if(type == null)
				return false;
			return LiteModelUtils.NamesMatch("System.Delegate", type.FullName, IsLanguageCaseSensitive(type));
		}
		private bool IsSystemMulticastDelegate(ITypeElement type) {
			if(type == null)
				return false;
			return LiteModelUtils.NamesMatch("System.MulticastDelegate", type.FullName, IsLanguageCaseSensitive(type));
		}
 
		/// <summary>
		/// Returns the signature part of the parent reference only when `start` is that reference's
		/// qualifier; for `A.B` with `start` = `A`, the result is the part for `B`.
		/// </summary>
		private string GetParentReferenceExpressionName(IElement start) {
			if(start == null)
				return null;
			if(start.Parent == null)
				return null;
			if(!(start.Parent is IReferenceExpression))
				return null;
			IReferenceExpression parent = (IReferenceExpression)start.Parent;
			if(parent.Source == start)
				return LiteModelUtils.GetSignaturePart(parent);
			return null;
		}

		private bool IsConst(IElement element) {
			if(element == null)
				return false;
			if(element is IFieldElement)
				return ((IFieldElement)element).IsConst;
			if(element is IVariableDeclarationStatement)
				return ((IVariableDeclarationStatement)element).IsConst;
			return false;
		}

		/// <summary>
		/// True when at least one element is a static member, enum element, constant or type
		/// declaration.
		/// </summary>
		private bool ContainsTypeAccessedElement(IElementCollection elements) {
			if(elements == null)
				return false;
			for(int i = elements.Count, j = 0; j < i; j++) {
				if(LiteModelUtils.IsStaticMember(elements[j]) || LiteModelUtils.IsEnumElement(elements[j]) || IsConst(elements[j]) || LiteModelUtils.IsTypeDeclaration(elements[j]))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Collects the parent member of each implicitly typed local. A member holding several such
		/// locals appears once per local.
		/// </summary>
		private IElementCollection GetMembersFromImplicitVariables(IElementCollection elements) {
			if(elements == null)
				return null;
			IElementCollection retVal = new IElementCollection();
			for(int i = elements.Count, j = 0; j < i; j++) {
				IElement element = elements[j];
				if(elements[j] is ILocalDeclaration) {
					ILocalDeclaration localDeclaration = (ILocalDeclaration)element;
					if(localDeclaration.IsImplicit) {
						IMemberElement parentMember = localDeclaration.ParentMember;
						if(parentMember != null)
							retVal.Add(parentMember);
					}
				}
			}
			return retVal;
		}
		/// <summary>
		/// Returns null for a null or empty name, otherwise a list of zero or one element. The full
		/// name is tried at once first; failing that, the name is resolved one dot-separated part
		/// at a time.
		/// </summary>
		private ArrayList ResolveUsingFullName(IElement start, string fullName) {
			if(fullName == null || fullName == string.Empty)
				return null;
			ArrayList list = new ArrayList();
			IElement result = FindElementByFullName(start, fullName);
			if(result != null) {
				list.Add(result);
				return list;
			}
			string[] parts = fullName.Split(new char[] { '.' });
			string qualifiedName = string.Empty;
			IElement previousResult = null;
			// For `A.B.C`, each prefix (`A`, `A.B`, `A.B.C`) is first tried as a full name. A
			// prefix not found that way is searched as a member of the previous result. Any miss
			// clears the result and stops the walk.
			for(int i = 0; i < parts.Length; i++) {
				string reference = CutFullName(start, parts[i]);
				if(i == 0)
					qualifiedName = reference;
				else 
					qualifiedName = GetFullName(qualifiedName, reference);
				result = FindElementByFullName(start, qualifiedName);
				if(result != null) {
					previousResult = result;
					continue;
				}
				IElementCollection find = FindDeclarationsInContext(previousResult, start as IExpression, reference);
				if(find != null && find.Count > 0)
					previousResult = find[0];
				else {
					previousResult = null;
					break;
				}
			}
			if(previousResult != null)
				list.Add(previousResult);
			return list;
		}
		/// <summary>
		/// Searches the hierarchy for a base declaration of `target`. Visited base types are
		/// recorded so shared or cyclic bases are checked once.
		/// </summary>
		private IMemberElement GetBaseMember(ITypeElement type, IMemberElement target) {
			Hashtable types = new Hashtable();
			return GetBaseMember(types, type, target);
		}
		private IMemberElement GetBaseMember(Hashtable types, ITypeElement type, IMemberElement target) {
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			if(baseTypes == null || baseTypes.Length == 0)
				return null;
			IMemberElement baseMember = null;
			foreach(ITypeElement baseType in baseTypes) {
				if(!types.ContainsKey(baseType)) {
					types.Add(baseType, baseType);
					baseMember = FindBaseMemberDeclaration(baseType, target) as IMemberElement;
					if(baseMember != null) {
						// A base member marked `new` hides everything above it: `continue` skips
						// both the member and the deeper search through that base.
						if(baseMember.IsNew)
							continue;
						// A virtual or abstract base member is returned at once; any other match
						// is passed over and the search continues further up that base's
						// hierarchy.
						if(CheckBaseMemberVirtualModifier(baseMember))
							return baseMember;
						if(baseMember.IsAbstract)
							return baseMember;
					}
					//Next chain call
					baseMember = GetBaseMember(types, baseType, target);
					if(baseMember != null)
						return baseMember;
				}
			}
			return null;
		}
		/// <summary>
		/// True only for a type with a project, under a language that does not support implicit
		/// pointers, and which is none of the ref or value class and struct kinds.
		/// </summary>
		private bool IsNativeUnmanagedType(ITypeElement type) {
			if(type == null)
				return false;
			IProjectElement project = type.Project;
			if(project == null)
				return false;
			ILanguageService languageService = ParserServices.LanguageService;
			if(languageService == null)
				return false;
			if(languageService.SupportsImplicitPointers())
				return false;
			return !(type is IRefClassElement) && !(type is IRefStructElement) && !(type is IValueClassElement) && !(type is IValueStructElement);
		}
		/// <summary>
		/// Direct base types only. None for null or the root object type. Enums get `System.Enum`.
		/// Delegates get `System.MulticastDelegate`, and the multicast delegate type itself gets
		/// `System.Delegate`. Other types get their primary ancestor plus the resolved secondary
		/// ancestors that are type elements.
		/// </summary>
		private ITypeElement[] ResolveBaseTypesInternal(ITypeElement type) {
			if(type == null)
				return new ITypeElement[0];
			if(IsSystemObject(type))
				return new ITypeElement[0];
			ArrayList result = new ArrayList();
			if(type is IEnumerationElement) {
				//enum base type is "System.Enum"
				ITypeElement enumType = ResolveSystemEnumType(type);
				if(enumType != null) {
					result.Add(enumType);
				}
				return (ITypeElement[])result.ToArray(typeof(ITypeElement));
			}
			if(type is IDelegateElement && !IsSystemDelegate(type)) {
				ITypeElement delegateType = null;
				if(IsSystemMulticastDelegate(type)) 
					delegateType = ResolveSystemDelegateType(type);
				else
					delegateType = ResolveSystemMultiCastDelegateType(type);
				if(delegateType != null) {
					result.Add(delegateType);
				}
				return (ITypeElement[])result.ToArray(typeof(ITypeElement));
			}
			ITypeReferenceExpression baseTypeReference = type.PrimaryAncestor;
			if(baseTypeReference != null) {
				ITypeElement baseType = ResolveType(baseTypeReference) as ITypeElement;
				if(baseType != null) {
					result.Add(baseType);
				}
			}
			ArrayList implementedInterList = ResolveBaseTypesList(type, type.SecondaryAncestors);
			if(implementedInterList != null && implementedInterList.Count > 0) {
				foreach(IElement elem in implementedInterList) {
					if(elem is ITypeElement) {
						result.Add(elem);
					}
				}
			}
			// If only interfaces were found and the type is not an interface, an implicit base is
			// put first: value type for structs, object otherwise. Native unmanaged types get no
			// bases at all.
			if(!ContainsNonInterfaceTypes(result) && !(type is IInterfaceElement)) {
				if(IsNativeUnmanagedType(type))
					return new ITypeElement[0];
				//Type has no explicit base class (i. e. "struct A { }"), so the implicit one is used
				ITypeElement systemObject = null;
				if(type is IStructElement)
					systemObject = ResolveSystemValueType(type);
				else
					systemObject = ResolveSystemObject(type);
				if(systemObject != null) {
					result.Insert(0, systemObject);
				}
			}
			return (ITypeElement[])result.ToArray(typeof(ITypeElement));
		}
		/// <summary>
		/// Returns an empty array for a null type, and null when there is no cache or no entry, so
		/// callers can tell a miss from a cached empty list.
		/// </summary>
		private ITypeElement[] GetBaseTypesFromCache(ITypeElement type) {
			lock(this) {
				if(type == null)
					return new ITypeElement[0];
				if(_BaseTypesCache == null)
					return null;
				object o = _BaseTypesCache[type];
				return o as ITypeElement[];
			}
		}
		/// <summary>
		/// The first stored list for a type is kept; later adds for the same type are ignored.
		/// </summary>
		private void AddToBaseTypesCache(ITypeElement type, ITypeElement[] baseTypes) {
			lock(this) {
				if(type == null)
					return;
				if(_BaseTypesCache == null)
					return;
				if(_BaseTypesCache.ContainsKey(type))
					return;
				_BaseTypesCache.Add(type, baseTypes);
			}
		}
		/// <summary>
		/// Appends every transitive base in depth-first pre-order; for `C : B` and `B : A`,
		/// starting at `C` gives `B`, then `A`, then whatever `A` resolves to. The shared `hash`
		/// stops duplicates and cycles.
		/// </summary>
		private void ResolveAllBaseTypes(ArrayList result, Hashtable hash, ITypeElement type) {
			if(hash == null || result == null || type == null)
				return;
			ITypeElement[] baseTypes = ResolveBaseTypes(type);
			for(int i = baseTypes.Length, j = 0; j < i; j++) {
				ITypeElement baseType = baseTypes[j];
				if(baseType != null && !hash.ContainsKey(baseType)) {
					hash.Add(baseType, baseType);
					result.Add(baseType);
					ResolveAllBaseTypes(result, hash, baseType);
				}
			}
		}
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments) {
			return FilterMembers(members, arguments, filterByArguments, false);
		}
		/// <summary>
		/// Without argument filtering, only the plain method filter is applied. With it, a
		/// `MemberWithParametersFilter` bound to this resolver matches the arguments, and overload
		/// resolution can be skipped on request.
		/// </summary>
		private IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments, bool filterByArguments, bool skipOverloadResolution) {
			IElementCollectionFilter filter = ElementFilters.Method;
			if(filterByArguments) {
				MemberWithParametersFilter parametersFilter = new MemberWithParametersFilter(this, arguments, true);
				parametersFilter.SkipOverloadResolution = skipOverloadResolution;
				filter = parametersFilter;
			}
			return filter.Apply(members);
		}
	}
	
}
