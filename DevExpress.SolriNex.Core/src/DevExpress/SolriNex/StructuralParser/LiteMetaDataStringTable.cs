/*
 * Gives each string a consecutive integer index starting at 0 and keeps both directions of the
 * mapping, so a string can be stored as an index and read back with GetString.
 */
using System.Collections.Generic;

namespace DevExpress.SolriNex.StructuralParser
{
    class LiteMetaDataStringTable
    {
        Dictionary<string, int> _StringToIndex;
        List<string> _IndexToString;
        public LiteMetaDataStringTable()
        {
            _StringToIndex = new Dictionary<string, int>();
            _IndexToString = new List<string>();
        }

        /// <summary>
        /// Use only for a string that is not yet present, because Dictionary.Add throws
        /// ArgumentException on a duplicate.
        /// </summary>
        public int RegisterString(string value)
        {
            var index = _IndexToString.Count;
            _IndexToString.Add(value);
            _StringToIndex.Add(value, index);
            return index;
        }

        /// <summary>
        /// Returns the existing index or registers the string. For example, "a", "b", "a" give 0,
        /// 1, 0, and Count is then 2.
        /// </summary>
        public int IndexOf(string value)
        {
            int result;
            if (_StringToIndex.TryGetValue(value, out result))
                return result;
            return RegisterString(value);
        }

        public string GetString(int index)
        {
            return _IndexToString[index];
        }

        public int Count
        {
            get { return _IndexToString.Count; }
        }
    }
}
