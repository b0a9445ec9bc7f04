using System;
using System.ComponentModel;
using System.Resources;

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// Marks the assembly and namespace where the property-name resources are looked up.
	/// </summary>
	public class ResFinder { }

	/// <summary>
	/// Description read from the assembly's resources by key; empty when the resources are absent.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DXDescriptionAttribute : DescriptionAttribute {
		string key;
		public DXDescriptionAttribute(string key) { this.key = key; }
		public override string Description {
			get {
				if(DescriptionValue == string.Empty)
					DescriptionValue = DXDisplayNameAttribute.GetResourceString(typeof(ResFinder), "Descriptions", key) ?? string.Empty;
				return DescriptionValue;
			}
		}
	}

	/// <summary>
	/// Display name read from the named resources of the finder's assembly; falls back to the last
	/// part of the key (the property or class name) when the resources are absent.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class DXDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute {
		Type resourceFinder;
		string resourceFile, key;
		public DXDisplayNameAttribute(Type resourceFinder, string resourceFile, string key) {
			this.resourceFinder = resourceFinder;
			this.resourceFile = resourceFile;
			this.key = key;
		}
		public override string DisplayName {
			get {
				if(DisplayNameValue == string.Empty) {
					string name = GetResourceString(resourceFinder, resourceFile, key);
					DisplayNameValue = name ?? key.Substring(key.LastIndexOf('.') + 1);
				}
				return DisplayNameValue;
			}
		}
		internal static string GetResourceString(Type finder, string file, string key) {
			string baseName = finder.Namespace + "." + file;
			if(finder.Assembly.GetManifestResourceInfo(baseName + ".resources") == null) return null;
			return new ResourceManager(baseName, finder.Assembly).GetString(key);
		}
	}
}
