/*
 * An ICollection set of objects compared by identity, stored as the keys of an ObjectDictionary
 * whose byte values are unused.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public class ObjectSet : ICollection {
		readonly ObjectDictionary<byte> Dict;
		public ObjectSet() : this(0) { }
		public ObjectSet(int capacity) {
			Dict = new ObjectDictionary<byte>(capacity);
		}
		public void Add(object item) {
			// Uses the indexer rather than Dictionary.Add, so adding an object already present
			// does nothing and does not throw.
			Dict[item] = 0;
		}
		public void Clear() {
			Dict.Clear();
		}
		public bool Contains(object item) {
			return Dict.ContainsKey(item);
		}
		public void CopyTo(Array array, int arrayIndex) {
			((ICollection)Dict.Keys).CopyTo(array, arrayIndex);
		}
		public int Count { get { return Dict.Count; } }
		public bool IsReadOnly { get { return false; } }
		public bool Remove(object item) {
			return Dict.Remove(item);
		}
		public IEnumerator GetEnumerator() {
			return ((IEnumerable)Dict.Keys).GetEnumerator();
		}

		#region ICollection Members

		public bool IsSynchronized {
			get { return false; }
		}

		public object SyncRoot {
			get { return this; }
		}

		#endregion
	}
}
