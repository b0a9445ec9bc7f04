/*
 * Static helpers for looking up, comparing and building elements of a source model. Most lookups
 * reduce each element to a signature part: the cleaned-up name, an optional "qualifier::" prefix
 * and an optional "`N" arity suffix. The NamesMatch overloads then compare these parts under
 * invariant culture, ignoring case unless told otherwise, and take the case rule from the
 * element's project when no flag is given. Local-declaration lookup walks backwards through
 * siblings and up through parents with SiblingHelper, which indexes one level of children only
 * when first asked. Several methods depend on ParserServices providing a language service,
 * resolver, source model or refactoring service. The namespace-request methods reuse existing
 * namespace chains in a collection and create any missing parts.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;
	using System.Globalization;
	using System.Collections;
	using System.Collections.Generic;


    internal partial class LiteModelUtils 
    {
        /// <summary>
        /// The private constructor stops instances being made; every member shown here is static
        /// and is called through the class name.
        /// </summary>
        private LiteModelUtils()
        {
        }

        /// <summary>
        /// Separates the segments of a dotted full name such as "A.B.C". NameIsComposite,
        /// FindElementByFullName and both Request*Namespace methods split or test names on this
        /// character.
        /// </summary>
        const char CHAR_Separator  = '.';
        /// <summary>
        /// Starts the arity suffix in a signature part, as in "List`1". FormSignaturePart writes
        /// it, and RemoveSignaturePart and HasGenericNameSeparator search for it.
        /// </summary>
        const char CHAR_AccentChar = '`';
        

        /// <summary>
        /// Adds the arity suffix to a name. For baseName "Dictionary" and paramsCount 2 the result
        /// is "Dictionary`2". A count of 0 returns the base name unchanged, so non-generic names
        /// never carry a suffix.
        /// </summary>
        static private string	FormSignaturePart(string baseName, int paramsCount)
        {
            if (paramsCount == 0)
                return baseName;

            // String concatenation turns both the char and the count into text, giving base + "`"
            // + count.
            return baseName + CHAR_AccentChar + paramsCount;
           
        }

        /// <summary>
        /// True when the name has at least one separator, so "System.Text" is composite and "Text"
        /// is not. Null gives false. FindTypeOrNamespace uses this to choose between a path walk
        /// and a single-level lookup.
        /// </summary>
        static private bool NameIsComposite(string name)
        {
            if (name == null)
                return false;

            return name.IndexOf(CHAR_Separator) > -1;
        }

        /// <summary>
        /// Asks the element's project whether its names are compared case-sensitively. With no
        /// element or no project the answer falls back to false, so the NamesMatch overloads that
        /// use it ignore case.
        /// </summary>
        static private bool IsCaseSensitive(IElement element)
        {
            if (element == null)
                return false;

            IProjectElement project = element.Project;
            if (project == null)
                return false;

            return project.IsCaseSensitive(element);
        }

        /// <summary>
        /// Scans a collection and adds each item that is an IElement and a type or namespace. With
        /// findRecursive set it also descends into that item through the IElement overload. Items
        /// that fail either test are skipped, and their descendants are not visited. A null
        /// collection adds nothing.
        /// </summary>
        static private void CollectTypesOrNamespaces(IElementCollection collection, ICollection elements, bool findRecursive)
        {
            if (elements == null)
                return;

            IEnumerator enumerator = elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IElement son = enumerator.Current as IElement;
                if (son == null)
                    continue;

                if (!ElementFilters.IsTypeOrNamespace(son))
                    continue;

                collection.Add(son);

                // The IElement overload looks into son's members if son is a type, or into its
                // types and namespaces if son is a namespace.
                if (findRecursive)
                    CollectTypesOrNamespaces(collection, son, findRecursive);

            }
        }

        /// <summary>
        /// Chooses where to look by the kind of element. A type contributes the nested entries
        /// found among its members. A namespace contributes its types, then its sub-namespaces. A
        /// source file contributes its top-level elements. The element itself is never added here;
        /// the collection overload adds it before calling in. Any other kind of element adds
        /// nothing.
        /// </summary>
        static private void CollectTypesOrNamespaces(IElementCollection collection, IElement element, bool findRecursive)
        {
            if (collection == null || element == null)
                return;

            if (ElementFilters.IsTypeOrNamespace(element))
            {


                // Nested types are held in a type's member list, so Members is scanned rather than
                // Children.
                if (element is ITypeElement)
                {
                    CollectTypesOrNamespaces(collection, ((ITypeElement)element).Members, findRecursive);
                    return;
                }

                if (element is INamespaceElement)
                {
                    INamespaceElement unit = (INamespaceElement)element;
                    // Types are gathered before sub-namespaces, so in the output a namespace's
                    // types come before its nested namespaces. With recursion, each entry's
                    // descendants follow straight after it.
                    CollectTypesOrNamespaces(collection, unit.Types, findRecursive);
                    CollectTypesOrNamespaces(collection, unit.Namespaces, findRecursive);
                    return;
                }

            }//ifTypeElement
            else if (element is ISourceFile)
            {
                // GetFileElements uses the project's cached element list for the file when there
                // is one, and the file's own children otherwise.
                IElementCollection elements = GetFileElements(element as ISourceFile);
                CollectTypesOrNamespaces(collection, elements, findRecursive);
            }
        }

        /// <summary>
        /// Follows project, then SourceModel, then FileTables, then this file's entry, and returns
        /// the entry's LiteElements. Any missing link returns null, which sends GetFileElements to
        /// its fallback. sourceFile itself must not be null, because its Project is read at once.
        /// </summary>
        static private IElementCollection GetFileLiteElements(ISourceFile sourceFile)
        {
            IProjectElement project = sourceFile.Project;
            if (project == null)
                return null;

            ProjectSourceModelCache cache = project.SourceModel;
            if (cache == null || cache.FileTables == null)
                return null;

            // An entry of any type other than FileReferencesCache becomes null through the as-cast
            // and is treated the same as a missing entry.
            FileReferencesCache metaTable = cache.FileTables[sourceFile] as FileReferencesCache;
            if (metaTable == null)
                return null;

            return metaTable.LiteElements;
        }

        /// <summary>
        /// A null or absent cached list means no cached data is available, so the file's own
        /// Children are returned instead.
        /// </summary>
        static private IElementCollection GetFileElements(ISourceFile sourceFile)
        {
            IElementCollection res = GetFileLiteElements(sourceFile);
            if (res != null)
                return res;

            return sourceFile.Children;
        }

        /// <summary>
        /// Adds every nested type found among a type's members. With findRecursive set, it recurses
        /// into each one, so the output is a depth-first preorder list of nested types. Members
        /// that are not types are ignored, and a null collection, type or member list adds nothing.
        /// </summary>
        static private void CollectTypes(IElementCollection collection, ITypeElement element, bool findRecursive)
        {
            if (collection == null || element == null || element.Members == null)
                return;
            IMemberElementCollection members = element.Members;
            // The member count is read once into i before the loop; j is the running index.
            for (int i = members.Count, j = 0; j < i;j++)
            {
                ITypeElement type = members[j] as ITypeElement;
                if (type == null)
                    continue;

                collection.Add(type);
                if (findRecursive)
                    CollectTypes(collection, type, findRecursive);

            }

        }


        /// <summary>
        /// Resolves a dotted path one segment at a time. names[startIdx] is matched among
        /// start.Children, the next segment among the matched element's children, and so on. For
        /// names {"A","B","C"} with startIdx 1, B is found under start, then C under B, and C is
        /// returned. The first matching child wins. A missing segment, a null argument or an index
        /// out of range gives null.
        /// </summary>
        static private IElement FindInElement(IElement start, string[] names, int startIdx, bool caseSensitive)
        {
            if (start == null || names == null || startIdx < 0 || startIdx >= names.Length)
                return null;

            string name = string.Empty;
            IElement parent = start;
            IElementCollection collection = start.Children;
            if (collection == null)
                return null;

            for (int i = startIdx; i < names.Length;i++ )
            {
                // parent is reset for each segment so the check after the inner loop can tell
                // whether this segment was found.
                parent = null;
                name = names[i];
                for (int j = 0; j < collection.Count;j++ )
                {
                    if (NamesMatch(collection[j], name, caseSensitive))
                    {
                        parent = collection[j];
                        break;//name matched
                    }
                }//for

                // If any one segment is missing, the whole path fails, even when earlier segments
                // resolved.
                if (parent == null)
                    return null;//name not found

                // The next segment is searched only among the children of the element just
                // matched.
                collection = parent.Children;

            }//for

            return parent;

        }

        /// <summary>
        /// Scans nodes in order and returns the first IBaseVariable whose signature part matches
        /// name, using that variable's project case rule. Children of IInExpression elements are
        /// searched recursively. No other nested element is opened, so declarations deeper in other
        /// kinds of nodes are not seen. A null collection or no match gives null.
        /// </summary>
        static private IElement FindLocalDeclarationInNodes(ICollection nodes, string name)
        {
            if (nodes == null)
                return null;

            IEnumerator enumerator = nodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IElement element = enumerator.Current as IElement;
                // The same item is cast twice. element is used to test for IInExpression, and
                // local is used for the variable match.
                IBaseVariable local = enumerator.Current as IBaseVariable;

                if (local != null && NamesMatch(local, name))
                    return local;

                if (element is IInExpression)
                {
                    local = FindLocalDeclarationInNodes(element.Children, name) as IBaseVariable;
                    if (local != null)
                        return local;
                }

            }//while

            return null;
        }


        /// <summary>
        /// Returns the method's implicit variable only when the method reports having one and its
        /// name matches. Any other case returns null.
        /// </summary>
        static private IElement FindMethodImplicitLocalDeclaration(IMethodElement method, string name)
        {
            if (method == null)
                return null;

            if (!method.HasImplicitVariable)
                return null;

            if (NamesMatch(method.ImplicitVariable, name))
                return method.ImplicitVariable;

            return null;
        }

        /// <summary>
        /// Only a method scope can supply an implicit variable here; any other scope returns null,
        /// property scopes included.
        /// </summary>
        static private IElement FindImplicitLocalDeclaration(IElement scope, string name)
        {
            if (scope is IMethodElement)
                return FindMethodImplicitLocalDeclaration((IMethodElement)scope, name);

            return null;
        }

        /// <summary>
        /// Non-recursive form: only direct children that pass the filter are collected, and element
        /// itself is not a candidate.
        /// </summary>
        static private void CollectElements(IElementCollection list, IElement element, IElementFilter filter)
        {
            CollectElements(list, element, false, filter);
        }

        /// <summary>
        /// Works in two modes. Non-recursive: each direct child that passes filter is added.
        /// Recursive: element itself is added if it passes, then each child that passes is recursed
        /// into, so a child that fails is skipped together with its whole subtree. An element whose
        /// Children is null returns before any check, so in recursive mode such a leaf is not
        /// added. filter must not be null.
        /// </summary>
        static private void CollectElements(IElementCollection list, IElement element, bool findRecursive, IElementFilter filter)
        {
            if (list == null || element == null || element.Children == null)
                return;

            // Only in recursive mode is the starting element a candidate. For example,
            // GetNamespaces(ns, true) includes ns itself when it is a namespace.
            if (findRecursive
                && filter.Apply(element))
                list.Add(element);

            IElementCollection children = element.Children;
            if (children == null)
                return;

            for (int count = children.Count, i = 0; i < count;i++)
            {
                IElement son = element.Children[i];
                if (!filter.Apply(son))
                    continue;

                // In recursive mode, adding happens in the recursive call instead, where the child
                // is tested again as that call's root.
                if (!findRecursive)
                    list.Add(son);

                if (findRecursive)
                    CollectElements(list, son, findRecursive, filter);

            }//for
        }//CollectElements


        /// <summary>
        /// Climbs from the given type through its enclosing types and returns the first member
        /// whose name matches the reference's signature part. For a reference to "count" inside
        /// Outer.Inner, Inner is searched first, then Outer. The climb ends once scope is no longer
        /// a type, for example when ParentType leads out of the type chain.
        /// </summary>
        static private IElement FindFieldDeclaration(IElement scope, IElement reference)
        {
            if (scope == null || reference == null)
                return null;

            while (scope is ITypeElement)//go upstairs through the scopes
            {

                // Matching goes through FindLocalDeclarationInNodes, so only members that
                // implement IBaseVariable can be returned from here.
                IElement field = FindFieldInType(scope as ITypeElement, reference); //look for a member: field or property
                if (field != null)
                    return field;

                // ParentType moves to the enclosing type; the climb ends when there is none.
                scope = scope.ParentType;
            }
            
            return null;
        }

        /// <summary>
        /// Compares the reference's full signature part, including any arity suffix and qualifier,
        /// against each member of the type.
        /// </summary>
        static private IElement FindFieldInType(ITypeElement scope, IElement reference)
        {
            if (scope == null || reference == null)
                return null;

            // FindLocalDeclarationInNodes compares using each member's project case rule, not a
            // flag from the caller.
            return FindLocalDeclarationInNodes(scope.Members, GetSignaturePart(reference));
        }




		/// <summary>
		/// Rules a method out as an event handler when it is an activated generic, a constructor, a
		/// destructor, an explicit interface member, extern or an override. This is checked before
		/// any parameter types are resolved.
		/// </summary>
		static private bool AreValidEventAttributes(IMethodElement method)
		{
			return	!method.IsActivatedGeneric
				&&	!method.IsConstructor
				&&	!method.IsDestructor
				&&	!method.IsExplicitInterfaceMember
				&&	!method.IsExtern
				&&	!method.IsOverride;
		}

		/// <summary>
		/// Takes the type returned by GetElementType of the parameter's declared type, resolves it
		/// through the shared source tree resolver, and asks the resolved declaration whether it Is
		/// typeName. A missing parameter, type or resolution gives false. The result therefore
		/// rests on ITypeElement.Is.
		/// </summary>
		static private bool IsValidParameterType(IParameterElement param, string typeName)
		{
			if (param == null || typeName == null)
				return false;

			if (param.Type == null)
				return false;
			ITypeReferenceExpression type = param.Type;
			if (type == null)
				return false;
			ITypeReferenceExpression baseType = type.GetElementType();
			ITypeElement declaration = ParserServices.SourceTreeResolver.ResolveType(baseType) as ITypeElement;
			if (declaration == null)
				return false;

			return declaration.Is(typeName);
		}

		/// <summary>
		/// Accepts exactly two shapes: one parameter of type System.EventArgs, or two parameters
		/// typed System.Object then System.EventArgs, as judged by IsValidParameterType. Any other
		/// parameter count, including zero, returns false.
		/// </summary>
		static private bool ParametersHaveEventSignature(IMethodElement method)
		{
			if (method.Parameters.Count == 1)
			{
				IParameterElement arg = method.Parameters[0];
				return IsValidParameterType(arg, "System.EventArgs");
			}
			else if (method.Parameters.Count == 2)
			{
				IParameterElement senderParam = method.Parameters[0];
				IParameterElement dataParam = method.Parameters[1];
				return	IsValidParameterType(senderParam, "System.Object")
					&&	IsValidParameterType(dataParam, "System.EventArgs");
			}

			return false;
		}

		/// <summary>
		/// Returns the method's only reference. If FindAllReferences finds none, or more than one,
		/// the result is null, and EventSubscriptionExists then reports no subscription.
		/// </summary>
		static private IElement GetEventReference(IMethodElement method)
		{
			if (method == null)
				return null;

			// Reference search over the whole model runs here, which is why IsEventHandler calls
			// it last.
			IElementCollection references = method.FindAllReferences();
			if (references == null)
				return null;
			if (references.Count != 1)
				return null;

			return references[0];
		}

		/// <summary>
		/// Counts as subscribed when the single reference sits inside an AddHandler element, or
		/// inside an assignment whose right-hand side names the method, as checked by
		/// ValidateAssignment.
		/// </summary>
		static private bool EventSubscriptionExists(IMethodElement method)
		{
			IElement reference = GetEventReference(method);
			if (reference == null)
				return false;

			// Any AddHandler ancestor of the reference is enough; no name check is made on this
			// path.
			if (reference.GetParent(LanguageElementType.AddHandler) != null)
				return true;

			IAssignmentStatement assignment = GetEventAssignment(method, reference);
			if (assignment == null)
				return false;

			return true;
		}

		/// <summary>
		/// Picks the argument that names the handler in a delegate creation. In C# it is the only
		/// argument; in C++ it is the second of exactly two. For example, new EventHandler(OnClick)
		/// in C# yields OnClick. Any other count or language returns null.
		/// </summary>
		static private IExpression GetEventNameExpression(IExpressionCollection arguments)
		{
			if (arguments == null)
				return null;
			if (arguments.Count < 1)
				return null;

			if (arguments.Count == 1 && ParserServices.LanguageService.IsCSharp)
				return arguments[0];
			else if (	arguments.Count == 2
					&&	ParserServices.LanguageService.IsCPlusPlus)
				return arguments[1];

			return null;
		}

		/// <summary>
		/// Accepts the assignment when its right-hand side is either a delegate creation whose
		/// handler argument, or a plain element reference, has the same Name as the method. Any
		/// other right-hand side, or a name mismatch, returns null.
		/// </summary>
		static private IAssignmentStatement ValidateAssignment(IMethodElement method, IAssignmentStatement assignment)
		{
			if (method == null || assignment == null)
				return null;

			IExpression eventName = null;
			IExpression assignmentRHS = assignment.Expression;
			if (assignmentRHS is IObjectCreationExpression)
				eventName = GetEventNameExpression(((IObjectCreationExpression)assignmentRHS).Arguments);
			else if (assignmentRHS is IElementReferenceExpression)
				eventName = assignmentRHS;
			if (eventName == null)
				return null;

			// Plain ordinal string comparison: it is case-sensitive and ignores signature parts,
			// unlike NamesMatch.
			if (eventName.Name != method.Name)
				return null;

			return assignment;
		}

		static private IAssignmentStatement GetEventAssignment(IMethodElement method, IElement reference)
		{
			if (method == null || reference == null)
				return null;

			// Uses the nearest enclosing Assignment of the reference; ValidateAssignment then
			// decides whether its right-hand side names this method.
			IAssignmentStatement assignment = reference.GetParent(LanguageElementType.Assignment) as IAssignmentStatement;
			if (assignment == null)
				return null;

			return ValidateAssignment(method, assignment);
		}











        /// <summary>
        /// Decided entirely by ElementFilters.IsType.
        /// </summary>
        static public bool IsTypeDeclaration(IElement element)
        {
            return ElementFilters.IsType(element);
        }

        /// <summary>
        /// Only the Class and Struct element types qualify; any other kind, Interface included,
        /// returns false.
        /// </summary>
        static public bool IsClassOrStruct(IElement element)
        {
            if (element == null)
                return false;

            return element.ElementType == LanguageElementType.Class || element.ElementType == LanguageElementType.Struct;
        }

		/// <summary>
		/// Checks run in a fixed order. Handles clauses settle the question at once. Otherwise the
		/// modifier checks come first, then parameter types are resolved, and the reference search
		/// comes last. method must not be null, because HandlesExpressions is read first.
		/// </summary>
		static public bool IsEventHandler(IMethodElement method)
		{
			if (method.HandlesExpressions != null && method.HandlesExpressions.Count > 0)
				return true;

			if (!AreValidEventAttributes(method))
				return false;
			if (!ParametersHaveEventSignature(method))
				return false;
			if (!EventSubscriptionExists(method))
				return false;

			return true;
		}

        static public bool IsInterface(IElement element)
        {
            if (element == null)
                return false;

            return element.ElementType == LanguageElementType.Interface;
        }

        /// <summary>
        /// True when the member lists explicit Implements entries, or when some interface among all
        /// base types of its parent type has a member whose signature matches, as judged by
        /// SignatureHelper with the shared resolver. Base types that are not interfaces are
        /// skipped, and the search stops at the first match.
        /// </summary>
        static public bool IsInterfaceImplementedMember(IMemberElement member)
        {
            if (member == null)
                return false;

            if (member.Implements != null && member.Implements.Count > 0)
                return true;

            ITypeElement type = member.ParentType;
            // The full ancestor list comes from the source model service; an empty or null list
            // means no interface can be implemented implicitly.
            ITypeElement[] ancestors = ParserServices.SourceModelService.GetAllBaseTypes(type);

            if (ancestors == null || ancestors.Length == 0)
                return false;

            for (int i = 0; i < ancestors.Length; i++)
            {
                IInterfaceElement persumableIntf = ancestors[i] as IInterfaceElement;
                if (persumableIntf != null)
                {
                    for (int j = 0; j < persumableIntf.Members.Count; j++)
                    {
                        IMemberElement dstAncestorMember = persumableIntf.Members[j];
                        // Members without parameters reach SignatureHelper as null through the
                        // as-casts, so their outcome is left to SignaturesMatch.
                        if (SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, member as IWithParameters, dstAncestorMember as IWithParameters))
                            return true;
                    }
                }//if uintf
            }//for

            return false;
        }

        static public bool IsNamespace(IElement element)
        {
            if (element == null)
                return false;

            return element.ElementType == LanguageElementType.Namespace;
        }

        /// <summary>
        /// True for types and namespaces alike; FindTypeOrNamespaceInParents uses it to skip
        /// non-scope parents while climbing.
        /// </summary>
        static public bool IsTypeDeclarationOrNamespace(IElement element)
        {
            return IsTypeDeclaration(element) || IsNamespace(element);
        }

        static public bool IsMember(IElement element)
        {
            return ElementFilters.IsMember(element);
        }

        /// <summary>
        /// Enum elements always count as non-private, whatever their modifiers; every other element
        /// is judged by ElementFilters.IsNonPrivateMember. Null gives false.
        /// </summary>
        static public bool IsNonPrivateMember(IElement element)
        {
            if (element == null)
                return false;

            //sets without modifiers are also public
            if (element is IEnumElement)
                return true;

            return ElementFilters.IsNonPrivateMember(element);
        }

        /// <summary>
        /// Enum elements return false before any member check. For the rest,
        /// ElementFilters.IsMember must accept the element before it is cast. The cast assumes that
        /// any element IsMember accepts implements IMemberElement; otherwise it would throw
        /// InvalidCastException.
        /// </summary>
        static public bool IsStaticMember(IElement element)
        {
            if (element == null)
                return false;

            if (element.ElementType == LanguageElementType.EnumElement)
                return false;

            if (!IsMember(element))
                return false;

            IMemberElement member = (IMemberElement)element;

            if (member == null)
                return false;

            return member.IsStatic;
        }

        static public bool IsEnumElement(IElement element)
        {
            return element != null && element.ElementType == LanguageElementType.EnumElement;
        }

        /// <summary>
        /// Returns the declared type reference of an IHasType element, and null for any other
        /// element. As a side effect, a type reference with no parent that supports
        /// IElementModifier is attached to element, so later parent walks from the type lead back
        /// to its declarer.
        /// </summary>
        static public ITypeReferenceExpression GetElementType(IElement element)
        {
            if (element == null)
                return null;

            ITypeReferenceExpression type = null;
            if (element is IHasType)
                type = ((IHasType)element).Type;

            if(type != null && type.Parent == null && type is IElementModifier)
            {
                IElementModifier modifier = (IElementModifier)type;
                modifier.SetParent(element);
            }

            return type;
        }

        /// <summary>
        /// Empty or null base names give an empty string, a missing or empty parameter list keeps
        /// the bare name, and otherwise the count becomes the suffix. For example, "List" declared
        /// with &lt;T&gt; becomes "List`1".
        /// </summary>
        static public string FormSignaturePart(string baseName, ITypeParameterCollection typeParameters)
        {
            if (baseName == null || baseName.Length == 0)
                return string.Empty;

            if (typeParameters == null || typeParameters.Count == 0)
                return baseName;

            return FormSignaturePart(baseName, typeParameters.Count);
        }

        /// <summary>
        /// The same rule applied to type arguments, so a reference List&lt;int&gt; and a
        /// declaration List&lt;T&gt; both produce "List`1" and can be matched.
        /// </summary>
        static public string FormSignaturePart(string baseName, ITypeReferenceExpressionCollection arguments)
        {
            if (baseName == null || baseName.Length == 0)
                return string.Empty;

            if (arguments == null || arguments.Count == 0)
                return baseName;

            return FormSignaturePart(baseName, arguments.Count);
        }

        /// <summary>
        /// Default form: arity suffix and name qualifier both included.
        /// </summary>
        static public string GetSignaturePart(IElement element)
        {
            return GetSignaturePart(element, true);
        }

        static public string GetSignaturePart(IElement element, bool useTypeArguments)
        {
            return GetSignaturePart(element, useTypeArguments, true);
        }
        /// <summary>
        /// True when the type parameter names of genericElement equal, position by position, the
        /// names of genericQualifier's type arguments, and the counts agree. Parameters (T, U)
        /// against arguments (T, U) give true; against (T, V) they fail at index 1. Names are
        /// compared with ordinal ==. A missing side or list gives false.
        /// </summary>
        static private bool TypeArgumentsAreEqual(IGenericElement genericElement, IGenericExpression genericQualifier)
        {
            if (genericElement == null || genericQualifier == null)
                return false;

            if (genericQualifier.TypeArguments == null || genericElement.TypeParameters == null)
                return false;

            if (genericElement.TypeParameters.Count != genericQualifier.TypeArguments.Count)
                return false;

            for (int i = genericElement.TypeParameters.Count, j = 0; j < i; j++ )
            {
                ITypeParameter argument = genericElement.TypeParameters[j];
                ITypeReferenceExpression parameter = genericQualifier.TypeArguments[j];

                if (parameter.Name != argument.Name)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Checks whether a member's own type parameters repeat its name qualifier's type
        /// arguments. A non-generic member, or a qualifier that is not a generic expression, gives
        /// false.
        /// </summary>
        static private bool IsQualifierTypeParameters(IMemberElement member)
        {
            if (member == null)
                return false;

            return TypeArgumentsAreEqual(member as IGenericElement, member.NameQualifier as IGenericExpression);
        }
        /// <summary>
        /// Builds the name used for matching. The element's cleaned-up name comes first. When
        /// useNameQualifier is set and the member has a reference-expression qualifier, that
        /// qualifier's FullSignature and "::" are prefixed, so qualifier "IFoo" and name "Bar" give
        /// "IFoo::Bar". When useTypeArguments is set, an arity suffix is then chosen by the kind of
        /// element.
        /// </summary>
        static public string GetSignaturePart(IElement element, bool useTypeArguments, bool useNameQualifier)
        {
            if (element == null)
                return string.Empty;

            string name = SourceModelUtils.CleanUpName(element.Name);

            if (element is IMemberElement)
            {
                IMemberElement member = (IMemberElement)element;
                if (useNameQualifier)
                {
                    if (member.NameQualifier != null && (member.NameQualifier is IReferenceExpression))
                    {
                        IReferenceExpression qualifier = (IReferenceExpression)member.NameQualifier;
                        name = qualifier.FullSignature + "::" + name;
                    }
                }
            }


            if (useTypeArguments)
            {
                // Type references are tested before generic elements and expressions, so a type
                // reference always takes its suffix from its own arguments or arity.
                ITypeReferenceExpression reference = element as ITypeReferenceExpression;
                if (reference != null)
                {
                    ITypeReferenceExpressionCollection parameters = reference.TypeArguments;
                    if (parameters != null && parameters.Count > 0)
                        return FormSignaturePart(name, parameters);

                    // With no explicit type arguments, the reference's TypeArity decides the
                    // suffix; an arity of 0 leaves the name bare.
                    return FormSignaturePart(name, reference.TypeArity);
                }
                // A generic element gets its parameter count as the suffix, unless it is a member
                // whose type parameters just repeat its qualifier's type arguments; then the name
                // is returned without a suffix. A generic element that is not a member gets the
                // suffix, because IsQualifierTypeParameters receives null.
                if (element is IGenericElement && !IsQualifierTypeParameters(element as IMemberElement))
                    return FormSignaturePart(name, ((IGenericElement)element).TypeParameters);
                // A generic expression takes its suffix from its own type-argument count.
                if (element is IGenericExpression)
                    return FormSignaturePart(name, ((IGenericExpression)element).TypeArguments);
            }

            return name;
        }

        /// <summary>
        /// The case rule comes from the element's project; an element with no project is compared
        /// ignoring case.
        /// </summary>
        static public bool NamesMatch(IElement element, string name)
        {
            return NamesMatch(element, name, IsCaseSensitive(element));
        }

        static public bool NamesMatch(IElement element, string name, bool isCaseSensitive)
        {
            return NamesMatch(element, name, isCaseSensitive, true);
        }

        /// <summary>
        /// A null element never matches. Otherwise the element's signature part, with or without
        /// the arity suffix, is compared to name. For example, a generic type List&lt;T&gt; matches
        /// "List`1" but not "List" while useTypeArguments is true.
        /// </summary>
        static public bool NamesMatch(IElement element, string name, bool isCaseSensitive, bool useTypeArguments)
        {
            if (element == null)
                return false;


            return NamesMatch(GetSignaturePart(element, useTypeArguments), name, isCaseSensitive);
        }

        static public bool NamesMatch(IElement first, IElement second)
        {
            return NamesMatch(first, second, true);
        }

        /// <summary>
        /// Both sides are reduced to signature parts; the case rule is taken from first's project
        /// only.
        /// </summary>
        static public bool NamesMatch(IElement first, IElement second, bool useTypeArguments)
        {
            if (first == null || second == null)
                return false;

            string firstName = GetSignaturePart(first, useTypeArguments);
            string secondName = GetSignaturePart(second, useTypeArguments);
            return NamesMatch(firstName, secondName, IsCaseSensitive(first));
        }

        /// <summary>
        /// Same as above, with the case rule given by the caller instead of taken from a project.
        /// </summary>
        static public bool NamesMatch(IElement first, IElement second, bool isCaseSensitive, bool useTypeArguments)
        {
            if (first == null || second == null)
                return false;

            string firstName = GetSignaturePart(first, useTypeArguments);
            string secondName = GetSignaturePart(second, useTypeArguments);
            return NamesMatch(firstName, secondName, isCaseSensitive);
        }

        /// <summary>
        /// Uses string.Compare with ignoreCase set to the negation of caseSensetive, under the
        /// invariant culture. Two nulls compare equal and give true; null against a non-null name
        /// gives false. With caseSensetive false, "List`1" matches "list`1".
        /// </summary>
        static public bool NamesMatch(string srcName, string dstName, bool caseSensetive)
        {
            return string.Compare(srcName, dstName, !caseSensetive, CultureInfo.InvariantCulture) == 0;
        }

        /// <summary>
        /// Compares the element's FullName against a dotted location such as "A.B.C" under the
        /// project's case rule. No signature processing is done, so the location must be spelled as
        /// FullName produces it.
        /// </summary>
        static public bool LocationsMatch(IElement element, string location)
        {
            if (element == null)
                return false;

            return NamesMatch(element.FullName, location, IsCaseSensitive(element));
        }

        static public IElement FindElement(ICollection elements, string name)
        {
            return FindElement(elements, name, true);
        }
        static public IElement FindElement(ICollection elements, string name, bool caseSensitive)
        {
            return FindElement(elements, name, caseSensitive, true);
        }

        /// <summary>
        /// Linear search that returns the first element, in enumeration order, whose signature part
        /// matches name. Items that are not IElement are skipped. A null or empty collection gives
        /// null.
        /// </summary>
        static public IElement FindElement(ICollection elements, string name, bool caseSensitive, bool useTypeArguments)
        {
            if (elements == null || elements.Count == 0)
                return null;

            IEnumerator enumerator = elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IElement element = enumerator.Current as IElement;
                if (element == null)
                    continue;

                if (NamesMatch(element, name, caseSensitive, useTypeArguments))
                    return element;
            }

            return null;
        }

        static public IElementCollection FindElements(ICollection elements, string name)
        {
            return FindElements(elements, name, true);
        }
        static public IElementCollection FindElements(ICollection elements, string name, bool caseSensitive)
        {
            return FindElements(elements, name, caseSensitive, true);
        }
        /// <summary>
        /// Same matching as FindElement, but every match is collected. It never returns null; an
        /// empty collection means nothing matched or the input was empty.
        /// </summary>
        static public IElementCollection FindElements(ICollection elements, string name, bool caseSensitive, bool useTypeArguments)
        {
            IElementCollection res = new IElementCollection();

            if (elements == null || elements.Count == 0)
                return res;

            IEnumerator enumerator = elements.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IElement element = enumerator.Current as IElement;
                if (element == null)
                    continue;

                if (NamesMatch(element, name, caseSensitive, useTypeArguments))
                    res.Add(element);
            }

            return res;
        }
        /// <summary>
        /// Delegates to FindParentType on the shared resolver.
        /// </summary>
        static private ITypeElement GetParentType(IElementReferenceExpression expression)
        {
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

            return resolver.FindParentType(expression);
        }

        /// <summary>
        /// Looks up a declaration by the element's signature part, then keeps it only if it is an
        /// ILocalDeclaration that DeclarationTester.IsSuitableForLocalReference accepts for this
        /// reference. Any other result of the search gives null, including an implicit variable
        /// that is not an ILocalDeclaration.
        /// </summary>
        static public IElement FindLocalDeclaration(IElement element)
        {
            if (element == null)
                return null;

            IElement val = FindLocalDeclaration(element, GetSignaturePart(element));
            if (!(val is ILocalDeclaration))
                return null;

            ILocalDeclaration local = (ILocalDeclaration)val;

            if (!DeclarationTester.IsSuitableForLocalReference(local, element))
                return null;

            return local;

        }

        /// <summary>
        /// Walks backwards through scopes. Each step checks current, then moves to current's
        /// previous sibling, or up to its parent when current is the first child. The new position
        /// is checked as a variable, optionally resolved through using declarations, searched
        /// inside, and checked for an implicit variable if it is a member. The walk then recurses
        /// from the new position until a match, a missing parent, or a member boundary other than
        /// an accessor. parentBlock is only required to be non-null.
        /// </summary>
        static private IElement FindLocalDeclaration(IElement parentBlock, IElement start, IElement current, SiblingHelper helper, string name)
        {
            if (parentBlock == null || current == null)
                return null;

            // The starting element itself ends the search when it is a matching variable
            // declaration.
            if (current is IBaseVariable)
                if (NamesMatch(current, name))
                    return current;


            // A null helper is built for current's level; the public entry passes one already
            // built for start.
            if (helper == null)
                helper = new SiblingHelper(current);

            // previousExist records whether this step went to a sibling (true) or climbed to the
            // parent (false). Which of the two happened decides whether the new position is
            // searched inside below.
            bool previousExist = true;
            IElement previous = helper.GetPreviousSibling(current);
            if (previous == null)
            {
                previousExist = false;
                // When current has no previous sibling, the walk climbs to the parent. A null
                // parent means the top was reached and the search fails.
                previous = current.Parent;
                if (previous == null)
                    return null;

                // The helper is rebuilt so the next step can take the parent's own previous
                // sibling.
                helper = new SiblingHelper(previous);

            }

            if (previous == null)
                return null;


            // A preceding declaration with the name ends the search, as when "int x = 1;" comes
            // before a use of x.
            if (previous is IBaseVariable)
            {
                if (NamesMatch(previous, name))
                    return previous;
            }

            ILanguageService languageService = ParserServices.LanguageService;


            IExpression startExpression = start as IExpression;

            // Only when the search started from an expression, and the language reports
            // root-member support, is a UsingDeclarationResolver asked to resolve name from this
            // position. Only a variable result is accepted.
            if (startExpression != null && languageService.SupportsRootMembers())
            {
                UsingDeclarationResolver resolver = new UsingDeclarationResolver();
                IElement element = resolver.ResolveUsing(previous, startExpression, name);
                if (element != null && element is IBaseVariable)
                    return element;

            }

            IElement local = null;
            // A parent reached by climbing is searched through its direct children and any
            // IInExpression descendants; a preceding sibling is searched into only when it is an
            // expression.
            if (!previousExist || previous is IExpression)
            {
                local = FindLocalDeclarationInNodes(previous.Children, name);
                if (local != null)
                    return local;
            }




            // At a method or property boundary, its implicit variable is checked; through
            // FindImplicitLocalDeclaration, only methods can supply one.
            if (previous is IMemberElement && !(previous is IBaseVariable))
            {	//previous is property or method
                local = FindImplicitLocalDeclaration(previous, name);
                if (local != null)
                    return local;

                // Accessors of properties and events let the walk continue up to the enclosing
                // property or event; any other member boundary ends the search with null.
                if (!(previous.Parent is IPropertyElement) && !(previous.Parent is IEventElement))
                    return null;
            }

            // Continues from previous, with the helper that matches previous's level.
            return FindLocalDeclaration(parentBlock, start, previous, helper, name);
        }

        /// <summary>
        /// Public entry point. parentMethodOrProperty is the nearest enclosing method, property,
        /// event, HtmlAttribute, anonymous method or lambda. A start with none of these ancestors
        /// yields null at once in the private walk. An empty or null name returns null.
        /// </summary>
        static public IElement FindLocalDeclaration(IElement start, string name)
        {
            if (start == null || name == null || name.Length == 0)
                return null;

            IElement parentMethodOrProperty = start.GetParent(LanguageElementType.Method, LanguageElementType.Property, LanguageElementType.Event, LanguageElementType.HtmlAttribute, LanguageElementType.AnonymousMethodExpression, LanguageElementType.LambdaExpression);
            SiblingHelper helper = new SiblingHelper(start);
            return FindLocalDeclaration(parentMethodOrProperty, start, start, helper, name);
        }


        /// <summary>
        /// Resolves an element to a field declaration. A variable is returned only when it is a
        /// field. A reference expression qualifies when it has no source and no local declaration
        /// with its name is found, or when its source is a this-reference. The enclosing type chain
        /// is then searched. "count" with a local count in scope gives null, while "this.count"
        /// skips the local check.
        /// </summary>
        static public IElement FindFieldDeclaration(IElement element)
        {
            if (element is IBaseVariable)
                return ((IBaseVariable)element).IsField ? element : null;

            IElementReferenceExpression expression = element as IElementReferenceExpression;
            if (expression == null)
                return null;

            if (expression.Source == null)
            {
                // A local with the same name takes precedence over the field, so finding one makes
                // the result null.
                IElement local = FindLocalDeclaration(element);
                if (local != null)
                    return null;
            }
            else if (!(expression.Source is IThisReferenceExpression))
                return null;

            // The search for the field starts from the type that the resolver reports as enclosing
            // the expression.
            ITypeElement type = GetParentType(expression);

            return FindFieldDeclaration(type, expression);
        }


        /// <summary>
        /// Defaults: case-sensitive, with arity suffixes.
        /// </summary>
        static public IElement FindMember(ITypeElement element, string name)
        {
            return FindMember(element, name, true);
        }
        static public IElement FindMember(ITypeElement element, string name, bool caseSensitive)
        {
            return FindElement(GetMembers(element), name, caseSensitive, true);
        }
        static public IElement FindMember(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts)
        {
            return FindElement(GetMembers(element), name, caseSensitive, useTypeArguemnts);
        }

        /// <summary>
        /// Depth-first search of the base-type graph. The type's own members are searched first,
        /// then each base type not yet in the visited table, with that base's own bases searched
        /// before the next sibling base. The Hashtable records visited types, so a shared ancestor
        /// is searched once. The starting type is not entered in the table.
        /// </summary>
        static private IMemberElement FindMember(Hashtable types, ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
        {
            if (type == null || name == null || name.Length == 0 || filter == null)
                return null;

            //search in this class
            IMemberElement member = FindMember(type, name, filter);
            if (member != null)
                return member;


            if (!searchInAncestors)
                return null;

            //search in all parents (using recursion)

            ITypeElement[] baseTypes = type.GetBaseTypes();
            // A type with no base types ends the search here.
            if (baseTypes == null || baseTypes.Length == 0)
                return null;

            foreach (ITypeElement baseType in baseTypes)
            {

                // Base types already visited, for example through another inheritance path, are
                // skipped.
                if (types.ContainsKey(baseType))
                    continue;

                types.Add(baseType, null);

                member = FindMember(types, baseType, name, filter, searchInAncestors);
                if (member != null)
                    return member;
            }//for

            return null;
        }//FindMember

        /// <summary>
        /// A fresh visited table is made for each search, so results do not depend on earlier
        /// calls.
        /// </summary>
        static public IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
        {
            Hashtable types = new Hashtable();
            return FindMember(types, type, name, filter, searchInAncestors);
        }        


        /// <summary>
        /// Returns the first member, in declaration order, that passes filter and whose signature
        /// part matches name under the member's project case rule. Missing arguments or a null
        /// member list give null.
        /// </summary>
        static public IMemberElement FindMember(ITypeElement type, string name, IElementFilter filter)
        {
            if (type == null || name == null || name.Length == 0 || filter == null)
                return null;

            if (type.Members == null)
                return null;

            foreach (IElement son in type.Members)
            {
                if (!filter.Apply(son))
                    continue;

                if (NamesMatch(son, name))
                    return son as IMemberElement;
            }

            return null;
        }
        /// <summary>
        /// Seeds the visited table with the starting type, so a base-type chain that leads back to
        /// it is not searched again.
        /// </summary>
        static public IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors)
        {
            if (type == null)
                return null;

            Hashtable typesHash = new Hashtable();

            typesHash.Add(type, type);


            return FindMembers(type, name, filter, searchInAncestors, typesHash);
        }


        /// <summary>
        /// Gathers matches from type, then from every unvisited base type recursively, in
        /// depth-first order. Members with the same name in a class and in its base are therefore
        /// both returned. With searchInAncestors false, only the type's own members are returned.
        /// Bad arguments give null; no matches give an empty collection.
        /// </summary>
        static private IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter, bool searchInAncestors, Hashtable typesHash)
        {
            if (type == null || name == null || name.Length == 0 || filter == null)
                return null;

            LiteMemberElementCollection result = new LiteMemberElementCollection();

            // Matches found directly in this type come before any found in its ancestors.
            IMemberElementCollection members = FindMembers(type, name, filter);
            if (members != null && members.Count > 0)
                result.AddRange(members);


            if (searchInAncestors)
            {

                ITypeElement[] baseTypes = type.GetBaseTypes();
                if (baseTypes == null || baseTypes.Length == 0)
                    return result;

                foreach (ITypeElement baseType in baseTypes)
                {
                    if (typesHash.ContainsKey(baseType))
                        continue;

                    typesHash.Add(baseType, baseType);

                    IMemberElementCollection found = FindMembers(baseType, name, filter, searchInAncestors, typesHash);
                    if (found != null && found.Count > 0)
                        result.AddRange(found);
                }//for else
            }

            return result;
        }//FindMember

        /// <summary>
        /// Matches within this type only. It returns an empty collection when Members is null or
        /// nothing matches, and null only for bad arguments.
        /// </summary>
        static public IMemberElementCollection FindMembers(ITypeElement type, string name, IElementFilter filter)
        {
            if (type == null || name == null || name.Length == 0 || filter == null)
                return null;

            LiteMemberElementCollection result = new LiteMemberElementCollection();

            if (type.Members == null)
                return result;

            foreach (IElement son in type.Members)
            {
                if (!filter.Apply(son))
                    continue;

                // Matches that are not IMemberElement are dropped silently.
                if (NamesMatch(son, name))
                {
                    IMemberElement member = son as IMemberElement;
                    if (member != null)
                        result.Add(member);
                }
            }

            return result;
        }

        static public IElementCollection FindMembers(ITypeElement element, string name)
        {
            return FindMembers(element, name, true);
        }
        static public IElementCollection FindMembers(ITypeElement element, string name, bool caseSensitive)
        {
            return FindMembers(element, name, caseSensitive, true);
        }
        /// <summary>
        /// Searches the type's direct members; GetMembers ignores its recursion flag.
        /// </summary>
        static public IElementCollection FindMembers(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
        {
            return FindElements(GetMembers(element), name, caseSensitive, useTypeArguments);
        }
        /// <summary>
        /// GetFields returns null for a type with no members, and FindElements turns that into an
        /// empty collection.
        /// </summary>
        static public IElementCollection FindFields(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts)
        {
            return FindElements(GetFields(element), name, caseSensitive, useTypeArguemnts);
        }

        static public IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name)
        {
            return FindStaticMembersOrTypes(element, name, true);
        }
        static public IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name, bool caseSensitive)
        {
            return FindStaticMembersOrTypes(element, name, caseSensitive, true);
        }
        /// <summary>
        /// Only static members and nested types are candidates, as selected by
        /// GetStaticMembersOrTypes.
        /// </summary>
        static public IElementCollection FindStaticMembersOrTypes(ITypeElement element, string name, bool caseSensitive, bool useTypeArguemnts)
        {
            return FindElements(GetStaticMembersOrTypes(element), name, caseSensitive, useTypeArguemnts);
        }

        static public IElementCollection FindNonPrivateMembers(ITypeElement element, string name)
        {
            return FindNonPrivateMembers(element, name, true);
        }
        static public IElementCollection FindNonPrivateMembers(ITypeElement element, string name, bool caseSensitive)
        {
            return FindNonPrivateMembers(element, name, caseSensitive, true);
        }
        /// <summary>
        /// Only members that ElementFilters.IsNonPrivateMember accepts are candidates.
        /// </summary>
        static public IElementCollection FindNonPrivateMembers(ITypeElement element, string name, bool caseSensitive, bool useTypeArguments)
        {
            return FindElements(GetNonPrivateMembers(element), name, caseSensitive, useTypeArguments);
        }

        /// <summary>
        /// Filters the direct members with ElementFilters.IsNonPrivateMember. Unlike this class's
        /// own IsNonPrivateMember, enum elements get no special treatment here. A null type or
        /// member list gives an empty collection.
        /// </summary>
        static public IElementCollection GetNonPrivateMembers(ITypeElement element)
        {
            IElementCollection res = new IElementCollection();

            if (element == null || element.Members == null)
                return new IElementCollection();

            IMemberElementCollection members = element.Members;
            IEnumerator enumerator = members.GetEnumerator();
            while (enumerator.MoveNext())
            {
                IElement member = enumerator.Current as IElement;
                if (member == null)
                    continue;
                if (!ElementFilters.IsNonPrivateMember(member))
                    continue;

                res.Add(member);

            }

            return res;
        }

        /// <summary>
        /// Defaults: non-recursive and case-insensitive.
        /// </summary>
        static public IElement FindTypeOrNamespace(IElement element, string name)
        {
            return FindTypeOrNamespace(element, name, false, false);
        }

        /// <summary>
        /// Dotted names are resolved as a path that starts among element's children, or among the
        /// file's top-level elements for a source file, and recursive is not used. Simple names are
        /// matched against the types and namespaces collected under element, at every depth when
        /// recursive is set. "Collections.Generic" searched from namespace System walks
        /// Collections, then Generic.
        /// </summary>
        static public IElement FindTypeOrNamespace(IElement element, string name, bool recursive, bool caseSensitive)
        {
            if (element == null || name == null || name.Length == 0)
                return null;

            if (NameIsComposite(name))
            {
                IElementCollection eltsToSearch = GetElementsToSearch(element);
                return FindElementByFullName(eltsToSearch, name, caseSensitive);
            }
            
            IElementCollection types = GetTypesOrNamespaces(element, recursive);
            return FindElement(types, name, caseSensitive);
        }
        /// <summary>
        /// Source files supply their cached or parsed top-level elements; any other element
        /// supplies its Children.
        /// </summary>
        static private IElementCollection GetElementsToSearch(IElement element)
        {
            if (element == null)
                return null;

            ISourceFile srcFile = element as ISourceFile;
            if (srcFile != null)
                return GetFileElements(srcFile);
            return element.Children;
        }

        /// <summary>
        /// Returns the first element whose FullName equals location under the given case rule.
        /// Empty inputs give null.
        /// </summary>
        static public IElement FindElementByLocation(IElementCollection elements, string location, bool caseSensitive)
        {
            if (elements == null || elements.Count == 0)
                return null;
            if (location == null || location == string.Empty)
                return null;

            for (int idx = 0; idx < elements.Count; idx++)
            {
                IElement child = elements[idx];

                if (child == null)
                    continue;
                if (NamesMatch(child.FullName, location, caseSensitive))
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Collects every element whose FullName matches, each under its own project's case rule.
        /// It returns null rather than an empty collection when the input or the location is empty.
        /// </summary>
        static public IElementCollection FindElementsByLocation(IElementCollection elements, string location)
        {
            if (elements == null || elements.Count == 0)
                return null;
            if (location == null || location == string.Empty)
                return null;

            IElementCollection res = new IElementCollection();
            for (int idx = 0; idx < elements.Count; idx++)
            {
                IElement child = elements[idx];

                if (child == null)
                    continue;
                if (LocationsMatch(child, location))
                    res.Add(child);
            }

            return res;
        }

        /// <summary>
        /// Searches every namespace at any depth below element and compares full names ignoring
        /// case. A match that is not an INamespaceElement becomes null.
        /// </summary>
        static public INamespaceElement FindNamespaceByLocation(IElement element, string location)
        {
            //for all namespaces (from all root level namespaces)
            IElement found = FindElementByLocation(GetNamespaces(element, true), location, false);
            return found as INamespaceElement;
        }

        /// <summary>
        /// Collects the whole type and namespace tree below element before searching, so the cost
        /// grows with the size of that tree.
        /// </summary>
        static public IElement FindTypeOrNamespaceByLocation(IElement element, string location, bool caseSensitive)
        {
            //the whole types and namespaces tree
            IElementCollection types = GetTypesOrNamespaces(element, true);
            return FindElementByLocation(types, location, caseSensitive);
        }
        static public IElementCollection FindTypesOrNamespacesByLocation(IElement element, string location)
        {
            //search in all elements, so we could determine whether
            //the corresponded element is internal
            IElementCollection types = GetTypesOrNamespaces(element, true);
            // Null comes back for an empty tree or an empty location; otherwise the result is a
            // collection, possibly empty.
            return FindElementsByLocation(types, location);
        }

        /// <summary>
        /// Runs the location search under each element and joins the results in order. elements
        /// must not be null.
        /// </summary>
        static public IElementCollection FindTypesOrNamespacesByLocation(IElementCollection elements, string location)
        {
            IElementCollection res = new IElementCollection();

            for (int idx = 0; idx < elements.Count; idx++)
            {
                IElementCollection descendants = FindTypesOrNamespacesByLocation(elements[idx], location);
                if (descendants != null && descendants.Count > 0)
                    res.AddRange(descendants);
            }

            return res;
        }

        static public IElementCollection GetNamespaces(IElement element)
        {
            return GetNamespaces(element, false);
        }
        /// <summary>
        /// The recursive form includes nested namespaces at every depth, and element itself when it
        /// is a namespace.
        /// </summary>
        static public IElementCollection GetNamespaces(IElement element, bool findRecursive)
        {
            IElementCollection res = new IElementCollection();

            if (element == null)
                return res;

            CollectElements(res, element, findRecursive, ElementFilters.Namespace);

            return res;
        }

        static public IElement FindTypeOrNamespaceInParents(IElement element, string name)
        {
            return FindTypeOrNamespaceInParents(element, name, true);
        }
        /// <summary>
        /// Climbs outwards. At each scope it looks for name one level down among the scope's types
        /// and namespaces, then checks the scope's own name, then moves to the nearest ancestor
        /// that is a type or namespace. From a method in class A in namespace N, the method is
        /// tried first, then A's nested types, A, N's contents and N.
        /// </summary>
        static public IElement FindTypeOrNamespaceInParents(IElement element, string name, bool caseSensitive)
        {
            IElement res = null;

            IElement scope = element;

            while (scope != null)
            {
                res = FindTypeOrNamespace(scope, name, false, caseSensitive);
                if (res != null)
                    return res;

                if (NamesMatch(scope, name, caseSensitive))
                    return scope;

                scope = scope.Parent;

                // Parents that are neither types nor namespaces, such as blocks or methods, are
                // skipped.
                while (scope != null && !IsTypeDeclarationOrNamespace(scope))
                    scope = scope.Parent;
            }

            return res;
        }
        /// <summary>
        /// Returns the first direct child whose signature part matches name under that child's
        /// project case rule.
        /// </summary>
        static public IElement FindElementChild(IElement element, string name)
        {
            if (element == null)
                return null;

            IElementCollection children = element.Children;
            if (children == null)
                return null;

            for (int i = 0; i < children.Count; i++)
            {
                IElement child = children[i];
                if (NamesMatch(child, name))
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Splits "A.B.C" on '.', finds "A" among elements, then walks "B" and "C" below it with
        /// FindInElement. A name without a dot is a plain FindElement.
        /// </summary>
        static public IElement FindElementByFullName(IElementCollection elements, string fullName, bool caseSensitive)
        {
            if (elements == null || elements.Count == 0 || fullName == null || fullName.Length == 0)
                return null;

            if (fullName.IndexOf(CHAR_Separator) < 0)
                return FindElement(elements, fullName, caseSensitive);

            string[] names = fullName.Split(new char[] { CHAR_Separator });
            // FindElement compares signature parts with arity, so a segment must carry its suffix
            // to match a generic, as in "Dictionary`2"; "Dictionary" alone does not match it.
            IElement scope = FindElement(elements, names[0], caseSensitive);

            if (scope == null)
                return null;

            return FindInElement(scope, names, 1, caseSensitive);
        }

        /// <summary>
        /// Cuts the name at the first accent: "List`1" becomes "List" and "Name" stays as it is.
        /// Null or empty input gives an empty string.
        /// </summary>
        static public string RemoveSignaturePart(string name)
        {
            if (name == null || name.Length == 0)
                return string.Empty;

            string result = name;
            int idxAccent = result.IndexOf(CHAR_AccentChar);
            if (idxAccent >= 0)
                result = result.Substring(0, idxAccent);

            return result;
        }
        static public bool HasGenericNameSeparator(string name)
        {
            if (name == null || name.Length == 0)
                return false;
            int idxAccent = name.IndexOf(CHAR_AccentChar);
            return idxAccent >= 0;
        }

        /// <summary>
        /// Parameters match when their signature parts match under the source's project case rule
        /// and their type Names are equal by ordinal comparison. A missing parameter or type gives
        /// false.
        /// </summary>
        static public bool ParametersMatch(IParameterElement srcParam, IParameterElement dstParam)
        {
            if (srcParam == null || dstParam == null)
                return false;
            if (srcParam.Type == null || dstParam.Type == null)
                return false;

            return NamesMatch(srcParam, dstParam) && (srcParam.Type.Name == dstParam.Type.Name);
        }

        /// <summary>
        /// Both lists null counts as a match, and exactly one null does not. Otherwise the counts
        /// must be equal and every pair, taken in order, must match.
        /// </summary>
        static public bool ParametersMatch(IParameterElementCollection srcParams, IParameterElementCollection dstParams)
        {
            if (srcParams == null && dstParams == null)
                return true;

            if (srcParams == null || dstParams == null)
                return false;

            if (srcParams.Count != dstParams.Count)
                return false;

            for (int i = 0; i < srcParams.Count; i++)
            {
                if (!ParametersMatch(srcParams[i],dstParams[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Collects the ActivatedType of each activated type parameter, in order. Inactive
        /// parameters, or activated ones without a type, are skipped, so the result can be shorter
        /// than the parameter list. Null comes back only when generic or its parameter list is
        /// null.
        /// </summary>
        static public ITypeReferenceExpressionCollection GetActivatedGenericTypeArguments(IGenericElement generic)
        {
            if (generic == null)
                return null;

            ITypeParameterCollection typeParams = generic.TypeParameters;
            if (typeParams == null)
                return null;

            LiteTypeReferenceExpressionCollection res = new LiteTypeReferenceExpressionCollection();

            for (int i = typeParams.Count, idx = 0; idx < i; idx++)
            {
                ITypeParameter param = typeParams[idx];
                if (param != null && param.IsActivated)
                {
                    ITypeReferenceExpression activatedType = param.ActivatedType;
                    if (activatedType != null)
                        res.Add(activatedType);
                }

            }

            return res;
        }

        /// <summary>
        /// Only the first child whose name matches member decides the answer. It is true when both
        /// carry parameter lists that match pair by pair, and false otherwise. Later children with
        /// the same name are not examined.
        /// </summary>
        static public bool ContainsMemberWithParameters(IElementCollection elements, IElement member)
        {
            if (elements == null || member == null)
                return false;

            IWithParameters memberWithParams = member as IWithParameters;

            for (int i = elements.Count, j = 0; j < i; j++)
            {
                IElement child = elements[j];
                if (child != null && NamesMatch(child, member))
                {
                    IWithParameters childWithParams = child as IWithParameters;
                    if (childWithParams != null && memberWithParams != null
                        && ParametersMatch(childWithParams.Parameters, memberWithParams.Parameters))
                        return true;
                    else
                        return false;
                }

            }//for

            return false;
        }

        /// <summary>
        /// True when no table is given, or when the member's signature from SignatureBuilder is not
        /// yet a key.
        /// </summary>
        static private bool NeedToAddMember(Hashtable children, LiteMemberElement member)
        {
            if (children == null)
                return true;

            string signature = SignatureBuilder.GetSignature(member);

            return !children.ContainsKey(signature);
        }

        static private bool NeedToAddMember(Hashtable children, LiteMetaDataMemberElement member)
        {
            if (children == null)
                return true;

            string signature = SignatureBuilder.GetSignature(member);

            return !children.ContainsKey(signature);
        }

        /// <summary>
        /// Adds member to parent unless its signature is already a key in children; the table
        /// itself is not updated here.
        /// </summary>
        static public void AddMemberIfNeeded(LiteTypeElement parent, Hashtable children, LiteMemberElement member)
        {
            //when parent collection is cleared, children hashtable is cleared too so we should check this case
            //otherwise we would not add members again

            if (NeedToAddMember(children, member))
            {
                parent.AddMember(member);
                return;
            }
        }

        /// <summary>
        /// Same rule for metadata members and types.
        /// </summary>
        static public void AddMemberIfNeeded(LiteMetaDataTypeElement parent, Hashtable children, LiteMetaDataMemberElement member)
        {
            //when parent collection is cleared, children hashtable is cleared too so we should check this case
            //otherwise we would not add members again
            if (NeedToAddMember(children, member))
            {
                parent.AddMember(member);
                return;
            }
        }

        /// <summary>
        /// Adds nothing when a child with the same signature part exists and member has no
        /// parameter list. For members with parameters, overloads are allowed: with Add(int)
        /// present, Add(string) is added but a second Add(int) is not. A second field with an
        /// existing name is not added.
        /// </summary>
        static public void AddMemberIfNeeded(LiteTypeElement parent, LiteMemberElement member)
        {
            if (parent == null || member == null)
                return;

            IElement oldMember = FindElementChild(parent, GetSignaturePart(member));

            if (oldMember != null && !(member is IWithParameters))
                return;

            if (ContainsMemberWithParameters(parent.Children, member))
                return;

            parent.AddMember(member);

        }

        /// <summary>
        /// Same rule as the LiteTypeElement overload, applied to metadata types and members.
        /// </summary>
        static public void AddMemberIfNeeded(LiteMetaDataTypeElement parent, LiteMetaDataMemberElement member)
        {
            if (parent == null || member == null)
                return;

            IElement oldMember = FindElementChild(parent, GetSignaturePart(member));

            if (oldMember != null && !(member is IWithParameters))
                return;

            if (ContainsMemberWithParameters(parent.Children, member))
                return;

            parent.AddMember(member);

        }

        static public IElementCollection GetTypesOrNamespaces(IElement element)
        {
            return GetTypesOrNamespaces(element, false);
        }

        /// <summary>
        /// Returns the active solution's resolving cache, or null when the source model service is
        /// null.
        /// </summary>
        static public IResolvingCache GetResolvingCache()
        {
            ISourceModelService sourceModel = ParserServices.SourceModelService;
            if (sourceModel == null)
                return null;
            ISolutionElement solution = sourceModel.ActiveSolution;
            return solution.ResolvingCache;
        }

        /// <summary>
        /// A new collection is built on each call; element itself is never included.
        /// </summary>
        static public IElementCollection GetTypesOrNamespaces(IElement element, bool findRecursive)
        {
            IElementCollection res = new IElementCollection();

            if (element == null)
                return res;

            CollectTypesOrNamespaces(res, element, findRecursive);

            return res;
        }

        static public ICollection GetMembers(ITypeElement element)
        {
            return GetMembers(element, false);
        }
        /// <summary>
        /// Members are copied into a general collection so that ElementFilters.Field can filter
        /// them. No members gives null. element must not be null.
        /// </summary>
        static public ICollection GetFields(ITypeElement element)
        {
            IMemberElementCollection members = element.Members;
            if (members == null || members.Count == 0)
                return null;

            IElementCollection scope = new IElementCollection();
            scope.AddRange(members);
            return ElementFilters.Field.Apply(scope);
        }

        /// <summary>
        /// findRecursive has no effect; the type's own Members collection is returned, or an empty
        /// collection when there is none.
        /// </summary>
        static public ICollection GetMembers(ITypeElement element, bool findRecursive)
        {
            if (element == null || element.Members == null)
                return new IElementCollection();

            return element.Members;
        }

        /// <summary>
        /// Static members and nested types are both kept; a nested type qualifies whatever its
        /// static flag says.
        /// </summary>
        static public ICollection GetStaticMembersOrTypes(ITypeElement element)
        {
            if (element == null)
                return new IElementCollection();

            IMemberElementCollection members = element.Members;
            if (members == null || members.Count == 0)
                return new IElementCollection();

            IElementCollection result = new IElementCollection();
            for (int count = members.Count,i = 0; i < count; i++)
            {
                IMemberElement member = members[i];
                if (member == null)
                    continue;

                if (member.IsStatic || member is ITypeElement)
                    result.Add(member);
            }

            return result;
        }

        /// <summary>
        /// Returns the FullSignature of the element's declared type, or an empty string when the
        /// element has no type.
        /// </summary>
        static public string GetSimpleElementTypeName(IElement element)
        {
            if (element == null || !(element is IHasType))
                return string.Empty;

            ITypeReferenceExpression type = ((IHasType)element).Type;
            if (type == null)
                return string.Empty;

            return type.FullSignature;
        }
        /// <summary>
        /// Exact ordinal comparison of raw Name, with no arity suffix and no case folding. elements
        /// must not contain null.
        /// </summary>
        static private IElement FindElementFast(IEnumerable<IElement> elements, string name)
        {
            foreach (IElement e in elements)
            {
                if (e.Name == name)
                    return e;
            }
            return null;
        }

        /// <summary>
        /// Walks the dotted fullName segment by segment, reusing existing namespaces and creating
        /// missing ones. With list holding A, which has child B, the name "A.B.C" finds A and B,
        /// creates C under B and returns C. After one segment is created, every later segment is
        /// created without searching. A segment matching an element that is not a namespace is
        /// passed over: the parent and search scope stay as they were.
        /// </summary>
        static public LiteMetaDataNamespaceElement RequestMetaDataNamespace(IElementCollection list, string fullName)
        {
            if (list == null || fullName == null || fullName.Length == 0)
                return null;

            IEnumerable<IElement> elements = list.GetEnumerable();

            //previous namespace element
            LiteMetaDataNamespaceElement prevNamespace = null;
            //old corresponding element if any
            LiteElement oldElement = null;
            //new element if any
            LiteMetaDataNamespaceElement newElement;
            //namespace element
            LiteMetaDataNamespaceElement nsElement;

            foreach (string name in fullName.Split(new char[] { CHAR_Separator }))
            {
                // At the top level every element of list is searched; below it, only the previous
                // namespace's AllNamespaces.
                if (elements != null)
                    oldElement = FindElementFast(elements, name) as LiteElement;

                //create new namespace
                if (oldElement == null)
                {
                    // Clearing the search scope makes every remaining segment be created.
                    elements = null;
                    oldElement = null;

					newElement = new LiteMetaDataNamespaceElement (name);

                    // The first namespace in the chain is added to list; later ones become
                    // children of the previous namespace.
                    if (prevNamespace == null)
                        list.Add(newElement);
                    else
                        prevNamespace.AddChild(newElement);

                    prevNamespace = newElement;
                }
                else //use existing namespace
                {
                    //get namespace element from the existing element if it's a namespace
                    nsElement = oldElement as LiteMetaDataNamespaceElement;
                    //set parent and elements storage if old element is really a namespace
                    if (nsElement != null)
                    {
                        prevNamespace = nsElement;
                        // Later segments are searched among this namespace's namespaces only.
                        elements = nsElement.AllNamespaces;
                    }//if a namespace
                }//if exists
            }//foreach

            return prevNamespace;
        }//RequestMetaDataNamespace

        /// <summary>
        /// Same walk as RequestMetaDataNamespace, building LiteNamespaceElement chains instead.
        /// </summary>
        static public LiteNamespaceElement RequestNamespace(IElementCollection list, string fullName)
        {
            if (list == null || fullName == null || fullName.Length == 0)
                return null;

            IEnumerable<IElement> elements = list.GetEnumerable();

            //previous namespace element
            LiteNamespaceElement prevNamespace = null;
            //old corresponding element if any
            LiteElement oldElement = null;
            //new element if any
            LiteNamespaceElement newElement;
            //namespace element
            LiteNamespaceElement nsElement;

            foreach (string name in fullName.Split(new char[] { CHAR_Separator }))
            {
                if (elements != null)
                    oldElement = FindElementFast(elements, name) as LiteElement;

                //create new namespace
                if (oldElement == null)
                {
                    elements = null;
                    oldElement = null;

					newElement = new LiteNamespaceElement (name);
                    if (prevNamespace == null)
                        list.Add(newElement);
                    else
                        prevNamespace.AddChild(newElement);

                    prevNamespace = newElement;
                }
                else //use existing namespace
                {
                    //get namespace element from the existing element if it's a namespace
                    nsElement = oldElement as LiteNamespaceElement;
                    //set parent and elements storage if old element is really a namespace
                    if (nsElement != null)
                    {
                        prevNamespace = nsElement;
                        elements = nsElement.AllNamespaces;
                    }//if a namespace
                }//if exists
            }//foreach

            return prevNamespace;
        }//RequestNamespace

        /// <summary>
        /// Puts element under the namespace named by namespaceFullName, creating that namespace
        /// chain in collector if needed. When an element with the same signature part already sits
        /// there, the existing one is returned and element is not added. If no namespace results,
        /// for example with an empty name, element is added straight to collector without a
        /// duplicate check.
        /// </summary>
        static public LiteElement PlaceElementToCollector(IElementCollection collector,
                                                                string namespaceFullName,
                                                                LiteElement element)
        {
            if (collector == null || namespaceFullName == null || element == null)
                return null;

            LiteMetaDataNamespaceElement coll = RequestMetaDataNamespace(collector, namespaceFullName);

            if (coll == null)
            {
                if (collector != null)
                    collector.Add(element);
            }
            else
            {
                string name = GetSignaturePart(element);
                // Duplicate detection is case-sensitive and compares arity suffixes, so "List`1"
                // and "List" can sit side by side.
                LiteElement oldElement = FindElement(coll.Children, name) as LiteElement;
                if (oldElement != null)
                    return oldElement;

                coll.AddChild(element);
            }

            return element;
        }

        static public IAssemblyModel GetAssemblyModel(IElement element)
        {
            if (element == null)
                return null;
            return element.AssemblyModel;
        }

        /// <summary>
        /// Lite elements are returned as they are. A LanguageElement is converted by a new
        /// LiteConverter, and the result is attached to the original's parent when it supports
        /// IElementModifier. Any other element gives null.
        /// </summary>
        static public IElement ReduceToCommonType(IElement element)
        {
            if (element is LiteElement)
                return element;

            LiteConverter converter = new LiteConverter();
            if (element is LanguageElement)
            {
                IElement res = converter.ConvertElement((LanguageElement)element);
                if (res is IElementModifier)
                    ((IElementModifier)res).SetParent(element.Parent);
                return res;
            }
            return null;
        }

        /// <summary>
        /// Lite elements and declarations with no project are returned unchanged. Otherwise the
        /// project's source model is asked for the matching element in its snapshot structure, so
        /// SourceModel must not be null for such a project.
        /// </summary>
        static public IElement FindElementInSnapshotStructure(IElement declaration)
        {
            if (declaration == null)
                return null;

            if (declaration is LiteElement)
                return declaration;

            if (declaration.Project == null)
                return declaration;

            IProjectElement project = declaration.Project;
            ProjectSourceModelCache projectModel = project.SourceModel;
            return projectModel.FindElementInSnapshotStructure(declaration);
        }
        
        /// <summary>
        /// True when both elements have the same number of files and some pair of (file name, name
        /// range) is equal. Files and NameRanges are read as parallel lists with the same index.
        /// Two elements with no files at all count as equal.
        /// </summary>
        static public bool LocationsAreEqual(IElement first, IElement second)
        {
            if (first == null || second == null)
                return false;

            IElement firstElement = first;
            IElement secondElement = second;


            //check the very first names in the lists
            int count = firstElement.Files.Count;
            int secCount = secondElement.Files.Count;

            if (count != secCount)
                return false;

            if (count == 0 && secCount == 0)    //both are unknown
                return true;

            for (int i = 0; i < count; i++)
            {
                string firstName = firstElement.Files[i].Name;
                TextRange firstRange = firstElement.NameRanges[i];
                for (int j = 0; j < secCount; j++)
                {
                    string secondName = secondElement.Files[j].Name;
                    TextRange secondRange = secondElement.NameRanges[j];

                    // File names are compared ordinally and ranges with TextRange's == operator.
                    if (firstName == secondName && firstRange == secondRange)
                        return true;
                }//for 
            }//for

            return false;
        }
        /// <summary>
        /// Passes each item to the visitor in order, cast to IElement; an item that is not an
        /// IElement is passed as null.
        /// </summary>
        static public void VisitNodeList(NodeList list, IElementVisitor visitor)
        {
            if (list == null || visitor == null)
                return;

            for (int i = list.Count, j = 0; j < i;j++ )
            {
                IElement element = list[j] as IElement;
                visitor.Visit(element);
            }
        }

        /// <summary>
        /// Built-in type names are first converted with GetFullTypeName, then shortened by the
        /// language service, using the project's language when a project is given. Without a
        /// language service the name is returned unchanged.
        /// </summary>
        static public string GetSimpleName(IProjectElement project,  string name)
        {
            if (!ParserServices.HasLanguageService)
                return name;

            ILanguageService languageService = ParserServices.LanguageService;
            if (languageService.IsBuiltInType(name))
                name = languageService.GetFullTypeName(name);

            if (project != null)
                return languageService.GetSimpleName(name, project.Language);
            else
                return languageService.GetSimpleName(name);
        }

        /// <summary>
        /// The element's full signature part, qualifier and arity suffix included, is the input to
        /// shortening.
        /// </summary>
        static public string GetSimpleName(IProjectElement project, IElement element)
        {
            string name = GetSignaturePart(element);
            return GetSimpleName(project, name);
        }

        /// <summary>
        /// Wraps baseType in an array type of the given rank and parents it where baseType is
        /// parented. baseType must not be null.
        /// </summary>
        static public ITypeElement CreateArrayType(ITypeElement baseType, int rank)
        {
            LiteArrayTypeElement  result = new LiteArrayTypeElement(baseType, rank);
			result.SetParent (baseType.Parent);
			return result;
        }

        static public bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second)
        {
            return DeclarationsMatch(resolver, first, second, true);
        }
        /// <summary>
        /// Checks in a fixed order. Identical references match. Alias pairs match by name.
        /// Activated generics are reduced to their templates. If both elements come from referenced
        /// assemblies, the full names decide, or for members an override relation. In one shared
        /// project, types are compared by full name, and members by full name plus location, then
        /// by overriding, then as extern pairs. Namespace pairs are compared by full name. Full
        /// names are taken before the reduction to templates.
        /// </summary>
        static public bool DeclarationsMatch(ISourceTreeResolver resolver, IElement first, IElement second, bool checkOverriden)
        {
            if (first == null || second == null)
                return false;

            IElement firstElement = first;
            IElement secondElement = second;

            // Reference equality settles it at once.
            if (firstElement == secondElement)
                return true;

            if (firstElement is IAliasDeclaration && secondElement is IAliasDeclaration)//these are not real references but we check them
                return firstElement.Name == secondElement.Name;

            string firstFullName = firstElement.FullName;
            string secondFullName = secondElement.FullName;
            //compare generic templates not activated generic instances
            if (firstElement is IGenericElement && secondElement is IGenericElement)
            {
                IGenericElement firstGeneric = (IGenericElement)firstElement;
                IGenericElement secondGeneric = (IGenericElement)secondElement;
                if (firstGeneric.IsActivatedGeneric)
                    firstElement = firstGeneric.GenericTemplate;
                if (secondGeneric.IsActivatedGeneric)
                    secondElement = secondGeneric.GenericTemplate;
            }//if generics

            IProjectElement firstProject = first.Project;
            IProjectElement secondProject = second.Project;

            if (first.InReferencedAssembly && second.InReferencedAssembly)
            {
                // Compares the reduced templates by reference, or the full names read before the
                // reduction.
                bool exactly = firstElement == secondElement || firstFullName == secondFullName;
                if (exactly)
                    return true;

                if (!ElementFilters.IsMember(first) || !ElementFilters.IsMember(second))
                    return false;

                // Overriding counts only when checkOverriden is set and both elements are members.
                return checkOverriden && resolver.IsDeclarationOverriden(firstElement, secondElement);
            }
            
            // Both elements must belong to the same project object.
            if (firstProject != null && secondProject != null && firstProject == secondProject)
            {
                //here the situation is some other -either one is from assembly, or both of them are from local sources
                //we should compare like either real elements (with resolving all overload features) or like unknown types
                if (!ElementFilters.IsMember(first) && !ElementFilters.IsMember(second))//both are types
                    return firstFullName == secondFullName;

                // Equal full names alone are not enough for members; their file and name-range
                // locations must also agree, which keeps overloads apart.
                if (firstFullName == secondFullName && LocationsAreEqual(firstElement, secondElement))
                    return true;

                if (checkOverriden && resolver.IsDeclarationOverriden(firstElement, secondElement))
                    return true;

				//when comparing snapshot resolver cannot get target overloaded element (resolver is not available at that time)
				//so we determine whether both elements are overloaded and have the same full names
                if (firstFullName == secondFullName)
                    return ElementFilters.IsExternMember(firstElement) && ElementFilters.IsExternMember(secondElement);


            }
            else if (IsNamespace(first) && IsNamespace(second))
                return firstFullName == secondFullName;
           

            ILanguageService languageService = ParserServices.LanguageService;
            // Returns true only when the full names are equal, the language has root members and
            // either element has no project.
            return (languageService.SupportsRootMembers() && (firstProject == null || secondProject == null))
                        && firstFullName == secondFullName;
        }

        /// <summary>
        /// Returns null when no source model service is registered.
        /// </summary>
        static public IElement GetDeclaration(IElement element)
        {
            if (!ParserServices.HasSourceModelService)
                return null;

            ISourceModelService source = ParserServices.SourceModelService;
            return source.GetDeclaration(element);
        }

        static public IElement GetDeclaration(IElement element, bool restore)
        {
            if (!ParserServices.HasSourceModelService)
                return null;

            ISourceModelService source = ParserServices.SourceModelService;
            return source.GetDeclaration(element, restore);
        }

        /// <summary>
        /// Expressions are first resolved to their declarations, so the references are those of the
        /// declared element across the active solution. Without both services an empty collection
        /// is returned.
        /// </summary>
        static public IElementCollection FindAllReferences(IElement element)
        {
            if (!ParserServices.HasSourceModelService || !ParserServices.HasRefactoringService)
                return new IElementCollection();

            IElement resultElement = element;

            if (resultElement is IExpression)
                resultElement = GetDeclaration(resultElement);

            ISourceModelService source = ParserServices.SourceModelService;
            IRefactoringService refactoring = ParserServices.RefactoringService;

            return refactoring.FindAllReferences(source.ActiveSolution, resultElement);
        }

        /// <summary>
        /// Searches only within scope. Like the overload above, it maps expressions to their
        /// declarations first.
        /// </summary>
        static public IElementCollection FindAllReferences(IElement scope, IElement element)
        {
            if (!ParserServices.HasRefactoringService)
                return new IElementCollection();

            IElement resultElement = element;

            if (resultElement is IExpression)
                resultElement = GetDeclaration(resultElement);

            IRefactoringService refactoring = ParserServices.RefactoringService;

            return refactoring.FindAllReferences(scope, resultElement);
        }

        /// <summary>
        /// Keeps the parent type of each reference when that type descends from type. A type found
        /// through several references is added once for each of them.
        /// </summary>
        static private ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement type, IElementCollection references)
        {
            if (type == null || references == null)
                return new ITypeElement[0];

            System.Collections.ArrayList list = new System.Collections.ArrayList();

            for (int i = references.Count, j = 0; j < i; j++)
            {
                IElement reference = references[j];
                if (reference == null)
                    continue;

                ITypeElement refType = reference.ParentType;

                if (refType != null && refType.DescendsFrom(resolver, type))
                    list.Add(refType);
            }

            return (ITypeElement[])list.ToArray(typeof(ITypeElement));
        }

        static public ITypeElement[] GetDescendants(ITypeElement type)
        {
            if (!ParserServices.HasSourceModelService)
                return new ITypeElement[0];

            ISourceModelService source = ParserServices.SourceModelService;

            return GetDescendants(type, source.ActiveSolution);
        }

        static public ITypeElement[] GetDescendants(ITypeElement type, IElement scope)
        {
            if (type == null || !ParserServices.HasSourceTreeResolver)
                return new ITypeElement[0];

            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;

            return GetDescendants(resolver, type, scope);
        }

        static public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement type)
        {
            if (!ParserServices.HasSourceModelService)
                return new ITypeElement[0];

            ISourceModelService source = ParserServices.SourceModelService;

            return GetDescendants(resolver, type, source.ActiveSolution);
        }

        /// <summary>
        /// Brackets the search with BeginResolve and EndResolve; the finally block makes sure
        /// EndResolve runs on early returns and on exceptions.
        /// </summary>
        static public ITypeElement[] GetDescendants(ISourceTreeResolver resolver, ITypeElement type, IElement scope)
        {
            if (resolver == null || type == null)
                return new ITypeElement[0];

            resolver.BeginResolve();
            try
            {

                DescendantReferencesSearcher searcher = new DescendantReferencesSearcher(resolver);
                // DescendantReferencesSearcher collects the references within scope that
                // GetDescendants then filters.
                IElementCollection references = searcher.Search(scope, type);

                if (references == null || references.Count == 0)
                    return new ITypeElement[0];

                return GetDescendants(resolver, type, references);

            }
            finally
            {
                resolver.EndResolve();
            }
        }

        /// <summary>
        /// Copies a type reference into lite form. Wrapper references become a new lite wrapper
        /// holding the same resolve point. Otherwise the base type is converted first; the result
        /// becomes an array of the same rank, a pointer, or a qualified name over that base, or a
        /// simple name when there is no base. Properties and generic arguments are then copied. A
        /// base that is already a lite reference is used as it is, not copied.
        /// </summary>
        static private ITypeReferenceExpression CreateTypeReference(ITypeReferenceExpression type)
        {
            if (type == null)
                return null;

            if (type is TypeReferenceExpressionWrapper || type is LiteTypeReferenceExpressionWrapper)
            {
                IHasResolvePoint hasResolve = (IHasResolvePoint)type;
                IElement elt = hasResolve.ResolvePoint;

                LiteTypeReferenceExpressionWrapper wrapperElement = new LiteTypeReferenceExpressionWrapper();
                wrapperElement.ResolvePoint = elt;
                return wrapperElement;
            }


            // Goes through the public converter, which needs ParserServices.LanguageService,
            // because it asks whether the language has managed pointers.
            ITypeReferenceExpression baseType = LiteModelUtils.CreateTypeReferenceExpression(type.BaseType);

            ITypeReferenceExpression result = null;
            if (baseType != null)
            {
                if (type.IsArrayType)
                    result = new LiteArrayTypeReferenceExpression(baseType as LiteTypeReferenceExpression, (ushort)type.Rank);
                else if (type.IsPointerType)
                    result = new LitePointerTypeReferenceExpression(baseType as LiteTypeReferenceExpression);
                else
                    result = new LiteQualifiedTypeReferenceExpression(type.Name, baseType as LiteTypeReferenceExpression);
            }
            else
                result = new LiteSimpleTypeReferenceExpression(type.Name);


            LiteTypeReferenceExpression literef = result as LiteTypeReferenceExpression;
            // SetTypeProperties copies the remaining properties from the source reference onto the
            // new lite one.
            if (literef != null)
                literef.SetTypeProperties(type);

            if(!type.IsGeneric)
                return result;

            // Type arguments are converted one by one, so nested generics such as List<List<int>>
            // are rebuilt at every level.
            CreateTypeArguments(result, type.TypeArguments);

            return result;
        }

        /// <summary>
        /// Converts each reference in order; null or empty input gives an empty collection.
        /// </summary>
        static private ITypeReferenceExpressionCollection CreateTypeReferences(ITypeReferenceExpressionCollection typeRefs)
        {
            if (typeRefs == null || typeRefs.Count == 0)
                return new LiteTypeReferenceExpressionCollection();

            LiteTypeReferenceExpressionCollection result = new LiteTypeReferenceExpressionCollection();
            for (int i = typeRefs.Count, j = 0; j < i; j++)
            {
                result.Add(CreateTypeReference(typeRefs[j]));
            }

            return result;
        }

        /// <summary>
        /// Type arguments come from the activated parameters of type, so a generic type that was
        /// never activated gets none.
        /// </summary>
        static private void CreateTypeArguments(ITypeReferenceExpression typeRef, ITypeElement type)
        {
            ITypeReferenceExpressionCollection typeArgs = GetActivatedGenericTypeArguments(type);

            CreateTypeArguments(typeRef, typeArgs);
        }
        /// <summary>
        /// Only lite references can receive arguments; any other reference is left unchanged, and
        /// so is an empty list.
        /// </summary>
        static private void CreateTypeArguments(ITypeReferenceExpression typeRef, ITypeReferenceExpressionCollection typeRefs)
        {
            if (typeRefs == null || typeRefs.Count <= 0)
                return;

            LiteTypeReferenceExpression type = typeRef as LiteTypeReferenceExpression;
            if (type != null)
            {
                ITypeReferenceExpressionCollection args = CreateTypeReferences(typeRefs);
                type.AddTypeArguments(args);
            }
        }


        /// <summary>
        /// Builds a reference for a namespace by recursing up through parent namespaces. Namespace
        /// C inside B inside A, with stop null, yields A.B.C as nested qualified references. When
        /// the namespace is stop, or its parent is stop, or its parent is not a namespace, it
        /// becomes a simple reference.
        /// </summary>
        static private ITypeReferenceExpression CreateTypeReference(INamespaceElement nameSpace, IElement stop)
        {
            if (nameSpace == null)
                return null;

            ITypeReferenceExpression baseRef = null;

            IElement parentSpace = nameSpace.Parent;
            if (parentSpace != stop && nameSpace != stop)
                baseRef = CreateTypeReference(parentSpace as INamespaceElement, stop);


            if (baseRef != null)
                return new LiteQualifiedTypeReferenceExpression(nameSpace.Name, baseRef as LiteTypeReferenceExpression);
            else
                return new LiteSimpleTypeReferenceExpression(nameSpace.Name);
        }

        /// <summary>
        /// Whether the pointer is managed comes from the current language service.
        /// </summary>
        static public ITypeReferenceExpression CreateTypeReferenceExpression(IElement element, string typeName, bool isPointer)
        {
            bool isManaged = ParserServices.LanguageService.HasManagedPointers();
            return CreateTypeReferenceExpression(element, typeName, isPointer, isManaged);
        }

        /// <summary>
        /// Creates a simple reference named typeName, wraps it in a pointer reference if asked, and
        /// parents the result to element.
        /// </summary>
        static public ITypeReferenceExpression CreateTypeReferenceExpression(IElement element, string typeName, bool isPointer, bool isManaged)
        {
            LiteTypeReferenceExpression typeRef = new LiteSimpleTypeReferenceExpression(typeName);

            if (isPointer)
            {
                LitePointerTypeReferenceExpression pointer = new LitePointerTypeReferenceExpression(typeRef);
                pointer.ReferenceType = TypeReferenceType.Pointer;
                pointer.IsManaged = isManaged;
                typeRef = pointer;
            }

            typeRef.SetParent(element);
            return typeRef;
        }

        static public ITypeReferenceExpression CreateTypeReferenceExpression(IElement type)
        {
            return CreateTypeReferenceExpression(type, false);
        }

        static public ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer)
        {
            return CreateTypeReferenceExpression(type, isPointer, ParserServices.LanguageService.HasManagedPointers());
        }

        /// <summary>
        /// Copies the member's const and volatile flags onto the reference; IsConstVolatile sets
        /// both of them.
        /// </summary>
        static private void SetLiteMemberFlags(LiteMemberElement member, LiteTypeReferenceExpression typeRef)
        {
            if (member == null || typeRef == null)
                return;

            if (member.IsConstVolatile)
            {
                typeRef.IsConst = true;
                typeRef.IsVolatile = true;
            }
            else
            {
                typeRef.IsConst = member.IsConst;
                typeRef.IsVolatile = member.IsVolatile;
            }
        }

        /// <summary>
        /// Turns type into a lite reference. A lite reference is used as it is, a type declaration
        /// is built by CreateTypeReference, and any other reference is copied. For a pointer, a
        /// clone of the reference is wrapped, const and volatile flags are copied when type is a
        /// lite member, and the pointer is parented to type.
        /// </summary>
        static public ITypeReferenceExpression CreateTypeReferenceExpression(IElement type, bool isPointer, bool isManaged)
        {
            if (type == null)
                return null;


            LiteTypeReferenceExpression typeRef = null;
            if (type is LiteTypeReferenceExpression)
                typeRef = (LiteTypeReferenceExpression)type;
            else if (type is ITypeElement)
                typeRef = CreateTypeReference((ITypeElement)type) as LiteTypeReferenceExpression;
            else
                typeRef = CreateTypeReference(type as ITypeReferenceExpression) as LiteTypeReferenceExpression;

            if (!isPointer)
                return typeRef;

            if (typeRef == null)
                return null;


            // Cloning keeps typeRef, possibly the caller's own lite reference, from becoming the
            // pointer's base.
            LiteTypeReferenceExpression baseType = typeRef.Clone() as LiteTypeReferenceExpression;
            if (baseType == null)
                return null;


            LitePointerTypeReferenceExpression pointer = new LitePointerTypeReferenceExpression(baseType);
            pointer.ReferenceType = TypeReferenceType.Pointer;
            pointer.IsManaged = isManaged;

            // When type is not a LiteMemberElement, the as-cast passes null and no flags are
            // copied.
            SetLiteMemberFlags(type as LiteMemberElement, pointer);

            pointer.SetParent(type);
            return pointer;
        }

        static public ITypeReferenceExpression CreateTypeReference(ITypeElement type)
        {
            return CreateTypeReference(type, null);
        }

        /// <summary>
        /// Builds a reference to a declared type. Anonymous types get an anonymous reference, and
        /// arrays a reference over their base type with the same rank. Other types get a qualified
        /// chain through enclosing types and namespaces up to stop, with generic reference kinds
        /// and activated arguments for generic types. Class Inner in Outer in namespace N, with
        /// stop null, gives N.Outer.Inner.
        /// </summary>
        static public ITypeReferenceExpression CreateTypeReference(ITypeElement type, IElement stop)
        {
            if (type == null)
                return null;

            IAnonymousTypeElement anonType = type as IAnonymousTypeElement;
            if (anonType != null)
                return new LiteAnonymousTypeReferenceExpression(anonType);


            if (type is IArrayTypeElement)
            {
                IArrayTypeElement arrayType = (IArrayTypeElement)type;
                ITypeReferenceExpression baseReference = CreateTypeReference(arrayType.BaseType, stop);
                return new LiteArrayTypeReferenceExpression(baseReference as LiteTypeReferenceExpression, (ushort)arrayType.Rank);
            }

            ITypeReferenceExpression parentReference = null;

            IElement parentScope = type.Parent;
            // The chain ends at stop, at a parent that is neither a type nor a namespace, or when
            // type itself is stop.
            if (parentScope != null && parentScope != stop && type != stop)
            {
                if (parentScope is ITypeElement)
                    parentReference = CreateTypeReference((ITypeElement)parentScope, stop);
                else if (parentScope is INamespaceElement)
                    parentReference = CreateTypeReference((INamespaceElement)parentScope, stop);
            }

            ITypeReferenceExpression reference = null;
            if (parentReference != null)
            {
                if (type.IsGeneric)
                {
                    reference = new LiteQualifiedGenericTypeReferenceExpression(type.Name, parentReference as LiteTypeReferenceExpression);
                    CreateTypeArguments(reference, type);
                }
                else
                    reference = new LiteQualifiedTypeReferenceExpression(type.Name, parentReference as LiteTypeReferenceExpression);
            }
            else
            {
                if (type.IsGeneric)
                {
                    reference = new LiteSimpleGenericTypeReferenceExpression(type.Name);
                    CreateTypeArguments(reference, type);
                }
                else
                    reference = new LiteSimpleTypeReferenceExpression(type.Name);
            }

            return reference;
        }
        /// <summary>
        /// Builds a new collection holding Clone() of each element, in order. Null or empty input
        /// gives null rather than an empty collection.
        /// </summary>
        static public LiteElementCollection CloneLiteElementCollection(LiteElementCollection coll)
        {
            if (coll == null || coll.Count == 0)
                return null;

            LiteElementCollection clone = new LiteElementCollection();

            for (int i = 0; i < coll.Count; i++)
            {
                LiteElement element = coll[i];

                clone.Add(element.Clone());
            }

            return clone;
        }
        /// <summary>
        /// Provides the previous sibling declaration for a given starting element
        /// </summary>
        class SiblingHelper
        {
            /// <summary>
            /// The element whose parent's children form the level this helper answers for.
            /// </summary>
            IElement _Start;
            /// <summary>
            /// Children of that parent in AllChildren order, built on first use; it stays null when
            /// there is no parent or no children.
            /// </summary>
            List<IElement> _Elements;
            // ToWorkaround performance issue from ArrayList.IndexOf
            Dictionary<IElement, int> _ElementIndexHash;

            /// <summary>
            /// Only records start; children are indexed the first time a lookup is made.
            /// </summary>
            public SiblingHelper(IElement start)
            {
                if (start == null)
                    throw new ArgumentNullException("start");

                _Start = start;
            }

            /// <summary>
            /// Indexes the children of _Start's parent by position. Both fields stay null when the
            /// parent or its children are missing. Children must be distinct, because
            /// Dictionary.Add throws on a repeated key.
            /// </summary>
            private void BuildElements()
            {
                if (_Start == null)
                    return;

                IElement parentDeclaration = _Start.Parent;
                if (parentDeclaration == null)
                    return;

                IEnumerable<IElement> children = parentDeclaration.AllChildren;
                if (children == null)
                    return;

                _Elements = new List<IElement>();
                _ElementIndexHash = new Dictionary<IElement, int>();

                foreach (IElement child in children)
                {
                    int index = _Elements.Count;

                    _Elements.Add(child);
                    _ElementIndexHash.Add(child, index);
                }
            }

            /// <summary>
            /// Builds the index the first time it is needed. An element not among the siblings, or
            /// a level that could not be built, gives -1.
            /// </summary>
            private int GetElementIndex(IElement element)
            {
                if (element == null)
                    return -1;

                if (_Elements == null)
                    BuildElements();

                if (_Elements == null)
                    return -1;

                int index;
                if (_ElementIndexHash.TryGetValue(element, out index))
                    return index;

                return -1;
            }

            /// <summary>
            /// Returns the sibling just before element. With siblings [a, b, c], the previous of c
            /// is b. It returns null for the first sibling, for an element outside this level, or
            /// when the level could not be built.
            /// </summary>
            public IElement GetPreviousSibling(IElement element)
            {
                if (element == null)
                    return null;

                int index = GetElementIndex(element);
                if (index <= 0)
                    return null;

                return _Elements[index - 1];
            }
        }

    }


}
