/*
 * A dictionary keyed by object identity rather than by Equals. Two keys match only if they are the
 * same instance, and XPBaseObject keys are hashed through BaseGetHashCode instead of their own
 * GetHashCode.
 */
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public class ObjectDictionary<T> : Dictionary<object, T> {
		public ObjectDictionary() : base(ObjectComparer.Instance) { }
		public ObjectDictionary(int capacity) : base(capacity, ObjectComparer.Instance) { }
		sealed class ObjectComparer : IEqualityComparer<object> {
			public static readonly ObjectComparer Instance = new ObjectComparer();
			bool IEqualityComparer<object>.Equals(object x, object y) {
				return ReferenceEquals(x, y);
			}
			int IEqualityComparer<object>.GetHashCode(object obj) {
				// The hash must agree with the reference-equality check above, so XPBaseObject
				// keys are hashed through BaseGetHashCode rather than their virtual GetHashCode.
				if(obj is XPBaseObject) return ((XPBaseObject)obj).BaseGetHashCode();
				return obj.GetHashCode();
			}
		}
	}
}
