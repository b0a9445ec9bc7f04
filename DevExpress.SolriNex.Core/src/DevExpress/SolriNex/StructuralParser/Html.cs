using System;
using System.Collections.Specialized;
using System.IO;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The language of a page (its directive's Language) or of a script block.
	/// </summary>
	public enum DotNetLanguageType
	{
		Unknown,
		CSharp,
		VisualBasic,
		JavaScript
	}

	public partial class SourceFile
	{
		StringCollection _IncludedScriptFiles;
		DotNetLanguageType _AspPageLanguage;

		/// <summary>
		/// The full paths of the script files the page links with &lt;script src="..."&gt;.
		/// </summary>
		public StringCollection IncludedScriptFiles
		{
			get
			{
				if (_IncludedScriptFiles == null)
					_IncludedScriptFiles = new StringCollection();
				return _IncludedScriptFiles;
			}
		}
		/// <summary>
		/// The language of the page's Page, Control or Master directive; Unknown when it has none.
		/// </summary>
		public DotNetLanguageType AspPageLanguage
		{
			get { return _AspPageLanguage; }
			set { _AspPageLanguage = value; }
		}
		public bool IsAspFile
		{
			get
			{
				string ext = Path.GetExtension(Name);
				return _AspPageLanguage != DotNetLanguageType.Unknown || LanguageParsers.IsAspExtension(ext);
			}
		}
	}

	public partial class HtmlAttributeCollection
	{
		/// <summary>
		/// The attribute named name, compared without case; null when there is none.
		/// </summary>
		public HtmlAttribute this[string name]
		{
			get
			{
				for (int i = 0; i < Count; i++)
					if (String.Compare(this[i].Name, name, StringComparison.OrdinalIgnoreCase) == 0)
						return this[i];
				return null;
			}
		}
	}

	public partial class HtmlElement
	{
		SourceRange _InnerRange = SourceRange.Empty;
		bool _IsEmptyTag;
		string _Footer = String.Empty;

		/// <summary>
		/// The range between the start tag and the end tag (empty at the start tag's end when the
		/// element has no content).
		/// </summary>
		public SourceRange InnerRange
		{
			get { return _InnerRange; }
			set { _InnerRange = value == null ? SourceRange.Empty : value; }
		}
		/// <summary>
		/// Written as "&lt;name ... /&gt;".
		/// </summary>
		public bool IsEmptyTag { get { return _IsEmptyTag; } set { _IsEmptyTag = value; } }
		/// <summary>
		/// Text written after the element's content, before its end tag.
		/// </summary>
		public string Footer { get { return _Footer; } }
		public void AddFooter(string text)
		{
			_Footer += text;
		}
		public HtmlAttribute AddAttribute(string name, string value)
		{
			HtmlAttribute attribute = new HtmlAttribute(name, value);
			AddAttribute(attribute);
			return attribute;
		}
		internal void CopyTagDataFrom(HtmlElement element)
		{
			_InnerRange = element._InnerRange.Clone();
			_IsEmptyTag = element._IsEmptyTag;
			_Footer = element._Footer;
		}
	}

	/// <summary>
	/// A tag the server handles: runat="server" or an "asp:" control.
	/// </summary>
	[Serializable]
	public class ServerControlElement : HtmlElement
	{
		public ServerControlElement()
		{
		}
		public ServerControlElement(string name) : base(name)
		{
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.ServerControlElement; } }
	}

	/// <summary>
	/// "&lt;script&gt;": ScriptText is the text between its tags (CodeRange); a JavaScript block
	/// holds its statements and comments as nodes.
	/// </summary>
	[Serializable]
	public class HtmlScriptDefinition : HtmlElement
	{
		DotNetLanguageType _Language;
		string _ScriptText = String.Empty;
		SourceRange _CodeRange = SourceRange.Empty;

		public HtmlScriptDefinition()
		{
			Name = "script";
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlScriptDefinition; } }
		public DotNetLanguageType Language { get { return _Language; } set { _Language = value; } }
		public string ScriptText
		{
			get { return _ScriptText; }
			set { _ScriptText = value == null ? String.Empty : value; }
		}
		public SourceRange CodeRange
		{
			get { return _CodeRange; }
			set { _CodeRange = value == null ? SourceRange.Empty : value; }
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			HtmlScriptDefinition script = source as HtmlScriptDefinition;
			if (script == null)
				return;
			_Language = script._Language;
			_ScriptText = script._ScriptText;
			_CodeRange = script._CodeRange.Clone();
		}
	}

	/// <summary>
	/// "&lt;style&gt;": its style sheet's rules are its nodes.
	/// </summary>
	[Serializable]
	public class HtmlStyleDefinition : HtmlElement
	{
		public HtmlStyleDefinition()
		{
			Name = "style";
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlStyleDefinition; } }
	}

	/// <summary>
	/// "&lt;%@ Name attributes %&gt;"; Name is the directive's name.
	/// </summary>
	[Serializable]
	public class AspDirective : HtmlElement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.AspDirective; } }
	}
	[Serializable]
	public class PageDirective : AspDirective
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.PageDirective; } }
	}
	[Serializable]
	public class ControlDirective : AspDirective
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.UserControlDirective; } }
	}
	[Serializable]
	public class MasterDirective : AspDirective
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.MasterDirective; } }
	}
	[Serializable]
	public class RegisterDirective : AspDirective
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.RegisterDirective; } }
	}

	/// <summary>
	/// Text of a page that is not only white space.
	/// </summary>
	[Serializable]
	public class HtmlText : XmlNode
	{
		public HtmlText()
		{
		}
		public HtmlText(string text)
		{
			Name = text;
		}
		public override LanguageElementType ElementType { get { return LanguageElementType.HtmlText; } }
	}

	/// <summary>
	/// A piece of code kept as its text: a statement of a script block, or code built for a
	/// generator.
	/// </summary>
	[Serializable]
	public class SnippetCodeElement : CodeElement
	{
		string _Code = String.Empty;

		public SnippetCodeElement()
		{
		}
		public SnippetCodeElement(string code)
		{
			Code = code;
		}
		public string Code
		{
			get { return _Code; }
			set { _Code = value == null ? String.Empty : value; }
		}
		public override string ToString()
		{
			return _Code;
		}
		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (source is SnippetCodeElement)
				_Code = ((SnippetCodeElement)source)._Code;
		}
	}
}
