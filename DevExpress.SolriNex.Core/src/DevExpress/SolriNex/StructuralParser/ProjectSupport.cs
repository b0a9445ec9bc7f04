using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	public partial class SourceFile
	{
		[NonSerialized]
		SortedList _UsingList;
		int _Index = -1;
		LanguageElement _Code;
		bool _SymbolsBuilt;
		bool _IsThreadHandling;

		/// <summary>
		/// The namespaces the file imports (its using/Imports declarations), keyed by their order in the
		/// file; read again after each parse.
		/// </summary>
		public SortedList UsingList
		{
			get
			{
				SortedList list = new SortedList();
				foreach (LanguageElement element in Descendants)
				{
					NamespaceReference reference = element as NamespaceReference;
					if (reference != null && !reference.IsAlias)
						list.Add(list.Count, reference.Name);
				}
				_UsingList = list;
				return _UsingList;
			}
		}
		/// <summary>The file's place in its project's list; -1 once it is detached.</summary>
		public int Index { get { return _Index; } }
		public void SetIndex(int index)
		{
			_Index = index;
		}
		public void SetDocument(IDocument document)
		{
			Document = document;
		}
		public IEnumerable AllNamespaces
		{
			get
			{
				foreach (LanguageElement element in Descendants)
					if (element is Namespace)
						yield return element;
			}
		}
		public IEnumerable AllTypes
		{
			get
			{
				foreach (LanguageElement element in Descendants)
					if (element is TypeDeclaration)
						yield return element;
			}
		}
		/// <summary>The code tree of a page's script blocks and nuggets; null for a code file.</summary>
		public LanguageElement Code
		{
			get { return _Code; }
			set { _Code = value; }
		}
		/// <summary>Whether the project symbols were built from this file since it last changed.</summary>
		public bool SymbolsBuilt
		{
			get { return _SymbolsBuilt; }
			set { _SymbolsBuilt = value; }
		}
		/// <summary>Set while a searcher thread walks the file.</summary>
		public bool IsThreadHandling
		{
			get { return _IsThreadHandling; }
			set { _IsThreadHandling = value; }
		}
		/// <summary>
		/// The parsed tree of the file: this file when it holds one, else the file read from disk and parsed
		/// by the parser of its extension (kept as this file's content when keep is true); null when the
		/// file can't be read or no parser reads it.
		/// </summary>
		public SourceFile GetParsedFile(bool keep)
		{
			if (NodeCount > 0)
				return this;
			if (String.IsNullOrEmpty(Name) || !File.Exists(Name))
				return null;
			ParserBase parser = LanguageParsers.GetParserFromFileExt(Path.GetExtension(Name));
			if (parser == null)
				return null;
			SourceFile file = parser.GetSourceFile(Name);
			parser.ParseFile(file);
			if (keep)
				Synchronize(file);
			return file;
		}
	}

	public abstract partial class LanguageElement
	{
		/// <summary>The language service the host registered.</summary>
		internal static ILanguageService _LanguageService { get { return ParserServices.LanguageService; } }
		/// <summary>The element's nodes as a list that makes the element the parent of what it takes in.</summary>
		protected NodeList InnerNodes
		{
			get
			{
				if (!(_Nodes is ParentingNodeList))
					_Nodes = new ParentingNodeList(this, _Nodes);
				return _Nodes;
			}
		}

		class ParentingNodeList : NodeList
		{
			readonly LanguageElement _Owner;

			public ParentingNodeList(LanguageElement owner, NodeList nodes)
			{
				_Owner = owner;
				if (nodes != null)
					foreach (object node in nodes)
						InnerList.Add(node);
			}
			public override int Add(object element)
			{
				int index = base.Add(element);
				LanguageElement node = element as LanguageElement;
				if (node != null)
					node.SetParent(_Owner);
				return index;
			}
		}
	}

	public partial class VisualStudioDocument
	{
		public virtual SolutionElement Solution
		{
			get
			{
				ProjectElement project = Project;
				return project == null ? null : project.Solution;
			}
		}
	}

	public abstract partial class AssemblyModelBase
	{
		/// <summary>Drops the library's model when the library changed, so it is read again.</summary>
		public virtual void Invalidate()
		{
		}
	}

	public partial interface ILanguageService
	{
		bool IsLanguageCaseSensitive(IElement element);
		/// <summary>The language id of a page language (C#, Visual Basic, ...).</summary>
		string GetLanguageID(DotNetLanguageType language);
	}

	/// <summary>The IDE's documents, by path.</summary>
	public interface IDocumentServices
	{
		IDocument GetIDocumentImplementor(string path);
	}

	/// <summary>The IDE's solution.</summary>
	public interface ISolutionService
	{
		EnvDTE.Project FindEnvDTEProject(string name);
	}

	public static partial class ParserServices
	{
		static IDocumentServices _DocumentServices;
		static ISolutionService _SolutionService;

		public static IDocumentServices DocumentServices { get { return _DocumentServices; } }
		public static bool HasDocumentServices { get { return _DocumentServices != null; } }
		public static ISolutionService SolutionService { get { return _SolutionService; } }
		public static void RegisterDocumentServices(IDocumentServices services)
		{
			_DocumentServices = services;
		}
		public static void RegisterSolutionService(ISolutionService service)
		{
			_SolutionService = service;
		}
	}

	/// <summary>
	/// The names a file declares or uses, with the lines each stands on, so a search reads only the
	/// files (and lines) that can hold a name.
	/// </summary>
	public class FileReferencesCache
	{
		readonly Hashtable _Lines;
		readonly SourceFile _File;
		IElementCollection _LiteElements;

		FileReferencesCache(SourceFile file, bool caseSensitive)
		{
			_File = file;
			_Lines = HashtableUtils.CreateHashtable(caseSensitive);
		}
		public static FileReferencesCache Create(SourceFile file, LanguageElement parsedFile, bool caseSensitive)
		{
			return Create(file, parsedFile, null, caseSensitive);
		}
		/// <summary>
		/// Reads the names of parsedFile's elements (and of symbols, when given) with their start lines.
		/// </summary>
		public static FileReferencesCache Create(SourceFile file, LanguageElement parsedFile, ICollection symbols, bool caseSensitive)
		{
			FileReferencesCache cache = new FileReferencesCache(file, caseSensitive);
			LiteConverter converter = new LiteConverter();
			cache._LiteElements = new IElementCollection();
			if (parsedFile != null)
			{
				foreach (LanguageElement element in parsedFile.Descendants)
					cache.Add(element);
				cache._LiteElements.AddRange(converter.ConvertElementList(parsedFile.Nodes));
				// The file is the roots' parent: through it a lite element knows its file and project.
				foreach (IElement root in cache._LiteElements)
					((IElementModifier)root).SetParent(file);
			}
			if (symbols != null)
				foreach (object symbol in symbols)
				{
					LanguageElement element = symbol as LanguageElement;
					if (element == null)
						continue;
					cache.Add(element);
					foreach (LanguageElement descendant in element.Descendants)
						cache.Add(descendant);
					cache._LiteElements.Add(converter.ConvertElement(element));
				}
			return cache;
		}
		void Add(LanguageElement element)
		{
			if (element == null || String.IsNullOrEmpty(element.Name))
				return;
			string name = element.Name;
			int dot = name.LastIndexOf('.');
			if (dot >= 0 && dot < name.Length - 1)
				name = name.Substring(dot + 1);
			ArrayList lines = (ArrayList)_Lines[name];
			if (lines == null)
				_Lines[name] = lines = new ArrayList();
			int line = element.Range == null ? 0 : element.Range.Start.Line;
			if (!lines.Contains(line))
				lines.Add(line);
		}
		public SourceFile File { get { return _File; } }
		/// <summary>The file's top-level elements (and the symbols it was built with) as lite elements.</summary>
		public IElementCollection LiteElements { get { return _LiteElements; } }
		public bool Contains(string name)
		{
			return name != null && _Lines.ContainsKey(name);
		}
		public bool Contains(StringCollection names)
		{
			if (names != null)
				foreach (string name in names)
					if (Contains(name))
						return true;
			return false;
		}
		public int[] GetLines(string name)
		{
			ArrayList lines = name == null ? null : (ArrayList)_Lines[name];
			if (lines == null)
				return new int[0];
			int[] result = (int[])lines.ToArray(typeof(int));
			Array.Sort(result);
			return result;
		}
		public int[] GetLines(StringCollection names)
		{
			ArrayList all = new ArrayList();
			if (names != null)
				foreach (string name in names)
					foreach (int line in GetLines(name))
						if (!all.Contains(line))
							all.Add(line);
			int[] result = (int[])all.ToArray(typeof(int));
			Array.Sort(result);
			return result;
		}
	}

	/// <summary>
	/// The descendants of an element (or only its children) that a filter accepts, in tree order.
	/// </summary>
	public class ElementEnumerable : IEnumerable
	{
		readonly LanguageElement _Root;
		readonly IElementFilter _Filter;
		readonly bool _Recursive;

		public ElementEnumerable(LanguageElement root, IElementFilter filter, bool recursive)
		{
			_Root = root;
			_Filter = filter;
			_Recursive = recursive;
		}
		public ElementEnumerable(LanguageElement root, LanguageElementType elementType, bool recursive)
			: this(root, new ElementTypeFilter(elementType), recursive)
		{
		}
		public ElementEnumerable(LanguageElement root, LanguageElementType elementType)
			: this(root, elementType, true)
		{
		}
		public ElementEnumerable(LanguageElement root, LanguageElementType[] elementTypes, bool recursive)
			: this(root, new ComplexOrFilter(Array.ConvertAll<LanguageElementType, IElementFilter>(elementTypes, delegate(LanguageElementType type) { return new ElementTypeFilter(type); })), recursive)
		{
		}
		public ElementEnumerable(LanguageElement root, Type[] elementTypes, bool recursive)
			: this(root, new ComplexOrFilter(Array.ConvertAll<Type, IElementFilter>(elementTypes, delegate(Type type) { return new ElementTypeFilter(type); })), recursive)
		{
		}
		public ElementEnumerable(LanguageElement root, Type elementType)
			: this(root, new ElementTypeFilter(elementType), true)
		{
		}
		public IEnumerator GetEnumerator()
		{
			if (_Root == null)
				yield break;
			if (_Recursive)
			{
				foreach (LanguageElement element in _Root.Descendants)
					if (_Filter == null || _Filter.Apply(element))
						yield return element;
			}
			else
			{
				foreach (LanguageElement element in _Root.Nodes.ToArray())
					if (_Filter == null || _Filter.Apply(element))
						yield return element;
			}
		}
	}

	/// <summary>
	/// Walks from an element up through its parents, stopping at those a filter accepts.
	/// </summary>
	public class UpwardTreeEnumerator : IEnumerator
	{
		readonly IElement _Start;
		readonly IElementFilter _Filter;
		IElement _Current;
		bool _Started;

		public UpwardTreeEnumerator(IElement start, IElementFilter filter)
		{
			_Start = start;
			_Filter = filter;
		}
		public IElement Current { get { return _Current; } }
		object IEnumerator.Current { get { return _Current; } }
		public bool MoveNext()
		{
			do
			{
				_Current = _Started ? (_Current == null ? null : _Current.Parent) : _Start;
				_Started = true;
			}
			while (_Current != null && _Filter != null && !_Filter.Apply(_Current));
			return _Current != null;
		}
		public void Reset()
		{
			_Started = false;
			_Current = null;
		}
	}

	/// <summary>Accepts the elements with a name (a generic name matches without its type arguments).</summary>
	public class ElementNameFilter : IElementFilter, IElementCollectionFilter
	{
		readonly string _Name;
		readonly bool _CaseSensitive;
		readonly bool _IgnoreTypeArguments;

		public ElementNameFilter(string name, bool caseSensitive, bool hasGenericNameSeparator)
		{
			_Name = name;
			_CaseSensitive = caseSensitive;
			_IgnoreTypeArguments = !hasGenericNameSeparator;
		}
		public bool Apply(IElement element)
		{
			if (element == null || element.Name == null)
				return false;
			string name = element.Name;
			if (_IgnoreTypeArguments)
			{
				int index = name.IndexOfAny(new char[] { '<', '`' });
				if (index > 0)
					name = name.Substring(0, index);
			}
			return String.Compare(name, _Name, !_CaseSensitive) == 0;
		}
		public bool SkipChildren(IElement element)
		{
			return false;
		}
		public IElementCollection Apply(IElementCollection elements)
		{
			IElementCollection result = new IElementCollection();
			if (elements != null)
				for (int i = 0; i < elements.Count; i++)
					if (Apply(elements[i]))
						result.Add(elements[i]);
			return result;
		}
	}

	/// <summary>Accepts an element when any of its filters does.</summary>
	public class ComplexOrFilter : ElementFilterBase
	{
		readonly IElementFilter[] _Filters;

		public ComplexOrFilter(IElementFilter[] filters)
		{
			_Filters = filters;
		}
		public override bool Apply(IElement element)
		{
			if (_Filters != null)
				foreach (IElementFilter filter in _Filters)
					if (filter != null && filter.Apply(element))
						return true;
			return false;
		}
		public override bool SkipChildren(IElement element)
		{
			return false;
		}
	}

	/// <summary>Hashtables keyed by names, with or without case.</summary>
	public static class HashtableUtils
	{
		public static Hashtable CreateHashtable(bool caseSensitive)
		{
			return caseSensitive ? new Hashtable() : new Hashtable(StringComparer.OrdinalIgnoreCase);
		}
	}
}

namespace DevExpress.SolriNex.Text
{
	public static class StringUtils
	{
		public static StringCollection CloneStringCollection(StringCollection source)
		{
			if (source == null)
				return null;
			StringCollection result = new StringCollection();
			foreach (string item in source)
				result.Add(item);
			return result;
		}
	}
}
