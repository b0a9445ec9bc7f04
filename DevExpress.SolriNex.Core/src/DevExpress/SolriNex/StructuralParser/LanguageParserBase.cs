/*
 * Defines the per-language contract the structural parser relies on. Subclasses supply the parser,
 * type-name and keyword checks, code-generation hooks and a token vocabulary, and the base class
 * builds shared behavior on them. GetTokenCollection runs the lazily created Parser over text and
 * flattens its tokens and comments into one collection. GetTokenCategory names each token's
 * category through Tokens.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using EnvDTE;
	using DevExpress.SolriNex.Common;
	public abstract class LanguageParserBase {
		/// <summary>
		/// Cache for the Parser property; it stays null until the first read.
		/// </summary>
		private ParserBase _Parser;
		protected abstract ParserBase CreateParser();
		public abstract string GetSimpleTypeName(string fullName);
		public abstract string GetFullTypeName(string simpleName);
		public abstract bool IsStandardType(string typeName);
		public abstract bool CheckKeyword(string keyword);
		public abstract bool CheckNumber(string number);
		public abstract string GetContinueStatement();
		public abstract bool IsProjectSupported(Project project);
		public abstract ProjectLoaderBase CreateProjectLoader();
		public abstract CodeGen GetCodeGenerator();
		public abstract string GenerateImplementsCode(Interface element, Member member, bool isFirstImplements);
		public abstract void ImplementInterfaceForType(TypeDeclaration type, Interface newInterface);
		public abstract void InheritType(TypeDeclaration type, TypeDeclaration ancestor);
		public abstract string GenerateInheritsCode(TypeDeclaration type);
		public abstract Expression GetNullReferenceExpression();
		public abstract TypeReferenceExpression GetObjectTypeReferenceExpression();
		public abstract LanguageTokensBase Tokens { get; }
		public abstract string MemberAccessOperator { get; }
		/// <summary>
		/// Drains the queue: the count is read once and that many tokens are dequeued, so the queue
		/// ends empty and null entries are dropped.
		/// </summary>
		private void AddTokens(TokenCollection collection, TokenQueueBase tokens) {
			if(collection == null || tokens == null)
				return;
			for(int n = tokens.Count,i = 0;i < n;i++) {
				Token token = tokens.Dequeue();
				if(token != null)
					collection.Add(token);
			}
		}
		/// <summary>
		/// Returns -1 for null, 153 for an XmlDocComment and 151 for any other comment; the result
		/// becomes the synthesized token's type.
		/// </summary>
		private int GetCommentType(Comment comment) {
			if(comment == null)
				return -1;
			if(comment is XmlDocComment)
				return 153;
			return 151;
		}
		protected void AddComments(TokenCollection collection, CommentCollection comments) {
			if(collection == null || comments == null)
				return;
			for(int n = comments.Count,i = 0;i < n;i++) {
				Comment comment = comments[i];
				if(comment != null) {
					int type = GetCommentType(comment);
					Token token = new Token(comment.StartPos,comment.EndPos,comment.StartLine,comment.StartOffset,comment.EndLine,comment.EndOffset,type,comment.Name);
					collection.Add(token);
				}
			}
		}
		public virtual TokenCollection GetTokenCollection(string text) {
			ISourceReader sourceReader = new SourceStringReader(text);
			TokenQueueBase tokens;
			CommentCollection comments;
  		// Tokenize returns code tokens and comments separately; code tokens are added first and
  		// comments after, so they are not merged by position here.
  		this.Parser.Tokenize(sourceReader,out tokens,out comments);
			TokenCollection collection = new TokenCollection();
			AddTokens(collection,tokens);
			AddComments(collection,comments);
			return collection;
		}
		/// <summary>
		/// The first matching check wins, so a keyword value is reported as Keyword before the
		/// Identifier test is reached. Keyword and identifier tests read token.Value, the rest read
		/// token.Type.
		/// </summary>
		public virtual string GetTokenCategory(Token token) {
			if(Tokens.IsKeyword(token.Value))
				return "Keyword";
			if(Tokens.IsDirective(token.Type))
				return "Preprocessor Keyword";
			if(Tokens.IsOperator(token.Type))
				return "Operator";
			if(Tokens.IsStringLiteral(token.Type))
				return "String";
			if(Tokens.IsNumber(token.Type))
				return "Number";
			if(Tokens.IsComment(token.Type))
				return "Comment";
			if(Tokens.IsXmlDocComment(token.Type)) {
			// XML doc tokens get a category name that depends on the running Visual Studio
			// version.
			if(VisualStudioManager.VersionAtLeast(ZenmeRix.Common.VisualStudioVersion.Dotnet2))
				return "XML Doc Tag";
			else
				return "XML Tag";
			}
			if(Tokens.IsIdentifier(token.Value))
				return "Identifier";
			return "Text";
		}
		public virtual ElementBuilder GetElementBuilder() {
			return new ElementBuilder();
		}
		/// <summary>
		/// Builds qualifier.reference with an empty source range; for example, ("String", "Empty")
		/// gives String.Empty.
		/// </summary>
		protected virtual Expression GetQualifiedElementReferernce(string qualifier, string reference) {
			ElementReferenceExpression exp = new ElementReferenceExpression(qualifier);
			QualifiedElementReference result = new QualifiedElementReference(exp, reference, SourceRange.Empty);
			return result;
		}
		protected virtual Expression GetDefaultStringValue(PrimitiveExpression primitive) {
			string value = (string)primitive.PrimitiveValue;
			if(value.Length == 0)
				return GetQualifiedElementReferernce("String", "Empty");
			return primitive;
		}
		protected virtual Expression GetDefaultCharValue(PrimitiveExpression primitive) {
			char ch = (char)primitive.PrimitiveValue;
			if(ch == '\0')
				return GetQualifiedElementReferernce("Char", "MinValue");
			return primitive;
		}
		protected virtual Expression GetDefaultDateTimeValue(PrimitiveExpression primitive) {
			DateTime time = (DateTime)primitive.PrimitiveValue;
			if(time == DateTime.MinValue)
				return GetQualifiedElementReferernce("DateTime", "MinValue");
			return primitive;
		}
		/// <summary>
		/// An empty string becomes String.Empty, '\0' becomes Char.MinValue and DateTime.MinValue
		/// becomes a DateTime.MinValue reference. Any other value comes back as the same primitive,
		/// and null gives null.
		/// </summary>
		public virtual Expression GetDefaultValueExpression(PrimitiveExpression primitive) {
			if(primitive == null)
				return null;
			if(primitive.PrimitiveValue is string)
				return GetDefaultStringValue(primitive);
			if(primitive.PrimitiveValue is char)
				return GetDefaultCharValue(primitive);
			if(primitive.PrimitiveValue is DateTime)
				return GetDefaultDateTimeValue(primitive);
			return primitive;
		}
		public virtual bool SupportsMacroses { get { return false; } }
		/// <summary>
		/// Created through CreateParser on first access and reused afterwards, so every caller on
		/// this instance shares one parser.
		/// </summary>
		public ParserBase Parser {
			get {
				if(_Parser == null)
					_Parser = CreateParser();
				return _Parser;
			}
		}
	}
}
