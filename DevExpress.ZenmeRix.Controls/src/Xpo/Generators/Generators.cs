/*
 * Provides helpers used when building queries and batches: slicing lists, extending collection
 * criteria, and keeping state shared across one batch. CollectionCriteriaPatcher takes the
 * caller's criteria and adds a filter that hides deleted records and, for classes stored in a
 * parent table, a filter on the stored object type. BatchWideDataHolder gives each distinct value
 * one numbered parameter, reusing it on later requests, and tracks which objects the batch
 * inserted or deleted. Parameter numbers come from the dictionary's count, so they run 0, 1, 2 in
 * order of first registration.
 */
namespace DevExpress.ZenmeRix.Controls.Xpo.Generators {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using DevExpress.ZenmeRix.Controls.Data.Filtering;
    using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
    using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;
    using DevExpress.ZenmeRix.Controls.Xpo.Helpers;

    public class GetRangeHelper {
        private GetRangeHelper() { }
        /// <summary>
        /// Copies count items starting at index into a new list. A count of zero gives an empty
        /// list, a negative count makes the List constructor throw, and a range past the end of src
        /// throws from the indexer.
        /// </summary>
        public static List<object> GetRange(List<object> src, int index, int count) {
            List<object> res = new List<object>(count);
            for (int i = index; i < index + count; i++) {
                res.Add(src[i]);
            }
            return res;
        }
        /// <summary>
        /// Works like the List overload, but what happens on a range past the end depends on the
        /// indexer of the given IList.
        /// </summary>
        public static List<object> GetRange(IList src, int index, int count) {
            List<object> res = new List<object>(count);
            for (int i = index; i < index + count; i++) {
                res.Add(src[i]);
            }
            return res;
        }
    }
    public class CollectionCriteriaPatcher {
        public readonly bool SelectDeleted;
        public readonly XPObjectTypesManager TypesPatchManager;
        /// <summary>
        /// Adds filters in two stages: first the deleted-record filter unless SelectDeleted is set,
        /// then the object type filter when a types manager is present and the class is typed and
        /// stored in its parent table.
        /// </summary>
        public CriteriaOperator PatchCriteria(XPClassInfo classInfo, CriteriaOperator originalCriteria) {
            CriteriaOperator ret = originalCriteria;
            // Deleted records have a non-null GCRecord field, so requiring null keeps only live
            // records.
            if (!SelectDeleted && classInfo.IsGCRecordObject) {
                ret = CriteriaOperator.And(new NullOperator(GCRecordField.StaticName), ret);
            }
            if (TypesPatchManager != null) {
                // Called before IsTypedObject and AllTypes are read.
                TypesPatchManager.EnsureIsTypedObjectValid();
                if (classInfo.TableMapType == MapInheritanceType.ParentTable && classInfo.IsTypedObject) {
                    List<XPObjectType> desiredTypes = new List<XPObjectType>();
                    // Collects every registered type assignable to the class, including the class
                    // itself if it is registered.
                    foreach (XPObjectType type in TypesPatchManager.AllTypes.Values) {
                        if (type.TypeClassInfo.IsAssignableTo(classInfo)) {
                            desiredTypes.Add(type);
                        }
                    }
                    // With no matching type nothing can match, so the whole criteria,
                    // deleted-record filter included, is replaced by a false criteria. One type
                    // gives an ObjectType equality. Three types give an ObjectType IN list of
                    // three.
                    switch (desiredTypes.Count) {
                        case 0:
                            ret = ExpandedCriteriaHolder.AlwaysFalseCriteria;
                            break;
                        case 1:
                            ret = CriteriaOperator.And(new BinaryOperator("ObjectType", desiredTypes[0]), ret);
                            break;
                        default:
                            ret = CriteriaOperator.And(new InOperator("ObjectType", desiredTypes), ret);
                            break;
                    }
                }
            }
            return ret;
        }
        public CollectionCriteriaPatcher(bool selectDeleted, XPObjectTypesManager typesPatchManager) {
            this.SelectDeleted = selectDeleted;
            this.TypesPatchManager = typesPatchManager;
        }
        /// <summary>
        /// A null patcher, or one without a types manager, is returned as is. Otherwise a new
        /// patcher keeps SelectDeleted but uses the target session's TypesManager.
        /// </summary>
        public static CollectionCriteriaPatcher CloneToAnotherSession(CollectionCriteriaPatcher original, Session targetSession) {
            if (original == null || original.TypesPatchManager == null) return original;
            return new CollectionCriteriaPatcher(original.SelectDeleted, targetSession.TypesManager);
        }
    }
    public class BatchWideDataHolder {
        ObjectSet insertedObjects;
        ObjectSet deletedObjects;
        /// <summary>
        /// Maps each registered value or object to its parameter, so one value yields one parameter
        /// for the whole batch.
        /// </summary>
        readonly Dictionary<object, DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue> parametersByValues = new Dictionary<object, DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue>();
        readonly Metadata.XPDictionary dictionary;
        /// <summary>
        /// Registers the object with a new parameter whose value is left unset. Dictionary.Add
        /// throws if the object already has a parameter.
        /// </summary>
        public DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue CreateIdentityParameter(object theObject) {
            DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue parameter = new DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue(parametersByValues.Count);
            parametersByValues.Add(theObject, parameter);
            return parameter;
        }
        /// <summary>
        /// Null gets a fresh, unregistered OperandValue. Otherwise a value seen before returns its
        /// existing parameter: GetParameter(a) gives 0, GetParameter(b) gives 1, and
        /// GetParameter(a) again gives 0.
        /// </summary>
        public OperandValue GetParameter(object value) {
            if (value == null)
                return new OperandValue(null);
            DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue parameter;
            if (parametersByValues.TryGetValue(value, out parameter)) return parameter;
            parameter = new DevExpress.ZenmeRix.Controls.Xpo.DB.ParameterValue(parametersByValues.Count);
            parametersByValues.Add(value, parameter);
            ((OperandValue)parameter).Value = ExtractPlainValue(value);
            return parameter;
        }
        object ExtractPlainValue(object value) {
            // When the dictionary finds class info for the value, the value is treated as a
            // persistent object and its id is returned.
            XPClassInfo ci = Dictionary.QueryClassInfo(value);
            if (ci != null)
                return ci.GetId(value);
            return value;
        }
        /// <summary>
        /// The sets are created on first registration, so InsertedObjects and DeletedObjects return
        /// null until then.
        /// </summary>
        public void RegisterInsertedObject(object theObject) {
            if (insertedObjects == null)
                insertedObjects = new ObjectSet();
            insertedObjects.Add(theObject);
        }
        public void RegisterDeletedObject(object theObject) {
            if (deletedObjects == null)
                deletedObjects = new ObjectSet();
            deletedObjects.Add(theObject);
        }
        /// <summary>
        /// With no object registered yet, this returns false without creating the set.
        /// </summary>
        public bool IsObjectAlreadyInserted(object theObject) {
            if (insertedObjects == null) return false;
            return insertedObjects.Contains(theObject);
        }
        public ICollection InsertedObjects { get { return insertedObjects; } }
        public ICollection DeletedObjects { get { return deletedObjects; } }
        public Metadata.XPDictionary Dictionary { get { return dictionary; } }
        /// <summary>
        /// Only the provider's Dictionary is kept. The provider itself is not stored.
        /// </summary>
        public BatchWideDataHolder(Metadata.Helpers.IXPDictionaryProvider dictionary) {
            this.dictionary = dictionary.Dictionary;
        }
    }
}
