using System;
using System.Text;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The text a code generator writes into.
	/// </summary>
	public class Code
	{
		readonly StringBuilder _Text = new StringBuilder();

		public void Write(string text)
		{
			_Text.Append(text);
		}
		public override string ToString()
		{
			return _Text.ToString();
		}
	}

	/// <summary>
	/// The settings a generator writes by.
	/// </summary>
	public class CodeGenOptions
	{
	}

	/// <summary>
	/// A part of a code generator: writes elements into the root generator's code.
	/// </summary>
	public abstract class CodeGenObject
	{
		protected abstract CodeGenObject RootCodeGen { get; }
		public abstract CodeGenOptions Options { get; }
		public virtual void GenerateElement(LanguageElement languageElement)
		{
		}
		protected virtual Code Code
		{
			get { return RootCodeGen == null || RootCodeGen == this ? null : RootCodeGen.Code; }
		}
	}

	/// <summary>
	/// A language's code generator: writes an element into the code given.
	/// </summary>
	public abstract class CodeGen : CodeGenObject
	{
		readonly CodeGenOptions _Options = new CodeGenOptions();
		Code _Code;

		public void GenerateCode(Code code, LanguageElement element)
		{
			Code saved = _Code;
			_Code = code;
			try
			{
				GenerateElement(element);
			}
			finally
			{
				_Code = saved;
			}
		}
		protected override CodeGenObject RootCodeGen { get { return this; } }
		public override CodeGenOptions Options { get { return _Options; } }
		protected override Code Code { get { return _Code; } }
	}

	/// <summary>
	/// Loads a project of a language into the solution model.
	/// </summary>
	public abstract class ProjectLoaderBase
	{
	}

	/// <summary>
	/// A language's token tables: which tokens are keywords, operators, literals and comments.
	/// </summary>
	public abstract class LanguageTokensBase
	{
		public abstract bool IsKeyword(string value);
		public abstract bool IsIdentifier(string value);
		public abstract bool IsDirective(int type);
		public abstract bool IsOperator(int type);
		public abstract bool IsStringLiteral(int type);
		public abstract bool IsNumber(int type);
		public abstract bool IsComment(int type);
		public abstract bool IsXmlDocComment(int type);
	}
}
