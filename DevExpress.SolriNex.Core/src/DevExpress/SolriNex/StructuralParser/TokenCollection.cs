/*
 * Token-typed wrapper over CollectionBase's list, with typed add, search, insert, remove and an
 * indexer that casts each entry back to Token.
 */
using System;
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
    public class TokenCollection : CollectionBase
    {
        public int Add(Token token)
        {
            // Returns the zero-based index of the appended token.
            return List.Add(token);
        }

        public int IndexOf(Token token)
        {
            return List.IndexOf(token);
        }

        public void Insert(int index, Token token)
        {
            List.Insert(index, token);
        }

        public void Remove(Token token)
        {
            // CollectionBase throws ArgumentException when the token is not present.
            List.Remove(token);
        }

        public bool Contains(Token token)
        {
            return List.Contains(token);
        }

        public Token this[int index]
        {
            get { return (Token)List[index]; }
            set { List[index] = value; }
        }
    }
}
