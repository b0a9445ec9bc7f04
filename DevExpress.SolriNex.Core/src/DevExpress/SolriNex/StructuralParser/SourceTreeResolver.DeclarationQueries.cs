/*
 * Resolves references in the parsed source tree to their declarations and to the types they stand
 * for. FindElementDeclarations dispatches on the kind of element to the method, constructor,
 * expression and attribute lookups, and most of them end in FindDeclarationForExpression or
 * FindDeclarationForQualifiedExpression. Overload candidates are narrowed by FilterMembers against
 * the call's arguments. Extension methods are tried only when instance lookup finds nothing. The
 * Resolve overloads map each expression kind to a type, usually by resolving an inner expression
 * and passing the result through ResolveElementType. Base-type results are kept in a per-type
 * cache, and local lookups can go through a LocalDeclarationCache.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.Common;
using EnvDTE;
using System.Collections.Specialized;
using DevExpress.SolriNex.StructuralParser.CodeAnalysis;

namespace DevExpress.SolriNex.StructuralParser {
  public partial class SourceTreeResolver : ISourceTreeResolver {
    #region ISourceTreeResolver Members

    /// <summary>
    /// Dispatches on the element kind, and the order of the checks matters: call statements and
    /// method references are handled before the general IExpression branch, so that overloads are
    /// first narrowed by their arguments. A call statement that cannot be resolved falls through to
    /// the later checks. When no branch matches, the element itself is returned if
    /// DeclarationTester accepts it as a declaration; otherwise the result is an empty collection
    /// rather than null.
    /// </summary>
    public IElementCollection FindElementDeclarations(IElement element) {
      IMethodCallStatement methodCall;
      IExpressionCollection methodArgs;
      IElement delegateType;
      IElementCollection elements;

      if (element is IMethodCallStatement) {
        methodCall = element as IMethodCallStatement;
        // A call whose source is not a method reference, such as one made through a delegate-typed
        // variable, resolves to the delegate's type as a one-element collection.
        if (methodCall.Source is IMethodReferenceExpression) {
          methodArgs = methodCall.Arguments;
          return FindMethodDeclarations((IMethodReferenceExpression)methodCall.Source, methodArgs);
        } else {
          if (methodCall.Source != null) {
            delegateType = ResolveDelegateMethodCallType(methodCall.Source);
            if (delegateType != null) {
              elements = new IElementCollection();
              elements.Add(delegateType);
              return elements;
            }
          }

        }
      }

      IExpressionCollection arguments;
      IElementCollection declarations;
      IElement declaration;
      if (element is IMethodReferenceExpression) {
        // GetArguments fetches the arguments of the call around the reference, so a bare reference
        // is resolved with the same overload filtering as a full call.
        arguments = GetArguments((IMethodReferenceExpression)element);
        declarations = FindMethodDeclarations((IMethodReferenceExpression)element, arguments);
        if (declarations != null && declarations.Count > 0)
          return declarations;

        // When overload lookup gives nothing, the plain expression lookup is kept only if it
        // yields exactly one declaration that is a type, a constructor, a property or an event.
        // Two candidates, or a single field or local, give null.
        declarations = FindDeclarationForExpression((IExpression)element);
        if (declarations != null && declarations.Count == 1) {
          declaration = declarations[0];
          if (declaration is ITypeElement)
            return declarations;

          if (ElementFilters.IsConstructor(declaration))
            return declarations;

          if (declaration is IPropertyElement)
            return declarations;

          if (declaration is IEventElement)
            return declarations;
        }
        return null;
      }

      IConstructorInitializerElement constructorInitializer;
      if (element is IConstructorInitializerElement) {
        constructorInitializer = (IConstructorInitializerElement)element;
        // The Target of the initializer picks either the enclosing class or its base class as the
        // place to search for constructors.
        return FindConstructors(constructorInitializer, constructorInitializer.Arguments);
      }

      IObjectCreationExpression objectCreation;
      IElementCollection constructors;
      if (element is IObjectCreationExpression) {
        objectCreation = (IObjectCreationExpression)element;
        // If no constructor matches the arguments, the declaration of the created type itself is
        // returned instead.
        constructors = FindConstructors(objectCreation, objectCreation.Arguments);
        if (constructors != null && constructors.Count > 0)
          return constructors;

        return FindDeclaration(objectCreation.ObjectType);
      }

      IExpression expr;
      IElementCollection exprDeclarations;
      IExpression mgr;
      if (element is IExpression) {
        expr = (IExpression)element;
        exprDeclarations = FindDeclarationForExpression(expr);
        // Only expressions used as a method-group reference whose declarations really form a
        // method group are filtered against the surrounding context. All other expressions return
        // the raw lookup unchanged.
        mgr = GetMethodGroupReference(expr);
        if (mgr == null)
          return exprDeclarations;

        if (!IsMethodGroup(exprDeclarations))
          return exprDeclarations;

        return MemberWithParametersSearcher.FilterByContext(expr, exprDeclarations);
      }

      if (element is IAttributeElement)
        return FindDeclaration(element);

      IElementCollection coll = new IElementCollection();
      if (DeclarationTester.DeclarationIsValid(element))
        coll.Add(element);
      return coll;
    }
    /// <summary>
    /// Builds the lookup name from the element's signature part. The result is accepted only if it
    /// is an ILocalDeclaration that DeclarationTester allows for this reference; in every other
    /// case it returns null.
    /// </summary>
    public IElement FindLocalDeclaration(IElement element) {
      if (element == null)
        return null;

      IElement declaration = FindLocalDeclaration(element, LiteModelUtils.GetSignaturePart(element));
      if (!(declaration is ILocalDeclaration))
        return null;

      ILocalDeclaration localDecl = (ILocalDeclaration)declaration;
      if (!DeclarationTester.IsSuitableForLocalReference(localDecl, element))
        return null;

      return localDecl;
    }

    /// <summary>
    /// Decides whether the locals cache may answer a lookup. A null start allows the cache, and C++
    /// never uses it. A start that lies inside the Translation of an enclosing query expression
    /// also bypasses the cache. A query expression with no translation does not block the cache.
    /// </summary>
    private bool CanUseLocalsCache(IElement start) {
      if (start == null)
        return true;

      ILanguageService service = ParserServices.LanguageService;
      if (service.IsCPlusPlus)
        return false;

      IQueryExpression linqParent = start.GetParent(LanguageElementType.QueryExpression) as IQueryExpression;
      if (linqParent == null)
        return true;

      IExpression translation = linqParent.Translation;
      if (translation == null)
        return true;

      bool startIsParentedByTranslation = start.IsParentedBy(translation);
      return !startIsParentedByTranslation;
    }

    /// <summary>
    /// Tries the cache first when one exists and CanUseLocalsCache allows it. A cache miss, a
    /// disallowed start or a missing cache all fall back to the direct tree walk in LiteModelUtils,
    /// so the cache can only shorten a lookup and never hides a declaration.
    /// </summary>
    public IElement FindLocalDeclaration(IElement start, string name) {
      LocalDeclarationCache cache = GetLocalDeclarationCache(start);
      if (cache == null)
        return LiteModelUtils.FindLocalDeclaration(start, name);

      if (CanUseLocalsCache(start)) {
        IElement decl = cache.FindDeclaration(start, name);
        if (decl != null)
          return decl;
      }

      return LiteModelUtils.FindLocalDeclaration(start, name);
    }

    public IElement FindFieldDeclaration(IElement element) {
      return LiteModelUtils.FindFieldDeclaration(element);
    }

    /// <summary>
    /// The shorter overloads all lead to the four-argument form. filterByArguments defaults to
    /// true, and sourceType is discarded when the caller does not ask for it.
    /// </summary>
    public IElementCollection FindDeclarationForExpression(IExpression expression) {
      IElement sourceType;
      return FindDeclarationForExpression(expression, out sourceType);
    }

    public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments) {
      IElement sourceType;
      return FindDeclarationForExpression(expression, filterByArguments, out sourceType);
    }

    public IElementCollection FindDeclarationForExpression(IExpression expression, out IElement sourceType) {
      return FindDeclarationForExpression(expression, true, out sourceType);
    }

    /// <summary>
    /// Resolves one expression to its candidate declarations. sourceType is reset to null first and
    /// is only set by the qualified lookups. For kinds not handled by a dedicated branch, the
    /// method ends with a plain qualified lookup.
    /// </summary>
    public IElementCollection FindDeclarationForExpression(IExpression expression, bool filterByArguments, out IElement sourceType) {
      sourceType = null;

      IElementCollection coll = new IElementCollection();
      if (expression is IElementReferenceExpression || expression is IMethodReferenceExpression || expression is ITypeReferenceExpression) {
        // Reference expressions go through the qualified lookup first. If that finds nothing but a
        // source type was found, the name is treated as an extension method and looked up with an
        // empty argument list. Failing both, control reaches the final qualified lookup.
        IElementCollection decls = FindDeclarationForQualifiedExpression(expression, out sourceType);
        if (decls != null && decls.Count > 0)
          return decls;

        if (expression is IElementReferenceExpression && sourceType != null) {
          IExpressionCollection args = new LiteExpressionCollection();
          decls = FindExtensionMethodDeclarations(expression, args);
          if (decls != null && decls.Count > 0)
            return decls;
        }
      } else {
        if (expression is IThisReferenceExpression || expression is IBaseReferenceExpression) {
          // this and base resolve to the enclosing class or struct, or to the base class, as a
          // collection with one element, or an empty one when nothing is found.
          IElement classOrStruct = FindThisOrBaseReference(expression);
          coll = new IElementCollection();
          if (classOrStruct != null)
            coll.Add(classOrStruct);
          return coll;
        } else {
          if (expression is IMethodCallExpression) {
            IMethodCallExpression methodCall = (IMethodCallExpression)expression;
            // A call whose source is not a method reference, such as a delegate invocation, gives
            // an empty collection here.
            if (!(methodCall.Source is IMethodReferenceExpression))
              return coll;

            IMethodReferenceExpression methodRef = (IMethodReferenceExpression)methodCall.Source;
            // Method lookup for a call is not limited to the current class. If the arguments rule
            // out every overload, the unfiltered qualified lookup on the method reference is
            // returned.
            IElementCollection decls = FindMethodDeclarations(methodRef, methodCall.Arguments, false, filterByArguments);
            if (decls != null && decls.Count > 0)
              return decls;

            return FindDeclarationForQualifiedExpression(methodRef, out sourceType);
          } else {
            if (expression is IIndexerExpression) {
              IIndexerExpression indexer = (IIndexerExpression)expression;
              // An indexer access resolves through its own Resolve, so the collection holds at
              // most that single element.
              IElement resolvedElement = indexer.Resolve(this);
              if (resolvedElement != null)
                coll.Add(resolvedElement);
              return coll;
            } else {
              if (expression is IMemberInitializerExpression) {
                // A member initializer is resolved in the type that the enclosing object creation
                // builds. This branch returns null, not an empty collection, when there is no
                // enclosing creation or its type cannot be resolved.
                IObjectCreationExpression objectCreation = ((IElement)expression).GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
                if (objectCreation == null)
                  return null;

                IElement parentType = Resolve(objectCreation);
                if (parentType == null)
                  return null;

                string signature = LiteModelUtils.GetSignaturePart((IElement)expression);
                return FindDeclarationsInContext(parentType, expression, signature);
              }
            }
          }
        }

      }
      return FindDeclarationForQualifiedExpression(expression, out sourceType);
    }

    /// <summary>
    /// Returns a collection holding only the element itself, whether or not it belongs to a
    /// project. A null element gives the shared empty collection.
    /// </summary>
    public IElementCollection FindAllPartialDeclarations(IElement element) {
      if (element == null)
        return IElementCollection.Empty;

      IElementCollection elements = new IElementCollection();
      IProjectElement project = GetProject(element);
      if (project == null) {
        elements.Add(element);
        return elements;
      }
      elements.Add(element);
      return elements;
    }

    public IElement FindFirstDeclaration(IExpression expression) {
      IElementCollection declarations = FindDeclarationForExpression(expression);
      if (declarations == null || declarations.Count == 0)
        return null;
      return declarations[0];
    }

    /// <summary>
    /// These overloads default searchOnlyInCurrentClass to false and filterByArguments to true. The
    /// overload without arguments turns argument filtering off.
    /// </summary>
    public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments) {
      return FindMethodDeclarations(element, arguments, false);
    }

    public IElementCollection FindMethodDeclarations(IMethodReferenceExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
      return FindMethodDeclarations((IExpression)element, arguments, searchOnlyInCurrentClass);
    }

    public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass) {
      return FindMethodDeclarations(element, arguments, searchOnlyInCurrentClass, true);
    }

    public IElementCollection FindMethodDeclarations(IExpression element, bool searchOnlyInCurrentClass) {
      return FindMethodDeclarations(element, null, searchOnlyInCurrentClass, false);
    }

    /// <summary>
    /// Appends each element not yet present in keys, so coll keeps first occurrences in order. For
    /// example, with empty keys, appending [a, b, a] yields [a, b]. A null coll, keys or elements
    /// leaves everything unchanged.
    /// </summary>
    private void AddRange(IElementCollection coll, Hashtable keys, IElementCollection elements) {
      if (coll == null)
        return;
      if (keys == null)
        return;
      if (elements == null)
        return;

      int count = elements.Count;
      for (int i = 0; i < count; i++) {
        IElement elem = elements[i];
        if (!keys.ContainsKey(elem)) {
          keys.Add(elem, null);
          coll.Add(elem);
        }
      }
    }

    /// <summary>
    /// Instance and static members win over extension methods: FindExtensionMethodDeclarations is
    /// consulted only when instance lookup returns nothing or an empty collection.
    /// </summary>
    public IElementCollection FindMethodDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments) {
      if (element == null)
        return null;

      IElementCollection instanceMembers = FindInstanceMemberDeclarations(element, arguments, searchOnlyInCurrentClass, filterByArguments);
      if (instanceMembers != null && instanceMembers.Count > 0)
        return instanceMembers;

      return FindExtensionMethodDeclarations(element, arguments);
    }

    public IElementCollection FindMethodOrDelegateDeclarations(IExpression element, IExpressionCollection arguments) {
      if (element == null)
        return null;

      IElementCollection declarations = FindDeclarationForExpression(element);
      return FindMethodOrDelegateDeclarations(declarations, arguments);
    }

    /// <summary>
    /// Members that are not methods but whose type resolves to a delegate are replaced by that
    /// delegate type, so that FilterMembers can match the arguments against the delegate's
    /// parameters. The replacement is written into the collection passed in.
    /// </summary>
    public IElementCollection FindMethodOrDelegateDeclarations(IElementCollection elements, IExpressionCollection arguments) {
      if (elements == null)
        return null;

      IElementCollection members = elements;
      if (members == null || members.Count == 0)
        return null;

      for (int i = 0; i < members.Count; i++) {
        IElement element = members[i];
        if (!(element is IMethodElement)) {
          IElement type = ResolveElementType(element);
          if (type != null)
            if (type is IDelegateElement)
              members[i] = type;
        }
      }
      return FilterMembers(members, arguments);
    }


    public IElementCollection FindConstructors(IObjectCreationExpression element, IExpressionCollection arguments) {
      if (element == null)
        return null;

      // Resolves the created type first. Without a resolved type there is nothing to search, and
      // the result is null rather than an empty collection.
      IElement type = element.Resolve(this);
      if (type == null)
        return null;

      IElementCollection constructors = GetConstructorsFromType(type);
      return FilterMembers(constructors, arguments);
    }


    public IElementCollection FindConstructors(IConstructorInitializerElement element, IExpressionCollection arguments) {
      if (element == null)
        return null;

      ITypeElement classTypeElement = null;
      // Only the ThisClass and Ancestor targets are handled; any other target leaves
      // classTypeElement null and the method returns null.
      switch (element.Target) {
        case InitializerTarget.ThisClass:
          classTypeElement = FindThisClass(element) as ITypeElement;
          break;
        case InitializerTarget.Ancestor:
          classTypeElement = FindBaseClass(element) as ITypeElement;
          break;

      }
      if (classTypeElement == null)
        return null;

      IElementCollection constructors = GetConstructorsFromType(classTypeElement);
      return FilterMembers(constructors, arguments);
    }

    public IElementCollection FindConstructors(ITypeElement type, IExpressionCollection arguments) {
      if (type == null)
        return null;

      IElementCollection constructors = GetConstructorsFromType(type);
      return FilterMembers(constructors, arguments);
    }


    public IElementCollection FindConstructors(IMethodReferenceExpression reference, IExpressionCollection arguments) {
      if (reference == null)
        return null;

      // The method reference is taken as naming a type, and only an ITypeElement result is
      // searched for constructors.
      ITypeElement classTypeElement = FindTypeOrNamespace(reference) as ITypeElement;
      if (classTypeElement == null)
        return null;

      IElementCollection constructors = GetConstructorsFromType(classTypeElement);
      return FilterMembers(constructors, arguments);
    }

    /// <summary>
    /// Reports true only when both elements are members, the target's parent type descends from the
    /// declaration's parent type, and both members lead through GetBaseMember to base members that
    /// DeclarationsMatch accepts. Any null, non-member or unrelated input gives false.
    /// </summary>
    public bool IsDeclarationOverriden(IElement declaration, IElement target) {
      if (declaration == null || target == null)
        return false;

      if (!ElementFilters.IsMember(declaration))
        return false;

      IMemberElement declMember = declaration as IMemberElement;
      if (declMember == null)
        return false;

      IMemberElement targetMember = target as IMemberElement;
      if (targetMember == null)
        return false;

      ITypeElement declType = declaration.ParentType;
      ITypeElement targetType = target.ParentType;
      if (declType == null || targetType == null)
        return false;

      if (!targetType.DescendsFrom(declType))
        return false;

      IMemberElement declBaseMember = GetBaseMember(declMember);
      IMemberElement targetBaseMember = GetBaseMember(targetMember);
      if (declBaseMember == null || targetBaseMember == null)
        return false;

      return LiteModelUtils.DeclarationsMatch(this, declBaseMember, targetBaseMember, false);
    }

    /// <summary>
    /// Walks up to the member that starts the override chain. A member with the base virtual
    /// modifier, or an abstract one, is its own base. A member marked new has none and gives null.
    /// A member whose parent type cannot be found is returned unchanged. Every other member is
    /// looked up in its parent type's ancestors.
    /// </summary>
    public IMemberElement GetBaseMember(IMemberElement target) {
      IMemberElement baseMemberElement = target;
      if (target == null)
        return baseMemberElement;

      if (CheckBaseMemberVirtualModifier(target))
        return target;

      if (target.IsAbstract)
        return target;

      if (target.IsNew)
        return null;

      ITypeElement targetParent = GetParentType(target);
      if (targetParent == null)
        return baseMemberElement;


      return GetBaseMember(targetParent, target);
    }

    public IElement FindMatchingMember(IElementCollection members, IMemberElement member) {
      return FindMatchingMember(members, member, false);
    }

    /// <summary>
    /// Returns the first member whose parameter signature matches, so the order of the collection
    /// decides which overload wins. Elements that are not IMemberElement are skipped, and null or
    /// empty input gives null.
    /// </summary>
    public IElement FindMatchingMember(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
      if (members == null || members.Count == 0)
        return null;

      int count = members.Count;
      for (int i = 0; i < count; i++) {
        IMemberElement foundMember = members[i] as IMemberElement;
        if (foundMember == null)
          continue;

        if (SignatureHelper.SignaturesMatch(this, foundMember as IWithParameters, member as IWithParameters, ignoreInterfaceName))
          return foundMember;
      }
      return null;
    }

    public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member) {
      return FindMatchingMembers(members, member, false);
    }

    /// <summary>
    /// Collects every matching member. When either side has no parameters, the two signature parts
    /// are compared as strings, ignoring case when the language of the found member is not
    /// case-sensitive. Empty input gives null, but no match gives an empty collection.
    /// </summary>
    public IElementCollection FindMatchingMembers(IElementCollection members, IMemberElement member, bool ignoreInterfaceName) {
      if (members == null || members.Count == 0)
        return null;

      IElementCollection movables = new IElementCollection();
      int count = members.Count;
      for (int i = 0; i < count; i++) {
        IMemberElement foundMember = members[i] as IMemberElement;
        if (foundMember == null)
          continue;

        IWithParameters mwp = foundMember as IWithParameters;
        IWithParameters mwp2 = member as IWithParameters;
        if (mwp != null && mwp2 != null) {
          if (SignatureHelper.SignaturesMatch(this, mwp, mwp2, ignoreInterfaceName))
            movables.Add(foundMember);
        } else {
          string foundSignature = LiteModelUtils.GetSignaturePart(foundMember);
          string sourceSignature = LiteModelUtils.GetSignaturePart(member);
          if (string.Compare(foundSignature, sourceSignature, !IsLanguageCaseSensitive(foundMember)) == 0)
            movables.Add(foundMember);
        }
      }
      return movables;
    }


    /// <summary>
    /// Keeps only the interfaces among the types from ResolveBaseTypes, in their order. Null input
    /// or no base types give an empty list, never null.
    /// </summary>
    public ArrayList ResolveAncestorInterfaces(ITypeElement type) {
      ArrayList interfaces = new ArrayList();
      if (type == null)
        return interfaces;
      ITypeElement[] types = ResolveBaseTypes(type);
      if (types == null)
        return interfaces;
      int count = types.Length;
      for (int i = 0; i < count; i++)
        if (types[i] is IInterfaceElement)
          interfaces.Add(types[i]);
      return interfaces;
    }

    /// <summary>
    /// Finds the single ancestor: none for System.Object, and System.Enum for every enumeration.
    /// Otherwise the primary ancestor is resolved directly, then again by its full signature. Next
    /// come secondary ancestors, for classes and structs also by their full signatures, and
    /// System.Object is the final fallback.
    /// </summary>
    public IElement ResolveTypeAncestor(ITypeElement type) {
      if (type == null)
        return null;

      if (IsSystemObject(type))
        return null;

      if (type is IEnumerationElement)
        return ResolveType(type, "System.Enum");

      ITypeElement t = type;
      IElement ancestor = null;
      if (t.PrimaryAncestor != null)
        ancestor = t.PrimaryAncestor.Resolve(this);

      // The second attempt runs only when the primary ancestor has a non-empty name, so an empty
      // ancestor reference never reaches ResolveType.
      if (ancestor == null && t.PrimaryAncestor != null && t.PrimaryAncestor.Name != null && t.PrimaryAncestor.Name.Length > 0)
        ancestor = ResolveType(t, t.PrimaryAncestor.FullSignature);

      if (ancestor != null)
        return ancestor;

      LiteTypeReferenceExpressionCollection bases = new LiteTypeReferenceExpressionCollection();
      if (type.ElementType == LanguageElementType.Class || type.ElementType == LanguageElementType.Struct) {
        bases.AddRange(t.SecondaryAncestors);
        ancestor = FindAncestorClassOrStruct(t, bases);
        if (ancestor == null)
          ancestor = FindAncestorClassOrStruct(t, GetReferenceFullSignatures(t.SecondaryAncestors));
        if (ancestor != null)
          return ancestor;
      } else if (type.ElementType == LanguageElementType.Interface) {
        bases.AddRange(t.SecondaryAncestors);
        ancestor = FindAncestorInterface(t, bases);
        if (ancestor != null)
          return ancestor;
      }
      return ResolveSystemObject(type);
    }

    public ITypeElement[] ResolveBaseTypes(ITypeElement type) {
      // Base types are computed once per type and then served from the cache. A null from the
      // cache is treated as a miss.
      ITypeElement[] baseTypes = GetBaseTypesFromCache(type);
      if (baseTypes != null)
        return baseTypes;
      baseTypes = ResolveBaseTypesInternal(type);
      AddToBaseTypesCache(type, baseTypes);
      return baseTypes;
    }

    /// <summary>
    /// addedTypes is shared across the recursive overload, which lets it add each type once as it
    /// collects the whole ancestry into types.
    /// </summary>
    public ITypeElement[] ResolveAllBaseTypes(ITypeElement type) {
      ArrayList types = new ArrayList();
      Hashtable addedTypes = new Hashtable();
      ResolveAllBaseTypes(types, addedTypes, type);
      return (ITypeElement[])types.ToArray(typeof(ITypeElement));
    }


    /// <summary>
    /// Resolves each non-empty name with ResolveFirst and returns the elements found, in input
    /// order. Names that do not resolve are dropped, so the result can be shorter than the input.
    /// </summary>
    public ArrayList ResolveList(IElement element, StringCollection simpleNames) {
      ArrayList undefinedNames = new ArrayList();
      if (element == null || simpleNames == null || simpleNames.Count == 0)
        return undefinedNames;

      for (int i = 0; i < simpleNames.Count; i++) {
        string name = simpleNames[i];
        if (name == null || name.Length == 0)
          continue;

        IElement type = ResolveFirst(element, name);
        if (type != null)
          undefinedNames.Add(type);
      }
      return undefinedNames;
    }


    public IElement ResolveFirst(IElement start, string fullName) {
      return ResolveFirst(start, fullName, false);
    }
    /// <summary>
    /// Returns the first candidate from Resolve, or null when there is none.
    /// </summary>
    public IElement ResolveFirst(IElement start, string fullName, bool isNamespace) {
      ArrayList results = Resolve(start, fullName, isNamespace);
      if (results == null || results.Count == 0)
        return null;
      return (IElement)results[0];
    }

    /// <summary>
    /// Types and namespaces already are their own type and are returned as is; every other element
    /// goes through ResolveElementTypeInternal.
    /// </summary>
    public IElement ResolveElementType(IElement element) {
      if (element == null)
        return null;

      if (LiteModelUtils.IsTypeDeclaration(element))
        return element;

      if (LiteModelUtils.IsNamespace(element))
        return element;

      return ResolveElementTypeInternal(element);
    }

    /// <summary>
    /// Looks two qualifiers back from start. In a reference chain X.Y.Z with start at Z, the source
    /// is Y and X is the element tested. The check passes only when X's first declaration is a type
    /// or a namespace.
    /// </summary>
    private bool HasNamespaceOrTypeReferenceSource(IElement start) {
      if (start == null)
        return false;

      IReferenceExpression source = start as IReferenceExpression;
      if (source == null)
        return false;

      IReferenceExpression sourceSource = source.Source as IReferenceExpression;
      if (sourceSource == null)
        return false;

      IElement el = FindFirstElementDeclaration(sourceSource);
      return ElementFilters.IsTypeOrNamespace(el);
    }

    /// <summary>
    /// Decides whether start refers to type as a type, rather than to a member or local that shares
    /// the name. A type reference expression always counts, and a local never does.
    /// </summary>
    public bool IsTypeReference(IElement type, IElement start) {
      if (type == null || start == null)
        return false;

      if (start is ITypeReferenceExpression)
        return true;

      if (ElementFilters.IsLocal(type))
        return false;

      string typeSignature = LiteModelUtils.GetSignaturePart(type);
      string accessedName = GetParentReferenceExpressionName(start);

      if (ElementFilters.IsType(type)) {
        if (HasNamespaceOrTypeReferenceSource(start))
          return true;

        // If nothing in scope except constructors bears the type's name, or any such element is
        // itself a type, the name can only mean the type.
        IElementCollection elements = FindAllMembersExceptConstructors(start, null, typeSignature);
        if (elements == null || elements.Count == 0)
          return true;

        IElementCollection typeElements = ElementFilters.Type.Apply(elements);
        if (typeElements != null && typeElements.Count > 0)
          return true;

        // A member with the same name that returns this type makes the name ambiguous. It counts
        // as a type reference only when the name accessed after it is a type-accessed member of
        // the type, as ContainsTypeAccessedElement decides.
        IElement memberByReturnType = FindMemberByReturnType(elements, type);
        if (memberByReturnType == null)
          return false;

        if (accessedName == null || accessedName.Length == 0)
          return false;
        IElementCollection members = FindAllMembers(type, (IExpression)null, accessedName);
        return ContainsTypeAccessedElement(members);
      }

      // For an element that is not a type, its resolved type must carry the same name before the
      // accessed member is checked in the same way.
      IElement elementType = ResolveElementType(type);
      if (elementType == null)
        return false;

      if (!LiteModelUtils.NamesMatch(elementType, typeSignature))
        return false;

      if (accessedName == null || accessedName.Length == 0)
        return false;

      IElementCollection elems = FindAllMembers(elementType, (IExpression)null, accessedName);
      return ContainsTypeAccessedElement(elems);
    }

    public IElement ResolveType(ITypeReferenceExpression typeRef) {
      return ResolveExpression(typeRef);
    }

    /// <summary>
    /// Returns start itself when it is a type declaration whose name matches. Otherwise the name is
    /// expanded to the full type name for the language of start and searched. Primitive types are
    /// looked up by full name only when start belongs to a project.
    /// </summary>
    public IElement ResolveType(IElement start, string typeName) {
      if (start == null || typeName == null || typeName.Length == 0)
        return null;

      bool isCaseSensitive = IsLanguageCaseSensitive(start);
      if (LiteModelUtils.IsTypeDeclaration(start) && LiteModelUtils.NamesMatch(LiteModelUtils.GetSignaturePart(start), typeName, isCaseSensitive))
        return start;

      IProjectElement project = GetProject(start);

      IElement type = null;
      string languageID = LanguageService.GetLanguageID(start);
      string fullTypeName = LanguageService.GetFullTypeName(typeName, languageID);

      if (project != null) {
        if (PrimitiveTypeUtils.IsPrimitiveType(fullTypeName))
          type = FindInProjectByFullName(start, fullTypeName, isCaseSensitive);
        else
          type = FindAliasOrTypeOrNamespace(start, fullTypeName);
      } else {
        type = FindAliasOrTypeOrNamespace(start, fullTypeName);
      }
      return type;
    }


    /// <summary>
    /// Resolves each non-empty name to a type and keeps only ITypeElement results, so non-type
    /// matches and unresolved names are dropped.
    /// </summary>
    public ArrayList ResolveBaseTypesList(IElement element, StringCollection simpleNames) {
      ArrayList types = new ArrayList();
      if (element == null || simpleNames == null || simpleNames.Count == 0)
        return types;
      for (int i = 0; i < simpleNames.Count; i++) {
        string name = simpleNames[i];
        if (name == null || name.Length == 0)
          continue;
        ITypeElement type = ResolveType(element, name) as ITypeElement;
        if (type != null)
          types.Add(type);
      }
      return types;
    }

    /// <summary>
    /// Null entries and references that do not resolve are skipped, and the order of the array is
    /// kept.
    /// </summary>
    public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpression[] bases) {
      ArrayList types = new ArrayList();
      if (element == null || bases == null || bases.Length == 0)
        return types;
      int count = bases.Length;
      for (int i = 0; i < count; i++) {
        ITypeReferenceExpression typeRef = bases[i];
        if (typeRef != null) {
          IElement typeDecl = ResolveExpression(typeRef);
          if (typeDecl != null)
            types.Add(typeDecl);
        }
      }
      return types;
    }

    /// <summary>
    /// Copies the collection into an array so that both collection forms share the array overload.
    /// </summary>
    public ArrayList ResolveBaseTypesList(IElement element, ITypeReferenceExpressionCollection bases) {
      if (bases == null)
        return new ArrayList();

      ITypeReferenceExpression[] coll = new ITypeReferenceExpression[bases.Count];
      for (int i = 0; i < bases.Count; i++)
        coll[i] = bases[i];
      return ResolveBaseTypesList(element, coll);
    }

    /// <summary>
    /// Gives the delegate type for an expression used as a method group, taken from its context. It
    /// returns null when the expression is not a method-group reference or its declarations are not
    /// a method group.
    /// </summary>
    private IElement TryResolveMethodGroupType(IExpression expression) {
      if (expression == null)
        return null;
      IExpression mgr = GetMethodGroupReference(expression);
      if (mgr == null)
        return null;

      IElementCollection declarations = FindDeclarationForExpression(expression);
      if (!IsMethodGroup(declarations))
        return null;

      return MemberWithParametersSearcher.FindDelegateInContext(this, expression);
    }

    /// <summary>
    /// A method-group use resolves to its delegate type first. Otherwise the first declaration
    /// found, with extension methods tried when a qualifying source was found, is mapped to its
    /// type.
    /// </summary>
    public IElement Resolve(IElementReferenceExpression expression) {
      if (expression == null)
        return null;

      IElement mg = TryResolveMethodGroupType(expression);
      if (mg != null)
        return mg;

      IElement source;
      IElementCollection elements = FindDeclarationForQualifiedExpression(expression, out source);
      if (elements == null || elements.Count == 0) {
        if (source != null)
          elements = FindExtensionMethodDeclarations(expression, null);
      }
      if (elements == null || elements.Count == 0)
        return null;

      IElement element = elements[0];
      return ResolveElementType(element);
    }

    public ArrayList Resolve(IElement start, string fullName) {
      return Resolve(start, fullName, false);
    }
    /// <summary>
    /// Walks a dotted name one stage at a time. The first stage is looked up from start, and each
    /// later stage is looked up inside the declarations of the previous one. For A.B.C, A is found
    /// in scope, then B within A, then C within B. When the walk ends empty, the whole name is
    /// handed to ResolveUsingFullName.
    /// </summary>
    public ArrayList Resolve(IElement start, string fullName, bool isNamespace) {
      if (fullName == null || fullName == string.Empty)
        return null;

      // The name passes through ReplaceAccessOperators before it is split on dots, so that the
      // split sees the access operators in the form the stages expect.
      fullName = SourceModelUtils.ReplaceAccessOperators(fullName);
      IElementCollection declarations = new IElementCollection();
      string[] stages = fullName.Split('.');
      string name = string.Empty;
      for (int i = 0; i < stages.Length; i++) {
        name = stages[i];
        if (i == 0)
          declarations = FindDeclarations(start, start as IExpression, name, isNamespace);
        else
          declarations = FindDeclarationsInContext(declarations, start as IExpression, name);
      }
      ArrayList coll = null;
      if (declarations != null)
        coll = new ArrayList(declarations);

      if (coll == null || coll.Count == 0)
        coll = ResolveUsingFullName(start, fullName);

      return coll;
    }


    public IMethodElement FindRealization(IMethodPrototypeElement prototype) {
      if (prototype == null)
        return null;

      return null;
    }

    /// <summary>
    /// An unqualified attribute is looked up by name from the attribute itself. A qualified one is
    /// looked up inside the declarations of its qualifier. Only the first candidate is returned.
    /// </summary>
    private IElement FindAttributeDeclaration(IAttributeElement attribute, string name) {
      IElementCollection declarations = null;
      IExpression qualifier = attribute.Qualifier;
      if (qualifier == null) {
        declarations = FindDeclarations(attribute, (IExpression)null, name);
        if (declarations == null || declarations.Count == 0)
          return null;
      } else {
        IElementCollection coll = FindDeclarationForExpression(qualifier);
        declarations = FindDeclarationsInContext(coll, qualifier, name);
        if (declarations == null || declarations.Count == 0)
          return null;
      }
      return declarations[0];
    }

    /// <summary>
    /// Tries up to three name forms in order: the name as written, then with the suffix appended if
    /// absent, then with it always appended. A form equal to one already tried is skipped. The
    /// first try is accepted only when it is a type, but the later tries accept any declaration.
    /// </summary>
    public IElement FindAttributeDeclaration(IElement element) {
      if (element == null || !(element is IAttributeElement))
        return null;
      IAttributeElement attribute = (IAttributeElement)element;
      string name = FormAttributeName(attribute, AttributeSyffixAppendOptions.DoNotAppend);
      IElement declaration = FindAttributeDeclaration(attribute, name);
      if (declaration != null && declaration is ITypeElement)
        return declaration;
      string smartName = FormAttributeName(attribute, AttributeSyffixAppendOptions.AppendIfAbsent);
      if (smartName != name) {
        declaration = FindAttributeDeclaration(attribute, smartName);
        if (declaration != null)
          return declaration;
      }
      string alwaysAppendedName = FormAttributeName(attribute, AttributeSyffixAppendOptions.Always);
      if (alwaysAppendedName == name)
        return null;
      return FindAttributeDeclaration(attribute, alwaysAppendedName);
    }

    public IElementCollection FilterMembers(IElementCollection members, IExpressionCollection arguments) {
      return FilterMembers(members, arguments, true);
    }

    /// <summary>
    /// Resolves the type of the operand. Languages without implicit pointers, and value types, get
    /// that type wrapped in a type reference built by CreateTypeReferenceExpression. Other types
    /// are returned unchanged.
    /// </summary>
    public IElement Resolve(IAddressOfExpression expression) {
      if (expression == null)
        return null;

      IExpression container = expression.Expression;
      if (container == null)
        return null;
      IElement resolved = container.Resolve(this);
      IElement type = ResolveElementType(resolved);
      ILanguageService service = ParserServices.LanguageService;
      if (!service.SupportsImplicitPointers())
        return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);

      if (DefaultValueGenerator.IsValueType(type as ITypeElement))
        return LiteModelUtils.CreateTypeReferenceExpression(type, true, false);

      return type;
    }


    /// <summary>
    /// An array type reference with an element type but no base type is the form taken when the
    /// element type is left for the initializer to supply.
    /// </summary>
    private bool IsImplicitArrayType(ITypeReferenceExpression typeRef) {
      if (typeRef == null)
        return false;

      return typeRef.HasElementType && typeRef.BaseType == null;
    }

    /// <summary>
    /// The element type is inferred as the best common type of the initializer values, and an array
    /// type is built from it. Without an initializer, or when no common type is found, the result
    /// is null.
    /// </summary>
    private IElement ResolveImplicitArrayType(IArrayCreateExpression expression) {
      if (expression == null)
        return null;

      IArrayInitializerExpression initializer = expression.Initializer;
      if (initializer == null)
        return null;

      IExpressionCollection coll = initializer.Initializers;
      TypeInference ti = new TypeInference();
      ITypeReferenceExpression typeRef = ti.InferBestCommonType(coll);
      if (typeRef == null)
        return null;

      ITypeElement type = ResolveType(typeRef) as ITypeElement;
      return CreateArrayType(expression, type);
    }

    /// <summary>
    /// The rank equals the number of dimension expressions, or 1 when there are none. new T[2, 3]
    /// has two dimension expressions and gives rank 2, while an initializer-only creation gives
    /// rank 1.
    /// </summary>
    private IElement CreateArrayType(IArrayCreateExpression expression, ITypeElement type) {
      if (type == null)
        return null;

      int numberOfDimensions = 1;
      IExpressionCollection dimensions = expression.Dimensions;
      if (dimensions != null && dimensions.Count > 0)
        numberOfDimensions = dimensions.Count;
      return LiteModelUtils.CreateArrayType(type, numberOfDimensions);
    }

    public IElement Resolve(IArrayCreateExpression expression) {
      if (expression == null)
        return null;

      IExpression baseType = expression.BaseType;
      if (baseType == null)
        return null;

      // A base type that already carries an element type or is nullable is returned as the type
      // reference itself, unless its element type is implicit and must be inferred.
      if (baseType is ITypeReferenceExpression) {
        ITypeReferenceExpression typeRef = (ITypeReferenceExpression)baseType;
        if (typeRef.HasElementType || typeRef.IsNullable) {
          if (IsImplicitArrayType(typeRef))
            return ResolveImplicitArrayType(expression);
          else
            return typeRef;
        }
      }

      ITypeElement type = baseType.Resolve(this) as ITypeElement;
      return CreateArrayType(expression, type);
    }

    public IElement Resolve(IArgumentDirectionExpression expression) {
      if (expression == null)
        return null;

      IExpression container = expression.Expression;
      if (container == null)
        return null;
      IElement resolved = container.Resolve(this);
      return ResolveElementType(resolved);
    }

    /// <summary>
    /// An assignment takes the type of its left side, since the right side is converted to it.
    /// </summary>
    public IElement Resolve(IAssignmentExpression expression) {
      if (expression == null)
        return null;

      IExpression container = expression.LeftSide;
      if (container == null)
        return null;
      IElement resolved = container.Resolve(this);
      return ResolveElementType(resolved);
    }

    public IElement Resolve(ICheckedExpression expression) {
      if (expression == null)
        return null;

      IExpression container = expression.Expression;
      if (container == null)
        return null;
      IElement resolved = container.Resolve(this);
      return ResolveElementType(resolved);
    }

    public IElement Resolve(IDefaultValueExpression expression) {
      if (expression == null)
        return null;

      ITypeReferenceExpression container = expression.TypeReference;
      if (container == null)
        return null;
      IElement resolved = container.Resolve(this);
      return ResolveElementType(resolved);
    }

    public IElement Resolve(IArrayInitializerExpression expression) {
      return null;
    }
    public IElement Resolve(IAnonymousMethodExpression expression) {
      return ResolveLambdaType(expression);
    }

    public IElement Resolve(ILambdaExpression expression) {
      return ResolveLambdaType(expression);
    }

    /// <summary>
    /// Both branches are resolved. When both resolve, the type of the true branch is used, and when
    /// only one resolves, that one decides the type.
    /// </summary>
    public IElement Resolve(IConditionalExpression expression) {
      if (expression == null)
        return null;

      IExpression left = expression.TrueExpression;
      IElement leftElem = null;
      if (left != null)
        leftElem = left.Resolve(this);

      IExpression right = expression.FalseExpression;
      IElement rightElem = null;
      if (right != null)
        rightElem = right.Resolve(this);
      if (leftElem == null)
        return ResolveElementType(rightElem);
      if (rightElem == null)
        return ResolveElementType(leftElem);

      return ResolveElementType(leftElem);
    }

    public IElement Resolve(IUncheckedExpression expression) {
      if (expression == null)
        return null;
      IExpression container = expression.Expression;
      if (container == null)
        return null;

      IElement resolved = container.Resolve(this);
      return ResolveElementType(resolved);
    }

    /// <summary>
    /// A user-defined unary operator takes priority. Without an operand the expression is typed as
    /// bool. Otherwise the operand's resolved element is returned without mapping it through
    /// ResolveElementType.
    /// </summary>
    public IElement Resolve(ILogicalInversionExpression expression) {
      if (expression == null)
        return null;

      IElement found = ResolveUnaryOperatorExpression(expression);
      if (found != null)
        return found;

      IExpression container = expression.Expression;
      if (container == null)
        return Resolve(expression, PrimitiveType.Bool);

      return container.Resolve(this);
    }
    #endregion
  }
}
