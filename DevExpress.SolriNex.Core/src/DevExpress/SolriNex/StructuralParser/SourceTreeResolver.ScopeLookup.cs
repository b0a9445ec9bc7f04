/*
 * Resolves names in source code to their declarations by searching a series of scopes: the file's
 * using list and the project's imported namespaces, members of the current type, its base types,
 * outer types, modules, generic type parameters and using aliases. A found element from another
 * project is accepted only if it is public, published or default, or if it is internal and that
 * project's AssemblyInfo grants the requesting project access through InternalsVisibleTo.
 * FindDeclaration is the dispatcher. It tries this/base references, attribute declarations,
 * attribute member assignments and type references before the general declaration search. Alias
 * resolution reparents expressions for a while and restores their parents in finally blocks.
 * Module member lookups go through the resolving cache when one is available.
 */
using DevExpress.SolriNex.Core;
using EnvDTE;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DevExpress.SolriNex.StructuralParser
{
    public partial class SourceTreeResolver : ISourceTreeResolver
    {
        #region Private internals
        /// <summary>
        /// Returns the first file whose name, with the extension removed, equals name ignoring
        /// case. For example "AssemblyInfo.cs" and "assemblyinfo.vb" both match "AssemblyInfo".
        /// Returns null when the project has no file collection or nothing matches. The project
        /// argument is dereferenced without a check, so callers must pass a non-null project.
        /// </summary>
        private ISourceFile FindFile(IProjectElement project, string name)
        {
            ISourceFileCollection files = project.GetAllFiles();
            if (files == null)
                return null;
            int count = files.Count;
            for (int i = 0; i < count; i++)
            {
                ISourceFile file = files[i];
                string fileName = System.IO.Path.GetFileNameWithoutExtension(file.Name);
                if (string.Compare(fileName, name, true) == 0)
                    return file;
            }
            return null;
        }
        /// <summary>
        /// Reports whether any string literal argument of the attribute names the given project.
        /// Arguments that are not primitive expressions, have a null value or are not strings are
        /// skipped rather than failing the search. A null or empty value returns false, so an
        /// unnamed project never matches.
        /// </summary>
        private bool HasArgument(IAttributeElement attr, string value)
        {
            if ((attr == null) || (attr.Arguments == null))
                return false;
            if ((value == null) || (value == string.Empty))
                return false;
            int count = attr.Arguments.Count;
            for (int i = 0; i < count; i++)
            {
                IPrimitiveExpression expr = attr.Arguments[i] as IPrimitiveExpression;
                if (expr == null)
                    continue;
                if (expr.Value == null)
                    continue;
                if (expr.PrimitiveType != PrimitiveType.String)
                    continue;
                string argument = (string)expr.Value;
                // Trimming makes a literal such as " Other " compare equal to "Other".
                argument = argument.Trim();
                // Only an argument that equals the project name or begins with it followed directly
                // by a comma matches, as in "Other" or "Other, PublicKey=...". "Other2, ..." does not
                // match, and the comparison is case-sensitive after trimming.
                if ((argument == value) || argument.StartsWith(value + ","))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Reports whether the active project (the one that declares the element) exposes its
        /// internals to the given project. Only the active project's AssemblyInfo file is read,
        /// through its source model snapshot. An InternalsVisibleTo attribute placed in any other
        /// file is not seen.
        /// </summary>
        private bool InternalsAreVisibleToProject(IProjectElement active, IProjectElement project)
        {
            if ((active == null) || (project == null))
                return false;
            // A matching file that is not a SourceFile becomes null here, and visibility is then
            // denied.
            SourceFile file = FindFile(active, "AssemblyInfo") as SourceFile;
            if (file == null)
                return false;
            IEnumerable<IElement> elements = active.SourceModel.GetFileSnapshot(file.FilePath);
            foreach (IElement element in elements)
            {
                IAttributeElement attr = element as IAttributeElement;
                if (attr == null)
                    continue;
                // Only attributes whose Name equals "InternalsVisibleTo" ignoring case are
                // considered. Any other spelling of the name is skipped.
                if (string.Compare(attr.Name, "InternalsVisibleTo", true) != 0)
                    continue;
                if (HasArgument(attr, project.Name))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Decides whether an element found through an import may be used from the given project.
        /// Namespaces always pass. Elements of the same project pass whatever their visibility.
        /// Elements from other projects must be members with public, published or default
        /// visibility. An internal member also passes when its own project grants access through
        /// InternalsVisibleTo. Non-member elements of other projects, and private or protected
        /// members, are rejected.
        /// </summary>
        private bool IsVisibleFromImports(IProjectElement project, IElement element)
        {
            if (element == null)
                return false;
            if (element is INamespaceElement)
                return true;
            if ((element.Project != null) && (element.Project == project))
                return true;
            if (element is IMemberElement)
            {
                IMemberElement member = (IMemberElement)element;
                return (member.Visibility == MemberVisibility.Public) ||
                       (member.Visibility == MemberVisibility.Published) ||
                       (member.Visibility == MemberVisibility.Default) ||
                      ((member.Visibility == MemberVisibility.Internal) &&
                      (InternalsAreVisibleToProject(element.Project, project)));
            }
            return false;
        }
        /// <summary>
        /// Non-namespace elements always pass. Namespace elements pass only when the language
        /// service supports nested namespace search. When no language service is registered,
        /// everything passes.
        /// </summary>
        private bool SupportsNestedSearch(IElement element)
        {
            if (element == null)
                return false;
            if (ParserServices.LanguageService == null)
                return true;
            if (!(element is INamespaceElement))
                return true;
            return ParserServices.LanguageService.SupportsNestedNamespaceSearch();
        }
        /// <summary>
        /// Walks outward from the namespace enclosing start. At each level it combines that
        /// namespace's full name with the import and the name, and returns the first full name that
        /// resolves. For start inside A.B it tries A.B first, then A, so a relative import written
        /// inside a namespace is found.
        /// </summary>
        private IElement FindInParentReferencedNamespaces(IProjectElement project, IElement start, string import, string name, bool isCaseSensitive)
        {
            for (INamespaceElement parentNamespace = GetParentNamespace(start); parentNamespace != null; parentNamespace = parentNamespace.Parent as INamespaceElement)
            {
                string fullName = GetFullName(parentNamespace.FullName, import, name);
                IElement element = FindElementByFullName(project, fullName, isCaseSensitive);
                if (element != null)
                    return element;
            }
            return null;
        }
        /// <summary>
        /// Imports are scanned from last to first, so a later import wins over an earlier one. For
        /// each import the absolute full name is tried first, then the same import relative to each
        /// enclosing namespace. A result that is a skipped namespace, is not visible, or fails the
        /// nested-search check moves on to the next import rather than ending the search. The first
        /// accepted result is completed before it is returned.
        /// </summary>
        private IElement FindInReferencedNamespaces(IProjectElement project, IElement start, StringCollection imports, string name, bool isCaseSensitive, bool skipNamespace)
        {
            IElement result = null;
            for (int i = imports.Count - 1; i >= 0; i--)
            {
                string import = imports[i];
                string fullName = GetFullName(import, name);
                result = FindElementByFullName(project, fullName, isCaseSensitive);
                if (result == null)
                    result = FindInParentReferencedNamespaces(project, start, import, name, isCaseSensitive);
                if ((result is INamespaceElement) && skipNamespace)
                    continue;
                if (result == null)
                    continue;
                if (!IsVisibleFromImports(project, result))
                    continue;
                if (!SupportsNestedSearch(result))
                    continue;
                CompleteElementIfNeeded(result);
                return result;
            }
            return null;
        }
        /// <summary>
        /// Variant that looks only inside the assemblies the file uses, one import at a time and in
        /// the same reverse order. There is no relative-namespace step and no namespace skipping
        /// here. A result is accepted only if it passes the visibility check.
        /// </summary>
        private IElement FindInReferencedNamespaces(IProjectElement project, ISourceFile file, StringCollection imports, string name)
        {
            IElement result = null;
            for (int i = imports.Count - 1; i >= 0; i--)
            {
                string fileNamespace = imports[i];
                result = FindElementByFullNameInsideUsedAssemblies(project, file, GetFullName(fileNamespace, name));
                if ((result == null) || (!IsVisibleFromImports(project, result)))
                    continue;
                CompleteElementIfNeeded(result);
                return result;
            }
            return null;
        }
        /// <summary>
        /// Returns true only for a reference expression that is neither part of a namespace
        /// reference (such as the target of a using directive) nor has a reference expression as
        /// its parent. In effect it flags a simple unqualified name used in code. The import search
        /// then skips namespace results for such a name.
        /// </summary>
        private bool CheckSkipNamespaces(IElement element)
        {
            if (element == null)
                return false;
            IReferenceExpression refExpr = element as IReferenceExpression;
            if (refExpr == null)
                return false;

            if (refExpr.Parent is INamespaceReference)
                return false;

            IReferenceExpression parent = refExpr.Parent as IReferenceExpression;
            return parent == null;
        }
        /// <summary>
        /// Appends the items in order and keeps duplicates. A null target, or a null or empty
        /// source, leaves the target unchanged.
        /// </summary>
        private void AddStrings(StringCollection target, StringCollection collection)
        {
            if ((target == null) || (collection == null) || (collection.Count == 0))
                return;
            foreach (string item in collection)
                target.Add(item);
        }
        /// <summary>
        /// Builds the list from the project's imports for the file, then appends ASP imports when
        /// the project allows them. Because the import searches iterate in reverse, the ASP imports
        /// are tried before the project imports. A null project yields null, which callers treat as
        /// having no imports.
        /// </summary>
        private StringCollection GetFileImportedNamespaces(IProjectElement project, ISourceFile fileNode)
        {
            if (project == null)
                return null;
            StringCollection result = new StringCollection();
            StringCollection baseImports = project.GetFileImportedNamespaces(fileNode);
            AddStrings(result, baseImports);
            if (project.CanUseAspImportedNamespaces)
            {
                ISourceModelService service = ParserServices.SourceModelService;
                StringCollection aspImports = service.GetAspImportedNamespaces(project as ProjectElement);
                AddStrings(result, aspImports);
            }
            return result;
        }
        /// <summary>
        /// Main import-based lookup for an unqualified name. Only the first file of start is used.
        /// Its own using list is searched first, using the assemblies before the source model. If
        /// that finds nothing, the project-wide imports are searched in the same two ways. The
        /// skip-namespace flag and case sensitivity are derived once from start and applied to
        /// every model search.
        /// </summary>
        private IElement FindInReferencedNamespaces(IElement start, string name)
        {
            if ((start == null) || (name == null) || (name == string.Empty))
                return null;
            IProjectElement project = GetProject(start);
            if ((start.Files == null) || (start.Files.Count == 0))
                return null;
            ISourceFile fileNode = start.Files[0];
            if (project == null)
                return null;
            bool skipNamespaces = CheckSkipNamespaces(start);
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            IElement result = null;
            SourceFile file = fileNode as SourceFile;
            if (file != null)
            {
                StringCollection usingList = new StringCollection();
                // The SortedList values are copied in the list's key order. The reverse scan
                // therefore tries the value under the greatest key first.
                SortedList imported = file.UsingList;
                if (imported != null)
                    for (int i = 0; i < imported.Count; i++)
                        usingList.Add((string)imported.GetByIndex(i));

                if ((usingList != null) && (usingList.Count > 0))
                {
                    result = FindInReferencedNamespaces(project, fileNode, usingList, name);
                    if (result != null) return result;
                    result = FindInReferencedNamespaces(project, start, usingList, name, isCaseSensitive, skipNamespaces);
                    if (result != null) return result;
                }
            }
            StringCollection allImports = GetFileImportedNamespaces(project, fileNode);
            if ((allImports != null) && (allImports.Count > 0))
            {
                result = FindInReferencedNamespaces(project, fileNode, allImports, name);
                if (result != null) return result;
                result = FindInReferencedNamespaces(project, start, allImports, name, isCaseSensitive, skipNamespaces);
                if (result != null) return result;
            }
            return null;
        }
        /// <summary>
        /// Returns the type that encloses start, with no keyword check.
        /// </summary>
        private IElement FindThisClass(IElement start)
        {
            return FindThisClass(start, null);
        }
        /// <summary>
        /// Keyword recognition depends on start's language, as reported by the language service.
        /// </summary>
        private bool IsClassInstanceKeyword(IElement start, string name)
        {
            string language = LanguageService.GetLanguageID(start);
            return LanguageService.IsClassInstanceKeyword(language, name);
        }
        /// <summary>
        /// With a null name the enclosing type is returned directly. With a name, it is returned
        /// only when the name is that language's class-instance keyword; otherwise the result is
        /// null.
        /// </summary>
        private IElement FindThisClass(IElement start, string name)
        {
            if (start != null)
                if ((name == null) || (IsClassInstanceKeyword(start, name)))
                    return GetParentType(start);
            return null;
        }
        private IElement FindBaseClass(IElement start)
        {
            return FindBaseClass(start, null);
        }
        private bool IsBaseInstanceKeyword(IElement start, string name)
        {
            string language = LanguageService.GetLanguageID(start);
            return LanguageService.IsBaseInstanceKeyword(language, name);
        }
        /// <summary>
        /// A null name skips the keyword check. A name that is not the language's base-instance
        /// keyword yields null. The result is the ancestor that ResolveTypeAncestor finds for the
        /// enclosing type, or null when the enclosing element is not a type.
        /// </summary>
        private IElement FindBaseClass(IElement start, string name)
        {
            if ((start == null) || ((name != null) && (!IsBaseInstanceKeyword(start, name))))
                return null;
            IElement current = GetParentType(start);
            if (!(current is ITypeElement))
                return null;
            ITypeElement type = (ITypeElement)current;
            return ResolveTypeAncestor(type);
        }
        /// <summary>
        /// An explicit this-reference node resolves to the type that encloses it.
        /// </summary>
        private IElement FindThisReference(IThisReferenceExpression element)
        {
            if (element == null)
                return null;
            return GetParentType(element);
        }
        /// <summary>
        /// An explicit base-reference node resolves to the ancestor of its enclosing type, or null
        /// when there is no enclosing type.
        /// </summary>
        private IElement FindBaseReference(IBaseReferenceExpression element)
        {
            if (element == null)
                return null;
            IElement current = GetParentType(element);
            if (!(current is ITypeElement))
                return null;
            ITypeElement type = current as ITypeElement;
            return ResolveTypeAncestor(type);
        }
        /// <summary>
        /// Tries the this-reference form, then the base-reference form. Returns null when element
        /// is neither form or neither one resolves, so FindDeclaration continues with its other
        /// searches.
        /// </summary>
        private IElement FindThisOrBaseReference(IElement element)
        {
            IElement result = null;
            if (element is IThisReferenceExpression)
            {
                result = FindThisReference((IThisReferenceExpression)element);
                if (result != null)
                    return result;
            }
            if (element is IBaseReferenceExpression)
            {
                result = FindBaseReference((IBaseReferenceExpression)element);
                if (result != null)
                    return result;
            }
            return result;
        }
        private IElement FindLocalVariable(IElement element)
        {
            return FindLocalDeclaration(element);
        }
        private IElement FindLocalVariable(IElement element, string name)
        {
            return FindLocalDeclaration(element, name);
        }
        /// <summary>
        /// Finds the member that carries access rules for start. Start itself wins if it is a
        /// member. Otherwise the parent method, property, event and enclosing type are checked in
        /// that order. The order is by kind, not by distance, so a parent method is preferred over
        /// a parent property.
        /// </summary>
        private IMemberElement GetAccessSpecifiedElement(IElement start)
        {
            if (start == null)
                return null;
            if (start is IMemberElement)
                return (IMemberElement)start;
            IMethodElement method = start.ParentMethod;
            if (method != null)
                return method;
            IPropertyElement property = start.ParentProperty;
            if (property != null)
                return property;
            IEventElement evt = start.ParentEvent;
            if (evt != null)
                return evt;
            ITypeElement type = GetParentType(start);
            if (type != null)
                return type;
            return null;
        }
        /// <summary>
        /// Climbs from member to member's parent until it reaches a member that is also a generic
        /// element. The climb ends, returning null, once no member can be found above the current
        /// element.
        /// </summary>
        private IGenericElement GetClosestGenericElement(IElement start)
        {
            if (start == null)
                return null;
            IElement current = start;
            IMemberElement member = GetAccessSpecifiedElement(current);
            while (member != null)
            {
                IGenericElement result = member as IGenericElement;
                if (result != null)
                    return result;
                current = member.Parent;
                member = GetAccessSpecifiedElement(current);
            }
            return null;
        }
        /// <summary>
        /// Case sensitivity is taken from the language of the first parameter and applies to the
        /// whole collection. The first parameter whose name matches is returned.
        /// </summary>
        private ITypeParameter FindTypeParameter(ITypeParameterCollection parameters, string name)
        {
            if ((parameters == null) || (name == null) || (name.Length == 0))
                return null;
            int count = parameters.Count;
            if (count == 0)
                return null;
            bool isSensitive = IsLanguageCaseSensitive(parameters[0]);
            for (int i = 0; i < count; i++)
            {
                ITypeParameter parameter = parameters[i];
                if (LiteModelUtils.NamesMatch(parameter.Name, name, isSensitive))
                    return parameter;
            }
            return null;
        }
        /// <summary>
        /// Searches type parameters outward from start, so inner parameters shadow outer ones. For
        /// a method M&lt;T&gt; inside class C&lt;U&gt;, the name "U" is not found on M. The search
        /// then moves to M's parent and finds U on C. A generic element with no parameter
        /// collection stops the search.
        /// </summary>
        private IElement FindTypeParameter(IElement start, string name)
        {
            if ((start == null) || (name == null) || (name.Length == 0))
                return null;
            ITypeParameter result = null;
            IElement current = start;
            while (current != null)
            {
                IGenericElement generic = GetClosestGenericElement(current);
                if (generic == null)
                    break;
                current = generic;
                ITypeParameterCollection typeParameters = generic.TypeParameters;
                if (typeParameters == null)
                    break;
                result = FindTypeParameter(typeParameters, name);
                if (result != null)
                    return result;
                current = current.Parent;
            }
            return null;
        }
        /// <summary>
        /// Collects direct members of the type whose names match; inherited members are not
        /// included. For an indexed property whose own name does not match, its getter and setter
        /// methods are added when their names match. This lets an accessor method name resolve
        /// through the property. Returns an empty collection when nothing matches, and null only
        /// for a null type.
        /// </summary>
        private IElementCollection FindMembersOrGetSetMethods(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
        {
            if (element == null)
                return null;
            IElementCollection result = new IElementCollection();
            IMemberElementCollection members = element.Members;
            foreach (IMemberElement member in members)
                if (LiteModelUtils.NamesMatch(member, name, caseSensitive, useTypeArguments))
                    result.Add(member);
                else
                {
                    // Add indexed setter and getter methods using the property name
                    IPropertyElement property = member as IPropertyElement;
                    if ((property != null) && (property.IsIndexed))
                    {
                        IMethodElement methodToAdd = property.GetMethod;
                        if ((methodToAdd != null) && LiteModelUtils.NamesMatch(methodToAdd, name, caseSensitive, useTypeArguments))
                            result.Add(methodToAdd);

                        methodToAdd = property.SetMethod;
                        if ((methodToAdd != null) && LiteModelUtils.NamesMatch(methodToAdd, name, caseSensitive, useTypeArguments))
                            result.Add(methodToAdd);
                    }
                }

            return result;
        }
        /// <summary>
        /// A name that contains the generic separator turns on matching with type arguments. Case
        /// sensitivity comes from the expression's language, and the matches are activated as
        /// generics against that expression.
        /// </summary>
        private IElementCollection FindMembers(IElement element, IExpression expr, string name)
        {
            ITypeElement type = element as ITypeElement;
            bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
            bool caseSensitive = IsLanguageCaseSensitive(expr);
            IElementCollection list = FindMembersOrGetSetMethods(type, name, caseSensitive, useTypeArguments);
            return GenericElementActivator.ActivateGenericElements(this, list, expr);
        }
        private bool IsConstField(IMemberElement member)
        {
            if (member == null)
                return false;
            IFieldElement field = member as IFieldElement;
            if (field == null)
                return false;
            return field.IsConst;
        }
        /// <summary>
        /// Keeps static members, const fields and nested types, in their original order. Instance
        /// members and elements that are not members are dropped. The result is never null, and
        /// null input gives an empty collection.
        /// </summary>
        private IElementCollection FilterConstStaticMembersOrTypes(IElementCollection elements)
        {
            IElementCollection result = new IElementCollection();
            if (elements == null)
                return result;
            int count = elements.Count;
            for (int i = 0; i < count; i++)
            {
                IMemberElement member = elements[i] as IMemberElement;
                if (member == null)
                    continue;
                if (member.IsStatic)
                {
                    result.Add(member);
                    continue;
                }
                if (IsConstField(member))
                {
                    result.Add(member);
                    continue;
                }
                if (member is ITypeElement)
                    result.Add(member);
            }
            return result;
        }
        /// <summary>
        /// Looks up members named name through LiteModelUtils.FindMembers, with case sensitivity
        /// from the type's language, and activates the matches against the expression.
        /// FindMembersInOuterTypes calls it at each enclosing level.
        /// </summary>
        private IElementCollection FindConstStaticMembersOrTypes(IElement element, IExpression expr, string name)
        {
            ITypeElement type = element as ITypeElement;
            bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
            IElementCollection list = LiteModelUtils.FindMembers(type, name, IsLanguageCaseSensitive(element), useTypeArguments);
            return GenericElementActivator.ActivateGenericElements(this, list, expr);
        }
        /// <summary>
        /// Builds a filter that excludes private members, and also internal members when the
        /// element comes from a referenced assembly. The InversionFilter turns this list of
        /// visibilities into "everything except these".
        /// </summary>
        private IElementFilter GetMemberVisibilityFilter(IElement element, IExpression expr)
        {
            List<MemberVisibility> visibilities = new List<MemberVisibility>();
            visibilities.Add(MemberVisibility.Private);
            if (element.InReferencedAssembly)
                visibilities.Add(MemberVisibility.Internal);
            IElementFilter filter = new MemberVisibilityFilter(visibilities);
            return new InversionFilter(filter);
        }
        /// <summary>
        /// Returns null for non-types; otherwise returns the type's direct members that pass the
        /// filter.
        /// </summary>
        private IElementCollection GetVisibleMembers(IElement element, IElementFilter filter)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return null;
            IMemberElementCollection members = type.Members;
            return ElementCollector.Filter(members, filter);
        }
        /// <summary>
        /// Maps each member name to the first member declared with that name, so later overloads
        /// are dropped. A non-type gives an empty table.
        /// </summary>
        private Hashtable DumpMembers(IElement element)
        {
            Hashtable result = new Hashtable();
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return result;
            IMemberElementCollection members = type.Members;
            foreach (IMemberElement member in members)
                if (!result.ContainsKey(member.Name))
                    result.Add(member.Name, member);
            return result;
        }
        /// <summary>
        /// Used for base types that neither contain the current type nor the expression, where
        /// private members must stay hidden. GetElementDeclarations yields at most one type, so the
        /// loop body runs at most once. The visibility filter is built from the element passed in.
        /// </summary>
        private IElementCollection FindNonPrivateMembers(IElement element, IExpression expr, string name)
        {
            if ((element == null) || (name == null) || (name == string.Empty))
                return null;
            IElementCollection elements = GetElementDeclarations(element);
            if (elements == null)
                return null;
            IElementFilter filter = GetMemberVisibilityFilter(element, expr);
            for (int i = 0; i < elements.Count; i++)
            {
                IElement current = elements[i];
                bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
                IElementCollection members = GetVisibleMembers(current, filter);
                // The visible members of each resolved declaration are searched in turn.
                IElementCollection matches = LiteModelUtils.FindElements(members, name, IsLanguageCaseSensitive(element), useTypeArguments);
                if ((matches != null) && (matches.Count > 0))
                    return GenericElementActivator.ActivateGenericElements(this, matches, expr);
            }
            return null;
        }
        private ITypeElement GetTypeElementDeclaration(ITypeElement type)
        {
            if (type == null)
                return null;
            // We already have declaration - just return this type.
            if (type.IsActivatedGeneric)
                return type;
            // Ensure this type is not default instance - it has assembly model.
            if (type.AssemblyModel != null)
                return type;
            // Ensure this type is not default instance - it's lite element.
            if (type is LiteElement)
                return type;
            // This is simple type - correct it.
            return FindElementByFullName(type, type.FullName) as ITypeElement;
        }
        /// <summary>
        /// A type is normalized to its full declaration. Any other element maps to its enclosing
        /// type.
        /// </summary>
        private ITypeElement GetParentOrCurrentType(IElement element)
        {
            if (element == null)
                return null;
            if (element is ITypeElement)
                return GetTypeElementDeclaration((ITypeElement)element);
            return GetParentType(element);
        }
        /// <summary>
        /// Returns a collection with zero or one entry, never null.
        /// </summary>
        private IElementCollection GetElementDeclarations(IElement element)
        {
            IElementCollection list = new IElementCollection();
            ITypeElement type = GetParentOrCurrentType(element);
            if (type != null)
                list.Add(type);
            return list;
        }
        /// <summary>
        /// True only for a type member whose name is null or empty. FindFieldsInNestedTypes uses it
        /// to reach the fields of unnamed nested types.
        /// </summary>
        private bool IsNamelessType(IMemberElement member)
        {
            ITypeElement type = member as ITypeElement;
            if (type == null)
                return false;
            string name = type.Name;
            if ((name == null) || (name.Length == 0))
                return true;
            return false;
        }
        /// <summary>
        /// Depth-first search through unnamed nested types. Each one's fields are tried first, then
        /// its own unnamed nested types, and the first non-empty result wins. Named nested types
        /// are not entered.
        /// </summary>
        private IElementCollection FindFieldsInNestedTypes(IElement element, IExpression expr, string name)
        {
            ITypeElement type = element as ITypeElement;
            if (type == null)
                return null;
            bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
            bool caseSensitive = IsLanguageCaseSensitive(expr);
            IMemberElementCollection list = type.Members;
            foreach (IMemberElement member in list)
            {
                if (IsNamelessType(member))
                {
                    ITypeElement nestedType = member as ITypeElement;
                    IElementCollection result = LiteModelUtils.FindFields(nestedType, name, caseSensitive, useTypeArguments);
                    if ((result != null) && (result.Count > 0))
                        return GenericElementActivator.ActivateGenericElements(this, result, expr);
                    result = FindFieldsInNestedTypes(nestedType, expr, name);
                    if ((result != null) && (result.Count > 0))
                        return result;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches only the delegate's DelegateMethods by name. Returns null when the delegate has
        /// none or the lookup gives null.
        /// </summary>
        private IElementCollection FindDelegateMembers(IDelegateElement delegateElement, IExpression expr, string name)
        {
            if (delegateElement == null)
                return null;
            IElementCollection delegateMethods = delegateElement.DelegateMethods;
            if (delegateMethods == null)
                return null;
            IElementCollection methods = LiteModelUtils.FindElements(delegateMethods, name);
            if (methods == null)
                return null;
            return GenericElementActivator.ActivateGenericElements(this, methods, expr);
        }
        /// <summary>
        /// Searches in this order: the type's declared members, a delegate's methods, fields of
        /// unnamed nested types (only when the language supports root members), then module members
        /// scoped to the type. The first non-empty result wins. Returns null when nothing matches.
        /// </summary>
        private IElementCollection FindMembersInTheCurrentType(IElement start, IExpression expr, string name)
        {
            if ((start == null) || (name == null) || (name == string.Empty))
                return null;
            ILanguageService languageService = ParserServices.LanguageService;

            IElementCollection elements = GetElementDeclarations(start);
            for (int i = 0; i < elements.Count; i++)
            {
                IElement element = elements[i];
                IElementCollection matches = FindMembers(element, expr, name);
                if ((matches != null) && (matches.Count > 0))
                    return matches;

                IDelegateElement delegateElement = element as IDelegateElement;
                if (delegateElement != null)
                {
                    matches = FindDelegateMembers(delegateElement, expr, name);
                    if ((matches != null) && (matches.Count > 0))
                        return matches;
                }

                if ((languageService != null) && languageService.SupportsRootMembers())
                {
                    matches = FindFieldsInNestedTypes(element, expr, name);
                    if ((matches != null) && (matches.Count > 0))
                        return matches;
                }
                matches = FindModuleMembers(element, name, IsLanguageCaseSensitive(element));
                if ((matches != null) && (matches.Count > 0))
                    return matches;
            }
            return null;
        }
        /// <summary>
        /// Interface bases are searched only when the starting type is itself an interface or a
        /// type parameter. FindMembersInHierarchy computes this once at the top and passes it
        /// through every level of recursion.
        /// </summary>
        private bool CanCheckInterfaces(IElement current)
        {
            if (current is IInterfaceElement)
                return true;
            ITypeElement currentType = current as ITypeElement;
            if (currentType != null && currentType.IsTypeParameter)
                return true;
            return false;
        }
        /// <summary>
        /// Checks the element's parent chain first. Failing that, it checks whether the element's
        /// first name range lies inside any of the scope's text ranges. This catches elements that
        /// are textually inside the scope without being parented by it. A scope with no ranges
        /// gives false.
        /// </summary>
        private bool IsLocatedInside(IElement element, IElement scope)
        {
            if ((element == null) || (scope == null))
                return false;
            if (element.IsParentedBy(scope))
                return true;
            TextRange range = element.FirstNameRange;
            SourceRange next = range.ToSourceRange();
            ITextRangeCollection ranges = scope.Ranges;
            if ((ranges == null) || (ranges.Count == 0))
                return false;
            for (int i = 0, count = ranges.Count; i < count; i++)
            {
                if (ranges[i].ToSourceRange().Contains(next))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The types table is shared across the whole recursion, so each base type is visited at
        /// most once even when several paths reach it.
        /// </summary>
        private IElementCollection FindMembersInHierarchy(IElement start, IExpression expr, string name)
        {
            Hashtable types = new Hashtable();
            IElement current = GetParentOrCurrentType(start);
            bool canCheckInterfaces = CanCheckInterfaces(current);
            return FindMembersInHierarchy(types, start, expr, name, canCheckInterfaces);
        }
        /// <summary>
        /// Depth-first search of base types. Each base is searched, then its own bases, before the
        /// next sibling base is tried. If the current type is nested in the base type, or the
        /// expression lies inside it, all its members are searched, private ones included;
        /// otherwise only non-private ones. For class C : B and B : A with X declared in A, B is
        /// searched and misses, and the recursion into B then finds X in A. Returns Empty when
        /// nothing matches and null for invalid input.
        /// </summary>
        private IElementCollection FindMembersInHierarchy(Hashtable types, IElement start, IExpression expr, string name, bool canCheckInterfaces)
        {
            if ((start == null) || (name == null) || (name == string.Empty))
                return null;
            IElementCollection matches;
            IElement current = GetParentOrCurrentType(start);
            ITypeElement[] baseTypes = ResolveBaseTypes(current as ITypeElement);
            int count = baseTypes.Length;
            for (int i = 0; i < count; i++)
            {
                ITypeElement baseType = baseTypes[i];
                if (baseType == null)
                    continue;
                if (!canCheckInterfaces && baseType is IInterfaceElement)
                    continue;
                if (types.ContainsKey(baseType))
                    continue;
                types.Add(baseType, baseType);

                if (current.IsParentedBy(baseType) || IsLocatedInside(expr, baseType))
                    matches = FindMembers(baseType, expr, name);
                else
                    matches = FindNonPrivateMembers(baseType, expr, name);

                if ((matches != null) && (matches.Count > 0))
                    return matches;
                matches = FindMembersInHierarchy(types, baseType, expr, name, canCheckInterfaces);
                if ((matches != null) && (matches.Count > 0))
                    return matches;
            }
            return IElementCollection.Empty;
        }
        /// <summary>
        /// Walks outward through enclosing types. At each level it tries members named name, then
        /// module members. When nothing matches, the result is an empty collection or the null left
        /// by the last module lookup.
        /// </summary>
        private IElementCollection FindMembersInOuterTypes(IElement start, IExpression expr, string name)
        {
            if ((start == null) || (name == null) || (name == string.Empty))
                return null;
            bool caseSensitive = IsLanguageCaseSensitive(start);

            IElement outer = GetParentType(start);

            IElementCollection result = new IElementCollection();

            while (outer != null)
            {
                result = FindConstStaticMembersOrTypes(outer, expr, name);
                if ((result != null) && (result.Count > 0))
                    return result;

                result = FindModuleMembers(outer, name, caseSensitive);
                if ((result != null) && (result.Count > 0))
                    return result;

                outer = GetParentType(outer);
            }
            return result;
        }
        /// <summary>
        /// Gathers the modules visible from parent and searches them by name without using the
        /// cache.
        /// </summary>
        private IElementCollection FindModuleMembersInternal(IElement parent, string name, bool caseSensitive)
        {
            if ((name == null) || (name.Length == 0))
                return null;
            IElementCollection modules = GetModules(parent);
            return FindMembersInModules(modules, name, caseSensitive);
        }
        /// <summary>
        /// When a resolving cache exists, a cached entry is returned at once. On a miss, the
        /// computed result is stored, whatever it is, before being returned. Without a cache, every
        /// call searches again.
        /// </summary>
        private IElementCollection FindModuleMembers(IElement parent, string name, bool caseSensitive)
        {
            if ((name == null) || (name.Length == 0))
                return null;
            IResolvingCache cache = GetResolvingCache();
            if (cache != null)
            {
                if (cache.ContainsModuleMembers(parent, name, caseSensitive))
                    return cache.GetModuleMembers(parent, name, caseSensitive);
                IElementCollection resultModuleMembers = FindModuleMembersInternal(parent, name, caseSensitive);
                cache.AddModuleMembers(parent, name, resultModuleMembers);
                return resultModuleMembers;
            }
            return FindModuleMembersInternal(parent, name, caseSensitive);
        }
        /// <summary>
        /// Unlike the first-match searches above, this one merges the matches of every module into
        /// one collection. Each module is completed before its members are read. Case sensitivity
        /// comes from the first module's language.
        /// </summary>
        private IElementCollection FindMembersInModules(IElementCollection modules, string name, bool caseSensitive)
        {
            if ((modules == null) || (name == null) || (name.Length == 0))
                return null;
            bool useTypeArguments = LiteModelUtils.HasGenericNameSeparator(name);
            int count = modules.Count;
            if (count == 0)
                return null;
            bool isCaseSensitive = IsLanguageCaseSensitive(modules[0]);
            IElementCollection result = new IElementCollection();
            for (int i = 0; i < count; i++)
            {
                ITypeElement module = modules[i] as ITypeElement;
                CompleteElementIfNeeded(module);
                IElementCollection matches = LiteModelUtils.FindMembers(module, name, isCaseSensitive, useTypeArguments);
                if ((matches != null) && (matches.Count > 0))
                    result.AddRange(matches);
            }
            return result;
        }
        /// <summary>
        /// True for an element that has no enclosing namespace.
        /// </summary>
        private bool IsInDefaultNamespace(IElement element)
        {
            return (element != null) && (GetParentNamespace(element) == null);
        }
        /// <summary>
        /// Takes the project's module members named name, then checks enclosing namespaces from the
        /// innermost outward. At each level it keeps elements whose full name starts with that
        /// namespace's full name. For start inside N.M it tests against N.M, then N. When no
        /// enclosing namespace is left, one more pass keeps elements that are in no namespace, and
        /// the loop then ends. The first level that yields any element stops the search.
        /// </summary>
        private IElementCollection FindModuleMembersInParentNamespaces(IElement start, string name)
        {
            IElementCollection result = new IElementCollection();
            if ((start == null) || (name == null) || (name.Length == 0))
                return result;
            IProjectElement project = GetProject(start);
            if (project == null)
                return result;

            IElementCollection elements = project.GetModuleMembers(name);
            if ((elements == null) || (elements.Count == 0))
                return result;

            IElement currentNamespace = start;
            while (currentNamespace != null)
            {
                bool defaultNamespace = false;
                IElement parent = GetParentNamespace(currentNamespace);
                if (parent == null)
                    defaultNamespace = true;
                // Guards against a namespace whose parent lookup returns itself, which would
                // otherwise loop forever.
                if (parent == currentNamespace)
                    return result;
                currentNamespace = parent;
                string currentNamespaceName = string.Empty;
                if (!defaultNamespace)
                    currentNamespaceName = currentNamespace.FullName;
                for (int i = 0; i < elements.Count; i++)
                {
                    IElement element = elements[i] as IElement;
                    if ((element != null) &&
                        (((defaultNamespace) && (IsInDefaultNamespace(element))) ||
                         ((element.FullName.StartsWith(currentNamespaceName)))))
                        result.Add(element);
                }
                if (result.Count > 0)
                    break;
            }
            return result;
        }
        /// <summary>
        /// Handles named assignments inside attribute arguments. For [My(Size = 1)], Size is
        /// resolved against the declaration of My. The attribute class's own members are searched
        /// first, then its hierarchy. Returns null when the expression is not such an assignment or
        /// nothing matches.
        /// </summary>
        private IElementCollection FindAttributeMemberDeclaration(IElement element)
        {
            if (element == null)
                return null;
            if (!(element is IExpression))
                return null;
            IExpression expr = (IExpression)element;
            if (!IsAttributeMemberAssignment(expr))
                return null;
            IAttributeElement attrExpr = expr.GetParent(LanguageElementType.Attribute) as IAttributeElement;
            if (attrExpr == null)
                return null;
            IElement attrDeclaration = FindAttributeDeclaration(attrExpr);
            if (attrDeclaration == null)
                return null;
            string name = LiteModelUtils.GetSignaturePart(element);
            if ((name == null) || (name.Length == 0))
                return null;
            IElementCollection matches = FindMembersInTheCurrentType(attrDeclaration, expr, name);
            if ((matches == null) || (matches.Count == 0))
            {
                matches = FindMembersInHierarchy(attrDeclaration, expr, name);
                if ((matches == null) || (matches.Count == 0))
                    return null;
            }
            return matches;
        }
        /// <summary>
        /// Dispatches the declaration search. It tries this/base references, then attribute
        /// declarations, then attribute member assignments. After that it takes the element's
        /// signature name, tries type-reference lookup for type reference expressions, and finally
        /// falls back to the general search. Single results are wrapped in a new list.
        /// </summary>
        private IElementCollection FindDeclaration(IElement element)
        {
            IElementCollection list = new IElementCollection();
            if (element == null)
                return list;

            IElement result = FindThisOrBaseReference(element);
            if (result != null)
            {
                list.Add(result);
                return list;
            }
            result = FindAttributeDeclaration(element);
            if (result != null)
            {
                list.Add(result);
                return list;
            }
            // From here list may be null, so an element with no usable name yields null rather
            // than an empty collection.
            list = FindAttributeMemberDeclaration(element);
            if ((list != null) && (list.Count != 0))
                return list;
            string name = LiteModelUtils.GetSignaturePart(element);
            if ((name == null) || (name.Length == 0))
                return list;
            if (element is ITypeReferenceExpression)
            {
                IElementCollection matches = FindDeclarationsForTypeReference(element, name);
                if ((matches != null) && matches.Count > 0)
                    return matches;
            }

            return FindDeclarations(element, element as IExpression, name);
        }
        private IElement FindAlias(IElementReferenceExpression element)
        {
            if (element == null)
                return null;
            // Uses the element's signature part as the alias name.
            return FindAlias(element, LiteModelUtils.GetSignaturePart(element));
        }
        /// <summary>
        /// Temporarily parents the expression under the file so the reduction sees the file
        /// context. The finally block restores the original parent even if the reduction throws.
        /// Expressions that are not modifiers are reduced without reparenting. The result is null
        /// when the reduced form is not an expression.
        /// </summary>
        private IExpression ConvertExpression(ISourceFile file, IExpression expression)
        {
            if (expression == null)
                return null;
            IElement oldParent = expression.Parent;
            IElementModifier modifier = expression as IElementModifier;
            if (modifier != null)
                modifier.SetParent(file);
            try
            {
                return (LiteModelUtils.ReduceToCommonType(expression) as IExpression);
            }
            finally
            {
                if (modifier != null)
                    modifier.SetParent(oldParent);
            }
        }
        /// <summary>
        /// Converts the expression under the file, then parents the converted copy under the given
        /// context, such as a namespace, for the duration of the resolution. Its parent is restored
        /// afterwards, so the model is unchanged when the call returns or throws.
        /// </summary>
        private IElement ResolveInContext(ISourceFile file, IElement context, IExpression expression)
        {
            if ((file == null) || (expression == null))
                return null;
            IExpression convertedExpression = ConvertExpression(file, expression);
            IElement oldParent = convertedExpression.Parent;
            IElementModifier modifier = convertedExpression as IElementModifier;
            if (modifier != null)
                modifier.SetParent(context);
            try
            {
                return ResolveExpression(convertedExpression);
            }
            finally
            {
                if (modifier != null)
                    modifier.SetParent(oldParent);
            }
        }
        /// <summary>
        /// For a source file, when start is not a LanguageElement, the file's root lite elements
        /// are used instead of its children. Null there becomes Empty.
        /// </summary>
        private IElementCollection GetChildren(IElement element, bool isLanguageElement)
        {
            if (element == null)
                return IElementCollection.Empty;
            ISourceFile file = element as ISourceFile;
            if ((file != null) && (!isLanguageElement))
            {
                IElementCollection result = GetFileRootLiteElements(file);
                if (result == null)
                    return IElementCollection.Empty;
                return result;
            }
            return element.Children;
        }
        /// <summary>
        /// Walks outward from start's parent and inspects each level's children for alias namespace
        /// references, including those wrapped in using statements. When the walk reaches an
        /// element that sits directly under the project and is not a source file, it jumps to
        /// start's first file, so file-level aliases are still searched. The first matching alias
        /// is converted and returned.
        /// </summary>
        private IElement FindAlias(IElement start, string name)
        {
            if ((start == null) || (name == null) || (name == string.Empty))
                return null;
            if ((start.Files == null) || (start.Files.Count == 0))
                return null;
            IElement current = start.Parent;
            bool isCaseSensitive = IsLanguageCaseSensitive(start);
            bool isLanguageElement = start is LanguageElement;
            while (current != null)
            {
                IElementCollection children = GetChildren(current, isLanguageElement);
                foreach (IElement child in children)
                {
                    INamespaceReference reference = child as INamespaceReference;
                    if ((reference == null) && (child is IUsingDeclarationStatement))
                        reference = ((IUsingDeclarationStatement)child).NamespaceReference;
                    if (IsMatchAlias(reference, start, name, isCaseSensitive))
                        return ConvertToAliasDeclaration(reference, start);
                }
                if ((current.Parent is IProjectElement) && (!(current is ISourceFile)))
                    current = start.FirstFile;
                else
                    current = current.Parent;
            }
            return null;
        }
        /// <summary>
        /// With the ResolveAliases option on, it returns a synthetic AliasDeclaration holding the
        /// alias name, the target expression and the alias name's range. Otherwise the target
        /// expression is resolved in the context of start's namespace within start's first file. If
        /// that fails, the full-name lookup below is used, and generic arguments written in the
        /// alias are then applied.
        /// </summary>
        private IElement ConvertToAliasDeclaration(INamespaceReference reference, IElement start)
        {
            if ((reference == null) || (reference.NameExpression == null) || (reference.Expression == null) || (start == null))
                return null;
            if (Options.ResolveAliases)
            {
                AliasDeclaration declaration = new AliasDeclaration(reference.NameExpression.Name, reference.Expression);
                declaration.NameRange = (SourceRange)reference.NameExpression.FirstNameRange;
                return declaration;
            }
            INamespaceElement parentNamespace = GetParentNamespace(start);
            IElement resolvedElement = ResolveInContext(start.Files[0], parentNamespace, reference.Expression);
            if (resolvedElement == null)
                // We need to get FullName from the reference.Expression because FullName from NameExpression is cut at the last dot, meanwhile Expression stores full namespace
                resolvedElement = FindElementByFullName(start, reference.Expression.Name);
            if (resolvedElement != null)
                resolvedElement = GenericElementActivator.ActivateGenericElementIfNeeded(resolvedElement, reference.Expression);
            return resolvedElement;
        }
        /// <summary>
        /// An alias matches only if it is declared in a file with the same name as start's first
        /// file, its name matches under the given case rule, and its target expression has a
        /// non-empty name range. The file names are compared exactly. Start must not be null.
        /// </summary>
        private bool IsMatchAlias(INamespaceReference alias, IElement start, string name, bool isCaseSensitive)
        {
            if ((alias == null) ||
                (!alias.IsAlias) ||
                (alias.NameExpression == null) ||
                (string.IsNullOrEmpty(name)))
                return false;
            if ((alias.FirstFile == null) ||
                (start.FirstFile == null) ||
                (alias.FirstFile.Name != start.FirstFile.Name))
                return false;
            if (!LiteModelUtils.NamesMatch(alias.NameExpression.Name, name, isCaseSensitive))
                return false;
            IExpression expr = alias.Expression;
            if ((expr == null) || (expr.FirstNameRange.IsEmpty))
                return false;
            return true;
        }
        /// <summary>
        /// Looks the name up by the file's location, using the file language's case sensitivity.
        /// Returns null for a null file.
        /// </summary>
        private IElement FindElementByFullName(ISourceFile fileNode, string fullName)
        {
            if (fileNode == null)
                return null;
            return LiteModelUtils.FindTypeOrNamespaceByLocation(fileNode, fullName, IsLanguageCaseSensitive(fileNode));
        }
        #endregion
    }
}
