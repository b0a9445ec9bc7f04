/*
 * Works out which locals a selected source range inside a member body would need as parameters,
 * and in which direction, if that range were moved into its own method. It also has helpers for
 * pin_ptr and interior_ptr type references and for listing optional parameters. The public
 * CalculateRequiredParameters collects the target's locals, builds a name hash of locals that may
 * be used in the range, and gets a NodesSelection. The private overload then visits each local
 * inside one resolver session: it decides whether the local's type is a value type, computes its
 * VariableUsageInfo, tries the declared-before-range rules and then the declared-inside-range
 * rules, and adds any resulting Param whose name is not already listed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.SolriNex.StructuralParser;
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser {
	public class ParametersHelper {
		const string STR_PINPTR = "pin_ptr";
		const string STR_INTERIORPTR = "interior_ptr";
		/// <summary>
		/// The private constructor stops instances from being created; every member is static.
		/// </summary>
		private ParametersHelper() {
		}
		/// <summary>
		/// Implicit locals, implicitly typed lambda parameters and query identifiers have no
		/// written type, so their parameter type must come from the resolved type.
		/// </summary>
		static bool IsImplicitlyTyped(BaseVariable variable) {
			return variable is ImplicitVariable || variable is LambdaImplicitlyTypedParam || variable is QueryIdent;
		}

		/// <summary>
		/// Only a type element or a type reference yields a result; any other resolved element
		/// gives null. The reference is parented to start so that it is simplified against start's
		/// file.
		/// </summary>
		static TypeReferenceExpression GetSimpleTypeRef(LanguageElement start, IElement element) {
			TypeReferenceExpression retVal = null;
			if (element is ITypeElement)
				retVal = SourceModelUtils.CreateTypeReferenceExpression(element);
			if (element is ITypeReferenceExpression)
				retVal = SourceModelUtils.CreateTypeReferenceExpression(element);
			if (retVal == null)
				return null;
			// The clone is reparented, not retVal itself.
			TypeReferenceExpression typeRef = retVal.Clone() as TypeReferenceExpression;
			typeRef.SetParent(start);
			SourceFile fileNode = start.FileNode;
			return GetSimpleTypeRef(fileNode, typeRef);
		}

		static TypeReferenceExpression GetSimpleTypeRef(SourceFile fileNode, TypeReferenceExpression typeRef) {
			if (typeRef == null)
				return null;
			return SourceModelUtils.SimplifyTypeReference(fileNode, typeRef);
		}

		/// <summary>
		/// Picks the type in order: the resolved type for implicitly typed variables, then a clone
		/// of the declared type, then a reference built from the type name.
		/// </summary>
		static TypeReferenceExpression GetParameterTypeFromVariable(VariableUsageInfo info) {
			if (info == null)
				return null;
			TypeReferenceExpression type = null;
			BaseVariable variable = info.Variable;

			if (IsImplicitlyTyped(variable))
				return GetSimpleTypeRef(variable, info.ResolvedType);

			if (variable.MemberTypeReference != null)
				type = variable.MemberTypeReference.Clone() as TypeReferenceExpression;
			else
				type = new TypeReferenceExpression(info.TypeName);
			return type;
		}
		static TypeReferenceExpression GetParameterType(VariableUsageInfo info) {
			TypeReferenceExpression type = GetParameterTypeFromVariable(info);
			if (type == null)
				return null;
			ILanguageService langSvc = ParserServices.LanguageService;
			// In a language without implicit pointers, a value-type local that is not a pointer,
			// an array or a built-in type is wrapped as a reference type. For example, a struct
			// local Point becomes a reference to Point, while an int stays int.
			if (!langSvc.SupportsImplicitPointers() && info.IsValueType && !type.IsPointerType && !type.IsArrayType && !langSvc.IsBuiltInType(type.FullSignature))
				type = SourceModelUtils.CreateReferenceType(type);
			return type;
		}

		/// <summary>
		/// The parameter's type may still be null when an implicitly typed variable's resolved type
		/// is neither a type element nor a type reference.
		/// </summary>
		static Param CreateParameter(VariableUsageInfo info, ArgumentDirection direction) {
			if (info.Variable == null)
				return null;

			TypeReferenceExpression type = GetParameterType(info);

			Param param = new Param(info.Name);
			SetParameterFlags(param, info.Variable);
			param.MemberTypeReference = type;
			param.Direction = direction;
			return param;
		}

		/// <summary>
		/// Copies the variable's storage and modifier flags so the new parameter keeps the same
		/// qualifiers.
		/// </summary>
		static void SetParameterFlags(Param parameter, BaseVariable variable) {
			if (parameter == null || variable == null)
				return;
			parameter.IsConst = variable.IsConst;
			parameter.IsConstVolatile = variable.IsConstVolatile;
			parameter.IsAuto = variable.IsAuto;
			parameter.IsRegister = variable.IsRegister;
			parameter.IsVolatile = variable.IsVolatile;
			parameter.IsStatic = variable.IsStatic;
			parameter.IsMutable = variable.IsMutable;
			parameter.IsInline = variable.IsInline;
			parameter.IsVirtual = variable.IsVirtual;
			parameter.IsExplicit = variable.IsExplicit;
			parameter.IsFriend = variable.IsFriend;
			parameter.IsTypeDef = variable.IsTypeDef;
		}

		/// <summary>
		/// Handles a local declared before the range and used inside it. The parameter starts as In
		/// and is widened by how the value flows. Example: x is initialized before the range,
		/// assigned inside and read after, giving Ref; if the first reference inside is that
		/// assignment, it becomes Out.
		/// </summary>
		static Param GetParamFromOutsideLocal(VariableUsageInfo info) {
			if (info == null)
				return null;
			if (!info.IsDeclaredBeforeRange)
				return null;
			if (!info.IsUsedInsideRange)
				return null;
			Param resultParam = CreateParameter(info, ArgumentDirection.In);

			Param originalParam = info.Variable as Param;
			if (originalParam != null) {
				// An existing ref or out parameter in a range with return flow breaks keeps its
				// own direction. Out becomes Ref when the first reference before the range
				// reassigns it.
				if (originalParam.IsReferenceParam || originalParam.IsOutParam) {
					resultParam.Direction = originalParam.Direction;
					if (info.HasReturnFlowBreaks) {
						if (info.FirstReferenceBeforeIsReassignment && resultParam.Direction == ArgumentDirection.Out)
							resultParam.Direction = ArgumentDirection.Ref;
						return resultParam;
					}
				}
			}
			if (!info.IsModifiedInsideRange)
				return resultParam;

			// The new value is needed outside only if it is read after the range, or if the range
			// sits in a loop where the next pass reads it.
			if (info.IsUsedAfterRange || info.IsRangeEnclosedInLoop) {
				resultParam.Direction = ArgumentDirection.Ref;
				if (info.FirstReferenceInsideIsReassignment)
					resultParam.Direction = ArgumentDirection.Out;
				// Outside a loop, a reassignment first thing after the range discards the new
				// value, so In is enough.
				if (!info.IsRangeEnclosedInLoop && info.FirstReferenceAfterIsReassignment)
					resultParam.Direction = ArgumentDirection.In;
			}
			if (originalParam != null) {
				// For an original parameter that is still In, a reassignment first inside the
				// range means the incoming value is never read, so no parameter is produced.
				if (info.FirstReferenceInsideIsReassignment && resultParam.Direction == ArgumentDirection.In)
					return null;
				return resultParam;
			}
			// Implicit variables always become Out or Ref at this point, depending only on whether
			// the first reference inside reassigns them.
			if (info.Variable.IsImplicit) {
				if (info.FirstReferenceInsideIsReassignment)
					resultParam.Direction = ArgumentDirection.Out;
				else
					resultParam.Direction = ArgumentDirection.Ref;
				return resultParam;
			}
			// A local that was never initialized or modified before the range has no value to
			// pass: an In parameter is dropped and Ref becomes Out.
			if (!info.IsInitialized && !info.IsModifiedBeforeRange) {
				if (resultParam.Direction == ArgumentDirection.In)
					return null;
				if (resultParam.Direction == ArgumentDirection.Ref)
					resultParam.Direction = ArgumentDirection.Out;
			}
			// Without an initializer and without a reassignment first before the range, the local
			// becomes Out. It falls back to Ref when the language has no out parameters and the
			// range does not assign it first.
			if (!info.IsInitialized && !info.FirstReferenceBeforeIsReassignment) {
				resultParam.Direction = ArgumentDirection.Out;
				if (!info.FirstReferenceInsideIsReassignment) {
					ILanguageService langSvc = ParserServices.LanguageService;
					if (!langSvc.SupportsOutParameters())
						resultParam.Direction = ArgumentDirection.Ref;
				}
			}
			return resultParam;
		}

		/// <summary>
		/// A local declared inside the range and read after it becomes an Out parameter, unless the
		/// first reference after the range overwrites it.
		/// </summary>
		static Param GetParamFromInsideLocal(VariableUsageInfo info) {
			if (info == null)
				return null;
			if (!info.IsDeclaredInsideRange)
				return null;
			if (!info.IsUsedAfterRange)
				return null;
			if (info.IsInitialized || info.IsModifiedInsideRange || info.IsUsedInsideRange) {
				if (!info.FirstReferenceAfterIsReassignment)
					return CreateParameter(info, ArgumentDirection.Out);
			}
			return null;
		}
		/// <summary>
		/// True only for a typedef field whose type reference is a function pointer type.
		/// </summary>
		static bool IsFunctionPointerTypeDef(IElement declaration) {
			if (declaration == null)
				return false;
			IFieldElement fieldDecl = declaration as IFieldElement;
			if (fieldDecl == null)
				return false;
			if (!fieldDecl.IsTypeDef)
				return false;
			ITypeReferenceExpression typeRef = fieldDecl.Type;
			if (typeRef == null)
				return false;
			return typeRef.ElementType == LanguageElementType.FunctionPointerTypeReference;
		}

		/// <summary>
		/// Looks up the declaration of the element's type. A function pointer typedef returns true
		/// with type left null; otherwise the declaration is returned through type with false.
		/// </summary>
		static bool HasFunctionPointerType(ISourceTreeResolver resolver, IElement element, out IElement type) {
			type = null;
			if (resolver == null || element == null)
				return false;
			ITypeReferenceExpression typeRef = null;
			IHasType hasType = element as IHasType;
			if (hasType != null)
				typeRef = hasType.Type;
			IElement declaration = resolver.FindFirstDeclaration(typeRef);
			if (declaration == null)
				return false;
			if (IsFunctionPointerTypeDef(declaration))
				return true;
			type = declaration;
			return false;
		}
		static bool ElementHasValueType(ISourceTreeResolver resolver, IElement element, out IElement type) {
			type = null;
			if (resolver == null || element == null)
				return false;
			// A function pointer typedef is never treated as a value type.
			if (HasFunctionPointerType(resolver, element, out type))
				return false;
			type = resolver.ResolveElementType(element);
			return IsValueType(type);
		}

		/// <summary>
		/// An unresolved type counts as a value type only in languages without implicit pointers.
		/// Pointers and arrays never count. Without implicit pointers every other type counts, and
		/// otherwise only struct elements do.
		/// </summary>
		static bool IsValueType(IElement type) {
			ILanguageService langSvc = ParserServices.LanguageService;
			if (type == null)
				return !langSvc.SupportsImplicitPointers();
			if (type is ITypeReferenceExpression) {
				ITypeReferenceExpression typeRef = (ITypeReferenceExpression)type;
				if (typeRef.IsPointerType || typeRef.IsArrayType)
					return false;
			}
			if (!langSvc.SupportsImplicitPointers())
				return true;
			return type is IStructElement;
		}
		static Param GetRequiredParameter(ISourceTreeResolver resolver, BaseVariable local, LanguageElementCollection references, NodesSelection selection) {
			if (local == null || selection == null)
				return null;

			IElement type;
			bool isValueType = ElementHasValueType(resolver, local, out type);

			VariableUsageInfo info = VariableUsageInfo.Calculate(local, references, selection, isValueType);
			// Stored so GetParameterTypeFromVariable can type implicitly typed locals.
			info.ResolvedType = type;

			// The declared-before-range rules take priority, and the inside rules are tried only
			// when they give nothing.
			Param param = GetParamFromOutsideLocal(info);
			if (param != null)
				return param;
			param = GetParamFromInsideLocal(info);
			return param;
		}
		/// <summary>
		/// When referencesHash is given, a local with no entry or no references in it is skipped.
		/// When referencesHash is null, null references are passed on for every local.
		/// </summary>
		static void CalculateRequiredParameters(LanguageElementCollection list, LanguageElementCollection locals, Hashtable referencesHash, NodesSelection selection, Hashtable usedLocals) {
			if (list == null || locals == null || selection == null)
				return;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			// The resolver session is opened once for all locals and closed in finally, so it ends
			// even if resolving throws.
			resolver.BeginResolve();
			try {
				for (int index = 0; index < locals.Count; index++) {
					BaseVariable variable = locals[index] as BaseVariable;
					if (variable == null)
						continue;
					if (usedLocals != null && !usedLocals.ContainsKey(variable.Name))
						continue;
					LanguageElementCollection variableReferences = null;
					if (referencesHash != null && referencesHash.ContainsKey(variable))
						variableReferences = referencesHash[variable] as LanguageElementCollection;
					if (referencesHash != null && (variableReferences == null || variableReferences.Count <= 0))
						continue;
					Param param = GetRequiredParameter(resolver, variable, variableReferences, selection);
					// Duplicates by name are skipped, so the first parameter produced for a name
					// is kept.
					if (param != null && SourceModelUtils.FindElement(list, param.Name) == null)
						list.Add(param);
				}
			}
			finally {
				resolver.EndResolve();
			}
		}
		/// <summary>
		/// Stops at the first local that is declared before the range and used or modified inside
		/// it.
		/// </summary>
		static bool ContainsLocalReferences(ArrayList locals, NodesSelection selection) {
			if (locals == null || selection == null)
				return false;
			for (int index = 0; index < locals.Count; index++) {
				BaseVariable variable = locals[index] as BaseVariable;
				if (variable == null)
					continue;
				VariableUsageInfo info = VariableUsageInfo.Calculate(variable, selection);
				if (!info.IsDeclaredBeforeRange)
					continue;
				if (info.IsUsedInsideRange || info.IsModifiedInsideRange)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Maps each local name seen by the filter over the range to its first element, using the
		/// language's case sensitivity, so in a case-insensitive language Count and count share one
		/// entry.
		/// </summary>
		static Hashtable GetPossibleUsedLocalsHash(LanguageElement target, SourceRange range) {
			ILanguageService langSvc = ParserServices.LanguageService;
			bool isCaseSensitive = langSvc.IsLanguageCaseSensitive(target);
			Hashtable hash = HashtableUtils.CreateHashtable(isCaseSensitive);
			LocalNameFilter filter = new LocalNameFilter(range);
			ElementEnumerable coll = new ElementEnumerable(target, filter, true);
			foreach (LanguageElement element in coll) {
				if (!hash.ContainsKey(element.Name))
					hash.Add(element.Name, element);
			}
			return hash;
		}

		public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range) {
			return CalculateRequiredParameters(target, range, null, null);
		}
		/// <summary>
		/// Returns an empty collection for a null target, an empty range, an unsupported member
		/// kind, or a range outside the target. When locals is null, the target's local
		/// declarations are collected here.
		/// </summary>
		public static LanguageElementCollection CalculateRequiredParameters(LanguageElement target, SourceRange range, LanguageElementCollection locals, Hashtable referencesHash) {
			LanguageElementCollection requiredParams = new LanguageElementCollection();
			if (target == null || range == SourceRange.Empty)
				return requiredParams;
			if (!(target is Method || target is Accessor || target is Property || target is AnonymousMethodExpression))
				return requiredParams;
			if (!target.Range.Contains(range))
				return requiredParams;
			LanguageElementCollection localVars = locals;
			if (localVars == null) {
				ArrayList localDeclarations = SourceModelUtils.CollectLocalDeclarations(target);
				localVars = new LanguageElementCollection();
				localVars.AddRange(localDeclarations);
			}
			Hashtable usedLocalsHash = GetPossibleUsedLocalsHash(target, range);
			NodesSelection selection = NodesSelection.Get(target, range);
			CalculateRequiredParameters(requiredParams, localVars, referencesHash, selection, usedLocalsHash);
			return requiredParams;
		}

		public static bool ContainsLocalReferences(LanguageElement target, SourceRange range) {
			if (target == null || range == SourceRange.Empty)
				return false;
			// Anonymous methods are not accepted here, unlike in CalculateRequiredParameters.
			if (!(target is Method || target is Accessor || target is Property))
				return false;
			if (!target.Range.Contains(range))
				return false;
			ArrayList locals = SourceModelUtils.CollectLocalDeclarations(target);
			NodesSelection selection = NodesSelection.Get(target, range);
			return ContainsLocalReferences(locals, selection);
		}
		/// <summary>
		/// Types that are not pin_ptr come back unchanged. A pin_ptr becomes a new interior_ptr
		/// with deep-cloned type arguments and an empty range, for example pin_ptr&lt;int&gt; to
		/// interior_ptr&lt;int&gt;.
		/// </summary>
		public static TypeReferenceExpression ConvertPinToInteriorPtr(TypeReferenceExpression type) {
			if (type == null)
				return null;
			if (!IsPinPtrPointer(type))
				return type;
			TypeReferenceExpressionCollection clonedArguments = type.TypeArguments;
			if (clonedArguments != null)
				clonedArguments = clonedArguments.DeepClone() as TypeReferenceExpressionCollection;
			TypeReferenceExpression interior_ptr = new TypeReferenceExpression(STR_INTERIORPTR, clonedArguments, SourceRange.Empty);
			return interior_ptr;
		}
		/// <summary>
		/// Matches a name written as pin_ptr&lt; text, or a generic type named exactly pin_ptr,
		/// comparing case-sensitively.
		/// </summary>
		public static bool IsPinPtrPointer(TypeReferenceExpression type) {
			if (type == null)
				return false;
			string name = type.Name;
			if (name == null || name.Length == 0)
				return false;
			if (name.StartsWith("pin_ptr<"))
				return true;
			if (!type.IsGeneric)
				return false;
			return string.Compare(name, STR_PINPTR, false) == 0;
		}
		/// <summary>
		/// Uses the same matching rules as IsPinPtrPointer, but for interior_ptr.
		/// </summary>
		public static bool IsInteriorPtrPointer(TypeReferenceExpression type) {
			if (type == null)
				return false;
			string name = type.Name;
			if (name == null || name.Length == 0)
				return false;
			if (name.StartsWith("interior_ptr<"))
				return true;
			if (!type.IsGeneric)
				return false;
			return string.Compare(name, STR_INTERIORPTR, false) == 0;
		}
		public static bool HasPinPtrPointers(MemberWithParameters member) {
			if (member == null)
				return false;
			return HasPinPtrPointers(member.MemberTypeReference, member.Parameters);
		}
		/// <summary>
		/// Checks the return type first, then each parameter's type.
		/// </summary>
		public static bool HasPinPtrPointers(TypeReferenceExpression type, LanguageElementCollection parameters) {
			if (type == null && parameters == null)
				return false;
			if (IsPinPtrPointer(type))
				return true;
			if (parameters == null)
				return false;
			foreach (Param param in parameters) {
				if (IsPinPtrPointer(param.MemberTypeReference))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Returns null when the element or its parameter list is null; otherwise returns the
		/// optional parameters in declaration order, possibly none.
		/// </summary>
		public static IElementCollection GetOptionalParameters(IWithParameters element) {
			if (element == null || element.Parameters == null)
				return null;
			IElementCollection results = new IElementCollection();
			IParameterElementCollection parameters = element.Parameters;
			foreach (IParameterElement param in parameters) {
				if (param.IsOptional)
					results.Add(param);
			}
			return results;
		}
	}

	/// <summary>
	/// Adds nothing to its base class.
	/// </summary>
	[Obsolete("Use QualifiedExpressionHelper instead.")]
	public class QuailifiedExpressionHelper : QualifiedExpressionHelper {

		public QuailifiedExpressionHelper() {
		}
	}
}
