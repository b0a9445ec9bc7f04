using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>The libraries of the framework the add-in runs on.</summary>
	public static class FrameworkHelper
	{
		public static string GetActiveMSCorLibPath()
		{
			return typeof(object).Assembly.Location;
		}
		/// <summary>
		/// The path of a framework library given by its name (or assembly display name, or path); null when
		/// the framework has no such library.
		/// </summary>
		public static string GetAssemblyPath(string assemblyName)
		{
			if (String.IsNullOrEmpty(assemblyName))
				return null;
			if (File.Exists(assemblyName))
				return Path.GetFullPath(assemblyName);
			string name = assemblyName;
			int comma = name.IndexOf(',');
			if (comma >= 0)
				name = name.Substring(0, comma).Trim();
			if (name.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
				name = name.Substring(0, name.Length - 4);
			string path = Path.Combine(RuntimeEnvironment.GetRuntimeDirectory(), name + ".dll");
			return File.Exists(path) ? path : null;
		}
	}

	public static partial class PrimitiveTypeUtils
	{
		/// <summary>The primitive type of a literal's value.</summary>
		public static PrimitiveType GetPrimitiveType(object value)
		{
			if (value == null)
				return PrimitiveType.Object;
			switch (Type.GetTypeCode(value.GetType()))
			{
				case TypeCode.Boolean: return PrimitiveType.Boolean;
				case TypeCode.Byte: return PrimitiveType.Byte;
				case TypeCode.SByte: return PrimitiveType.SByte;
				case TypeCode.Char: return PrimitiveType.Char;
				case TypeCode.Int16: return PrimitiveType.Int16;
				case TypeCode.UInt16: return PrimitiveType.UInt16;
				case TypeCode.Int32: return PrimitiveType.Int32;
				case TypeCode.UInt32: return PrimitiveType.UInt32;
				case TypeCode.Int64: return PrimitiveType.Int64;
				case TypeCode.UInt64: return PrimitiveType.UInt64;
				case TypeCode.Single: return PrimitiveType.Single;
				case TypeCode.Double: return PrimitiveType.Double;
				case TypeCode.Decimal: return PrimitiveType.Decimal;
				case TypeCode.DateTime: return PrimitiveType.DateTime;
				case TypeCode.String: return PrimitiveType.String;
			}
			return PrimitiveType.Object;
		}
	}

	public static partial class DeclarationTester
	{
		public static bool IsConstructor(IElement element)
		{
			return ElementFilters.IsConstructor(element);
		}
		/// <summary>Whether element is a reference to a type (a type name written in code).</summary>
		public static bool IsTypeReference(IElement element)
		{
			return element is ITypeReferenceExpression;
		}
	}

	public static partial class SourceModelUtils
	{
		/// <summary>The prefix a XAML file declares for the xml namespace (xmlns:x="..." gives "x"); empty when none.</summary>
		public static string GetXamlXmlnsQualifier(SourceFile file, string xmlNamespace)
		{
			if (file == null)
				return String.Empty;
			foreach (LanguageElement element in file.Descendants)
			{
				HtmlAttribute attribute = element as HtmlAttribute;
				if (attribute != null && attribute.Name != null && attribute.Name.StartsWith("xmlns:") && attribute.Value == xmlNamespace)
					return attribute.Name.Substring("xmlns:".Length);
			}
			return String.Empty;
		}
		/// <summary>A XAML name with its prefix ("x:Class").</summary>
		public static string GetXamlQualifiedName(string name, string qualifier)
		{
			return String.IsNullOrEmpty(qualifier) ? name : qualifier + ":" + name;
		}
		/// <summary>The proxy of the file an element lies in.</summary>
		public static SourceFile GetSourceFileProxy(LanguageElement element)
		{
			return element == null ? null : GetSourceFileProxy(element as SourceFile ?? element.FileNode);
		}
	}
}

namespace DevExpress.SolriNex.StructuralParser.CodeAnalysis
{
	public static partial class TypeComparer
	{
		public static bool HasConversion(ISourceTreeResolver resolver, IElement from, IElement to, IExpression expression, TypeConversionMode mode)
		{
			return HasConversion(resolver, from, to, mode);
		}
		/// <summary>
		/// Whether a value of type from converts to type to: the same type; else, unless only identity is
		/// asked, to is System.Object or one of from's base types or interfaces.
		/// </summary>
		public static bool HasConversion(ISourceTreeResolver resolver, IElement from, IElement to, TypeConversionMode mode)
		{
			if (from == null || to == null)
				return false;
			if (from == to || from.FullName == to.FullName)
				return true;
			if (mode == TypeConversionMode.Identity)
				return false;
			if (to.FullName == "System.Object")
				return true;
			return resolver != null && from is ITypeElement && DerivesFrom(resolver, (ITypeElement)from, to, new Hashtable());
		}
		static bool DerivesFrom(ISourceTreeResolver resolver, ITypeElement type, IElement baseType, Hashtable visited)
		{
			if (visited.Contains(type))
				return false;
			visited.Add(type, null);
			ITypeElement[] bases = resolver.ResolveBaseTypes(type);
			if (bases == null)
				return false;
			foreach (ITypeElement item in bases)
				if (item != null && (item == baseType || item.FullName == baseType.FullName || DerivesFrom(resolver, item, baseType, visited)))
					return true;
			return false;
		}
	}
}
