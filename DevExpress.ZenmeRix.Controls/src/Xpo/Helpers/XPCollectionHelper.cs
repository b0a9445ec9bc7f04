/*
 * Holds the loaded objects of an XPCollection and keeps a change handler attached to every object
 * in the list. The handler is wrapped on first use in a weak or strong subscriber, chosen by the
 * session's cache behaviour. Loading follows a two-step protocol. BeginLoad either fills the list
 * from a hint collection or returns an ObjectsQuery that the caller runs, after which EndLoad
 * receives the results and sets Loaded. Sorting is passed to the query only when a top count is
 * set.
 */
using System;
using System.Collections;

using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Generators;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public class XPCollectionHelper {
		/// <summary>
		/// Starts as the IObjectChange given to the constructor and is replaced by its
		/// ChangeSubsriber wrapper on the first EventHandler access.
		/// </summary>
		object eventHandler;
		public int TopReturnedObjects;
		public bool Loaded;
		public bool SelectDeleted;
		protected CriteriaOperator fCriteria;
		public SortingCollection Sorting;
		public XPClassInfo ObjInfo;
		public Session Session;
		IList objList;
		public System.Collections.IEnumerable HintCollection;
		public CriteriaOperator Criteria {
			get { return fCriteria; }
		}
		public virtual void SetCriteria(CriteriaOperator criteria) {
			fCriteria = criteria;
		}
		public IList ObjList {
			get {
				if(objList == null) objList = new ObjectList();
				return objList;
			}
		}
		ChangeSubsriber EventHandler {
			get {
				ChangeSubsriber result = eventHandler as ChangeSubsriber;
				if(result == null) {
					// The weak or strong choice is made once, at first use, so Session must be set
					// before the first Add, Remove or Clear.
					if(Session.GetCacheBehavior() == CacheBehavior.Weak)
						result = new WeakChangeSubsriber((IObjectChange)eventHandler);
					else
						result = new StrongChangeSubsriber((IObjectChange)eventHandler);
					eventHandler = result;
				}
				return result;
			}
		}
		public XPCollectionHelper(IObjectChange eventHandler) {
			this.eventHandler = eventHandler;
		}
		public virtual void ClearChangesCache() {
		}
		public virtual void Save() {
		}
		public virtual int Add(object newObject) {
			return InternalAddObject(newObject);
		}
		public virtual void Remove(object theObject) {
			ObjList.Remove(theObject);
			EventHandler.Remove(theObject);
		}
		public virtual XPClassInfo InternalObjectClassInfo {
			get { return ObjInfo; }
		}
		public virtual int InternalAddObject(object newObject) {
			int result = ObjList.Add(newObject);
			EventHandler.Add(newObject);
			return result;
		}
		/// <summary>
		/// Detaches the change handler from each object before emptying the list, and marks the
		/// collection as not loaded.
		/// </summary>
		public void Clear() {
			Loaded = false;
			for(int i = 0, cnt = ObjList.Count; i < cnt; i++)
				EventHandler.Remove(ObjList[i]);
			ObjList.Clear();
		}
		public virtual ICollection IntObjList {
			get { return ObjList; }
		}
		public virtual void Reload() {
		}
		protected virtual string GetPrefix() { return string.Empty; }
		SortingCollection BuildSorting() {
			SortingCollection tempSC = new SortingCollection();
			// Sorting is sent to storage only when TopReturnedObjects is non-zero. Otherwise the
			// query carries an empty SortingCollection.
			if(this.TopReturnedObjects != 0 && Sorting != null)
				foreach(SortProperty sp in Sorting)
					tempSC.Add(new SortProperty(this.GetPrefix() + sp.PropertyName, sp.Direction));
			return tempSC;
		}
		/// <summary>
		/// Hint content is used only when there is no top count and no sorting. Unless deleted
		/// objects are selected, objects of GC-record classes are filtered to those whose GCRecord
		/// field is null.
		/// </summary>
		System.Collections.IEnumerable GetHintContentCore() {
			if(HintCollection == null) return null;
			if(TopReturnedObjects != 0) return null;
			if(Sorting != null && Sorting.Count > 0) return null;
			CriteriaOperator pre = this.Criteria;
			if(!SelectDeleted && InternalObjectClassInfo.IsGCRecordObject) {
				pre = CriteriaOperator.And(pre, new OperandProperty(GCRecordField.StaticName).IsNull());
			}
			return new XPCollection(Session, InternalObjectClassInfo, HintCollection, pre);
		}
		protected virtual ObjectsQuery LoadContent() {
			System.Collections.IEnumerable hintContent = GetHintContentCore();
			if(hintContent == null) {
				return new ObjectsQuery(InternalObjectClassInfo, Criteria, BuildSorting(), TopReturnedObjects, new CollectionCriteriaPatcher(SelectDeleted, Session.TypesManager), false);
			} else {
				// The hint is consumed once. Clearing it makes a later reload query storage
				// instead.
				EndLoad(hintContent);
				HintCollection = null;
			}
			return null;
		}
		public ObjectsQuery BeginLoad(bool loadingEnabled) {
			if(!Loaded) {
				if(loadingEnabled) {
					ObjectsQuery query = LoadContent();
					if(query != null) {
						return query;
					}
				}
				// Reached when loading is disabled or the hint path already filled the list, so
				// the collection counts as loaded without running a query.
				Loaded = true;
			}
			return null;
		}
		public void EndLoad(System.Collections.IEnumerable objects) {
			// A second EndLoad first clears the list and detaches its handlers, so objects are not
			// listed twice.
			if(Loaded) Clear();
			foreach(object obj in objects) {
				InternalAddObject(obj);
			}
			Loaded = true;
		}
		/// <summary>
		/// Attaches and detaches the change handler on an object. The weak variant registers
		/// through ObjectRecord; the strong variant adds an ObjectChangeEventHandler delegate
		/// directly.
		/// </summary>
		abstract class ChangeSubsriber {
			public abstract void Add(object obj);
			public abstract void Remove(object obj);
		}
		class WeakChangeSubsriber : ChangeSubsriber {
			ObjectRecord eventHandler;
			public WeakChangeSubsriber(IObjectChange change) {
				eventHandler = ObjectRecord.GetObjectRecord(change);
			}
			public override void Add(object obj) {
				ObjectRecord.AddChangeHandler(obj, eventHandler);
			}
			public override void Remove(object obj) {
				ObjectRecord.RemoveChangeHandler(obj, eventHandler);
			}
		}
		class StrongChangeSubsriber : ChangeSubsriber {
			ObjectChangeEventHandler eventHandler;
			public StrongChangeSubsriber(IObjectChange change) {
				eventHandler = new ObjectChangeEventHandler(change.OnObjectChanged);
			}
			public override void Add(object obj) {
				XPBaseObject.AddChangedEventHandler(obj, eventHandler);
			}
			public override void Remove(object obj) {
				XPBaseObject.RemoveChangedEventHandler(obj, eventHandler);
			}
		}
	}
}
