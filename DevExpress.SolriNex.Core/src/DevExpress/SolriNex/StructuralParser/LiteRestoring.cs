/*
 * Maps lightweight nodes back to full LanguageElement objects. ConvertToLanguageElement passes
 * real elements through unchanged. For other nodes it scans the descendants of the node's first
 * SourceFile for an element of the same type and name whose name range or whole range equals the
 * node's first name range. ConvertToLanguageElements applies that to a whole collection.
 * ElementConverter builds a bare declaration instead, for nodes with no source to search.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Finds the full element a lite node was converted from: the element of the same kind and
	/// name at the node's name range in the node's parsed file.
	/// </summary>
	public static class LanguageElementRestorer
	{
		/// <summary>
		/// The cast to IElement selects the public overload, so this call does not recurse into
		/// itself.
		/// </summary>
		internal static LanguageElement ConvertToLanguageElement(LiteElement element)
		{
			return ConvertToLanguageElement((IElement)element);
		}
		public static LanguageElement ConvertToLanguageElement(IElement element)
		{
			if (element == null)
				return null;
			if (element is LanguageElement)
				return (LanguageElement)element;
			// Only a node whose first file is a SourceFile can be matched; any other file kind, or
			// no file, gives null.
			SourceFile file = element.FirstFile as SourceFile;
			if (file == null)
				return null;
			TextRange nameRange = element.FirstNameRange;
			foreach (LanguageElement candidate in file.Descendants)
			{
				if (candidate.ElementType != element.ElementType || candidate.Name != element.Name)
					continue;
				// An empty name range accepts the first candidate of matching type and name in
				// Descendants order, so two same-named elements of one kind resolve to the earlier
				// one. Otherwise the candidate's name range or its whole range must equal the
				// node's range exactly.
				if (nameRange.IsEmpty || (TextRange)candidate.NameRange == nameRange || (TextRange)candidate.Range == nameRange)
					return candidate;
			}
			return null;
		}
		/// <summary>
		/// Never returns null. A null input gives an empty collection and unmatched items are
		/// dropped, so result indexes need not line up with input indexes.
		/// </summary>
		public static LanguageElementCollection ConvertToLanguageElements(IElementCollection elements)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements == null)
				return result;
			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = ConvertToLanguageElement(elements[i]);
				if (element != null)
					result.Add(element);
			}
			return result;
		}
	}

	/// <summary>
	/// Builds a full element for a library (metadata) node, which has no source: a declaration
	/// of the node's kind with its name, type and parameters' names.
	/// </summary>
	internal static class ElementConverter
	{
		/// <summary>
		/// Returns null for a null node or for a kind Create has no case for. Every built element
		/// gets the node's name; members also get the type signature and parameters.
		/// </summary>
		public static LanguageElement Build(LiteElement element)
		{
			if (element == null)
				return null;
			LanguageElement result = Create(element);
			if (result == null)
				return null;
			result.Name = element.Name;
			IHasType typed = element as IHasType;
			Member member = result as Member;
			if (member != null && typed != null && typed.Type != null)
				member.MemberType = typed.Type.FullSignature;
			IWithParameters withParameters = element as IWithParameters;
			if (member != null && withParameters != null && withParameters.Parameters != null)
				for (int i = 0; i < withParameters.Parameters.Count; i++)
				{
					IParameterElement parameter = withParameters.Parameters[i];
					// Null parameters are skipped. A parameter with no type is still added, with
					// an empty type string.
					if (parameter != null)
						member.AddParameter(new Param(parameter.Type == null ? String.Empty : parameter.Type.FullSignature, parameter.Name));
				}
			return result;
		}
		static LanguageElement Create(LiteElement element)
		{
			switch (element.ElementType)
			{
				case LanguageElementType.Namespace: return new Namespace(element.Name);
				case LanguageElementType.Class: return new Class(element.Name);
				case LanguageElementType.Struct: return new Struct(element.Name);
				case LanguageElementType.Interface: return new Interface(element.Name);
				case LanguageElementType.Enum: return new Enumeration(element.Name);
				case LanguageElementType.Module: return new Module(element.Name);
				case LanguageElementType.Delegate: return new DelegateDefinition(element.Name);
				case LanguageElementType.Method: return new Method(element.Name);
				// Property and Variable are created without a name argument; Build assigns Name
				// afterwards for every kind.
				case LanguageElementType.Property: return new Property();
				case LanguageElementType.Event: return new Event(element.Name);
				case LanguageElementType.Variable: return new Variable();
				case LanguageElementType.EnumElement: return new EnumElement(element.Name);
			}
			return null;
		}
	}
}
