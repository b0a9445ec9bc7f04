/*
 * Holds the outcome of one type inference: a success flag, plus a hashtable of inferred types
 * whose values GetTypeReferences gathers into a type reference collection.
 */
using System.Collections;

namespace DevExpress.SolriNex.StructuralParser
{
    public class TypeInferenceResult
    {
        private bool _InferenceResult;
        private Hashtable _Types;
        public TypeInferenceResult()
            : base()
        {
            _Types = new Hashtable();
        }
        public ITypeReferenceExpressionCollection GetTypeReferences()
        {
            if (_Types == null)
                return null;
            ITypeReferenceExpressionCollectionImpl result = new ITypeReferenceExpressionCollectionImpl();
            // Only values that are type references are collected, in the hashtable's enumeration
            // order. Keys are ignored, and a null Types table gives null.
            foreach (DictionaryEntry entry in _Types)
            {
                ITypeReferenceExpression t = entry.Value as ITypeReferenceExpression;
                if (t != null)
                    result.Add(t);
            }
            return result;
        }
        public bool InferenceResult
        {
            get { return _InferenceResult; }
            set { _InferenceResult = value; }
        }
        public Hashtable Types
        {
            get { return _Types; }
            set { _Types = value; }
        }
    }
}
