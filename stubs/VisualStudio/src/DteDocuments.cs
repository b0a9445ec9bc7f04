// Stands in for the IDE (Visual Studio): its open documents, over real files. A document keeps
// its text while open; Save writes it back. Edit.GoTo moves the document's caret.
using System;
using System.Collections;
using System.IO;
using EnvDTE;

namespace VisualStudio
{
	public partial class Dte
	{
		internal readonly ArrayList documents = new ArrayList();

		public Documents Documents { get { CheckRunning(); return (Documents)ComProxy.Create(new DteDocuments(this), typeof(Documents)); } }
		public Document ActiveDocument
		{
			get
			{
				if (activeWindow != null && activeWindow.document != null)
					return activeWindow.document.Proxy;
				return documents.Count == 0 ? null : ((DteDocument)documents[documents.Count - 1]).Proxy;
			}
		}
		internal DteDocument ActiveDocumentModel { get { return (DteDocument)ComProxy.Unwrap(ActiveDocument); } }

		/// <summary>Opens the file in a document window (or activates the one it is open in).</summary>
		internal DteDocument Open(string path)
		{
			string full = System.IO.Path.GetFullPath(path);
			foreach (DteDocument open in documents)
				if (string.Equals(open.fullName, full, StringComparison.OrdinalIgnoreCase))
				{
					open.window.Visible = true;
					return open;
				}
			if (!File.Exists(full))
				throw new FileNotFoundException("The file " + full + " does not exist.", full);
			DteDocument document = new DteDocument(this, full);
			documents.Add(document);
			DteWindow window = new DteWindow(this, System.IO.Path.GetFileName(full), "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}", vsWindowType.vsWindowTypeDocument);
			window.document = document;
			document.window = window;
			WindowModel.windows.Add(window);
			window.Visible = true;
			return document;
		}
		internal void CloseDocument(DteDocument document)
		{
			documents.Remove(document);
			CloseWindow(document.window);
		}

		/// <summary>A solution (.sln) opens as the solution; any other file in a document window.</summary>
		internal void OpenFromCommandLine(string path)
		{
			if (string.Equals(System.IO.Path.GetExtension(path), ".sln", StringComparison.OrdinalIgnoreCase))
				solution.Open(path);
			else
				Open(path);
		}

		void OpenFileCommand(string args)
		{
			if (args.Length == 0)
				throw new ArgumentException("File.OpenFile needs a file name.");
			Open(args.Trim('"'));
		}

		void GoToCommand(string args)
		{
			DteDocument document = ActiveDocumentModel;
			if (document == null)
				throw new InvalidOperationException("Edit.GoTo needs an open document.");
			string[] parts = args.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				throw new ArgumentException("Edit.GoTo needs a line.");
			int line = int.Parse(parts[0]);
			int column = parts.Length > 1 ? int.Parse(parts[1]) : 1;
			document.MoveCaret(line, column);
		}

		void SaveAllCommand()
		{
			foreach (DteDocument document in documents)
				document.Save(null);
		}
	}

	public class DteDocuments
	{
		readonly Dte dte;
		internal DteDocuments(Dte dte)
		{
			this.dte = dte;
		}
		public int Count { get { return dte.documents.Count; } }
		public Document Item(object index)
		{
			if (index is int)
				return ((DteDocument)dte.documents[(int)index - 1]).Proxy;
			foreach (DteDocument document in dte.documents)
				if (string.Equals(document.fullName, (string)index, StringComparison.OrdinalIgnoreCase) || document.Name == (string)index)
					return document.Proxy;
			throw new ArgumentException("No document " + index + ".");
		}
		public IEnumerator GetEnumerator()
		{
			ArrayList list = new ArrayList();
			foreach (DteDocument document in dte.documents)
				list.Add(document.Proxy);
			return list.GetEnumerator();
		}
		public void SaveAll()
		{
			foreach (DteDocument document in dte.documents)
				document.Save(null);
		}
		public DTE DTE { get { return dte; } }
		public DTE Parent { get { return dte; } }
	}

