/*
 * Static helpers that turn ITypeInfo metadata into type-name strings, removing the "&" by-ref
 * marker or changing nested-type "+" separators to ".". The name helpers return an empty string
 * for null input, and IsByRefType returns false for it.
 */
using System;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.SolriNex.StructuralParser
{
	public class MetaDataUtils
	{
        public const string ByRefSuffix = "&";
        public const char NameSeparator = '.';
        public const char NestedTypeSeparator = '+';

        public static string RemoveByRefSuffix(string typeName)
        {
            if (typeName == null || typeName.Length == 0)
                return string.Empty;
            // Replace removes every "&", not only a trailing one, e.g. "Int32&" becomes "Int32".
            return typeName.Replace(ByRefSuffix, String.Empty);
        }

        public static bool IsByRefType(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return false;
            return typeInfo.HasElementType && typeInfo.IsByRef;
        }

        public static string GetUnderlyingTypeName(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return string.Empty;
            string result = typeInfo.FullName;
            // The suffix is stripped only when the type has an element type and is by-ref.
            if (!typeInfo.HasElementType)
                return result;
            if (typeInfo.IsByRef)
                result = RemoveByRefSuffix(result);
            return result;
        }

        public static string GetFullTypeName(ITypeInfo typeInfo)
        {
            if (typeInfo == null)
                return string.Empty;
            string result = typeInfo.FullName;
            if (!typeInfo.IsNested)
                return result;
            // Applied only to nested types, e.g. "Outer+Inner" becomes "Outer.Inner".
            return result.Replace(MetaDataUtils.NestedTypeSeparator, MetaDataUtils.NameSeparator);
        }
    }
}
