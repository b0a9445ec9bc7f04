/*
 * Maps a name seen at some point in the source tree to the declarations it can mean, by trying
 * scopes in a fixed order and returning the first non-empty hit. Full-name lookups use the owning
 * project when there is one; without a project they use the element's first file, then its
 * assembly model, then every loaded assembly. SearchForDeclarations chains locals, usings, type
 * parameters, master pages, members, namespaces, aliases, includes and imported modules.
 * FindDeclarations wraps that chain in a lock on the resolver and uses a declarations cache only
 * when no expression is given. Type-parameter types, inherited default constructors, indexers and
 * array element types are resolved alongside.
 */
namespace DevExpress.SolriNex.StructuralParser {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    public partial class SourceTreeResolver : ISourceTreeResolver {
        /// <summary>
        /// Walks the assembly list in index order and returns the first element whose full name
        /// matches, skipping null entries. Returns null when the list is null or empty, or when no
        /// assembly has a match.
        /// </summary>
        IElement FindElementByFullNameInAllAssemblies(string fullName, bool isCaseSensitive) {
            AssemblyReferenceCollection assemblyReferences = GetAllAssemblies();
            if(assemblyReferences == null || assemblyReferences.Count == 0)
                return null;
            IElement result = null;
            int count = assemblyReferences.Count;
            for(int i = 0; i < count; i++) {
                AssemblyReference assemblyReference = assemblyReferences[i];
                // A null slot in the collection is skipped rather than ending the search, so later
                // assemblies are still tried.
                if(assemblyReference != null) {
                    result = assemblyReference.FindElementByFullName(fullName, true, isCaseSensitive);
                    if(result != null)
                        return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Tries each assembly path recorded on the file and returns the first match found by
        /// FindElementByFullNameInsideAssembly. A null file or null name gives null before any
        /// assembly is touched.
        /// </summary>
        IElement FindElementByFullNameInsideUsedAssemblies(IProjectElement project, ISourceFile file, string fullName) {
            if(file == null || fullName == null)
                return null;
            IElement result = null;
            SortedList assemblies = file.AssemblyList;
            // Each value is used as an assembly path, and the SortedList's key order decides which
            // assembly is asked first.
            foreach(string path in assemblies.Values) {
                result = FindElementByFullNameInsideAssembly(project, path, fullName);
                if(result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Looks up fullName in the one assembly registered for assemblyPath, using the project's
        /// case-sensitivity rule. A null or empty path or name returns null before the assembly is
        /// fetched, and project is read unconditionally, so it must be non-null.
        /// </summary>
        IElement FindElementByFullNameInsideAssembly(IProjectElement project, string assemblyPath, string fullName) {
            if(assemblyPath == null || assemblyPath.Length == 0 || fullName == null || fullName.Length == 0)
                return null;
            AssemblyReference reference = GetAssembly(assemblyPath);
            IElement result = reference.FindElementByFullName(fullName, true, project.IsCaseSensitiveLanguage);
            if(result != null)
                return result;
            return null;
        }

        /// <summary>
        /// Resolves a full name relative to start, taking case sensitivity from start's language.
        /// With a project, the project-level overload does all the work. Without one, the lookup is
        /// repeated from start's first file if it has any. Otherwise the element's own assembly
        /// model is tried and, if that fails, every assembly through
        /// FindElementByFullNameInAllAssemblies.
        /// </summary>
        IElement FindElementByFullName(IElement start, string fullName) {
            if(start == null)
                return null;
            IElement result = null;
            IProjectElement project = GetProject(start);
            bool isCaseSensitiveLanguage = IsLanguageCaseSensitive(start);
            if(project == null) {
                ISourceFile file = null;
                // Only the first file is consulted, so an element spread over several files
                // resolves from the first one listed.
                if(start.Files != null && start.Files.Count > 0)
                    file = start.Files[0];
                if(file != null)
                    result = FindElementByFullName(file, fullName);
                else {
                    IAssemblyModel model = start.AssemblyModel;
                    if(model != null)
                        result = model.FindElementByFullName(fullName, isCaseSensitiveLanguage);
                    // The all-assemblies scan runs when the model is missing as well as when the
                    // model finds nothing.
                    if(result == null)
                        result = FindElementByFullNameInAllAssemblies(fullName, isCaseSensitiveLanguage);
                }
                if(result != null)
                    return result;
            } else {
                result = FindElementByFullName(project, fullName, isCaseSensitiveLanguage);
                if(result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Maps a generic constraint to a type a value of that parameter is known to be. The new()
        /// and class constraints give System.Object, the struct constraint gives System.ValueType,
        /// and any other constraint is treated as a named type constraint whose type reference is
        /// resolved.
        /// </summary>
        IElement ResolveConstraint(IElement start, ITypeParameterConstraint constraint) {
            if(start == null || constraint == null)
                return null;
            if(constraint is INewTypeParameterConstraint)
                return ResolveSystemObject(start);
            if(constraint is IClassTypeParameterConstraint)
                return ResolveSystemObject(start);
            if(constraint is IStructTypeParameterConstraint)
                return ResolveSystemValueType(start);
            INamedTypeParameterConstraint named = (INamedTypeParameterConstraint)constraint;
            return ResolveType(named.TypeReference);
        }

        /// <summary>
        /// Resolves a name that may be a type parameter in scope at start. A parameter reporting
        /// IsActivated resolves its ActivatedType. Any other parameter gets a type synthesized from
        /// its constraints, and null means no type parameter of that name was found.
        /// </summary>
        IElement FindTypeForTypeParameter(IElement start, string name) {
            if(start == null || name == null || name.Length == 0)
                return null;
            IElement element = FindTypeParameter(start, name);
            if(element == null)
                return null;
            ITypeParameter param = (ITypeParameter)element;
            if(param.IsActivated)
                return ResolveType(param.ActivatedType);
            return CreateTypeParameterType(param);
        }

        /// <summary>
        /// Builds a lightweight type element named after the parameter, so member lookups can see
        /// what its constraints allow. Each named constraint that reduces to a
        /// LiteTypeReferenceExpression becomes an ancestor: the first sets the primary ancestor and
        /// later ones are added as secondary ancestors. Example: with where T : IA, IB, and both
        /// reducing to type references, the result is class T with primary ancestor IA and
        /// secondary ancestor IB.
        /// </summary>
        IElement CreateTypeParameterType(ITypeParameter param) {
            if(param == null)
                return null;
            LiteTypeElement type = null;
            ITypeParameterConstraintCollection constraints = param.Constraints;
            int count = constraints.Count;
            for(int i = 0; i < count; i++) {
                ITypeParameterConstraint constraint = constraints[i];
                if(constraint != null) {
                    // Whichever of the class or struct constraints comes first fixes the element
                    // kind; a later one of either leaves it unchanged.
                    if(constraint is IClassTypeParameterConstraint) {
                        if(type == null)
                            type = new LiteClassElement(param.Name);
                    } else if(constraint is IStructTypeParameterConstraint && type == null) {
                        if(type == null) {
                            type = new LiteStructElement(param.Name);
                        }
                    } else {
                        if(constraint is INamedTypeParameterConstraint) {
                            INamedTypeParameterConstraint named = (INamedTypeParameterConstraint)constraint;
                            ITypeReferenceExpression typeRef = named.TypeReference;
                            // Only constraints that ReduceToCommonType turns into a
                            // LiteTypeReferenceExpression add an ancestor; any other result is
                            // ignored.
                            LiteTypeReferenceExpression commonType = LiteModelUtils.ReduceToCommonType(typeRef) as LiteTypeReferenceExpression;
                            if(commonType != null) {
                                // A named constraint met before any class or struct constraint
                                // makes the element a class. Where T : struct, IA still gives a
                                // struct, because the struct element already exists when IA is
                                // reached.
                                if(type == null)
                                    type = new LiteClassElement(param.Name);
                                if(type.PrimaryAncestor == null) {
                                    type.SetPrimaryAncestor(commonType);
                                } else {
                                    type.AddSecondaryAncestor(commonType);
                                }
                            }
                        }
                    }
                }
            }
            // A parameter with no constraints, or none that created an element, is modelled as a
            // plain class.
            if(type == null)
                type = new LiteClassElement(param.Name);
            type.IsTypeParameter = true;
            // Setting param.Parent as the parent puts the synthesized type in the scope of the
            // element that declares the parameter.
            type.SetParent(param.Parent);
            return type;
        }

        IElement FindInUsingDeclaration(IElement start, IExpression expr, string name) {
            return FindInUsingDeclaration(start, expr, name, false);
        }
        /// <summary>
        /// Resolves name through the using declarations visible from start itself, with a fresh
        /// UsingDeclarationResolver for each call. If the language service does not support root
        /// members, using lookup is skipped and null is returned. The shorter overload passes false
        /// for resolveUsingNamespace.
        /// </summary>
        IElement FindInUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace) {
            if(start == null)
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            if(!languageService.SupportsRootMembers())
                return null;
            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            return resolver.Resolve(start, expr, name);
        }

        IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name) {
            return FindInParentLevelUsingDeclaration(start, expr, name, false);
        }
        /// <summary>
        /// Works like FindInUsingDeclaration, but asks the resolver at each ancestor of start,
        /// nearest first, beginning with start.Parent. The first ancestor whose usings resolve the
        /// name wins, and one resolver instance serves every level.
        /// </summary>
        IElement FindInParentLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace) {
            if(start == null)
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            if(!languageService.SupportsRootMembers())
                return null;
            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            for(IElement parent = start.Parent; parent != null; parent = parent.Parent) {
                IElement usingElement = resolver.Resolve(parent, expr, name);
                if(usingElement != null)
                    return usingElement;
            }
            return null;
        }

        IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name) {
            return FindInFileLevelUsingDeclaration(start, expr, name, false);
        }
        /// <summary>
        /// Resolves name only against the usings declared at file level, through the resolver's
        /// ResolveFileLevel, under the same root-member gate as the other using lookups.
        /// </summary>
        IElement FindInFileLevelUsingDeclaration(IElement start, IExpression expr, string name, bool resolveUsingNamespace) {
            if(start == null)
                return null;
            ILanguageService languageService = ParserServices.LanguageService;
            if(!languageService.SupportsRootMembers())
                return null;
            UsingDeclarationResolver resolver = new UsingDeclarationResolver();
            resolver.ResolveUsingNamespace = resolveUsingNamespace;
            return resolver.ResolveFileLevel(start, expr, name);
        }

        /// <summary>
        /// Resolves a simple name to a type or namespace by widening the scope step by step and
        /// returning the first non-null hit. The order is: usings at start, type parameters, the
        /// current type, enclosing types, ancestor usings, the current namespace, parent
        /// namespaces, then ancestor and file usings with resolveUsingNamespace set, the default
        /// namespace, referenced namespaces, included files, and finally project-wide lookups by
        /// full and then simple name. Because of this order, an inner declaration hides an outer
        /// one with the same name.
        /// </summary>
        IElement FindTypeOrNamespace(IElement start, string name) {
            if(start == null || name == null || name == string.Empty)
                return null;
            IElement result = null;
            bool isCaseSensitiveLanguage = IsLanguageCaseSensitive(start);
            result = FindInUsingDeclaration(start, start as IExpression, name);
            if(result != null)
                return result;
            result = FindTypeForTypeParameter(start, name);
            if(result != null)
                return result;
            result = FindInTheCurrentType(start, name);
            if(result != null)
                return result;
            result = FindInTheParentTypes(start, name);
            if(result != null)
                return result;
            // This first pass over ancestor usings runs with resolveUsingNamespace false, before
            // any namespace is searched.
            result = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
            if(result != null)
                return result;
            result = FindInTheCurrentNamespace(start, name);
            if(result != null)
                return result;
            result = FindInParentNamespaces(start, name);
            if(result != null)
                return result;
            // Second pass over ancestor usings, now with resolveUsingNamespace true; it runs only
            // after the namespace-based lookups have found nothing.
            result = FindInParentLevelUsingDeclaration(start, start as IExpression, name, true);
            if(result != null)
                return result;
            result = FindInFileLevelUsingDeclaration(start, start as IExpression, name, true);
            if(result != null)
                return result;
            result = FindInDefaultNamespace(start, name);
            if(result != null)
                return result;
            result = FindInReferencedNamespaces(start, name);
            if(result != null)
                return result;
            result = FindInsideIncludedFiles(start, name);
            if(result != null)
                return result;
            // The project-wide searches come last, so any declaration found in an enclosing scope
            // takes precedence over them.
            result = FindInProjectByFullName(start, name, isCaseSensitiveLanguage);
            if(result != null)
                return result;
            result = FindInProjectBySimpleName(start, name, isCaseSensitiveLanguage);
            if(result != null)
                return result;
            return null;
        }

        /// <summary>
        /// Resolves name as a built-in type, an alias, a type or namespace in scope, or a full
        /// namespace name, in that order.
        /// </summary>
        IElement FindAliasOrTypeOrNamespace(IElement start, string name) {
            // find alias
            IElement result = null;
            IProjectElement project = GetProject(start);
            // A name the project reports as built-in is mapped to its full type name and looked up
            // only by that name. If that fails, null is returned at once, without trying aliases
            // or scoped lookups.
            if(project != null && project.IsBuiltInType(start, name)) {
                name = project.GetFullTypeName(start, name);
                result = FindElementByFullName(start, name);
                if(result != null)
                    return result;
                return null;
            }
            result = FindAlias(start, name);
            if(result != null)
                return result;
            // find type
            result = FindTypeOrNamespace(start, name);
            if(result != null)
                return result;
            // find namespace
            return FindElementByFullName(start, name);
        }

        /// <summary>
        /// Runs FindAllMembers and then drops constructors: the InversionFilter around
        /// ConstructorFilter keeps exactly the elements the constructor filter would reject.
        /// </summary>
        IElementCollection FindAllMembersExceptConstructors(IElement start, IExpression expr, string name) {
            IElementCollection result = FindAllMembers(start, expr, name);
            InversionFilter filter = new InversionFilter(new ConstructorFilter());
            return ElementCollector.CollectElements(result, filter);
        }

        /// <summary>
        /// Looks for members named name inside the imports of start's first file, in import order,
        /// but only for imports that resolve to a type element. The first import that yields any
        /// members wins. Invalid input, missing files or a missing project give null; no imports or
        /// no match give the empty collection.
        /// </summary>
        IElementCollection FindMembersInImportedTypes(IElement start, IExpression expr, string name) {
            if(start == null || name == null || name == string.Empty)
                return null;
            IProjectElement project = GetProject(start);
            if(start.Files == null || start.Files.Count == 0)
                return null;
            ISourceFile file = start.Files[0];
            if(project == null)
                return null;
            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
            if(importedNamespaces == null || importedNamespaces.Count == 0)
                return IElementCollection.Empty;
            bool isCaseSensitiveLanguage = IsLanguageCaseSensitive(start);
            int count = importedNamespaces.Count;
            for(int 	i = 0; i < count; i++) {
                string importedNamespace = importedNamespaces[i];
                IElement @namespace = FindElementByFullName(project, importedNamespace, isCaseSensitiveLanguage);
                // Imports that resolve to namespaces rather than types are skipped here;
                // FindModuleMembersInReferencedNamespaces handles namespace imports.
                if(@namespace is ITypeElement) {
                    IElementCollection result = FindMembers(@namespace, expr, name);
                    if(result != null && result.Count > 0)
                        return result;
                }
            }
            return IElementCollection.Empty;
        }

        /// <summary>
        /// Searches the first file's imported namespaces for module members named name, walking the
        /// imports from last to first. When two imports both supply the name, the later import's
        /// members are returned. Only imports resolving to a namespace element are searched, and
        /// the empty collection means nothing matched.
        /// </summary>
        IElementCollection FindModuleMembersInReferencedNamespaces(IElement start, string name) {
            if(start == null || name == null || name == string.Empty)
                return null;
            IProjectElement project = GetProject(start);
            if(start.Files == null || start.Files.Count == 0)
                return null;
            ISourceFile file = start.Files[0];
            if(project == null)
                return null;
            StringCollection importedNamespaces = GetFileImportedNamespaces(project, file);
            if(importedNamespaces == null || importedNamespaces.Count == 0)
                return IElementCollection.Empty;
            bool isCaseSensitiveLanguage = IsLanguageCaseSensitive(start);
            for(int i = importedNamespaces.Count - 1; i >= 0; i--) {
                string importedNamespace = importedNamespaces[i];
                IElement @namespace = FindElementByFullName(project, importedNamespace, isCaseSensitiveLanguage);
                if(@namespace != null) {
                    IElementCollection collection = null;
                    if(@namespace is INamespaceElement) {
                        collection = FindModuleMembers(@namespace, name, isCaseSensitiveLanguage);
                    }
                    if(collection != null && collection.Count > 0)
                        return collection;
                }
            }
            return IElementCollection.Empty;
        }

        IElementCollection FindAllMembers(IElement start, IExpression expr, string name) {
            return FindAllMembers(start, expr, name, false);
        }

        /// <summary>
        /// Returns true when expr is, or is nested inside, the NameQualifier of the member that
        /// contains it. Returns false if expr, its parent member or that qualifier is null.
        /// SearchForDeclarations uses it to keep module-member lookups away from such expressions.
        /// </summary>
        bool IsInsideNameQualifier(IExpression expr) {
            if(expr == null)
                return false;
            IMemberElement parentMember = expr.ParentMember;
            if(parentMember == null)
                return false;
            IExpression nameQualifier = parentMember.NameQualifier;
            if(nameQualifier == null)
                return false;
            return expr == nameQualifier || expr.IsParentedBy(nameQualifier);
        }

        /// <summary>
        /// Searches members named name in the current type, then the type hierarchy, then outer
        /// types, stopping at the first non-empty result. When all three come back empty, the
        /// outer-type result is returned as it is, which may be null or empty.
        /// </summary>
        IElementCollection FindAllMembers(IElement start, IExpression expr, string name, bool isNamespace) {
            if(start == null || name == null || name == string.Empty)
                return null;
            IElementCollection result = new IElementCollection();
            result = FindMembersInTheCurrentType(start, expr, name);
            if(result != null && result.Count != 0)
                return result;
            result = FindMembersInHierarchy(start, expr, name);
            if(result != null && result.Count != 0)
                return result;
            result = FindMembersInOuterTypes(start, expr, name);
            if(result != null && result.Count != 0)
                return result;
            return result;
        }

        /// <summary>
        /// Finds name in the project's included files and passes any hit through
        /// GenericElementActivator with expr, so a generic declaration can be activated for this
        /// reference.
        /// </summary>
        IElement FindInsideIncludedFiles(IElement start, IExpression expr, string name) {
            IElement element = FindInsideIncludedFiles(start, name);
            if(element != null)
                return GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
            return null;
        }

        /// <summary>
        /// Delegates to the project's include lookup, keyed by the name of start's first file. An
        /// element with no files passes an empty string as the file name.
        /// </summary>
        IElement FindInsideIncludedFiles(IElement start, string name) {
            if(start == null || name == null || name == string.Empty)
                return null;
            IProjectElement project = GetProject(start);
            if(project == null)
                return null;
            if(start.Files == null || start.Files.Count == 0)
                return project.FindElementInsideIncludes(string.Empty, name);
            ISourceFile file = start.Files[0];
            return project.FindElementInsideIncludes(file.Name, name);
        }

        /// <summary>
        /// Treats a member whose name is a qualified name in its own language as an interface
        /// member. An empty or null name never counts, and FindIndexer uses this check to pass over
        /// such indexers.
        /// </summary>
        bool IsInterfaceMember(IMemberElement member) {
            if(member == null)
                return false;
            string name = member.Name;
            if(name == null || name.Length == 0)
                return false;
            string language = LanguageService.GetLanguageID(member);
            return LanguageService.IsQualifiedName(name, language);
        }

        /// <summary>
        /// Finds an indexer of type whose parameters fit arguments, among the members that
        /// LiteModelUtils.GetMembers reports for it.
        /// </summary>
        IElement FindIndexerInCurrentType(ITypeElement type, IExpressionCollection arguments) {
            if(type == null || arguments == null)
                return null;
            ICollection members = LiteModelUtils.GetMembers(type);
            return FindIndexer(members, arguments);
        }

        /// <summary>
        /// Returns the first indexed property, in enumeration order, that is not a qualified-name
        /// member and that ParamsCountAndDirectionFilter accepts for these arguments. If several
        /// overloads pass the filter, the earliest one is returned.
        /// </summary>
        IElement FindIndexer(ICollection members, IExpressionCollection arguments) {
            if(arguments == null)
                return null;
            if(members == null || members.Count == 0)
                return null;
            ParamsCountAndDirectionFilter apply = new ParamsCountAndDirectionFilter(arguments);
            IEnumerator membersEnumerator = members.GetEnumerator();
            while(membersEnumerator.MoveNext()) {
                IPropertyElement propertyElement = membersEnumerator.Current as IPropertyElement;
                if(propertyElement != null && propertyElement.IsIndexed && !IsInterfaceMember(propertyElement) && apply.Apply(propertyElement))
                    return propertyElement;
            }
            return null;
        }

        /// <summary>
        /// Searches for a fitting indexer in the ancestors of type, or of its enclosing type,
        /// climbing one ResolveTypeAncestor step at a time. The starting type itself is skipped,
        /// because the loop begins at its first ancestor.
        /// </summary>
        IElement FindIndexerInHierarchy(IElement type, IExpressionCollection arguments) {
            if(type == null || arguments == null)
                return null;
            IElement result = null;
            ITypeElement current = GetParentOrCurrentType(type);
            // The loop ends when ResolveTypeAncestor returns null or an element that is not an
            // ITypeElement.
            for(ITypeElement ancestor = ResolveTypeAncestor(current) as ITypeElement; ancestor != null; ancestor = ResolveTypeAncestor(ancestor) as ITypeElement) {
                result = FindIndexerInCurrentType(ancestor, arguments);
                if(result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Resolves a name used as a type reference: a type parameter in scope wins, otherwise an
        /// alias, type or namespace is tried. The result holds at most one element and is empty,
        /// never null, when nothing matches.
        /// </summary>
        IElementCollection FindDeclarationsForTypeReference(IElement start, string name) {
            IElementCollection result = new IElementCollection();
            // find type parameter
            IElement element = null;
            element = FindTypeParameter(start, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            // find alias, type or namespace
            element = FindAliasOrTypeOrNamespace(start, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            return result;
        }
        /// <summary>
        /// Resolves a name declared through a page field against the master page named in that
        /// page's directive. It reads the MasterPageFile attribute, turns it into a full path in
        /// the project, takes the file snapshots for that path and finds name among them. If any
        /// link is missing (file, field, node link, directive, attribute or project), the result is
        /// null.
        /// </summary>
        IElement FindMasterDeclaration(IExpression expr, string name) {
            if(expr == null || name == null || name.Length == 0)
                return null;
            if(expr.Files == null || expr.Files.Count == 0)
                return null;
            SourceFile file = expr.Files[0] as SourceFile;
            if(file == null)
                return null;
            IFieldElement field = expr.Parent as IFieldElement;
            if(field == null)
                return null;
            if(field.NodeLink == null)
                return null;
            PageDirective directive = file.FindChildByElementType(LanguageElementType.PageDirective) as PageDirective;
            if(directive == null)
                return null;
            HtmlAttribute attribute = directive.Attributes["MasterPageFile"];
            if(attribute == null)
                return null;
            string fileName = attribute.Value;
            ProjectElement project = file.Project;
            if(project == null)
                return null;
            fileName = project.GetFullPath(fileName);
            IElementCollection files = project.SourceModel.GetFileSnapshotList(fileName);
            bool isCaseSensitive = IsLanguageCaseSensitive(expr);
            IElement element = LiteModelUtils.FindElement(files, name, isCaseSensitive);
            if(element == null)
                return null;
            return element;
        }
        /// <summary>
        /// Decides whether member search may go ahead, judged by the markup element around expr.
        /// The search is allowed when expr lies outside any ASPX variable or HTML attribute, for a
        /// variable that is not an ASPX tag or runs at server, and for an attribute whose parent is
        /// not an HTML element or has a runat attribute. It is refused for an ASPX tag variable not
        /// run at server, or an attribute on a tag with no runat.
        /// </summary>
        bool CheckMemberSearchInTags(IExpression expr) {
            if(expr == null)
                return false;
            IElement parentReferencableElement = GetParentAspxVariableOrHtmlAttribute(expr);
            if(parentReferencableElement == null)
                return true;
            IBaseVariable variable = parentReferencableElement as IBaseVariable;
            HtmlAttribute attribute = parentReferencableElement as HtmlAttribute;
            if(variable == null && attribute == null)
                return true;
            if(variable != null && !variable.IsAspxTag)
                return true;
            if(variable != null && variable.IsRunAtServer)
                return true;
            if(attribute != null) {
                HtmlElement tag = attribute.Parent as HtmlElement;
                if(tag == null)
                    return true;
                if(tag.Attributes["runat"] != null)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Refuses member search inside markup rejected by CheckMemberSearchInTags, and inside a
        /// type's own base-type list. An expression that is, or lies within, the primary or any
        /// secondary ancestor reference of its parent type is not resolved against that type's
        /// members. Expressions outside any type are allowed.
        /// </summary>
        bool CanSearchMembers(IExpression expr) {
            if(expr == null)
                return false;
            if(!CheckMemberSearchInTags(expr))
                return false;
            ITypeElement typeElement = expr.ParentType;
            if(typeElement == null)
                return true;
            if(IsBaseTypeReference(typeElement.PrimaryAncestor, expr))
                return false;
            ITypeReferenceExpressionCollection secondaryAncestors = typeElement.SecondaryAncestors;
            if(secondaryAncestors != null) {
                int count = secondaryAncestors.Count;
                for(int i = 0; i < count; i++) {
                    if(IsBaseTypeReference(secondaryAncestors[i], expr))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Returns true when expr is typeRef itself or is nested inside it; a null reference
        /// matches nothing.
        /// </summary>
        bool IsBaseTypeReference(ITypeReferenceExpression typeRef, IExpression expr) {
            if(typeRef == null)
                return false;
            if(expr == typeRef || expr.IsParentedBy(typeRef))
                return true;
            return false;
        }
        /// <summary>
        /// Core search for a name at start, returning the first non-empty set of declarations from
        /// a fixed sequence of scopes. After the special cases come locals, usings, type
        /// parameters, master-page fields, members, namespace members, ancestor usings, the default
        /// namespace, aliases and types, included files, file-level usings, and finally module or
        /// imported-type members. Many branches return a collection holding a single element.
        /// </summary>
        IElementCollection SearchForDeclarations(IElement start, IExpression expr, string name, bool isNamespace) {
            if(start == null || name == null || name == string.Empty)
                return null;
            IElementCollection result = new IElementCollection();
            IElement element = null;
            // An element directly under a source file or a namespace reference is resolved as an
            // alias, type or namespace before any other scope.
            if(start.Parent is ISourceFile || start.Parent is INamespaceReference) {
                element = FindAliasOrTypeOrNamespace(start, name);
                if(element != null) {
                    result.Add(element);
                    return result;
                }
            }
            // For this or base references, the name is matched against the current class first and
            // then the base class.
            if(expr is IBaseReferenceExpression || expr is IThisReferenceExpression) {
                element = FindThisClass(start, name);
                if(element != null) {
                    result.Add(element);
                    return result;
                }
                element = FindBaseClass(start, name);
                if(element != null) {
                    result.Add(element);
                    return result;
                }
            }
            element = FindLocalVariable(start, name);
            // A local equal to start is the declaration being resolved, so it is skipped to keep
            // it from resolving to itself.
            if(element != null && element != start) {
                IElement activated = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
                result.Add(activated);
                IVariableDeclarationStatement decl = element as IVariableDeclarationStatement;
                // When the declaration reports IsImplicit, members of the same name found by
                // FindAllMembers are appended after the local.
                if(decl != null && decl.IsImplicit) {
                    IElementCollection members = FindAllMembers(start, expr, name);
                    if(members != null && members.Count != 0) {
                        result.AddRange(members);
                    }
                }
                return result;
            }
            element = FindInUsingDeclaration(start, expr, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            element = FindTypeParameter(start, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            element = FindMasterDeclaration(expr, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            IElementCollection collection = null;
            // Member search is skipped for expressions inside base-type lists and inside markup
            // that CanSearchMembers rejects.
            bool canSearchMembers = CanSearchMembers(expr);
            if(canSearchMembers) {
                collection = FindAllMembers(start, expr, name, isNamespace);
                if(collection != null && collection.Count != 0)
                    return collection;
            }
            // The namespace-level searches run only when the caller is not resolving a namespace
            // name.
            if(!isNamespace) {
                collection = FindMembersInTheCurrentNamespace(start, name);
                if(collection != null && collection.Count != 0)
                    return collection;

                collection = FindMembersInParentNamespaces(start, name);
                if(collection != null && collection.Count != 0)
                    return collection;

                element = FindInParentLevelUsingDeclaration(start, start as IExpression, name);
                if(element != null) {
                    result.Add(element);
                    return result;
                }
                collection = FindMembersInTheDefaultNamespace(start, name);
                if(collection != null && collection.Count != 0)
                    return collection;
            }
            element = FindAliasOrTypeOrNamespace(start, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            element = FindInsideIncludedFiles(start, expr, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            element = FindInFileLevelUsingDeclaration(start, expr, name);
            if(element != null) {
                result.Add(element);
                return result;
            }
            // Module and imported-type members are searched only for non-namespace names outside a
            // member's name qualifier. Module results are passed through generic activation with
            // expr, while imported-type results are returned as found.
            bool isInsideNameQualifier = IsInsideNameQualifier(expr);
            if(!isNamespace && !isInsideNameQualifier) {
                result = FindModuleMembersInParentNamespaces(start, name);
                if(result != null && result.Count > 0) {
                    return GenericElementActivator.ActivateGenericElements(this, result, expr);
                }
                result = FindMembersInImportedTypes(start, expr, name);
                if(result != null && result.Count > 0)
                    return result;
                result = FindModuleMembersInReferencedNamespaces(start, name);
                if(result != null && result.Count > 0) {
                    return GenericElementActivator.ActivateGenericElements(this, result, expr);
                }
            }
            // Here result is either the empty collection created at the start or whatever the last
            // module lookup returned, which may be null.
            return result;
        }

        IElementCollection FindDeclarations(IElement start, IExpression expr, string name) {
            return FindDeclarations(start, expr, name, false);
        }
        /// <summary>
        /// Entry point that serializes declaration searches by locking on the resolver instance. A
        /// non-null expr always bypasses the cache, because the search reads expr at many steps.
        /// Without expr, results are cached per start and name whenever a cache exists.
        /// </summary>
        IElementCollection FindDeclarations(IElement start, IExpression expr, string name, bool isNamespace) {
            lock(this) {
                if(expr != null) {
                    return SearchForDeclarations(start, expr, name, isNamespace);
                }
                if(_DeclarationsCache != null) {
                    IProjectElement project = GetProject(start);
                    bool isCaseSensitive = project != null && !project.IsCaseSensitive(start);
                    // On a cache hit the stored collection is returned; on a miss the search runs
                    // and its result is stored under the same start and name.
                    if(_DeclarationsCache.GetDeclarations(start, name, isCaseSensitive, out IElementCollection elements)) {
                        return elements;
                    }
                    elements = SearchForDeclarations(start, expr, name, isNamespace);
                    _DeclarationsCache.PutDeclarations(start, name, elements);
                    return elements;
                } else {
                    return SearchForDeclarations(start, expr, name, isNamespace);
                }
            }
        }

        /// <summary>
        /// Unwraps a type reference to the type that lookups should use. References with an element
        /// type resolve to that element type, nullable references resolve through ResolveNullable,
        /// and anything else, including an element that is not a type reference, is returned
        /// unchanged.
        /// </summary>
        IElement ResolveTypeReferenceElementType(IElement type) {
            if(type == null)
                return null;
            ITypeReferenceExpression typeRef = type as ITypeReferenceExpression;
            if(typeRef == null)
                return type;
            if(typeRef.HasElementType) { // for arrays, pointers, etc.
                ITypeReferenceExpression elementType = typeRef.GetElementType();
                return ResolveElementType(elementType);
            }
            if(typeRef.IsNullable)
                return ResolveNullable(typeRef);
            return type;
        }

        /// <summary>
        /// Only Basic-family languages name constructors New. The comparison ignores case, so new,
        /// New and NEW all match; in any other language no name counts as a constructor reference.
        /// </summary>
        bool IsConstructorReference(string name) {
            if(name == null || name.Length == 0)
                return false;
            ILanguageService languageService = ParserServices.LanguageService;
            return languageService.IsBasic && string.Compare(name, "new", true) == 0;
        }

        /// <summary>
        /// Finds an inherited parameterless constructor for type by searching its base types
        /// depth-first; the type's own constructors are not examined here. The Hashtable records
        /// visited types, so a cyclic hierarchy ends the search instead of recursing without end.
        /// </summary>
        IElement GetDefaultConstructor(IElement type) {
            if(type == null)
                return null;
            ITypeElement typeElement = GetElementType(type);
            if(typeElement == null)
                return null;
            Hashtable checkedTypes = new Hashtable();
            return GetBaseDefaultConstructor(checkedTypes, typeElement);
        }

        /// <summary>
        /// For each resolved base type, in order, that base's own parameterless constructor is
        /// preferred; otherwise the search descends into that base's bases before trying the next
        /// base. Example: for C : B and B : A, where only A has one, the bases of C give B; B has
        /// no default, so the search recurses into B, whose bases give A, and A's constructor is
        /// returned.
        /// </summary>
        IElement GetBaseDefaultConstructor(Hashtable checkedTypes, ITypeElement type) {
            if(type == null)
                return null;
            // A type already recorded returns null at once, so each type is expanded at most once
            // per search.
            if(checkedTypes.Contains(type))
                return null;
            checkedTypes.Add(type, type);
            ITypeElement[] baseTypes = ResolveBaseTypes(type);
            if(baseTypes == null)
                return null;
            foreach(ITypeElement baseType in baseTypes) {
                IElementCollection constructors = GetConstructorsFromType(baseType);
                IElement constructor = GetDefaultConstructor(constructors);
                if(constructor != null)
                    return constructor;
                constructor = GetBaseDefaultConstructor(checkedTypes, baseType);
                if(constructor != null)
                    return constructor;
            }
            return null;
        }

        /// <summary>
        /// A constructor counts as default when its parameter list is null or empty. An element
        /// that does not implement IWithParameters is never a default constructor.
        /// </summary>
        bool IsDefaultConstructor(IElement element) {
            if(element == null)
                return false;
            if(!ElementFilters.IsConstructor(element))
                return false;
            IWithParameters withParameters = element as IWithParameters;
            return withParameters != null && (withParameters.Parameters == null || withParameters.Parameters.Count == 0);
        }

        /// <summary>
        /// Returns the first default constructor in collection order, or null when there is none or
        /// the collection is null.
        /// </summary>
        IElement GetDefaultConstructor(IElementCollection constructors) {
            if(constructors == null)
                return null;
            foreach(IElement element in constructors) {
                if(IsDefaultConstructor(element))
                    return element;
            }
            return null;
        }

        /// <summary>
        /// Looks up name inside context. For a namespace, it tries a type or namespace directly in
        /// it, then the joined full name, then module members, then namespace globals among its
        /// children. For anything else, it resolves the context's type and unwraps arrays and
        /// nullables. A Basic New reference then yields constructors; any other name yields members
        /// of the type and its hierarchy, plus System.Object members for interfaces.
        /// </summary>
        IElementCollection FindDeclarationsInContext(IElement context, IExpression expr, string name) {
            IElementCollection result = new IElementCollection();
            if(context == null)
                return result;
            CompleteElementIfNeeded(context);
            if(context is INamespaceElement) {
                INamespaceElement @namespace = (INamespaceElement)context;
                bool isCaseSensitiveLanguage = IsLanguageCaseSensitive(context);
                IElement element = LiteModelUtils.FindTypeOrNamespace(@namespace, name, false, isCaseSensitiveLanguage);
                if(element != null) {
                    CompleteElementIfNeeded(element);
                    element = GenericElementActivator.ActivateGenericElementIfNeeded(this, element, expr);
                    result.Add(element);
                    return result;
                }
                element = FindElementByFullName(context, GetFullName(new string[] { context.FullName, name }));
                if(element != null) {
                    result.Add(element);
                    return result;
                }
                IElementCollection collection = FindModuleMembers(context, name, isCaseSensitiveLanguage);
                // A non-null module-member collection is returned even when it is empty, so in
                // that case namespace globals are never searched.
                if(collection != null) {
                    result.AddRange(collection);
                    return result;
                }
                result = FindNamespaceGlobals(@namespace.Children, name);
                if(result != null) {
                    CompleteElementsIfNeeded((IElement[])result.ToArray(typeof(IElement)));
                }
                return result;
            }
            IElement type = ResolveElementType(context);
            if(type == null)
                return result;
            type = ResolveTypeReferenceElementType(type);
            // Constructor references are only recognised for reference expressions; arguments come
            // from the call only when expr is a method reference.
            if(expr is IReferenceExpression && IsConstructorReference(name)) {
                IExpressionCollection arguments = null;
                IMethodReferenceExpression methodReference = expr as IMethodReferenceExpression;
                if(methodReference != null)
                    arguments = GetArguments(methodReference);
                IElementCollection constructors = GetConstructorsFromType(type);
                // With no arguments and no declared constructors, the inherited parameterless
                // constructor is returned. In every other case the declared constructors go
                // through FilterMembers with the arguments, which may be null.
                if(arguments == null || arguments.Count == 0) {
                    if(constructors == null || constructors.Count == 0) {
                        IElement element = GetDefaultConstructor(type);
                        if(element != null) {
                            IElementCollection collection = new IElementCollection();
                            collection.Add(element);
                            return collection;
                        }
                    }
                }
                return FilterMembers(constructors, arguments);
            }
            result = FindMembersInTheCurrentType(type, expr, name);
            if(result != null && result.Count != 0)
                return result;
            result = FindMembersInHierarchy(type, expr, name);
            if(result != null && result.Count != 0)
                return result;
            // For interfaces, System.Object's members are tried last, so a name not declared on
            // the interface or its ancestors can still resolve to an Object member.
            if(type is IInterfaceElement) {
                ITypeElement @object = ResolveSystemObject(expr);
                result = FindMembersInTheCurrentType(@object, expr, name);
                if(result != null && result.Count != 0)
                    return result;
            }
            // Completion runs only on this fall-through path; the early returns above hand back
            // members without it.
            if(result != null) {
                CompleteElementsIfNeeded((IElement[])result.ToArray(typeof(IElement)));
            }
            return result;
        }

        /// <summary>
        /// Runs the single-context lookup for each context and concatenates the results in context
        /// order. An empty name, or a null or empty context list, gives an empty collection.
        /// </summary>
        IElementCollection FindDeclarationsInContext(IElementCollection contexts, IExpression expr, string name) {
            IElementCollection result = new IElementCollection();
            if(name == string.Empty || contexts == null || contexts.Count == 0)
                return result;
            for(int i = 0; i < contexts.Count; i++) {
                IElementCollection declarations = FindDeclarationsInContext(contexts[i], expr, name);
                if(declarations != null)
                    result.AddRange(declarations);
            }
            return result;
        }

        /// <summary>
        /// Returns true when the expression sits directly under a namespace reference, checked both
        /// by element type tag and by interface.
        /// </summary>
        bool IsAliasImport(IExpression expression) {
            if(expression == null)
                return false;
            IElement parent = expression.Parent;
            if(parent == null)
                return false;
            return (parent.ElementType == LanguageElementType.NamespaceReference || parent is INamespaceReference);
        }

        /// <summary>
        /// For an array type reference, resolves the System.Array type by name from that reference;
        /// any other expression yields null.
        /// </summary>
        IElement ResolveSystemArrayType(IExpression expression) {
            if(!(expression is ITypeReferenceExpression))
                return null;
            ITypeReferenceExpression type = (ITypeReferenceExpression)expression;
            if(!type.IsArrayType)
                return null;
            return ResolveType(type, STR_SystemArray);
        }

        /// <summary>
        /// Builds an array type over source with the rank of the array reference; a two-dimensional
        /// reference such as int[,] has rank 2. Null source, or an expression that is not an array
        /// type reference, gives null.
        /// </summary>
        IElement ResolveArrayTypeElement(ITypeElement source, IExpression expression) {
            if(source == null)
                return null;
            if(!(expression is ITypeReferenceExpression))
                return null;
            ITypeReferenceExpression type = (ITypeReferenceExpression)expression;
            if(!type.IsArrayType)
                return null;
            return LiteModelUtils.CreateArrayType(source, type.Rank);
        }

        /// <summary>
        /// A complex pointer here is any type reference whose TypeReferenceType is neither None nor
        /// Array.
        /// </summary>
        bool IsComplexPointer(IElement element) {
            if(element == null)
                return false;
            if(!(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression type = (ITypeReferenceExpression)element;
            return type.TypeReferenceType != TypeReferenceType.None && type.TypeReferenceType != TypeReferenceType.Array;
        }

        /// <summary>
        /// Returns true only for type references whose TypeReferenceType is Array; other elements
        /// and null give false.
        /// </summary>
        bool IsArray(IElement element) {
            if(element == null)
                return false;
            if(!(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression type = (ITypeReferenceExpression)element;
            return type.TypeReferenceType == TypeReferenceType.Array;
        }

        /// <summary>
        /// Returns true only for type references that report IsNullable.
        /// </summary>
        bool IsNullable(IElement element) {
            if(element == null)
                return false;
            if(!(element is ITypeReferenceExpression))
                return false;
            ITypeReferenceExpression type = (ITypeReferenceExpression)element;
            return type.IsNullable;
        }

        /// <summary>
        /// Resolves a source expression through ResolveExpression, with null giving null.
        /// </summary>
        IElement ResolveSource(IExpression source) {
            if(source == null)
                return null;
            return ResolveExpression(source);
        }
    }
}
