using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The root of a parsed file. Enumerating it visits all of its descendants.
	/// </summary>
	[Serializable]
	public partial class SourceFile : VisualStudioDocument, IEnumerable, ISourceFile
	{
		RegionDirective _RegionRootNode;
		CompilerDirective _CompilerDirectiveRootNode;
		NodeList _TextStrings;

		public SourceFile()
		{
		}
		public SourceFile(string filePath) : base(filePath)
		{
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SourceFile; } }

		/// <summary>
		/// Root of the file's #region tree; the parser adds the regions under it.
		/// </summary>
		public RegionDirective RegionRootNode
		{
			get
			{
				if (_RegionRootNode == null)
				{
					_RegionRootNode = new RegionDirective();
					_RegionRootNode.SetParent(this);
				}
				return _RegionRootNode;
			}
		}
		/// <summary>
		/// Root of the file's conditional-compilation directives.
		/// </summary>
		public CompilerDirective CompilerDirectiveRootNode
		{
			get
			{
				if (_CompilerDirectiveRootNode == null)
				{
					_CompilerDirectiveRootNode = new CompilerDirective();
					_CompilerDirectiveRootNode.SetParent(this);
				}
				return _CompilerDirectiveRootNode;
			}
		}
		/// <summary>
		/// The string literals the parser met in the file.
		/// </summary>
		public NodeList TextStrings
		{
			get
			{
				if (_TextStrings == null)
					_TextStrings = new NodeList();
				return _TextStrings;
			}
		}

		string _AspPageBaseType;
		SortedList _AssemblyList;

		/// <summary>
		/// The base type an ASP.NET page names in its Page directive; empty for other files.
		/// </summary>
		public string AspPageBaseType
		{
			get { return _AspPageBaseType == null ? String.Empty : _AspPageBaseType; }
			set { _AspPageBaseType = value; }
		}
		/// <summary>
		/// The assemblies the file registers (ASP.NET Register and Assembly directives), by name.
		/// </summary>
		public SortedList AssemblyList
		{
			get
			{
				if (_AssemblyList == null)
					_AssemblyList = new SortedList();
				return _AssemblyList;
			}
		}

		public IEnumerator GetEnumerator()
		{
			foreach (LanguageElement element in Descendants)
				yield return element;
		}
	}
}
