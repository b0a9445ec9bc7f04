/*
 * Keeps a project-wide index of the types and namespaces declared in a project's source files,
 * merged across files into one tree of lite elements, together with the assembly references used
 * for lookups outside the project. Each file's top-level symbols (from code, ASP.NET pages or
 * XAML) are converted and either added as new symbols or folded into the existing symbol of the
 * same full name, which then records one more file location; a per-file reference cache is stored
 * beside them. Editing a file only queues it through InvalidateProjectSymbols; SyncProjectSymbols,
 * which the lookups call first, strips that file's locations and rebuilds its symbols.
 * ProjectSymbols, FileTables, RootElements and InvalidatedFiles are shared state, and the build,
 * clear and sync paths take a lock on this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.ZenmeRix.MetaData;
using TextPoint = DevExpress.SolriNex.StructuralParser.SourcePoint;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Derives from SourceFile so that default symbols can take this cache as their parent (see
	/// SetSourceModelParent); most of the indexing state below is created lazily by the properties
	/// at the end.
	/// </summary>
	public class ProjectSourceModelCache : SourceFile
	{
		/// <summary>
		/// Joins the root namespace to a symbol's full name in GetFullName, e.g. root R and N.C
		/// give R.N.C; a name containing it also counts as complex in ElementHasComplexName.
		/// </summary>
		private const string STR_NameSeparator = ".";
		/// <summary>
		/// Separates a full name from its role suffix in symbol keys; a name containing it is also
		/// treated as complex.
		/// </summary>
		private const string STR_RoleSeparator = "!";
		/// <summary>
		/// Role appended for method prototypes, so a prototype of N.C.M is keyed as N.C.M!Prototype
		/// and does not collide with the key N.C.M.
		/// </summary>
		private const string STR_Prototype = "Prototype";
		private LiteConverter _Converter;
		/// <summary>
		/// Keys come from GetSymbolFullName and compare with the case rule given at construction;
		/// only types and namespaces are stored, and the first element stored under a key stays
		/// there until the key is removed.
		/// </summary>
		private Hashtable _ProjectSymbols; // element full name ==> element
		/// <summary>
		/// Holds one FileReferencesCache per disk-file proxy; it is replaced on every rebuild of
		/// that file and dropped when the file's symbols are cleared.
		/// </summary>
		private Hashtable _FileTables; // proxy ==> file references cache
		/// <summary>
		/// Used as a set of disk-file proxies, each stored as both key and value, whose symbols
		/// must be rebuilt; SyncProjectSymbols drains it.
		/// </summary>
		private Hashtable _InvalidatedFiles;
		/// <summary>
		/// Top-level lite elements that found no registered ancestor; each has the Project as its
		/// parent, which is how RemoveFromParent recognises them.
		/// </summary>
		private LiteElementCollection _RootElements;
		private AssemblyReferenceCollection _Assemblies;
		/// <summary>
		/// Fixed at construction; decides how ProjectSymbols keys compare and is passed to each
		/// FileReferencesCache.
		/// </summary>
		private bool _IsCaseSensitive;
		/// <summary>
		/// Makes the whole-project BuildProjectSymbols run once; only ClearProjectSymbols() resets
		/// it.
		/// </summary>
		private bool _ProjectSymbolsBuilt;
		/// <summary>
		/// Emptied whenever any project symbols are cleared, since it is queried with namespace
		/// elements taken from ProjectSymbols.
		/// </summary>
		private ExtensionMethodsCache _ExtensionsCache;
		/// <summary>
		/// While true, SyncProjectSymbols returns at once and invalidated files stay queued until
		/// syncing is enabled and requested again.
		/// </summary>
		private bool _InvalidationIsDisabled;

		#region Ctors
		/// <summary>
		/// Uses the project's language to decide whether symbol names are case-sensitive.
		/// </summary>
		public ProjectSourceModelCache(ProjectElement project)
			: this(project, project.IsCaseSensitiveLanguage)
		{
		}

		public ProjectSourceModelCache(ProjectElement project, bool caseSensitive)
		{
			// The project is assigned first because root-namespace lookups, default symbols and
			// disk files are all read through Project.
			this.AssignProject(project);
			_IsCaseSensitive = caseSensitive;
			// Created eagerly, unlike the other caches, because both ClearProjectSymbols overloads
			// call Clear on it without a null check.
			_ExtensionsCache = new ExtensionMethodsCache();
		}
		#endregion

		// used for default assembly loading
		#region EmitDefaultProjectSymbols
		private void EmitDefaultProjectSymbols()
		{
			// Registers the project's default symbols as if they came from a source file; does
			// nothing when no project is assigned or none are supplied.
			ProjectElement project = this.Project;
			if (project == null)
				return;

			LanguageElementCollection symbols = project.GetDefaultProjectSymbols();
			if (symbols != null)
			{
				// Each symbol is given this cache as its parent before registration;
				// AddToProjectSymbols then skips any whose Project is null.
				this.SetSourceModelParent(symbols);
				this.AddToProjectSymbols(symbols);
			}
		}

		private void SetSourceModelParent(LanguageElementCollection symbols)
		{
			// Null or empty collections are left alone.
			if (symbols == null || symbols.Count == 0)
				return;

			foreach (LanguageElement le in symbols)
				le.SetParent(this);
		}
		#endregion

		#region ConvertToLiteElement
		/// <summary>
		/// Turns a parsed element into its lite counterpart; namespaces go through the converter's
		/// RequestNamespace and everything else through ConvertElement. Returns null for null input
		/// or when the result is not a LiteElement.
		/// </summary>
		private LiteElement ConvertToLiteElement(LanguageElement element)
		{
			if (element == null)
				return null;

			if (ElementFilters.IsNamespace(element))
				return Converter.RequestNamespace(element as Namespace) as LiteElement;
			else
				return Converter.ConvertElement(element) as LiteElement;
		}
		#endregion

		#region FindCommonParent
		/// <summary>
		/// Walks down a freshly converted tree along the first child at each level, looking up each
		/// level's full name in ProjectSymbols, and returns the deepest level already registered;
		/// child receives the first level not yet registered, detached from its converted parent.
		/// Example: converted A &gt; B &gt; C where A and A.B exist: A and A.B match, A.B.C does
		/// not, so the existing A.B is returned and child is C. For null input both are null.
		/// </summary>
		private LiteElement FindCommonParent(LiteElement element, bool addRootNamespace, out LiteElement child)
		{
			child = element;
            if (element == null)
				return null;

			LiteElement commonParent = null;
			LiteElement parent = element;
			while(true)
			{
				IElementCollection children = parent.Children;
				// A level without children ends the walk, so a leaf is never looked up and becomes
				// the child even if its name is registered.
				if(children == null || children.Count == 0)
					break;

				string parentFullName = this.GetSymbolFullName(parent, addRootNamespace);
				if (parentFullName == null)
					break;

				object symbol = ProjectSymbols[parentFullName];
				if (symbol == null)
					break;

				commonParent = symbol as LiteElement;
				// When the new level is a namespace that already exists, the existing symbol
				// records the new declaration's first location.
				if (LiteModelUtils.IsNamespace(parent))
					AddLocation(commonParent, parent);

				parent = children[0] as LiteElement;
			}
            // Detaching is needed because the caller attaches child under the existing symbol; its
            // parent in the converted tree is discarded.
            child = parent;
            child.SetParent(null);
			return commonParent;
		}
		#endregion

		#region AddElement
		/// <summary>
		/// Attaches target under parent; element is only checked for null.
		/// </summary>
		private void AddElement(IElement element, LiteElement target, LiteElement parent)
		{
			if (element == null || target == null || parent == null)
				return;

			parent.AddChild(target);
		}
		#endregion

		#region AddLocations
		/// <summary>
		/// Copies target's first file, range and name range to every ancestor of target; parent is
		/// only checked for null.
		/// </summary>
		private void AddLocations(LiteElement parent, LiteElement target)
		{
			if (parent == null || target == null)
				return;

			TextRange range = TextRange.Empty;
			if (target.Ranges != null && target.Ranges.Count > 0)
				range = target.FirstRange;

			SourceFile file = target.FirstFile as SourceFile;
			TextRange name = target.FirstNameRange;
			this.AddLocationToParents(target, file, range, name);
		}
		#endregion

		#region AddLocation
		/// <summary>
		/// Adds target's first file, range and name range as one more location of parent; a target
		/// without ranges contributes TextRange.Empty as its range.
		/// </summary>
		private void AddLocation(LiteElement parent, LiteElement target)
		{
			if (parent == null || target == null)
				return;

			TextRange range = TextRange.Empty;
			if (target.Ranges != null && target.Ranges.Count > 0)
				range = target.FirstRange;

			SourceFile file = target.FirstFile as SourceFile;
			TextRange name = target.FirstNameRange;
			parent.AddLocation(file, range, name);
		}
		#endregion

		#region AddToRootNamespace
		/// <summary>
		/// Attaches element under the root namespace symbol, looked up by the bare root name, and
		/// gives each ancestor an empty-range location in element's first file so those ancestors
		/// list that file. If the root namespace is not registered, element is not attached.
		/// </summary>
		private void AddToRootNamespace(LiteElement element)
		{
			if (element == null)
				return;

			string rootName = this.GetRootNamespaceName();
			if (rootName == null || rootName.Length == 0)
				return;

			LiteElement root = ProjectSymbols[rootName] as LiteElement;
			if (root != null)
			{
				root.AddChild(element);
				SourceFile file = element.FirstFile as SourceFile;
				if (file != null)
					this.AddLocationToParents(element, file, SourceRange.Empty, SourceRange.Empty);
			}
		}
		#endregion

		#region AddToRootElements
		/// <summary>
		/// Places a new converted tree: under the deepest already-registered ancestor when
		/// FindCommonParent finds one, otherwise under the root namespace (when requested and the
		/// project has one) or as a new root element parented to the Project.
		/// </summary>
		private void AddToRootElements(LiteElement element, bool addRootNamespace)
		{
			if (element == null)
					return;

			LiteElement child;
			LiteElement parent = this.FindCommonParent(element, addRootNamespace, out child);
			if (parent == null || child == null)
			{
				string rootName = this.GetRootNamespaceName();

				if (addRootNamespace && rootName != null && rootName.Length > 0)
				{
					this.AddToRootNamespace(element);
					return;
				}
				// Root elements use the Project as parent; RemoveFromParent relies on this to take
				// them out of RootElements.
				element.SetParent(this.Project);
				this.RootElements.Add(element);
			}
			else
				AddElement(element, child, parent);
		}
		#endregion

		#region RemoveFromRootElements
		/// <summary>
		/// Detaches element and drops it from RootElements.
		/// </summary>
		private void RemoveFromRootElements(LiteElement element)
		{
			if (element == null)
				return;

			element.SetParent(null);
			RootElements.Remove(element);
		}
		#endregion

		#region IsProjectSymbol
		/// <summary>
		/// Only types and namespaces are keyed in ProjectSymbols; members are reached through their
		/// type.
		/// </summary>
		private bool IsProjectSymbol(IElement element)
		{
			if (ElementFilters.IsTypeOrNamespace(element))
				return true;
			return false;
		}
		#endregion

		#region AddSymbolToHashtable
		/// <summary>
		/// Registers element and, recursively, its type and namespace descendants under their full
		/// names; recursion stops at any other element, so members and their children are never
		/// keyed. An existing key keeps its first element, which also keeps Hashtable.Add from
		/// throwing on duplicates.
		/// </summary>
		private void AddSymbolToHashtable(LiteElement element, bool addRootNamespace)
		{
			if (element == null)
				return;

			if (!IsProjectSymbol(element))
				return;

			string name = GetSymbolFullName(element, addRootNamespace);
			if (name == null)
				return;

			if (!ProjectSymbols.Contains(name))
				ProjectSymbols.Add(name, element);

			IElementCollection children = element.Children;
			for (int i = 0, cnt = children.Count; i < cnt; i++)
			{
				LiteElement child = children[i] as LiteElement;
				if (child != null)
					AddSymbolToHashtable(child, addRootNamespace);
			}
		}
		#endregion

		#region ElementHasComplexName
		/// <summary>
		/// True for names such as A.B (a namespace declared with a dotted name) or anything
		/// containing the role separator; AddExistingSymbol gives such names per-segment locations.
		/// </summary>
		private bool ElementHasComplexName(IElement element)
		{
			return element != null &&
					element.Name != null &&
					(element.Name.IndexOf(STR_NameSeparator) >= 0 || element.Name.IndexOf(STR_RoleSeparator) >= 0);
		}
		#endregion

		#region AddLocationToParents
		private void AddLocationToParents(LiteElement element, SourceFile file, TextRange range, TextRange nameRange)
		{
			this.AddLocationToParents(element, file, range, nameRange, false);
		}

		/// <summary>
		/// Adds the location to every ancestor of element, not to element itself. With unique set,
		/// an ancestor that already lists a file of the same name (compared ignoring case) is
		/// skipped, and file must not be null because its Name is read.
		/// </summary>
		private void AddLocationToParents(LiteElement element, SourceFile file, TextRange range, TextRange nameRange, bool unique)
		{
			if (element == null)
				return;

			LiteElement parent = element.Parent as LiteElement;
			while (parent != null)
			{
				if (!unique)
					parent.AddLocation(file, range, nameRange);
				else if (!FilesAreContain(parent.Files, file.Name)) 
					parent.AddLocation(file, range, nameRange);

				parent = parent.Parent as LiteElement;
			}
		}
		#endregion

		#region MergeElementChildren
		/// <summary>
		/// Runs MergeChildren on each direct child, which is how merging reaches every level of the
		/// tree.
		/// </summary>
		private void MergeElementChildren(LiteElement element, bool addRootNamespace)
		{
			IElementCollection children = element.Children;
			for (int i = 0, cnt = children.Count; i < cnt; i++)
				MergeChildren(children[i] as LiteElement, addRootNamespace);
		}

		/// <summary>
		/// Within one type or namespace, folds child types and namespaces that share a full name
		/// into the first of them: the duplicate's children move to the first, the duplicate is
		/// replaced with null in element, and its first location is added to the first. Example:
		/// two blocks of namespace N.A inside N leave one N.A holding both blocks' types and two
		/// locations. Afterwards every child is merged in turn.
		/// </summary>
		private void MergeChildren(LiteElement element, bool addRootNamespace)
		{
			if (element == null || !ElementFilters.IsTypeOrNamespace(element))
				return;

			Hashtable elementNames = new Hashtable();
			IElementCollection children = element.Children;
			for (int i = 0, cnt = children.Count; i < cnt; i++)
			{
				LiteElement child = children[i] as LiteElement;

				if (ElementFilters.IsTypeOrNamespace(child))
				{
					string name = GetSymbolFullName(child, addRootNamespace);
					// elementNames is local to this call, so only siblings under the same element
					// are compared.
					LiteElement origin = elementNames[name] as LiteElement;

					if (origin != null)
					{
						IElementCollection originChildren = child.Children;
						for (int j = 0, originChildrenCount = originChildren.Count; j < originChildrenCount; j++)
							origin.AddChild(originChildren[j] as LiteElement);

						element.ReplaceChild(child, null);

						TextRange range = TextRange.Empty;
						if (child.Ranges != null && child.Ranges.Count > 0)
							range = child.FirstRange;

						SourceFile file = child.FirstFile as SourceFile;
						TextRange name2 = child.FirstNameRange;
						origin.AddLocation(file, range, name2);
					}
					else
						elementNames.Add(name, child);
				}
			}

			MergeElementChildren(element, addRootNamespace);
		}
		#endregion

		#region AddNewSymbol
		/// <summary>
		/// Converts a symbol not yet in ProjectSymbols, merges duplicate siblings in the converted
		/// tree, attaches it (through AddToRootElements when no parent is given, else under parent)
		/// and registers it with its type and namespace descendants.
		/// </summary>
		private void AddNewSymbol(LiteElement parent, LanguageElement element, bool addRootNamespace)
		{
			LiteElement target = ConvertToLiteElement(element);
			if (target == null)
				return;

			MergeChildren(target, addRootNamespace);
			if (parent == null)
				AddToRootElements(target, addRootNamespace);
			else
				AddElement(element, target, parent);

			// Keys are registered with the root namespace flag off, so no root prefix is added to
			// them.
			AddSymbolToHashtable(target, false);
		}
		#endregion

		#region AddSymbolMembers
		/// <summary>
		/// Adds lite copies of the member nodes of a parsed type or namespace to its existing lite
		/// symbol. When the lite symbol is a type or namespace, nested types are left out because
		/// AddChildrenSymbols adds them as symbols of their own.
		/// </summary>
		private void AddSymbolMembers(LiteElement liteElement, LanguageElement element)
		{
			if (liteElement == null || element == null)
				return;

			for (int i = 0, cnt = element.NodeCount; i < cnt; i++)
			{
				object node = element.Nodes[i];
				if (ElementFilters.IsMember(node as IElement))
				{
					if (!ElementFilters.IsTypeOrNamespace(liteElement) || !ElementFilters.IsType(node as IElement))
					{
						LiteElement member = this.ConvertToLiteElement(node as LanguageElement);

						if (member != null)
							liteElement.AddChild(member);

					}
				}
			}
		}
		#endregion

		#region AddNamespaceReferences
		/// <summary>
		/// Copies the namespace references found directly inside a parsed namespace into the lite
		/// namespace as globals.
		/// </summary>
		private void AddNamespaceReferences(LiteNamespaceElement liteElement, LanguageElement element)
		{
			if (liteElement == null || element == null)
				return;

			for (int i = 0, cnt = element.NodeCount; i < cnt; i++)
			{
				object node = element.Nodes[i];
				if (node is NamespaceReference)
				{
					LiteElement member = this.ConvertToLiteElement(node as LanguageElement);

					if (member != null)
						liteElement.AddGlobal(member);
				}
			}
		}
		#endregion

		#region AddChildrenSymbols
		/// <summary>
		/// Sends every type or namespace directly inside element through AddSymbol, with
		/// liteElement as the parent for ones that are new; existing ones are merged wherever they
		/// already sit.
		/// </summary>
		private void AddChildrenSymbols(LiteElement liteElement, LanguageElement element)
		{
			for (int i = 0, cnt = element.NodeCount; i < cnt; i++)
			{
				object node = element.Nodes[i];
				LanguageElement child = node as LanguageElement;

				if (child != null && IsProjectSymbol(child))
					this.AddSymbol(liteElement, child);
			}
		}
		#endregion

		#region AddLocation
		/// <summary>
		/// The location's file is the disk-file proxy of the parsed element, the object whose name
		/// ClearProjectSymbols(proxy) later matches.
		/// </summary>
		private void AddLocation(LiteElement lite, LanguageElement element)
		{
			if (lite == null || element == null)
				return;

			SourceFile proxy = SourceModelUtils.GetSourceFileProxy(element);
			lite.AddLocation(proxy, element.Range, element.NameRange);
		}
		#endregion

		#region ShortNamesAreEqual
		/// <summary>
		/// Compares short names with the case rule of the language service rather than this cache's
		/// IsCaseSensitive; false if either side is null.
		/// </summary>
		private bool ShortNamesAreEqual(LiteElement lite, LanguageElement element)
		{
			if (lite == null || element == null)
				return false;

			return string.Compare(lite.Name, element.Name, !ParserServices.LanguageService.IsCaseSensitive) == 0;
		}
		#endregion

		#region NamesAreEqual
		/// <summary>
		/// Compares full names without the root prefix, with the language service's case rule; a
		/// null side gives false, which sends callers down their add-new path.
		/// </summary>
		private bool NamesAreEqual(IElement lite, IElement element)
		{
			if (lite == null || element == null)
				return false;

			return string.Compare(GetSymbolFullName(lite, false), GetSymbolFullName(element, false), !ParserServices.LanguageService.IsCaseSensitive) == 0;
		}
		#endregion

		#region ContainsSecondaryAncestor
		/// <summary>
		/// Searches the lite type's secondary ancestors for one whose full name equals ancestor's
		/// and returns it through secondaryAncestor.
		/// </summary>
		private bool ContainsSecondaryAncestor(LiteTypeElement liteType, TypeReferenceExpression ancestor, out LiteTypeReferenceExpression secondaryAncestor)
		{
			secondaryAncestor = null;
			if (liteType == null || ancestor == null)
				return false;

			for (int i = 0, cnt = liteType.SecondaryAncestors != null ? liteType.SecondaryAncestors.Count : 0; i < cnt; i++)
			{
				LiteTypeReferenceExpression trefClone = liteType.SecondaryAncestors[i] as LiteTypeReferenceExpression;
				if (trefClone != null && this.NamesAreEqual(trefClone, ancestor))
				{
					secondaryAncestor = trefClone;
					return true;
				}
			}

			return false;
		}
		#endregion

		#region AddTypeParameters
		/// <summary>
		/// Adds the parsed type parameters' locations to the lite type's parameters by position,
		/// only when both declarations have the same count; e.g. a partial generic type declared
		/// with one parameter in two files gives that parameter two locations.
		/// </summary>
		private void AddTypeParameters(LiteElement liteElement, LanguageElement element)
		{
			if (liteElement == null || element == null)
				return;

			LiteTypeElement liteType = liteElement as LiteTypeElement;
			TypeDeclaration type = element as TypeDeclaration;
			if (type == null || liteType == null ||
				type.GenericModifier == null)
				return;

			int typeArgsCount = type.GenericModifier.TypeParameters != null ? type.GenericModifier.TypeParameters.Count : 0;
			int cloneArgsCount = liteType.TypeParameters != null ? liteType.TypeParameters.Count : 0;
			if (typeArgsCount != cloneArgsCount)
				return;

			for (int i = 0; i < typeArgsCount; i++)
			{
				TypeParameter typeArg = type.GenericModifier.TypeParameters[i];
				LiteTypeParameterElement cloneArg = liteType.TypeParameters[i] as LiteTypeParameterElement;

				this.AddLocation(cloneArg, typeArg);
			}
		}
		#endregion

		#region AddPrimaryTypeAncestor
		private void AddPrimaryTypeAncestor(LiteTypeElement liteType, TypeDeclaration type)
		{
			if (liteType == null || type == null)
				return;

			if (type.PrimaryAncestorType == null)
				return;

			// 1. Compare full names
			// 2. If equal, then add location
			// 3. Otherwise, if not simple tree, set primary ancestor
			// 4. Otherwise, skip

			if (NamesAreEqual(liteType.PrimaryAncestor, type.PrimaryAncestorType))
			{
				this.AddLocation(liteType.PrimaryAncestor as LiteElement, type.PrimaryAncestorType);
				return;
			}

			// A differing base type is stored only when the lite type has none yet, so an existing
			// primary ancestor is never replaced.
			LiteTypeReferenceExpression lite = Converter.ConvertElement(type.PrimaryAncestorType) as LiteTypeReferenceExpression;
			if (lite != null && liteType.PrimaryAncestor == null)
				liteType.SetPrimaryAncestor(lite);

		}
		#endregion

		#region AddSecondaryTypeAncestors
		/// <summary>
		/// For each parsed secondary ancestor, one of equal name already on the lite type gets this
		/// location; any other is converted and appended.
		/// </summary>
		private void AddSecondaryTypeAncestors(LiteTypeElement liteType, TypeDeclaration type)
		{
			if (liteType == null || type == null)
				return;

			if (type.SecondaryAncestorTypes == null)
				return;

			int cnt = type.SecondaryAncestorTypes != null ? type.SecondaryAncestorTypes.Count : 0;
			if (cnt == 0)
				return;

			for (int i = 0; i < cnt; i++)
			{
				TypeReferenceExpression ancestor = type.SecondaryAncestorTypes[i];
				if (ancestor != null)
				{
					LiteTypeReferenceExpression liteAncestor = null;

					if (this.ContainsSecondaryAncestor(liteType, ancestor, out liteAncestor))
						this.AddLocation(liteAncestor, ancestor);
					else
					{
						liteAncestor = Converter.ConvertElement(ancestor) as LiteTypeReferenceExpression;

						if (liteAncestor != null)
							liteType.AddSecondaryAncestor(liteAncestor);
					}
				}
			}
		}
		#endregion

		#region AddTypeAncestors
		/// <summary>
		/// Non-type inputs give null casts, and both helpers then return without change.
		/// </summary>
		private void AddTypeAncestors(LiteElement liteElement, LanguageElement element)
		{
			if (liteElement == null || element == null)
				return;

			LiteTypeElement liteType = liteElement as LiteTypeElement;
			TypeDeclaration type = element as TypeDeclaration;

			this.AddPrimaryTypeAncestor(liteType, type);
			this.AddSecondaryTypeAncestors(liteType, type);
		}
		#endregion

		#region ContainsAttribute
		/// <summary>
		/// Finds an attribute already on the lite member whose full name equals attr's.
		/// </summary>
		private bool ContainsAttribute(LiteMemberElement member, Attribute attr, out LiteAttributeElement liteAttr)
		{
			liteAttr = null;

			if (member == null || member.Attributes == null)
				return false;

			IAttributeElementCollection attributes = member.Attributes;
			for (int i = 0, attributesCount = attributes.Count; i < attributesCount; i++)
			{
				LiteAttributeElement liteTmp = attributes[i] as LiteAttributeElement;

				if (liteTmp != null && this.NamesAreEqual(liteTmp, attr))
				{
					liteAttr = liteTmp;
					return true;
				}
			}

			return false;
		}
		#endregion

		#region AddAttribute
		/// <summary>
		/// Known attributes gain a location; new ones are converted and added, so attributes from
		/// several partial declarations accumulate on one member.
		/// </summary>
		private void AddAttribute(LiteMemberElement member, Attribute attr)
		{
			if (member == null || attr == null)
				return;

			LiteAttributeElement liteAttr;
			if (this.ContainsAttribute(member, attr, out liteAttr))
			{
				this.AddLocation(liteAttr, attr);
				return;
			}

			liteAttr = Converter.ConvertElement(attr) as LiteAttributeElement;
			if (liteAttr != null)
				member.AddAttribute(liteAttr);

		}
		#endregion

		#region AddAttributes
		/// <summary>
		/// Only attributes of a parsed TypeDeclaration applied to a lite member are merged; other
		/// pairs are ignored.
		/// </summary>
		private void AddAttributes(LiteElement liteElement, LanguageElement element)
		{
			LiteMemberElement member = liteElement as LiteMemberElement;
			TypeDeclaration type = element as TypeDeclaration;

			if (member == null || type == null || type.AttributeCount == 0)
				return;

			for (int i = 0, cnt = type.AttributeCount; i < cnt; i++)
				this.AddAttribute(member, type.Attributes[i] as Attribute);
		}
		#endregion

		#region GetVisibilityWeight
		/// <summary>
		/// Ranks visibilities for GetMaxVisibility: Illegal and unknown values -1, Local and Param
		/// 0, then Private 1, ProtectedInternal 2, Protected 3, Internal 4, Public 5, Published 6.
		/// </summary>
		private int GetVisibilityWeight(MemberVisibility visibility)
		{
			MemberVisibility value = visibility;

			switch (value)
			{
				case MemberVisibility.Illegal: return -1;
				case MemberVisibility.Local: return 0;
				case MemberVisibility.Param: return 0;
				case MemberVisibility.Private: return 1;
				case MemberVisibility.ProtectedInternal: return 2;
				case MemberVisibility.Protected: return 3;
				case MemberVisibility.Internal: return 4;
				case MemberVisibility.Public: return 5;
				case MemberVisibility.Published: return 6;
			} // eswitch

			return -1;
		}
		#endregion

		#region GetVisibilityFromWeight
		/// <summary>
		/// Inverse of GetVisibilityWeight; weight 0 always maps back to Local, and anything outside
		/// -1..6 to Illegal.
		/// </summary>
		private MemberVisibility GetVisibilityFromWeight(int weight)
		{
			int value = weight;

			switch (value)
			{
				case -1: return MemberVisibility.Illegal;
				case 0: return MemberVisibility.Local;
				case 1: return MemberVisibility.Private;
				case 2: return MemberVisibility.ProtectedInternal;
				case 3: return MemberVisibility.Protected;
				case 4: return MemberVisibility.Internal;
				case 5: return MemberVisibility.Public;
				case 6: return MemberVisibility.Published;
			} // eswitch

			return MemberVisibility.Illegal;
		}
		#endregion

		#region GetMaxVisibility
		/// <summary>
		/// Returns the wider of two visibilities by weight; equal weights return first unchanged,
		/// which keeps Param when it is compared with Local. Example: Private (1) and Public (5)
		/// give weight 5, which maps to Public.
		/// </summary>
		private MemberVisibility GetMaxVisibility(MemberVisibility first, MemberVisibility second)
		{
			int firstWeight = GetVisibilityWeight(first);
			int secondWeight = GetVisibilityWeight(second);

			if (firstWeight == secondWeight)
				return first;

			int maxWeight = Math.Max(firstWeight, secondWeight);

			return GetVisibilityFromWeight(maxWeight);
		}
		#endregion

		#region CorrectVisibilityIfNeeded
		/// <summary>
		/// When partial declarations disagree, the lite type keeps the wider visibility: declared
		/// Private in one file and Public in another, it ends up Public.
		/// </summary>
		private void CorrectVisibilityIfNeeded(LiteElement liteElement, LanguageElement element)
		{
			LiteTypeElement liteType = liteElement as LiteTypeElement;
			TypeDeclaration type = element as TypeDeclaration;
			if (liteType == null || type == null)
				return;

			if (liteType.Visibility == type.Visibility)
				return;

			liteType.Visibility = GetMaxVisibility(liteType.Visibility, type.Visibility);
		}
		#endregion

		#region AddQualifiedNamespaceLocations
		/// <summary>
		/// For a namespace declared with a dotted name, gives each registered level a location
		/// whose name range covers only its own segment, walking from the last segment backwards.
		/// Example: A.B.C with the name ending at offset 20 gives C at 19..20, B at 17..18 and A at
		/// 15..16. The arithmetic assumes the whole name is on one line without spaces; the walk
		/// stops at the first level that is not a registered namespace.
		/// </summary>
		private void AddQualifiedNamespaceLocations(LanguageElement element, bool addRootNamespace, SourceFile lFile)
		{
			string fullName = this.GetSymbolFullName(element, addRootNamespace);
			fullName = SourceModelUtils.ReplaceAccessOperators(fullName); // replace : by .

			SourceRange r = element.NameRange; // r -- range that changes with the end moved to the beginning of the parsed namespace
			SourcePoint end = r.End;
			SourcePoint start = SourcePoint.Empty;
			while (fullName != null)
			{
				LiteNamespaceElement ns = ProjectSymbols[fullName] as LiteNamespaceElement;
				if (ns == null)
					return;

				int pos = fullName.LastIndexOf('.'); // contains a position of " current namespace" or -1
				if (pos < 0) // " current namespace" equals to -1
					start = new SourcePoint(end.Line, end.Offset - fullName.Length);
				else
					start = new SourcePoint(end.Line, end.Offset - (fullName.Length - pos) + 1);

				r = new SourceRange(start, end);
				ns.AddLocation(lFile, element.Range, r);

				if (pos < 0)
					return;

				fullName = fullName.Substring(0, pos);
				// The next segment ends one position before the current segment's start, which
				// skips the dot.
				end = new SourcePoint(start.Line, start.Offset - 1);
			} // ewhile
		}
		#endregion

		#region AddQualifiedTypeLocations
		/// <summary>
		/// Same segment walk as AddQualifiedNamespaceLocations, but over any registered element;
		/// the innermost level is skipped when it is a type because the caller records the full
		/// name range on it, while enclosing levels get their segment ranges.
		/// </summary>
		private void AddQualifiedTypeLocations(LanguageElement element, bool addRootNamespace, SourceFile fileNode)
		{
			string fullName = this.GetSymbolFullName(element, addRootNamespace);
			fullName = SourceModelUtils.ReplaceAccessOperators(fullName); // replace : by .
			SourceRange r = element.NameRange; // r -- range that changes with the end moved to the beginning of the parsed namespace

			SourcePoint end = r.End;
			SourcePoint start = SourcePoint.Empty;

			bool isOriginal = true;
			while (fullName != null)
			{
				LiteElement lElement = ProjectSymbols[fullName] as LiteElement;
				if (lElement == null)
					return;

				int index = fullName.LastIndexOf('.');
				if (index < 0)
					start = new SourcePoint(end.Line, end.Offset - fullName.Length);
				else
					start = new SourcePoint(end.Line, end.Offset - (fullName.Length - index) + 1);

				r = new SourceRange(start, end);

				// isOriginal is true only on the first pass, so only the innermost type is
				// skipped.
				bool isType = isOriginal && ElementFilters.IsType(lElement);
				if (!isType)
					lElement.AddLocation(fileNode, element.Range, r);

				if (index < 0)
					return;

				fullName = fullName.Substring(0, index);
				end = new SourcePoint(start.Line, start.Offset - 1);
				isOriginal = false;
			} // ewhile
		}
		#endregion

		#region AddExistingSymbol
		/// <summary>
		/// Merges one more declaration of an already-registered symbol. When the lite element does
		/// not already hold this location, the location is recorded (per segment for dotted names)
		/// and, for types, attributes, ancestors, type parameters, members and visibility are
		/// merged; for namespaces, namespace references and members are.
		/// </summary>
		private void AddExistingSymbol(LiteElement liteElement, LanguageElement element, bool addRootNamespace)
		{
			if (!LiteModelUtils.LocationsAreEqual(liteElement, element))
			{
				SourceFile file = SourceModelUtils.GetSourceFileProxy(element);
				if (ElementFilters.IsNamespace(element) && ElementHasComplexName(element))
					this.AddQualifiedNamespaceLocations(element, addRootNamespace, file);
				else if (ElementFilters.IsType(element) && ElementHasComplexName(element))
				{
					this.AddQualifiedTypeLocations(element, addRootNamespace, file);
					liteElement.AddLocation(file, element.Range, element.NameRange);
				}
				else
					liteElement.AddLocation(file, element.Range, element.NameRange);

				if (ElementFilters.IsType(element))
				{
					this.AddAttributes(liteElement, element);
					this.AddTypeAncestors(liteElement, element);
					this.AddTypeParameters(liteElement, element);
					this.AddSymbolMembers(liteElement, element);
					this.CorrectVisibilityIfNeeded(liteElement, element);
				}

				if (ElementFilters.IsNamespace(element))
				{
					this.AddNamespaceReferences(liteElement as LiteNamespaceElement, element);
					this.AddSymbolMembers(liteElement, element);
				}
			}

			// Runs even when the location was already present, so nested types and namespaces of a
			// re-added declaration are still visited.
			this.AddChildrenSymbols(liteElement, element);
		}
		#endregion

		#region GetSymbolFullName
		/// <summary>
		/// Builds a key with a role, e.g. N.C.M and Prototype give N.C.M!Prototype.
		/// </summary>
		private string GetSymbolFullName(string fullName, string role)
		{
			return fullName + STR_RoleSeparator + role;
		}

		private string GetFullName(string first, string second)
		{
			return first + STR_NameSeparator + second;
		}

		/// <summary>
		/// Only method prototypes have a role; everything else gets the empty role and a plain key.
		/// </summary>
		private string GetSymbolRole(IElement element)
		{
			if (element == null)
				return string.Empty;

			if (element.ElementType == LanguageElementType.MethodPrototype)
				return STR_Prototype;

			return string.Empty;
		}

		private string GetSymbolFullName(IElement element)
		{
			return GetSymbolFullName(element, true);
		}

		/// <summary>
		/// Builds the ProjectSymbols key: the element's FullName, prefixed with the root namespace
		/// only for lite elements when addRootNamespace is set, plus the role suffix. Example: a
		/// lite N.C with root R and the flag on gives R.N.C; a prototype N.C.M gives
		/// N.C.M!Prototype. Null or empty names give null, which callers treat as no symbol.
		/// </summary>
		private string GetSymbolFullName(IElement element, bool addRootNamespace)
		{
			if (element == null)
				return null;

			string name = element.FullName;
			if (name == null || name.Length == 0)
				return null;

			if (addRootNamespace && element is LiteElement)
				name = this.AddRootNamespace(name);

			string role = GetSymbolRole(element);
			if (role != null && role.Length > 0)
				return GetSymbolFullName(name, role);

			return name;
		}
		#endregion

		#region GetRootNamespaceName
		/// <summary>
		/// Null when there is no project or it has no root namespace support; otherwise whatever
		/// the project reports, possibly empty.
		/// </summary>
		private string GetRootNamespaceName()
		{
			ProjectElement project = this.Project;
			if (project == null)
				return null;
			if (!project.SupportsRootNamespace)
				return null;

			return project.RootNamespace;
		}
		#endregion

		#region AddRootNamespace
		/// <summary>
		/// Empty input yields the empty string, not null; without a root namespace the name is
		/// returned as it is.
		/// </summary>
		private string AddRootNamespace(string name)
		{
			if (name == null || name.Length == 0)
				return string.Empty;

			string rootName = GetRootNamespaceName();
			if (rootName == null || rootName.Length == 0)
				return name;

			return GetFullName(rootName, name);
		}
		#endregion

		#region AddSymbol
		private void AddSymbol(LiteElement parent, LanguageElement element)
		{
			// Default path used for file symbols and nested symbols, with the root namespace flag
			// on.
			this.AddSymbol(parent, element, true);
		}

		/// <summary>
		/// Central entry for one parsed type or namespace: a key not yet in ProjectSymbols creates
		/// a new symbol, otherwise the declaration is merged into the existing one. With
		/// addRootNamespace on, the root namespace records the element's file afterwards. Elements
		/// with an empty key are ignored.
		/// </summary>
		private void AddSymbol(LiteElement parent, LanguageElement element, bool addRootNamespace)
		{
			string fullName = GetSymbolFullName(element, addRootNamespace);
			if (fullName == null || fullName.Length == 0)
				return;

			object symbol = ProjectSymbols[fullName];
			if (symbol == null)
				this.AddNewSymbol(parent, element, addRootNamespace);
			else
				AddExistingSymbol(symbol as LiteElement, element, addRootNamespace);

			if (addRootNamespace)
				AddLocationToRootNamespace(element);
		}
		#endregion

		#region AddLocationToRootNamespace
		/// <summary>
		/// Makes the root namespace and each of its ancestors list the element's disk file once,
		/// with empty ranges; elements without a file proxy, or projects without a registered root
		/// namespace, are skipped.
		/// </summary>
		private void AddLocationToRootNamespace(LanguageElement element)
		{
			if (element == null)
				return;

			string rootName = GetRootNamespaceName();
			if (rootName == null || rootName.Length == 0)
				return;

			LiteElement root = ProjectSymbols[rootName] as LiteElement;
			if (root == null)
				return;

			SourceFile file = element.FileNode;
			file = SourceModelUtils.GetSourceFileProxy(file);
			if (file == null)
				return;

			if (!this.FilesAreContain(root.Files, file.Name))
				root.AddLocation(file, SourceRange.Empty, SourceRange.Empty);

			this.AddLocationToParents(root, file, SourceRange.Empty, SourceRange.Empty, true);
		}
		#endregion

		#region AddToProjectSymbols
		/// <summary>
		/// Registers each top-level type or namespace of a file as a root-level symbol; other
		/// elements and those without a Project are skipped.
		/// </summary>
		private void AddToProjectSymbols(LanguageElementCollection symbols)
		{
			if (symbols == null)
				return;

			for (int i = 0, cnt = symbols.Count; i < cnt; i++)
			{
				LanguageElement symbol = symbols[i];
				if (symbol != null && symbol.Project != null && ElementFilters.IsTypeOrNamespace(symbol))
					AddSymbol(null, symbol);
			}
		}
		#endregion

		#region AddToFileReferencesCache
		/// <summary>
		/// Stores a fresh reference cache for the file under its proxy. Pages and XAML files pass
		/// their collected symbols explicitly; code files let the cache be built from the parsed
		/// file.
		/// </summary>
		private void AddToFileReferencesCache(SourceFile proxy, SourceFile parsedFile,
												LanguageElementCollection symbols, bool addAsRoot)
		{
			if (proxy == null)
				return;

			object old = FileTables[proxy];
			// The old entry is removed first because Hashtable.Add throws when the key exists.
			if (old != null)
				FileTables.Remove(proxy);

			FileReferencesCache cache = null;

			if (addAsRoot)
				cache = FileReferencesCache.Create(proxy, parsedFile, symbols, IsCaseSensitive);
			else
				cache = FileReferencesCache.Create(proxy, parsedFile, IsCaseSensitive);
			
			FileTables.Add(proxy, cache);
		}
		#endregion

		#region RemoveChildren
		/// <summary>
		/// Removes this file's location from each child of symbol through RemoveChild.
		/// </summary>
		private void RemoveChildren(LiteElement symbol, SourceFile proxy)
		{
			if (symbol == null || proxy == null)
				return;

			IElementCollection children = symbol.Children;
			if (children == null)
				return;

			for (int i = 0, chCount = children.Count; i < chCount; i++)
				RemoveChild(children[i] as LiteElement, proxy);
		}
		#endregion

		#region IsContainedIn
		/// <summary>
		/// True when any file of symbol has exactly the proxy's name; this comparison is
		/// case-sensitive, unlike FilesAreContain.
		/// </summary>
		private bool IsContainedIn(LiteElement symbol, SourceFile proxy)
		{
			if (symbol == null || proxy == null)
				return false;

			ISourceFileCollection files = symbol.Files;
			int fileIndex = this.GetFileIndex(files, proxy);
			
			return fileIndex >= 0;
		}
		#endregion

		#region GetFileIndex
		/// <summary>
		/// Index of the first file whose name matches proxy's exactly, or -1.
		/// </summary>
		private int GetFileIndex(ISourceFileCollection files, SourceFile proxy)
		{
			if (files == null || proxy == null)
				return -1;

			for (int i = 0, cnt = files.Count; i < cnt; i++)
			{
				ISourceFile file = files[i];
				if (string.Compare(file.Name, proxy.Name, false) == 0)
					return i;
			}

			return -1;
		}
		#endregion

		#region RemoveChild
		/// <summary>
		/// Removes the first location symbol has in the file. A solid element is then detached from
		/// its parent; any other element is detached once it has no files left, and otherwise the
		/// same removal continues into its children.
		/// </summary>
		private void RemoveChild(LiteElement symbol, SourceFile proxy)
		{
			if (!this.IsContainedIn(symbol, proxy))
				return;

			ISourceFileCollection files = symbol.Files;

			int fileIndex = this.GetFileIndex(files, proxy);
			symbol.RemoveLocationAt(fileIndex);

			if (symbol is LiteSolidElement)
			{
				RemoveFromParent(symbol);
				return;
			}

			files = symbol.Files;

			// fixes an exception that happends when two files of a project contain the same namespace.
			// Now this fix will probably leave some jots, but the problem with the exception will be solved.
			if (files == null || files.Count == 0)
			{
				RemoveFromParent(symbol);
				return;
			}
			RemoveChildren(symbol, proxy);
		}
		#endregion

		#region RemoveFromParent
		/// <summary>
		/// Detaches symbol: root elements, whose parent is the Project, leave RootElements, and
		/// others are replaced with null in a parent that implements IElementModifier.
		/// </summary>
		private void RemoveFromParent(LiteElement symbol)
		{
			IElement parent = symbol.Parent;
			if (parent == null)
				return;

			if (parent != Project)
			{
				IElementModifier modifier = parent as IElementModifier;
				if (modifier != null)
					modifier.ReplaceChild(symbol, null);
			}
			else
			{
				RemoveFromRootElements(symbol);
			}

			symbol.SetParent(null);
		}
		#endregion

		#region RemoveSymbol
		/// <summary>
		/// Removes every location symbol has in the file, then the file's parts of its children,
		/// and detaches symbol once it has no files left. Returns true only in that last case, so
		/// ClearProjectSymbols(proxy) drops the key just for symbols left empty; symbols still
		/// declared in other files keep their key.
		/// </summary>
		private bool RemoveSymbol(SourceFile proxy, object key, LiteElement symbol)
		{
			if (proxy == null || key == null || symbol == null)
				return false;
			lock (symbol)
			{
				ISourceFileCollection files = symbol.Files;
				int fileIndex = this.GetFileIndex(files, proxy);
				while (fileIndex >= 0)
				{
					symbol.RemoveLocationAt(fileIndex);

					// The index is looked up again after each removal because removing a location
					// shifts the later ones.
					files = symbol.Files;
					fileIndex = this.GetFileIndex(files, proxy);
				}

				this.RemoveChildren(symbol, proxy);

				// fixes an exception that happends when two files of a project contain the same namespace.
				// Now this fix will probably leave some jots, but the problem with the exception will be solved.
				files = symbol.Files;
				if (files == null || files.Count == 0)
					RemoveFromParent(symbol);
				else
					return false;
			};

			return true;
		}
		#endregion

		#region GetAssemblyPaths
		/// <summary>
		/// Resolves each assembly name to a path through the shared AssemblyReferenceManager,
		/// keeping the order.
		/// </summary>
		private StringCollection GetAssemblyPaths(StringCollection names)
		{
			StringCollection paths = new StringCollection();
			for (int i = 0; i < names.Count; i++)
				paths.Add(AssemblyReferenceManager.Instance.GetAssemblyPath(names[i]));

			return paths;
		}
		#endregion

		/// <summary>
		/// Null-safe access to the assembly model that completes an element.
		/// </summary>
		private IAssemblyModel GetAssemblyModel(IElement element)
		{
			if (element == null)
				return null;

			return element.AssemblyModel;
		}

		#region IsInsideWebSite
		/// <summary>
		/// True for files of a web site project; such files skip the build-action check.
		/// </summary>
		private bool IsInsideWebSite(SourceFile file)
		{
			if (file == null)
				return false;

			ProjectElement prj = file.Project;
			return prj != null && prj.IsWebSite;
		}
		#endregion

		#region IsAspxFile
		/// <summary>
		/// True for .aspx and .master files in any case, or for a file with an extension whose
		/// AspPageLanguage is known; a file without an extension is never treated as a page.
		/// </summary>
		private bool IsAspxFile(SourceFile file)
		{
			if (file == null || file.Name == null)
				return false;

			string fileName = file.Name;

			string ext = Path.GetExtension(fileName);
			if (ext == null || ext.Length == 0)
				return false;
			if (string.Compare(ext, ".aspx", true) == 0)
				return true;
			if (string.Compare(ext, ".master", true) == 0)
				return true;

			DotNetLanguageType type = file.AspPageLanguage;
			if (type != DotNetLanguageType.Unknown)
				return true;

			return false;
		}
		#endregion

		#region IsAspxCodeBehind
		/// <summary>
		/// Matches names such as Default.aspx.cs by the .aspx. substring.
		/// </summary>
		private bool IsAspxCodeBehind(SourceFile file)
		{
			if (file == null)
				return false;

			string fileName = file.Name;

			return fileName != null && fileName.Contains(".aspx.");
		}
		#endregion

		#region IsXamlFile
		/// <summary>
		/// True only for a .xaml extension, in any case.
		/// </summary>
		private bool IsXamlFile(SourceFile file)
		{
			if (file == null || file.Name == null)
				return false;

			string fileName = file.Name;

			string ext = Path.GetExtension(fileName);
			if (ext == null || ext.Length == 0)
				return false;
			if (string.Compare(ext, ".xaml", true) == 0)
				return true;

			return false;
		}
		#endregion

		#region GetAspNuggetsTree
		/// <summary>
		/// The file's inline code tree, added as one symbol of a page.
		/// </summary>
		private LanguageElement GetAspNuggetsTree(SourceFile file)
		{
			if (file == null)
				return null;

			return file.Code;
		}
		#endregion

		#region GetAspxSymbols
		/// <summary>
		/// Collects what a page contributes: expressions from page, register and master directives,
		/// the top-level contents of script blocks, the inline code tree, and the server controls,
		/// which are grouped under a synthetic page class when one can be made.
		/// </summary>
		private LanguageElementCollection GetAspxSymbols(SourceFile file)
		{
			if (file == null)
				return null;

			LanguageElementCollection symbols = new LanguageElementCollection();

			LanguageElementCollection refs = this.GetAspxDirectiveReferences(file);
			if (refs != null)
				symbols.AddRange(refs);

			ElementTypeFilter filter = new ElementTypeFilter(typeof(HtmlScriptDefinition));
			ElementEnumerable en = new ElementEnumerable(file, filter, true);
			foreach (LanguageElement element in en)
			{
				if (element is HtmlScriptDefinition)
					symbols.AddRange(element.Nodes);
			}

			LanguageElement code = GetAspNuggetsTree(file);
			if (code != null)
				symbols.Add(code);

			LanguageElementCollection controls = this.GetServerControls(file);
			if (controls != null && controls.Count > 0)
				symbols.AddRange(controls);

			return symbols;
		}
		#endregion

		#region GetXamlSymbols
		/// <summary>
		/// Collects XAML controls as fields of the class named by the file's Class attribute; the
		/// qualifier is the prefix the file uses for the XAML language namespace and is used to
		/// build qualified attribute names.
		/// </summary>
		private LanguageElementCollection GetXamlSymbols(SourceFile file)
		{
			if (file == null)
				return null;

			LanguageElementCollection symbols = new LanguageElementCollection();

			string nameQualifier = SourceModelUtils.GetXamlXmlnsQualifier(file, "http://schemas.microsoft.com/winfx/2006/xaml");
			LanguageElementCollection controls = this.GetXamlControls(file, nameQualifier);
			if (controls != null && controls.Count > 0)
				symbols.AddRange(controls);

			return symbols;
		}

		/// <summary>
		/// Returns null when no class is declared. Otherwise every HTML or server-control element
		/// becomes a field added to that class, and the result holds the class plus, for a dotted
		/// class name, its namespace.
		/// </summary>
		private LanguageElementCollection GetXamlControls(SourceFile file, string nameQualifier)
		{
			if (file == null)
				return null;

			LanguageElementCollection result = new LanguageElementCollection();

			// a base class is always last for *default.xaml.xml
			Namespace classNamespace;
			Class baseClass = GetXamlBaseClass(file, nameQualifier, out classNamespace);
			if (baseClass == null)
				return null;

			LanguageElementType[] types = { LanguageElementType.HtmlElement,
											LanguageElementType.ServerControlElement };

			ElementEnumerable en = new ElementEnumerable(file, types, true);
			foreach (HtmlElement curNode in en)
			{
				LanguageElement declaration = GetXamlControlDeclaration(curNode, nameQualifier);
				if (declaration != null)
				{
					if (baseClass != null)
						baseClass.AddNode(declaration);
					else
						result.Add(declaration);
				}
			}

			if (baseClass != null)
				result.Add(baseClass);

			if (classNamespace != null)
				result.Add(classNamespace);

			return result;
		}

		/// <summary>
		/// Turns every element picked by ServerControlFilter into a field; with a page base class
		/// they become its members and only the class is returned, otherwise the fields are
		/// returned on their own.
		/// </summary>
		private LanguageElementCollection GetServerControls(SourceFile file)
		{
			if (file == null)
				return null;

			// Maps registered tag prefixes to namespaces for GetAspxServerControlType.
			Hashtable tagPrefixHash = this.GetAspxTagPrefixHash(file);

			LanguageElementCollection symbols = new LanguageElementCollection();

			IElementFilter filter = new ServerControlFilter();
			ElementEnumerable en = new ElementEnumerable(file, filter, true);
            // all the controls are based in the page class
			Class aspxBaseClass = GetAspxPageBaseClass(file);
			foreach (HtmlElement curNode in en)
			{
				LanguageElement declaration = GetAspxServerControlDeclaration(curNode, tagPrefixHash);
				if (declaration != null)
				{
					if (aspxBaseClass != null)
						aspxBaseClass.AddNode(declaration);
					else
						symbols.Add(declaration);
				}
			}

			if (aspxBaseClass != null)
				symbols.Add(aspxBaseClass);

			return symbols;
		}

		/// <summary>
		/// Selects server controls, form elements and HTML elements with script code in any
		/// attribute.
		/// </summary>
		private class ServerControlFilter : ElementFilterBase
		{
			private bool ContainsScriptCode(HtmlElement element)
			{
				if (element == null)
					return false;

				for (int i = 0, cnt = element.Attributes.Count; i < cnt; i++)
				{
					HtmlAttribute attr = element.Attributes[i];
					if (attr.ScriptCode != null && attr.ScriptCode.Count > 0)
						return true;
				}
				return false;
			}

			public override bool Apply(IElement element)
			{
				if (element == null)
					return false;

				if (element is ServerControlElement)
					return true;

				if (!(element is HtmlElement))
					return false;

				// The form tag name is compared ignoring case.
				return string.Compare(element.Name, "form", true) == 0 || ContainsScriptCode(element as HtmlElement);
			}
		}
		#endregion

		#region public GetAspxTagPrefixHash
		/// <summary>
		/// Maps each Register directive's tagprefix to its namespace; directives missing either
		/// value are ignored, and for a repeated prefix the first directive wins.
		/// </summary>
		public Hashtable GetAspxTagPrefixHash(SourceFile file)
		{
			if (file == null)
				return null;

			Hashtable tagPrefixHash = new Hashtable();

			ElementEnumerable en = new ElementEnumerable(file, LanguageElementType.RegisterDirective);
			foreach (RegisterDirective directive in en)
			{
				HtmlAttribute prefixAttr = directive.Attributes["tagprefix"];
				if (prefixAttr != null && prefixAttr.Value != null)
				{
					HtmlAttribute namespaceAttr = directive.Attributes["namespace"];
					if (namespaceAttr != null && namespaceAttr.Value != null)
					{
						if (!tagPrefixHash.Contains(prefixAttr.Value))
							tagPrefixHash.Add(prefixAttr.Value, namespaceAttr.Value);
					}
				}
			}

			return tagPrefixHash;
		}
		#endregion

		#region GetAspxAttributeExpression
		/// <summary>
		/// Parses an attribute's value as an expression in the page's language, starting at the
		/// value's own line and offset so the expression's ranges point into the file, and parents
		/// it to the file. Null when the attribute is absent or the value does not parse.
		/// </summary>
		private Expression GetAspxAttributeExpression(SourceFile file, HtmlElement node, string attributeName)
		{
			if (node == null)
				return null;

			HtmlAttribute attr = node.Attributes[attributeName];
			if (attr == null)
				return null;

			string value = attr.Value;
			SourceRange range = attr.ValueRange;

			ILanguageService service = ParserServices.LanguageService;
			string langId = service.GetLanguageID(file.AspPageLanguage);

			Expression expression = service.ParseExpression(value, range.Start.Line, range.Start.Offset, langId);
			if (expression == null)
				return null;
			expression.SetParent(file);

			return expression;
		}
		#endregion

		#region GetAspxNodeAttributeSymbols
		/// <summary>
		/// Expressions for a directive's inherits and namespace attributes, where present.
		/// </summary>
		private LanguageElementCollection GetAspxNodeAttributeSymbols(SourceFile file, HtmlElement page)
		{
			if (page == null)
				return null;

			LanguageElementCollection symbols = new LanguageElementCollection();

			Expression classExpression = GetAspxAttributeExpression(file, page, "inherits");

			if (classExpression != null)
				symbols.Add(classExpression);

			Expression nsExpression = GetAspxAttributeExpression(file, page, "namespace");
			if (nsExpression!= null)
				symbols.Add(nsExpression);

			return symbols;
		}
		#endregion

		#region GetAspxDirectiveReferences
		/// <summary>
		/// Gathers attribute expressions from all page, register and master directives in the file.
		/// </summary>
		private LanguageElementCollection GetAspxDirectiveReferences(SourceFile file)
		{
			if (file == null)
				return null;

			LanguageElementCollection symbols = new LanguageElementCollection();

			LanguageElementType[] types = { LanguageElementType.PageDirective,
											LanguageElementType.RegisterDirective,
											LanguageElementType.MasterDirective };

			ElementEnumerable en = new ElementEnumerable(file, types, true);
			foreach (HtmlElement directive in en)
			{
				LanguageElementCollection nodeSymbols = GetAspxNodeAttributeSymbols(file, directive);
				if (nodeSymbols != null)
					symbols.AddRange(nodeSymbols);
			}

			return symbols;
		}
		#endregion

		#region GetAspxPageBaseClass
		/// <summary>
		/// Builds a synthetic class named by the page's base type and spanning the whole file; null
		/// when there is no language service, it lacks partial classes, or the page names no base
		/// type.
		/// </summary>
		private Class GetAspxPageBaseClass(SourceFile fileNode)
		{
			if (fileNode == null)
				return null;

			if (!ParserServices.HasLanguageService)
				return null;

			ILanguageService service = ParserServices.LanguageService;
			if (!service.SupportsPartialClasses())
				return null;

			string name = fileNode.AspPageBaseType;
			if (name == null || name.Length == 0)
				return null;

			SourceRange range = fileNode.Range;

			Class pageClass = new Class(name);
			pageClass.SetParent(fileNode);
			pageClass.SetRange(range);
			return pageClass;
		}
		#endregion

		#region GetXamlBaseClass

		/// <summary>
		/// Reads the first attribute whose name equals the qualified Class name and builds a class
		/// spanning the file, with the attribute value's range as its name range; a dotted value is
		/// split into namespace and class. Null without a language service that supports partial
		/// classes or without such an attribute.
		/// </summary>
		private Class GetXamlBaseClass(SourceFile file, string nameQualifier, out Namespace ns)
		{
			ns = null;

			if (file == null)
				return null;

			if (!ParserServices.HasLanguageService)
				return null;

			ILanguageService service = ParserServices.LanguageService;
			if (!service.SupportsPartialClasses())
				return null;

			string name = string.Empty;
			SourceRange nameRange = SourceRange.Empty;

			// search through Attribute elements
			ElementEnumerable en = new ElementEnumerable(file, LanguageElementType.HtmlAttribute, true);
			string strXmlNsClass = SourceModelUtils.GetXamlQualifiedName("Class", nameQualifier);
			foreach (HtmlAttribute curNode in en)
			{
				if (curNode.Name == strXmlNsClass)
				{
					name = curNode.Value;
					nameRange = curNode.ValueRange;
					break;
				}
			}
			
			if (string.IsNullOrEmpty(name))
				return null;
			
			// X.Y.Class ?
			if (name.Contains("."))
				return GetXamlBaseClassWithNamespace(name, nameRange, file, out ns);

			SourceRange fRange = file.Range;
			Class tmpClass = new Class(name);
			tmpClass.SetParent(file);
			tmpClass.SetRange(fRange);
			tmpClass.NameRange = nameRange;
			return tmpClass;

		}

		/// <summary>
		/// Splits a dotted class name at its last dot into a namespace and a class nested in it,
		/// deriving both name ranges from nameRange. Example: A.B.Main at 10..18 gives lastDot 4,
		/// class Main at 14..18 and namespace A.B at 10..13.
		/// </summary>
		private Class GetXamlBaseClassWithNamespace(string name, SourceRange nameRange, SourceFile file, out Namespace newNamespace)
		{
			newNamespace = null;

			// no qualified name -- error
			if (string.IsNullOrEmpty(name) || !name.Contains(".") 
				|| nameRange.IsEmpty || file == null)
				return null;

			int lastDot = name.LastIndexOf(".") + 1;

			string classNameOnly = name.Remove(0, lastDot);
			SourceRange classNameRange = new SourceRange(nameRange.Start.Line,
															nameRange.Start.Offset + lastDot,
															nameRange.End.Line,
															nameRange.End.Offset);

			string nameSpace = name.Substring(0, lastDot - 1);
			SourceRange nameSpaceRange = new SourceRange(
															nameRange.Start.Line, 
															nameRange.Start.Offset,
															nameRange.End.Line,
															nameRange.End.Offset - classNameOnly.Length - 1);

			newNamespace = new Namespace(nameSpace);
			newNamespace.SetParent(file);
			newNamespace.SetRange(file.Range);
			newNamespace.NameRange = nameSpaceRange;

			Class tmpClass = new Class(classNameOnly);
			tmpClass.SetParent(newNamespace);
			tmpClass.SetRange(newNamespace.Range);
			tmpClass.NameRange = classNameRange;
			newNamespace.AddNode(tmpClass);

			return tmpClass;
		}

		#endregion

		#region GetXamlControlDeclaration
		/// <summary>
		/// Turns one XAML element into a field typed by its tag name and named by its qualified
		/// Name attribute; without that attribute the name is empty and the tag's name range is
		/// used. Attributes other than the excluded ones become reference expressions inside the
		/// field.
		/// </summary>
		private LanguageElement GetXamlControlDeclaration(HtmlElement node, string nameQualifier)
		{
			if (node == null)
				return null;

			HtmlAttribute id = node.Attributes[SourceModelUtils.GetXamlQualifiedName("Name", nameQualifier)]; // aka id in aspx
			string id2 = string.Empty;
			SourceRange idRange = node.NameRange;
			
			if (id != null)
			{
				id2 = id.Value;
				idRange = id.ValueRange;
			}

			// Class I, e.g. Button
			string type = node.Name;

			SourceFile file = node.FileNode;
			Variable variable = new Variable(type, id2);
			if (file != null)
				variable.SetParent(file);
			AddXamlFieldExpresions(variable, node, nameQualifier);
			variable.IsAspxTag = true;
			variable.IsRunAtServer = true;
			variable.SetRange(node.Range);
			variable.NameRange = idRange;

			// .NET Type reference, e.g. System.Button
			TypeReferenceExpression typeReference = new TypeReferenceExpression(type);
			variable.MemberTypeReference = typeReference;
			variable.AddDetailNode(typeReference);

			return variable;
		}
		#endregion

		#region GetAspxServerControlDeclaration
		/// <summary>
		/// Turns one server control into a field whose type comes from GetAspxServerControlType;
		/// controls without a resolvable type give null.
		/// </summary>
		private LanguageElement GetAspxServerControlDeclaration(HtmlElement control, Hashtable tagPrefixHash)
		{
			if (control == null)
				return null;

			HtmlAttribute id = GetAspxServerControlId(control); // aka id in aspx
			string id2 = string.Empty;
			if (id != null)
				id2 = id.Value;

			SourceRange idRange = control.NameRange;
			if (id != null)
				idRange = id.ValueRange;

			// Class I, e.g. Button
			string type = GetAspxServerControlType(control, tagPrefixHash);
			if (type == null || type.Length == 0)
				return null;

			// True when the project is not a web site; then the field is unnamed and its id is
			// carried by a reference expression instead.
			bool isWebProject = this.Project != null && !this.Project.IsWebSite;

			SourceFile file = control.FileNode;

			// use field with no name in web projects, so all the controls will be shown
			// in the outline as a type members
			string id3 = isWebProject ? "" : id2;

			Variable variable = new Variable(type, id3);
			if (file != null)
				variable.SetParent(file);
			variable.SetRange(control.Range);
			variable.NameRange = idRange;

			// adding all the <%#, <%=, ..., constructions inside a control tag
			this.AddAspxFieldExpresionsOrScriptCode(variable, control);

			// Add the name at the end of FieldExpressions, so the variable will 
            // continue its scope through all the class
            ElementReferenceExpression en;
			if (isWebProject)
			{
                en = new ElementReferenceExpression(id2);
				en.SetRange(idRange);
				en.NameRange = idRange;
				variable.AddNode(en);
				variable.NameRange = SourceRange.Empty;
			}

			variable.IsAspxTag = true;
			// Any runat attribute counts, whatever its value.
			variable.IsRunAtServer = !(control.Attributes["runat"] == null); // can, for example, be runat='Server'

			// .NET Type reference, e.g. System.Button
			TypeReferenceExpression typeReference = new TypeReferenceExpression(type);
			variable.MemberTypeReference = typeReference;
			variable.AddDetailNode(typeReference);

			return variable;
		}
		#endregion

		#region AddScriptCode
		/// <summary>
		/// Adds clones of the attribute's script nodes to the field rather than the attribute's own
		/// nodes.
		/// </summary>
		private void AddScriptCode(Variable field, HtmlAttribute attr)
		{
			if (field == null || attr == null || attr.ScriptCode == null)
				return;

			for (int j = 0, cntCode = attr.ScriptCode.Count; j < cntCode; j++)
			{
				LanguageElement code = attr.ScriptCode[j];
				if (code != null)
				{
					LanguageElement clone = code.Clone() as LanguageElement;
					if (clone != null)
						field.AddNode(clone);
				}
			}
		}
		#endregion

		#region AddAspxFieldExpresionsOrScriptCode
		/// <summary>
		/// Attributes carrying script code contribute that code; others contribute a reference
		/// expression spanning their value when their lower-cased name passes
		/// IsAspxFieldExpression.
		/// </summary>
		private void AddAspxFieldExpresionsOrScriptCode(Variable field, HtmlElement control)
		{
			if (field == null || control == null)
				return;

			HtmlAttributeCollection attributes = control.Attributes;
			if (attributes == null || attributes.Count == 0)
				return;

			foreach (HtmlAttribute attr in attributes)
			{
				if (attr.ScriptCode != null && attr.ScriptCode.Count > 0)
					this.AddScriptCode(field, attr);
				else
				{
					string name = attr.Name;
					if (name == null || name.Length == 0)
					continue;

					name = name.ToLower();
					if (IsAspxFieldExpression(name))
					{
						ElementReferenceExpression clone = new ElementReferenceExpression(attr.Value);
						clone.SetRange(attr.ValueRange);
						clone.NameRange = attr.ValueRange;
						field.AddNode(clone);
					}
				}
			}
		}
		#endregion

		#region AddXamlFieldExpresions
		/// <summary>
		/// Every attribute except those IsXamlFieldExpression picks out becomes a reference
		/// expression spanning its value.
		/// </summary>
		private void AddXamlFieldExpresions(Variable field, HtmlElement control, string nameQualifier)
		{
			if (field == null || control == null)
				return;

			HtmlAttributeCollection attributes = control.Attributes;
			if (attributes == null || attributes.Count == 0)
				return;

			foreach (HtmlAttribute attr in attributes)
			{
				string name = attr.Name.ToLower();
				if (name == null || name.Length == 0)
					continue;

				// everything except xmlns, title, Class, Content goes to FieldExpression
				if (!IsXamlFieldExpression(name, nameQualifier.ToLower()))
				{
					ElementReferenceExpression clone = new ElementReferenceExpression(attr.Value);
					clone.SetRange(attr.ValueRange);
					clone.NameRange = attr.ValueRange;
					field.AddNode(clone);
				}
			}
		}
		#endregion

		#region IsAspxFieldExpression
		/// <summary>
		/// True for attribute names whose value names code: anything starting with on, such as
		/// onclick, and the listed attributes that name controls, placeholders or the inherited
		/// class. Expects a lower-cased name.
		/// </summary>
		private bool IsAspxFieldExpression(string name)
		{
			if (name == null || name.Length == 0)
				return false;

			if (name.StartsWith("on"))
				return true;
			if (name == "defaultbutton")
				return true;
			if (name == "controltovalidate")
				return true;
			if (name == "associatedcontrolid")
				return true;
			if (name == "contentplaceholderid")
				return true;
			if (name == "inherits")
				return true;
			return false;
		}
		#endregion

		#region IsXamlFieldExpression
		/// <summary>
		/// Returns true for the attributes the caller leaves out: title, xmlns, content and the
		/// qualified class attribute; the caller adds a reference only on false.
		/// </summary>
		private bool IsXamlFieldExpression(string name, string nameQualifier)
		{
			if (name == null || name.Length == 0)
				return false;

			if (name == "title" || name == "xmlns" ||
				name == SourceModelUtils.GetXamlQualifiedName("class", nameQualifier) ||
				name == "content")
				return true;
			return false;
		}
		#endregion

		#region GetAspxServerControlId
		/// <summary>
		/// The control's id attribute, or null.
		/// </summary>
		private HtmlAttribute GetAspxServerControlId(HtmlElement control)
		{
			if (control == null)
				return null;

			return control.Attributes["id"];
		}
		#endregion

		#region public GetAspxServerControlType
		/// <summary>
		/// Resolves a control's type name. An explicit type attribute wins and a tag without a
		/// prefix is returned as it is. The asp prefix maps into System.Web.UI.WebControls, a
		/// registered prefix to its namespace, and an unknown prefix to the bare member. Examples:
		/// asp:Button gives System.Web.UI.WebControls.Button; uc:Menu with uc registered to
		/// X.Controls gives X.Controls.Menu.
		/// </summary>
		public string GetAspxServerControlType(HtmlElement control, Hashtable tagPrefixHash)
		{
			if (control == null)
				return null;

			HtmlAttribute type = control.Attributes["type"];
			// for HTML controls you can't get a correct type from tagName
			// instead you can get it from <.. type = 'const char *' ...> attribute
			if (type != null)
				return type.Value;

			string str = control.Name;
			int length = str.IndexOf(":");
			// No colon, or a colon at position 0, returns the whole tag name.
			if (length <= 0)
				return str;

			string member = str.Substring(length + 1);
			string prefix = str.Substring(0, length);

			if (string.Compare(prefix, "asp", true) == 0) 
				return "System.Web.UI.WebControls." + member;

			if (tagPrefixHash.Contains(prefix))
			{
				string name = tagPrefixHash[prefix] as string;
				return name + "." + member;
			}

			return member;
		}
		#endregion

		#region GetCodeFileSymbols
		/// <summary>
		/// Code files contribute only their top-level types, namespaces, elaborated type references
		/// and template modifiers; deeper declarations are reached through these.
		/// </summary>
		private LanguageElementCollection GetCodeFileSymbols(SourceFile file)
		{
			LanguageElementCollection symbols = new LanguageElementCollection();

			for (int i = 0, cnt = file.NodeCount; i < cnt; i++)
			{
				LanguageElement le = file.Nodes[i] as LanguageElement;
				if (le != null)
				{
					if (ElementFilters.IsTypeOrNamespace(le) ||
						le is ElaboratedTypeReference || 
						le is TemplateModifier) // for Num.Integer.IsEven()
						symbols.Add(le);
				}
			}

			return symbols;
		}
		#endregion

		#region ParserThreadIsActive
		/// <summary>
		/// Lookups against the index are refused while the parser thread is parsing.
		/// </summary>
		private bool ParserThreadIsActive()
		{
			return ParseWorkerThread.Instance.IsParsing;
		}
		#endregion

		#region FilesAreContain
		private bool FilesAreContain(ISourceFileCollection files, string fileName)
		{
			int fileIndex;
			return this.FilesAreContain(files, fileName, out fileIndex);
		}

		/// <summary>
		/// Finds the first file whose name matches ignoring case; fileIndex is -1 when none does.
		/// </summary>
		private bool FilesAreContain(ISourceFileCollection files, string fileName, out int fileIndex)
		{
			fileIndex = -1;
			if (files == null)
				return false;

			for (int i = 0; i < files.Count; i++)
			{
				if (string.Compare(files[i].Name, fileName, true) == 0)
				{
					fileIndex = i;
					return true;
				}
			}

			return false;
		}
		#endregion

		// this version of FindElementInSnapshotStructure is looking through the main Project structure (PSMC::RootProjectSymbols)
		#region FindElementInSnapshotStructure
		private IElement FindElementInSnapshotStructure(ISourceFile fileNode, IElement element, SourcePoint nameLocation)
		{
			// Order: refuse while parsing, bring invalidated files up to date, search the file's
			// own reference cache, then the merged project tree.
			if (fileNode == null)
				return null;

			if (ParserThreadIsActive())
				return null;

			SyncProjectSymbols();

			IElement found = FindElementInFileSnapshotStructure(fileNode, element, nameLocation);
			if (found != null)
				return found;

			if (_RootElements == null || _RootElements.Count == 0)
				return null;

			return FindElementInSnapshotStructure(_RootElements, fileNode.Name, element, nameLocation);
		}
		#endregion

		// this version of FindElementInSnapshotStructure is looking through the structure (FileReferencesCache::LiteElements) corresponding to one file (ISourceFile)
		#region FindElementInFileSnapshotStructure
		private IElement FindElementInFileSnapshotStructure(ISourceFile fileNode, IElement element, SourcePoint nameLocation)
		{
			// Searches only the lite elements cached for this file; files without a cache give
			// null.
			if (fileNode == null || element == null)
				return null;

			FileReferencesCache cache = FileTables[fileNode] as FileReferencesCache;
			if (cache == null)
				return null;

			IElementCollection scopes = cache.LiteElements;
			return FindElementInSnapshotStructure(scopes, fileNode.Name, element, nameLocation);
		}
		#endregion

		#region CompareLocations
		/// <summary>
		/// True when both elements have the same name and the same name range at position index.
		/// </summary>
		private bool CompareLocations(IElement first, IElement second, int index)
		{
			if (first == null || second == null)
				return false;

			if (first.Name != second.Name)
				return false;

			if (first.NameRanges == null || first.NameRanges.Count <= index)
				return false;

			if (second.NameRanges == null || second.NameRanges.Count <= index)
				return false;

			if (first.NameRanges[index] != second.NameRanges[index])
				return false;

			return true;
		}

		#endregion

		#region ElementIsLambdaExpression
		/// <summary>
		/// Lambdas, lite or parsed, are never returned as a match by position.
		/// </summary>
		private bool ElementIsLambdaExpression(IElement element)
		{
			return element != null && (element is LiteLambdaExpression || element is LambdaExpression);
		}
		#endregion

		#region ElementIsInExpression
		private bool ElementIsInExpression(IElement element)
		{
			return element != null && (element is LiteInExpression || element is InExpression);
		}
		#endregion

		#region FindElementInSnapshotStructure
		/// <summary>
		/// Depth-first search for the scope whose name range in the given file starts at
		/// nameLocation. For each scope the location belonging to that file is found: position 0
		/// when the first file matches, else the matching position in Files; scopes not in the file
		/// are skipped with their subtrees. Example: a partial class with locations in F1 and F2,
		/// searched in F2, compares NameRanges[1].
		/// </summary>
		private IElement FindElementInSnapshotStructure(IElementCollection scopes, string fileName,
														IElement element, TextPoint nameLocation)
		{
			for (int i = 0, cnt = scopes.Count; i < cnt; i++)
			{
				IElement scope = scopes[i];
				ISourceFile file = scope.FirstFile;
				if (file == null)
					continue;

				int fileIndex = -1;
				if (string.Compare(file.Name, fileName, true) != 0)
				{
					ISourceFileCollection files = scope.Files;
					if (files != null && files.Count > 0)
					{
						if (!this.FilesAreContain(files, fileName, out fileIndex))
							continue;
					}
					else
						continue;
				}
				else
					fileIndex = 0;

				if (fileIndex >= 0)
				{
					TextRange r = TextRange.Empty;
					if (fileIndex == 0)
						r = scope.FirstNameRange;
					else
					{
						ITextRangeCollection ranges = scope.NameRanges;
						if (ranges != null && fileIndex < ranges.Count)
							r = ranges[fileIndex];
					}

					// A hit must also agree on IsFakeNode and must not be a lambda or
					// in-expression; when the searched element is an implicit variable, this match
					// is not taken.
					if (r.Start == nameLocation)
						if (scope.IsFakeNode == element.IsFakeNode)
							if (!ElementIsLambdaExpression(scope) && !ElementIsInExpression(scope))
								if (!(element is BaseVariable) || !((BaseVariable)element).IsImplicit) // if element is normal, skip implicit
							        return scope;

					// for methods with implicit parameters
					// compare scope variable and method parameter
					if (scope is IMethodElement)
					{
						// A method's implicit variable matches an element of the same name when
						// the method and the element's parent share name and name range at this
						// file's position.
						IMethodElement scopeMethodName = (IMethodElement)scope;
						if (scopeMethodName.ImplicitVariable != null)
						{
							IBaseVariable varScopeMethodName = scopeMethodName.ImplicitVariable;
							if (varScopeMethodName.Name == element.Name)
							{
								IElement elementMethodName = element.Parent;
								if (CompareLocations(scopeMethodName, elementMethodName, fileIndex))
								{
									return varScopeMethodName;
								};
							}
						}
					}

					// Children are searched only for scopes present in the file.
					IElement found = FindElementInSnapshotStructure(scope.Children, fileName, element, nameLocation);
					if (found != null)
						return found;
				}
			}

			return null;
		}
		#endregion

		#region CanSearchInsideChildren
		/// <summary>
		/// True when the target is an expression, when the scope is not an expression, or when the
		/// scope is an anonymous method; any other expression scope gives false.
		/// </summary>
		private bool CanSearchInsideChildren(IElement scope, IElement element)
		{
			if (scope == null || element == null)
				return false;

			if (element is IExpression)
				return true;

			if (!(scope is IExpression))
				return true;

			if (scope is IAnonymousMethodExpression)
				return true;

			return false;
		}
		#endregion

		#region CollectFileSnapshotList
		private void CollectFileSnapshotList(IElementCollection collection, string fileName, IElementCollection elements, bool syncProjectSymbols)
		{
			IEnumerable<IElement> enumerable = this.CollectFileSnapshotList(fileName, elements, syncProjectSymbols);
			if (enumerable == null)
				return;

			foreach (IElement element in enumerable)
				collection.Add(element);
		}

		/// <summary>
		/// Wraps an element collection for the enumerable overload; nothing is yielded for null.
		/// </summary>
		private IEnumerable<IElement> CollectFileSnapshotList(string fileName, IElementCollection elements, bool syncProjectSymbols)
		{
			if (elements == null)
				yield break;

			IEnumerable<IElement> enumerable = this.CollectFileSnapshotList(fileName, elements.GetEnumerable(), syncProjectSymbols);
			if (enumerable == null)
				yield break;

			foreach (IElement element in enumerable)
				yield return element;
		}

		/// <summary>
		/// Yields the elements of the file: one located in that file alone is yielded whole, while
		/// one spread over several files, such as a namespace or partial type, is descended into to
		/// find its parts here. Symbols are synced first when asked, and this repeats at every
		/// level of the descent.
		/// </summary>
		private IEnumerable<IElement> CollectFileSnapshotList(string fileName, IEnumerable<IElement> elements, bool syncProjectSymbols)
		{
			if (elements == null || fileName == null || fileName.Length == 0)
				yield break;

			if (syncProjectSymbols)
				this.SyncProjectSymbols();

			foreach (IElement element in elements)
			{
				ISourceFileCollection files = element.Files;
				if (files == null || files.Count == 0)
					continue;

				if (!this.FilesAreContain(files, fileName))
					continue;

				if (element.Files.Count == 1)
					yield return element;
				else
				{
					IEnumerable<IElement> innerCollection = this.CollectFileSnapshotList(fileName, element.AllChildren, syncProjectSymbols);
					if (innerCollection == null)
						continue;

					foreach (IElement innerElement in innerCollection)
						yield return innerElement;
				}
			}
		}
		#endregion

		#region GetFileEnumerator
		/// <summary>
		/// Yields every element located in the file, parent before children, including those that
		/// also span other files.
		/// </summary>
		private IEnumerable<IElement> GetFileEnumerator(string fileName, IEnumerable<IElement> elements, bool syncProjectSymbols)
		{
			if (elements == null || fileName == null || fileName.Length == 0)
				yield break;

			if (syncProjectSymbols)
				this.SyncProjectSymbols();

			foreach (IElement element in elements)
			{
				ISourceFileCollection files = element.Files;
				if (files == null || files.Count == 0)
					continue;

				if (!this.FilesAreContain(files, fileName))
					continue;

				yield return element;

				IEnumerable<IElement> innerCollection = this.GetFileEnumerator(fileName, element.AllChildren, syncProjectSymbols);
				if (innerCollection == null)
					continue;

				foreach (IElement innerElement in innerCollection)
				{
					yield return innerElement;
				}
			}
		}
		#endregion

		#region CollectFileRootElements
		private void CollectFileRootElements(IElementCollection collection, string fileName)
		{
			if (collection == null)
				return;

			IEnumerable<IElement> elements = this.CollectFileRootElements(fileName);
			if (elements == null)
				return;

			foreach (IElement element in elements)
				collection.Add(element);
		}

		/// <summary>
		/// Yields the lite elements of the file's reference cache, found through its disk-file
		/// proxy; nothing when the file has no cache.
		/// </summary>
		private IEnumerable<IElement> CollectFileRootElements(string fileName)
		{
			if (fileName == null || fileName.Length == 0)
				yield break;

			if (this._FileTables == null || this._FileTables.Count == 0)
				yield break;

			SourceFile proxy = Project.FindDiskFile(fileName);
			if (proxy == null)
				yield break;

			if (!this._FileTables.Contains(proxy))
				yield break;

			FileReferencesCache cache = this._FileTables[proxy] as FileReferencesCache;
			IElementCollection elements = cache.LiteElements;

			if (elements == null)
				yield break;

			foreach (IElement element in elements)
				yield return element;
		}
		#endregion

		// used for default assembly loading
		#region BuildRootNamespaceIfNeeded
		private void BuildRootNamespaceIfNeeded()
		{
			// Registers the project's root namespace before file symbols so that files can be
			// attached beneath it.
			ProjectElement prj = this.Project;
			if (prj == null)
				return;

			if (!prj.SupportsRootNamespace)
				return;

			string name = prj.RootNamespace;
			if (name == null || name.Length == 0)
				return;

			LanguageElementCollection symbols = new LanguageElementCollection();
			// RequestNamespace can build nested namespaces for a dotted root name; the loop climbs
			// to the outermost so the whole chain is added.
			Namespace ns = SourceModelUtils.RequestNamespace(symbols, name);
			while (ns != null && ns.Parent != null)
				ns = ns.Parent as Namespace;

			// The flag is off so the root namespace is not prefixed with itself.
			AddSymbol(null, ns, false);
		}
		#endregion

		// used for default assembly loading
		#region BuildDefaultProjectSymbols
		private void BuildDefaultProjectSymbols()
		{
			EmitDefaultProjectSymbols();
		}
		#endregion

		// used to get ISourceFile that is unparsed, but contains some info about itself
		#region GetSourceFileProxy
		private ISourceFile GetSourceFileProxy(ISourceFile fileNode)
		{
			// Maps a file to the project's disk-file proxy, the same lookup
			// InvalidateProjectSymbols uses; null without a project.
			if (fileNode == null)
				return null;

			IProjectElement project = fileNode.Project;
			if (project == null)
				return null;

			return project.FindDiskFile(fileNode);
		}
		#endregion

		#region OnFarCacheInSync
		/// <summary>
		/// Tells the source model service, when there is one, that the index is up to date.
		/// </summary>
		private void OnFarCacheInSync()
		{
			if (!ParserServices.HasSourceModelService)
				return;

			ISourceModelService service = ParserServices.SourceModelService;
			service.OnFarCacheInSync();
		}
		#endregion

		#region AddAssemblyReference
		public virtual AssemblyReference AddAssemblyReference(AssemblyReference assembly)
		{
			return AddAssemblyReference(assembly, ScopeOptions.None);
		}

		/// <summary>
		/// Registers the assembly with the shared manager for this project and keeps the reference
		/// the manager returns, which may differ from the one passed; null input or a null result
		/// adds nothing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual AssemblyReference AddAssemblyReference(AssemblyReference assembly, ScopeOptions options)
		{
			if (assembly == null)
				return null;

			AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;

			AssemblyReference updatedAssembly = manager.AddAssemblyReference(this.Project, assembly, options);
			if (updatedAssembly != null)
				this.Assemblies.Add(updatedAssembly);

			return updatedAssembly;
		}
		#endregion

		#region RemoveAssemblyReference
		/// <summary>
		/// Removes the reference from this cache's list as given, then unwraps a proxy so the
		/// manager receives the underlying assembly.
		/// </summary>
		public virtual void RemoveAssemblyReference(AssemblyReference assembly)
		{
			if (assembly == null)
				return;
			this.Assemblies.Remove(assembly);

			if (assembly is AssemblyReferenceProxy)
				assembly = ((AssemblyReferenceProxy)assembly).Assembly;

			AssemblyReferenceManager manager = AssemblyReferenceManager.Instance;
			manager.RemoveAssemblyReference(this.Project, assembly);
		}
		#endregion

		#region AddAssemblyReference
		public void AddAssemblyReference(string assemblyPath)
		{
			AddAssemblyReference(assemblyPath, ScopeOptions.None);
		}

		/// <summary>
		/// Builds a reference from the assembly name read from the file, or from the path when no
		/// name comes back. AssemblyName.GetAssemblyName throws for a missing file or one that is
		/// not an assembly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddAssemblyReference(string assemblyPath, ScopeOptions options)
		{
			AssemblyReference reference = null;
			AssemblyName name = AssemblyName.GetAssemblyName(assemblyPath);

			if (name == null)
				reference = new AssemblyReference(assemblyPath);
			else
				reference = new AssemblyReference(name);

			if (reference != null)
				AddAssemblyReference(reference, options);
		}
		#endregion

		#region AddAssemblyReferences
		public void AddAssemblyReferences(StringCollection assemblyPaths)
		{
			AddAssemblyReferences(assemblyPaths, ScopeOptions.None);
		}

		/// <summary>
		/// Adds each path in order; null or empty collections do nothing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddAssemblyReferences(StringCollection assemblyPaths, ScopeOptions options)
		{
			if (assemblyPaths == null || assemblyPaths.Count == 0)
				return;

			for (int i = 0; i < assemblyPaths.Count; i++)
				AddAssemblyReference(assemblyPaths[i], options);
		}
		#endregion

		#region AddAssemblyReferencesByName
		public void AddAssemblyReferencesByName(StringCollection assemblyNames)
		{
			AddAssemblyReferencesByName(assemblyNames, ScopeOptions.None);
		}

		/// <summary>
		/// Resolves names to paths first, then adds them as paths.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddAssemblyReferencesByName(StringCollection assemblyNames, ScopeOptions options)
		{
			if (assemblyNames == null || assemblyNames.Count == 0)
				return;

			StringCollection paths = GetAssemblyPaths(assemblyNames);
			AddAssemblyReferences(paths, options);
		}
		#endregion

		#region LoadCoreAssembly
		public void LoadCoreAssembly()
		{
			LoadCoreAssembly(ScopeOptions.None);
		}

		/// <summary>
		/// Adds the core assembly reported by the manager, if it reports a path.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void LoadCoreAssembly(ScopeOptions options)
		{
			string assemblyPath = AssemblyReferenceManager.Instance.GetCoreAssemblyPath();
			if (assemblyPath != null)
				AddAssemblyReference(assemblyPath, options);
		}
		#endregion

		#region ClearCache
		/// <summary>
		/// Clears resolving caches and releases every assembly reference. The references are copied
		/// to an array and removed from the end because RemoveAssemblyReference edits the
		/// collection; the collection is then dropped and recreated empty on next access.
		/// </summary>
		public virtual void ClearCache()
		{
			this.ClearResolvingCache();
			if (this._Assemblies == null)
				return;

			AssemblyReference[] assemblies = this._Assemblies.ToArray();

			int cnt = assemblies.Length;
			for (int i = cnt - 1; i >= 0; i--)
				RemoveAssemblyReference(assemblies[i]);

			this._Assemblies = null;
		}
		#endregion

		#region DisableSymbolsSync
		/// <summary>
		/// Suspends SyncProjectSymbols; invalidations still queue.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void DisableSymbolsSync()
		{
			_InvalidationIsDisabled = true;
		}
		#endregion

		#region EnableSymbolsSync
		/// <summary>
		/// Lets the next SyncProjectSymbols process the queue; it does not sync by itself.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void EnableSymbolsSync()
		{
			this._InvalidationIsDisabled = false;
		}
		#endregion

		#region ClearResolvingCache
		/// <summary>
		/// Clears the solution's resolving cache when there is a solution.
		/// </summary>
		private void ClearResolvingCache()
		{
			SolutionElement solution = Solution;
			if (solution != null)
				solution.ClearResolvingCache();
		}
		#endregion

		#region OnBeforeCacheElementUpdate
		/// <summary>
		/// This and OnAfterCacheElementUpdate bracket each file rebuild in SyncProjectSymbols, by
		/// file name.
		/// </summary>
		private void OnBeforeCacheElementUpdate(string fileName)
		{
			if (!ParserServices.HasSourceModelService)
				return;

			ISourceModelService service = ParserServices.SourceModelService;
			service.OnBeforeCacheElementUpdate(fileName);
		}
		#endregion

		#region OnAfterCacheElementUpdate
		private void OnAfterCacheElementUpdate(string fileName)
		{
			if (!ParserServices.HasSourceModelService)
				return;

			ISourceModelService service = ParserServices.SourceModelService;
			service.OnAfterCacheElementUpdate(fileName);
		}
		#endregion

		#region SyncProjectSymbols
		/// <summary>
		/// Rebuilds every queued file: keys are copied first because the rebuild runs while the set
		/// is still in place, files whose SymbolsInvalidated flag is already clear are skipped, and
		/// each rebuild is bracketed by update notifications. The queue is then emptied and
		/// listeners are told the index is in sync.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SyncProjectSymbols()
		{
			lock (this)
			{
				if (this._InvalidationIsDisabled)
					return;

				if (this._InvalidatedFiles == null || this._InvalidatedFiles.Count == 0)
					return;

				object[] files = new object[this._InvalidatedFiles.Count];
				this._InvalidatedFiles.Keys.CopyTo(files, 0);

				for (int i = 0; i < files.Length; i++)
				{
					SourceFile file = files[i] as SourceFile;
					if (file == null || !file.SymbolsInvalidated)
						continue;

					this.OnBeforeCacheElementUpdate(file.Name);

					this.ClearProjectSymbols(file);
					// checkIfInvalidated is off because the file is still in the queue during this
					// loop and would otherwise be skipped.
					this.BuildProjectSymbols(file, false);
					this.OnAfterCacheElementUpdate(file.Name);
				}

				this.InvalidatedFiles.Clear();
				this.OnFarCacheInSync();
			};
		}
		#endregion

		#region ForceBuildProjectSymbols
		/// <summary>
		/// Rebuilds one file right away and takes it off the queue.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ForceBuildProjectSymbols(SourceFile fileNode)
		{
			if (fileNode == null)
				return;

			lock (this)
			{
				ClearProjectSymbols(fileNode);
				BuildProjectSymbols(fileNode, false);
				if (this._InvalidatedFiles != null)
					this._InvalidatedFiles.Remove(fileNode);
			};
		}
		#endregion

		#region BuildProjectSymbols
		/// <summary>
		/// Builds one file unless it is queued for invalidation, in which case SyncProjectSymbols
		/// will rebuild it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file)
		{
			BuildProjectSymbols(file, true);
		}

		/// <summary>
		/// Picks the symbol source by file kind: pages and XAML files give synthetic symbols and
		/// set addToRoot, everything else gives the top-level declarations of the code.
		/// </summary>
		private LanguageElementCollection GetSymbols(SourceFile file, out bool addToRoot)
		{
			addToRoot = false;
			if (file == null)
				return null;

			LanguageElementCollection symbols = null;
				
			if (this.IsAspxFile(file))
			{
				addToRoot = true;
				symbols = this.GetAspxSymbols(file);
			}
			else
			{
				if (this.IsXamlFile(file))
				{
					addToRoot = true;
					symbols = this.GetXamlSymbols(file);
				}
				else
				{
					// note that controls in code behind can have nuggets... for example, ModifierRunAttributes
					// are placed here.
					symbols = this.GetCodeFileSymbols(file);
				}
			}

			return symbols;
		}

		#region GetParsedFile
		/// <summary>
		/// Opened files are used directly; others are asked for a parsed version, falling back to
		/// the node itself.
		/// </summary>
		private SourceFile GetParsedFile(SourceFile fileNode)
		{
			if (fileNode == null || fileNode.IsOpened)
				return fileNode;

			SourceFile file = fileNode.GetParsedFile(false);
			if (file != null)
				return file;

			return fileNode;
		}
		#endregion

		#region CanCheckBuildAction
		/// <summary>
		/// Build actions are checked only for ordinary project files the language service supports;
		/// web site files, pages and page code-behind are always indexed.
		/// </summary>
		private bool CanCheckBuildAction(SourceFile file)
		{
			if (this.IsInsideWebSite(file))
				return false;

			if (this.IsAspxFile(file))
				return false;

			if (this.IsAspxCodeBehind(file))
				return false;

			ILanguageService service = ParserServices.LanguageService;
			
			return service.SupportsFileBuildAction(file);
		}
		#endregion

		/// <summary>
		/// Adds one file's symbols without clearing earlier ones, so rebuilding callers clear
		/// first. Files whose build action is not Compile are skipped where the action can be
		/// checked. Seeds the root namespace and default symbols when the table is empty, registers
		/// the file's symbols, stores its reference cache and marks it built; the disk file is
		/// released in every case.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void BuildProjectSymbols(SourceFile file, bool checkIfInvalidated)
		{
			if(file == null || (checkIfInvalidated && InvalidatedFiles.Contains(file)))
				return;

			if (this.CanCheckBuildAction(file) && file.LoadBuildAction != SourceFileBuildAction.Compile)
				return;

			lock (this)
			{
				try
				{
					// A file whose symbols were invalidated and that is not open is released and
					// synchronised again by name before it is read.
					if (file.SymbolsInvalidated && !file.IsOpened)
					{
						this.Project.ReleaseDiskFile(file);
						this.Project.SynchronizeDiskFile(file.Name, null);
					}

					if (this._ProjectSymbols == null || this._ProjectSymbols.Count == 0)
					{
						BuildRootNamespaceIfNeeded();
						BuildDefaultProjectSymbols();
					}

					bool addRootElements = false;

					SourceFile parsedFile = this.GetParsedFile(file);

					if (parsedFile != null)
					{
						LanguageElementCollection symbols = this.GetSymbols(parsedFile, out addRootElements);
						AddToProjectSymbols(symbols);
						AddToFileReferencesCache(file, parsedFile, symbols, addRootElements);
					}

					file.SymbolsInvalidated = false;
					file.SymbolsBuilt = true;
				}
				finally
				{
					this.Project.ReleaseDiskFile(file);
				}
			};
		}

		/// <summary>
		/// Builds the whole project once: clears everything, seeds the root namespace and default
		/// symbols, then builds each file (queued ones are skipped). The built flag is set and
		/// listeners notified even when an exception escapes or the project has no file list.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void BuildProjectSymbols()
		{
			lock (this)
			{
				if (this._ProjectSymbolsBuilt)
					return;

				try
				{
					ClearProjectSymbols();
					BuildRootNamespaceIfNeeded();
					BuildDefaultProjectSymbols();

					NodeList files = this.Project.AllFiles;
					if (files == null)
						return;

					for (int i = 0; i < files.Count; i++)
						BuildProjectSymbols(files[i] as SourceFile);
				}
				finally
				{
					this._ProjectSymbolsBuilt = true;
					this.OnFarCacheInSync();
				}
			};
		}
		#endregion

		#region ClearProjectSymbols

		/// <summary>
		/// Drops all symbols, file caches, root elements and the queue; the collections are
		/// recreated empty on next access and the next whole-project build runs again.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols()
		{
			lock (this)
			{
				if (this._ProjectSymbols != null)
				{
					this._ProjectSymbols.Clear();
					this._ProjectSymbols = null;
				}

				if (this._FileTables != null)
				{
					this._FileTables.Clear();
					this._FileTables = null;
				}

				if (this._RootElements != null)
				{
					this._RootElements.Clear();
					this._RootElements = null;
				}

				if (this._InvalidatedFiles != null)
				{
					this._InvalidatedFiles.Clear();
					this._InvalidatedFiles = null;
				}

				this._ProjectSymbolsBuilt = false;
				this._ExtensionsCache.Clear();
				ClearResolvingCache();
			};
		}

		/// <summary>
		/// Removes one file's share of the index. Keys are collected first and removed afterwards
		/// because removal edits the table; a key goes only when RemoveSymbol leaves its symbol
		/// with no files. The file is also taken off the queue.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void ClearProjectSymbols(SourceFile proxy)
		{
			lock (this)
			{
				_ExtensionsCache.Clear();
				if (proxy == null)
					return;

				FileTables.Remove(proxy);

				ICollection keyCollection = ProjectSymbols.Keys;
				object[] keys = new object[keyCollection.Count];
				keyCollection.CopyTo(keys, 0);

				Hashtable keysToRemove = new Hashtable();
				for (int i = 0; i < keys.Length; i++)
				{
					object key = keys[i];
					LiteElement symbol = ProjectSymbols[key] as LiteElement;
					if (symbol != null && IsContainedIn(symbol, proxy))
						keysToRemove.Add(key, symbol);
				}

				foreach (DictionaryEntry entry in keysToRemove)
					if (RemoveSymbol(proxy, entry.Key, entry.Value as LiteElement))
						ProjectSymbols.Remove(entry.Key);

				if (this._InvalidatedFiles != null && this._InvalidatedFiles.ContainsKey(proxy))
					this._InvalidatedFiles.Remove(proxy);

				ClearResolvingCache();
			};
		}
		#endregion

		#region InvalidateProjectSymbols
		/// <summary>
		/// Queues a file for rebuild by its disk-file proxy and marks it invalidated; a file
		/// already queued is ignored, which also keeps Hashtable.Add from throwing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void InvalidateProjectSymbols(SourceFile fileNode)
		{
			if (fileNode == null)
				return;

			SourceFile file = Project.FindDiskFile(fileNode);
			if (file == null)
				return;

			lock (this)
			{
				if (InvalidatedFiles.Contains(file))
					return;
				// needed to support the case when a class is moved to other file.
				// In this case we mark all symbols in other files.
				InvalidatedFiles.Add(file, file);
				file.SymbolsInvalidated = true;
				file.SymbolsBuilt = false;
			};
		}
		#endregion

		#region FindElementByFullName
		public IElement FindElementByFullName(string fullName, bool caseSensitive)
		{
			return FindElementByFullName(fullName, true, caseSensitive);
		}

		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive)
		{
			return FindElementByFullName(fullName, cache, caseSensitive, true);
		}

		/// <summary>
		/// Searches referenced assemblies only, in the order they were added, and returns the first
		/// match; project source symbols are not consulted here. A snapshot array of the references
		/// is searched.
		/// </summary>
		public IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete)
		{
			if (fullName == null || fullName.Length == 0)
				return null;

			AssemblyReference[] assemblies = this.Assemblies.ToArray();

			int cnt = assemblies.Length;
			for (int i = 0; i < cnt; i++)
			{
				AssemblyReference assembly = assemblies[i];
				if (assembly == null)
					continue;

				IElement element = assembly.FindElementByFullName(fullName, cache, caseSensitive, complete);
				if (element != null)
					return element;
			}

			return null;
		}
		#endregion

		#region CompleteElement
		/// <summary>
		/// Delegates to the element's assembly model; elements without one are left as they are.
		/// </summary>
		public void CompleteElement(IElement element, bool full)
		{
			IAssemblyModel model = GetAssemblyModel(element);
			if (model != null)
				model.CompleteElement(element, full);
		}
		#endregion

		#region CompleteElementIfNeeded
		public void CompleteElementIfNeeded(IElement element)
		{
			IAssemblyModel model = GetAssemblyModel(element);
			if (model != null)
				model.CompleteElementIfNeeded(element);
		}
		#endregion

		#region FindElementInSnapshotStructure
		/// <summary>
		/// Maps a parsed element to its counterpart in the index by file and name position. Lite
		/// elements and elements without files are returned as they are; null comes back when
		/// nothing matches or the parser is busy.
		/// </summary>
		public IElement FindElementInSnapshotStructure(IElement element)
		{
			if (element == null)
				return null;

			if (element is LiteElement)
				return element;

			if (element.Files == null || element.Files.Count == 0)
				return element;

			ISourceFile fileNode = element.FirstFile;
			fileNode = GetSourceFileProxy(fileNode);

			TextRange location = TextRange.Empty;
			if (element.NameRanges != null && element.NameRanges.Count > 0)
				location = element.FirstNameRange;

			return this.FindElementInSnapshotStructure(fileNode, element, location.Start);
		}
		#endregion

		#region GetFileSnapshot
		/// <summary>
		/// Yields the file's cached root elements first, then its parts of the merged project tree.
		/// Being lazy, the sync runs only when enumeration reaches the tree.
		/// </summary>
		private IEnumerable<IElement> GetFileSnapshot(string fileName, bool syncProjectSymbols)
		{
			if (fileName == null || fileName.Length == 0)
				yield break;

			// collecting root elements
			IEnumerable<IElement> enumerable = this.CollectFileRootElements(fileName);
			if (enumerable != null)
				foreach (IElement element in enumerable)
					yield return element;

			if (this._RootElements == null || this._RootElements.Count == 0)
				yield break;

			enumerable = this.CollectFileSnapshotList(fileName, (IElementCollection)this._RootElements, syncProjectSymbols);

			if (enumerable == null)
				yield break;
			foreach (IElement element in enumerable)
				yield return element;
		}
		#endregion

		#region GetFileEnumerator
		/// <summary>
		/// Same sources as GetFileSnapshot, but every element is yielded parent before children and
		/// those the filter rejects are dropped; with no filter everything passes.
		/// </summary>
		private IEnumerable<IElement> GetFileEnumerator(string fileName, bool syncProjectSymbols, IElementFilter filter)
		{
			if (fileName == null || fileName.Length == 0)
				yield break;

			// collecting root elements
			IEnumerable<IElement> enumerable = this.CollectFileRootElements(fileName);
			if (enumerable != null)
			{
				enumerable = this.GetFileEnumerator(fileName, enumerable, syncProjectSymbols);

				foreach (IElement element in enumerable)
				{
					if (filter != null && !filter.Apply(element))
						continue;
					yield return element;
				}
			}

			if (_RootElements == null || _RootElements.Count == 0)
				yield break;

			enumerable = this.GetFileEnumerator(fileName, this._RootElements.GetEnumerable(), syncProjectSymbols);

			if (enumerable == null)
				yield break;

			foreach (IElement element in enumerable)
			{
				if (filter != null && !filter.Apply(element))
					continue;
				yield return element;
			}
		}
		#endregion

		#region GetFileSnapshotList
		/// <summary>
		/// Collects the snapshot eagerly into a new collection; null for an empty name.
		/// </summary>
		private IElementCollection GetFileSnapshotList(string fileName, bool syncProjectSymbols)
		{
			if (fileName == null || fileName.Length == 0)
				return null;

			IElementCollection collection = new IElementCollection();
			IEnumerable<IElement> enumerable = this.GetFileSnapshot(fileName, syncProjectSymbols);
			if (enumerable != null)
				foreach (IElement element in enumerable)
					collection.Add(element);

			return collection;
		}

		/// <summary>
		/// Syncs invalidated files before collecting.
		/// </summary>
		public IElementCollection GetFileSnapshotList(string fileName)
		{
			return this.GetFileSnapshotList(fileName, true);
		}

		/// <summary>
		/// Skips the sync, so queued files still show the symbols of their last build.
		/// </summary>
		public IElementCollection GetFileSnapshotListWithoutCacheSync(string fileName)
		{
			return GetFileSnapshotList(fileName, false);
		}
		#endregion

		#region GetFileSnapshot
		public IEnumerable<IElement> GetFileSnapshot(string fileName)
		{
			return GetFileSnapshot(fileName, true);
		}
		#endregion

		#region GetFileEnumerator
		public IEnumerable<IElement> GetFileEnumerator(string fileName)
		{
			return GetFileEnumerator(fileName, null);
		}

		public IEnumerable<IElement> GetFileEnumerator(string fileName, IElementFilter filter)
		{
			return GetFileEnumerator(fileName, true, filter);
		}
		#endregion

		#region FindExtensionMethodsInsideProject
		/// <summary>
		/// Looks the namespace up by its exact key in ProjectSymbols and asks the extension cache
		/// for methods of that name in it; null when the namespace is not registered.
		/// </summary>
		public IElementCollection FindExtensionMethodsInsideProject(string nameSpace, string name, bool isCaseSensitive)
		{
			if (nameSpace == null)
				return null;

			if (!ProjectSymbols.Contains(nameSpace))
				return null;

			INamespaceElement ns = ProjectSymbols[nameSpace] as INamespaceElement;

			return _ExtensionsCache.Get(ns, name, isCaseSensitive);
		}
		#endregion

		#region FindExtensionMethodsInsideAssemblies
		/// <summary>
		/// Returns the first non-empty result across referenced assemblies, in order.
		/// </summary>
		public IElementCollection FindExtensionMethodsInsideAssemblies(string nameSpace, string name, bool isCaseSensitive)
		{
			AssemblyReference[] assemblies = this.Assemblies.ToArray();

			int cnt = assemblies.Length;
			for (int i = 0; i < cnt; i++)
			{
				AssemblyReference assembly = assemblies[i];
				if (assembly == null)
					continue;

				IElementCollection result = assembly.FindExtensionMethods(nameSpace, name, isCaseSensitive);
				if (result != null && result.Count > 0)
					return result;
			}

			return null;
		}
		#endregion

		#region GetAllTypes
		/// <summary>
		/// Returns every registered type, nested ones included since registration recurses into
		/// types; namespaces are left out. Null before anything has been registered.
		/// </summary>
		public IElementCollection GetAllTypes()
		{
			if (this._ProjectSymbols == null)
				return null;

			ICollection symbols = this._ProjectSymbols.Values;
			if (symbols == null)
				return null;

			IElementCollection allTypes = new IElementCollection();

			IEnumerator enumerator = symbols.GetEnumerator();
			while (enumerator.MoveNext())
			{
				IElement element = enumerator.Current as IElement;
				if (element != null && ElementFilters.IsType(element))
					allTypes.Add(element);
			}

			return allTypes;
		}
		#endregion

		/// <summary>
		/// Created on first use.
		/// </summary>
		private LiteConverter Converter
		{
			get
			{
				if (this._Converter == null)
					this._Converter = new LiteConverter();
				return this._Converter;
			}
		}

		private Hashtable InvalidatedFiles
		{
			get
			{
				if (this._InvalidatedFiles == null)
					this._InvalidatedFiles = new Hashtable();
				return this._InvalidatedFiles;
			}
		}

		private LiteElementCollection RootElements
		{
			get
			{
				if (this._RootElements == null)
					this._RootElements = new LiteElementCollection();
				return this._RootElements;
			}
		}

		public bool IsCaseSensitive
		{
			get { return this._IsCaseSensitive; }
		}

		public AssemblyReferenceCollection Assemblies
		{
			get
			{
				if (this._Assemblies == null)
					this._Assemblies = new AssemblyReferenceCollection();
				return this._Assemblies;
			}
		}

		/// <summary>
		/// Created on first use with the cache's case rule; ClearProjectSymbols discards it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable ProjectSymbols
		{
			get
			{
				if (this._ProjectSymbols == null)
					this._ProjectSymbols = HashtableUtils.CreateHashtable(this.IsCaseSensitive);
				return this._ProjectSymbols;
			}
		}

		/// <summary>
		/// Returns a copy, so callers cannot change RootElements through it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public IElementCollection RootProjectSymbols
		{
			get
			{
				if (this._RootElements == null)
					return IElementCollection.Empty;

				IElementCollection res = new IElementCollection();
				res.AddRange(this._RootElements);
				return res;
			}
		}

		/// <summary>
		/// Created on first use; keyed by disk-file proxy.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Hashtable FileTables
		{
			get
			{
				if (this._FileTables == null)
					this._FileTables = new Hashtable();
				return this._FileTables;
			}
		}
	}
}
