/*
 * Keeps persistent objects in memory and queries them. Persistent objects report property changes
 * to direct handlers and to weakly held listeners registered through ObjectRecord. A Session keeps
 * saved objects in a list plus a set of deleted ones; GetObjects patches the criteria, tests each
 * stored object of the class through an evaluator whose descriptor also answers the GCRecord and
 * ObjectType columns, then sorts and trims the result. NestedUnitOfWork copies a parent session's
 * objects on demand, and collections and cursors read through the session. Metadata comes from
 * reflection and Association attributes, while two criteria visitors split a criteria for
 * post-processing or turn it into an update statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Data.Filtering.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Generators;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo {
	/// <summary>
	/// Marks the two ends of an association by one name; a collection end names its element type.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AssociationAttribute : Attribute {
		/// <summary>
		/// A property without an element type is the reference end of the association.
		/// </summary>
		public AssociationAttribute(string name) : this(name, null) { }
		public AssociationAttribute(string name, Type elementType) {
			Name = name;
			ElementType = elementType;
		}
		public string Name { get; private set; }
		public Type ElementType { get; private set; }
	}
	/// <summary>
	/// The children of an aggregated collection are saved with their owner.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class AggregatedAttribute : Attribute { }
	public enum CacheBehavior { Default, Strong, Weak }
	public enum SortingDirection { Ascending, Descending }
	public class SortProperty {
		OperandProperty property;
		SortingDirection direction;
		public SortProperty(string propertyName, SortingDirection direction) {
			// The name is kept as an OperandProperty, and PropertyName reads it back from there.
			this.property = new OperandProperty(propertyName);
			this.direction = direction;
		}
		public string PropertyName { get { return property.PropertyName; } }
		public OperandProperty Property { get { return property; } }
		public SortingDirection Direction { get { return direction; } }
	}
	public class SortingCollection : List<SortProperty> { }
	public class ObjectChangeEventArgs : EventArgs {
		public ObjectChangeEventArgs(string propertyName, object oldValue, object newValue) {
			PropertyName = propertyName;
			OldValue = oldValue;
			NewValue = newValue;
		}
		public string PropertyName { get; private set; }
		public object OldValue { get; private set; }
		public object NewValue { get; private set; }
	}
	public delegate void ObjectChangeEventHandler(object sender, ObjectChangeEventArgs e);
	public interface IObjectChange {
		void OnObjectChanged(object sender, ObjectChangeEventArgs e);
	}
	public interface IXPDisposableObject {
		bool IsDisposed { get; }
	}
	/// <summary>
	/// Base of persistent objects: tells its listeners of each property change.
	/// </summary>
	public class XPBaseObject {
		Session session;
		/// <summary>
		/// Handlers added through AddChangedEventHandler; as delegates they hold their targets
		/// strongly, unlike ObjectRecord listeners.
		/// </summary>
		ObjectChangeEventHandler changed;
		Dictionary<string, XPCollection> collections;
		public XPBaseObject() { }
		public XPBaseObject(Session session) { this.session = session; }
		public Session Session { get { return session; } internal set { session = value; } }
		/// <summary>
		/// The object's identity hash, whatever its own GetHashCode says.
		/// </summary>
		public int BaseGetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public static void AddChangedEventHandler(object theObject, ObjectChangeEventHandler handler) {
			XPBaseObject obj = theObject as XPBaseObject;
			// Objects that are not XPBaseObject are ignored, both here and on removal.
			if(obj != null) obj.changed += handler;
		}
		public static void RemoveChangedEventHandler(object theObject, ObjectChangeEventHandler handler) {
			XPBaseObject obj = theObject as XPBaseObject;
			if(obj != null) obj.changed -= handler;
		}
		protected void OnChanged(string propertyName, object oldValue, object newValue) {
			ObjectChangeEventArgs e = new ObjectChangeEventArgs(propertyName, oldValue, newValue);
			if(changed != null) changed(this, e);
			// Direct handlers run first, then the weak listeners registered for this object
			// through ObjectRecord.
			ObjectRecord.RaiseChanged(this, e);
		}
		/// <summary>
		/// The collection behind an association property, made once.
		/// </summary>
		protected XPCollection GetCollection(string propertyName) {
			// The dictionary is made on first use, and later calls for the same name return the
			// same collection instance.
			if(collections == null) collections = new Dictionary<string, XPCollection>();
			XPCollection res;
			if(!collections.TryGetValue(propertyName, out res)) {
				// Needs Session to be set, since the member is looked up in the session's
				// dictionary.
				res = new XPCollection(session, this, session.Dictionary.GetClassInfo(GetType()).GetMember(propertyName));
				collections.Add(propertyName, res);
			}
			return res;
		}
	}
	/// <summary>
	/// A listener known to changing objects only weakly, so they do not keep it alive.
	/// </summary>
	public sealed class ObjectRecord {
		/// <summary>
		/// One record per listener; the weak keys let a listener be collected, and its record goes
		/// with it.
		/// </summary>
		static readonly ConditionalWeakTable<IObjectChange, ObjectRecord> records = new ConditionalWeakTable<IObjectChange, ObjectRecord>();
		/// <summary>
		/// For each observed object, the records of its listeners; the list goes away with the
		/// object.
		/// </summary>
		static readonly ConditionalWeakTable<object, List<ObjectRecord>> handlers = new ConditionalWeakTable<object, List<ObjectRecord>>();
		readonly WeakReference target;
		ObjectRecord(IObjectChange target) { this.target = new WeakReference(target); }
		public static ObjectRecord GetObjectRecord(IObjectChange change) {
			// Returns the same record for the same listener while that listener lives, so
			// RemoveChangeHandler can find the record that AddChangeHandler stored.
			return records.GetValue(change, c => new ObjectRecord(c));
		}
		/// <summary>
		/// There is no duplicate check: a record added twice makes its listener run twice, and each
		/// removal takes out one occurrence.
		/// </summary>
		public static void AddChangeHandler(object theObject, ObjectRecord record) { handlers.GetOrCreateValue(theObject).Add(record); }
		public static void RemoveChangeHandler(object theObject, ObjectRecord record) {
			List<ObjectRecord> list;
			if(handlers.TryGetValue(theObject, out list)) list.Remove(record);
		}
		internal static void RaiseChanged(object theObject, ObjectChangeEventArgs e) {
			List<ObjectRecord> list;
			if(!handlers.TryGetValue(theObject, out list)) return;
			// Loops over a copy, so a listener may add or remove records while it is being called;
			// a record whose listener was collected is passed over but stays in the list.
			foreach(ObjectRecord record in list.ToArray()) {
				IObjectChange change = record.target.Target as IObjectChange;
				if(change != null) change.OnObjectChanged(theObject, e);
			}
		}
	}
	/// <summary>
	/// A query for a class's objects: the criteria, sorting and top count, and the patcher adding
	/// the deleted and object-type filters.
	/// </summary>
	public class ObjectsQuery {
		public readonly XPClassInfo ClassInfo;
		public readonly CriteriaOperator Criteria;
		public readonly SortingCollection Sorting;
		/// <summary>
		/// Zero or less means no limit, as GetObjects applies it.
		/// </summary>
		public readonly int TopSelectedRecords;
		public readonly CollectionCriteriaPatcher CollectionCriteriaPatcher;
		public readonly bool Force;
		public ObjectsQuery(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, CollectionCriteriaPatcher collectionCriteriaPatcher, bool force) {
			ClassInfo = classInfo;
			Criteria = criteria;
			Sorting = sorting;
			TopSelectedRecords = topSelectedRecords;
			CollectionCriteriaPatcher = collectionCriteriaPatcher;
			Force = force;
		}
	}
	/// <summary>
	/// A unit of work with persistent objects, over an in-memory store: saved objects are kept, a
	/// deleted object of a GCRecord class stays with its GCRecord set.
	/// </summary>
	public class Session : IXPDictionaryProvider {
		XPDictionary dictionary;
		XPObjectTypesManager typesManager;
		/// <summary>
		/// Saved objects in save order; deleted objects of GCRecord classes stay here too.
		/// </summary>
		ObjectList objects = new ObjectList();
		/// <summary>
		/// Objects of GCRecord classes that are marked deleted; SessionDescriptor reports them with
		/// GCRecord 1.
		/// </summary>
		ObjectSet deleted = new ObjectSet();
		CacheBehavior cacheBehavior = CacheBehavior.Default;
		internal readonly ObjectSet collectionsMarkedSaved = new ObjectSet();
		public Session(XPDictionary dictionary) {
			this.dictionary = dictionary;
			this.typesManager = new XPObjectTypesManager(dictionary);
		}
		public XPDictionary Dictionary { get { return dictionary; } }
		public XPObjectTypesManager TypesManager { get { return typesManager; } }
		public virtual bool IsUnitOfWork { get { return false; } }
		public CacheBehavior CacheBehavior { get { return cacheBehavior; } set { cacheBehavior = value; } }
		public CacheBehavior GetCacheBehavior() { return cacheBehavior; }
		/// <summary>
		/// An object counts as new until Save puts it into the saved list, and a deleted object of
		/// a non-GCRecord class reads as new again.
		/// </summary>
		public bool IsNewObject(object theObject) { return objects.IndexOf(theObject) < 0; }
		public bool IsObjectMarkedDeleted(object theObject) { return deleted.Contains(theObject); }
		public virtual void Save(object theObject) {
			// Saving an object that is already saved does nothing, so Save can be repeated.
			if(!IsNewObject(theObject)) return;
			objects.Add(theObject);
			// The object's class is registered with the types manager on first save.
			typesManager.Register(dictionary.QueryClassInfo(theObject));
		}
		public void Delete(object theObject) {
			// Objects of GCRecord classes are only marked and remain saved; all others leave the
			// saved list.
			if(dictionary.QueryClassInfo(theObject).IsGCRecordObject) deleted.Add(theObject);
			else objects.Remove(theObject);
		}
		/// <summary>
		/// Each read makes a new descriptor bound to this session.
		/// </summary>
		internal EvaluatorContextDescriptor Descriptor { get { return new SessionDescriptor(this); } }
		public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topSelectedRecords, bool selectDeleted, bool force) {
			// Wraps the arguments in a query whose new patcher gets selectDeleted and the types
			// manager.
			return GetObjects(new ObjectsQuery(classInfo, criteria, sorting, topSelectedRecords, new CollectionCriteriaPatcher(selectDeleted, typesManager), force));
		}
		/// <summary>
		/// The stored objects of the class (and its descendants) meeting the patched criteria, sorted, at most top of them.
		/// </summary>
		public ICollection GetObjects(ObjectsQuery query) {
			// Without a patcher the criteria is used as given, so nothing filters out deleted
			// objects unless the criteria itself does.
			CriteriaOperator criteria = query.CollectionCriteriaPatcher == null ? query.Criteria : query.CollectionCriteriaPatcher.PatchCriteria(query.ClassInfo, query.Criteria);
			ExpressionEvaluator evaluator = new ExpressionEvaluator(Descriptor, criteria);
			ArrayList res = new ArrayList();
			// Objects are scanned in save order, and the class test also admits objects of
			// descendant classes.
			foreach(object o in objects)
				if(dictionary.QueryClassInfo(o).IsAssignableTo(query.ClassInfo) && evaluator.Fit(o)) res.Add(o);
			if(query.Sorting != null && query.Sorting.Count > 0)
				res.Sort(XPCollectionCompare.CreateComparer(query.Sorting, false, Descriptor, new ClassTypeResolver(query.ClassInfo)));
			// Example: a top of 3 with 5 matches removes the last 2 after sorting and keeps the
			// first 3; a top of 0 keeps all.
			if(query.TopSelectedRecords > 0 && res.Count > query.TopSelectedRecords) res.RemoveRange(query.TopSelectedRecords, res.Count - query.TopSelectedRecords);
			// Returns an array copy, so later saves or deletes do not change a result already
			// handed out.
			return res.ToArray();
		}
		/// <summary>
		/// Properties by path, plus the service columns GCRecord and ObjectType the session keeps.
		/// </summary>
		class SessionDescriptor : EvaluatorContextDescriptorDefault {
			Session session;
			public SessionDescriptor(Session session) { this.session = session; }
			public override object GetPropertyValue(object source, EvaluatorProperty property) {
				// A GCRecord path never reaches the object itself: an object marked deleted reads
				// as 1, and any other object reads as null.
				if(property.PropertyPath == GCRecordField.StaticName) return session.IsObjectMarkedDeleted(source) ? (object)1 : null;
				// The session also answers ObjectType, with the value Register returns for the
				// object's class.
				if(property.PropertyPath == "ObjectType") return session.typesManager.Register(session.dictionary.QueryClassInfo(source));
				return base.GetPropertyValue(source, property);
			}
		}
		class ClassTypeResolver : ICriteriaTypeResolver {
			XPClassInfo classInfo;
			public ClassTypeResolver(XPClassInfo classInfo) { this.classInfo = classInfo; }
			public Type Resolve(CriteriaOperator criteria) {
				OperandProperty prop = criteria as OperandProperty;
				// Anything other than a property operand is typed as object.
				if(ReferenceEquals(prop, null)) return typeof(object);
				MemberInfoCollection path = new MemberInfoCollection(classInfo, prop.PropertyName);
				// The type of the last member on the path: for "Customer.Name" it is the type of
				// Name in the customer's class, and a bad path throws from MemberInfoCollection.
				return path[path.Count - 1].MemberType;
			}
		}
	}
	public class UnitOfWork : Session {
		public UnitOfWork(XPDictionary dictionary) : base(dictionary) { }
		/// <summary>
		/// This flag is the only difference from a plain Session.
		/// </summary>
		public override bool IsUnitOfWork { get { return true; } }
	}
	/// <summary>
	/// A unit of work inside another session: it works on copies of the parent's objects.
	/// </summary>
	public class NestedUnitOfWork : UnitOfWork {
		Session parent;
		/// <summary>
		/// Both maps compare by reference, so persistent classes that override Equals or
		/// GetHashCode still map one object to one copy.
		/// </summary>
		Dictionary<object, object> toNested = new Dictionary<object, object>(new ReferenceComparer()), toParent = new Dictionary<object, object>(new ReferenceComparer());
		public NestedUnitOfWork(Session parent) : base(parent.Dictionary) { this.parent = parent; }
		public Session Parent { get { return parent; } }
		public object GetParentObject(object nestedObject) {
			object res;
			// Null for null and for any object that is not a copy made here.
			return nestedObject != null && toParent.TryGetValue(nestedObject, out res) ? res : null;
		}
		/// <summary>
		/// The copy of a parent's object in this unit of work, its references copied too.
		/// </summary>
		public object GetNestedObject(object parentObject) {
			if(parentObject == null) return null;
			object res;
			if(toNested.TryGetValue(parentObject, out res)) return res;
			XPClassInfo ci = Dictionary.QueryClassInfo(parentObject);
			// An object without class info is not copied, and the nested unit of work shares it.
			if(ci == null) return parentObject;
			// The true argument lets a non-public parameterless constructor be used.
			res = Activator.CreateInstance(ci.ClassType, true);
			XPBaseObject xp = res as XPBaseObject;
			if(xp != null) xp.Session = this;
			// The copy is mapped before its members are copied, so a reference cycle back to this
			// object finds the copy instead of recursing without end.
			toNested.Add(parentObject, res);
			toParent.Add(res, parentObject);
			// A parent object that is still new stays new here; only saved ones are saved in this
			// unit of work.
			if(!parent.IsNewObject(parentObject)) base.Save(res);
			foreach(XPMemberInfo m in ci.Members) {
				// Read-only properties keep whatever the constructor set.
				if(!m.CanWrite) continue;
				object value = m.GetValue(parentObject);
				// Reference members get copies through a recursive call; other values are assigned
				// as they are, so a mutable value is shared with the parent's object.
				m.SetValue(res, m.ReferenceType == null ? value : GetNestedObject(value));
			}
			return res;
		}
		public object[] GetNestedObjects(object[] parentObjects) {
			object[] res = new object[parentObjects.Length];
			// Same length and order as the input, and null entries stay null.
			for(int i = 0; i < res.Length; i++) res[i] = GetNestedObject(parentObjects[i]);
			return res;
		}
		class ReferenceComparer : IEqualityComparer<object> {
			bool IEqualityComparer<object>.Equals(object x, object y) { return ReferenceEquals(x, y); }
			/// <summary>
			/// Identity hash, to match the reference equality above.
			/// </summary>
			int IEqualityComparer<object>.GetHashCode(object obj) { return RuntimeHelpers.GetHashCode(obj); }
		}
	}
	/// <summary>
	/// A collection of persistent objects loaded on first use through its helper.
	/// </summary>
	public abstract class XPBaseCollection : ICollection, IObjectChange {
		/// <summary>
		/// Set by the derived constructor; every member below uses it, so it must exist before
		/// first use.
		/// </summary>
		XPCollectionHelper helper;
		Session session;
		public event ObjectChangeEventHandler ObjectChanged;
		protected XPBaseCollection(Session session) { this.session = session; }
		public Session Session { get { return session; } }
		public XPCollectionHelper Helper { get { return helper; } protected set { helper = value; } }
		public void Load() {
			// A helper that reports itself loaded is not asked again, and when BeginLoad returns
			// null nothing is read from the session.
			if(helper.Loaded) return;
			ObjectsQuery query = helper.BeginLoad(true);
			if(query != null) helper.EndLoad(session.GetObjects(query));
		}
		public void Reload() {
			// The helper is reset and emptied first; Load then queries again only if the helper no
			// longer reports itself loaded.
			helper.Reload();
			helper.Clear();
			Load();
		}
		/// <summary>
		/// Every read or change loads first, so the first access through any member runs the query.
		/// </summary>
		public int Count { get { Load(); return helper.ObjList.Count; } }
		public object this[int index] { get { Load(); return helper.ObjList[index]; } }
		public int Add(object newObject) { Load(); return helper.Add(newObject); }
		public void Remove(object theObject) { Load(); helper.Remove(theObject); }
		/// <summary>
		/// Does not load; the call goes straight to the helper.
		/// </summary>
		public void Save() { helper.Save(); }
		public IEnumerator GetEnumerator() { Load(); return helper.ObjList.GetEnumerator(); }
		void ICollection.CopyTo(Array array, int index) { Load(); helper.ObjList.CopyTo(array, index); }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
		void IObjectChange.OnObjectChanged(object sender, ObjectChangeEventArgs e) {
			// Forwarded with the changed object as sender, not the collection.
			if(ObjectChanged != null) ObjectChanged(sender, e);
		}
	}
	public class XPCollection : XPBaseCollection {
		public XPCollection(Session session, XPClassInfo classInfo, CriteriaOperator criteria) : base(session) {
			// The helper gets session, class and criteria before any load can run.
			Helper = new XPCollectionHelper(this);
			Helper.Session = session;
			Helper.ObjInfo = classInfo;
			Helper.SetCriteria(criteria);
		}
		/// <summary>
		/// The objects of originalCollection that meet copyFilter.
		/// </summary>
		public XPCollection(Session session, XPClassInfo classInfo, IEnumerable originalCollection, CriteriaOperator copyFilter) : this(session, classInfo, copyFilter) {
			// The copy filter also becomes the collection's criteria through the chained
			// constructor.
			ExpressionEvaluator evaluator = new ExpressionEvaluator(session.Descriptor, copyFilter);
			ArrayList objects = new ArrayList();
			foreach(object o in originalCollection)
				if(evaluator.Fit(o)) objects.Add(o);
			// The matches, in source order, go straight to EndLoad instead of through a session
			// query.
			Helper.EndLoad(objects);
		}
		/// <summary>
		/// The one-to-many collection of an owner's association property.
		/// </summary>
		public XPCollection(Session session, object ownerObject, XPMemberInfo refProperty) : base(session) {
			Helper = new XPRefCollectionHelperOneToMany(this, ownerObject, refProperty);
			Helper.Session = session;
			// The element type comes from the Association attribute and is null when the attribute
			// names none.
			Helper.ObjInfo = refProperty.CollectionElementType;
		}
	}
	/// <summary>
	/// The stored objects of a class meeting a criteria, read when enumerated.
	/// </summary>
	public class XPCursor : ICollection {
		Session session;
		XPClassInfo classInfo;
		CriteriaOperator criteria;
		/// <summary>
		/// Passed to each query as selectDeleted; false unless it is set.
		/// </summary>
		public bool SelectDeleted;
		public XPCursor(Session session, XPClassInfo classInfo, CriteriaOperator criteria) {
			this.session = session;
			this.classInfo = classInfo;
			this.criteria = criteria;
		}
		/// <summary>
		/// Every read runs a fresh query with no sorting and no top limit, so Count and a following
		/// enumeration can see different objects if the session changes in between.
		/// </summary>
		ICollection Objects { get { return session.GetObjects(classInfo, criteria, null, 0, SelectDeleted, false); } }
		public int Count { get { return Objects.Count; } }
		public IEnumerator GetEnumerator() { return Objects.GetEnumerator(); }
		void ICollection.CopyTo(Array array, int index) { Objects.CopyTo(array, index); }
		bool ICollection.IsSynchronized { get { return false; } }
		object ICollection.SyncRoot { get { return this; } }
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public static class DefaultComparer {
		public static int Compare(object a, object b) { return ExpressionEvaluator.Compare(a, b); }
	}
	/// <summary>
	/// Expands a class's persistent aliases in a criteria; these classes declare none, so the
	/// criteria stays as it is (a constant false one reads as false).
	/// </summary>
	public static class PersistentCriterionExpander {
		public static ExpandedCriteriaHolder Expand(Session session, XPClassInfo classInfo, CriteriaOperator criteria) {
			return new ExpandedCriteriaHolder(criteria);
		}
	}
	/// <summary>
	/// Splits a criteria into what storage can answer and what must be checked in memory: a node
	/// whose property a subclass calls indeterminate is dropped from an And (the result then needs
	/// post-processing) and makes any other enclosing node indeterminate.
	/// </summary>
	public abstract class UnknownCriteriaEleminatorBase : IClientCriteriaVisitor {
		readonly XPClassInfo[] upLevels;
		protected UnknownCriteriaEleminatorBase(XPClassInfo[] upLevels) { this.upLevels = upLevels; }
		public XPClassInfo[] UpLevelsClassInfos { get { return upLevels; } }
		protected abstract ExpandedCriteriaHolder ProcessInContext(XPClassInfo[] upLevels, CriteriaOperator operand);
		public ExpandedCriteriaHolder Process(CriteriaOperator operand) {
			// A missing criteria counts as true.
			if(ReferenceEquals(operand, null)) return ExpandedCriteriaHolder.True;
			// Every visitor method below returns an ExpandedCriteriaHolder, which this cast
			// depends on.
			return (ExpandedCriteriaHolder)operand.Accept(this);
		}
		/// <summary>
		/// Operands are cloned, so the result shares no nodes with the input.
		/// </summary>
		protected virtual object Visit(OperandProperty theOperand) { return new ExpandedCriteriaHolder((CriteriaOperator)theOperand.Clone()); }
		protected virtual object Visit(OperandValue theOperand) { return new ExpandedCriteriaHolder((CriteriaOperator)theOperand.Clone()); }
		object IClientCriteriaVisitor.Visit(OperandProperty theOperand) { return Visit(theOperand); }
		object ICriteriaVisitor.Visit(OperandValue theOperand) { return Visit(theOperand); }
		/// <summary>
		/// Null when any part needs post-processing, else the processed parts.
		/// </summary>
		CriteriaOperator[] ProcessAll(IList<CriteriaOperator> operands) {
			CriteriaOperator[] res = new CriteriaOperator[operands.Count];
			for(int i = 0; i < res.Length; i++) {
				ExpandedCriteriaHolder h = Process(operands[i]);
				// Stops at the first part that needs post-processing.
				if(h.RequiresPostProcessing) return null;
				res[i] = h.ExpandedCriteria;
			}
			return res;
		}
		object Result(CriteriaOperator original, CriteriaOperator[] processed, Func<CriteriaOperator[], CriteriaOperator> build) {
			// A null set of parts makes the whole operator indeterminate, with the operator's text
			// as the cause.
			if(processed == null) return ExpandedCriteriaHolder.Indeterminate(original.ToString());
			return new ExpandedCriteriaHolder(build(processed));
		}
		object ICriteriaVisitor.Visit(BinaryOperator theOperator) {
			return Result(theOperator, ProcessAll(new[] { theOperator.LeftOperand, theOperator.RightOperand }), p => new BinaryOperator(p[0], p[1], theOperator.OperatorType));
		}
		object ICriteriaVisitor.Visit(UnaryOperator theOperator) {
			return Result(theOperator, ProcessAll(new[] { theOperator.Operand }), p => new UnaryOperator(theOperator.OperatorType, p[0]));
		}
		object ICriteriaVisitor.Visit(BetweenOperator theOperator) {
			return Result(theOperator, ProcessAll(new[] { theOperator.TestExpression, theOperator.BeginExpression, theOperator.EndExpression }), p => new BetweenOperator(p[0], p[1], p[2]));
		}
		object ICriteriaVisitor.Visit(InOperator theOperator) {
			List<CriteriaOperator> all = new List<CriteriaOperator>(theOperator.Operands);
			all.Insert(0, theOperator.LeftOperand);
			// The left operand sits first in the list: with three values p holds four entries,
			// p[0] is the left operand and p[1] to p[3] are the values.
			return Result(theOperator, ProcessAll(all), p => new InOperator(p[0], new List<CriteriaOperator>(p).GetRange(1, p.Length - 1).ToArray()));
		}
		object ICriteriaVisitor.Visit(FunctionOperator theOperator) {
			return Result(theOperator, ProcessAll(theOperator.Operands), p => new FunctionOperator(theOperator.OperatorType, p));
		}
		object IClientCriteriaVisitor.Visit(AggregateOperand theOperand) {
			// An aggregate always makes its node indeterminate.
			return ExpandedCriteriaHolder.Indeterminate(theOperand.ToString());
		}
		object ICriteriaVisitor.Visit(GroupOperator theOperator) {
			// In an Or every part must be determinate, so one indeterminate part makes the whole
			// Or indeterminate.
			if(theOperator.OperatorType == GroupOperatorType.Or)
				return Result(theOperator, ProcessAll(theOperator.Operands), p => new GroupOperator(GroupOperatorType.Or, p));
			CriteriaOperator res = null;
			string cause = null;
			foreach(CriteriaOperator op in theOperator.Operands) {
				ExpandedCriteriaHolder h = Process(op);
				// One false part makes the whole And false at once.
				if(h.IsFalse) return ExpandedCriteriaHolder.False;
				if(h.RequiresPostProcessing) {
					cause = cause ?? h.PostProcessingCause;
					// The first post-processing cause is kept for the result; a part that needs
					// post-processing is left out of the And when it reads as true and kept
					// otherwise.
					if(h.IsTrue) continue;
				}
				res = CriteriaOperator.And(res, h.ExpandedCriteria);
			}
			// res stays null when every part was left out, and the cause is null when no part
			// needed post-processing.
			return new ExpandedCriteriaHolder(res, cause);
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Metadata {
	/// <summary>
	/// A persistent property of a class.
	/// </summary>
	public class XPMemberInfo {
		XPClassInfo owner;
		PropertyInfo property;
		public XPMemberInfo(XPClassInfo owner, PropertyInfo property) {
			this.owner = owner;
			this.property = property;
		}
		public XPClassInfo Owner { get { return owner; } }
		public string Name { get { return property.Name; } }
		/// <summary>
		/// The column name is the property name.
		/// </summary>
		public string MappingField { get { return property.Name; } }
		public Type MemberType { get { return property.PropertyType; } }
		/// <summary>
		/// Only a public setter counts.
		/// </summary>
		public bool CanWrite { get { return property.GetSetMethod() != null; } }
		public object GetValue(object theObject) { return property.GetValue(theObject, null); }
		public void SetValue(object theObject, object value) { property.SetValue(theObject, value, null); }
		/// <summary>
		/// Compared by reference with the class's key property.
		/// </summary>
		public bool IsKey { get { return owner.KeyProperty == this; } }
		public bool IsAggregated { get { return property.IsDefined(typeof(AggregatedAttribute), true); } }
		/// <summary>
		/// The member this one is a part of (for members of a struct key); these classes have none.
		/// </summary>
		public XPMemberInfo ValueParent { get { return null; } }
		/// <summary>
		/// The persistent class a reference property points at; null for other properties.
		/// </summary>
		public XPClassInfo ReferenceType { get { return owner.Dictionary.QueryClassInfo(MemberType); } }
		/// <summary>
		/// Attribute.GetCustomAttribute with inherit true also searches the properties this one
		/// overrides.
		/// </summary>
		AssociationAttribute Association { get { return (AssociationAttribute)Attribute.GetCustomAttribute(property, typeof(AssociationAttribute), true); } }
		public XPClassInfo CollectionElementType {
			get {
				AssociationAttribute a = Association;
				return a == null || a.ElementType == null ? null : owner.Dictionary.GetClassInfo(a.ElementType);
			}
		}
		/// <summary>
		/// The other end of this member's association.
		/// </summary>
		public XPMemberInfo GetAssociatedMember() {
			AssociationAttribute a = Association;
			// A collection end looks in its element class, and a reference end looks in the class
			// it points to.
			XPClassInfo other = CollectionElementType ?? ReferenceType;
			if(a == null || other == null) return null;
			foreach(XPMemberInfo m in other.Members) {
				AssociationAttribute b = m.Association;
				// The first other member with the same association name wins, and m != this stops
				// a self-referencing class from matching a member against itself; for example,
				// Order.Lines marked Association("OrderLines", typeof(Line)) finds Line.Order
				// marked Association("OrderLines").
				if(m != this && b != null && b.Name == a.Name) return m;
			}
			return null;
		}
		public override string ToString() { return Name; }
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers {
	/// <summary>
	/// Members of a class, or the members along a dotted path from a class.
	/// </summary>
	public class MemberInfoCollection : List<XPMemberInfo> {
		public MemberInfoCollection(XPClassInfo classInfo) { }
		public MemberInfoCollection(XPClassInfo classInfo, params XPMemberInfo[] members) { AddRange(members); }
		public MemberInfoCollection(XPClassInfo classInfo, string path) {
			XPClassInfo ci = classInfo;
			// Example: "Customer.Address.City" yields three members, each looked up in the class
			// the previous member refers to.
			foreach(string name in path.Split('.')) {
				XPMemberInfo m = ci == null ? null : ci.GetMember(name);
				// A name that is missing, or a step past a member that is not a reference, throws.
				if(m == null) throw new DevExpress.ZenmeRix.Controls.Data.Filtering.Exceptions.InvalidPropertyPathException(Res.GetString("MetaData_IncorrectPath", classInfo, path));
				Add(m);
				ci = m.ReferenceType;
			}
		}
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.DB {
	public class DBTable {
		public string Name;
		public DBTable(string name) { Name = name; }
		public override string ToString() { return Name; }
	}
	/// <summary>
	/// A statement on a table under an alias: its column operands and its condition.
	/// </summary>
	public abstract class BaseStatement {
		public DBTable Table;
		public string Alias;
		public CriteriaOperatorCollection Operands = new CriteriaOperatorCollection();
		public CriteriaOperator Condition;
		protected BaseStatement(DBTable table, string alias) {
			Table = table;
			Alias = alias;
		}
	}
	public class QueryParameterCollection : List<OperandValue> { }
	/// <summary>
	/// A statement that changes rows; Parameters hold the values written to Operands, in order.
	/// </summary>
	public abstract class ModificationStatement : BaseStatement {
		public int RecordsAffected;
		public QueryParameterCollection Parameters = new QueryParameterCollection();
		protected ModificationStatement(DBTable table, string alias) : base(table, alias) { }
	}
	public class UpdateStatement : ModificationStatement {
		public UpdateStatement(DBTable table, string alias) : base(table, alias) { }
	}
}
namespace DevExpress.ZenmeRix.Controls.Xpo.Generators {
	/// <summary>
	/// Builds a statement tree for one object or class: the fields written and the condition
	/// (property references become table columns, values become shared parameters).
	/// </summary>
	public abstract class BaseObjectQueryGenerator : IClientCriteriaVisitor {
		XPClassInfo classInfo;
		BatchWideDataHolder batchWideData;
		object theObject;
		BaseStatement root;
		protected MemberInfoCollection properties;
		/// <summary>
		/// The class is taken from the object, and field values will be read from that object.
		/// </summary>
		protected BaseObjectQueryGenerator(XPDictionary dictionary, BatchWideDataHolder batchWideData, object theObject) {
			this.classInfo = dictionary.QueryClassInfo(theObject);
			this.batchWideData = batchWideData;
			this.theObject = theObject;
		}
		/// <summary>
		/// With no object, the field parameters carry null values.
		/// </summary>
		protected BaseObjectQueryGenerator(XPClassInfo classInfo, BatchWideDataHolder batchWideData) {
			this.classInfo = classInfo;
			this.batchWideData = batchWideData;
		}
		protected BaseStatement Root { get { return root; } }
		protected XPClassInfo ClassInfo { get { return classInfo; } }
		protected virtual void InitData() { }
		protected abstract void AddParameter(OperandValue parameter);
		protected abstract void InternalGenerateSql(CriteriaOperator criteria);
		protected abstract BaseStatement CreateRootStatement(DBTable table, string alias);
		protected List<ModificationStatement> GenerateSql(CriteriaOperator criteria, MemberInfoCollection properties) {
			// The properties are copied, so later changes to the caller's collection do not affect
			// this statement.
			this.properties = new MemberInfoCollection(classInfo, properties.ToArray());
			// The root must exist before InternalGenerateSql runs, since field operands and
			// translated properties use its alias "N0".
			root = CreateRootStatement(new DBTable(classInfo.TableName), "N0");
			InitData();
			InternalGenerateSql(criteria);
			// CreateRootStatement must return a ModificationStatement, or this cast throws
			// InvalidCastException.
			return new List<ModificationStatement> { (ModificationStatement)root };
		}
		/// <summary>
		/// One column operand and one parameter per property (no values without an object).
		/// </summary>
		protected void BuildFieldList() {
			foreach(XPMemberInfo m in properties) {
				root.Operands.Add(new QueryOperand(m.MappingField, root.Alias));
				// Parameters are added in the same order as the operands, one per property.
				AddParameter(batchWideData.GetParameter(theObject == null ? null : m.GetValue(theObject)));
			}
		}
		protected void BuildAssociationTree(CriteriaOperator criteria) {
			root.Condition = Translate(criteria);
		}
		public static CriteriaOperator BuildKeyCriteria(XPDictionary dictionary, object theObject) {
			XPClassInfo ci = dictionary.QueryClassInfo(theObject);
			// One equality test of the class's key property against the object's id.
			return new BinaryOperator(new OperandProperty(ci.KeyProperty.Name), new OperandValue(ci.GetId(theObject)), BinaryOperatorType.Equal);
		}
		/// <summary>
		/// A null operand stays null.
		/// </summary>
		CriteriaOperator Translate(CriteriaOperator op) { return ReferenceEquals(op, null) ? null : (CriteriaOperator)op.Accept(this); }
		CriteriaOperator[] Translate(IList<CriteriaOperator> ops) {
			CriteriaOperator[] res = new CriteriaOperator[ops.Count];
			for(int i = 0; i < res.Length; i++) res[i] = Translate(ops[i]);
			return res;
		}
		object IClientCriteriaVisitor.Visit(OperandProperty theOperand) {
			// Only a direct member of the class is accepted; any other name throws before a column
			// is made.
			if(classInfo.GetMember(theOperand.PropertyName) == null)
				throw new DevExpress.ZenmeRix.Controls.Data.Filtering.Exceptions.InvalidPropertyPathException(Res.GetString("MetaData_IncorrectPath", classInfo, theOperand.PropertyName));
			return new QueryOperand(classInfo.GetMember(theOperand.PropertyName).MappingField, root.Alias);
		}
		object ICriteriaVisitor.Visit(OperandValue theOperand) {
			// A ParameterValue is already a parameter and passes through unchanged, while other
			// constants are turned into parameters by the batch data.
			return theOperand is ParameterValue ? theOperand : batchWideData.GetParameter(theOperand.Value);
		}
		object IClientCriteriaVisitor.Visit(AggregateOperand theOperand) { throw new NotSupportedException("Aggregates need a join, which a modification statement has not."); }
		/// <summary>
		/// This and the visits below rebuild each operator from its translated operands and keep
		/// its operator type.
		/// </summary>
		object ICriteriaVisitor.Visit(BinaryOperator theOperator) { return new BinaryOperator(Translate(theOperator.LeftOperand), Translate(theOperator.RightOperand), theOperator.OperatorType); }
		object ICriteriaVisitor.Visit(UnaryOperator theOperator) { return new UnaryOperator(theOperator.OperatorType, Translate(theOperator.Operand)); }
		object ICriteriaVisitor.Visit(BetweenOperator theOperator) { return new BetweenOperator(Translate(theOperator.TestExpression), Translate(theOperator.BeginExpression), Translate(theOperator.EndExpression)); }
		object ICriteriaVisitor.Visit(InOperator theOperator) { return new InOperator(Translate(theOperator.LeftOperand), Translate(theOperator.Operands)); }
		object ICriteriaVisitor.Visit(GroupOperator theOperator) { return new GroupOperator(theOperator.OperatorType, Translate(theOperator.Operands)); }
		object ICriteriaVisitor.Visit(FunctionOperator theOperator) { return new FunctionOperator(theOperator.OperatorType, Translate(theOperator.Operands)); }
	}
}
