/*
 * Tracks one type variable during inference: its name, whether it is fixed, the bounds gathered
 * for it, the element it was fixed to, and an IsExpression flag.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public class TypeVariableContext
    {
        private string _Name;
        private TypeVariableState _State;
        private IElementCollection _Bounds;
        private IElement _FixedElement;
        private bool _IsExpression;
        public TypeVariableContext(ITypeParameter typeParameter)
            : this(typeParameter.Name)
        {
        }
        public TypeVariableContext(string name)
            : base()
        {
            _Name = name;
            // New variables start UnFixed with an empty bounds collection. Bounds has no setter,
            // so bounds are added to this collection in place.
            _State = TypeVariableState.UnFixed;
            _Bounds = new IElementCollection();
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public TypeVariableState State
        {
            get { return _State; }
            set { _State = value; }
        }
        public IElementCollection Bounds
        {
            get { return _Bounds; }
        }
        public IElement FixedElement
        {
            get { return _FixedElement; }
            set { _FixedElement = value; }
        }
        public bool IsExpression
        {
            get { return _IsExpression; }
            set { _IsExpression = value; }
        }
    }
}
