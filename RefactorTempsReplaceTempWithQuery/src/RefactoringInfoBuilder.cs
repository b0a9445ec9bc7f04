/*
 * Collects what is needed to replace a local temp with a query member and then generates that
 * member and the code that calls it. RefactoringInfoBuilder starts from a document and a target
 * element, which is the temp's declaration or a reference to it. BuildRefactoringInfo fills a new
 * RefactoringInfo in a fixed order: parent member, initializer, dependencies, parameters,
 * references, name, return type, and last the generated code. Later steps read what earlier ones
 * stored, so that order matters. The member is either a method or a property with only a get
 * accessor, and its text is produced both plain and with text commands.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Core;
using DevExpress.Refactor.Core;
using Constants = DevExpress.ZenmeRix.Constants;
using DevExpress.SolriNex.StructuralParser;

namespace Refactor_Temps.ReplaceTempWithQuery
{
  /// <summary>
  /// Holds the results the builder computes. Each setter that compares first ignores a value equal
  /// to the current one, which is a reference comparison for the non-string fields.
  /// </summary>
  public class RefactoringInfo
  {
    string                        _QueryName;
    string                        _Code;
    string                        _CallingCode;
    string                        _CallingCodeExpansion;
    TypeReferenceExpression       _ReturnType;
    LanguageElement               _Target;
    LanguageElement               _ParentCode;
    LanguageElement               _Initializer;
    LanguageElementCollection     _Parameters;
    CodeDependency                _Dependencies;
    ArrayList                     _References;
    Method                        _Method;
    Property                      _Property;

    public RefactoringInfo()
    {
      _Parameters = new LanguageElementCollection();
    }

    public string QueryName
    {
      get { return _QueryName; }
      set
      {
        if (_QueryName == value)
          return;

        _QueryName = value;
      }
    }

    public LanguageElement Target
    {
      get { return _Target; }
      set
      {
        if (_Target == value)
          return;

        _Target = value;
      }
    }

    public LanguageElement Initializer
    {
      get { return _Initializer; }
      set
      {
        if (_Initializer == value)
          return;

        _Initializer = value;
      }
    }

    public string Code
    {
      get { return _Code; }
      set
      {
        if (_Code == value)
          return;

        _Code = value;
      }
    }

    /// <summary>
    /// True only when the collection exists and is empty. The builder chooses between method and
    /// property with its own IsMethod, which also checks the parent member and generic modifiers,
    /// so this answer can differ from the one used to generate code.
    /// </summary>
    public bool IsProperty
    {
      get
      {
        if (_Parameters == null)
          return false;

        return _Parameters.Count == 0;
      }
    }

    public bool IsMethod
    {
      get { return !IsProperty; }
    }

    public string CallingCode
    {
      get { return _CallingCode; }
      set
      {
        if (_CallingCode == value)
          return;

        _CallingCode = value;
      }
    }

    public string CallingCodeExpansion
    {
      get { return _CallingCodeExpansion; }
      set
      {
        if (_CallingCodeExpansion == value)
          return;

        _CallingCodeExpansion = value;
      }
    }

    public LanguageElementCollection Parameters
    {
      get { return _Parameters; }
    }

    public TypeReferenceExpression ReturnType
    {
      get { return _ReturnType; }
      set
      {
        if (_ReturnType == value)
          return;

        _ReturnType = value;
      }
    }

    public CodeDependency Dependencies
    {
      get { return _Dependencies; }
      set
      {
        if (_Dependencies == value)
          return;

        _Dependencies = value;
      }
    }

    /// <summary>
    /// True when the method enclosing Target has a name qualifier. The builder copies that
    /// qualifier onto the new method, and its IsMethod always picks a method in this case.
    /// </summary>
    public bool IsInsideImplementationMethod
    {
      get
      {
        if (Target == null)
          return false;

        Method parentMethod = Target.GetParentMethod();
        if (parentMethod == null)
          return false;

        return parentMethod.NameQualifier != null;
      }
    }

    /// <summary>
    /// Target must already be set, because nothing here checks it for null.
    /// </summary>
    public bool IsInsideNativeType
    {
      get
      {
        LanguageElement parent = Target.GetParentClassInterfaceStructOrModule();
        if (parent == null)
          return false;

        return parent.ElementType == LanguageElementType.Class;   // native parent
      }
    }
    public LanguageElement ParentCode
    {
      get { return _ParentCode; }
      set { _ParentCode = value; }
    }

    public ArrayList References
    {
      get { return _References; }
      set { _References = value; }
    }

    public Method Method
    {
      get { return _Method; }
      set { _Method = value; }
    }

    public Property Property
    {
      get { return _Property; }
      set { _Property = value; }
    }
  }

  /// <summary>
  /// The document and target are fixed at construction. Each BuildRefactoringInfo call creates and
  /// fills a new RefactoringInfo.
  /// </summary>
  class RefactoringInfoBuilder
  {
    public RefactoringInfoBuilder(TextDocument document, LanguageElement target)
    {
      _Document = document;
      _Target = target;
    }

    /// <summary>
    /// Finds each direct dependency whose element lies inside the initializer and converts its
    /// document range into a range relative to the initializer's start, since the buffer holds only
    /// the initializer text. It returns an empty list when info or buffer is null, and otherwise
    /// needs Dependencies and Initializer to be set.
    /// </summary>
    ArrayList BuildRangesThatWillBeLinked(RefactoringInfo info, SmartTextBuffer buffer)
    {
      if (info == null || buffer == null)
        return new ArrayList();

      CodeDependency dependencies = info.Dependencies;
      ArrayList dependents = dependencies.DirectDependencies;
      LanguageElement body = info.Initializer;
      SourcePoint startPoint = body.Range.Start;        
      ArrayList ranges = new ArrayList();
      for (int i = 0; i < dependents.Count; i++)
      {
        CodeDependency dependency = dependents[i] as CodeDependency;
        LanguageElement fromElement = dependency.Element;
        if (body.Contains(fromElement))
        {
          // ExtractFromDocument with the initializer's start point turns document coordinates into
          // coordinates inside the buffer.
          SourceRange range = fromElement.Range.ExtractFromDocument(startPoint);
          TextReference textReference = buffer.CreateReference(range);
          ranges.Add(textReference);
        }
      }
      return ranges;
    }

    /// <summary>
    /// Wraps each reference's text in the MultiLink text command. Entries that are not
    /// TextReference are skipped.
    /// </summary>
    void LinkRanges(ArrayList ranges)
    {
      for (int i = 0; i < ranges.Count; i++)
      {
        TextReference textReference = ranges[i] as TextReference;
        if (textReference != null)
          textReference.Text = Constants.TextCommands.MultiLink(textReference.Text);
      }
    }

    /// <summary>
    /// Returns an empty string when there is no document. Otherwise it copies the initializer's
    /// text into a buffer, marks the dependency occurrences in it, and reads the edited text back.
    /// The body carries link commands whichever way the member is built.
    /// </summary>
    string GetCodeBody(RefactoringInfo info)
    {
      string result = string.Empty;
      if (_Document != null)
      {
        SourceRange bodyRange = info.Initializer.Range;
        result = _Document.GetText(bodyRange);
        SmartTextBuffer buffer = new SmartTextBuffer(result);
        ArrayList ranges = BuildRangesThatWillBeLinked(info, buffer);
        LinkRanges(ranges);
        result = buffer.Text;
      }
      return result;
    }

    /// <summary>
    /// Takes the type from a Variable or a Param, and uses the name "object" for any other element.
    /// It returns null only when both the type name and the type reference are missing. When only a
    /// name exists, it builds a fresh reference with an empty range.
    /// </summary>
    TypeReferenceExpression GetParamType(LanguageElement element)
    {
      string type = null;
      TypeReferenceExpression typeReference = null;
      if (element is Variable)
      {
        Variable varElement = (Variable)element;
        type = varElement.MemberType;
        typeReference = varElement.MemberTypeReference;
      }
      else if (element is Param)
      {
        Param paramElement = (Param)element;
        type = paramElement.ParamType;
        typeReference = paramElement.MemberTypeReference;
      }
      else
        type = "object";

      if (typeReference == null && type == null)
        return null;

      if (typeReference == null)
        return new TypeReferenceExpression(type, SourceRange.Empty);

      // The clone leaves the declaration's own tree unchanged. Parenting the clone to the element
      // lets simplification resolve names in that element's file.
      TypeReferenceExpression paramTypeReference = typeReference.Clone() as TypeReferenceExpression;
      paramTypeReference.SetParent(element);
      return SourceModelUtils.SimplifyTypeReference(element.FileNode, paramTypeReference);
    }

    /// <summary>
    /// Adds one Param for each non-null entry. With text commands on, each name is wrapped in
    /// MultiLink.
    /// </summary>
    void BuildParameters(Method method, RefactoringInfo info, bool addTextCommands)
    {
      if (method == null || info == null)
        return;

      LanguageElementCollection parameters = info.Parameters;
      for (int i = 0, count = parameters.Count; i < count; i++)
      {
        LanguageElement parameter = parameters[i];
        if (parameter != null)
        {
          Param paramElement = new Param();
          paramElement.MemberTypeReference = GetParamType(parameter);
          if (addTextCommands)
            paramElement.Name = Constants.TextCommands.MultiLink(parameter.Name);
          else
            paramElement.Name = parameter.Name;
          method.Parameters.Add(paramElement);
        }
      }
    }

    /// <summary>
    /// Adds one argument, referenced by name, for each entry that is a BaseVariable. Other entries
    /// produce no argument.
    /// </summary>
    void BuildInvokeParameters(MethodCallExpression invoke, RefactoringInfo info)
    {
      if (invoke == null || info == null)
        return;

      LanguageElementCollection parameters = info.Parameters;
      for (int i = 0, count = parameters.Count; i < count; i++)
      {
        BaseVariable parameter = parameters[i] as BaseVariable;
        if (parameter != null)
        {
          ElementReferenceExpression reference = new ElementReferenceExpression(parameter.Name, SourceRange.Empty);
          invoke.Arguments.Add(reference);
        }
      }
    }

    /// <summary>
    /// Turns the initializer text into the body "return &lt;initializer&gt;", so the query yields
    /// the value the temp was assigned.
    /// </summary>
    LanguageElement BuildCodeBody(RefactoringInfo info)
    {
      string text = GetCodeBody(info);
      SnippetExpression snippet = new SnippetExpression(text);
      Return returnStatement = new Return();
      returnStatement.Expression = snippet;
      return returnStatement;
    }

    Expression BuildMethodInvoke(RefactoringInfo info)
    {
      return BuildMethodInvoke(info, false);
    }

    /// <summary>
    /// info.Method must already be set for the type arguments to be copied. BuildQueryCode sets it
    /// before SetCode generates the call.
    /// </summary>
    Expression BuildMethodInvoke(RefactoringInfo info, bool link)
    {
      string name = info.QueryName;
      if (link)
        name = Constants.TextCommands.MultiLink(name);

      MethodReferenceExpression reference = new MethodReferenceExpression(name, SourceRange.Empty);
      ExpressionHelper.AddTypeArguments(reference, info.Method);
      MethodCallExpression invoke = new MethodCallExpression(reference);

      BuildInvokeParameters(invoke, info);
      return invoke;
    }

    Expression BuildPropertyReference(RefactoringInfo info)
    {
      return BuildPropertyReference(info, false);
    }

    /// <summary>
    /// A property access is just its name, optionally wrapped in MultiLink.
    /// </summary>
    Expression BuildPropertyReference(RefactoringInfo info, bool link)
    {
      string name = info.QueryName;
      if (link)
        name = Constants.TextCommands.MultiLink(name);

      ElementReferenceExpression reference = new ElementReferenceExpression(name);
      return reference;
    }

    string WrapTypeName(string name)
    {
      return SolriNex.StrUtil.AddTypeTagsToText(name);
    }

    /// <summary>
    /// Uses the full name of the object primitive type when no return type was found. The result is
    /// parented to Target and simplified in the file that contains Target.
    /// </summary>
    TypeReferenceExpression GetReturnType(RefactoringInfo info)
    {
      TypeReferenceExpression result = null;
      string name = DevExpress.SolriNex.StructuralParser.PrimitiveTypeUtils.GetFullTypeName(PrimitiveType.Object);
      if (info != null)
        result = info.ReturnType;

      if (result == null)
        result = new TypeReferenceExpression(name, SourceRange.Empty);

      LanguageElement parent = info.Target;
      result.SetParent(parent);
      return SourceModelUtils.SimplifyTypeReference(parent.FileNode, result);
    }

    /// <summary>
    /// True only when the target has at least one recorded reference.
    /// </summary>
    bool NeedToLinkName(RefactoringInfo info)
    {
      if (info == null)
        return false;

      ArrayList references = info.References;
      if (references == null || references.Count == 0)
        return false;

      return true;
    }

    /// <summary>
    /// Without text commands it returns the plain name. When references exist, the name is placed
    /// between the caret and block-anchor commands and wrapped in MultiLink, so it is linked with
    /// the linked call in CallingCodeExpansion. Otherwise the name is only selected.
    /// </summary>
    string GetQueryName(RefactoringInfo info, bool addTextCommands)
    {
      string result = info.QueryName;
      if (!addTextCommands)
        return result;

      if (NeedToLinkName(info))
        result = Constants.TextCommands.Caret +
                 Constants.TextCommands.MultiLink(result) +
                 Constants.TextCommands.BlockAnchor;
      else
        result = Constants.TextCommands.Selected(result);

      return result;
    }

    /// <summary>
    /// The new member is always private. It copies only the static and unsafe flags from the
    /// enclosing member, so a query taken from a static member stays callable from it. Callers must
    /// pass a non-null element.
    /// </summary>
    void SetMemberAttributes(Member member, AccessSpecifiedElement element)
    {
      if (member == null)
        return;

      member.Visibility = MemberVisibility.Private;

      AccessSpecifiers specifiers = new AccessSpecifiers();
      specifiers.IsStatic = element.IsStatic;
      specifiers.IsUnsafe = element.IsUnsafe;
      member.AccessSpecifiers = specifiers;
    }

    Method BuildMethod(RefactoringInfo info)
    {
      return BuildMethod(info, true);
    }

    /// <summary>
    /// Builds the method from the enclosing member's flags, the parent's qualifier, the name, the
    /// return type, the parameters and a return-statement body.
    /// </summary>
    Method BuildMethod(RefactoringInfo info, bool addTextCommands)
    {
      Method method = new Method();
      AccessSpecifiedElement parent = info.ParentCode as AccessSpecifiedElement;
      if (parent != null)
      {
        SetMemberAttributes(method, parent);
        var initializerDocumentRange = info.Initializer.Range;
        // The method is also marked unsafe when the initializer sits in an unsafe region, even if
        // the parent member itself carries no unsafe flag.
        var isFromUnsafeCode = SourceModelUtils.IsInsideUnsafe(info.ParentCode, initializerDocumentRange.Start);
        if (isFromUnsafeCode)
          method.IsUnsafe = true;
        ExpressionHelper.AddGenericModifierIfNeeded(parent, method, initializerDocumentRange);
      }

      Method parentMethod = info.Target.GetParentMethod();
      // The qualifier is cloned so the new method does not share the parent's node.
      if (parentMethod != null && parentMethod.NameQualifier != null)
        method.NameQualifier = parentMethod.NameQualifier.Clone() as Expression;

      // Void is the default, but GetReturnType supplies object when no type is known. So the
      // method stays Void only if the simplified reference comes back null.
      method.MethodType = MethodTypeEnum.Void;
      method.Name = GetQueryName(info, addTextCommands);
      method.MemberTypeReference = GetReturnType(info);
      if (method.MemberTypeReference != null)
        method.MethodType = MethodTypeEnum.Function;

      BuildParameters(method, info, addTextCommands);
      method.AddNode(BuildCodeBody(info));

      return method;
    }

    Property BuildProperty(RefactoringInfo info)
    {
      return BuildProperty(info, true);
    }

    /// <summary>
    /// Unlike BuildMethod, this adds no parameters and no unsafe-region or generic handling. The
    /// body becomes the only get accessor.
    /// </summary>
    Property BuildProperty(RefactoringInfo info, bool addTextCommands)
    {
      Property property = new Property();
      AccessSpecifiedElement parent = info.ParentCode as AccessSpecifiedElement;
      if (parent != null)
        SetMemberAttributes(property, parent);
      property.Name = GetQueryName(info, addTextCommands);
      property.MemberTypeReference = GetReturnType(info);
      Get getAccessor = new Get();
      getAccessor.AddNode(BuildCodeBody(info));
      property.AddNode(getAccessor);

      return property;
    }

    /// <summary>
    /// The member is built twice. The plain copy is stored on info, where BuildMethodInvoke reads
    /// it for type arguments, and the copy with text commands becomes Code. Type tags are stripped
    /// from the generated text.
    /// </summary>
    string BuildQueryCode(RefactoringInfo info)
    {
      string result = string.Empty;
      if (IsMethod(info))
      {
        info.Method = BuildMethod(info, false);
        result = SolriNex.Language.GenerateElement(BuildMethod(info));
      }
      else
      {
        info.Property = BuildProperty(info, false);
        result = SolriNex.Language.GenerateElement(BuildProperty(info));
      }

      SolriNex.StrUtil.RemoveTypeTags(ref result);
      return result;
    }

    /// <summary>
    /// Produces the plain replacement for the temp: a call with one argument per parameter, or a
    /// bare property name.
    /// </summary>
    string BuildInvokeCode(RefactoringInfo info)
    {
      string result = string.Empty;
      if (IsMethod(info))
        result = SolriNex.Language.GenerateElement(BuildMethodInvoke(info));
      else
        result = SolriNex.Language.GenerateElement(BuildPropertyReference(info));
      return result;
    }

    /// <summary>
    /// Same as BuildInvokeCode, but the name is wrapped in MultiLink so it links with the linked
    /// declaration name from GetQueryName.
    /// </summary>
    string BuildInvokeCodeExpansion(RefactoringInfo info)
    {
      string result = string.Empty;
      if (IsMethod(info))
        result = SolriNex.Language.GenerateElement(BuildMethodInvoke(info, true));
      else
        result = SolriNex.Language.GenerateElement(BuildPropertyReference(info, true));
      return result;
    }

    /// <summary>
    /// Matches by Name alone, using case-sensitive string equality, so two different elements with
    /// the same name count as the same entry.
    /// </summary>
    bool IsInList(LanguageElementCollection list, LanguageElement element)
    {
      for (int i = 0; i < list.Count; i++)
      {
        LanguageElement item = list[i];
        if (item.Name == element.Name)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Returns false, meaning a property, when there is no parent member. It returns true when the
    /// parent method is qualified, when no type encloses the parent, when a generic modifier is
    /// needed, or when any parameter exists. For example, a temp in a class member whose
    /// initializer needs no parameters becomes a property.
    /// </summary>
    bool IsMethod(RefactoringInfo info)
    {
      AccessSpecifiedElement parentElement = info.ParentCode as AccessSpecifiedElement;
      LanguageElement parent = info.ParentCode;
      if (parent == null)
        return false;

      parent = parent.GetParentClassInterfaceStructOrModule();
      if (info.IsInsideImplementationMethod || parent == null)
        return true;

      SourceRange initializerRange = info.Initializer.Range;
      if (ExpressionHelper.NeedToAddGenericModifier(parentElement, info.Parameters, initializerRange))
        return true;

      return info.Parameters.Count > 0;
    }

    /// <summary>
    /// ParentCode is the method or property that encloses the target. It stays null when there is
    /// no target.
    /// </summary>
    void SetParentCode(RefactoringInfo info)
    {
      if (_Target == null)
        return;

      info.ParentCode = _Target.GetParentMethodOrProperty();
    }

    /// <summary>
    /// Handles two shapes. A reference whose parent is an assignment takes the assignment's
    /// expression, and an initialized declaration takes its own expression. In every other case
    /// Initializer stays null; GetParameters tolerates that, but BuildCodeBody and IsMethod read
    /// its range.
    /// </summary>
    void SetInitializer(RefactoringInfo info)
    {
      if (info.Target is ElementReferenceExpression)
      {
        Assignment parent = info.Target.Parent as Assignment;
        if (parent != null)
          info.Initializer = parent.Expression;
      }
      else if (info.Target is InitializedVariable)
      {
        InitializedVariable variable = (InitializedVariable)info.Target;
        info.Initializer = variable.Expression;
      }
    }

    /// <summary>
    /// Asks for the variables the initializer uses that must be passed in from the parent member.
    /// It returns an empty collection when there is no initializer.
    /// </summary>
    LanguageElementCollection GetParameters(RefactoringInfo info)
    {
      if (info == null || info.Initializer == null)
        return new LanguageElementCollection();

      SourceRange range = info.Initializer.Range;
      return ParametersHelper.CalculateRequiredParameters(info.ParentCode, range);
    }

    /// <summary>
    /// Records every kind of dependency of the target. BuildRangesThatWillBeLinked reads only the
    /// direct ones.
    /// </summary>
    CodeDependency SetDependencies(RefactoringInfo info)
    {
      CodeDependency dependencies = CodeDependencyBuilder.Build(_Target, CodeDependencyTargets.All);
      info.Dependencies = dependencies;
      return dependencies;
    }

    /// <summary>
    /// Keeps only Param entries and skips any whose name is already present.
    /// </summary>
    void SetParameters(RefactoringInfo info, LanguageElementCollection parameters)
    {
      if (parameters == null)
        return;

      for (int i = 0; i < parameters.Count; i++)
      {
        Param item = parameters[i] as Param; //The item here will be contained in parameters AND info.parameters.
        if (item != null && !IsInList(info.Parameters, item))
          info.Parameters.Add(item);
      }
    }

    /// <summary>
    /// References come only from a declaration. When the target is a reference expression,
    /// References stays null and the name is not linked.
    /// </summary>
    void SetReferences(RefactoringInfo info)
    {
      if (info == null)
        return;

      BaseVariable variable = info.Target as BaseVariable;
      if (variable == null)
        return;

      info.References = variable.References;
    }

    /// <summary>
    /// The scope is ParentCode if it exists, otherwise the target's enclosing method or event
    /// accessor, otherwise its method or property accessor. A null or empty name is returned
    /// unchanged.
    /// </summary>
    string GetUniqueName(RefactoringInfo info, string name, ReplaceTempWithQueryOptions options)
    {
      if (info == null || name == null || name.Length == 0)
        return name;

      string result = name;
      LanguageElement parent = info.ParentCode;
      if (parent == null)
      {
        LanguageElement target = info.Target;
        if (target != null)
        {
          parent = target.GetParentMethodOrEventAccessor();
          if (parent == null)
            parent = target.GetParentMethodOrPropertyAccessor();
        }
      }

      bool caseSensitive = SolriNex.Language.IsCaseSensitive;
      if (parent != null)
      {
        // The name made unique in the type scope is passed on to the member-scope check, so it
        // must pass both checks in that order.
        if (options.TypeScopeUniqueName)
        {
          LanguageElement typeScope = parent.GetParentClassInterfaceStructOrModule();
          if (typeScope != null)
            result = NameCollision.GetUniqueNameInsideScope(typeScope, result, caseSensitive);
        }

        if (options.MemberScopeUniqueName)
          result = NameCollision.GetUniqueNameInsideScope(parent, result, caseSensitive);
      }

      return result;
    }

    /// <summary>
    /// Must run after SetParameters, because the SharedText.Get prefix is added only when
    /// parameters exist.
    /// </summary>
    void SetQueryName(RefactoringInfo info, ReplaceTempWithQueryOptions options, bool checkUniqueName)
    {
      if (info == null)
        return;

      string newName = SolriNex.Strings.Get("PropertyNameFromLocal", info.Target.Name);
      if (info.Parameters.Count > 0)
        newName = SharedText.Get + newName;

      if (checkUniqueName)
        info.QueryName = GetUniqueName(info, newName, options);
      else
        info.QueryName = newName;
    }

    /// <summary>
    /// Returns null when the expression's type cannot be found. SetReturnType then stores null, and
    /// GetReturnType falls back to object.
    /// </summary>
    TypeReferenceExpression GetTypeFromExpression(Expression expr)
    {
      IElement element = SolriNex.Refactoring.GetExpressionType(expr);
      if (element == null)
        return null;

      return SourceModelUtils.CreateTypeReferenceExpression(element);
    }

    /// <summary>
    /// For a reference target, this finds the local declaration. When none is found, ReturnType
    /// stays unset.
    /// </summary>
    void SetReturnType(RefactoringInfo info)
    {
      LanguageElement element = _Target;
      if (!(_Target is Variable))
        element = SolriNex.Refactoring.FindLocalDeclaration(_Target as ElementReferenceExpression);

      Variable initVariable = element as Variable;
      if (initVariable == null)
        return;
      // A copy: the new member takes the return type as its own, which must not take it from the temp's declaration.
      info.ReturnType = initVariable.MemberTypeReference == null ? null : (TypeReferenceExpression)initVariable.MemberTypeReference.Clone();
      // An implicitly typed variable has no written type, so the type is taken from its
      // initializer expression and replaces the copied reference.
      if (initVariable is ImplicitVariable)
      {
        ImplicitVariable implicitVariable = (ImplicitVariable)initVariable;
        info.ReturnType = GetTypeFromExpression(implicitVariable.Expression);
      }
    }

    /// <summary>
    /// BuildQueryCode must run first, because it stores info.Method, which the calls built next
    /// read for type arguments.
    /// </summary>
    void SetCode(RefactoringInfo info)
    {
      info.Code = BuildQueryCode(info);
      info.CallingCode = BuildInvokeCode(info);
      info.CallingCodeExpansion = BuildInvokeCodeExpansion(info);
    }

    public RefactoringInfo BuildRefactoringInfo(bool checkUniqueName)
    {
      return BuildRefactoringInfo(new ReplaceTempWithQueryOptions(), checkUniqueName);
    }

    /// <summary>
    /// Each step reads what the steps before it stored: parameters need the initializer, the name
    /// prefix needs the parameters, and the code needs all of these.
    /// </summary>
    public RefactoringInfo BuildRefactoringInfo(ReplaceTempWithQueryOptions options, bool checkUniqueName)
    {
      RefactoringInfo info = new RefactoringInfo();
      info.Target = _Target;
      SetParentCode(info);
      SetInitializer(info);
      SetDependencies(info);
      LanguageElementCollection parameters = GetParameters(info);
      SetParameters(info, parameters);
      SetReferences(info);
      SetQueryName(info, options, checkUniqueName);
      SetReturnType(info);
      SetCode(info);
      return info;
    }

    TextDocument _Document;
    LanguageElement _Target;
  }
}
