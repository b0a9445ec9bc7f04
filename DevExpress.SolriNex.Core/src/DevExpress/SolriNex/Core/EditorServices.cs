/*
 * Supplies the static service facade that the refactorings call, and the IDE-backed services
 * behind it. Each service is one instance, created with the SolriNex type and shared by every
 * caller. Most services find the active document through DocumentServices, which wraps each IDE
 * text document once and caches it by full name. SourceServices maps positions to parsed elements
 * and builds project models from the IDE's project items, announcing the parsed solution once.
 * Text changes reach files through ITextBuffer: an open document is edited in place with undo and
 * range tracking, and a closed file is rewritten on disk through FileChange.Apply.
 */
using System;
using System.Collections;
using System.IO;
using DevExpress.SolriNex.StructuralParser;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Core.Replacement;
using DevExpress.ZenmeRix.TextBuffers;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class SolriNex
	{
		/// <summary>
		/// Created once, when the type is first used, and never replaced; the properties below
		/// return these same instances.
		/// </summary>
		static readonly SourceServices _Source = new SourceServices();
		static readonly MarkerServices _Markers = new MarkerServices();
		static readonly TextBufferServices _TextBuffers = new TextBufferServices();
		static readonly SolutionServices _Solution = new SolutionServices();
		static readonly UndoServices _UndoStack = new UndoServices();
		static readonly FileServices _File = new FileServices();
		static readonly DocumentServices _Documents = new DocumentServices();
		static readonly TextViewServices _TextViews = new TextViewServices();
		static readonly SelectionServices _Selection = new SelectionServices();
		static readonly CaretServices _Caret = new CaretServices();
		static readonly VSSettingsServices _VSSettings = new VSSettingsServices();
		static readonly CommandServices _Command = new CommandServices();

		public static SourceServices Source { get { return _Source; } }
		public static MarkerServices Markers { get { return _Markers; } }
		public static TextBufferServices TextBuffers { get { return _TextBuffers; } }
		public static SolutionServices Solution { get { return _Solution; } }
		public static UndoServices UndoStack { get { return _UndoStack; } }
		public static FileServices File { get { return _File; } }
		public static DocumentServices Documents { get { return _Documents; } }
		public static TextViewServices TextViews { get { return _TextViews; } }
		public static SelectionServices Selection { get { return _Selection; } }
		public static CaretServices Caret { get { return _Caret; } }
		public static VSSettingsServices VSSettings { get { return _VSSettings; } }
		public static CommandServices Command { get { return _Command; } }

		internal static void TextChanged(TextDocument document)
		{
			// Raised after every SetText, through TextDocument.Edited.
			EventNexus.OnTextChanged(new TextChangedEventArgs(document));
		}
	}

	public partial class LanguageServices
	{
		/// <summary>The language of the active document.</summary>
		public string Active
		{
			get
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				return document == null ? String.Empty : document.Language;
			}
		}
		/// <summary>The language id of a file by its extension ("HTML", "CSS", "JavaScript", "CSharp", "Basic").</summary>
		public string GetLanguageIDFromFile(string fileName)
		{
			// The extension is lower-cased, so "Page.CS" maps to CSharp too; these four extensions
			// are fixed and need no parser.
			string ext = Path.GetExtension(fileName).ToLowerInvariant();
			switch (ext)
			{
				case ".cs": return "CSharp";
				case ".vb": return "Basic";
				case ".js": return "JavaScript";
				case ".xml": return "XML";
			}
			// Any other extension goes to the parser registry: no parser gives "Plain Text", and
			// otherwise the language id comes from a new SourceFile built for the name.
			ParserBase parser = GetParserFromFileExt(ext);
			if (parser == null)
				return "Plain Text";
			return LanguageParsers.GetLanguageID(new SourceFile(fileName));
		}
	}

	/// <summary>The parsed source of the active document and the projects it belongs to.</summary>
	public partial class SourceServices
	{
		readonly Hashtable _Projects = new Hashtable(StringComparer.OrdinalIgnoreCase);
		string _ParsedSolution;

		public void ParseIfTextChanged()
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document != null)
				document.ParseIfTextChanged();
		}
		public void ParseIfTextChanged(TextDocument document)
		{
			if (document != null)
				document.ParseIfTextChanged();
		}
		public SourceFile ActiveFileNode
		{
			get
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				return document == null ? null : document.FileNode;
			}
		}
		/// <summary>The project holding the active document; null when none does.</summary>
		public ProjectElement ActiveProject
		{
			get
			{
				SourceFile file = ActiveFileNode;
				// Also null when the parsed file's parent is not a project, as when no project
				// held the file when it was parsed.
				return file == null ? null : file.Parent as ProjectElement;
			}
		}
		/// <summary>The innermost element at the caret of the active document.</summary>
		public LanguageElement Active
		{
			get
			{
				TextDocument document = SolriNex.Documents.ActiveTextDocument;
				// Reading FileNode may parse the document first.
				return document == null ? null : ElementAt(document.FileNode, document.Caret);
			}
		}
		public LanguageElement CodeActive { get { return Active; } }
		/// <summary>Adds a reference of the namespace (a using) to the active document, after its last one.</summary>
		public void DeclareNamespaceReference(string name)
		{
			TextDocument document = SolriNex.Documents.ActiveTextDocument;
			if (document == null || String.IsNullOrEmpty(name))
				return;
			SourcePoint point = new SourcePoint(1, 1);
			foreach (object node in document.FileNode.Nodes)
				if (node is NamespaceReference)
					point = new SourcePoint(((NamespaceReference)node).Range.End.Line + 1, 1);
			document.InsertText(point, SolriNex.Language.GenerateElement(new NamespaceReference(name), document.Language) + "\r\n");
		}

		/// <summary>The innermost element (or attribute) whose range holds the point.</summary>
		public static LanguageElement ElementAt(LanguageElement root, SourcePoint point)
		{
			if (root == null)
				return null;
			LanguageElement found = root;
			bool deeper = true;
			while (deeper)
			{
				deeper = false;
				// At each level, detail nodes are tried before child nodes and the first one
				// holding the point is entered; the search stops when no child of the current
				// element holds the point.
				foreach (NodeList list in new NodeList[] { found.DetailNodes, found.Nodes })
				{
					foreach (object node in list)
					{
						LanguageElement child = node as LanguageElement;
						// Children with no range, or with an unset start, have no place in the
						// text and are passed over.
						if (child == null || child.Range == null || child.Range.Start.IsEmpty || !child.Range.Contains(point))
							continue;
						found = child;
						deeper = true;
						break;
					}
					if (deeper)
						break;
				}
			}
			// The root itself is never returned: a point that no child holds gives null.
			return found == root ? null : found;
		}
		/// <summary>The elements the range holds whole: the outermost ones, in order, a whole style
		/// rule followed by its selectors.</summary>
		public static LanguageElement[] ElementsIn(LanguageElement root, SourceRange range)
		{
			ArrayList result = new ArrayList();
			if (root != null && range != null && !range.IsEmpty)
				Collect(root, range, result);
			return (LanguageElement[])result.ToArray(typeof(LanguageElement));
		}
		static void Collect(LanguageElement parent, SourceRange range, ArrayList result)
		{
			foreach (object node in parent.Nodes)
			{
				LanguageElement child = node as LanguageElement;
				if (child == null || child.Range == null || child.Range.Start.IsEmpty)
					continue;
				// An element wholly inside the range is taken without its children, one only
				// partly inside is searched further, and one outside is skipped; detail nodes are
				// not searched.
				if (range.Contains(child.Range))
				{
					result.Add(child);
					// A style rule is followed straight away by its selectors, even though they
					// lie inside it.
					if (child is CssStyleRuleBase)
						result.AddRange(((CssStyleRuleBase)child).Selectors);
				}
				else if (child.Range.Intersects(range))
					Collect(child, range, result);
			}
		}

		/// <summary>The solution's project that holds the file (the solution model's, while it holds the same files); null when none does.</summary>
		public ProjectElement FindProject(string fileName)
		{
			EnvDTE.DTE dte = Manager.DTE;
			if (dte == null || dte.Solution == null)
				return null;
			foreach (EnvDTE.Project project in dte.Solution.Projects)
			{
				// Only the project's direct items are collected; CollectFiles does not descend
				// into sub-items.
				ArrayList files = new ArrayList();
				CollectFiles(project.ProjectItems, files);
				bool holds = false;
				// The file name is compared as given against full paths, ignoring case.
				foreach (string file in files)
					if (String.Compare(file, fileName, StringComparison.OrdinalIgnoreCase) == 0)
						holds = true;
				if (!holds)
					continue;
				// A file added to the IDE project changes the count, so a model that no longer
				// matches is passed over, first the solution model's and then the cached one, and
				// a new one is built.
				ProjectElement element = ActiveSolution.GetProjectByFullName(project.FullName);
				if (element == null || element.AllFilesCount != files.Count)
					element = _Projects[project.FullName] as ProjectElement;
				if (element == null || element.AllFilesCount != files.Count)
				{
					element = NewProject(project, files);
					_Projects[project.FullName] = element;
				}
				// Called on every hit, but SolutionParsed acts only once per solution file.
				SolutionParsed(dte.Solution);
				return element;
			}
			return null;
		}
		/// <summary>Once the files of every project of the open solution are parsed, tells the
		/// plug-ins (once a solution).</summary>
		void SolutionParsed(EnvDTE.Solution solution)
		{
			if (String.Compare(_ParsedSolution, solution.FileName, StringComparison.OrdinalIgnoreCase) == 0)
				return;
			// Projects not yet cached are built from their files, so the event comes with every
			// project's files added.
			foreach (EnvDTE.Project project in solution.Projects)
				if (!_Projects.ContainsKey(project.FullName))
				{
					ArrayList files = new ArrayList();
					CollectFiles(project.ProjectItems, files);
					_Projects[project.FullName] = NewProject(project, files);
				}
			_ParsedSolution = solution.FileName;
			EventNexus.OnSolutionParsed();
		}
		static ProjectElement NewProject(EnvDTE.Project project, ArrayList files)
		{
			ProjectElement element = new ProjectElement(project.Name, project.FullName);
			element.SetDefaultNamespace(DefaultNamespace(project));
			foreach (string file in files)
				element.AddDiskFile(file, false);
			return element;
		}
		static string DefaultNamespace(EnvDTE.Project project)
		{
			try
			{
				// The property may be missing or may throw; any failure, or an empty value, falls
				// back to the project's name.
				object value = project.Properties.Item("DefaultNamespace").Value;
				if (value != null && value.ToString().Length > 0)
					return value.ToString();
			}
			catch (Exception)
			{
			}
			return project.Name;
		}
		static void CollectFiles(EnvDTE.ProjectItems items, ArrayList files)
		{
			if (items == null)
				return;
			foreach (EnvDTE.ProjectItem item in items)
			{
				// Takes the item's first file name; items with no existing file, such as folders,
				// are skipped, and the rest are stored as full paths.
				string file = item.get_FileNames(1);
				if (!String.IsNullOrEmpty(file) && System.IO.File.Exists(file))
					files.Add(Path.GetFullPath(file));
			}
		}
		internal void ForgetProjects()
		{
			// Only the cache is cleared and the parsed-solution mark stays, so projects are
			// rebuilt on the next FindProject without raising the solution-parsed event again.
			_Projects.Clear();
		}
	}

	public sealed partial class SolriNex
	{
		public static partial class StrUtil
		{
			/// <summary>The text in double quotes.</summary>
			public static string AddQuotes(string text)
			{
				// Quotes inside the text are not escaped: AddQuotes("ab") gives the four
				// characters "ab" with the quotes.
				return "\"" + text + "\"";
			}
		}
	}

	public enum MarkerStyle
	{
		System,
		Error,
		Warning,
		Find
	}
	/// <summary>Markers dropped in documents: the caret returns to them in reverse order.</summary>
	public class MarkerServices
	{
		readonly ArrayList _Markers = new ArrayList();

		public void Drop(TextDocument document, SourcePoint point, MarkerStyle style)
		{
			// The marker is an empty range at the point, bound to the document so that it moves
			// with later edits.
			SourceRange marker = new SourceRange(point);
			marker.BindToCode(document);
			_Markers.Add(marker);
		}
		public void Drop(TextDocument document, SourcePoint point, MarkerStyle style, int ms, bool b1, bool b2)
		{
			Drop(document, point, style);
		}
		public int Count { get { return _Markers.Count; } }
	}

	public class TextBufferServices
	{
		public ICompoundAction NewMultiFileCompoundAction(string name)
		{
			return new CompoundAction(name);
		}
		public ICompoundAction NewMultiFileCompoundAction(string name, bool b)
		{
			return new CompoundAction(name);
		}
		/// <summary>The text of the file: its open document's, else the file's on disk.</summary>
		public ITextBuffer Open(string fileName)
		{
			// A buffer is returned for any name; whether the file is open is checked on each call
			// to the buffer.
			return new FileTextBuffer(fileName);
		}
		sealed class CompoundAction : ICompoundAction
		{
			readonly string _Name;
			public CompoundAction(string name)
			{
				_Name = name;
			}
			public void Close()
			{
			}
		}
	}

	/// <summary>A file's text: through its open document, or read and written on disk.</summary>
	internal class FileTextBuffer : ITextBuffer
	{
		readonly string _FileName;
		public FileTextBuffer(string fileName)
		{
			_FileName = fileName;
		}
		public SourceRange Range
		{
			get
			{
				TextDocument document = SolriNex.Documents.GetTextDocument(_FileName);
				// Read afresh on each call. Line breaks are normalized before counting, so
				// "ab\r\ncde" gives (1,1)-(2,4), and text with n lines plus a trailing break ends
				// at (n+1,1).
				string[] lines = (document != null ? document.Text : System.IO.File.ReadAllText(_FileName)).Replace("\r\n", "\n").Split('\n');
				return new SourceRange(1, 1, lines.Length, lines[lines.Length - 1].Length + 1);
			}
		}
		public void SetText(SourcePoint start, SourcePoint end, string text)
		{
			TextDocument document = SolriNex.Documents.GetTextDocument(_FileName);
			if (document != null)
			{
				// An open document is edited through SetText, so the change gets an undo entry,
				// moves bound ranges and raises the change event.
				document.SetText(new SourceRange(start, end), text);
				return;
			}
			// A closed file is read, changed and rewritten whole; FileChange.Apply writes every
			// line break as \r\n.
			System.IO.File.WriteAllText(_FileName, FileChange.Apply(System.IO.File.ReadAllText(_FileName), new SourceRange(start, end), text));
		}
		public void Format(SourceRange range)
		{
		}
	}

	public class SolutionServices
	{
		/// <summary>Adds the file to the named project of the open solution.</summary>
		public void AddFileToProject(string projectName, string fileName)
		{
			EnvDTE.DTE dte = Manager.DTE;
			if (dte == null)
				return;
			// Every project with that name gets the file, and the project cache is dropped so that
			// the next lookup sees it.
			foreach (EnvDTE.Project project in dte.Solution.Projects)
				if (project.Name == projectName)
				{
					project.ProjectItems.AddFromFile(fileName);
					SolriNex.Source.ForgetProjects();
				}
		}
	}

	public partial class UndoServices
	{
		readonly ArrayList _Units = new ArrayList();
		public void Add(object unit)
		{
			_Units.Add(unit);
		}
	}

	public class FileServices
	{
		/// <summary>Opens the file in the IDE (or activates its window).</summary>
		public void Activate(string fileName)
		{
			EnvDTE.DTE dte = Manager.DTE;
			if (dte != null)
				dte.ExecuteCommand("File.OpenFile", fileName);
		}
		/// <summary>Makes the changes, each file's from its end backwards.</summary>
		public void ApplyChanges(FileChangeCollection changes)
		{
			ArrayList sorted = new ArrayList(changes);
			// Sorting groups each file's changes with the latest start first: changes to a.cs at
			// (2,1) and (5,1) run (5,1) first, so (2,1) still points at the same text.
			sorted.Sort(new FileChange.Comparer());
			foreach (FileChange change in sorted)
				SolriNex.TextBuffers.Open(change.FileName).SetText(change.Range.Start, change.Range.End, change.Text);
		}
	}

	public class DocumentServices
	{
		readonly Hashtable _Documents = new Hashtable(StringComparer.OrdinalIgnoreCase);

		TextDocument Get(EnvDTE.Document document)
		{
			if (document == null)
				return null;
			// Cached by full name, ignoring case, so each IDE document maps to one TextDocument
			// whose parse tree, bindings and view last across calls.
			TextDocument result = _Documents[document.FullName] as TextDocument;
			if (result == null)
			{
				EnvDTE.TextDocument text = document.Object("TextDocument") as EnvDTE.TextDocument;
				// A document with no text object yields null and is not cached.
				if (text == null)
					return null;
				result = new TextDocument(text);
				_Documents[document.FullName] = result;
			}
			return result;
		}
		public TextDocument ActiveTextDocument
		{
			get
			{
				EnvDTE.DTE dte = Manager.DTE;
				return dte == null ? null : Get(dte.ActiveDocument);
			}
		}
		public TextView ActiveTextView
		{
			get
			{
				TextDocument document = ActiveTextDocument;
				return document == null ? null : document.ActiveView;
			}
		}
		/// <summary>The open document of the file; null when it is not open.</summary>
		public TextDocument GetTextDocument(string fileName)
		{
			EnvDTE.DTE dte = Manager.DTE;
			if (dte == null || fileName == null)
				return null;
			// The name is made a full path and compared with each open document's name, ignoring
			// case; the first match wins.
			foreach (EnvDTE.Document document in dte.Documents)
				if (String.Compare(document.FullName, Path.GetFullPath(fileName), StringComparison.OrdinalIgnoreCase) == 0)
					return Get(document);
			return null;
		}
	}

	public class TextViewServices
	{
		public TextView Active { get { return SolriNex.Documents.ActiveTextView; } }
		public TextView[] Get(TextDocument document)
		{
			// A document has only one view, so the array holds at most one.
			return document == null ? new TextView[0] : new TextView[] { document.ActiveView };
		}
	}

	public class SelectionServices
	{
		public TextSelection Active
		{
			get
			{
				TextView view = SolriNex.Documents.ActiveTextView;
				// Never null: without an active view, the selection is an empty one with no
				// document.
				return view == null ? new TextSelection(null) : view.Selection;
			}
		}
	}

	public class CaretServices
	{
		public SourcePoint SourcePoint
		{
			get
			{
				TextView view = SolriNex.Documents.ActiveTextView;
				// SourcePoint.Empty when no view is active; then MoveTo does nothing and Active
				// gives null.
				return view == null ? SourcePoint.Empty : view.Caret.SourcePoint;
			}
		}
		public void MoveTo(SourcePoint point)
		{
			TextView view = SolriNex.Documents.ActiveTextView;
			if (view != null)
				view.Caret.MoveTo(point);
		}
		public TextViewCaret Active
		{
			get
			{
				TextView view = SolriNex.Documents.ActiveTextView;
				return view == null ? null : view.Caret;
			}
		}
	}

	public enum VisualStudioVersion
	{
		VisualStudio2002,
		VisualStudio2003,
		Whidbey,
		/// <summary>
		/// Shares the value of Whidbey, so the two compare equal in VersionAtLeast and
		/// VersionAtMost.
		/// </summary>
		VisualStudio2005 = Whidbey,
		Orcas
	}
	public class LanguageSettings
	{
		bool _WordWrap;
		public bool WordWrap { get { return _WordWrap; } set { _WordWrap = value; } }
	}
	public class TextEditorSettings
	{
		readonly LanguageSettings _ActiveLanguage = new LanguageSettings();
		public LanguageSettings ActiveLanguage { get { return _ActiveLanguage; } }
	}
	/// <summary>The IDE's version and editor settings.</summary>
	public class VSSettingsServices
	{
		readonly TextEditorSettings _TextEditor = new TextEditorSettings();

		public VisualStudioVersion Version
		{
			get
			{
				EnvDTE.DTE dte = Manager.DTE;
				// Without an IDE object the version is taken as "9.0"; any string not listed, that
				// one included, maps to Orcas, the last member.
				string version = dte == null ? "9.0" : dte.Version;
				switch (version)
				{
					case "7.0": return VisualStudioVersion.VisualStudio2002;
					case "7.1": return VisualStudioVersion.VisualStudio2003;
					case "8.0": return VisualStudioVersion.Whidbey;
				}
				return VisualStudioVersion.Orcas;
			}
		}
		public bool VersionAtLeast(VisualStudioVersion version)
		{
			// Compares the members' underlying numbers, so declaration order is version order.
			return Version >= version;
		}
		public bool VersionAtMost(VisualStudioVersion version)
		{
			return Version <= version;
		}
		public TextEditorSettings TextEditor { get { return _TextEditor; } }
		public void SuppressVBPrettyListing()
		{
		}
		public void RestoreVBPrettyListing()
		{
		}
	}

	public class CommandServices
	{
		/// <summary>Runs the IDE command; Edit.ToggleWordWrap toggles the editor setting it stands for.</summary>
		public void Execute(string command)
		{
			// Word wrap is flipped in the in-memory setting and no IDE command runs; any other
			// command goes to the IDE with an empty argument, or nowhere when there is no IDE
			// object.
			if (command == "Edit.ToggleWordWrap")
			{
				LanguageSettings settings = SolriNex.VSSettings.TextEditor.ActiveLanguage;
				settings.WordWrap = !settings.WordWrap;
				return;
			}
			EnvDTE.DTE dte = Manager.DTE;
			if (dte != null)
				dte.ExecuteCommand(command, String.Empty);
		}
	}
}

