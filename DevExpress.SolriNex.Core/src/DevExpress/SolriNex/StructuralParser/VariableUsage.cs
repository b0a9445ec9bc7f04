/*
 * Works out how a local variable or parameter is used around a range selected in a member's code.
 * NodesSelection pairs the member with the range and answers whether a loop encloses it and
 * whether it holds a return. VariableUsageInfo.Calculate collects the variable's references, sorts
 * them by position and places each before, inside or after the range, recording modifications and
 * whether the first use in each part is a plain reassignment. SourceModelUtils lists the
 * declarations to feed in and builds or simplifies type references.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A member that takes parameters and has a type: a method, property, delegate or event.
	/// </summary>
	[Serializable]
	public abstract class MemberWithParameters : Member
	{
		protected MemberWithParameters()
		{
		}
		protected MemberWithParameters(string memberType, string name) : base(memberType, name)
		{
		}
	}

	/// <summary>
	/// A range selected in a member's code.
	/// </summary>
	public class NodesSelection
	{
		readonly LanguageElement _Target;
		readonly SourceRange _Range;

		NodesSelection(LanguageElement target, SourceRange range)
		{
			_Target = target;
			_Range = range;
		}
		public static NodesSelection Get(LanguageElement target, SourceRange range)
		{
			// A null target or range gives null instead of a selection.
			if (target == null || range == null)
				return null;
			return new NodesSelection(target, range);
		}
		public LanguageElement Target { get { return _Target; } }
		public SourceRange Range { get { return _Range; } }
		/// <summary>
		/// A loop inside the member holds the selection, so its code runs again after it.
		/// </summary>
		public bool IsEnclosedInLoop
		{
			get { return FindLoop(_Target) != null; }
		}
		/// <summary>
		/// Follows a single path down the tree. At each level it takes the first child whose range
		/// contains the selection without being that same range, and returns it if it is a for,
		/// foreach, while or do loop; otherwise it descends into that child and checks no other
		/// children at that level. Example: a for holding an if that holds the selection gives the
		/// for.
		/// </summary>
		LanguageElement FindLoop(LanguageElement element)
		{
			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement node = element.Nodes[i] as LanguageElement;
				if (node == null || node.Range == null || !node.Range.Contains(_Range) || node.Range == _Range)
					continue;
				if (node is For || node is ForEach || node is While || node is Do)
					return node;
				return FindLoop(node);
			}
			return null;
		}
		/// <summary>
		/// The selection holds a return statement.
		/// </summary>
		public bool HasReturnFlowBreaks
		{
			get { return HasReturn(_Target); }
		}
		/// <summary>
		/// Descends into every child that overlaps the selection, so returns at any depth are seen,
		/// but only a return lying wholly inside the selection makes the result true.
		/// </summary>
		bool HasReturn(LanguageElement element)
		{
			for (int i = 0; i < element.NodeCount; i++)
			{
				LanguageElement node = element.Nodes[i] as LanguageElement;
				if (node == null || node.Range == null || !node.Range.Intersects(_Range))
					continue;
				if (node is Return && _Range.Contains(node.Range))
					return true;
				if (HasReturn(node))
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// How a variable is read and written before, inside and after a selection.
	/// </summary>
	public class VariableUsageInfo
	{
		/// <summary>
		/// Read leaves the value alone. Modify derives the new value from the old one (compound
		/// assignment, ++, -- or ref). Reassign replaces the value outright (plain "=" or out).
		/// </summary>
		enum Use { Read, Modify, Reassign }

		BaseVariable _Variable;
		IElement _ResolvedType;
		bool _IsValueType;
		bool _IsDeclaredBeforeRange;
		bool _IsDeclaredInsideRange;
		bool _IsRangeEnclosedInLoop;
		bool _HasReturnFlowBreaks;
		bool _UsedBefore, _UsedInside, _UsedAfter;
		bool _ModifiedBefore, _ModifiedInside;
		bool _FirstBeforeIsReassignment, _FirstInsideIsReassignment, _FirstAfterIsReassignment;

		VariableUsageInfo()
		{
		}
		public static VariableUsageInfo Calculate(BaseVariable variable, NodesSelection selection)
		{
			return Calculate(variable, null, selection, false);
		}
		/// <summary>
		/// With no references given, the references are the bare names of the variable in the
		/// selection's member after its declaration.
		/// </summary>
		public static VariableUsageInfo Calculate(BaseVariable local, LanguageElementCollection references, NodesSelection selection, bool isValueType)
		{
			VariableUsageInfo info = new VariableUsageInfo();
			info._Variable = local;
			info._IsValueType = isValueType;
			// A null variable or selection returns an info whose flags are all false.
			if (local == null || selection == null)
				return info;
			SourceRange range = selection.Range;
			SourcePoint declared = local.Range.Start;
			info._IsDeclaredInsideRange = range.Contains(declared);
			info._IsDeclaredBeforeRange = declared < range.Start;
			info._IsRangeEnclosedInLoop = selection.IsEnclosedInLoop;
			info._HasReturnFlowBreaks = selection.HasReturnFlowBreaks;
			ArrayList found = new ArrayList();
			if (references != null)
				found.AddRange(references);
			else
				CollectReferences(selection.Target, local, found);
			// Sorting makes the first-reference flags follow source order, since supplied
			// references may come in any order.
			found.Sort(new PositionComparer());
			foreach (LanguageElement reference in found)
			{
				Use use = GetUse(reference);
				bool modifies = use != Use.Read;
				bool reassigns = use == Use.Reassign;
				// A reference counts as inside only if its whole range lies in the selection. One
				// starting before the range start counts as before, and anything else counts as
				// after, including one that overlaps the range's end. Uses after the range never
				// set a modified flag.
				if (range.Contains(reference.Range))
				{
					if (!info._UsedInside)
						info._FirstInsideIsReassignment = reassigns;
					info._UsedInside = true;
					info._ModifiedInside |= modifies;
				}
				else if (reference.Range.Start < range.Start)
				{
					if (!info._UsedBefore)
						info._FirstBeforeIsReassignment = reassigns;
					info._UsedBefore = true;
					info._ModifiedBefore |= modifies;
				}
				else
				{
					if (!info._UsedAfter)
						info._FirstAfterIsReassignment = reassigns;
					info._UsedAfter = true;
				}
			}
			return info;
		}
		/// <summary>
		/// Walks Nodes, then DetailNodes, of every element. It collects unqualified name references
		/// that match the variable's name case-sensitively and start after its declaration, so
		/// "x.y" and uses before the declaration are left out.
		/// </summary>
		static void CollectReferences(LanguageElement element, BaseVariable variable, ArrayList found)
		{
			if (element == null)
				return;
			for (int i = 0; i < element.NodeCount + element.DetailNodeCount; i++)
			{
				LanguageElement node = (i < element.NodeCount ? element.Nodes[i] : element.DetailNodes[i - element.NodeCount]) as LanguageElement;
				if (node == null)
					continue;
				ElementReferenceExpression reference = node as ElementReferenceExpression;
				if (reference != null && reference.ElementType == LanguageElementType.ElementReferenceExpression && reference.Qualifier == null
					&& reference.Name == variable.Name && reference.Range.Start > variable.Range.Start)
					found.Add(reference);
				CollectReferences(node, variable, found);
			}
		}
		/// <summary>
		/// Decides from the direct parent only. The left side of a plain "=" and an out argument
		/// are reassignments. The left side of "+=" or another compound operator, an operand of ++
		/// or --, and a ref argument are modifications. Anything else is a read.
		/// </summary>
		static Use GetUse(LanguageElement reference)
		{
			LanguageElement parent = reference.Parent;
			Assignment assignment = parent as Assignment;
			if (assignment != null && assignment.LeftSide == reference)
				return assignment.AssignmentOperator == AssignmentOperatorType.Assignment ? Use.Reassign : Use.Modify;
			AssignmentExpression assignmentExpression = parent as AssignmentExpression;
			if (assignmentExpression != null && assignmentExpression.LeftSide == reference)
				return assignmentExpression.AssignmentOperator == AssignmentOperatorType.Assignment ? Use.Reassign : Use.Modify;
			if (parent is UnaryIncrement || parent is UnaryDecrement)
				return Use.Modify;
			ArgumentDirectionExpression argument = parent as ArgumentDirectionExpression;
			if (argument != null && argument.Direction == ArgumentDirection.Out)
				return Use.Reassign;
			if (argument != null && argument.Direction == ArgumentDirection.Ref)
				return Use.Modify;
			return Use.Read;
		}
		class PositionComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				SourcePoint a = Position((LanguageElement)x);
				SourcePoint b = Position((LanguageElement)y);
				return a < b ? -1 : b < a ? 1 : 0;
			}
			/// <summary>
			/// A write by an assignment counts where the assignment ends, after the reads of
			/// its right side ("t = t + 1" reads t first).
			/// </summary>
			static SourcePoint Position(LanguageElement reference)
			{
				// Out and ref arguments keep their own start. Example: in "t = t + 1" the write
				// sorts at the end of the whole assignment, the read of t on the right starts
				// before that end, and so the read comes first and
				// FirstReferenceInsideIsReassignment stays false.
				if (GetUse(reference) != Use.Read && reference.Parent != null && !(reference.Parent is ArgumentDirectionExpression))
					return reference.Parent.Range.End;
				return reference.Range.Start;
			}
		}

		public BaseVariable Variable { get { return _Variable; } }
		public string Name { get { return _Variable == null ? null : _Variable.Name; } }
		public string TypeName { get { return _Variable == null ? null : _Variable.MemberType; } }
		public IElement ResolvedType { get { return _ResolvedType; } set { _ResolvedType = value; } }
		public bool IsValueType { get { return _IsValueType; } }
		/// <summary>
		/// Declared with a value: an initialized local, or a parameter other than out.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				Param param = _Variable as Param;
				if (param != null)
					return !param.IsOutParam;
				InitializedValue value = _Variable as InitializedValue;
				return value != null && value.Expression != null;
			}
		}
		public bool IsDeclaredBeforeRange { get { return _IsDeclaredBeforeRange; } }
		public bool IsDeclaredInsideRange { get { return _IsDeclaredInsideRange; } }
		public bool IsRangeEnclosedInLoop { get { return _IsRangeEnclosedInLoop; } }
		public bool HasReturnFlowBreaks { get { return _HasReturnFlowBreaks; } }
		public bool IsUsedInsideRange { get { return _UsedInside; } }
		public bool IsUsedAfterRange { get { return _UsedAfter; } }
		public bool IsModifiedBeforeRange { get { return _ModifiedBefore; } }
		public bool IsModifiedInsideRange { get { return _ModifiedInside; } }
		public bool FirstReferenceBeforeIsReassignment { get { return _FirstBeforeIsReassignment; } }
		public bool FirstReferenceInsideIsReassignment { get { return _FirstInsideIsReassignment; } }
		public bool FirstReferenceAfterIsReassignment { get { return _FirstAfterIsReassignment; } }
	}

	public static partial class SourceModelUtils
	{
		/// <summary>
		/// A code reference to a type, or a copy of a type reference.
		/// </summary>
		public static TypeReferenceExpression CreateTypeReferenceExpression(IElement element)
		{
			// The concrete class is tested before the interface, so a TypeReferenceExpression is
			// cloned with all its details rather than rebuilt from its signature. Any other
			// element, or null, gives null.
			if (element is TypeReferenceExpression)
				return ((TypeReferenceExpression)element).Clone() as TypeReferenceExpression;
			if (element is ITypeReferenceExpression)
				return new TypeReferenceExpression(((ITypeReferenceExpression)element).FullSignature);
			if (element is ITypeElement)
				return new TypeReferenceExpression(element.FullName);
			return null;
		}
		/// <summary>
		/// The type as the language writes it where it is used: a built-in type by its keyword
		/// ("System.Int32" gives "int"); other types unchanged.
		/// </summary>
		public static TypeReferenceExpression SimplifyTypeReference(SourceFile file, TypeReferenceExpression typeRef)
		{
			ILanguageService language = ParserServices.LanguageService;
			// Array, pointer and generic types come back as the same instance, as does any type
			// when no language service is set.
			if (typeRef == null || language == null || typeRef.IsArrayType || typeRef.IsPointerType || typeRef.IsGeneric)
				return typeRef;
			string simpleName = language.GetSimpleName(typeRef.FullSignature);
			// The reference is also returned unchanged when the language has no shorter name or
			// the short name is not built in, so only a built-in type gets a new instance.
			if (String.IsNullOrEmpty(simpleName) || simpleName == typeRef.FullSignature || !language.IsBuiltInType(simpleName))
				return typeRef;
			return new TypeReferenceExpression(simpleName);
		}
		/// <summary>
		/// A reference to the type (C++ "T&amp;").
		/// </summary>
		public static TypeReferenceExpression CreateReferenceType(TypeReferenceExpression type)
		{
			if (type == null)
				return null;
			// Works on a clone, so the given reference is left as it was.
			TypeReferenceExpression result = type.Clone() as TypeReferenceExpression;
			result.IsReferenceType = true;
			return result;
		}
		/// <summary>
		/// The member's parameters and the variables declared in its code, in source order.
		/// </summary>
		public static ArrayList CollectLocalDeclarations(LanguageElement target)
		{
			// Parameters come first, from the member's parameter list; the walk then adds
			// variables in tree order, Nodes before DetailNodes at each level.
			ArrayList result = new ArrayList();
			Member member = target as Member;
			if (member != null)
				foreach (object parameter in member.Parameters)
					if (parameter is BaseVariable)
						result.Add(parameter);
			CollectLocalDeclarations(target, result);
			return result;
		}
		static void CollectLocalDeclarations(LanguageElement element, ArrayList result)
		{
			for (int i = 0; i < element.NodeCount + element.DetailNodeCount; i++)
			{
				LanguageElement node = (i < element.NodeCount ? element.Nodes[i] : element.DetailNodes[i - element.NodeCount]) as LanguageElement;
				if (node == null)
					continue;
				// A Param reached in the walk is skipped when the parameter list already added it,
				// so each parameter appears once.
				if (node is BaseVariable && !(node is Param && result.Contains(node)))
					result.Add(node);
				CollectLocalDeclarations(node, result);
			}
		}
	}
}
