/*
 * Declares the syntax-tree model for declarations: enums for visibility, specifiers, parameter
 * direction and method kind, and a class chain running from DelimiterCapableBlock through
 * AccessSpecifiedElement and Member down to concrete methods, variables, parameters, properties,
 * events and types. Each child a declaration holds in a field goes in through SetDetail, and each
 * child added to a collection is registered with AddDetailNode. ReplaceOwnedReference keeps those
 * fields pointing at the swapped-in node after the base class has done its part. CloneDataFrom
 * calls the base first and then copies this level's scalars. It maps owned children through
 * MapClonedChild or MapClonedList, and stops early when the source is not of this level's type.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Illegal is the first member and so has the value 0, which means a visibility field nobody
	/// has assigned reads as Illegal.
	/// </summary>
	public enum MemberVisibility
	{
		Illegal,
		Private,
		Protected,
		Internal,
		ProtectedInternal,
		Public,
		Local,
		Param,
		Published,
		Default
	}

	/// <summary>
	/// Every value is a distinct power of two from 1 up to 262144, so any mix of specifiers fits in
	/// one int; for example Static | Virtual is 768.
	/// </summary>
	[Flags]
	public enum AccessSpecifiersFlags
	{
		None = 0,
		Abstract = 1,
		Const = 2,
		ConstVolatile = 4,
		Extern = 8,
		New = 16,
		Override = 32,
		Partial = 64,
		Sealed = 128,
		Static = 256,
		Virtual = 512,
		Volatile = 1024,
		Auto = 2048,
		Register = 4096,
		Mutable = 8192,
		Inline = 16384,
		Explicit = 32768,
		Friend = 65536,
		Unsafe = 131072,
		ReadOnly = 262144
	}

	/// <summary>
	/// In is 0, so a Param whose Direction is never assigned counts as an In parameter.
	/// </summary>
	public enum ArgumentDirection
	{
		In,
		Out,
		Ref,
		ParamArray,
		ArgList
	}

	/// <summary>
	/// Void is 0. Method(returnType, name) chooses only between Void and Function; the other kinds
	/// reach a method only through the MethodType setter.
	/// </summary>
	public enum MethodTypeEnum
	{
		Void,
		Function,
		Constructor,
		Destructor,
		Finalizer,
		Property,
		Event
	}
	/// <summary>
	/// Which constructor a constructor initializer calls: this class's (": this(...)") or the
	/// ancestor's (": base(...)").
	/// </summary>
	public enum InitializerTarget
	{
		/// <summary>
		/// Unknown is 0 and so is the value of an initializer target nobody has set.
		/// </summary>
		Unknown,
		ThisClass,
		Ancestor
	}

	/// <summary>
	/// An element whose body may be written between block delimiters.
	/// </summary>
	[Serializable]
	public abstract partial class DelimiterCapableBlock : CodeElement
	{
		/// <summary>
		/// Plain flag with no side effects; cloning is the only other place shown that copies it.
		/// </summary>
		bool _HasDelimitedBlock;

		public virtual bool HasDelimitedBlock
		{
			get { return _HasDelimitedBlock; }
			set { _HasDelimitedBlock = value; }
		}
		/// <summary>
		/// A null source returns before the base runs. A source of another element type still gets
		/// the base copy but leaves the flag unchanged.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is DelimiterCapableBlock)
				_HasDelimitedBlock = ((DelimiterCapableBlock)source)._HasDelimitedBlock;
		}
	}

	/// <summary>
	/// A declaration with a visibility and access specifiers (static, virtual, ...).
	/// </summary>
	[Serializable]
	public abstract partial class AccessSpecifiedElement : DelimiterCapableBlock
	{
		MemberVisibility _Visibility;
		/// <summary>
		/// Starts true, and any SetVisibility call clears it, even one that writes the value
		/// already held. So a fresh element reports Visibility Illegal with IsDefaultVisibility
		/// true, and only cloning can bring the true value back.
		/// </summary>
		bool _IsDefaultVisibility = true;
		AccessSpecifiersFlags _Specifiers;

		/// <summary>
		/// The setter goes through SetVisibility so that assigning Visibility also marks it as
		/// written out.
		/// </summary>
		public MemberVisibility Visibility { get { return _Visibility; } set { SetVisibility(value); } }
		public bool IsDefaultVisibility { get { return _IsDefaultVisibility; } }
		public void SetVisibility(MemberVisibility visibility)
		{
			_Visibility = visibility;
			_IsDefaultVisibility = false;
		}
		/// <summary>
		/// Replaces the whole specifier set in one step; it leaves visibility and the
		/// default-visibility flag alone.
		/// </summary>
		public AccessSpecifiersFlags Specifiers { get { return _Specifiers; } set { _Specifiers = value; } }
		/// <summary>
		/// Any shared bit makes this true. The Is* properties only ever pass single-bit flags, so
		/// each one tests exactly its own bit.
		/// </summary>
		bool Has(AccessSpecifiersFlags flag)
		{
			return (_Specifiers & flag) != 0;
		}
		/// <summary>
		/// Sets or clears one bit and keeps the rest. For example, with Static | Virtual (768),
		/// Set(Virtual, false) gives 768 &amp; ~512 = 256, leaving only Static.
		/// </summary>
		void Set(AccessSpecifiersFlags flag, bool value)
		{
			if (value)
				_Specifiers |= flag;
			else
				_Specifiers &= ~flag;
		}
		/// <summary>
		/// Each Is* property reads and writes one bit of _Specifiers. IsConstVolatile has its own
		/// bit (4), so setting IsConst and IsVolatile does not make IsConstVolatile true.
		/// </summary>
		public bool IsAbstract { get { return Has(AccessSpecifiersFlags.Abstract); } set { Set(AccessSpecifiersFlags.Abstract, value); } }
		public bool IsConst { get { return Has(AccessSpecifiersFlags.Const); } set { Set(AccessSpecifiersFlags.Const, value); } }
		public bool IsConstVolatile { get { return Has(AccessSpecifiersFlags.ConstVolatile); } set { Set(AccessSpecifiersFlags.ConstVolatile, value); } }
		public bool IsExtern { get { return Has(AccessSpecifiersFlags.Extern); } set { Set(AccessSpecifiersFlags.Extern, value); } }
		public bool IsNew { get { return Has(AccessSpecifiersFlags.New); } set { Set(AccessSpecifiersFlags.New, value); } }
		public bool IsOverride { get { return Has(AccessSpecifiersFlags.Override); } set { Set(AccessSpecifiersFlags.Override, value); } }
		public bool IsPartial { get { return Has(AccessSpecifiersFlags.Partial); } set { Set(AccessSpecifiersFlags.Partial, value); } }
		public bool IsSealed { get { return Has(AccessSpecifiersFlags.Sealed); } set { Set(AccessSpecifiersFlags.Sealed, value); } }
		public bool IsStatic { get { return Has(AccessSpecifiersFlags.Static); } set { Set(AccessSpecifiersFlags.Static, value); } }
		public bool IsVirtual { get { return Has(AccessSpecifiersFlags.Virtual); } set { Set(AccessSpecifiersFlags.Virtual, value); } }
		public bool IsVolatile { get { return Has(AccessSpecifiersFlags.Volatile); } set { Set(AccessSpecifiersFlags.Volatile, value); } }
		public bool IsReadOnly { get { return Has(AccessSpecifiersFlags.ReadOnly); } set { Set(AccessSpecifiersFlags.ReadOnly, value); } }
		// The C++ specifiers.
		public bool IsAuto { get { return Has(AccessSpecifiersFlags.Auto); } set { Set(AccessSpecifiersFlags.Auto, value); } }
		public bool IsRegister { get { return Has(AccessSpecifiersFlags.Register); } set { Set(AccessSpecifiersFlags.Register, value); } }
		public bool IsMutable { get { return Has(AccessSpecifiersFlags.Mutable); } set { Set(AccessSpecifiersFlags.Mutable, value); } }
		public bool IsInline { get { return Has(AccessSpecifiersFlags.Inline); } set { Set(AccessSpecifiersFlags.Inline, value); } }
		public bool IsExplicit { get { return Has(AccessSpecifiersFlags.Explicit); } set { Set(AccessSpecifiersFlags.Explicit, value); } }
		public bool IsFriend { get { return Has(AccessSpecifiersFlags.Friend); } set { Set(AccessSpecifiersFlags.Friend, value); } }

		/// <summary>
		/// The generic modifier and the name qualifier are owned child nodes; the
		/// explicit-interface flag is a separate plain bool.
		/// </summary>
		GenericModifier _GenericModifier;
		Expression _NameQualifier;
		bool _IsExplicitInterfaceMember;

		/// <summary>
		/// The "&lt;T, U&gt;" of a generic declaration (a detail node), or null.
		/// </summary>
		public GenericModifier GenericModifier
		{
			get { return _GenericModifier; }
			set { SetDetail(ref _GenericModifier, value); }
		}
		/// <summary>
		/// False when there is no modifier, and also when the modifier lists zero type parameters.
		/// </summary>
		public bool IsGeneric { get { return _GenericModifier != null && _GenericModifier.TypeParameters.Count > 0; } }
		/// <summary>
		/// The qualifier written before the name ("I" in "void I.M()", "C" in C++ "void C::M()"),
		/// a detail node, or null.
		/// </summary>
		public Expression NameQualifier
		{
			get { return _NameQualifier; }
			set { SetDetail(ref _NameQualifier, value); }
		}
		/// <summary>
		/// Kept apart from NameQualifier: assigning a qualifier does not set this flag, and setting
		/// the flag does not need a qualifier.
		/// </summary>
		public bool IsExplicitInterfaceMember { get { return _IsExplicitInterfaceMember; } set { _IsExplicitInterfaceMember = value; } }

		/// <summary>
		/// Both checks run independently after the base class. A replacement of the wrong type
		/// turns into null through the "as" cast rather than throwing.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _GenericModifier)
				_GenericModifier = newNode as GenericModifier;
			if (oldNode == _NameQualifier)
				_NameQualifier = newNode as Expression;
		}
		/// <summary>
		/// Copies the raw fields, so the default-visibility state is copied exactly instead of
		/// being cleared as the Visibility setter would.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			AccessSpecifiedElement element = source as AccessSpecifiedElement;
			if (element == null)
				return;
			_Visibility = element._Visibility;
			_IsDefaultVisibility = element._IsDefaultVisibility;
			_Specifiers = element._Specifiers;
			_IsExplicitInterfaceMember = element._IsExplicitInterfaceMember;
			// The children are mapped to the clone's own nodes and assigned to the fields
			// directly, without going through SetDetail.
			_GenericModifier = MapClonedChild(element, element._GenericModifier);
			_NameQualifier = MapClonedChild(element, element._NameQualifier);
		}
	}

	/// <summary>
	/// A member: a type (MemberType and its reference) and, for methods, properties, events and
	/// delegates, parameters. The type reference and the parameters are detail nodes.
	/// </summary>
	[Serializable]
	public abstract partial class Member : AccessSpecifiedElement
	{
		/// <summary>
		/// Holds the type text as last assigned; an empty string stands for no type, and the field
		/// is never null.
		/// </summary>
		string _MemberType = String.Empty;
		TypeReferenceExpression _MemberTypeReference;
		LanguageElementCollection _Parameters;

		protected Member()
		{
		}
		/// <summary>
		/// Name is set first. Setting MemberType then builds the type reference as well.
		/// </summary>
		protected Member(string memberType, string name)
		{
			Name = name;
			MemberType = memberType;
		}
		/// <summary>
		/// The type as written; setting it also sets MemberTypeReference to a plain reference
		/// to that name.
		/// </summary>
		public string MemberType
		{
			// Once a type reference exists, its ToString wins. So assigning MemberTypeReference
			// directly changes what MemberType returns, while _MemberType keeps the older text,
			// which shows again if the reference is later set to null.
			get { return _MemberTypeReference != null ? _MemberTypeReference.ToString() : _MemberType; }
			set
			{
				// Null becomes empty, and empty gives no reference at all. For example, "int"
				// stores "int" and attaches new TypeReferenceExpression("int"), while "" or null
				// leaves MemberTypeReference null.
				_MemberType = value == null ? String.Empty : value;
				MemberTypeReference = _MemberType.Length == 0 ? null : new TypeReferenceExpression(_MemberType);
			}
		}
		public TypeReferenceExpression MemberTypeReference
		{
			get { return _MemberTypeReference; }
			set { SetDetail(ref _MemberTypeReference, value); }
		}
		/// <summary>
		/// Reading this creates an empty collection on first use; ParameterCount avoids that.
		/// Adding to the collection directly skips AddDetailNode, whereas AddParameter does both.
		/// </summary>
		public LanguageElementCollection Parameters
		{
			get
			{
				if (_Parameters == null)
					_Parameters = new LanguageElementCollection();
				return _Parameters;
			}
		}
		/// <summary>
		/// Gives 0 while the collection was never created, without creating it.
		/// </summary>
		public int ParameterCount { get { return _Parameters == null ? 0 : _Parameters.Count; } }

		ExpressionCollection _ImplementsExpressions;
		ExpressionCollection _HandlesExpressions;
		BaseVariable _ImplicitVariable;

		/// <summary>
		/// The members a Basic member names in "Implements I.M" (detail nodes), or null.
		/// </summary>
		public ExpressionCollection ImplementsExpressions { get { return _ImplementsExpressions; } }
		/// <summary>
		/// The events a Basic method names in "Handles x.E" (detail nodes), or null.
		/// </summary>
		public ExpressionCollection HandlesExpressions { get { return _HandlesExpressions; } }
		/// <summary>
		/// A null expression is ignored. The collection exists only after the first add, so
		/// ImplementsExpressions stays null until then.
		/// </summary>
		public void AddImplementsExpression(Expression expression)
		{
			if (expression == null)
				return;
			if (_ImplementsExpressions == null)
				_ImplementsExpressions = new ExpressionCollection();
			_ImplementsExpressions.Add(expression);
			AddDetailNode(expression);
		}
		/// <summary>
		/// Works the same way as AddImplementsExpression, but fills the Handles list.
		/// </summary>
		public void AddHandlesExpression(Expression expression)
		{
			if (expression == null)
				return;
			if (_HandlesExpressions == null)
				_HandlesExpressions = new ExpressionCollection();
			_HandlesExpressions.Add(expression);
			AddDetailNode(expression);
		}
		/// <summary>
		/// The variable a member declares without writing it (a setter's "value", a Basic
		/// function's return variable), a detail node, or null.
		/// </summary>
		public BaseVariable ImplicitVariable
		{
			get { return _ImplicitVariable; }
			set { SetDetail(ref _ImplicitVariable, value); }
		}
		public bool HasImplicitVariable { get { return _ImplicitVariable != null; } }
		/// <summary>
		/// Ignores null. Otherwise it appends to the list, creating it if needed, and also
		/// registers the parameter as a detail node.
		/// </summary>
		public void AddParameter(Param parameter)
		{
			if (parameter == null)
				return;
			Parameters.Add(parameter);
			AddDetailNode(parameter);
		}
		/// <summary>
		/// Unregisters every current parameter, drops the list, then adds only the Param entries of
		/// the new collection, in order. For example, [Param a, Variable v, Param b] gives [a, b].
		/// Null or empty input leaves the list null, so ParameterCount is 0.
		/// </summary>
		public void SetParameters(LanguageElementCollection parameters)
		{
			if (_Parameters != null)
				for (int i = 0; i < _Parameters.Count; i++)
					RemoveDetailNode(_Parameters[i]);
			_Parameters = null;
			if (parameters == null)
				return;
			for (int i = 0; i < parameters.Count; i++)
			{
				Param parameter = parameters[i] as Param;
				if (parameter != null)
					AddParameter(parameter);
			}
		}
		/// <summary>
		/// A swapped parameter keeps its index, so parameter order survives. Only the first
		/// occurrence found by IndexOf is replaced.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _MemberTypeReference)
				_MemberTypeReference = newNode as TypeReferenceExpression;
			if (oldNode == _ImplicitVariable)
				_ImplicitVariable = newNode as BaseVariable;
			if (_Parameters != null)
			{
				int index = _Parameters.IndexOf(oldNode);
				if (index >= 0)
					_Parameters[index] = newNode;
			}
		}
		/// <summary>
		/// The parameter list is rebuilt as a new collection holding the mapped children in the
		/// source's order, so the clone never shares the source's list. _MemberType is copied as
		/// raw text, whatever reference goes with it.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Member member = source as Member;
			if (member == null)
				return;
			_MemberType = member._MemberType;
			_MemberTypeReference = MapClonedChild(member, member._MemberTypeReference);
			_ImplicitVariable = MapClonedChild(member, member._ImplicitVariable);
			_ImplementsExpressions = MapClonedList(member, member._ImplementsExpressions);
			_HandlesExpressions = MapClonedList(member, member._HandlesExpressions);
			if (member._Parameters != null)
			{
				_Parameters = new LanguageElementCollection();
				for (int i = 0; i < member._Parameters.Count; i++)
					_Parameters.Add(MapClonedChild(member, member._Parameters[i]));
			}
		}
	}

	[Serializable]
	public partial class Method : MemberWithParameters
	{
		/// <summary>
		/// _Flags keeps the operator and cast bits; the other fields are plain values except
		/// _Initializer, which is an owned child.
		/// </summary>
		MethodTypeEnum _MethodType;
		ConstructorInitializer _Initializer;
		string _Lib;
		string _Alias;
		MethodFlags _Flags;
		bool _IsMemberFunctionConst;

		/// <summary>
		/// A constructor's ": base(...)" or ": this(...)" (a detail node), or null.
		/// </summary>
		public ConstructorInitializer Initializer
		{
			get { return _Initializer; }
			set { SetDetail(ref _Initializer, value); }
		}
		/// <summary>
		/// The library and entry point of a Basic "Declare ... Lib "l" Alias "a"".
		/// </summary>
		public string Lib { get { return _Lib; } set { _Lib = value; } }
		public string Alias { get { return _Alias; } set { _Alias = value; } }
		/// <summary>
		/// IsClassOperator, IsImplicitCast and IsExplicitCast share _Flags, and each one reads or
		/// writes only its own bit through SetFlag.
		/// </summary>
		public bool IsClassOperator { get { return (_Flags & MethodFlags.IsClassOperator) != 0; } set { SetFlag(MethodFlags.IsClassOperator, value); } }
		public bool IsImplicitCast { get { return (_Flags & MethodFlags.IsImplicitCast) != 0; } set { SetFlag(MethodFlags.IsImplicitCast, value); } }
		public bool IsExplicitCast { get { return (_Flags & MethodFlags.IsExplicitCast) != 0; } set { SetFlag(MethodFlags.IsExplicitCast, value); } }
		/// <summary>
		/// Sets the bit when value is true and clears it otherwise, leaving the other method flags
		/// as they were.
		/// </summary>
		void SetFlag(MethodFlags flag, bool value)
		{
			_Flags = value ? _Flags | flag : _Flags & ~flag;
		}
		/// <summary>
		/// A C++ member function declared "const".
		/// </summary>
		public bool IsMemberFunctionConst { get { return _IsMemberFunctionConst; } set { _IsMemberFunctionConst = value; } }
		/// <summary>
		/// Runs the Member-level replacement first, so parameters and the type reference are
		/// handled before the initializer is checked.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Initializer)
				_Initializer = newNode as ConstructorInitializer;
		}

		/// <summary>
		/// Leaves _MethodType at 0, which is Void.
		/// </summary>
		public Method()
		{
		}
		/// <summary>
		/// Passes a null return type on. That gives Void here, and Member turns it into an empty
		/// MemberType with no type reference.
		/// </summary>
		public Method(string name) : this(null, name)
		{
		}
		/// <summary>
		/// A method returning returnType (void when null or "void").
		/// </summary>
		public Method(string returnType, string name) : base(returnType, name)
		{
			// The test is case-sensitive: null, "" and "void" give Void, while "int" or "Void"
			// give Function. Constructors and destructors have to be marked through MethodType
			// afterwards.
			_MethodType = returnType == null || returnType.Length == 0 || returnType == "void" ? MethodTypeEnum.Void : MethodTypeEnum.Function;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Method; } }
		public MethodTypeEnum MethodType { get { return _MethodType; } set { _MethodType = value; } }
		public bool IsConstructor { get { return _MethodType == MethodTypeEnum.Constructor; } }
		/// <summary>
		/// Both the Destructor and the Finalizer kinds count as destructors.
		/// </summary>
		public bool IsDestructor { get { return _MethodType == MethodTypeEnum.Destructor || _MethodType == MethodTypeEnum.Finalizer; } }
		/// <summary>
		/// The initializer is mapped to the clone's own node, while the Lib, Alias and flag values
		/// are copied as they are.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Method method = source as Method;
			if (method == null)
				return;
			_MethodType = method._MethodType;
			_Lib = method._Lib;
			_Alias = method._Alias;
			_Flags = method._Flags;
			_IsMemberFunctionConst = method._IsMemberFunctionConst;
			_Initializer = MapClonedChild(method, method._Initializer);
		}
	}

	/// <summary>
	/// A variable, field or parameter.
	/// </summary>
	[Serializable]
	public abstract partial class BaseVariable : Member, IBaseVariable
	{
		protected BaseVariable()
		{
		}
		protected BaseVariable(string dataType, string name) : base(dataType, name)
		{
		}
		/// <summary>
		/// True by default and independent of IsImplicit, so marking a variable implicit does not
		/// clear HasType.
		/// </summary>
		bool _HasType = true;

		/// <summary>
		/// Whether the declaration writes its type; false for an implicitly typed variable.
		/// </summary>
		public bool HasType
		{
			get { return _HasType; }
			set { _HasType = value; }
		}
		/// <summary>
		/// Holds the Implicit and ReturnedValue bits that the two properties below read and write.
		/// </summary>
		LocalDeclarationFlags _LocalFlags;
		bool _IsTypeDef;
		bool _IsFixedSizeBuffer;
		bool _IsAspxTag;
		bool _IsRunAtServer;
		Expression _IterationExpression;
		LanguageElementCollection _ArrayNameModifiers;

		/// <summary>
		/// An implicitly typed local ("var x", Basic's inferred "Dim x = ...").
		/// </summary>
		public bool IsImplicit
		{
			get { return (_LocalFlags & LocalDeclarationFlags.Implicit) != 0; }
			// Sets or clears only the Implicit bit and leaves ReturnedValue as it is.
			set { _LocalFlags = value ? _LocalFlags | LocalDeclarationFlags.Implicit : _LocalFlags & ~LocalDeclarationFlags.Implicit; }
		}
		/// <summary>
		/// The variable that holds a Basic function's return value.
		/// </summary>
		public bool IsReturnedValue
		{
			get { return (_LocalFlags & LocalDeclarationFlags.ReturnedValue) != 0; }
			// Sets or clears only the ReturnedValue bit, leaving Implicit as it is.
			set { _LocalFlags = value ? _LocalFlags | LocalDeclarationFlags.ReturnedValue : _LocalFlags & ~LocalDeclarationFlags.ReturnedValue; }
		}
		/// <summary>
		/// A C++ "typedef".
		/// </summary>
		public bool IsTypeDef { get { return _IsTypeDef; } set { _IsTypeDef = value; } }
		/// <summary>
		/// A "fixed T x[n]" buffer in an unsafe struct.
		/// </summary>
		public bool IsFixedSizeBuffer { get { return _IsFixedSizeBuffer; } set { _IsFixedSizeBuffer = value; } }
		/// <summary>
		/// A field a page declares through a server tag, and whether the tag runs at the server.
		/// </summary>
		public bool IsAspxTag { get { return _IsAspxTag; } set { _IsAspxTag = value; } }
		/// <summary>
		/// Plain flag, independent of IsAspxTag.
		/// </summary>
		public bool IsRunAtServer { get { return _IsRunAtServer; } set { _IsRunAtServer = value; } }
		/// <summary>
		/// The collection a loop variable iterates (a foreach variable's is its loop's expression), or null.
		/// </summary>
		public Expression IterationExpression
		{
			// A stored expression always wins. With none stored, a variable whose direct parent is
			// a ForEach reports that loop's Expression; otherwise the result is null. So setting
			// this to null makes a foreach variable fall back to the loop's expression.
			get { return _IterationExpression != null || !(Parent is ForEach) ? _IterationExpression : ((ForEach)Parent).Expression; }
			set { SetDetail(ref _IterationExpression, value); }
		}
		/// <summary>
		/// The C++ "[n]" modifiers written on the name (detail nodes), or null.
		/// </summary>
		public LanguageElementCollection ArrayNameModifiers { get { return _ArrayNameModifiers; } }
		/// <summary>
		/// Null is ignored. The list is created on the first add, so ArrayNameModifiers stays null
		/// until then.
		/// </summary>
		public void AddArrayNameModifier(ArrayNameModifier modifier)
		{
			if (modifier == null)
				return;
			if (_ArrayNameModifiers == null)
				_ArrayNameModifiers = new LanguageElementCollection();
			_ArrayNameModifiers.Add(modifier);
			AddDetailNode(modifier);
		}
		/// <summary>
		/// Whether the variable is initialized by creating an object ("Dim x As New T"). Plain
		/// variables are not; InitializedVariable keeps it.
		/// </summary>
		public virtual bool IsObjectCreationInit { get { return false; } set { } }
		/// <summary>
		/// True only for Param instances, whatever their parent is.
		/// </summary>
		public bool IsParameter { get { return this is Param; } }
		/// <summary>
		/// A field must be neither local nor a parameter, and its direct parent must be a
		/// TypeDeclaration. A variable whose parent is some other node is not counted as a field,
		/// even inside a type.
		/// </summary>
		public bool IsField { get { return !IsLocal && !IsParameter && Parent is TypeDeclaration; } }
		/// <summary>
		/// The interface view returns the same qualifier node as the class property.
		/// </summary>
		IExpression IBaseVariable.NameQualifier { get { return NameQualifier; } }

		/// <summary>
		/// A replaced array modifier keeps its position in the list.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _IterationExpression)
				_IterationExpression = newNode as Expression;
			if (_ArrayNameModifiers != null && _ArrayNameModifiers.IndexOf(oldNode) >= 0)
				_ArrayNameModifiers[_ArrayNameModifiers.IndexOf(oldNode)] = newNode;
		}
		/// <summary>
		/// Copies all the flag fields. The iteration expression and the array modifiers are mapped
		/// to the clone's own nodes, and the modifiers go into a fresh list in source order.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			BaseVariable variable = source as BaseVariable;
			if (variable == null)
				return;
			_HasType = variable._HasType;
			_LocalFlags = variable._LocalFlags;
			_IsTypeDef = variable._IsTypeDef;
			_IsFixedSizeBuffer = variable._IsFixedSizeBuffer;
			_IsAspxTag = variable._IsAspxTag;
			_IsRunAtServer = variable._IsRunAtServer;
			_IterationExpression = MapClonedChild(variable, variable._IterationExpression);
			if (variable._ArrayNameModifiers != null)
			{
				_ArrayNameModifiers = new LanguageElementCollection();
				for (int i = 0; i < variable._ArrayNameModifiers.Count; i++)
					_ArrayNameModifiers.Add(MapClonedChild(variable, variable._ArrayNameModifiers[i]));
			}
		}
		/// <summary>
		/// Declared inside a method or accessor rather than in a type.
		/// </summary>
		public bool IsLocal
		{
			// Walks up the parents and stops at the nearest Method, Accessor or TypeDeclaration.
			// For example, a variable in a method of a class meets the method first and gives
			// true, while a field of a class meets the class first and gives false. Reaching the
			// root without a match also gives false.
			get
			{
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
				{
					if (parent is Method || parent is Accessor)
						return true;
					if (parent is TypeDeclaration)
						return false;
				}
				return false;
			}
		}
	}

	[Serializable]
	public partial class Variable : BaseVariable
	{
		/// <summary>
		/// Gives no name or type; both are left for the caller to set.
		/// </summary>
		public Variable()
		{
		}
		/// <summary>
		/// Passes the data type and name to Member, which builds the type reference from the type
		/// text.
		/// </summary>
		public Variable(string dataType, string name) : base(dataType, name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Variable; } }
	}

	/// <summary>
	/// A variable with an initial value (a detail node).
	/// </summary>
	[Serializable]
	public class InitializedValue : Variable
	{
		/// <summary>
		/// Holds the initial value; it is protected so that subclasses can read it directly.
		/// </summary>
		protected Expression _Expression;

		public InitializedValue()
		{
		}
		public InitializedValue(string dataType, string name) : base(dataType, name)
		{
		}
		/// <summary>
		/// Sets the expression through the property after the base constructors have set name and
		/// type, so it is recorded as a detail node.
		/// </summary>
		public InitializedValue(string dataType, string name, Expression expression) : base(dataType, name)
		{
			Expression = expression;
		}
		public Expression Expression
		{
			get { return _Expression; }
			set { SetDetail(ref _Expression, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Expression)
				_Expression = newNode as Expression;
		}
		/// <summary>
		/// Maps the initial value to the clone's own node after all base-level data is copied.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			InitializedValue value = source as InitializedValue;
			if (value != null)
				_Expression = MapClonedChild(value, value._Expression);
		}
	}

	[Serializable]
	public class Const : InitializedValue
	{
		public Const()
		{
		}
		public Const(string dataType, string name) : base(dataType, name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Const; } }
		/// <summary>
		/// Another name for Expression: reading and writing Value goes through the same SetDetail
		/// path.
		/// </summary>
		public Expression Value { get { return Expression; } set { Expression = value; } }
	}

	[Serializable]
	public class Param : BaseVariable, IParameterElement
	{
		/// <summary>
		/// Defaults to In, since In is the enum's 0 value.
		/// </summary>
		ArgumentDirection _Direction;
		Expression _DefaultValueExpression;

		public Param()
		{
		}
		/// <summary>
		/// Gives only a name, so MemberType is empty and there is no type reference.
		/// </summary>
		public Param(string name)
		{
			Name = name;
		}
		public Param(string parameterType, string name) : base(parameterType, name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Parameter; } }
		public ArgumentDirection Direction { get { return _Direction; } set { _Direction = value; } }
		/// <summary>
		/// Same as MemberType, so it shows the type reference's text whenever a reference is set.
		/// </summary>
		public string ParamType { get { return MemberType; } }
		public bool IsOutParam { get { return _Direction == ArgumentDirection.Out; } }
		public bool IsReferenceParam { get { return _Direction == ArgumentDirection.Ref; } }
		public bool IsParamArray { get { return _Direction == ArgumentDirection.ParamArray; } }
		/// <summary>
		/// Depends only on whether a default value expression is present.
		/// </summary>
		public bool IsOptional { get { return _DefaultValueExpression != null; } }
		/// <summary>
		/// Null when the parameter has no type reference.
		/// </summary>
		ITypeReferenceExpression IHasType.Type { get { return MemberTypeReference as ITypeReferenceExpression; } }
		/// <summary>
		/// A type that is not a TypeReferenceExpression clears the reference. MemberType then falls
		/// back to whatever text was last assigned through MemberType.
		/// </summary>
		void IParameterModifier.SetType(ITypeReferenceExpression type)
		{
			MemberTypeReference = type as TypeReferenceExpression;
		}
		/// <summary>
		/// The optional value of the parameter as an owned child; assigning null makes IsOptional
		/// false.
		/// </summary>
		public Expression DefaultValueExpression
		{
			get { return _DefaultValueExpression; }
			set { SetDetail(ref _DefaultValueExpression, value); }
		}
		/// <summary>
		/// Member and BaseVariable replacements run first; then the default value is checked.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _DefaultValueExpression)
				_DefaultValueExpression = newNode as Expression;
		}
		/// <summary>
		/// Copies the direction and maps the default value to the clone's own node.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Param param = source as Param;
			if (param == null)
				return;
			_Direction = param._Direction;
			_DefaultValueExpression = MapClonedChild(param, param._DefaultValueExpression);
		}
	}

	/// <summary>
	/// A property or event accessor; its statements are its nodes.
	/// </summary>
	[Serializable]
	public abstract class Accessor : Member
	{
	}

	[Serializable]
	public class Get : Accessor
	{
		/// <summary>
		/// The name is fixed at construction; the accessor's statements are added as its nodes.
		/// </summary>
		public Get()
		{
			Name = "get";
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PropertyAccessorGet; } }
	}

	[Serializable]
	public class Set : Accessor
	{
		/// <summary>
		/// The name is fixed at construction, just as for Get.
		/// </summary>
		public Set()
		{
			Name = "set";
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.PropertyAccessorSet; } }
	}

	/// <summary>
	/// A property; its accessors are its nodes.
	/// </summary>
	[Serializable]
	public class Property : MemberWithParameters
	{
		public Property()
		{
		}
		public Property(string propertyType, string name) : base(propertyType, name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Property; } }
		/// <summary>
		/// The first Get among the direct nodes, or null when there is none; each read scans the
		/// nodes again.
		/// </summary>
		public Get Getter { get { return FindNode<Get>(); } }
		public Set Setter { get { return FindNode<Set>(); } }
		/// <summary>
		/// Plain flag, copied in CloneDataFrom; nothing here checks it against the accessors'
		/// bodies.
		/// </summary>
		bool _IsAutoImplemented;

		/// <summary>
		/// "int P { get; set; }": the accessors have no bodies and the compiler keeps the value.
		/// </summary>
		public bool IsAutoImplemented { get { return _IsAutoImplemented; } set { _IsAutoImplemented = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is Property)
				_IsAutoImplemented = ((Property)source)._IsAutoImplemented;
		}
		/// <summary>
		/// True when the property has parameters, which means an indexer; this reads ParameterCount
		/// so it never creates the parameter list.
		/// </summary>
		public bool IsIndexed { get { return ParameterCount > 0; } }
		/// <summary>
		/// Linear scan over the direct nodes in order that returns the first match, so a second
		/// accessor of the same type is never returned.
		/// </summary>
		T FindNode<T>() where T : LanguageElement
		{
			for (int i = 0; i < NodeCount; i++)
				if (Nodes[i] is T)
					return (T)Nodes[i];
			return null;
		}
	}

	/// <summary>
	/// A namespace; its types and nested namespaces are its nodes.
	/// </summary>
	[Serializable]
	public class Namespace : CodeElement
	{
		public Namespace()
		{
		}
		public Namespace(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Namespace; } }
		/// <summary>
		/// The dotted name including the enclosing namespaces.
		/// </summary>
		public string FullName
		{
			get
			{
				// Recursive. For example, namespace C inside B inside A gives "A.B.C"; without an
				// enclosing namespace the result is just Name.
				Namespace outer = GetParent(LanguageElementType.Namespace) as Namespace;
				return outer == null ? Name : outer.FullName + "." + Name;
			}
		}
	}

	/// <summary>
	/// "using Name;" or, with an alias, "using Alias = Name;".
	/// </summary>
	[Serializable]
	public class NamespaceReference : CodeElement
	{
		string _AliasName;

		public NamespaceReference()
		{
		}
		public NamespaceReference(string name)
		{
			Name = name;
		}
		public NamespaceReference(string aliasName, string name) : this(name)
		{
			_AliasName = aliasName;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.NamespaceReference; } }
		/// <summary>
		/// A null or empty alias means a plain "using Name;".
		/// </summary>
		public bool IsAlias { get { return !String.IsNullOrEmpty(_AliasName); } }
		public string AliasName { get { return _AliasName; } set { _AliasName = value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is NamespaceReference)
				_AliasName = ((NamespaceReference)source)._AliasName;
		}
	}

	/// <summary>
	/// A type declaration; its members are its nodes, the ancestor references detail nodes.
	/// </summary>
	[Serializable]
	public abstract partial class TypeDeclaration : AccessSpecifiedElement
	{
		TypeReferenceExpression _PrimaryAncestorType;
		TypeReferenceExpressionCollection _SecondaryAncestorTypes;

		protected TypeDeclaration()
		{
		}
		protected TypeDeclaration(string name)
		{
			Name = name;
		}
		public TypeReferenceExpression PrimaryAncestorType
		{
			get { return _PrimaryAncestorType; }
			set { SetDetail(ref _PrimaryAncestorType, value); }
		}
		public TypeReferenceExpressionCollection SecondaryAncestorTypes
		{
			get
			{
				if (_SecondaryAncestorTypes == null)
					_SecondaryAncestorTypes = new TypeReferenceExpressionCollection();
				return _SecondaryAncestorTypes;
			}
		}
		/// <summary>
		/// Null is ignored. The type is added to the list and registered as a detail node; adding
		/// to SecondaryAncestorTypes directly skips that registration.
		/// </summary>
		public void AddSecondaryAncestorType(TypeReferenceExpression type)
		{
			if (type == null)
				return;
			SecondaryAncestorTypes.Add(type);
			AddDetailNode(type);
		}
		/// <summary>
		/// The dotted name including the enclosing namespaces and types.
		/// </summary>
		public string FullName
		{
			get
			{
				// The nearest enclosing namespace or class, struct, interface or module supplies
				// the prefix. For example, class Inner in class Outer in namespace N gives
				// "N.Outer.Inner". An enum is not in the list of types searched, so it never
				// supplies a prefix.
				LanguageElement outer = GetParent(LanguageElementType.Namespace, LanguageElementType.Class, LanguageElementType.Struct, LanguageElementType.Interface, LanguageElementType.Module);
				if (outer is Namespace)
					return ((Namespace)outer).FullName + "." + Name;
				if (outer is TypeDeclaration)
					return ((TypeDeclaration)outer).FullName + "." + Name;
				return Name;
			}
		}
		/// <summary>
		/// Only the primary ancestor is tracked here, after the AccessSpecifiedElement replacement.
		/// </summary>
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _PrimaryAncestorType)
				_PrimaryAncestorType = newNode as TypeReferenceExpression;
		}
		/// <summary>
		/// The secondary ancestors are rebuilt as a fresh list of mapped children in source order.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			TypeDeclaration type = source as TypeDeclaration;
			if (type == null)
				return;
			_PrimaryAncestorType = MapClonedChild(type, type._PrimaryAncestorType);
			if (type._SecondaryAncestorTypes != null)
			{
				_SecondaryAncestorTypes = new TypeReferenceExpressionCollection();
				for (int i = 0; i < type._SecondaryAncestorTypes.Count; i++)
					_SecondaryAncestorTypes.Add(MapClonedChild(type, type._SecondaryAncestorTypes[i]));
			}
		}
	}

	[Serializable]
	public class Class : TypeDeclaration
	{
		public Class()
		{
		}
		public Class(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Class; } }
	}

	[Serializable]
	public class Struct : TypeDeclaration
	{
		public Struct()
		{
		}
		public Struct(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Struct; } }
	}

	[Serializable]
	public class Interface : TypeDeclaration
	{
		public Interface()
		{
		}
		public Interface(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Interface; } }
	}

	[Serializable]
	public class Module : TypeDeclaration
	{
		public Module()
		{
		}
		public Module(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Module; } }
	}

	/// <summary>
	/// An enum; its elements are its nodes.
	/// </summary>
	[Serializable]
	public class Enumeration : TypeDeclaration
	{
		string _UnderlyingType = String.Empty;

		public Enumeration()
		{
		}
		public Enumeration(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Enum; } }
		/// <summary>
		/// Null is stored as empty, so the field is never null; empty means no underlying type was
		/// written.
		/// </summary>
		public string UnderlyingType { get { return _UnderlyingType; } set { _UnderlyingType = value == null ? String.Empty : value; } }
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is Enumeration)
				_UnderlyingType = ((Enumeration)source)._UnderlyingType;
		}
	}

	[Serializable]
	public class EnumElement : CodeElement
	{
		Expression _ValueExpression;

		public EnumElement()
		{
		}
		public EnumElement(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.EnumElement; } }
		/// <summary>
		/// The explicit "= value" of an enum member as an owned child, or null when none is
		/// written.
		/// </summary>
		public Expression ValueExpression
		{
			get { return _ValueExpression; }
			set { SetDetail(ref _ValueExpression, value); }
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			EnumElement element = source as EnumElement;
			if (element != null)
				_ValueExpression = MapClonedChild(element, element._ValueExpression);
		}
	}

	/// <summary>
	/// A delegate type: its return type and parameters as a member has them.
	/// </summary>
	[Serializable]
	public class DelegateDefinition : MemberWithParameters
	{
		public DelegateDefinition()
		{
		}
		public DelegateDefinition(string name)
		{
			Name = name;
		}
		public DelegateDefinition(string returnType, string name) : base(returnType, name)
		{
		}
		/// <summary>
		/// The method prototypes declared in the delegate's body (C++/CLI), in order.
		/// </summary>
		public IElementCollection DelegateMethods
		{
			// Builds a new collection on every read with only the MethodPrototype nodes, so adding
			// to or removing from the result does not change the delegate.
			get
			{
				IElementCollection result = new IElementCollection();
				for (int i = 0; i < NodeCount; i++)
					if (Nodes[i] is MethodPrototype)
						result.Add((IElement)Nodes[i]);
				return result;
			}
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Delegate; } }
	}

	/// <summary>
	/// An event; its accessors (add, remove, raise) are its nodes.
	/// </summary>
	[Serializable]
	public class Event : MemberWithParameters
	{
		public Event()
		{
		}
		public Event(string name)
		{
			Name = name;
		}
		public Event(string eventType, string name) : base(eventType, name)
		{
		}
		/// <summary>
		/// The event's initial value; it is owned like the other detail fields and tracked by
		/// ReplaceOwnedReference and CloneDataFrom below.
		/// </summary>
		Expression _Initializer;

		/// <summary>
		/// The accessors are the event's nodes.
		/// </summary>
		public EventAdd Adder { get { return FindAccessor<EventAdd>(); } }
		public EventRemove Remover { get { return FindAccessor<EventRemove>(); } }
		public EventRaise Raise { get { return FindAccessor<EventRaise>(); } }
		/// <summary>
		/// Returns the first direct node of the requested accessor type, or null; each property
		/// call scans again.
		/// </summary>
		T FindAccessor<T>() where T : LanguageElement
		{
			for (int i = 0; i < NodeCount; i++)
				if (Nodes[i] is T)
					return (T)Nodes[i];
			return null;
		}
		/// <summary>
		/// A field-like event's initial value (a detail node), or null.
		/// </summary>
		public Expression Initializer
		{
			get { return _Initializer; }
			set { SetDetail(ref _Initializer, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Initializer)
				_Initializer = newNode as Expression;
		}
		/// <summary>
		/// The initial value is mapped to the clone's own node; parameters and the type are handled
		/// by the base levels.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is Event)
				_Initializer = MapClonedChild((Event)source, ((Event)source)._Initializer);
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Event; } }
	}
}
