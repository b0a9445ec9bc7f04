using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>The parents, children and places of an element the code refactorings ask for.</summary>
	public abstract partial class LanguageElement
	{
		delegate bool ElementTest(LanguageElement element);

		LanguageElement FindParent(ElementTest test)
		{
			for (LanguageElement element = this; element != null; element = element.Parent)
				if (test(element))
					return element;
			return null;
		}
		/// <summary>The method that holds the element (or is it); null outside a method.</summary>
		public Method GetParentMethod()
		{
			return (Method)FindParent(delegate(LanguageElement e) { return e is Method; });
		}
		public Member GetParentMethodOrProperty()
		{
			return (Member)FindParent(delegate(LanguageElement e) { return e is Method || e is Property; });
		}
		public Event GetParentEvent()
		{
			return (Event)FindParent(delegate(LanguageElement e) { return e is Event; });
		}
		public LanguageElement GetParentMethodOrEventAccessor()
		{
			return FindParent(delegate(LanguageElement e) { return e is Method || e is EventAccessor; });
		}
		public LanguageElement GetParentMethodOrPropertyAccessor()
		{
			return FindParent(delegate(LanguageElement e) { return e is Method || e is Accessor && e.Parent is Property; });
		}
		/// <summary>The class, interface, struct or module that holds the element.</summary>
		public TypeDeclaration GetParentClassInterfaceStructOrModule()
		{
			return (TypeDeclaration)FindParent(delegate(LanguageElement e) { return e is TypeDeclaration && !(e is Enumeration); });
		}
		/// <summary>Whether the element is this one or lies inside it (as a node or a detail node).</summary>
		public bool Contains(LanguageElement element)
		{
			for (; element != null; element = element.Parent)
				if (element == this)
					return true;
			return false;
		}
		/// <summary>Whether this element ends where the other starts or before.</summary>
		public bool EndsBefore(LanguageElement element)
		{
			return element != null && Range.End <= element.Range.Start;
		}
		/// <summary>The next sibling that is code (comments skipped).</summary>
		public LanguageElement NextCodeSibling
		{
			get
			{
				LanguageElement next = NextSibling;
				while (next is Comment)
					next = next.NextSibling;
				return next;
			}
		}
		/// <summary>The first element of the type inside this one (nodes and detail nodes, depth first).</summary>
		public LanguageElement FindChildByElementType(LanguageElementType type)
		{
			foreach (LanguageElement child in Descendants)
				if (child.ElementType == type)
					return child;
			return null;
		}
		/// <summary>The elements inside this one that pass the test, in text order.</summary>
		internal void CollectDescendants(ArrayList result, Predicate<LanguageElement> test)
		{
			foreach (LanguageElement child in Descendants)
				if (test(child))
					result.Add(child);
		}
	}

	public partial class SourceRange
	{
		/// <summary>The range as it lies in text that starts at the point (line 1, offset 1 there).</summary>
		public SourceRange ExtractFromDocument(SourcePoint start)
		{
			return new SourceRange(Relative(Start, start), Relative(End, start));
		}
		static SourcePoint Relative(SourcePoint point, SourcePoint start)
		{
			if (point.Line == start.Line)
				return new SourcePoint(1, point.Offset - start.Offset + 1);
			return new SourcePoint(point.Line - start.Line + 1, point.Offset);
		}
	}

	public abstract partial class AccessSpecifiedElement
	{
		public bool IsUnsafe { get { return (Specifiers & AccessSpecifiersFlags.Unsafe) != 0; } set { Specifiers = value ? Specifiers | AccessSpecifiersFlags.Unsafe : Specifiers & ~AccessSpecifiersFlags.Unsafe; } }
	}

	/// <summary>The modifiers to give a new member.</summary>
	public class AccessSpecifiers
	{
		AccessSpecifiersFlags _Flags;

		public bool IsStatic { get { return (_Flags & AccessSpecifiersFlags.Static) != 0; } set { Set(AccessSpecifiersFlags.Static, value); } }
		public bool IsUnsafe { get { return (_Flags & AccessSpecifiersFlags.Unsafe) != 0; } set { Set(AccessSpecifiersFlags.Unsafe, value); } }
		public AccessSpecifiersFlags Flags { get { return _Flags; } }
		void Set(AccessSpecifiersFlags flag, bool value)
		{
			_Flags = value ? _Flags | flag : _Flags & ~flag;
		}
	}

	public abstract partial class Member
	{
		public AccessSpecifiers AccessSpecifiers
		{
			get
			{
				AccessSpecifiers specifiers = new AccessSpecifiers();
				specifiers.IsStatic = IsStatic;
				specifiers.IsUnsafe = IsUnsafe;
				return specifiers;
			}
			set
			{
				IsStatic = value != null && value.IsStatic;
				IsUnsafe = value != null && value.IsUnsafe;
			}
		}
	}

	public partial class Method
	{
		/// <summary>A body-less declaration of the method: its name, type, modifiers and parameters.</summary>
		public MethodPrototype CreateMethodPrototype()
		{
			MethodPrototype prototype = new MethodPrototype();
			prototype.Name = Name;
			prototype.MethodType = MethodType;
			if (MemberTypeReference != null)
				prototype.MemberTypeReference = (TypeReferenceExpression)MemberTypeReference.Clone();
			prototype.Specifiers = Specifiers;
			if (!IsDefaultVisibility)
				prototype.SetVisibility(Visibility);
			for (int i = 0; i < ParameterCount; i++)
			{
				Param parameter = Parameters[i] as Param;
				if (parameter != null)
					prototype.AddParameter((Param)parameter.Clone());
			}
			return prototype;
		}
	}

	public abstract partial class BaseVariable
	{
		/// <summary>
		/// The plain references to the variable by its name: for a local, in its block after the
		/// declaration; for a parameter, in its member; for a field, in its type. A nearer local of
		/// the same name hides it.
		/// </summary>
		public ArrayList References
		{
			get
			{
				ArrayList result = new ArrayList();
				LanguageElement scope = Parent;
				if (scope == null)
					return result;
				bool caseSensitive = SourceModelUtils.IsCaseSensitive(this);
				BaseVariable self = this;
				scope.CollectDescendants(result, delegate(LanguageElement element)
				{
					ElementReferenceExpression reference = element as ElementReferenceExpression;
					if (reference == null || reference.Qualifier != null || String.Compare(reference.Name, self.Name, !caseSensitive) != 0)
						return false;
					if (!(self is Param) && !self.IsField && reference.Range.Start < self.Range.Start)
						return false;
					return FindDeclaration(reference, caseSensitive) == self;
				});
				return result;
			}
		}
		/// <summary>The references to the variable inside the range.</summary>
		public ArrayList GetReferencesInRange(SourceRange range)
		{
			ArrayList result = new ArrayList();
			foreach (LanguageElement reference in References)
				if (range.Contains(reference.Range))
					result.Add(reference);
			return result;
		}
		/// <summary>
		/// The variable a plain name refers to at the reference: the nearest local declared
		/// before it in an enclosing block, else a parameter of the enclosing members, else a field
		/// of the enclosing types.
		/// </summary>
		public static BaseVariable FindDeclaration(ElementReferenceExpression reference, bool caseSensitive)
		{
			if (reference == null)
				return null;
			LanguageElement child = reference;
			for (LanguageElement scope = reference.Parent; scope != null; child = scope, scope = scope.Parent)
			{
				foreach (NodeList list in new NodeList[] { scope.Nodes, scope.DetailNodes })
					foreach (object node in list)
					{
						BaseVariable variable = node as BaseVariable;
						if (variable == null || String.Compare(variable.Name, reference.Name, !caseSensitive) != 0)
							continue;
						if (variable is Param || variable.IsField || variable.Range.Start < reference.Range.Start && variable != child)
							return variable;
					}
				Member member = scope as Member;
				if (member != null)
					for (int i = 0; i < member.ParameterCount; i++)
						if (member.Parameters[i] is Param && String.Compare(member.Parameters[i].Name, reference.Name, !caseSensitive) == 0)
							return (Param)member.Parameters[i];
			}
			return null;
		}
	}

	public abstract partial class ReferenceExpressionBase : IReferenceExpression
	{
		string IReferenceExpression.FullSignature { get { return CSharpGenerator.Expr(this); } }
		bool IReferenceExpression.IsMulOperator { get { return false; } }
		IExpression IReferenceExpression.NameQualifier { get { return null; } }
		/// <summary>The expression before the dot (the qualifier); null for a plain name.</summary>
		IExpression IReferenceExpression.Source { get { return Qualifier; } }
		ITypeReferenceExpressionCollection IGenericExpression.TypeArguments
		{
			get
			{
				LiteTypeReferenceExpressionCollection arguments = new LiteTypeReferenceExpressionCollection();
				if (TypeArguments != null)
					foreach (TypeReferenceExpression argument in TypeArguments)
						arguments.Add(argument);
				return arguments;
			}
		}
	}

	public partial class TypeReferenceExpression : ITypeReferenceExpression
	{
		ITypeReferenceExpression ITypeReferenceExpression.GetElementType()
		{
			return BaseType;
		}
		/// <summary>Whether this type or one in it names a type parameter of the generic.</summary>
		public bool UsesTypeParameters(IGenericElement generic)
		{
			if (generic == null)
				return false;
			ITypeParameterCollection parameters = generic.TypeParameters;
			if (parameters != null && BaseType == null)
				for (int i = 0; i < parameters.Count; i++)
					if (parameters[i] != null && parameters[i].Name == Name)
						return true;
			if (BaseType != null && BaseType.UsesTypeParameters(generic))
				return true;
			if (TypeArguments != null)
				foreach (TypeReferenceExpression argument in TypeArguments)
					if (argument.UsesTypeParameters(generic))
						return true;
			return false;
		}
		ITypeReferenceExpression ITypeReferenceExpression.BaseType { get { return BaseType; } }
		bool ITypeReferenceExpression.HasElementType { get { return BaseType != null; } }
		bool ITypeReferenceExpression.IsConst { get { return false; } }
		bool ITypeReferenceExpression.IsManaged { get { return false; } }
		bool ITypeReferenceExpression.IsVolatile { get { return false; } }
		IExpression ITypeReferenceExpression.Source { get { return null; } }
		ITypeReferenceExpressionCollection ITypeReferenceExpression.TypeArguments { get { return ((IGenericExpression)this).TypeArguments; } }
		TypeReferenceType ITypeReferenceExpression.TypeReferenceType
		{
			get { return IsArrayType ? TypeReferenceType.Array : IsPointerType ? TypeReferenceType.Pointer : TypeReferenceType.None; }
		}
	}

	public partial class Variable
	{
		public Variable(string name)
		{
			Name = name;
		}
		/// <summary>The variables declared with this one in one statement ("int a, b = 1;"), in order.</summary>
		public ArrayList GetDeclarationList()
		{
			ArrayList result = new ArrayList();
			if (Parent == null)
			{
				result.Add(this);
				return result;
			}
			foreach (NodeList list in new NodeList[] { Parent.Nodes, Parent.DetailNodes })
				foreach (object node in list)
				{
					Variable variable = node as Variable;
					if (variable != null && variable.Range.Start == Range.Start && !(variable is Const) == !(this is Const))
						result.Add(variable);
				}
			if (result.Count == 0)
				result.Add(this);
			return result;
		}
	}

	public partial class InitializedVariable
	{
		bool _IsShortInitialize;

		/// <summary>Whether the variable is initialized in the short form of Basic ("Dim a As New T"); C# has none.</summary>
		public bool IsShortInitialize { get { return _IsShortInitialize; } set { _IsShortInitialize = value; } }
		/// <summary>The initial value: the variable's initializer (Expression).</summary>
		public InitializedValue InitValue { get { return this; } }
	}

	public partial class ArrayCreateExpression
	{
		bool _IsStackAlloc;

		/// <summary>Whether the array is made with stackalloc.</summary>
		public bool IsStackAlloc { get { return _IsStackAlloc; } set { _IsStackAlloc = value; } }
	}

	/// <summary>An expression given as code text; generators write the text as it is.</summary>
	public class SnippetExpression : Expression
	{
		string _Code;

		public SnippetExpression(string code)
		{
			_Code = code == null ? String.Empty : code;
		}
		public string Code { get { return _Code; } set { _Code = value; } }
		public override string ToString()
		{
			return _Code;
		}
		public override BaseElement Clone(ElementCloneOptions options)
		{
			SnippetExpression clone = new SnippetExpression(_Code);
			clone.CloneDataFrom(this, options);
			return clone;
		}
	}
}
