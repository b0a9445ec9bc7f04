/*
 * Stores the results of resolving references: each ResolvedReference pairs a referencing element
 * with the declaration it resolved to. ResolvedReferenceCollection keeps these pairs in a typed
 * list built on CollectionBase. Besides the usual list operations, it can find a pair by its
 * reference element and test whether that reference's declaration is one of a given set of types.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ResolvedReference
    {
        private IElement _Reference;
        private IElement _Declaration;
        public ResolvedReference(IElement reference, IElement declaration)
        {
            _Reference = reference;
            _Declaration = declaration;
        }
        public IElement Reference
        {
            get { return _Reference; }
        }
        public IElement Declaration
        {
            get { return _Declaration; }
        }
    }
    public class ResolvedReferenceCollection:CollectionBase
    {
        public int Add(ResolvedReference reference)
        {
            return List.Add(reference);
        }
        public int IndexOf(ResolvedReference reference)
        {
            return List.IndexOf(reference);
        }
        public void Insert(int index, ResolvedReference reference)
        {
            List.Insert(index, reference);
        }
        public void Remove(ResolvedReference reference)
        {
            List.Remove(reference);
        }
        public ResolvedReference Find(ResolvedReference reference)
        {
            // Matches by object identity, since ResolvedReference does not redefine equality, so a
            // separate pair holding the same two elements is not found.
            foreach (ResolvedReference r in this)
                if (r == reference)
                    return r;
            return null;
        }
        /// <summary>
        /// Returns the index of the first pair whose Reference is this exact element, or -1; later
        /// pairs for the same element are never reached.
        /// </summary>
        public int IndexOf(IElement reference)
        {
            int count = this.Count;
            for (int i = 0; i < count; ++i)
            {
                ResolvedReference resolvedReference = this[i];
                if (resolvedReference.Reference == reference)
                    return i;
            }
            return -1;
        }
        public bool Contains(ResolvedReference reference)
        {
            return (this.Find(reference) != null);
        }
        /// <summary>
        /// Looks up the first pair for reference and reports whether its declaration is among
        /// types; a reference with no pair gives false.
        /// </summary>
        public bool IsTypeReference(ITypeElement[] types, IElement reference)
        {
            int index = IndexOf(reference);
            if ((index < 0) || (index >= Count))
                return false;
            IElement declaration = this[index].Declaration;
            return IElementCollection.IndexOf(types, declaration) >= 0;
        }
        public ResolvedReference this[int index]
        {
            get { return (ResolvedReference)List[index]; }
            set { List[index] = value; }
        }
    }
}
