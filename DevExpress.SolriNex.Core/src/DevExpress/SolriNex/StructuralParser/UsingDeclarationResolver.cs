/*
 * Resolves a name through using declarations and namespace references. Resolve walks up from a
 * start element and tries each enumerated element until a method, property, type or namespace
 * stops the walk. ResolveFileLevel instead scans the cached references of the start element's file
 * backwards from the start position. Both pass each candidate to ResolveUsing, which takes out the
 * namespace reference and refuses a candidate that contains the expression being resolved. It then
 * hands the reference to ResolveUsingDeclaration, which handles both the alias and the ordinary
 * form. The resolver used for expressions is taken from ParserServices the first time it is
 * needed.
 */
using System;
using System.CodeDom;

namespace DevExpress.SolriNex.StructuralParser
{
    public class UsingDeclarationResolver
    {
        // Fields...
        private ISourceTreeResolver _Resolver;
        /// <summary>
        /// When false, a non-alias using resolves only if its expression's own name matches the
        /// requested name. When true, the expression of every non-alias using is resolved and
        /// searched for the name.
        /// </summary>
        private bool _ResolveUsingNamespace;

        // Constructors...
        public UsingDeclarationResolver()
        {
            ResolveUsingNamespace = false;
        }

        // Methods...
        private IElement ResolveAliasUsingDeclaration(INamespaceReference reference, IElement expression, string name, bool caseSensitive)
        {
            // An alias matches only when its name equals the requested name, ignoring case when
            // caseSensitive is false. It then resolves to whatever the aliased expression resolves
            // to.
            if (reference == null)
                return null;
            if (string.Compare(reference.Name, name, !caseSensitive) != 0)
                return null;
            return Resolver.ResolveExpression(reference.Expression);
        }
        private void CompleteElement(IElement element)
        {
            if (element == null)
                return;
            // An element that has an assembly model is completed on demand. An element without one
            // is left as it is.
            IAssemblyModel assemblyModel = element.AssemblyModel;
            if (assemblyModel != null)
            {
                assemblyModel.CompleteElementIfNeeded(element);
            }
        }
        private IElement ResolveUsingDeclaration(INamespaceReference reference, IElement expression, string name, bool caseSensitive)
        {
            if (reference == null)
                return null;
            if (reference.IsAlias)
                return ResolveAliasUsingDeclaration(reference, expression, name, caseSensitive);
            IExpression expresssion = reference.Expression;
            if (expresssion == null)
                return null;
            // If the expression has a source and its own name equals the requested name, the
            // source is resolved instead. Otherwise the using is skipped, unless
            // ResolveUsingNamespace is set, in which case the whole expression is resolved.
            IWithSource item = expresssion as IWithSource;
            if ((item != null) && (string.Compare(expresssion.Name, name, !caseSensitive) == 0))
                expresssion = item.Source;
            else
                if (!ResolveUsingNamespace)
                return null;
            IElement expressionToResolve = Resolver.ResolveExpression(expresssion);
            if (expressionToResolve == null)
                return null;
            // The name is then looked up by full name among the children of the resolved element.
            IElement resolvedExpression = FindElementInContext(expressionToResolve, name, caseSensitive);
            CompleteElement(resolvedExpression);
            if (resolvedExpression != null)
                return resolvedExpression;
            return null;
        }

