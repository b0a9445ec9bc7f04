/*
 * Resolves types, declarations, prototypes and extension methods over the parsed source tree for
 * the shared resolver. Most lookups fall back through an ordered chain of scopes (the enclosing
 * member, then base types, or enclosing namespaces, then the project default namespace, the root
 * namespace and imported namespaces) and return the first non-empty result. Extension-method calls
 * get the receiver expression put in front of the call's arguments before generic activation and
 * overload filtering, so candidates are checked with the receiver as the first argument.
 * BeginResolve and EndResolve are reference counted and own the per-session caches (base types,
 * local declarations, declarations, full names, implicit elements). Callers must bracket lookups
 * that use those caches with a Begin/End pair, because the caches exist only while the counter is
 * above zero, and every cache access locks on the resolver instance.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using DevExpress.SolriNex.Common;
namespace DevExpress.SolriNex.StructuralParser {
  public partial class SourceTreeResolver : ISourceTreeResolver {
    /// <summary>
    /// Returns true as soon as one entry is not an interface element; an entry that is not an
    /// ITypeElement at all also counts, since the cast yields null. For example, a list holding an
    /// interface and then a class returns true at the class, and a null or empty list returns
    /// false.
    /// </summary>
    bool ContainsNonInterfaceTypes(ArrayList types) {
      if(types == null || types.Count == 0) return false;
      int count = types.Count;
      for(int i = 0; i < count; i++) {
        ITypeElement type = types[i] as ITypeElement;
        if(!(type is IInterfaceElement))
          return true;
      }
      return false;
    }
    /// <summary>
    /// Thin wrapper that makes the mapped parent type from FindParentType available to the private
    /// code paths.
    /// </summary>
    ITypeElement GetParentType(IElement element) {
      return FindParentType(element);
    }
    /// <summary>
    /// True only for the exact left-hand side of the nearest enclosing attribute variable
    /// initializer, and only when that initializer sits inside an attribute.
    /// </summary>
    bool IsAttributeInitializerLeft(IExpression expression) {
      if(expression == null)
        return false;

      IAttributeVariableInitializer initializer = expression.GetParent(LanguageElementType.AttributeVariableInitializer) as IAttributeVariableInitializer;
      if(initializer == null)
        return false;

      // Reference equality is needed: a matching subexpression that is merely equal to the left
      // side, or one taken from the right side, must not pass.
      if(!object.ReferenceEquals(initializer.LeftSide, expression))
        return false;

      return expression.GetParent(LanguageElementType.Attribute) != null;
    }
    /// <summary>
    /// Same test as IsAttributeInitializerLeft, but for an ordinary assignment expression nested
    /// inside an attribute, such as the Name in Name = value.
    /// </summary>
    bool IsAttributeAssignmentLeft(IExpression expression) {
      if(expression == null)
        return false;

      IAssignmentExpression assignment = expression.GetParent(LanguageElementType.AssignmentExpression) as IAssignmentExpression;
      if(assignment == null)
        return false;

      if(!object.ReferenceEquals(assignment.LeftSide, expression))
        return false;

      return expression.GetParent(LanguageElementType.Attribute) != null;
    }
    /// <summary>
    /// Resolves the call source, and only when it resolves to a delegate declaration returns the
    /// resolved type named by that delegate's Type; anything else gives null.
    /// </summary>
    IElement ResolveDelegateMethodCallType(IExpression source) {
      if(source == null)
        return null;

      IElement resolved = ResolveExpression(source);
      IDelegateElement de = resolved as IDelegateElement;
      if(de != null)
        return ResolveType(de.Type);
      return null;
    }
    /// <summary>
    /// Depth-first walk that appends every local declaration under element to result, so the result
    /// lists outer locals before the locals nested inside them.
    /// </summary>
    void GetLocalDeclarations(IElement element, IElementCollection result) {
      if(element == null) return;

      // A method's implicit variable is added before its children are visited, so nested methods
      // reached by the recursion contribute their implicit variables as well.
      if(element is IMethodElement) {
        IMethodElement method = (IMethodElement)element;
        if(method.HasImplicitVariable)
          result.Add(method.ImplicitVariable);
      }
      IElementCollection children = element.Children;
      if(children == null || children.Count == 0) return;
      foreach(IElement child in children) {
        if(ElementFilters.IsLocal(child)) {
          result.Add(child);
        }
        // The recursion runs for every child, not only for locals, because locals are usually
        // nested inside statements and blocks.
        GetLocalDeclarations(child, result);
      }
    }
    /// <summary>
    /// Builds a cache from all locals under key, using the case sensitivity of key's language so
    /// later name lookups compare names the same way the language does.
    /// </summary>
    LocalDeclarationCache CreateLocalDeclarationCache(IElement key) {
      if(key == null) return null;

      IElementCollection list = new IElementCollection();
      GetLocalDeclarations(key, list);
      return new LocalDeclarationCache(list, IsLanguageCaseSensitive(key));
    }
    /// <summary>
    /// The nearest enclosing HTML attribute wins outright; only when there is none does the walk
    /// climb through enclosing variables, returning the first one flagged as an ASPX tag.
    /// </summary>
    IElement GetParentAspxVariableOrHtmlAttribute(IElement start) {
      if(start == null)
        return null;
      HtmlAttribute htmlAttribute = start.GetParent(LanguageElementType.HtmlAttribute) as HtmlAttribute;
      if(htmlAttribute != null)
        return htmlAttribute;
      IBaseVariable aspxVariable = start.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
      while(aspxVariable != null) {
        if(aspxVariable.IsAspxTag)
          return aspxVariable;
        aspxVariable = aspxVariable.GetParent(LanguageElementType.Variable, LanguageElementType.InitializedVariable) as IBaseVariable;
      }
      return null;
    }
    /// <summary>
    /// Finds the scope whose locals are visible from start, then returns one cache for that scope
    /// that is built on first request and reused for the rest of the resolve session.
    /// </summary>
    LocalDeclarationCache GetLocalDeclarationCache(IElement start) {
      lock(this) {
        if(start == null)
          return null;

        // Scope keys are tried in a fixed order: property, then method, then event, and last an
        // ASPX variable or HTML attribute, so a method inside a property shares the property's
        // cache.
        IElement key = start.ParentProperty;
        if(key == null) key = start.ParentMethod;
        if(key == null) key = start.ParentEvent;
        if(key == null) {
          IElement aspx = GetParentAspxVariableOrHtmlAttribute(start);
          if(aspx != null)
            key = aspx;
        }

        if(key == null)
          return null;

        // The cache table is null outside a BeginResolve/EndResolve session, so calls made outside
        // a session get null instead of building a cache.
        if(_LocalDeclarationCaches == null)
          return null;

        LocalDeclarationCache cache = null;
        if(!_LocalDeclarationCaches.ContainsKey(key)) {
          cache = CreateLocalDeclarationCache(key);
          _LocalDeclarationCaches.Add(key, cache);
        }

        return (LocalDeclarationCache)_LocalDeclarationCaches[key];
      }
    }
    /// <summary>
    /// Looks up declarations for element and, for method-like members, narrows them by arguments.
    /// When nothing matches in the declaring type, the search moves on to base types unless
    /// searchOnlyInCurrentClass is set.
    /// </summary>
    IElementCollection FindInstanceMemberDeclarations(IExpression element, IExpressionCollection arguments, bool searchOnlyInCurrentClass, bool filterByArguments) {
      IElementCollection declarations = FindDeclarationForExpression(element, filterByArguments);

      if(declarations == null || declarations.Count == 0)
        return null;

      // Only the first declaration supplies the name and declaring type used for the base-type
      // search below.
      IElement declaration = declarations[0];
      string declarationName = declaration.Name;

      ITypeElement declarationParentType = declaration.ParentType;

      // Variables are returned unfiltered, except implicit variable declaration statements, which
      // go on through prototype expansion and member filtering.
      if(declaration is IBaseVariable) {
        IVariableDeclarationStatement varDeclaration = declaration as IVariableDeclarationStatement;
        if(varDeclaration == null || !varDeclaration.IsImplicit)
          return declarations;
      }

      declarations = AddPrototypesIfNeeded(declarations);

      IElementCollection memberDeclarationList = GetMemberDeclarationsList(declarations);
      IElementCollection filteredMemberDeclarationList = FilterMembers(memberDeclarationList, arguments, filterByArguments);
      if(filteredMemberDeclarationList != null && filteredMemberDeclarationList.Count > 0)
        return filteredMemberDeclarationList;

      // A fresh visited table is created for each search so base types seen in an earlier lookup
      // do not hide results in this one.
      if(!searchOnlyInCurrentClass) {
        Hashtable processedTypes = new Hashtable();
        bool canCheckInterfaces = CanCheckInterfaces(declarationParentType);
        IElementCollection result = FindMethodDeclarationsInBaseTypes(processedTypes, element, declarationParentType, declarationName, arguments, filterByArguments, canCheckInterfaces);
        return result;
      }

      return null;
    }
    /// <summary>
    /// For languages that split prototypes from implementations, replaces each method with its
    /// prototypes so filtering works on the declarations that carry the signature; non-method
    /// declarations and methods without prototypes pass through unchanged.
    /// </summary>
    private IElementCollection AddPrototypesIfNeeded(IElementCollection declarations) {
      if(declarations == null)
        return null;

      ILanguageService languageService = ParserServices.LanguageService;
      // Languages without that split get the original collection object back, not a copy.
      if(!languageService.SupportsPrototypesAndImplementations())
        return declarations;

      IElementCollection declarationsWithPrototypes = new IElementCollection();
      foreach(IElement declaration in declarations) {
        IMethodElement method = declaration as IMethodElement;
        if(method != null) {
          IMethodPrototypeElement[] prototypes = FindPrototypes(method);
          if(prototypes != null)
            declarationsWithPrototypes.AddRange(prototypes);
          else
            declarationsWithPrototypes.Add(method);
        } else {
          declarationsWithPrototypes.Add(declaration);
        }
      }
      return declarationsWithPrototypes;
    }
    /// <summary>
    /// Finds candidate extension methods by scope, then filters them again with the receiver
    /// prepended to the arguments and argument filtering forced on.
    /// </summary>
    IElementCollection FindExtensionMethodDeclarations(IExpression element, IExpressionCollection arguments) {
      if(element == null)
        return null;

      IElementCollection result = FindExtensionMethodsSkipOverload(element, arguments);
      if(result != null && result.Count > 0) {
        IExpressionCollection extensionMethodArguments = GetExtensionMethodArguments(element, arguments);
        return FilterMembers(result, extensionMethodArguments, true);
      }

      return null;
    }
    /// <summary>
    /// Searches scopes in order and stops at the first that yields anything: each enclosing
    /// namespace from innermost outward, then the project's default namespace, then its root
    /// namespace, then namespaces imported by the file.
    /// </summary>
    IElementCollection FindExtensionMethodsSkipOverload(IExpression element, IExpressionCollection arguments) {
      if(element == null)
        return null;

      IElementCollection extensionMethods = null;
      bool isCaseSensitive = IsLanguageCaseSensitive(element);

      INamespaceElement nameSpace = GetParentNamespace(element);
      while(nameSpace != null) {
        extensionMethods = FindExtensionMethods(nameSpace, element, arguments, isCaseSensitive);
        if(extensionMethods != null && extensionMethods.Count > 0)
          return extensionMethods;
        nameSpace = GetParentNamespace(nameSpace);
      }

      IProjectElement activeProject = GetProject(element);

      extensionMethods = FindExtensionMethodsInDefaultNamespace(activeProject, element, arguments, isCaseSensitive);
      if(extensionMethods != null && extensionMethods.Count > 0)
        return extensionMethods;

      extensionMethods = FindExtensionMethodsInRootNamespace(activeProject, element, arguments, isCaseSensitive);
      if(extensionMethods != null && extensionMethods.Count > 0)
        return extensionMethods;

      extensionMethods = FindExtensionMethodsInReferencedNamespaces(activeProject, element, arguments, isCaseSensitive);
      if(extensionMethods != null && extensionMethods.Count > 0)
        return extensionMethods;

      return null;
    }
    /// <summary>
    /// Collects the types declared directly under the project's root namespace element; with no
    /// project, no root namespace name, or no element of that name, the result is null.
    /// </summary>
    IElementCollection FindExtensionMethodsInRootNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
      if(element == null)
        return null;

      IElementCollection types = null;
      if(activeProject != null) {
        ProjectSourceModelCache cache = activeProject.SourceModel;
        string rootNamespace = activeProject.RootNamespace;
        if(rootNamespace == null) 
          return null;
        IElement parent = activeProject.FindElementByFullName(rootNamespace);
        if(parent == null)
          return null;
        types = ElementCollector.CollectElements(parent.Children, ElementFilters.Type);
      }

      if(types != null)
        return FindExtensionMethods(types, element, arguments, isCaseSensitive);

      return null;
    }
    /// <summary>
    /// With a project, the candidates are the types among the project's root symbols; without one,
    /// they are the types declared at the top of the expression's first file.
    /// </summary>
    IElementCollection FindExtensionMethodsInDefaultNamespace(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
      if(element == null)
        return null;

      IElementCollection types = null;
      if(activeProject != null) {
        ProjectSourceModelCache cache = activeProject.SourceModel;
        IElementCollection elements = cache.RootProjectSymbols;
        types = ElementCollector.CollectElements(elements, ElementFilters.Type);
      } else {
        ISourceFile file = element.FirstFile;
        if(file != null) {
          IElementCollection elements = file.Children;
          types = ElementCollector.CollectElements(elements, ElementFilters.Type);
        }
      }
      
      if(types != null)
        return FindExtensionMethods(types, element, arguments, isCaseSensitive); ;

      return null;
    }
    /// <summary>
    /// Asks the project index for extension methods matching the call signature in each imported
    /// namespace, in import order, and returns the first namespace whose candidates survive
    /// activation and applicability filtering.
    /// </summary>
    IElementCollection FindExtensionMethodsInReferencedNamespaces(IProjectElement activeProject, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
      if(element == null)
        return null;

      if(activeProject == null)
        return null;

      ISourceFile sourceFile = element.FirstFile;
      if(activeProject == null || sourceFile == null)
        return null;

      StringCollection projectNamespaces = GetFileImportedNamespaces(activeProject, sourceFile);
      if(projectNamespaces == null || projectNamespaces.Count == 0)
        return null;

      IElementCollection extensionMethods = null;
      foreach(string projectNamespace in projectNamespaces) {
        string signature = LiteModelUtils.GetSignaturePart(element, LiteModelUtils.DoNotRemoveAdditionalParts);
        extensionMethods = activeProject.FindExtensionMethods(projectNamespace, signature, isCaseSensitive);
        if(extensionMethods == null || extensionMethods.Count == 0)
          continue;
        // Uses the overload that takes already-found methods rather than types, so generic
        // activation and applicability filtering run directly on the indexed candidates.
        extensionMethods = FindExtensionMethods(extensionMethods, element, arguments);
        if(extensionMethods != null && extensionMethods.Count > 0)
          return extensionMethods;
      }

      return null;
    }
    /// <summary>
    /// Gathers extension-method candidates from every type in types that may hold them, in
    /// collection order; entries that are not type elements are skipped. Types must not be null,
    /// since its count is read first.
    /// </summary>
    IElementCollection GetExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
      int count = types.Count;
      IElementCollection result = new IElementCollection();
      for(int i = 0; i < count; i++) {
        ITypeElement type = types[i] as ITypeElement;
        if(type != null) {
          // The declaration behind the type reference is checked and searched, not the reference
          // itself.
          ITypeElement typeDeclaration = GetTypeElementDeclaration(type);
          if(CanContainExtensionMethods(typeDeclaration)) {
            // The declaration is completed before its members are searched, so members not yet
            // loaded still show up.
            CompleteElementIfNeeded(typeDeclaration);
            IElementCollection methods = FindExtensionMethods(typeDeclaration, element, arguments, isCaseSensitive);
            if(methods != null) {
              result.AddRange(methods);
            }
          }
        }
      }
      return result;
    }
    /// <summary>
    /// Builds the argument list an extension method is matched against: the call's source
    /// expression first, then the explicit arguments. For a call with source s and arguments (a, b)
    /// the result is (s, a, b). Elements that carry no source give null, not the bare arguments.
    /// </summary>
    IExpressionCollection GetExtensionMethodArguments(IElement element, IExpressionCollection arguments) {
      if(element == null)
        return null;

      IWithSource storage = element as IWithSource;
      if(storage == null)
        return null;

      IExpression callee = storage.Source;
      LiteExpressionCollection extensionMethodArguments = new LiteExpressionCollection();
      if(callee != null)
        extensionMethodArguments.Add(callee);
      if(arguments != null)
        extensionMethodArguments.AddRange(arguments);

      return extensionMethodArguments;
    }
    /// <summary>
    /// Filters with the receiver-prepended arguments; both boolean flags are passed as true.
    /// </summary>
    IElementCollection GetApplicableMethods(IElementCollection methods, IElement element, IExpressionCollection arguments) {
      if(methods == null || element == null)
        return null;

      IExpressionCollection extensionMethodArguments = GetExtensionMethodArguments(element, arguments);
      return FilterMembers(methods, extensionMethodArguments, true, true);
    }
    private string GetLanguageID(IElement element) {
      ILanguageService languageService = ParserServices.LanguageService;
      return languageService.GetLanguageID(element);
    }
    /// <summary>
    /// Finds members of type matching the call signature, activates generic candidates against the
    /// receiver-prepended arguments, and keeps only methods marked as extension methods.
    /// </summary>
    IElementCollection FindExtensionMethods(ITypeElement type, IElement element, IExpressionCollection arguments, bool isCaseSensitive) {
      if(type == null || element == null)
        return null;

      IExpression declaration = element as IExpression;
      IExpressionCollection extensionMethodArguments = GetExtensionMethodArguments(element, arguments);

      string signature = LiteModelUtils.GetSignaturePart(element);
      // A generic name separator in the signature tells the member search to treat the name as a
      // generic method name.
      bool isGenericMethod = LiteModelUtils.HasGenericNameSeparator(signature);

      IElementCollection members = LiteModelUtils.FindMembers(type, signature, isCaseSensitive, isGenericMethod);
      IElementCollection activeMembers = GenericElementActivator.ActivateGenericElements(this, members, declaration, extensionMethodArguments);
      if(activeMembers == null)
        return null;

      IElementCollection result = new IElementCollection();
      for(int i = 0, count = activeMembers.Count; i < count; i++) {
        IMethodElement method = activeMembers[i] as IMethodElement;
        if(method != null) {
          if(method.IsExtensionMethod())
            result.Add(method);
        }
      }
      return result;
    }
    /// <summary>
    /// Handles methods found by an index rather than by walking types: activation first, then
    /// applicability filtering, with null in place of an empty result.
    /// </summary>
    IElementCollection FindExtensionMethods(IElementCollection methods, IElement element, IExpressionCollection arguments) {
      if(methods == null || element == null)
        return null;

      IExpression declaration = element as IExpression;
      IExpressionCollection extensionMethodArguments = GetExtensionMethodArguments(element, arguments);

      methods = GenericElementActivator.ActivateGenericElements(this, methods, declaration, extensionMethodArguments);

      IElementCollection applicableMethods = GetApplicableMethods(methods, element, arguments);
      if(applicableMethods != null && applicableMethods.Count > 0)
        return applicableMethods;

      return null;
    }
    /// <summary>
    /// Copies the namespace's types into a plain element collection so the type-walking overload
    /// can search them.
    /// </summary>
    IElementCollection FindExtensionMethods(INamespaceElement nameSpace, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
      if(nameSpace == null)
        return null;

      ITypeElementCollection namespaceTypes = nameSpace.Types;
      IElementCollection types = new IElementCollection();
      types.AddRange(namespaceTypes);
      return FindExtensionMethods(types, element, arguments, isCaseSensitive);
    }
    /// <summary>
    /// Gathers candidates from all types, then keeps the applicable ones; an empty outcome becomes
    /// null so the scope chain moves on to the next scope.
    /// </summary>
    IElementCollection FindExtensionMethods(IElementCollection types, IExpression element, IExpressionCollection arguments, bool isCaseSensitive) {
      if(types == null)
        return null;

      IElementCollection methods = GetExtensionMethods(types, element, arguments, isCaseSensitive);
      IElementCollection applicableMethods = GetApplicableMethods(methods, element, arguments);
      if(applicableMethods != null && applicableMethods.Count > 0)
        return applicableMethods;

      return null;
    }
    /// <summary>
    /// Only modules and static types are searched for extension methods; a null type is rejected.
    /// </summary>
    bool CanContainExtensionMethods(ITypeElement type) {
      if(type == null)
        return false;

      return type is IModuleElement || type.IsStatic;
    }
    /// <summary>
    /// Depth-first search of base types: each base is checked for members named name, and if none
    /// pass filtering, its own bases are searched before the next sibling base. The first non-empty
    /// filtered list wins.
    /// </summary>
    IElementCollection FindMethodDeclarationsInBaseTypes(Hashtable types, IExpression element, ITypeElement type, string name, IExpressionCollection arguments, bool filterByArguments, bool canCheckInterfaces) {
      if(type == null || name == null) return null;

      ITypeElement[] baseTypes = ResolveBaseTypes(type);
      if(baseTypes == null) return null;

      int count = baseTypes.Length;
      for(int i = 0; i < count; i++) {
        ITypeElement current = baseTypes[i];
        // Interfaces are skipped entirely, including their bases, when canCheckInterfaces is
        // false.
        if(!canCheckInterfaces && current is IInterfaceElement)
          continue;

        // The shared visited table keeps a type reached along several inheritance paths from being
        // searched twice and stops the recursion on cyclic hierarchies.
        if(types.ContainsKey(current))
          continue;

        types.Add(current, current);
        
        IElementCollection declarations = FindMembers(current, element, name);
        if(declarations != null && declarations.Count > 0) {
          IElementCollection memberDeclarationList = GetMemberDeclarationsList(declarations);
          IElementCollection filteredMemberDeclarationList = FilterMembers(memberDeclarationList, arguments, filterByArguments);
          if(filteredMemberDeclarationList != null && filteredMemberDeclarationList.Count > 0)
            return filteredMemberDeclarationList;
        }
        IElementCollection result = FindMethodDeclarationsInBaseTypes(types, element, current, name, arguments, filterByArguments, canCheckInterfaces);
        if(result != null && result.Count > 0)
          return result;
      }
      return null;
    }
    /// <summary>
    /// Builds the member list used for argument filtering: members exposed by implicit variables
    /// come first, then every element that has parameters. The same table is shared by both
    /// AddRange calls.
    /// </summary>
    IElementCollection GetMemberDeclarationsList(IElementCollection elements) {
      IElementCollection result = new IElementCollection();
      Hashtable table = new Hashtable();

      IElementCollection implicitMemberDeclarations = GetMembersFromImplicitVariables(elements);
      if(implicitMemberDeclarations != null)
        AddRange(result, table, implicitMemberDeclarations);

      ElementTypeFilter typeFilter = new ElementTypeFilter(typeof(IWithParameters));
      IElementCollection sourceElements = typeFilter.Apply(elements);
      AddRange(result, table, sourceElements);

      return result;
    }

    /// <summary>
    /// Runs a fresh lambda inference and resolves the inferred lambda type to its declaration.
    /// </summary>
    IElement ResolveLambdaType(IAnonymousMethodExpression expression) {
      LambdaExpressionInference inference = new LambdaExpressionInference();
      LambdaInferenceResult result = inference.Resolve(expression);
      return ResolveType(result.LambdaType);
    }
    /// <summary>
    /// Returns the raw inference result, so the caller can read more than the lambda type.
    /// </summary>
    LambdaInferenceResult ResolveLambdaExpression(IAnonymousMethodExpression expression) {
      LambdaExpressionInference inference = new LambdaExpressionInference();
      return inference.Resolve(expression);
    }
    bool IsBooleanBinaryOperatorExpression(IBinaryOperatorExpression expression) {
      return expression is IRelationalOperationExpression || expression is ILogicalOperationExpression;
    }
    /// <summary>
    /// Gives the type of a binary expression. Pairs of literals are decided directly, which keeps
    /// constant expressions from recursing into operator resolution. Other expressions resolve both
    /// operand types and ask the operator resolver, with Boolean and then a chosen common type as
    /// fallbacks.
    /// </summary>
    IElement ResolveBinaryOperatorExpression(IBinaryOperatorExpression expression) {
      if(expression == null)
        return null;

      IExpression leftSide = expression.LeftSide;
      IExpression rightSide = expression.RightSide;

      // Literal shortcuts, in order: a relational or logical operator gives Boolean (1 < 2); a
      // string on either side gives String ("a" + 1); a char on either side gives Char; two
      // integer literals take the language's operator result type. Other literal pairs fall
      // through to general resolution.
      if(leftSide is IPrimitiveExpression && rightSide is IPrimitiveExpression) {
        if(IsBooleanBinaryOperatorExpression(expression))
          return Resolve(expression, PrimitiveType.Boolean);
        IPrimitiveExpression ppLeft = (IPrimitiveExpression)leftSide;
        IPrimitiveExpression ppRight = (IPrimitiveExpression)rightSide;
        if((ppLeft.Value is string) || (ppRight.Value is string))
          return Resolve(expression, PrimitiveType.String); // NOTE: is needed to avoid infinity recursion on constants binary expressions
        if((ppLeft.Value is char) || (ppRight.Value is char))
          return Resolve(expression, PrimitiveType.Char); // NOTE: is needed to avoid infinity recursion on constants binary expressions
        if(PrimitiveTypeUtils.IsIntegerType(ppLeft.PrimitiveType) && PrimitiveTypeUtils.IsIntegerType(ppRight.PrimitiveType)) {
          // With no language service available, two integer literals resolve as Object.
          PrimitiveType resolvedType = PrimitiveType.Object;
          ILanguageService langService = ParserServices.LanguageService;
          if(langService != null) {
            resolvedType = langService.GetBinaryOperatorType(ppLeft.PrimitiveType, ppRight.PrimitiveType);
            // A signed byte result from the language service is reported as Byte.
            if(resolvedType == PrimitiveType.SByte) resolvedType = PrimitiveType.Byte;
          }
          return Resolve(expression, resolvedType);
        }
      }

      IElement left = null;
      IElement right = null;

      // Each side is resolved to a declaration and then reduced to its type; a missing side stays
      // null and is passed on as null.
      if(leftSide != null)
        left = ResolveElementType(leftSide.Resolve(this));

      if(rightSide != null)
        right = ResolveElementType(rightSide.Resolve(this));

      OperatorResolver resolver = new OperatorResolver(this);
      IElement result = resolver.ResolveBinaryOperator(expression, left, right);

      if(result != null)
        return result;

      // When no operator can be found, relational and logical expressions still resolve as Boolean
      // before the fallback that chooses between the operand types.
      if(IsBooleanBinaryOperatorExpression(expression))
        return Resolve(expression, PrimitiveType.Boolean);

      return ChooseAppropriateType(expression, left, right);
    }
    /// <summary>
    /// Resolves the whole unary expression first, reduces it to a type, and passes that type to the
    /// operator resolver.
    /// </summary>
    IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression) {
      IElement resolved = ResolveExpression(expression);
      IElement type = ResolveElementType(resolved);

      return ResolveUnaryOperatorExpression(expression, type);
    }
    IElement ResolveUnaryOperatorExpression(IUnaryOperatorExpression expression, IElement type) {
      OperatorResolver resolver = new OperatorResolver(this);
      return resolver.ResolveUnaryOperator(expression, type);
    }
    /// <summary>
    /// For languages without implicit pointers, a System.String result becomes a type reference:
    /// one built from STR_Char when the project has native compile options, otherwise one built
    /// from the resolved string type itself. Every other result is returned unchanged.
    /// </summary>
    IElement ResolveLanguagePointerType(IExpression expression, IElement resolved) {
      IProjectElement activeProject = GetProject(expression);
      ILanguageService langService = ParserServices.LanguageService;
      if(!langService.SupportsImplicitPointers() && IsSystemString(resolved)) {
        if(activeProject != null && activeProject.HasNativeCompileOptions)
          return LiteModelUtils.CreateTypeReferenceExpression(expression, STR_Char, true, false);
        else
          return LiteModelUtils.CreateTypeReferenceExpression(resolved, true);
      }
      return resolved;
    }
    /// <summary>
    /// True only for local declarations that are both implicit and marked as the returned value;
    /// non-locals and null give false.
    /// </summary>
    bool IsImplicitVariable(IElement element) {
      if(element == null) return false;
      ILocalDeclaration localDeclaration = element as ILocalDeclaration;
      if(localDeclaration == null) {
        return false;
      }
      return localDeclaration.IsImplicit && localDeclaration.IsReturnedValue;
    }
    /// <summary>
    /// The base member's virtual modifier counts only when the language asks for that check; target
    /// must not be null.
    /// </summary>
    bool CheckBaseMemberVirtualModifier(IMemberElement target) {
      ILanguageService langService = ParserServices.LanguageService;
      bool sourceCheck = langService.CheckBaseMemberVirtualModifier();
      return sourceCheck && target.IsVirtual;
    }
    #region ISourceTreeResolver implementation
    /// <summary>
    /// Only the outermost call (counter going from 0 to 1) creates the caches, so nested Begin/End
    /// pairs share one set of caches. For example, Begin, Begin, End leaves the counter at 1 with
    /// the caches intact.
    /// </summary>
    public void BeginResolve() {
      lock(this) {
        _ResolveCounter++;
        if(_ResolveCounter == 1) {
          _BaseTypesCache = new Hashtable();
          _ImplicitElements = new Hashtable();
          _LocalDeclarationCaches = new Hashtable();
          _DeclarationsCache = new ResolverDeclarationsCache();
          _FullNameCache = new Hashtable();
          _ActiveProject = null;
        }
      }
    }
    /// <summary>
    /// Caches are cleared and dropped only when the counter reaches zero; the counter is clamped at
    /// zero so an extra EndResolve cannot push it negative and block the next BeginResolve from
    /// creating caches.
    /// </summary>
    public void EndResolve() {
      lock(this) {
        _ResolveCounter--;
        if(_ResolveCounter <= 0) {
          _ResolveCounter = 0;
          _ActiveProject = null;
          if(_BaseTypesCache != null)
            _BaseTypesCache.Clear();
          _BaseTypesCache = null;
          if(_LocalDeclarationCaches != null)
            _LocalDeclarationCaches.Clear();
          _LocalDeclarationCaches = null;
          if(_DeclarationsCache != null)
            _DeclarationsCache.Clear();
          _DeclarationsCache = null;
          if(_ImplicitElements != null)
            _ImplicitElements.Clear();
          _ImplicitElements = null;
          if(_FullNameCache != null)
            _FullNameCache.Clear();
          _FullNameCache = null;
        }
      }
    }
    /// <summary>
    /// Uses the element's own signature part as the name to look up.
    /// </summary>
    public IElement FindTypeOrNamespace(IElement element) {
      if(element == null)
        return null;

      return FindTypeOrNamespace(element, LiteModelUtils.GetSignaturePart(element));

    }

    /// <summary>
    /// Returns the parent type as mapped through a full-name lookup, falling back to the type found
    /// directly when the lookup finds no type.
    /// </summary>
    public ITypeElement FindParentType(IElement element) {
      if(element == null)
        return null;

      ITypeElement nonUpdatedType = GetParentTypeForElement(element);
      if(nonUpdatedType == null)
        return null;
      // An activated generic is its own declaration (its type parameters hold the type arguments).
      if(nonUpdatedType.IsActivatedGeneric)
        return nonUpdatedType;

      ITypeElement typeFromMapping = FindElementByFullName(element, nonUpdatedType.FullName) as ITypeElement;
      if(typeFromMapping == null)
        return nonUpdatedType;

      return typeFromMapping;
    }
    /// <summary>
    /// Returns the first field prototype, or null when there is none or the first entry is not a
    /// field.
    /// </summary>
    public IFieldElement FindPrototype(IBaseVariable variable) {
      if(variable == null)
        return null;

      IBaseVariable[] prototypes = FindPrototypes(variable);
      if(prototypes == null || prototypes.Length == 0)
        return null;
      return prototypes[0] as IFieldElement;
    }
    /// <summary>
    /// A qualified variable is looked up among the children of its qualifier's first declaration,
    /// matching its signature without additional parts but with generic parts kept. An unqualified
    /// field is looked up in the project's namespaces.
    /// </summary>
    public IFieldElement[] FindPrototypes(IBaseVariable variable) {
      if(variable == null)
        return null;

      if(variable.NameQualifier != null) {
        IElement parent = FindFirstDeclaration(variable.NameQualifier);
        if(parent == null)
          return null;

        string prototypeSignature = LiteModelUtils.GetSignaturePart(variable, LiteModelUtils.RemoveAdditionalParts, LiteModelUtils.DoNotRemoveGeneric);
        IElementCollection prototypes = LiteModelUtils.FindElements(parent.Children, prototypeSignature);

        if(prototypes == null || prototypes.Count == 0)
          return null;

        return (IFieldElement[])prototypes.ToArray(typeof(IFieldElement));
      } else {
        IFieldElement field = variable as IFieldElement;
        if(field == null)
          return null;

        IMemberElement[] members = FindMemberPrototypesInProject(field);
        if(members != null)
          return Array.ConvertAll<IMemberElement, IFieldElement>(members, delegate(IMemberElement element) { return (IFieldElement)element; });

        return null;
      }
    }

    /// <summary>
    /// Get and set accessors are returned as their own prototypes; other methods resolve through
    /// their name qualifier to a property. A name exactly "get", compared case-sensitively, selects
    /// the getter, and any other name selects the setter.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public IElement FindAccessorPrototype(IMethodElement method) {
      if(method == null)
        return null;

      if(method.ElementType == LanguageElementType.PropertyAccessorGet || method.ElementType == LanguageElementType.PropertyAccessorSet)
        return (IMethodPrototypeElement) method;

      if(method.NameQualifier == null)
        return null;

      IElement parent = FindFirstDeclaration(method.NameQualifier);
      if(parent == null || !(parent is IPropertyElement))
        return null;

      IPropertyElement property = (IPropertyElement)parent;
      if(string.Compare(method.Name, "get", false) == 0)
        return property.GetMethod;
      return property.SetMethod;
    }
    /// <summary>
    /// Picks one prototype out of all the candidates found for the method.
    /// </summary>
    public IMethodPrototypeElement FindPrototype(IMethodElement method) {
      IMethodPrototypeElement[] prototypes = FindPrototypes(method);
      return FindMostCompletePrototype(prototypes);
    }
    /// <summary>
    /// Sorts the array in place with the optional-parameter comparer and returns its last element,
    /// the one the comparer orders highest; the caller's array is left reordered.
    /// </summary>
    IMethodPrototypeElement FindMostCompletePrototype(IMethodPrototypeElement[] prototypes) {
      if(prototypes == null || prototypes.Length == 0)
        return null;
      int count = prototypes.Length;
      Array.Sort(prototypes, OptionalParametersCountComparer.Default);
      return prototypes[count - 1];
    }

    /// <summary>
    /// A null method yields an empty array, while an unresolved qualifier or no match yields null.
    /// A qualified method is matched among its qualifier's method prototypes. An unqualified method
    /// declared directly in a type is its own prototype only when it is one, and otherwise the
    /// project's namespaces are searched.
    /// </summary>
    public IMethodPrototypeElement[] FindPrototypes(IMethodElement method) {
      if(method == null)
        return new IMethodPrototypeElement[0];

      if(method.NameQualifier != null) {
        IElement parent = FindFirstDeclaration(method.NameQualifier);
        if(parent == null)
          return null;

        IElementCollection prototypes = LiteModelUtils.FindElements(parent.Children, LiteModelUtils.GetSignaturePart(method, LiteModelUtils.RemoveAdditionalParts, LiteModelUtils.DoNotRemoveGeneric));

        if(prototypes == null || prototypes.Count == 0)
          return null;

        ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.MethodPrototype);
        prototypes = filter.Apply(prototypes);

        IMethodPrototypeElement matchingPrototype = FindMatchingMember(prototypes, method) as IMethodPrototypeElement;
        return new IMethodPrototypeElement[] { matchingPrototype };
      } else {
        if(method.Parent is ITypeElement) {
          if(method is IMethodPrototypeElement) {
            return new IMethodPrototypeElement[] { (IMethodPrototypeElement)method };
          } else
            return null;
        }

        IMemberElement[] members = FindMemberPrototypesInProject(method);
        if(members != null)
          return Array.ConvertAll<IMemberElement, IMethodPrototypeElement>(members, delegate(IMemberElement element) { return (IMethodPrototypeElement)element; });

        return null;
      }
    }
    /// <summary>
    /// Searches the current namespace, then parent namespaces, then the default namespace, and
    /// returns the first non-empty set, or null when all three are empty.
    /// </summary>
    IMemberElement[] FindMemberPrototypesInProject(IMemberElement member) {
      IMemberElement[] result = FindPrototypesInCurrentNamespace(member);
      if(result != null && result.Length > 0)
        return result;

      result = FindPrototypesInParentNamespaces(member);
      if(result != null && result.Length > 0)
        return result;

      result = FindPrototypesInDefaultNamespace(member);
      if(result != null && result.Length > 0)
        return result;

      return null;
    }

    /// <summary>
    /// Finds the local declaration with the reference's name and accepts it only if it is a
    /// variable declaration statement suitable for this reference that is both implicit and the
    /// returned value.
    /// </summary>
    public bool IsImplicitVariableReference(IElement reference) {
      if(reference == null)
        return false;

      IElement declaration = FindLocalDeclaration(reference, LiteModelUtils.GetSignaturePart(reference));
      if(declaration == null) return false;
      if(!(declaration is IVariableDeclarationStatement))
        return false;

      IVariableDeclarationStatement localDeclaration = (IVariableDeclarationStatement)declaration;
      if(!DeclarationTester.IsSuitableForLocalReference(localDeclaration, reference))
        return false;

      return localDeclaration.IsImplicit && localDeclaration.IsReturnedValue;
    }
    public bool IsAttributeMemberAssignment(IExpression expression) {
      return IsAttributeAssignmentLeft(expression) || IsAttributeInitializerLeft(expression);
    }
    /// <summary>
    /// Keeps elements that sit in the given method and refer to its implicit variable. A null list
    /// yields the empty collection and a null method returns the input unchanged.
    /// </summary>
    public IElementCollection GetImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
      if(elements == null)
        return IElementCollection.Empty;

      if(method == null)
        return elements;

      // The method is first mapped to its counterpart in the snapshot structure, and each
      // element's parent method is compared against that counterpart.
      IElement actualMethod = LiteModelUtils.FindElementInSnapshotStructure(method);

      IElementCollection result = new IElementCollection();
      int count = elements.Count;
      for(int i = 0; i < count; i++) {
        IElement expression = elements[i];
        if(expression == null)
          continue;
        if(!LiteModelUtils.DeclarationsMatch(this, expression.ParentMethod, actualMethod))
          continue;
        if(IsImplicitVariableReference(expression)) {
          result.Add(expression);
        }
      }
      return result;
    }
    /// <summary>
    /// Complement of GetImplicitVariableReferences: elements outside the method are always kept, as
    /// are references inside it that do not refer to its implicit variable. Here the method is
    /// compared as given.
    /// </summary>
    public IElementCollection GetNotImplicitVariableReferences(IElementCollection elements, IMethodElement method) {
      if(elements == null)
        return IElementCollection.Empty;

      if(method == null)
        return elements;

      IElementCollection result = new IElementCollection();
      int count = elements.Count;
      for(int i = 0; i < count; i++) {
        IElement expression = elements[i];
        if(expression == null)
          continue;
        if(!LiteModelUtils.DeclarationsMatch(this, expression.ParentMethod, method)) {
          result.Add(expression);
          continue;
        }
        if(!IsImplicitVariableReference(expression)) {
          result.Add(expression);
          continue;
        }
      }
      return result;
    }

    /// <summary>
    /// Returns the first declaration found for element, or null when there is none.
    /// </summary>
    public IElement FindFirstElementDeclaration(IElement element) {
      IElementCollection result = FindElementDeclarations(element);
      if(result == null || result.Count == 0)
        return null;
      return result[0];
    }
    #endregion
  }
}
