/*
 * Supplies a custom formatter that adds a fixed suffix or prefix to a value's text when the text
 * lacks it, chosen by the format string; a null format falls back to ordinary formatting.
 */
using System;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(false)]
	public class PlugInNameFormatter : System.IFormatProvider, System.ICustomFormatter
	{
		public object GetFormat(Type aFormatType)
		{
			if (aFormatType == typeof(System.ICustomFormatter))
				return this;
			else
				return null;
		}
		public string Format(string aFormat, object aArg, IFormatProvider aFormatProvider)
		{
			if (aFormat == null)
			{
				if (aArg is IFormattable)
					return ((System.IFormattable)aArg).ToString(aFormat, aFormatProvider);
				else
					return aArg.ToString();
			}

			string result = aArg.ToString();
			if (result == "")
				return result;
			// For example, "Foo" becomes "FooPlugIn" under STD, "OptFoo" under OP and "FooWindow"
			// under TW, while any other format returns the text unchanged.
			switch (aFormat)
			{
				case "STD":
					if (!result.EndsWith("PlugIn"))
						result += "PlugIn";
					break;
				case "OP":
					if (!result.StartsWith("Opt"))
						result = "Opt" + result;
					break;
				case "TW":
					if (!result.EndsWith("Window"))
						result += "Window";
					break;
			}
			return result;
		}
	}
}
