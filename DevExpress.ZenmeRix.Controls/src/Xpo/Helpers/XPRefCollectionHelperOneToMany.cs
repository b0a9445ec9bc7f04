using System;
using System.Collections;

using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	/// <summary>
	/// Helper for a one-to-many reference collection. The criteria select objects whose associated
	/// member equals the owner. Add and Remove keep that member in step with membership. Persisted
	/// objects that are added or removed are tracked in the added and removed lists, and Save
	/// writes them. ClearChangesCache and Reload discard this tracking.
	/// </summary>
	public sealed class XPRefCollectionHelperOneToMany : XPRefCollectionHelper {
		/// <summary>
		/// Only objects that are not new go into these lists. An object moved back and forth ends
		/// up in just one of them.
		/// </summary>
		ArrayList added;
		ArrayList removed;
		public XPRefCollectionHelperOneToMany(IObjectChange eventHandler, object ownerObject, XPMemberInfo refProperty)
			: base(eventHandler, ownerObject, refProperty) {
			fCriteria = new BinaryOperator(new OperandProperty(RefProperty.GetAssociatedMember().Name), new OperandValue(OwnerObject), BinaryOperatorType.Equal);
		}
		public override void ClearChangesCache() {
			added = null;
			removed = null;
		}
		public override void Save() {
			if(!Loaded) {
				// An unloaded collection is loaded for saving only when the member is aggregated
				// and the session is not a unit of work; in every other case Save does nothing.
				if(!Session.IsUnitOfWork && RefProperty.IsAggregated) {
					ObjectsQuery query = BeginLoad(true);
					if(query != null) {
						EndLoad(Session.GetObjects(query));
					}
				} else {
					return;
				}
			}
			if(removed != null) {
				foreach(object o in removed) {
					IXPDisposableObject disposable = o as IXPDisposableObject;
					// Removed objects are saved, which persists their cleared reference, unless
					// they have been disposed.
					if(disposable == null || !disposable.IsDisposed) {
						Session.Save(o);
					}
				}
			}
			// Aggregated members outside a unit of work save every object in the list. Otherwise
			// only new objects and tracked additions are saved.
			if(RefProperty.IsAggregated && !Session.IsUnitOfWork) {
				foreach(object o in ObjList) {
					Session.Save(o);
				}
			} else {
				foreach(object o in ObjList) {
					if(Session.IsNewObject(o)) {
						Session.Save(o);
					}
				}
				if(added != null) {
					foreach(object o in added) {
						Session.Save(o);
					}
				}
			}
			Session.collectionsMarkedSaved.Add(this);
		}
		void SetObjectPropertyValue(object theObject, object newValue) {
			GetObjectProperty().SetValue(theObject, newValue);
		}
		object GetObjectPropertyValue(object theObject) {
			return GetObjectProperty().GetValue(theObject);
		}
		XPMemberInfo GetObjectProperty() {
			return RefProperty.GetAssociatedMember();
		}
		public override int Add(object newObject) {
			// The back reference is set before the object is listed, and only when it does not
			// already point to the owner.
			if(!ReferenceEquals(GetObjectPropertyValue(newObject), OwnerObject)) {
				SetObjectPropertyValue(newObject, OwnerObject);
			}
			if(!Session.IsNewObject(newObject)) {
				if(added == null) added = new ArrayList(4);
				added.Add(newObject);
				if(removed != null) {
					removed.Remove(newObject);
				}
			}
			return base.Add(newObject);
		}
		/// <summary>
		/// Walks up through ValueParent, so a reference nested inside a key struct also counts as
		/// part of the key.
		/// </summary>
		bool IsKeyPropety() {
			XPMemberInfo member = GetObjectProperty();
			do {
				if(member.IsKey) {
					return true;
				}
				member = member.ValueParent;
			} while(member != null);
			return false;
		}
		public override void Remove(object theObject) {
			if(theObject == null)
				throw new ArgumentNullException("theObject");
			base.Remove(theObject);
			if(!Session.IsNewObject(theObject)) {
				if(added != null) added.Remove(theObject);
				if(removed == null) removed = new ArrayList(4);
				removed.Add(theObject);
			}
			if(ReferenceEquals(GetObjectPropertyValue(theObject), OwnerObject)) {
				// The back reference is cleared only when it still points to this owner and is not
				// part of the key.
				if(!IsKeyPropety()) {
					SetObjectPropertyValue(theObject, null);
				}
			}
		}
		public override void Reload() {
			ClearChangesCache();
			base.Reload();
		}
	}
}
