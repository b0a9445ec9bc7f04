/*
 * Collects what one scope walk found: the distinct declarations that references resolved to, and
 * every reference with its declaration in visit order. Declarations are kept in a hashtable used
 * as a set. References go into a ResolvedReferenceCollection and can be turned into a
 * ReferenceDeclarationMapping.
 */
using System;
using System.Collections;

using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.StructuralParser
{
    public class ScopeResolveResult
    {
        private Hashtable _Declarations;
        private ResolvedReferenceCollection _References;
        public ScopeResolveResult()
            : base()
        {
            _Declarations = new Hashtable();
            _References = new ResolvedReferenceCollection();
        }
        /// <summary>
        /// Null and already recorded declarations are dropped, so each declaration appears once,
        /// however many references point to it.
        /// </summary>
        public void AddDeclaration(IElement declaration)
        {
            if (declaration == null)
                return;
            if (_Declarations.ContainsKey(declaration))
                return;
            _Declarations.Add(declaration, declaration);
        }
        /// <summary>
        /// References are appended without a duplicate check and may carry a null declaration.
        /// </summary>
        public void AddReference(ResolvedReference reference)
        {
            if (reference == null)
                return;
            _References.Add(reference);
        }
        public ReferenceDeclarationMapping GetReferenceDeclarationMapping()
        {
            ReferenceDeclarationMapping result = new ReferenceDeclarationMapping();
            if (_References == null)
                return result;
            int referencesCount = _References.Count;
            for (int i = 0; i < referencesCount; ++i)
            {
                ResolvedReference resolvedReference = _References[i];
                if (resolvedReference == null)
                    continue;
                result.Add(resolvedReference.Reference, resolvedReference.Declaration);
            }
            return result;
        }
        public IElement[] Declarations
        {
            get
            {
                // The array follows the hashtable's key order, not the order in which declarations
                // were added.
                IElement[] result = new IElement[_Declarations.Keys.Count];
                _Declarations.Keys.CopyTo(result, 0);
                return result;
            }
        }
        public ResolvedReferenceCollection References
        {
            get { return _References; }
        }
    }
}
