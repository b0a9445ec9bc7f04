/*
 * Selects type declarations and skips children of members per MemberFilter.IsMember; the static
 * IsTypeDeclaration holds the test and can be called without an instance.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	public class TypeDeclarationFilter : ElementFilterBase
	{
		public TypeDeclarationFilter()
		{
		}

		public override bool Apply(IElement element)
		{
			if (element == null)
				return false;
			return IsTypeDeclaration(element);
		}

		public override bool SkipChildren(IElement element)
		{
			return MemberFilter.IsMember(element);
		}

		public static bool IsTypeDeclaration(IElement element)
		{
			if (element == null)
				return false;

			switch (element.ElementType)
			{
				// An ElaboratedTypeReference is rejected before the interface checks below, even
				// if it implements one of those interfaces.
				case LanguageElementType.ElaboratedTypeReference:
					return false;
				case LanguageElementType.Class:
				case LanguageElementType.Struct:
				case LanguageElementType.Interface:
				case LanguageElementType.Module:
				case LanguageElementType.Enum:
				case LanguageElementType.Delegate:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.ValueClass:
				case LanguageElementType.ValueStruct:
				case LanguageElementType.Union:

					return true;
				default:

					// Kinds not listed fall back to the interfaces: ITypeElement,
					// IEnumerationElement or IDelegateElement.
					return element is ITypeElement ||
						element is IEnumerationElement ||
						element is IDelegateElement;
			}
		}
	}
}
