/*
 * Finds uses of a preprocessor directive by reading each source file's recorded macro uses instead
 * of testing syntax elements, so CheckElement always rejects and PerformFar does the work. Each
 * scope is widened to a set of files: all project files of a solution, a project's files, a single
 * file, or the element's own files. Each file's MacroRanges are scanned for entries that point
 * back to the directive's defining file and name range, and a new reference expression is made for
 * each use. Scopes that are not a solution, project or file keep only uses inside the scope's
 * range.
 */
using System;
using SubControlRangeCollection = DevExpress.SolriNex.StructuralParser.ITextRangeCollection;

namespace DevExpress.SolriNex.StructuralParser
{
	public class PreprocessorDirectiveSearcher : SearcherBase
	{
		public PreprocessorDirectiveSearcher(ISourceTreeResolver resolver)
			: base(resolver)
		{   
		}
		#region Privates
		/// <summary>
		/// Paths are compared ignoring case, so C:\Src\A.cs and c:\src\a.cs count as the same
		/// defining file; the name range must match exactly.
		/// </summary>
		private bool IsSameMacroInfo(string path, SourceRange nameRange, MacroInfo dst)
		{
			return (string.Compare(dst.MacroDefinitionFilePath, path, true) == 0) && dst.MacroDefinitionNameRange == nameRange;
		}
		private void GetMacroRanges(IElementCollection references, string path, SourceRange nameRange, string name, SourceFile fileNode, SourceRange scopeRange, bool filterByRange)
		{
			if(references == null || path == null || nameRange.IsEmpty || fileNode == null)
				return;
			MacroInfoCollection rangeCollection = fileNode.MacroRanges;
			foreach(MacroInfo dst in rangeCollection.Values)
			{
				if(IsSameMacroInfo(path, nameRange, dst))
				{
					if(!filterByRange || scopeRange.Contains(dst.MacroNameRange))
					{
						// Each hit becomes a new reference expression at the use's range, parented
						// to the file being scanned.
						ElementReferenceExpression expr = new ElementReferenceExpression(name, dst.MacroNameRange);
						expr.SetParent(fileNode);
						references.Add(expr);
					}
				}
			}
		}
		private void CollectFilesFromProject(LiteSourceFileCollection files, IProjectElement proj)
		{
			if(files == null || proj == null)
				return;
			// Only ProjectElement instances expose AllFiles here; other project implementations
			// add no files, and entries that are not SourceFile are skipped.
			ProjectElement project = proj as ProjectElement;
			if(project == null)
			{
				return;
			}
			for(int i = 0; i < project.AllFilesCount; i++)
			{
				SourceFile file = project.AllFiles[i] as SourceFile;
				if(file != null)
					files.Add(file);
			}
		}
		private ISourceFileCollection GetFilesFromProject(IProjectElement proj)
		{
			if(proj == null)
				return null;
			LiteSourceFileCollection files = new LiteSourceFileCollection();
			CollectFilesFromProject(files, proj);
			return files;
		}
		private ISourceFileCollection GetFilesFromSolution(ISolutionElement s)
		{
			if(s == null)
				return null;
			LiteSourceFileCollection files = new LiteSourceFileCollection();
			foreach(IProjectElement proj in s.Projects)
			{
				CollectFilesFromProject(files, proj);
			}
			return files;
		}
		private ISourceFileCollection GetFilesForElement(IElement e)
		{
			if(e == null)
				return null;
			if(e is ISolutionElement)
				return GetFilesFromSolution((ISolutionElement)e);
			if(e is IProjectElement)
				return GetFilesFromProject((IProjectElement)e);
			if(e is ISourceFile)
			{
				LiteSourceFileCollection files = new LiteSourceFileCollection();
				files.Add((ISourceFile)e);
				return files;
			}
			return e.Files;
		}
		private void GetMacroRanges(IElementCollection references, IElement scope, PreprocessorDirective directive)
		{
			ISourceFileCollection files = GetFilesForElement(scope);
			if(files == null || files.Count == 0)
				return;
			SubControlRangeCollection scopeRanges = scope.Ranges;
			// Solution, project and file scopes take every use in their files. Any other scope is
			// filtered by its range at the same index as the file.
			bool filterByRange = !(scope is ISolutionElement) && !(scope is IProjectElement) && !(scope is ISourceFile);
			for(int i = 0; i < files.Count; i++)
			{
				SourceFile file = files[i] as SourceFile;
				if(file != null)
				{
					SourceRange scopeRange = SourceRange.Empty;
					if(filterByRange)
						scopeRange = (SourceRange)scopeRanges[i];
					GetMacroRanges(references, directive.FileNode.Name, directive.NameRange, directive.Name, file, scopeRange, filterByRange);
				}
			}
		}
		#endregion

		protected override bool CheckElement(IElement element, IElement declaration)
		{
			return false;
		}
		public override bool Supports(IElement declaration)
		{
			return (declaration is PreprocessorDirective);
		}
		protected override IElementCollection PerformFar(IElementCollection scopes, IElement declaration, int count)
		{
			IElementCollection result = new IElementCollection();
			if(!Supports(declaration))
				return result;
			PreprocessorDirective directive = declaration as PreprocessorDirective;
			if(scopes == null || directive == null)
				return result;
			int len = scopes.Count;
			for(int i = 0; i < len; i++)
			{
				IElement scope = scopes[i];
				GetMacroRanges(result, scope, directive);
			}
			return result;
		}
	}
}
