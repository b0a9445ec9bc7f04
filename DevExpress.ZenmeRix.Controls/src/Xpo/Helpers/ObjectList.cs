/*
 * An IList that compares elements by reference and keeps a lazily built position index for lists
 * longer than TerminalSize. IndexOf fills the identity dictionary one position at a time, only as
 * far as it needs. Insert, RemoveAt and the setter lower a shared watermark, firstInvalidIndex, so
 * cached positions from the change point onward are no longer trusted. Contains and Remove both go
 * through IndexOf.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.ZenmeRix.Controls.Xpo.Helpers {
	public class ObjectList : IList {
		/// <summary>
		/// Up to this many elements, IndexOf scans linearly and builds no dictionary.
		/// </summary>
		public const int TerminalSize = 128;
		public IList List;
		ObjectDictionary<int> _Index;
		/// <summary>
		/// Dictionary entries with a position below this value match the list; entries at or above
		/// it may be stale.
		/// </summary>
		int firstInvalidIndex;
		public ObjectList() : this(0) { }
		public ObjectList(int suggestedSize) {
			List = new List<object>(suggestedSize);
			ClearIndex();
		}
		public ObjectList(ICollection fillBy) : this(fillBy.Count) {
			foreach(object o in fillBy) {
				Add(o);
			}
		}
		public int Add(object value) {
			int index = Count;
			Insert(index, value);
			return index;
		}
		public void Clear() {
			List.Clear();
			ClearIndex();
		}
		public bool Contains(object value) {
			return IndexOf(value) >= 0;
		}
		void ClearIndex() {
			_Index = null;
			firstInvalidIndex = 0;
		}
		/// <summary>
		/// Lowers the watermark to the changed position. At zero nothing is valid, so the
		/// dictionary is dropped entirely. The removed object's entry is deleted so it cannot be
		/// returned as a valid hit later.
		/// </summary>
		void InvalidateIndexAt(int index, object valueForRemove) {
			if(firstInvalidIndex > index) {
				firstInvalidIndex = index;
			}
			if(firstInvalidIndex <= 0) {
				_Index = null;
			}
			if(_Index != null && valueForRemove != null) {
				_Index.Remove(valueForRemove);
			}
		}
		public int IndexOf(object value) {
			if(value == null || Count <= 0) {
				return -1;
			}
			// Position 0 is checked first so that finding the head never builds or fills the
			// index.
			if(ReferenceEquals(this[0], value)) {
				return 0;
			}
			// The index is created only on a lookup. If the list later shrinks to 128 or fewer, an
			// existing index is still used.
			if(_Index == null && Count > TerminalSize) {
				_Index = new ObjectDictionary<int>(Count);
				firstInvalidIndex = 0;
			}
			if(_Index == null) {
				for(int i = 0; i < Count; i++) {
					if(ReferenceEquals(this[i], value)) {
						return i;
					}
				}
				return -1;
			}
			int index;
			if(_Index.TryGetValue(value, out index)) {
				// A cached position is trusted only below the watermark. An entry at or above it
				// is ignored, and the incremental fill below recomputes it.
				if(index < firstInvalidIndex) return index;
			}
			// Indexes positions from the watermark onward until the value is found. For example,
			// with 200 items and the value at 150, positions 0 to 150 are indexed and the
			// watermark becomes 151. A later Insert at 40 pulls it back to 40.
			while(firstInvalidIndex < Count) {
				int i = firstInvalidIndex;
				_Index[this[i]] = i;
				++firstInvalidIndex;
				if(ReferenceEquals(this[i], value)) {
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// Every mutation goes through InvalidateIndexAt. Insert passes null because no element
		/// left the list.
		/// </summary>
		public void Insert(int index, object value) {
			List.Insert(index, value);
			InvalidateIndexAt(index, null);
		}
		public bool IsFixedSize { get { return false; } }
		public bool IsReadOnly { get { return false; } }
		public void Remove(object value) {
			int i = IndexOf(value);
			if(i < 0) {
				return;
			}
			RemoveAt(i);
		}
		public void RemoveAt(int index) {
			object removed = this[index];
			List.RemoveAt(index);
			InvalidateIndexAt(index, removed);
		}
		public object this[int index] {
			get { return List[index]; }
			set {
				object removed = this[index];
				List[index] = value;
				InvalidateIndexAt(index, removed);
			}
		}
		public void CopyTo(Array array, int index) {
			List.CopyTo(array, index);
		}
		public int Count { get { return List.Count; } }
		public bool IsSynchronized { get { return false; } }
		public object SyncRoot { get { return this; } }
		public IEnumerator GetEnumerator() {
			return List.GetEnumerator();
		}
	}
}
