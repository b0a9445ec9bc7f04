/*
 * Holds design-time helpers: an attribute naming a resource type and file, thin type converters
 * over the framework ones, a converter between serializable objects and BinaryFormatter bytes, and
 * a hook that resolves this assembly by its simple name.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace DevExpress.ZenmeRix.Controls.Utils.Design {
	[AttributeUsage(AttributeTargets.All)]
	public class ResourceFinderAttribute : Attribute {
		Type resourceFinder;
		string resourceFile;
		public ResourceFinderAttribute(Type resourceFinder, string resourceFile) {
			this.resourceFinder = resourceFinder;
			this.resourceFile = resourceFile;
		}
		public Type ResourceFinder { get { return resourceFinder; } }
		public string ResourceFile { get { return resourceFile; } }
	}
	public class EnumTypeConverter : EnumConverter {
		public EnumTypeConverter(Type type) : base(type) { }
	}
	public class BooleanTypeConverter : BooleanConverter { }
	public class UniversalTypeConverterEx : ExpandableObjectConverter { }
	public class ViewStyleTypeConverter : ExpandableObjectConverter { }

	/// <summary>
	/// Converts a serializable object to the bytes of its binary serialization and back.
	/// </summary>
	public class BinaryTypeConverter : TypeConverter {
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
			return destinationType == typeof(byte[]) || base.CanConvertTo(context, destinationType);
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
			return sourceType == typeof(byte[]) || base.CanConvertFrom(context, sourceType);
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
			// A null value is not serialized and goes to the base converter instead.
			if(destinationType == typeof(byte[]) && value != null) {
				using(MemoryStream ms = new MemoryStream()) {
					new BinaryFormatter().Serialize(ms, value);
					// ToArray copies the stream's bytes, so the result outlives the disposed
					// stream.
					return ms.ToArray();
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
			byte[] bytes = value as byte[];
			// A value that is not a byte array goes to the base converter.
			if(bytes != null) {
				using(MemoryStream ms = new MemoryStream(bytes))
					return new BinaryFormatter().Deserialize(ms);
			}
			return base.ConvertFrom(context, culture, value);
		}
	}

	/// <summary>
	/// Lets the binary formatter find this library's types by their name when the assembly was
	/// loaded from a path other than the one the formatter would probe.
	/// </summary>
	public static class DXAssemblyResolverEx {
		static bool initialized;
		public static void Init() {
			// The flag stops repeated Init calls from adding the handler more than once.
			if(initialized) return;
			initialized = true;
			AppDomain.CurrentDomain.AssemblyResolve += delegate(object sender, ResolveEventArgs e) {
				Assembly own = typeof(DXAssemblyResolverEx).Assembly;
				// Only the simple name is compared, so a request for any version or culture of
				// this assembly gets the one already loaded; other names return null and are left
				// to other resolvers, or they fail.
				return new AssemblyName(e.Name).Name == own.GetName().Name ? own : null;
			};
		}
	}
}
