/*
 * Maps one IElement to another by wrapping a single Hashtable. The explicit IDictionary members
 * cast their object arguments to IElement and forward to the public typed members, which all
 * delegate to that table.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ReferenceDeclarationMapping : IDictionary
    {
        /// <summary>
        /// Backing store for every member. Key lookup uses the Hashtable's default hashing and
        /// equality of the IElement instances.
        /// </summary>
        private Hashtable _Mapping;

        public ReferenceDeclarationMapping()
        {
            _Mapping = new Hashtable();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// A key or value that is not an IElement throws InvalidCastException here, before the
        /// table is touched. A null key passes the cast, but Hashtable then rejects it.
        /// </summary>
        void System.Collections.IDictionary.Add(object key, object value)
        {
            Add((IElement) key, (IElement) value);
        }

        void System.Collections.IDictionary.Remove(object key)
        {
            Remove((IElement) key);
        }

        bool System.Collections.IDictionary.Contains(object key)
        {
            return Contains((IElement) key);
        }

        /// <summary>
        /// The setter also casts the value, so assigning a non-IElement throws instead of being
        /// stored.
        /// </summary>
        object System.Collections.IDictionary.this[object key]
        {
            get
            {
                return this[(IElement) key];
            }
            set
            {
                this[(IElement) key] = (IElement) value;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException for a key that is already present; use the
        /// indexer to overwrite an entry.
        /// </summary>
        public void Add(IElement key, IElement value)
        {
            _Mapping.Add(key, value);
        }

        /// <summary>
        /// Removing a key that is not present does nothing.
        /// </summary>
        public void Remove(IElement key)
        {
            _Mapping.Remove(key);
        }

        public bool Contains(IElement key)
        {
            return _Mapping.Contains(key);
        }

        /// <summary>
        /// Entries come back in Hashtable order, which is unspecified, with untyped Key and Value
        /// that callers must cast.
        /// </summary>
        public IDictionaryEnumerator GetEnumerator()
        {
            return _Mapping.GetEnumerator();
        }

        public void Clear()
        {
            _Mapping.Clear();
        }

        public void CopyTo(Array array, int index)
        {
            _Mapping.CopyTo(array, index);
        }

        public int Count
        {
            get
            {
                return _Mapping.Count;
            }
        }

        public ICollection Values
        {
            get
            {
                return _Mapping.Values;
            }
        }

        public ICollection Keys
        {
            get
            {
                return _Mapping.Keys;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return _Mapping.IsReadOnly;
            }
        }

        public bool IsFixedSize
        {
            get
            {
                return _Mapping.IsFixedSize;
            }
        }

        public bool IsSynchronized
        {
            get
            {
                return _Mapping.IsSynchronized;
            }
        }

        public object SyncRoot
        {
            get
            {
                return _Mapping.SyncRoot;
            }
        }

        public IElement this[IElement key]
        {
            get
            {
                // A missing key gives null from the Hashtable, so this returns null rather than
                // throwing.
                return(IElement)_Mapping[key];
            }
            set
            {
                // Unlike Add, this inserts a new entry or replaces an existing one.
                _Mapping[key] = value;
            }
        }
    }
}
