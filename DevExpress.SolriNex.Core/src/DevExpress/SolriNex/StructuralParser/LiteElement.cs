/*
 * Serves as the base of the lightweight element tree: each element stores only a parent reference,
 * and subclasses produce child lists on demand through Accept (for Children) or GetAllChildren
 * (for AllChildren). Upward queries such as ParentType, Project, FullName and InReferencedAssembly
 * walk the parent chain, while sibling lookups re-enumerate the parent's children. Cloning uses
 * two steps: a subclass Clone creates an empty instance and calls CloneDataFrom, which each level
 * overrides to copy its own fields after calling its base. Interface members are forwarded
 * explicitly to the virtual or abstract members here.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using DevExpress.SolriNex.Common;
using DevExpress.ZenmeRix.Utilities;

namespace DevExpress.SolriNex.StructuralParser
{
	[Serializable()]
	internal abstract class LiteElement : IElement, ICloneable, IElementModifier
	{
		/// <summary>
		/// This is set only through SetParent, which container subclasses call when children are
		/// assigned. Every upward walk here relies on it.
		/// </summary>
		private IElement _Parent;

		public LiteElement()
		{
		}

		#region Protected methods
		protected abstract void Accept(IElementVisitor visitor);
		protected abstract IEnumerable<IElement> GetAllChildren();
		#endregion
		#region ICloneable Members
		object ICloneable.Clone()
		{
			return Clone();
		}
		IElement IElement.Clone()
		{
			return Clone();
		}
		IElement IElement.Clone(ElementCloneOptions options)
		{
			return Clone(options);
		}
		#endregion
		#region IElement Members
		void IElement.Accept(IElementVisitor visitor)
		{
			Accept(visitor);
		}
		IElement IElement.GetDeclaration()
		{
			return LiteModelUtils.GetDeclaration(this);
		}
		IElement IElement.GetDeclaration(bool restore)
		{
			return LiteModelUtils.GetDeclaration(this, restore);
		}
		/// <summary>
		/// Elements with an assembly-model ancestor are built by ElementConverter; all others are
		/// restored through LanguageElementRestorer.
		/// </summary>
		LanguageElement IElement.ToLanguageElement()
		{
			if (InReferencedAssembly)
				return ElementConverter.Build(this);
			else
				return LanguageElementRestorer.ConvertToLanguageElement(this);
		}
		IElementCollection IElement.FindAllReferences()
		{
			return LiteModelUtils.FindAllReferences(this);
		}
		IElementCollection IElement.FindAllReferences(IElement scope)
		{
			return LiteModelUtils.FindAllReferences(scope, this);
		}
		public abstract void ReplaceChild(LiteElement oldElement, LiteElement newElement);

		public abstract void AddLocation(SourceFile file, TextRange range, TextRange nameRange);
		public abstract void RemoveLocation(SourceFile file);
		public abstract void RemoveLocationAt(int index);
		#endregion
		/// <summary>
		/// Scans the parent's AllChildren and returns the element seen just before this one. It
		/// returns null when this is first, has no parent, or is not found among the children.
		/// </summary>
		private IElement GetPreviousSibling()
		{
			// COMMENT: Rather slow, but we don't want to keep a connected list.
			IElement parent = Parent;
			if (parent == null)
				return null;
			IEnumerable<IElement> children = parent.AllChildren;
			if (children == null)
				return null;
			IElement lastSibling = null;
			foreach (IElement sibling in children)
			{
				if (sibling == this)
					return lastSibling;
				lastSibling = sibling;
			}
			return null;
		}
		private IElement GetNextSibling()
		{
			// COMMENT: Rather slow, but we don't want to keep a connected list.
			IElement parent = Parent;
			if (parent == null)
				return null;
			IEnumerable<IElement> children = parent.AllChildren;
			if (children == null)
				return null;
			// Holds the previously seen child, so the loop returns the element that follows this
			// one. If this is last, the loop ends and null is returned.
			IElement currentSibling = null;
			foreach (IElement sibling in children)
			{
				if (currentSibling == this)
					return sibling;
				currentSibling = sibling;
			}
			return null;
		}
		public abstract ISourceFile FirstFile { get; }
		public abstract TextRange FirstRange { get; }
		public abstract TextRange FirstNameRange { get; }
		public abstract LanguageElementType ElementType { get; }
		public abstract int ImageIndex { get; }
		
		protected virtual void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void SetFakeFlag(bool isFakeNode)
		{
		}
		protected virtual string GetSignaturePart()
		{
			return LiteModelUtils.GetSignaturePart(this);
		}
		/// <summary>
		/// Re-parents each LiteElement in the list to this element and skips entries of other
		/// types.
		/// </summary>
		protected void SetParent(NodeList list)
		{
			if (list == null)
				return;
			int nodeCount = list.Count;
			for (int i = 0; i < nodeCount; i++)
			{
				LiteElement child = list[i] as LiteElement;
				if (child != null)
					child.SetParent(this);
			}
		}
		/// <summary>
		/// Uses the parent's Children collection, which is built through Accept, so step -1 gives
		/// the previous sibling and 1 the next. For example, with three children and this at index
		/// 2, step 1 gives 3, which is not below Count, so null is returned.
		/// </summary>
		protected IElement GetSibling(int step)
		{
			IElement parent = Parent;
			if (parent == null)
				return null;
			IElementCollection siblings = parent.Children;
			if (siblings == null)
				return null;
			int currentIndex = siblings.IndexOf(this);
			if (currentIndex < 0)
				return null;
			int neededIndex = currentIndex + step;
			if (neededIndex < 0 || neededIndex >= siblings.Count)
				return null;
			return siblings[neededIndex];
		}
		public virtual void AddChild(LiteElement element)
		{
			if (element == null)
				return;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual LiteElement Clone()
		{
			return Clone(ElementCloneOptions.Default);
		}
		/// <summary>
		/// Returns null here. Subclasses that support cloning override this to create their own
		/// empty instance and fill it through CloneDataFrom.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual LiteElement Clone(ElementCloneOptions options)
		{
			return null;
		}
		public virtual string Name { get { return string.Empty; } set {} }
		public IElement Parent { get { return _Parent; } }
		public void SetParent(IElement parent) { _Parent = parent; }
		/// <summary>
		/// Checks ancestors only, starting at Parent and never at this element. It returns the
		/// nearest one whose type equals type or any entry of types.
		/// </summary>
		public IElement GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			for (IElement parent = Parent; parent != null; parent = parent.Parent)
			{
				if (parent.ElementType == type)
					return parent;
				for (int i = 0, n = types.Length; i < n; i++)
					if (parent.ElementType == types[i])
						return parent;
			}
			return null;
		}
		/// <summary>
		/// Searches depth-first: each child is checked by Name, then its whole subtree is searched
		/// before moving to the next child, so the first match in that order wins.
		/// </summary>
		public IElement FindChildByName(string name)
		{
			for (int i = 0; i < Children.Count; i++)
			{
				IElement child = Children[i];
				if (child.Name == name)
					return child;
				IElement grandChild = child.FindChildByName(name);
				if (grandChild != null)
					return grandChild;
			}
			return null;
		}
		public bool IsParentedBy(IElement element)
		{
			for (IElement parent = Parent; parent != null; parent = parent.Parent)
				if (parent == element)
					return true;
			return false;
		}

		/// <summary>
		/// Walks up to the nearest ancestor that implements IAssemblyModel. When there is none, the
		/// loop ends with null, which makes InReferencedAssembly false.
		/// </summary>
		public IAssemblyModel GetAssemblyModel()
		{
			IElement parent = Parent;
			while (parent != null)
			{
				if (parent is IAssemblyModel)
					break;
				parent = parent.Parent;
			}
			return parent as IAssemblyModel;
		}

		public ITypeElement ParentType { get { return GetParent(LanguageElementType.Class, LanguageElementType.ManagedClass, LanguageElementType.ValueClass, LanguageElementType.InterfaceClass, LanguageElementType.Struct, LanguageElementType.ManagedStruct, LanguageElementType.ValueStruct, LanguageElementType.Interface, LanguageElementType.Delegate, LanguageElementType.Module, LanguageElementType.Enum, LanguageElementType.Union) as ITypeElement; } }
		public IEventElement ParentEvent { get { return GetParent(LanguageElementType.Event) as IEventElement; } }
		public IMemberElement ParentMember { get { return GetParent(LanguageElementType.Method, LanguageElementType.Property, LanguageElementType.Event) as IMemberElement; } }
		public IMethodElement ParentMethod { get { return GetParent(LanguageElementType.Method) as IMethodElement; } }
		public IPropertyElement ParentProperty { get { return GetParent(LanguageElementType.Property) as IPropertyElement; } }
		public INamespaceElement ParentNamespace { get { return GetParent(LanguageElementType.Namespace) as INamespaceElement; } }
		public IElement ParentMethodOrAccessor
		{
			get
			{
				// Unlike the other Parent properties, this one can return the element itself when
				// it is a method or an accessor.
				if
				(
					(ElementType == LanguageElementType.Method)
					|| (ElementType == LanguageElementType.PropertyAccessorGet)
					|| (ElementType == LanguageElementType.PropertyAccessorSet)
					|| (ElementType == LanguageElementType.EventAdd)
					|| (ElementType == LanguageElementType.EventRemove)
					|| (ElementType == LanguageElementType.EventRaise)
				)
					return this;
				// Otherwise the nearest enclosing method or accessor is returned.
				return GetParent(LanguageElementType.Method, LanguageElementType.PropertyAccessorGet, LanguageElementType.PropertyAccessorSet, LanguageElementType.EventAdd, LanguageElementType.EventRemove, LanguageElementType.EventRaise);
			}
		}
		public IElement ParentMethodOrPropertyOrEvent
		{
			get
			{
				// Checks in a fixed priority rather than nearest first: a method anywhere above
				// wins over a closer property, and a property wins over a closer event.
				IElement parent = ParentMethod;
				if (parent != null)
					return parent;
				parent = ParentProperty;
				if (parent != null)
					return parent;
				return ParentEvent;
			}
		}
		public IProjectElement Project
		{
			get
			{
				// A project ancestor comes first. Otherwise the project is taken from an enclosing
				// source file, and null is returned when neither exists.
				IProjectElement project = GetParent(LanguageElementType.ProjectElement) as IProjectElement;
				if (project != null)
					return project;
				ISourceFile sourceFile = GetParent(LanguageElementType.SourceFile) as ISourceFile;
				if (sourceFile != null)
					return sourceFile.Project;
				return null;
			}
		}
		public ISolutionElement Solution
		{
			get
			{
				IProjectElement project = Project;
				if (project == null)
					return null;
				return project.Solution;
			}
		}
		public IAssemblyModel AssemblyModel
		{
			get { return GetAssemblyModel(); }
		}
		public IElementCollection Children
		{
			get
			{
				// Builds a new collection on each access by letting the subclass visit its
				// children.
				ElementCollectorVisitor collector = new ElementCollectorVisitor();
				Accept(collector);
				return collector.Collection;
			}
		}
		public IEnumerable<IElement> AllChildren
		{
			get { return GetAllChildren(); }
		}
		public virtual IElementCollection CodeChildren
		{
			get { return EmptyLiteElements.EmptyIElementCollection; }
		}
		public virtual ISourceFileCollection Files { get { return null; } }
		public virtual ITextRangeCollection Ranges { get { return null; } }
		public virtual ITextRangeCollection NameRanges { get { return null; } }
		public string FullName
		{
			get
			{
				// Joins the parent's FullName and this signature with a dot, but project and
				// source file parents add nothing. For example, parent "Ns.C" and signature "M"
				// give "Ns.C.M", while an expression with an empty signature gives "Ns.C - "
				// followed by its ToString text.
				string mySignature = GetSignaturePart();
				if (Parent == null)
					return mySignature;
				string parentSignature = null;
				if (Parent != null && !(Parent is IProjectElement) && !(Parent is ISourceFile))
					parentSignature = Parent.FullName;
				if (parentSignature == null || parentSignature.Length == 0)
					return mySignature;
				if ((this is IExpression) && String.IsNullOrEmpty(mySignature))
					return parentSignature + " - " + ToString();

				return parentSignature + "." + mySignature;
			}
		}
		public string RootNamespaceFullName
		{
			get
			{
				// With root namespace "App", a full name "Ns.C" becomes "App.Ns.C" and an empty
				// one becomes "App". Without a project, the full name is returned unchanged.
				string fullName = FullName;
				IProjectElement project = Project;
				if (project == null)
					return fullName;
				if (project.HasRootNamespace)
				{
					if (fullName == null || fullName.Length == 0)
						fullName = project.RootNamespace;
					else
						fullName = string.Format("{0}.{1}", project.RootNamespace, fullName);
				}
				return fullName;
			}
		}
		public virtual IElement NextSibling
		{
			get { return GetNextSibling(); }
		}
		public virtual IElement PreviousSibling
		{
			get { return GetPreviousSibling(); }
		}
		public bool InReferencedAssembly
		{
			get { return (AssemblyModel != null); }
		}
		public bool IsMember
		{
			// Member elements that are also type elements are excluded.
			get { return (this is IMemberElement) && !(this is ITypeElement); }
		}
		public bool IsNestedType
		{
			get { return (this is ITypeElement) && (ParentType != null); }
		}

		#region IElementModifier Members
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual bool IsFakeNode
		{
			get { return false; }
		}

		void IElementModifier.ReplaceChild(IElement oldNode, IElement newNode)
		{
			// Both arguments are cast, so arguments that are not a LiteElement reach the
			// overriding ReplaceChild as null.
			ReplaceChild(oldNode as LiteElement, newNode as LiteElement);
		}
		#endregion
	}
}
