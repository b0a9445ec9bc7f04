using System;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// A project of the solution as the refactorings read it: its name, project file, default
	/// namespace and its files (parsed from disk when first listed; an open document's own parse
	/// replaces its file). The full project element of 004 (src/ProjectElement.cs) waits for the
	/// project symbols and resolver it is built on; only these members are called here.
	/// </summary>
	public class ProjectElement : LanguageElement
	{
		string _FilePath;
		string _DefaultNamespace;
		NodeList _AllFiles;
		string[] _FileNames;

		public ProjectElement(string name, string filePath, string defaultNamespace, string[] fileNames)
		{
			Name = name;
			_FilePath = filePath;
			_DefaultNamespace = defaultNamespace;
			_FileNames = fileNames;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ProjectElement; } }
		/// <summary>The project file's full path.</summary>
		public string FilePath { get { return _FilePath; } }
		public string DefaultNamespace { get { return _DefaultNamespace; } }
		public NodeList AllFiles
		{
			get
			{
				if (_AllFiles == null)
				{
					_AllFiles = new NodeList();
					foreach (string fileName in _FileNames)
						_AllFiles.Add(ReadFile(fileName));
				}
				return _AllFiles;
			}
		}
		public int AllFilesCount { get { return AllFiles.Count; } }
		SourceFile ReadFile(string fileName)
		{
			ParserBase parser = LanguageParsers.GetParserFromFileExt(Path.GetExtension(fileName));
			SourceFile file = parser == null ? new SourceFile(fileName) : parser.GetSourceFile(fileName);
			if (parser != null)
				parser.ParseFile(file);
			file.SetParent(this);
			return file;
		}
		/// <summary>The project's file with that path (compared without case); null when it has none.</summary>
		public SourceFile FindDiskFile(string path)
		{
			if (path == null)
				return null;
			foreach (SourceFile file in AllFiles)
				if (String.Compare(file.Name, path, StringComparison.OrdinalIgnoreCase) == 0)
					return file;
			return null;
		}
		/// <summary>The path of a file named relative to the project's folder.</summary>
		public string GetFullPath(string fileName)
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(_FilePath), fileName));
		}
		/// <summary>Puts the file in the project's list, in place of the one with its path.</summary>
		public void AddFile(SourceFile file)
		{
			NodeList files = AllFiles;
			for (int i = 0; i < files.Count; i++)
				if (String.Compare(((SourceFile)files[i]).Name, file.Name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					files.RemoveAt(i);
					break;
				}
			files.Add(file);
			file.SetParent(this);
		}
	}
}
