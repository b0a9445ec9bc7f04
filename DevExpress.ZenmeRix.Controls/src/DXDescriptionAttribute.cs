using System;

namespace DevExpress.ZenmeRix.Controls {
	/// <summary>
	/// The description attribute as the parts outside Utils name it (same lookup as Utils').
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DXDescriptionAttribute : Utils.DXDescriptionAttribute {
		public DXDescriptionAttribute(string key) : base(key) { }
	}
}