        private IElement FindElementInContext(IElement context, string name, bool caseSensitive)
        {
            if (context == null)
                return null;
            IElementCollection children = context.Children;
            return children.FindElementByFullName(name, caseSensitive);
        }
        private IElement FindInUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive)
        {
            // The walk stops at the first method, property, type or namespace, so only the
            // elements enumerated before it are tried.
            IElementFilter[] filters = new IElementFilter[] 
			{
				ElementFilters.Method,
				ElementFilters.Property,
				ElementFilters.Type,
				ElementFilters.Namespace
			};
            ComplexOrFilter stopFilter = new ComplexOrFilter(filters);
            return FindInUsingDeclaration(start, expression, name, caseSensitive, stopFilter);
        }
        private IElement FindInUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive, IElementFilter stopFilter)
        {
            UsingDeclarationFilter filter = new UsingDeclarationFilter();
            UpwardTreeEnumerator enumerator = new UpwardTreeEnumerator(start, filter);
            // Find the first element that contains the "using", and ignore all after that...
            while (enumerator.MoveNext())
            {
                IElement current = enumerator.Current;
                // This is checked before ResolveUsing, so the element that stops the walk is never
                // tried itself.
                if ((stopFilter != null) && (stopFilter.Apply(current)))
                    break;
                IElement result = ResolveUsing(current, expression, name, caseSensitive);
                if (result != null)
                    return result;
            }
            return null;
        }
        private IElement FindInFileLevelUsingDeclaration(IElement start, IElement expression, string name, bool caseSensitive)
        {
            // Each step below returns null when its source is missing: the project, the first
            // file, the matching disk file, the source model with its file tables, or the file's
            // reference cache.
            IProjectElement project = start.Project;
            if (project == null)
                return null;
            ISourceFile sourceFile = start.FirstFile;
            if (sourceFile == null)
                return null;
            sourceFile = project.FindDiskFile(sourceFile);
            if (sourceFile == null)
                return null;
            ProjectSourceModelCache projectSourceModel = project.SourceModel;
            if ((projectSourceModel == null) || (projectSourceModel.FileTables == null))
                return null;
            FileReferencesCache fileTable = projectSourceModel.FileTables[sourceFile] as FileReferencesCache;
            if (fileTable == null)
                return null;
            SourceRange childExpressionRange = (SourceRange)start.FirstRange;
            IElementCollection references = fileTable.LiteElements;
            // Walks backwards, so the reference closest before start is found first. References
            // whose range ends after start begins are skipped. For example, with start at position
            // 50, a reference ending at 40 is tried and one ending at 60 is not.
            for (int index = references.Count - 1; index >= 0; index--)
            {
                IElement reference = references[index];
                if (((SourceRange)reference.FirstRange).End > childExpressionRange.Start)
                    continue;
                IElement result = ResolveUsing(reference, expression, name, caseSensitive);
                if (result != null)
                    return result;
            }
            return null;
        }
        public IElement ResolveUsing(IElement start, IElement expression, string name)
        {
            // Defaults to case-sensitive matching.
            return ResolveUsing(start, expression, name, true);
        }
        public IElement ResolveUsing(IElement start, IElement expression, string name, bool caseSensitive)
        {
            INamespaceReference reference = null;
            // start may be a using statement, whose namespace reference is used, or a namespace
            // reference itself. Anything else returns null.
            IUsingDeclarationStatement block = start as IUsingDeclarationStatement;
            if (block != null)
                reference = block.NamespaceReference;
            else
                reference = start as INamespaceReference;
            if (reference == null)
                return null;
            if (expression != null)
            {
                // A using never resolves a name written inside itself. When start's name range
                // contains the expression's name range, or the expression is nested under start,
                // null is returned.
                SourceRange startRange = (SourceRange)start.FirstNameRange;
                SourceRange childRange = (SourceRange)expression.FirstNameRange;
                if (startRange.Contains(childRange))
                    return null;
                if (expression.IsParentedBy(start))
                    return null;
            }
            IElement result = ResolveUsingDeclaration(reference, expression, name, caseSensitive);
            if (result != null)
                return result;
            return null;
        }
        public IElement Resolve(IElement start, IElement expression, string name)
        {
            // Uses the upward walk with case-sensitive matching.
            return FindInUsingDeclaration(start, expression, name, true);
        }
        public IElement ResolveFileLevel(IElement start, IElement expression, string name)
        {
            // Uses the file-level backward scan with case-sensitive matching.
            return FindInFileLevelUsingDeclaration(start, expression, name, true);
        }

        // Properties...
        public ISourceTreeResolver Resolver
        {
            get
            {
                // Falls back to the shared resolver from ParserServices on first access and keeps
                // it.
                if (_Resolver == null)
                    _Resolver = ParserServices.SourceTreeResolver;
                return _Resolver;
            }
        }
        public bool ResolveUsingNamespace
        {
            get
            {
                return _ResolveUsingNamespace;
            }
            set
            {
                _ResolveUsingNamespace = value;
            }
        }
    }
}
