using System;

namespace DevExpress.ZenmeRix.Controls.Utils {
	public enum FormatType { None, Numeric, DateTime, Custom }
	/// <summary>
	/// How an editor shows its value: the format string applied through the format provider.
	/// </summary>
	public class FormatInfo {
		string formatString = string.Empty;
		FormatType formatType = FormatType.None;
		IFormatProvider format;
		public string FormatString { get { return formatString; } set { formatString = value ?? string.Empty; } }
		public FormatType FormatType { get { return formatType; } set { formatType = value; } }
		public IFormatProvider Format { get { return format; } set { format = value; } }
		public string GetDisplayText(object value) {
			if(value == null || value is DBNull) return string.Empty;
			if(formatType == FormatType.None) return value.ToString();
			return string.Format(format, formatString.Length == 0 ? "{0}" : "{0:" + formatString + "}", value);
		}
	}
	/// <summary>
	/// A key made of several values, equal when all of them are equal.
	/// </summary>
	public class MultiKey {
		object[] keys;
		public MultiKey(params object[] keys) { this.keys = keys; }
		public override bool Equals(object obj) {
			MultiKey other = obj as MultiKey;
			if(other == null || other.keys.Length != keys.Length) return false;
			for(int i = 0; i < keys.Length; i++)
				if(!object.Equals(keys[i], other.keys[i])) return false;
			return true;
		}
		public override int GetHashCode() {
			int hash = 17;
			foreach(object key in keys) hash = hash * 31 + (key == null ? 0 : key.GetHashCode());
			return hash;
		}
	}
}
