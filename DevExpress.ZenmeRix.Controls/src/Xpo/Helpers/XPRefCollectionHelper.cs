/*
 * Base helper for collections that belong to an owner object through a reference member. The
 * criteria are fixed by subclasses, and SetCriteria throws. Inside a NestedUnitOfWork with no
 * hint, content comes from the parent session: the owner's counterpart collection there is loaded
 * and its objects are mapped into the nested session.
 */
using System;

using DevExpress.ZenmeRix.Controls.Data.Filtering;
using DevExpress.ZenmeRix.Controls.Xpo;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata;
using DevExpress.ZenmeRix.Controls.Xpo.DB;
using DevExpress.ZenmeRix.Controls.Xpo.Generators;
using DevExpress.ZenmeRix.Controls.Xpo.Metadata.Helpers;
using DevExpress.ZenmeRix.Controls.Xpo.Helpers;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public abstract class XPRefCollectionHelper : XPCollectionHelper {
		readonly object ownerObject;
		readonly XPMemberInfo refProperty;
		public object OwnerObject {
			get { return ownerObject; }
		}
		public XPMemberInfo RefProperty {
			get { return refProperty; }
		}
		protected XPRefCollectionHelper(IObjectChange eventHandler, object ownerObject, XPMemberInfo refProperty)
			: base(eventHandler) {
			this.ownerObject = ownerObject;
			this.refProperty = refProperty;
		}
		public override void SetCriteria(CriteriaOperator criteria) {
			// The criteria are set directly through fCriteria by subclasses; callers may not
			// replace them.
			throw new InvalidOperationException();
		}
		protected override ObjectsQuery LoadContent() {
			if(HintCollection == null) {
				NestedUnitOfWork nested = Session as NestedUnitOfWork;
				if(nested != null) {
					object[] loadedRes;
					object parentObject = nested.GetParentObject(OwnerObject);
					// An owner with no parent counterpart loads as an empty collection.
					if(parentObject == null) {
						loadedRes = new object[0];
					} else {
						XPBaseCollection parentReference = (XPBaseCollection)RefProperty.GetValue(parentObject);
						// The parent collection is loaded first, so its internal list holds every
						// member before the list is mapped.
						parentReference.Load();
						object[] parentReferencedCollection = ListHelper.FromCollection(parentReference.Helper.IntObjList).ToArray();
						loadedRes = nested.GetNestedObjects(parentReferencedCollection);
					}
					EndLoad(loadedRes);
					return null;
				}
			}
			return base.LoadContent();
		}
	}
}