namespace DevExpress.ZenmeRix.TextBuffers
{
	using DevExpress.SolriNex.StructuralParser;

	public interface ICompoundAction
	{
		void Close();
	}
	public interface ITextBuffer
	{
		SourceRange Range { get; }
		void SetText(SourcePoint start, SourcePoint end, string text);
		void Format(SourceRange range);
	}
}

namespace DevExpress.SolriNex.Core.Replacement
{
	using DevExpress.SolriNex.StructuralParser;

	/// <summary>A change of a file's text: the range's text replaced.</summary>
	public class FileChange
	{
		readonly string _FileName;
		readonly SourceRange _Range;
		readonly string _Text;

		public FileChange(string fileName, SourceRange range, string text)
		{
			_FileName = fileName;
			_Range = range;
			_Text = text;
		}
		public string FileName { get { return _FileName; } }
		public SourceRange Range { get { return _Range; } }
		public string Text { get { return _Text; } }

		/// <summary>The text with the range replaced (1-based lines and columns).</summary>
		public static string Apply(string text, SourceRange range, string newText)
		{
			// Line breaks of any kind become \r\n in the result, and each line before the target
			// adds its length plus 2 to the offset.
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			int start = Offset(lines, range.Start), end = Offset(lines, range.End);
			string joined = String.Join("\r\n", lines);
			// Example: in "ab\ncd", replacing (2,2)-(2,3) with "X" gives start 4 + 1 = 5 and end
			// 6, which yields "ab\r\ncX".
			return joined.Substring(0, start) + newText + joined.Substring(end);
		}
		static int Offset(string[] lines, SourcePoint point)
		{
			int offset = 0;
			// Out-of-range points are clamped: a line past the end uses the last line, an offset
			// below 1 counts as 1, and an offset past a line's end stops at that end.
			int line = Math.Min(point.Line, lines.Length);
			for (int i = 0; i < line - 1; i++)
				offset += lines[i].Length + 2;
			return offset + Math.Min(Math.Max(point.Offset, 1) - 1, lines[line - 1].Length);
		}
		/// <summary>Later changes of a file first, so that earlier ranges stay where they are.</summary>
		internal class Comparer : IComparer
		{
			public int Compare(object x, object y)
			{
				FileChange a = (FileChange)x, b = (FileChange)y;
				int byFile = String.Compare(a._FileName, b._FileName, StringComparison.OrdinalIgnoreCase);
				// Ordering by file name first keeps each file's changes together.
				return byFile != 0 ? byFile : b._Range.Start.CompareTo(a._Range.Start);
			}
		}
	}
	public class FileChangeCollection : CollectionBase
	{
		public int Add(FileChange change)
		{
			// Returns the new item's index.
			return InnerList.Add(change);
		}
	}
}

