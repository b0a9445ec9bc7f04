/*
 * A static entry point that sends every parse request to one shared ParserBase held in
 * ActiveParser. Each overload first checks that a parser has been assigned, then locks on that
 * parser instance. It then builds or takes a ParserContext that says where the code lives and
 * passes it, with the source reader, to the parser. The overloads differ in which context fields
 * they fill and in how they handle failure: some let exceptions propagate, while others log them
 * and report the outcome through an out flag.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    using System;

    public class Parser
    {
        /// <summary>
        /// Shared by all callers; it must be assigned before any Parse call, or
        /// ValidateActiveParser throws.
        /// </summary>
        private static ParserBase _ActiveParser;

        public Parser() { }

        private static void ValidateActiveParser()
        {
            // Throws a plain Exception; the overloads with an out bool catch it and turn it into
            // result = false.
            if (ActiveParser == null)
                throw new Exception("Parser.Parse: ActiveParser must be created before calling.");
        }

        public static LanguageElement Parse(ISourceReader sourceReader)
        {
            ValidateActiveParser();
            LanguageElement parseResult;
            // The context, regions, text strings and directive root are all taken from the active
            // parser itself. This overload then calls the ParserContext overload, which takes the
            // same lock again; Monitor locks are reentrant, so this does not deadlock.
            lock (_ActiveParser)
            {
                ParserContext parserContext = new ParserContext();
                parserContext.Context = ActiveParser.Context;
                parserContext.RegionContext = ActiveParser.RegionContext;
                parserContext.TextStrings = ActiveParser.TextStrings;
                parserContext.CompilerDirectiveContext = ActiveParser.CompilerDirectiveContext;
                parseResult = Parse(parserContext, sourceReader);
            }
            return parseResult;
        }
        public static LanguageElement Parse(VisualStudioDocument parentDoc, ISourceReader sourceReader, IDocument document)
        {
            ValidateActiveParser();
            LanguageElement result;
            lock (_ActiveParser)
            {
                // If the document has a project element, parentDoc is registered with it before
                // parsing; document must not be null here.
                ProjectElement projectElement = document.GetProjectElement();
                if (projectElement != null)
                    projectElement.AddVisualStudioDocument(parentDoc);

                // Only Context and Document are set; the region, text-string and directive
                // contexts are left unset.
                ParserContext parserContext = new ParserContext();
                parserContext.Context = parentDoc;
                parserContext.Document = document;
                result = Parse(parserContext, sourceReader);
            }
            return result;
        }
        public static LanguageElement Parse(SourceFile parentDoc, ISourceReader sourceReader, IDocument document)
        {
            ValidateActiveParser();
            LanguageElement parseResult;
            lock (_ActiveParser)
            {
                ParserContext parserContext = new ParserContext();
                parserContext.Context = parentDoc;
                // The source file supplies its own region, text-string and directive roots, so the
                // parser works against that file rather than the active parser's state.
                parserContext.RegionContext = parentDoc.RegionRootNode;
                parserContext.TextStrings = parentDoc.TextStrings;
                parserContext.CompilerDirectiveContext = parentDoc.CompilerDirectiveRootNode;
                parserContext.Document = document;
                parseResult = ActiveParser.Parse(parserContext, sourceReader);
            }
            return parseResult;
        }
        public static LanguageElement Parse(string sourceFileName, ISourceReader sourceReader, ProjectElement projectElement)
        {
            ValidateActiveParser();
            LanguageElement parseResult;
            lock (_ActiveParser)
            {
                // Gets the SourceFile for the name from the active parser, registers it with the
                // project, and then parses it with no IDocument; projectElement must not be null.
                SourceFile sourceFile = ActiveParser.GetSourceFile(sourceFileName);
                projectElement.AddSourceFile(sourceFile);
                parseResult = Parse(sourceFile, sourceReader, (IDocument)null);
            }
            return parseResult;
        }
        /// <summary>
        /// Never throws. Any exception, including a missing ActiveParser, is logged, result is set
        /// to false and null is returned, because parseResult is assigned only as the last step
        /// inside the lock.
        /// </summary>
        public static LanguageElement Parse(LanguageElement context, ISourceReader reader, out bool result)
        {
            LanguageElement parseResult = null;
            try
            {
                ValidateActiveParser();
                lock (_ActiveParser)
                {
                    ParserContext parserContext = new ParserContext();
                    parserContext.Context = context;
                    // Only a SourceFile context supplies region, text-string and directive roots;
                    // for any other context those fields are left unset.
                    if (context is SourceFile)
                    {
                        SourceFile sourceFile = context as SourceFile;
                        parserContext.RegionContext = sourceFile.RegionRootNode;
                        parserContext.TextStrings = sourceFile.TextStrings;
                        parserContext.CompilerDirectiveContext = sourceFile.CompilerDirectiveRootNode;
                    }
                    parseResult = ActiveParser.Parse(parserContext, reader);
                }
                result = true;
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.Parser.Log.SendException(ex);
                result = false;
            }
            return parseResult;
        }
        /// <summary>
        /// The lowest-level overload: it passes the caller's context to the active parser unchanged
        /// and lets exceptions propagate.
        /// </summary>
        public static LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader)
        {
            ValidateActiveParser();
            LanguageElement parseResult;
            lock (_ActiveParser)
                parseResult = ActiveParser.Parse(parserContext, sourceReader);
            return parseResult;
        }
        /// <summary>
        /// Behaves like the overload above, but catches and logs any failure, then returns null
        /// with result set to false.
        /// </summary>
        public static LanguageElement Parse(ParserContext parserContext, ISourceReader sourceReader, out bool result)
        {
            LanguageElement parseResult = null;
            try
            {
                ValidateActiveParser();
                lock (_ActiveParser)
                    parseResult = ActiveParser.Parse(parserContext, sourceReader);
                result = true;
            }
            catch (Exception ex)
            {
                DevExpress.SolriNex.Diagnostics.Parser.Log.SendException(ex);
                result = false;
            }
            return parseResult;
        }

        /// <summary>
        /// The setter takes no lock; each Parse call locks whichever instance is assigned when that
        /// call starts.
        /// </summary>
        public static ParserBase ActiveParser
        {
            get { return _ActiveParser; }
            set { _ActiveParser = value; }
        }
    }
}
