using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Root of every element. Clone makes an object of the same type (through its parameterless
	/// constructor) and fills it with CloneDataFrom, which each subclass extends for its own data.
	/// </summary>
	[Serializable]
	public abstract class BaseElement : ICloneable
	{
		public virtual BaseElement Clone(ElementCloneOptions options)
		{
			BaseElement clone = (BaseElement)Activator.CreateInstance(GetType(), true);
			clone.CloneDataFrom(this, options);
			return clone;
		}
		public BaseElement Clone()
		{
			return Clone(ElementCloneOptions.Default);
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
		protected virtual void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
		}
	}

	/// <summary>
	/// A node of the full element tree: a name, a range and a name range, a parent, and two child
	/// lists: Nodes (the body) and DetailNodes (headers such as attributes, parameters,
	/// conditions). Children that a subclass names in a property (SetDetail, SetNode) are held in
	/// these lists too, so a clone copies them with the lists and maps the properties across.
	/// </summary>
	[Serializable]
	public abstract partial class LanguageElement : BaseElement, IElement
	{
		protected string _Name = String.Empty;
		SourceRange _Range = SourceRange.Empty;
		SourceRange _NameRange = SourceRange.Empty;
		NodeList _Nodes;
		NodeList _DetailNodes;
		LanguageElement _Parent;
		bool _IsFakeNode;

		protected LanguageElement()
		{
		}

		public virtual string Name
		{
			get { return _Name; }
			set { _Name = value == null ? String.Empty : value; }
		}
		/// <summary>
		/// The element's own instance, so a binding made through it moves the element's range.
		/// </summary>
		public virtual SourceRange Range
		{
			get { return _Range; }
		}
		public virtual SourceRange NameRange
		{
			get { return _NameRange; }
			set { _NameRange = value == null ? SourceRange.Empty : value; }
		}
		public virtual LanguageElementType ElementType
		{
			get { return LanguageElementType.Unknown; }
		}
		public virtual bool IsFakeNode
		{
			get { return _IsFakeNode; }
		}
		public void SetFakeFlag(bool isFakeNode)
		{
			_IsFakeNode = isFakeNode;
		}
		public LanguageElement Parent
		{
			get { return _Parent; }
		}
		public NodeList Nodes
		{
			get
			{
				if (_Nodes == null)
					_Nodes = new NodeList();
				return _Nodes;
			}
		}
		public NodeList DetailNodes
		{
			get
			{
				if (_DetailNodes == null)
					_DetailNodes = new NodeList();
				return _DetailNodes;
			}
		}
		public int NodeCount { get { return _Nodes == null ? 0 : _Nodes.Count; } }
		public int DetailNodeCount { get { return _DetailNodes == null ? 0 : _DetailNodes.Count; } }
		public SourceFile FileNode
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element._Parent)
					if (element is SourceFile)
						return (SourceFile)element;
				return null;
			}
		}
		public SourcePoint StartOffsetPoint { get { return _Range.Start; } }

		public void SetRange(SourceRange range)
		{
			_Range = range == null ? SourceRange.Empty : range;
		}
		public virtual void SetParent(LanguageElement parent)
		{
			_Parent = parent;
		}

		#region Parsing
		/// <summary>
		/// Reads the element from the queued tokens. The base marks the element's start at the
		/// current token (when it has none yet) and takes no token.
		/// </summary>
		public virtual void Parse(ParseData data)
		{
			if (data == null || data.CurrentToken == null)
				return;
			if (_Range.Start.IsEmpty)
				SetStart(data.CurrentToken);
		}
		/// <summary>
		/// Whether this element, once parsed, ends the element before it.
		/// </summary>
		public virtual bool CompletesPrevious
		{
			get { return false; }
		}
		/// <summary>
		/// Whether the element, once parsed, becomes the context later elements go under (a
		/// directive that opens a block, for example).
		/// </summary>
		protected virtual bool IsNewContext
		{
			get { return false; }
		}
		/// <summary>
		/// Moves the element's end to the end of token, as parsing goes on.
		/// </summary>
		protected void MarkEndPosition(ParseData data, Token token)
		{
			SetEnd(token);
		}
		/// <summary>
		/// This element's own share of the maintenance complexity of the code it is in.
		/// </summary>
		protected virtual int ThisMaintenanceComplexity
		{
			get { return 0; }
		}
		/// <summary>
		/// The maintenance complexity of this element and everything below it.
		/// </summary>
		public int MaintenanceComplexity
		{
			get
			{
				int result = ThisMaintenanceComplexity;
				foreach (LanguageElement element in Descendants)
					result += element.ThisMaintenanceComplexity;
				return result;
			}
		}
		public virtual int GetImageIndex()
		{
			return -1;
		}
		public void SetStart(Token token)
		{
			if (token != null)
				SetStart(token.Range.Start);
		}
		public void SetStart(SourcePoint start)
		{
			_Range.Start = start;
		}
		public void SetStart(SourceRange range)
		{
			if (range != null)
				SetStart(range.Start);
		}
		public void SetEnd(SourceRange range)
		{
			if (range != null)
				SetEnd(range.End);
		}
		public void SetEnd(Token token)
		{
			if (token != null)
				SetEnd(token.Range.End);
		}
		public void SetEnd(SourcePoint end)
		{
			_Range.End = end;
		}
		#endregion

		#region Children
		public void AddNode(LanguageElement node)
		{
			if (node == null)
				return;
			Nodes.Add(node);
			node.SetParent(this);
		}
		public void AddNodes(ICollection nodes)
		{
			if (nodes == null)
				return;
			foreach (object node in nodes)
				AddNode(node as LanguageElement);
		}
		public void InsertNode(int index, LanguageElement node)
		{
			if (node == null)
				return;
			Nodes.Insert(index, node);
			node.SetParent(this);
		}
		public void RemoveNode(LanguageElement node)
		{
			if (node == null || _Nodes == null)
				return;
			_Nodes.Remove(node);
			if (node._Parent == this)
				node._Parent = null;
		}
		public void AddDetailNode(LanguageElement node)
		{
			if (node == null)
				return;
			DetailNodes.Add(node);
			node.SetParent(this);
		}
		public void InsertDetailNode(int index, LanguageElement node)
		{
			if (node == null)
				return;
			DetailNodes.Insert(index, node);
			node.SetParent(this);
		}
		public bool IsDetailNode { get { return _Parent != null && _Parent._DetailNodes != null && _Parent._DetailNodes.Contains(this); } }
		/// <summary>
		/// Puts the elements in oldNode's place among the detail nodes.
		/// </summary>
		public bool ReplaceDetailNode(LanguageElement oldNode, LanguageElementCollection newNodes)
		{
			int index = _DetailNodes == null || oldNode == null ? -1 : _DetailNodes.IndexOf(oldNode);
			if (index < 0)
				return false;
			_DetailNodes.RemoveAt(index);
			if (newNodes != null)
				for (int i = newNodes.Count - 1; i >= 0; i--)
					InsertDetailNode(index, newNodes[i]);
			if (oldNode._Parent == this)
				oldNode._Parent = null;
			ReplaceOwnedReference(oldNode, null);
			return true;
		}
		public void RemoveDetailNode(LanguageElement node)
		{
			if (node == null || _DetailNodes == null)
				return;
			_DetailNodes.Remove(node);
			if (node._Parent == this)
				node._Parent = null;
		}
		/// <summary>
		/// Puts newNode in oldNode's place among the nodes. Returns false when oldNode is not one
		/// of them.
		/// </summary>
		public bool ReplaceNode(LanguageElement oldNode, LanguageElement newNode)
		{
			return Replace(_Nodes, oldNode, newNode);
		}
		public bool ReplaceDetailNode(LanguageElement oldNode, LanguageElement newNode)
		{
			return Replace(_DetailNodes, oldNode, newNode);
		}
		bool Replace(NodeList list, LanguageElement oldNode, LanguageElement newNode)
		{
			if (list == null || oldNode == null)
				return false;
			int index = list.IndexOf(oldNode);
			if (index < 0)
				return false;
			if (newNode == null)
				list.RemoveAt(index);
			else
			{
				list[index] = newNode;
				newNode.SetParent(this);
			}
			if (oldNode._Parent == this)
				oldNode._Parent = null;
			ReplaceOwnedReference(oldNode, newNode);
			return true;
		}
		/// <summary>
		/// Lets a subclass move a property that named oldNode on to newNode.
		/// </summary>
		protected virtual void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
		}
		/// <summary>
		/// Sets a child held in a property: the old one leaves the detail nodes, the new one joins
		/// them.
		/// </summary>
		protected void SetDetail<T>(ref T field, T value) where T : LanguageElement
		{
			if (field == value)
				return;
			if (field != null)
				RemoveDetailNode(field);
			field = value;
			if (value != null)
				AddDetailNode(value);
		}
		/// <summary>
		/// In a clone being filled from source: the copy of sourceChild among this element's
		/// children (null when sourceChild is null).
		/// </summary>
		protected ExpressionCollection MapClonedList(LanguageElement source, ExpressionCollection sourceList)
		{
			if (sourceList == null)
				return null;
			ExpressionCollection result = new ExpressionCollection();
			for (int i = 0; i < sourceList.Count; i++)
			{
				Expression child = MapClonedChild(source, sourceList[i]);
				if (child != null)
					result.Add(child);
			}
			return result;
		}
		protected T MapClonedChild<T>(LanguageElement source, T sourceChild) where T : LanguageElement
		{
			if (sourceChild == null || source == null)
				return null;
			int index = source._DetailNodes == null ? -1 : source._DetailNodes.IndexOf(sourceChild);
			if (index >= 0 && _DetailNodes != null && index < _DetailNodes.Count)
				return _DetailNodes[index] as T;
			index = source._Nodes == null ? -1 : source._Nodes.IndexOf(sourceChild);
			if (index >= 0 && _Nodes != null && index < _Nodes.Count)
				return _Nodes[index] as T;
			return null;
		}
		#endregion

		#region Walking
		public LanguageElement GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
			{
				if (parent.ElementType == type)
					return parent;
				for (int i = 0; i < types.Length; i++)
					if (parent.ElementType == types[i])
						return parent;
			}
			return null;
		}
		public bool IsParentedBy(LanguageElement element)
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (parent == element)
					return true;
			return false;
		}
		public LanguageElement FindChildByName(string name)
		{
			foreach (LanguageElement child in Descendants)
				if (child.Name == name)
					return child;
			return null;
		}
		/// <summary>
		/// Every element below this one, depth first: each element's detail nodes, then its nodes.
		/// </summary>
		public IEnumerable<LanguageElement> Descendants
		{
			get
			{
				Stack<LanguageElement> pending = new Stack<LanguageElement>();
				PushChildren(pending, this);
				while (pending.Count > 0)
				{
					LanguageElement element = pending.Pop();
					yield return element;
					PushChildren(pending, element);
				}
			}
		}
		static void PushChildren(Stack<LanguageElement> pending, LanguageElement element)
		{
			for (int i = element.NodeCount - 1; i >= 0; i--)
				if (element._Nodes[i] is LanguageElement)
					pending.Push((LanguageElement)element._Nodes[i]);
			for (int i = element.DetailNodeCount - 1; i >= 0; i--)
				if (element._DetailNodes[i] is LanguageElement)
					pending.Push((LanguageElement)element._DetailNodes[i]);
		}
		#endregion

		/// <summary>
		/// Copies the name, the ranges (as new instances) and the fake flag, and deep copies both
		/// child lists; the copied children are parented to this element.
		/// </summary>
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			LanguageElement element = source as LanguageElement;
			if (element == null)
				return;
			_Name = element._Name;
			_Range = element._Range.Clone();
			_NameRange = element._NameRange.Clone();
			_IsFakeNode = element._IsFakeNode;
			_Nodes = element._Nodes == null ? null : element._Nodes.DeepClone(options);
			_DetailNodes = element._DetailNodes == null ? null : element._DetailNodes.DeepClone(options);
			SetParentOf(_Nodes);
			SetParentOf(_DetailNodes);
		}
		void SetParentOf(NodeList list)
		{
			if (list == null)
				return;
			for (int i = 0; i < list.Count; i++)
			{
				LanguageElement child = list[i] as LanguageElement;
				if (child != null)
					child._Parent = this;
			}
		}
		public override string ToString()
		{
			return Name;
		}

		#region IElement
		/// <summary>
		/// The names of the enclosing namespaces, types and members and this element's, joined by
		/// dots ("N.C.M"). Files and projects add nothing.
		/// </summary>
		public virtual string FullName
		{
			get
			{
				string parentName = null;
				for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
					if (parent is Namespace || parent is TypeDeclaration || parent is Member)
					{
						parentName = parent.FullName;
						break;
					}
				if (String.IsNullOrEmpty(parentName))
					return Name;
				return parentName + "." + Name;
			}
		}
		public string RootNamespaceFullName
		{
			get
			{
				IProjectElement project = Project;
				if (project == null || !project.HasRootNamespace)
					return FullName;
				string fullName = FullName;
				return String.IsNullOrEmpty(fullName) ? project.RootNamespace : project.RootNamespace + "." + fullName;
			}
		}
		public virtual ProjectElement Project
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element._Parent)
				{
					if (element is ProjectElement)
						return (ProjectElement)element;
					if (element != this && element is VisualStudioDocument)
						return element.Project;
				}
				return null;
			}
		}
		IProjectElement IElement.Project
		{
			get { return Project; }
		}
		public IAssemblyModel AssemblyModel
		{
			get
			{
				for (LanguageElement element = _Parent; element != null; element = element._Parent)
					if (element is IAssemblyModel)
						return (IAssemblyModel)element;
				return null;
			}
		}
		public bool InReferencedAssembly { get { return AssemblyModel != null; } }
		/// <summary>
		/// Detail nodes first, then nodes, as the lite model lists its children.
		/// </summary>
		public IEnumerable<IElement> AllChildren
		{
			get
			{
				for (int i = 0; i < DetailNodeCount; i++)
					if (_DetailNodes[i] is IElement)
						yield return (IElement)_DetailNodes[i];
				for (int i = 0; i < NodeCount; i++)
					if (_Nodes[i] is IElement)
						yield return (IElement)_Nodes[i];
			}
		}
		public IElementCollection Children
		{
			get
			{
				IElementCollection result = new IElementCollection();
				foreach (IElement child in AllChildren)
					result.Add(child);
				return result;
			}
		}
		void IElement.Accept(IElementVisitor visitor)
		{
			if (visitor == null)
				return;
			foreach (IElement child in AllChildren)
				visitor.Visit(child);
		}
		IElement IElement.Clone()
		{
			return (IElement)Clone();
		}
		IElement IElement.Clone(ElementCloneOptions options)
		{
			return (IElement)Clone(options);
		}
		IElement IElement.GetParent(LanguageElementType type, params LanguageElementType[] types)
		{
			return GetParent(type, types);
		}
		IElement IElement.FindChildByName(string name)
		{
			return FindChildByName(name);
		}
		bool IElement.IsParentedBy(IElement element)
		{
			return IsParentedBy(element as LanguageElement);
		}
		IElement IElement.Parent { get { return _Parent; } }
		LanguageElement IElement.ToLanguageElement()
		{
			return this;
		}
		/// <summary>
		/// The declaration the source model finds for this element; null with no model loaded.
		/// </summary>
		public IElement GetDeclaration()
		{
			return ParserServices.HasSourceModelService ? ParserServices.SourceModelService.GetDeclaration(this) : null;
		}
		public IElement GetDeclaration(bool restore)
		{
			return ParserServices.HasSourceModelService ? ParserServices.SourceModelService.GetDeclaration(this, restore) : null;
		}
		/// <summary>
		/// The references the refactoring service finds in the active solution; an expression
		/// stands for its declaration.
		/// </summary>
		public IElementCollection FindAllReferences()
		{
			if (!ParserServices.HasSourceModelService || !ParserServices.HasRefactoringService)
				return new IElementCollection();
			IElement target = this is Expression ? GetDeclaration() : this;
			return ParserServices.RefactoringService.FindAllReferences(ParserServices.SourceModelService.ActiveSolution, target);
		}
		public IElementCollection FindAllReferences(IElement scope)
		{
			if (!ParserServices.HasRefactoringService)
				return new IElementCollection();
			IElement target = this is Expression ? GetDeclaration() : this;
			return ParserServices.RefactoringService.FindAllReferences(scope, target);
		}
		public ISourceFileCollection Files
		{
			get
			{
				LiteSourceFileCollection files = new LiteSourceFileCollection();
				SourceFile file = FileNode;
				if (file != null)
					files.Add(file);
				return files;
			}
		}
		public ISourceFile FirstFile { get { return FileNode; } }
		public TextRange FirstRange { get { return (TextRange)Range; } }
		public TextRange FirstNameRange { get { return (TextRange)NameRange; } }
		public ITextRangeCollection Ranges
		{
			get
			{
				TextRangeCollection ranges = new TextRangeCollection();
				ranges.Add((TextRange)Range);
				return ranges;
			}
		}
		public ITextRangeCollection NameRanges
		{
			get
			{
				TextRangeCollection ranges = new TextRangeCollection();
				ranges.Add((TextRange)NameRange);
				return ranges;
			}
		}
		public ITypeElement ParentType { get { return FindParent<ITypeElement>(); } }
		public IEventElement ParentEvent { get { return FindParent<IEventElement>(); } }
		public IMemberElement ParentMember { get { return FindParent<IMemberElement>(); } }
		public IMethodElement ParentMethod { get { return FindParent<IMethodElement>(); } }
		public IPropertyElement ParentProperty { get { return FindParent<IPropertyElement>(); } }
		public INamespaceElement ParentNamespace { get { return FindParent<INamespaceElement>(); } }
		public IElement ParentMethodOrAccessor
		{
			get
			{
				for (LanguageElement element = this; element != null; element = element._Parent)
					if (element is Method || element is Accessor)
						return element;
				return null;
			}
		}
		T FindParent<T>() where T : class
		{
			for (LanguageElement parent = _Parent; parent != null; parent = parent._Parent)
				if (parent is T)
					return (T)(object)parent;
			return null;
		}
		#endregion
		/// <summary>The node after this one in its parent's nodes (or detail nodes); null when last.</summary>
		public LanguageElement NextSibling
		{
			get
			{
				if (_Parent == null)
					return null;
				NodeList list = _Parent.Nodes.Contains(this) ? _Parent.Nodes : _Parent.DetailNodes;
				int index = list.IndexOf(this);
				return index < 0 || index + 1 >= list.Count ? null : list[index + 1] as LanguageElement;
			}
		}
		public int StartLine { get { return Range.Start.Line; } }
		public int StartOffset { get { return Range.Start.Offset; } }
		public int EndLine { get { return Range.End.Line; } }
		public int EndOffset { get { return Range.End.Offset; } }
	}
}