namespace DevExpress.SolriNex.Core
{
	/// <summary>Undo: a file the refactoring created (undone by deleting it).</summary>
	public class CreatedFileUndoUnit
	{
		readonly string _FileName;
		readonly string _Text;
		public CreatedFileUndoUnit(string fileName, string text)
		{
			_FileName = fileName;
			_Text = text;
		}
		public string FileName { get { return _FileName; } }
		public void Undo()
		{
			// A file that is already gone is left alone, so undoing twice does no harm.
			if (System.IO.File.Exists(_FileName))
				System.IO.File.Delete(_FileName);
		}
	}
	/// <summary>Undo: the file that was active when the refactoring started (undone by activating it).</summary>
	public class FileActivateUndoUnit
	{
		readonly string _FileName;
		public FileActivateUndoUnit(string fileName)
		{
			_FileName = fileName;
		}
		public string FileName { get { return _FileName; } }
		public void Undo()
		{
			// Opens the file again through the IDE's File.OpenFile command.
			SolriNex.File.Activate(_FileName);
		}
	}
	/// <summary>Undo: a file the refactoring added to a project.</summary>
	public class AddedProjectFileUndoUnit
	{
		readonly string _ProjectName;
		readonly string _FileName;
		public AddedProjectFileUndoUnit(string projectName, string fileName)
		{
			_ProjectName = projectName;
			_FileName = fileName;
		}
		public string ProjectName { get { return _ProjectName; } }
		public string FileName { get { return _FileName; } }
	}
}
