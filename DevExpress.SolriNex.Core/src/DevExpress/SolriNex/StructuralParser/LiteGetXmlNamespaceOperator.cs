/*
 * Tree node for the GetXmlNamespace operator, modeled as a method call expression. It clones
 * itself by copying data into a fresh instance, and it resolves through the resolver's overload
 * for its own interface.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    [System.Serializable]
    class LiteGetXmlNamespaceOperator : LiteMethodCallExpression, IGetXmlNamespaceOperator
    {
        public LiteGetXmlNamespaceOperator()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteGetXmlNamespaceOperator result = new LiteGetXmlNamespaceOperator();
            result.CloneDataFrom(this, options);
            return result;
        }

        public override IElement Resolve(ISourceTreeResolver resolver)
        {
            if (resolver == null)
                return null;
            // The cast picks the resolver overload for this operator's interface rather than a
            // more general one.
            return resolver.Resolve((IGetXmlNamespaceOperator)this);
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.GetXmlNamespaceOperator; } }
    }
}
