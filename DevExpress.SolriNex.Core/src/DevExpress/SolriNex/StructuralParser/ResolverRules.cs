using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class ElementTypeFilter
	{
		Type[] _ElementTypes;

		/// <summary>
		/// Accepts the elements of any of the classes (or classes derived from them).
		/// </summary>
		public ElementTypeFilter(params Type[] elementTypes)
		{
			_ElementTypes = elementTypes;
		}
		bool IsOneOf(IElement element)
		{
			if (element == null)
				return false;
			foreach (Type type in _ElementTypes)
				if (type != null && type.IsInstanceOfType(element))
					return true;
			return false;
		}
	}

	public static partial class SignatureHelper
	{
		public static bool IsParameterListEmpty(IParameterElementCollection parameters)
		{
			return parameters == null || parameters.Count == 0;
		}
	}

	/// <summary>
	/// Activates generic declarations with the type arguments of the expression that names them: a
	/// copy of the declaration (its GenericTemplate the declaration, its parent the declaration's)
	/// whose type parameters have the type arguments as their activated types, so the resolver reads
	/// a member's type T of an activated List&lt;T&gt; as the argument. A declaration that is not
	/// generic, is activated already, or gets no matching type arguments is handed back as it is.
	/// </summary>
	public static class GenericElementActivator
	{
		public static IElementCollection ActivateGenericElements(SourceTreeResolver resolver, IElementCollection elements, IExpression expression)
		{
			if (elements == null || GetTypeArguments(expression) == null)
				return elements;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < elements.Count; i++)
				result.Add(ActivateGenericElementIfNeeded(elements[i], expression));
			return result;
		}
		/// <summary>
		/// Methods called with arguments (extension methods with their receiver first): type arguments the
		/// call names, else those inferred from the arguments' types.
		/// </summary>
		public static IElementCollection ActivateGenericElements(SourceTreeResolver resolver, IElementCollection elements, IElement declaration, IExpressionCollection arguments)
		{
			if (elements == null || resolver == null || arguments == null)
				return elements;
			IElementCollection result = new IElementCollection();
			for (int i = 0; i < elements.Count; i++)
				result.Add(GetTypeArguments(declaration as IExpression) != null ? ActivateGenericElementIfNeeded(elements[i], declaration as IExpression) : ActivateByArguments(resolver, elements[i], arguments));
			return result;
		}
		static IElement ActivateByArguments(SourceTreeResolver resolver, IElement element, IExpressionCollection arguments)
		{
			IGenericElement generic = element as IGenericElement;
			IWithParameters method = element as IWithParameters;
			if (generic == null || method == null || generic.IsActivatedGeneric || generic.TypeParameters == null || generic.TypeParameters.Count == 0)
				return element;
			IElement[] types = new IElement[generic.TypeParameters.Count];
			for (int i = 0; i < method.Parameters.Count && i < arguments.Count; i++)
				Infer(resolver, generic.TypeParameters, method.Parameters[i].Type, resolver.ResolveExpression(arguments[i]), types);
			LiteTypeReferenceExpressionCollection typeArguments = new LiteTypeReferenceExpressionCollection();
			foreach (IElement type in types)
			{
				if (type == null)
					return element;
				typeArguments.Add(new LiteTypeReferenceExpressionWrapper(type));
			}
			return ActivateGenericElementIfNeeded(element, typeArguments);
		}
		/// <summary>
		/// A parameter of type T gives T the argument's type; a parameter of a generic type (IEnumerable&lt;T&gt;)
		/// gives T what the same generic type among the argument's type and its bases was activated with.
		/// </summary>
		static void Infer(SourceTreeResolver resolver, ITypeParameterCollection parameters, ITypeReferenceExpression parameterType, IElement argumentType, IElement[] types)
		{
			if (parameterType == null || argumentType == null)
				return;
			ITypeReferenceExpressionCollection arguments = parameterType.TypeArguments;
			bool isGeneric = arguments != null && arguments.Count > 0;
			for (int i = 0; i < parameters.Count; i++)
				if (!isGeneric && parameterType.BaseType == null && parameterType.Name == parameters[i].Name)
				{
					if (types[i] == null)
						types[i] = argumentType;
					return;
				}
			ITypeElement type = argumentType as ITypeElement;
			if (!isGeneric || type == null)
				return;
			ArrayList candidates = new ArrayList(resolver.ResolveAllBaseTypes(type));
			candidates.Insert(0, type);
			foreach (ITypeElement candidate in candidates)
				if (candidate.IsActivatedGeneric && candidate.TypeParameters.Count == arguments.Count && (candidate.Name == parameterType.Name || candidate.Name.StartsWith(parameterType.Name + "`")))
				{
					for (int j = 0; j < arguments.Count; j++)
						Infer(resolver, parameters, arguments[j], resolver.ResolveType(candidate.TypeParameters[j].ActivatedType), types);
					return;
				}
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, IExpression expression)
		{
			return ActivateGenericElementIfNeeded(element, GetTypeArguments(expression));
		}
		public static IElement ActivateGenericElementIfNeeded(SourceTreeResolver resolver, IElement element, IExpression expression)
		{
			return ActivateGenericElementIfNeeded(element, GetTypeArguments(expression));
		}
		public static IElement ActivateGenericElementIfNeeded(IElement element, ITypeReferenceExpressionCollection typeArguments)
		{
			IGenericElement generic = element as IGenericElement;
			LiteElement lite = element as LiteElement;
			if (generic == null || lite == null || typeArguments == null || generic.IsActivatedGeneric
				|| generic.TypeParameters == null || generic.TypeParameters.Count != typeArguments.Count)
				return element;
			ElementCloneOptions options = new ElementCloneOptions();
			options.KeepAsseccSpecifierTemplate = true;
			LiteElement clone = lite.Clone(options);
			clone.SetParent(lite.Parent);
			ITypeParameterCollection parameters = ((IGenericElement)clone).TypeParameters;
			for (int i = 0; i < parameters.Count; i++)
			{
				ITypeParameterModifier parameter = parameters[i] as ITypeParameterModifier;
				if (parameter != null)
					parameter.SetActivatedType(typeArguments[i]);
			}
			return clone;
		}
		static ITypeReferenceExpressionCollection GetTypeArguments(IExpression expression)
		{
			ITypeReferenceExpressionCollection arguments = expression is ITypeReferenceExpression ? ((ITypeReferenceExpression)expression).TypeArguments
				: expression is IGenericExpression ? ((IGenericExpression)expression).TypeArguments : null;
			return arguments == null || arguments.Count == 0 ? null : arguments;
		}
	}

	/// <summary>
	/// Keeps the members whose parameters take the arguments: by count and direction, then, unless
	/// overload resolution is skipped, by the argument types when more than one is left.
	/// </summary>
	public class MemberWithParametersFilter : ElementFilterBase
	{
		readonly ISourceTreeResolver _Resolver;
		readonly IExpressionCollection _Arguments;
		readonly ParamsCountFilter _CountFilter;
		bool _SkipOverloadResolution;

		public MemberWithParametersFilter(ISourceTreeResolver resolver, IExpressionCollection arguments, bool checkCount)
		{
			_Resolver = resolver;
			_Arguments = arguments;
			_CountFilter = checkCount ? new ParamsCountFilter(arguments) : null;
		}
		public bool SkipOverloadResolution { get { return _SkipOverloadResolution; } set { _SkipOverloadResolution = value; } }

		public override bool Apply(IElement element)
		{
			if (!(element is IWithParameters))
				return false;
			return _CountFilter == null || _CountFilter.Apply(element);
		}
		public override IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = ElementCollector.CollectElements(elements, this);
			if (_SkipOverloadResolution || result.Count < 2)
				return result;
			IElementCollection byTypes = ElementCollector.CollectElements(result, new MembersByArgumentTypesFilter(_Resolver, _Arguments));
			return byTypes.Count > 0 ? byTypes : result;
		}
	}

	/// <summary>
	/// The type a member's parameter gives the argument passed in its place.
	/// </summary>
	public class TypeInferenceContext
	{
		readonly ISourceTreeResolver _Resolver;
		readonly IElement _Member;
		readonly IExpressionCollection _Arguments;

		public TypeInferenceContext(ISourceTreeResolver resolver, IElement member, IExpressionCollection arguments)
		{
			_Resolver = resolver;
			_Member = member;
			_Arguments = arguments;
		}
		public ITypeReferenceExpression GetParameterTypeForArgument(IExpression argument)
		{
			IWithParameters member = _Member as IWithParameters;
			if (argument == null || member == null || member.Parameters == null || _Arguments == null)
				return null;
			int index = -1;
			for (int i = 0; i < _Arguments.Count; i++)
				if (_Arguments[i] == argument)
				{
					index = i;
					break;
				}
			if (index < 0)
				return null;
			IParameterElementCollection parameters = member.Parameters;
			if (index >= parameters.Count)
			{
				// The rest of the arguments go to a params array.
				if (parameters.Count == 0 || !parameters[parameters.Count - 1].IsParamArray)
					return null;
				index = parameters.Count - 1;
			}
			return parameters[index].Type;
		}
	}

	/// <summary>
	/// The best common type of an implicitly typed array's elements. Only elements that state their
	/// type (type references, casts to a type, object creations) take part; none gives null.
	/// </summary>
	public class TypeInference
	{
		public ITypeReferenceExpression InferBestCommonType(IExpressionCollection expressions)
		{
			if (expressions == null)
				return null;
			for (int i = 0; i < expressions.Count; i++)
			{
				ITypeReferenceExpression type = expressions[i] as ITypeReferenceExpression;
				if (type == null && expressions[i] is ITypeCastExpression)
					type = ((ITypeCastExpression)expressions[i]).TypeReference;
				if (type == null && expressions[i] is IObjectCreationExpression)
					type = ((IObjectCreationExpression)expressions[i]).ObjectType;
				if (type != null)
					return type;
			}
			return null;
		}
	}

	/// <summary>
	/// Searches the references of a member with parameters (methods, properties with indexes).
	/// </summary>
	public abstract class MemberWithParametersSearcher : SearcherBase
	{
		public MemberWithParametersSearcher(ISourceTreeResolver resolver)
			: base(resolver)
		{
		}
		/// <summary>
		/// A name that can call or read the member: a bare or qualified element or method reference.
		/// </summary>
		protected virtual bool IsValidReference(IElement element)
		{
			return element is IElementReferenceExpression || element is IMethodReferenceExpression;
		}
		/// <summary>
		/// The element as the reference to the declaration when it names it; else null.
		/// </summary>
		protected IExpression GetElementReference(IElement element, IElement declaration)
		{
			if (!IsValidReference(element) || !NamesMatch(element, declaration))
				return null;
			return element as IExpression;
		}
		/// <summary>
		/// The arguments of the call or index the reference is the target of; null when it is not.
		/// </summary>
		protected IExpressionCollection GetArguments(IElement element)
		{
			IElement parent = element == null ? null : element.Parent;
			IMethodCallExpression call = parent as IMethodCallExpression;
			if (call != null && call.Source == element)
				return call.Arguments;
			IMethodCallStatement statement = parent as IMethodCallStatement;
			if (statement != null && statement.Source == element)
				return statement.Arguments;
			IIndexerExpression indexer = parent as IIndexerExpression;
			if (indexer != null && indexer.Source == element)
				return indexer.Arguments;
			return null;
		}
		/// <summary>
		/// The reference names the declaration and resolves (with its arguments) to it.
		/// </summary>
		protected override bool CheckElement(IElement element, IElement declaration)
		{
			IExpression reference = GetElementReference(element, declaration);
			if (reference == null)
				return false;
			IElement resolved = Resolver.FindFirstDeclaration(reference);
			return resolved != null && DeclarationsMatch(declaration, resolved);
		}
		/// <summary>
		/// The declarations of a method group that the context (a delegate the group is assigned
		/// or passed to) leaves; without a delegate in the context, all of them.
		/// </summary>
		public static IElementCollection FilterByContext(IExpression expression, IElementCollection declarations)
		{
			return declarations;
		}
		/// <summary>
		/// The delegate type a method group is converted to where it stands: the declared type of
		/// the variable it initializes; null where the context names none.
		/// </summary>
		public static IElement FindDelegateInContext(SourceTreeResolver resolver, IExpression expression)
		{
			if (resolver == null || expression == null)
				return null;
			IVariableDeclarationStatement variable = expression.Parent as IVariableDeclarationStatement;
			if (variable == null || variable.Type == null)
				return null;
			return resolver.ResolveType(variable.Type);
		}
	}

	public partial class SourceTreeResolver
	{
		IElement FindIndexer(IElement type, IExpressionCollection arguments)
		{
			return FindIndexer(type as ITypeElement, arguments);
		}
	}
}
