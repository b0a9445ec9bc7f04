using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
	public static partial class LanguageParsers
	{
		/// <summary>
		/// The extensions of the files the registered parsers read, joined by ';' (".css;.aspx").
		/// </summary>
		public static string SupportedFileExtensions
		{
			get
			{
				lock (_Parsers)
				{
					ArrayList extensions = new ArrayList(_Extensions.Keys);
					extensions.Sort(StringComparer.OrdinalIgnoreCase);
					return String.Join(";", (string[])extensions.ToArray(typeof(string)));
				}
			}
		}
	}
}
