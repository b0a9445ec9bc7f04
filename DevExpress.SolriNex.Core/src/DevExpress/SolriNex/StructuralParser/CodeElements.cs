using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// An element of code (as opposed to markup or a file). Its attributes stand both in
	/// Attributes and among its detail nodes.
	/// </summary>
	[Serializable]
	public abstract class CodeElement : LanguageElement
	{
		AttributeCollection _Attributes;

		public AttributeCollection Attributes
		{
			get
			{
				if (_Attributes == null)
					_Attributes = new AttributeCollection();
				return _Attributes;
			}
		}
		public int AttributeCount { get { return _Attributes == null ? 0 : _Attributes.Count; } }

		public void AddAttribute(Attribute attribute)
		{
			if (attribute == null)
				return;
			Attributes.Add(attribute);
			AddDetailNode(attribute);
		}
		public void RemoveAttribute(Attribute attribute)
		{
			if (attribute == null || _Attributes == null)
				return;
			_Attributes.Remove(attribute);
			RemoveDetailNode(attribute);
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			Attribute oldAttribute = oldNode as Attribute;
			if (oldAttribute == null || _Attributes == null)
				return;
			int index = _Attributes.IndexOf(oldAttribute);
			if (index < 0)
				return;
			if (newNode is Attribute)
				_Attributes[index] = (Attribute)newNode;
			else
				_Attributes.RemoveAt(index);
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			CodeElement element = source as CodeElement;
			if (element == null || element._Attributes == null)
				return;
			_Attributes = new AttributeCollection();
			for (int i = 0; i < element._Attributes.Count; i++)
			{
				Attribute attribute = MapClonedChild(element, element._Attributes[i]);
				if (attribute != null)
					_Attributes.Add(attribute);
			}
		}
	}

	/// <summary>
	/// An attribute applied to a code element: [Name(arguments)].
	/// </summary>
	[Serializable]
	public class Attribute : LanguageElement
	{
		public Attribute()
		{
		}
		public Attribute(string name)
		{
			Name = name;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.Attribute; } }
		ExpressionCollection _Arguments;
		Expression _Qualifier;

		/// <summary>
		/// The arguments in order; they are detail nodes too.
		/// </summary>
		public ExpressionCollection Arguments
		{
			get
			{
				if (_Arguments == null)
					_Arguments = new ExpressionCollection();
				return _Arguments;
			}
		}
		public int ArgumentCount { get { return _Arguments == null ? 0 : _Arguments.Count; } }
		public void AddArgument(Expression argument)
		{
			if (argument == null)
				return;
			Arguments.Add(argument);
			AddDetailNode(argument);
		}
		/// <summary>
		/// The namespace or type written before the attribute's name ("System" in
		/// "[System.Obsolete]"), a detail node, or null.
		/// </summary>
		public Expression Qualifier
		{
			get { return _Qualifier; }
			set { SetDetail(ref _Qualifier, value); }
		}
		protected override void ReplaceOwnedReference(LanguageElement oldNode, LanguageElement newNode)
		{
			base.ReplaceOwnedReference(oldNode, newNode);
			if (oldNode == _Qualifier)
				_Qualifier = newNode as Expression;
			if (_Arguments != null && _Arguments.IndexOf(oldNode) >= 0)
			{
				int index = _Arguments.IndexOf(oldNode);
				if (newNode is Expression)
					_Arguments[index] = (Expression)newNode;
				else
					_Arguments.RemoveAt(index);
			}
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			Attribute attribute = source as Attribute;
			if (attribute == null)
				return;
			_Qualifier = MapClonedChild(attribute, attribute._Qualifier);
			_Arguments = MapClonedList(attribute, attribute._Arguments);
		}
	}

	/// <summary>
	/// Base of every expression.
	/// </summary>
	[Serializable]
	public abstract class Expression : CodeElement, IExpression
	{
		bool _IsStatement;

		/// <summary>
		/// What the expression refers to, as the resolver finds it; null without a resolver.
		/// </summary>
		public virtual IElement Resolve(ISourceTreeResolver resolver)
		{
			if (resolver == null)
				return null;
			return resolver.ResolveExpression(this);
		}

		public bool IsStatement { get { return _IsStatement; } set { _IsStatement = value; } }
		/// <summary>
		/// Whether the expression may stand alone as a statement (a call, an assignment).
		/// </summary>
		public virtual bool CanBeStatement { get { return false; } }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is Expression)
				_IsStatement = ((Expression)source)._IsStatement;
		}
	}

	/// <summary>
	/// Base of the statements.
	/// </summary>
	[Serializable]
	public class Statement : CodeElement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.Statement; } }
	}

	/// <summary>
	/// A file on disk. Its name is its full path.
	/// </summary>
	[Serializable]
	public class DiskFile : LanguageElement
	{
		public DiskFile()
		{
		}
		public DiskFile(string filePath)
		{
			Name = filePath;
		}
		public string FilePath
		{
			get { return Name; }
			set { Name = value; }
		}
	}
}
