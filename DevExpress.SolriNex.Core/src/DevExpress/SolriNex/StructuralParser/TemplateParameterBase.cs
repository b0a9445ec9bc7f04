/*
 * Base classes for generators that write language elements as source text through a shared
 * CodeGen. LanguageElementCodeGenBase keeps that CodeGen and writes element collections with
 * delimiters, passing each element back to CodeGen.GenerateCode. The two template bases send
 * GenerateElement to a typed method. Template parameters are dispatched on ElementType to abstract
 * writers for each kind, while a template modifier is only checked for null.
 */
using System;
using System.Collections;
using DevExpress.SolriNex.StructuralParser;

namespace DevExpress.SolriNex.StructuralParser {
	public abstract class LanguageElementCodeGenBase : CodeGenObject {
		private CodeGen _CodeGen;
		/// <summary>
		/// Null is rejected here, so RootCodeGen, CodeGen and Options can use the field without
		/// checks.
		/// </summary>
		public LanguageElementCodeGenBase(CodeGen codeGen) {
			if(codeGen == null)
				throw new ArgumentNullException("codeGen");
			_CodeGen = codeGen;
		}
		/// <summary>
		/// Compares element.ElementType with each entry in turn. A null list, which is what the
		/// three-argument overload passes, excludes nothing.
		/// </summary>
		private bool FindElement(LanguageElementType[] list, LanguageElement element) {
			if(list == null || element == null)
				return false;
			int count = list.Length;
			for(int x = 0; x < count; x++) {
				if(list[x] == element.ElementType)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Wraps the list in parentheses, so an empty collection still yields "()".
		/// </summary>
		public void GenerateParameters(ICollection parameters) {
			Code.Write("(");
			GenerateElementCollection(parameters, ", ");
			Code.Write(")");
		}
		/// <summary>
		/// Unlike the one-argument overload, this writes no parentheses.
		/// </summary>
		public void GenerateParameters(ICollection parameters, string delimiter) {
			GenerateElementCollection(parameters, delimiter);
		}
		public void GenerateElementCollection(ICollection parameters, string delimiter) {
			GenerateElementCollection(parameters, delimiter, null);
		}
		/// <summary>
		/// Items that are not LanguageElements arrive as null and are skipped. C++-style comments
		/// are dropped whenever the delimiter is non-empty. With a null or empty delimiter they are
		/// written.
		/// </summary>
		private bool SkipElement(LanguageElement element, string delimiter) {
			if(element == null) return true;
			Comment comment = element as Comment;
			if(comment != null && delimiter != null && delimiter != string.Empty && comment.CommentType == CommentType.CPPStyle)
				return true;
			return false;
		}
		public virtual void GenerateElementCollection(ICollection parameters, string delimiter, params LanguageElementType[] excludeElements) {
			int count = parameters.Count;
			// An empty collection writes nothing at all.
			if(count <= 0) return;
			IEnumerator enumerator = parameters.GetEnumerator();
			// The delimiter goes before every written element except the first, so skipped
			// elements leave no leading or doubled delimiter. For example, [a, a C++-style
			// comment, b] with ", " gives "a, b".
			bool firstParam = true;
			while(enumerator.MoveNext()) {
				LanguageElement element = enumerator.Current as LanguageElement;
				if(SkipElement(element, delimiter) || FindElement(excludeElements, element))
					continue;
				if(!firstParam)
					Code.Write(delimiter);
				CodeGen.GenerateCode(Code, element);
				firstParam = false;
			}
		}
		protected override CodeGenObject RootCodeGen {
			get { return _CodeGen; }
		}
		protected CodeGen CodeGen {
			get { return _CodeGen; }
		}
		public override CodeGenOptions Options {
			get { return _CodeGen.Options; }
		}
	}
	public abstract class TemplateParameterCodeGenBase : LanguageElementCodeGenBase {
		public TemplateParameterCodeGenBase(CodeGen codeGen) : base(codeGen){}
		public override void GenerateElement(LanguageElement languageElement) {
			if(languageElement == null) return;
			GenerateTemplateParameter(languageElement as TemplateParameter);
		}
		/// <summary>
		/// Returns true only for the three template parameter kinds. Null or any other ElementType
		/// returns false and writes nothing.
		/// </summary>
		public virtual bool GenerateTemplateParameter(TemplateParameter parameter) {
			if(parameter == null)
				return false;
			switch (parameter.ElementType) {
				case LanguageElementType.ClassTemplateParameter:
					GenerateClassTemplateParameter(parameter as ClassTemplateParameter);
					return true;
				case LanguageElementType.NamedTemplateParameter:
					GenerateNamedTemplateParameter(parameter as NamedTemplateParameter);
					return true;
				case LanguageElementType.NestedTemplateParameter:
					GenerateNestedTemplateParameter(parameter as NestedTemplateParameter);
					return true;
				default:
					return false;
			}
		}
		protected abstract void GenerateClassTemplateParameter(ClassTemplateParameter parameter);
		protected abstract void GenerateNamedTemplateParameter(NamedTemplateParameter parameter);
		protected abstract void GenerateNestedTemplateParameter(NestedTemplateParameter parameter);
	}
	public abstract class TemplateCodeGenBase : LanguageElementCodeGenBase {
		public TemplateCodeGenBase(CodeGen codeGen) : base(codeGen){}
		public override void GenerateElement(LanguageElement languageElement) {
			if(languageElement == null) return;
			GenerateTemplate(languageElement as TemplateModifier);
		}
		/// <summary>
		/// Writes nothing itself and returns true for any non-null modifier. Derived classes can
		/// override it to produce output.
		/// </summary>
		public virtual bool GenerateTemplate(TemplateModifier modifier) {
			if(modifier == null)
				return false;
			return true;
		}
	}
}
