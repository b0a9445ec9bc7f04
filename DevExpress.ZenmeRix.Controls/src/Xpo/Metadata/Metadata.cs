using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo {
	/// <summary>
	/// The persistence layer's messages by id.
	/// </summary>
	public static class Res {
		static readonly Dictionary<string, string> messages = new Dictionary<string, string> {
			{ "Session_CannotAddObjectToObjectCache", "Cannot add the object '{0}' with the key '{1}' to the object cache: it already holds '{2}' under that key." },
			{ "ConnectionProvider_KeysAutogenerationNonSupportedTypeException", "Keys of the type '{0}' cannot be generated automatically." },
			{ "Session_CannotLoadInvalidType", "Cannot load objects of the type '{0}': the type is not valid." },
			{ "Metadata_SameTableName", "The classes '{0}' and '{1}' are mapped to the same table." },
			{ "MetaData_IncorrectPath", "The path '{1}' is not valid for the class '{0}'." },
		};
		public static string GetString(string id, params object[] args) {
			string format;
			if(!messages.TryGetValue(id, out format)) return id + (args.Length == 0 ? "" : ": " + string.Join(", ", args));
			return string.Format(format, args);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers {
	public interface IXPDictionaryProvider {
		XPDictionary Dictionary { get; }
	}
	public static class GCRecordField {
		/// <summary>
		/// The column that marks a deleted object whose row is kept.
		/// </summary>
		public const string StaticName = "GCRecord";
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Metadata {
	public enum MapInheritanceType { OwnTable, ParentTable }
	/// <summary>
	/// The persistent classes by type: those derived from XPBaseObject, and others registered.
	/// </summary>
	public class XPDictionary : IXPDictionaryProvider {
		Dictionary<Type, XPClassInfo> classes = new Dictionary<Type, XPClassInfo>();
		XPDictionary IXPDictionaryProvider.Dictionary { get { return this; } }
		public ICollection<XPClassInfo> Classes { get { return classes.Values; } }
		public XPClassInfo GetClassInfo(Type type) {
			XPClassInfo res;
			if(!classes.TryGetValue(type, out res)) {
				res = new XPClassInfo(this, type);
				classes.Add(type, res);
			}
			return res;
		}
		/// <summary>
		/// The class info of a persistent object or type; null for anything else.
		/// </summary>
		public XPClassInfo QueryClassInfo(object theObject) {
			if(theObject == null) return null;
			Type type = theObject as Type ?? theObject.GetType();
			XPClassInfo res;
			if(classes.TryGetValue(type, out res)) return res;
			return typeof(XPBaseObject).IsAssignableFrom(type) && type != typeof(XPBaseObject) ? GetClassInfo(type) : null;
		}
	}
	/// <summary>
	/// A persistent class: its table, key and place in the class hierarchy.
	/// </summary>
	public class XPClassInfo {
		XPDictionary dictionary;
		Type classType;
		bool isGCRecordObject, isTypedObject;
		MapInheritanceType tableMapType = MapInheritanceType.OwnTable;
		public XPClassInfo(XPDictionary dictionary, Type classType) {
			this.dictionary = dictionary;
			this.classType = classType;
		}
		public Type ClassType { get { return classType; } }
		public string FullName { get { return classType.FullName; } }
		public XPClassInfo BaseClass { get { return dictionary.QueryClassInfo(classType.BaseType); } }
		public string TableName { get { return tableMapType == MapInheritanceType.ParentTable && BaseClass != null ? BaseClass.TableName : classType.Name; } }
		public bool IsGCRecordObject { get { return isGCRecordObject; } set { isGCRecordObject = value; } }
		public MapInheritanceType TableMapType { get { return tableMapType; } set { tableMapType = value; } }
		/// <summary>
		/// Set when the class shares its table with other classes, so rows say their class.
		/// </summary>
		public bool IsTypedObject { get { return isTypedObject; } set { isTypedObject = value; } }
		public bool IsAssignableTo(XPClassInfo other) { return other != null && other.classType.IsAssignableFrom(classType); }
		/// <summary>
		/// The key property: "Oid", else "Id".
		/// </summary>
		public XPMemberInfo KeyProperty { get { return GetMember("Oid") ?? GetMember("Id"); } }
		public object GetId(object theObject) {
			XPMemberInfo key = KeyProperty;
			return key == null ? null : key.GetValue(theObject);
		}
		public XPDictionary Dictionary { get { return dictionary; } }
		/// <summary>
		/// The uppermost persistent class holding the key; its table holds the ids.
		/// </summary>
		public XPClassInfo IdClass {
			get {
				XPClassInfo ci = this;
				while(ci.BaseClass != null && ci.BaseClass.KeyProperty != null) ci = ci.BaseClass;
				return ci;
			}
		}
		Dictionary<string, XPMemberInfo> members;
		/// <summary>
		/// The public read-write properties and the collection properties of an association.
		/// </summary>
		public ICollection<XPMemberInfo> Members {
			get {
				if(members == null) {
					members = new Dictionary<string, XPMemberInfo>();
					foreach(PropertyInfo pi in classType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
						if(pi.GetIndexParameters().Length == 0 && (pi.GetSetMethod() != null || pi.IsDefined(typeof(AssociationAttribute), true)))
							members[pi.Name] = new XPMemberInfo(this, pi);
				}
				return members.Values;
			}
		}
		public XPMemberInfo GetMember(string name) {
			XPMemberInfo res = null;
			if(Members != null) members.TryGetValue(name, out res);
			return res;
		}
		public override string ToString() { return FullName; }
	}
	/// <summary>
	/// A class as stored in the object-type table.
	/// </summary>
	public class XPObjectType {
		int oid;
		XPClassInfo typeClassInfo;
		public XPObjectType(int oid, XPClassInfo typeClassInfo) {
			this.oid = oid;
			this.typeClassInfo = typeClassInfo;
		}
		public int Oid { get { return oid; } }
		public string TypeName { get { return typeClassInfo.FullName; } }
		public XPClassInfo TypeClassInfo { get { return typeClassInfo; } }
		public override string ToString() { return TypeName; }
	}
	/// <summary>
	/// The object types of a session's classes.
	/// </summary>
	public class XPObjectTypesManager {
		XPDictionary dictionary;
		Dictionary<string, XPObjectType> allTypes = new Dictionary<string, XPObjectType>();
		public XPObjectTypesManager(XPDictionary dictionary) { this.dictionary = dictionary; }
		public Dictionary<string, XPObjectType> AllTypes { get { return allTypes; } }
		public XPObjectType Register(XPClassInfo classInfo) {
			XPObjectType res;
			if(!allTypes.TryGetValue(classInfo.FullName, out res)) {
				res = new XPObjectType(allTypes.Count + 1, classInfo);
				allTypes.Add(classInfo.FullName, res);
			}
			return res;
		}
		/// <summary>
		/// Marks typed every registered class that shares a table with its base, and the classes above it.
		/// </summary>
		public void EnsureIsTypedObjectValid() {
			foreach(XPObjectType type in allTypes.Values) {
				XPClassInfo ci = type.TypeClassInfo;
				if(ci.TableMapType != MapInheritanceType.ParentTable) continue;
				for(; ci != null; ci = ci.BaseClass) ci.IsTypedObject = true;
			}
		}
	}
}
