/*
 * Keeps the structural model's solution-level lookups: a name store with a case-sensitive and a
 * case-insensitive view and an optional size cap, a cache of extension methods found by scanning a
 * namespace's types, and a resolver cache keyed by element or expression. The three share no
 * state, and each guards its own dictionaries with a lock; ResolvingCache locks on itself. Callers
 * put resolver results in and read them back by the same keys, while ExtensionMethodsCache fills
 * itself on a miss. The rest is a file-with-lines pair, a filter base, three delegates and project
 * option enums.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A name-keyed store that can be read with or without case. With LimitSize it keeps at most
	/// MaxCount entries, dropping the oldest.
	/// </summary>
	public class HybridObjectStorage
	{
		/// <summary>
		/// Used only while LimitSize is on; Add trims the oldest names until no more than this many
		/// remain.
		/// </summary>
		const int MaxCount = 4096;
		readonly Dictionary<string, object> _Exact = new Dictionary<string, object>(StringComparer.Ordinal);
		/// <summary>
		/// Holds one element per name ignoring case: among names that differ only in case, the
		/// entry stored first stays until it is removed.
		/// </summary>
		readonly Dictionary<string, object> _NoCase = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		readonly Queue<string> _Order = new Queue<string>();
		bool _LimitSize;

		public bool LimitSize
		{
			get { return _LimitSize; }
			set { _LimitSize = value; }
		}
		public object this[string key]
		{
			get { return Get(key, false); }
		}
		public void Add(string key, object element)
		{
			if (key == null)
				return;
			// Only a name new to _Exact is queued, so re-adding a name replaces its element but
			// keeps its old place in the eviction order.
			if (!_Exact.ContainsKey(key))
				_Order.Enqueue(key);
			_Exact[key] = element;
			// If _NoCase already has the name in any casing it is left alone, so after adding
			// "Foo" then "FOO", Get("foo", true) still returns the element of "Foo".
			if (!_NoCase.ContainsKey(key))
				_NoCase[key] = element;
			if (_LimitSize)
				while (_Order.Count > MaxCount)
					Remove(_Order.Dequeue());
		}
		/// <summary>
		/// Removing ignoring case may drop an entry that another casing put there, so the first
		/// remaining exact name that matches ignoring case is copied back into _NoCase.
		/// </summary>
		void Remove(string key)
		{
			_Exact.Remove(key);
			_NoCase.Remove(key);
			foreach (KeyValuePair<string, object> entry in _Exact)
				if (String.Compare(entry.Key, key, StringComparison.OrdinalIgnoreCase) == 0)
				{
					_NoCase[entry.Key] = entry.Value;
					break;
				}
		}
		public object Get(string fullName, bool ignoreCase)
		{
			if (fullName == null)
				return null;
			object result;
			// A miss and a null name both give null, the same result as a name stored with a null
			// element.
			if ((ignoreCase ? _NoCase : _Exact).TryGetValue(fullName, out result))
				return result;
			return null;
		}
		public bool Contains(string name, bool ignoreCase)
		{
			return name != null && (ignoreCase ? _NoCase : _Exact).ContainsKey(name);
		}
		/// <summary>
		/// With caseSensitive false you get one name per case-insensitive group, in the casing of
		/// the entry that _NoCase holds.
		/// </summary>
		public string[] GetAllNames(bool caseSensitive)
		{
			ICollection<string> keys = caseSensitive ? _Exact.Keys : _NoCase.Keys;
			string[] result = new string[keys.Count];
			keys.CopyTo(result, 0);
			return result;
		}
		public void Clear()
		{
			_Exact.Clear();
			_NoCase.Clear();
			_Order.Clear();
		}
	}

	/// <summary>
	/// The extension methods of a namespace's types, looked up by name and kept until Clear.
	/// </summary>
	public class ExtensionMethodsCache
	{
		readonly Dictionary<string, IElementCollection> _Found = new Dictionary<string, IElementCollection>();

		public void Clear()
		{
			lock (_Found)
				_Found.Clear();
		}
		/// <summary>
		/// Returns methods that match by name and report themselves as extension methods, and null
		/// for a null scope or an empty name. A miss scans only the direct children of each type in
		/// scope.Types, so methods of nested types are never reached.
		/// </summary>
		public IElementCollection Get(INamespaceElement scope, string name, bool isCaseSensitive)
		{
			if (scope == null || String.IsNullOrEmpty(name))
				return null;
			// Example: scope "System.Linq" and name "where" looked up ignoring case give
			// "System.Linq|WHERE", so "Where" and "WHERE" share one entry, while a case-sensitive
			// lookup keeps "System.Linq|where" apart.
			string key = scope.FullName + "|" + (isCaseSensitive ? name : name.ToUpperInvariant());
			IElementCollection result;
			lock (_Found)
				if (_Found.TryGetValue(key, out result))
					return result;
			// The scan runs outside the lock, so two callers that miss on the same key may both
			// build a collection, and the later store replaces the earlier one.
			result = new IElementCollection();
			StringComparison comparison = isCaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
			if (scope.Types != null)
				foreach (object type in scope.Types)
				{
					ITypeElement typeElement = type as ITypeElement;
					if (typeElement == null || typeElement.Children == null)
						continue;
					foreach (object member in typeElement.Children)
					{
						IMethodElement method = member as IMethodElement;
						if (method != null && String.Equals(method.Name, name, comparison) && method.IsExtensionMethod())
							result.Add(method);
					}
				}
			lock (_Found)
				_Found[key] = result;
			return result;
		}
	}

	/// <summary>
	/// What the resolver found for expressions, element types and module members during one
	/// solution state; the solution drops it when files change.
	/// </summary>
	public class ResolvingCache : IResolvingCache
	{
		/// <summary>
		/// These maps may hold null values. The Contains methods report a key stored with null as
		/// present, while the Get methods return null for it.
		/// </summary>
		readonly Dictionary<IElement, IElementCollection> _Modules = new Dictionary<IElement, IElementCollection>();
		readonly Dictionary<IElement, IElement> _Types = new Dictionary<IElement, IElement>();
		readonly Dictionary<IElement, Dictionary<string, IElementCollection>> _ModuleMembers = new Dictionary<IElement, Dictionary<string, IElementCollection>>();
		readonly Dictionary<IExpression, IElement> _Resolved = new Dictionary<IExpression, IElement>();

		public void AddElementModules(IElement parent, IElementCollection modules)
		{
			if (parent != null)
				lock (this) _Modules[parent] = modules;
		}
		public bool ContainsElementModules(IElement parent)
		{
			lock (this) return parent != null && _Modules.ContainsKey(parent);
		}
		public IElementCollection GetElementModules(IElement parent)
		{
			IElementCollection result = null;
			lock (this) if (parent != null) _Modules.TryGetValue(parent, out result);
			return result;
		}
		public void AddElementType(IElement element, IElement result)
		{
			if (element != null)
				lock (this) _Types[element] = result;
		}
		public bool ContainsElementType(IElement element)
		{
			lock (this) return element != null && _Types.ContainsKey(element);
		}
		public IElement GetElementType(IElement element)
		{
			IElement result = null;
			lock (this) if (element != null) _Types.TryGetValue(element, out result);
			return result;
		}
		Dictionary<string, IElementCollection> MembersOf(IElement parent, bool caseSensitive, bool create)
		{
			Dictionary<string, IElementCollection> result;
			if (!_ModuleMembers.TryGetValue(parent, out result) && create)
				_ModuleMembers[parent] = result = new Dictionary<string, IElementCollection>();
			return result;
		}
		public void AddModuleMembers(IElement parent, string name, IElementCollection resultModuleMembers)
		{
			if (parent == null || name == null)
				return;
			lock (this) MembersOf(parent, true, true)[name] = resultModuleMembers;
		}
		/// <summary>
		/// Unlike the other Contains methods this goes through Get, so a name stored with a null
		/// collection counts as absent.
		/// </summary>
		public bool ContainsModuleMembers(IElement parent, string name, bool caseSensitive)
		{
			return GetModuleMembers(parent, name, caseSensitive) != null;
		}
		public IElementCollection GetModuleMembers(IElement parent, string name, bool caseSensitive)
		{
			if (parent == null || name == null)
				return null;
			lock (this)
			{
				Dictionary<string, IElementCollection> members = MembersOf(parent, caseSensitive, false);
				if (members == null)
					return null;
				IElementCollection result;
				if (members.TryGetValue(name, out result))
					return result;
				// A case-insensitive lookup tries the exact name first, then returns the first
				// entry that matches ignoring case. With both "Foo" and "FOO" stored, the map's
				// enumeration order decides which one comes back.
				if (!caseSensitive)
					foreach (KeyValuePair<string, IElementCollection> entry in members)
						if (String.Compare(entry.Key, name, StringComparison.OrdinalIgnoreCase) == 0)
							return entry.Value;
				return null;
			}
		}
		public void AddResolvedElement(IExpression expression, IElement resolvedElement)
		{
			if (expression != null)
				lock (this) _Resolved[expression] = resolvedElement;
		}
		public bool ContainsResolvedElement(IExpression expression)
		{
			lock (this) return expression != null && _Resolved.ContainsKey(expression);
		}
		public IElement GetResolvedElement(IExpression expression)
		{
			IElement result = null;
			lock (this) if (expression != null) _Resolved.TryGetValue(expression, out result);
			return result;
		}
	}

	/// <summary>
	/// A file of a project with the lines on which a searched name is used.
	/// </summary>
	public class FilteredSourceFile
	{
		readonly SourceFile _File;
		readonly int[] _Lines;

		public FilteredSourceFile(SourceFile file, int[] lines)
		{
			_File = file;
			// A null line list becomes an empty array, so Lines is never null.
			_Lines = lines == null ? new int[0] : lines;
		}
		public SourceFile File { get { return _File; } }
		public int[] Lines { get { return _Lines; } }
	}

	/// <summary>
	/// Base of the element filters: Apply says whether an element passes, SkipChildren whether a
	/// walk goes below it. The base lets everything pass and walks everywhere.
	/// </summary>
	public abstract partial class ElementFilterBase : IElementFilter
	{
		public virtual bool Apply(IElement element)
		{
			return element != null;
		}
		public virtual bool SkipChildren(IElement element)
		{
			return false;
		}
	}

	public delegate void FarStartHandler(object sender, IElement declaration);
	public delegate void FarReferenceFoundHandler(object sender, IElement reference);
	public delegate void FarStopHandler(object sender, IElementCollection references);

	/// <summary>
	/// Visual Basic's Option Strict setting of a project.
	/// </summary>
	public enum OptionStrict
	{
		Off,
		On
	}

	/// <summary>
	/// How a C++ project compiles: native, or managed (with the old or the new syntax).
	/// </summary>
	public enum CLRSupportType
	{
		Native,
		ManagedWithOldSyntax,
		ManagedWithMixedAssembly
	}

	/// <summary>
	/// What a project does with a file when it builds (VSLangProj's prjBuildAction values).
	/// </summary>
	public enum SourceFileBuildAction
	{
		None = 0,
		Compile = 1,
		Content = 2,
		EmbeddedResource = 3
	}

}
