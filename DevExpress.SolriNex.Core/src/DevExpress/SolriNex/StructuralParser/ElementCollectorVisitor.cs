/*
 * Gathers each non-null element passed to Visit into one collection that is created on first use,
 * so a visitor that saw no elements still returns a non-null, empty Collection.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class ElementCollectorVisitor : IElementVisitor
    {
        private IElementCollection _Collection;

        public ElementCollectorVisitor() { }

        #region IElementVisitor Members

        public void Visit(IElement element)
        {
            if (element != null)
                this.Collection.Add(element);
        }

        #endregion

        public IElementCollection Collection
        {
            get
            {
                if (_Collection == null)
                    _Collection = new IElementCollection();
                return _Collection;
            }
        }
    }
}