	public partial class DteDocument
	{
		readonly Dte dte;
		internal readonly string fullName;
		internal DteWindow window;
		internal readonly DteTextBuffer buffer;
		object proxy;

		internal DteDocument(Dte dte, string fullName)
		{
			this.dte = dte;
			this.fullName = fullName;
			buffer = new DteTextBuffer(this, File.ReadAllText(fullName));
		}
		internal Document Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(Document));
				return (Document)proxy;
			}
		}
		public string FullName { get { return fullName; } }
		public string Name { get { return System.IO.Path.GetFileName(fullName); } }
		public string Path { get { return System.IO.Path.GetDirectoryName(fullName) + System.IO.Path.DirectorySeparatorChar; } }
		public string Kind { get { return "{8E7B96A8-E33D-11D0-A6D5-00C04FB67F6A}"; } }
		public bool Saved { get { return !buffer.dirty; } set { buffer.dirty = !value; } }
		/// <summary>
		/// Always false, and the setter is ignored in this stub; in Visual Studio it reports and
		/// sets whether the document is read-only.
		/// </summary>
		public bool ReadOnly { get { return false; } set { } }
		public Window ActiveWindow { get { return window.Proxy; } }
		public DTE DTE { get { return dte; } }
		/// <summary>The language by the file's extension, as the IDE's editors name them.</summary>
		public string Language
		{
			get
			{
				switch (System.IO.Path.GetExtension(fullName).ToLowerInvariant())
				{
					case ".cs": return "CSharp";
					case ".vb": return "Basic";
					case ".htm":
					case ".html":
					case ".aspx":
					case ".ascx":
					case ".master": return "HTML";
					case ".css": return "CSS";
					case ".xml":
					case ".config": return "XML";
					case ".cpp":
					case ".c":
					case ".h": return "C/C++";
				}
				return "Plain Text";
			}
		}
		/// <summary>
		/// Throws in this stub; in Visual Studio it opens another window onto the same document.
		/// </summary>
		public Window NewWindow() { throw new NotImplementedException(); }
		public void Activate()
		{
			window.Visible = true;
		}
		public vsSaveStatus Save(string FileName)
		{
			File.WriteAllText(string.IsNullOrEmpty(FileName) ? fullName : FileName, buffer.Text);
			buffer.dirty = false;
			return vsSaveStatus.vsSaveSucceeded;
		}
		/// <summary>
		/// Only vsSaveChangesYes saves here; vsSaveChangesPrompt asks nothing and closes without
		/// saving, where Visual Studio would ask the user first.
		/// </summary>
		public void Close(vsSaveChanges Save)
		{
			if (Save == vsSaveChanges.vsSaveChangesYes)
				this.Save(null);
			dte.CloseDocument(this);
		}
		internal void MoveCaret(int line, int column)
		{
			buffer.caretLine = Math.Max(1, Math.Min(line, buffer.LineCount));
			buffer.caretColumn = Math.Max(1, column);
			buffer.anchorLine = buffer.anchorColumn = 0;
		}
	}

	/// <summary>A document's text, kept as lines.</summary>
	public partial class DteTextBuffer
	{
		readonly DteDocument document;
		internal readonly ArrayList lines = new ArrayList();
		internal bool dirty;
		internal int caretLine = 1, caretColumn = 1;

		internal DteTextBuffer(DteDocument document, string text)
		{
			this.document = document;
			foreach (string line in text.Replace("\r\n", "\n").Split('\n'))
				lines.Add(line);
		}
		internal int LineCount { get { return lines.Count; } }
		/// <summary>
		/// Lines are joined with Environment.NewLine, so Save rewrites every line ending that way;
		/// Visual Studio keeps the file's own line endings.
		/// </summary>
		internal string Text { get { return string.Join(Environment.NewLine, (string[])lines.ToArray(typeof(string))); } }
	}
}
