/*
 * Holds a syntax element's attributes in a list typed to Attribute over
 * LanguageElementCollectionBase, whose storage and Add, Insert and Remove it uses. IndexOf and
 * Find scan in order and match entries with the == operator.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser {
    public class AttributeCollection : LanguageElementCollectionBase {
        public int Add(Attribute aAttribute) {
            return base.Add(aAttribute);
        }
        public int IndexOf(Attribute aAttribute) {
            // Linear scan that returns the first matching position, so with duplicates the earlier
            // index wins, and -1 means no match.
            for (int i = 0; i < this.Count; i++) {
                if (this[i] == aAttribute)
                    return i;
            }
            return -1;
        }
        public void Insert(int index, Attribute aAttribute) {
            base.Insert(index, aAttribute);
        }
        public void Remove(Attribute aAttribute) {
            base.Remove(aAttribute);
        }
        /// <summary>
        /// Returns the stored entry that matches the argument, or null when none does; Contains
        /// relies on that null.
        /// </summary>
        public Attribute Find(Attribute aAttribute) {
            foreach (Attribute attribute in this) {
                if (attribute == aAttribute)
                    return attribute;
            }
            return null;
        }
        public bool Contains(Attribute aAttribute) {
            return this.Find(aAttribute) != null;
        }
        /// <summary>
        /// The getter casts the base item, so reads assume every stored item is an Attribute.
        /// </summary>
        public new Attribute this[int index] {
            get { return (Attribute)base[index]; }
            set { base[index] = value; }
        }
    }
}
