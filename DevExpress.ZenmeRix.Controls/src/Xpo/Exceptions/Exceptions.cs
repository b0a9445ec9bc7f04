/*
 * Defines serializable exceptions for four failures: object cache conflicts, key autogeneration on
 * an unsupported type, loading an invalid type, and two classes mapped to the same table. Each
 * builds its message from a resource key through Res.GetString, passing the constructor arguments
 * as format values. The two exceptions carrying a type name write it into SerializationInfo in
 * GetObjectData and read it back in the protected constructor, so TypeName survives a
 * serialization round trip.
 */
namespace DevExpress.ZenmeRix.Controls.Xpo.Exceptions {
    using System;
    using System.Runtime.Serialization;
    using DevExpress.ZenmeRix.Controls.Xpo.Metadata;

    [Serializable]
    public class ObjectCacheException : Exception {
        object obj;
        protected ObjectCacheException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// The resource string gets the new object, then the id, then the old object, in that
        /// order, not in the order of the parameters.
        /// </summary>
        public ObjectCacheException(object id, object theObject, object oldObject) :
                base(Res.GetString("Session_CannotAddObjectToObjectCache", theObject, id, oldObject)) {
            this.obj = theObject;
        }
        public object Object { get { return obj; } }
    }
    [Serializable]
    public class KeysAutogenerationNonSupportedTypeException : Exception {
        string typeName;
        /// <summary>
        /// Reads the value that GetObjectData stores under "typeName", so both methods must keep
        /// using the same key.
        /// </summary>
        protected KeysAutogenerationNonSupportedTypeException(SerializationInfo info, StreamingContext context) : base(info, context) {
            typeName = info.GetString("typeName");
        }
        /// <summary>
        /// Adds typeName before calling the base method, so the base exception data and the type
        /// name travel together in one SerializationInfo.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("typeName", typeName);
            base.GetObjectData(info, context);
        }
        public KeysAutogenerationNonSupportedTypeException(string typeName) :
                base(Res.GetString("ConnectionProvider_KeysAutogenerationNonSupportedTypeException", typeName)) {
            this.typeName = typeName;
        }
        public string TypeName { get { return typeName; } }
    }
    [Serializable]
    public class CannotLoadInvalidTypeException : Exception {
        string typeName;
        /// <summary>
        /// Same round trip as the key autogeneration exception: this reads the "typeName" entry
        /// that GetObjectData writes.
        /// </summary>
        protected CannotLoadInvalidTypeException(SerializationInfo info, StreamingContext context) : base(info, context) {
            typeName = info.GetString("typeName");
        }
        public override void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("typeName", typeName);
            base.GetObjectData(info, context);
        }
        public CannotLoadInvalidTypeException(string typeName) :
                base(Res.GetString("Session_CannotLoadInvalidType", typeName)) {
            this.typeName = typeName;
        }
        public string TypeName { get { return typeName; } }
    }
    [Serializable]
    public class SameTableNameException : Exception {
        protected SameTableNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        /// <summary>
        /// Both class infos are dereferenced for FullName before the base constructor runs, so
        /// neither argument may be null.
        /// </summary>
        public SameTableNameException(XPClassInfo firstClass, XPClassInfo secondClass) :
                base(Res.GetString("Metadata_SameTableName", firstClass.FullName, secondClass.FullName)) {
        }
    }
}
