/*
 * Models a generic type parameter: a name, an optional single constraint reference, a lazily
 * created list of constraint elements, and an activated type whose presence marks the parameter as
 * activated. The constraint reference and the constraint elements are its only children; Accept
 * and GetAllChildren take the reference before the list, and cloning copies the name and
 * deep-copies both. Every path that stores a constraint reference (the property setter, cloning
 * and ReplaceChild) goes through SetConstraintReference, which makes this element its parent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser {
    [Serializable]
    class LiteTypeParameterElement : LitePartialElement, ITypeParameter, ITypeParameterModifier {
        private string _Name;

        private LiteTypeReferenceExpression _ConstraintReference;

        private LiteTypeParameterConstraintCollection _ConstraintsList;

        /// <summary>
        /// This field is held as the interface type, and IsActivated is true whenever it is
        /// non-null.
        /// </summary>
        private ITypeReferenceExpression _ActivatedType;

        protected LiteTypeParameterElement() { }

        public LiteTypeParameterElement(string name) {
            _Name = name;
        }

        protected override void Accept(IElementVisitor visitor) {
            if(_ConstraintReference != null)
                visitor.Visit(_ConstraintReference);

            if(_ConstraintsList != null)
                LiteModelUtils.VisitNodeList(_ConstraintsList, visitor);
        }

        /// <summary>
        /// Yields the constraint reference first and then each constraint, matching the visiting
        /// order in Accept.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren() {
            if(_ConstraintReference != null)
                yield return _ConstraintReference;

            if(_ConstraintsList != null) {
                foreach(IElement item in _ConstraintsList)
                    yield return item;
            }
        }

        /// <summary>
        /// A null source copies nothing, and a source that is not a type parameter supplies only
        /// base data. The constraint list is deep-cloned and reparented; because of the `as` cast,
        /// the list stays null if the clone comes back as another collection type. The constraint
        /// reference is cloned and attached through SetConstraintReference. This method does not
        /// copy the activated type.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is LiteTypeParameterElement))
                return;
            LiteTypeParameterElement sourceTyped = (LiteTypeParameterElement)source;
            _Name = sourceTyped._Name;
            if(sourceTyped._ConstraintsList != null) {
                _ConstraintsList = sourceTyped._ConstraintsList.DeepClone(options) as LiteTypeParameterConstraintCollection;
                SetParent(_ConstraintsList);
            }
            if(sourceTyped._ConstraintReference != null) {
                SetConstraintReference(sourceTyped._ConstraintReference.Clone(options) as LiteTypeReferenceExpression);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options) {
            var result = new LiteTypeParameterElement();
            result.CloneDataFrom(this, options);
            return result;
        }

        protected void SetActivatedType(ITypeReferenceExpression type) {
            _ActivatedType = type;
        }

        /// <summary>
        /// Null is accepted and clears the reference; a non-null reference gets this element as its
        /// parent.
        /// </summary>
        protected void SetConstraintReference(LiteTypeReferenceExpression constraintReference) {
            _ConstraintReference = constraintReference;
            if(_ConstraintReference != null)
                _ConstraintReference.SetParent(this);
        }

        /// <summary>
        /// The constraint list is checked first, and if oldElement is in neither place nothing
        /// changes. When the constraint reference is the one replaced, a newElement that is not a
        /// LiteTypeReferenceExpression leaves the reference null.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
            if(LiteElementHelper.Contains(_ConstraintsList, oldElement)) {
                LiteElementHelper.Replace(_ConstraintsList, oldElement, newElement);
                return;
            }
            if(_ConstraintReference == oldElement) {
                SetConstraintReference(newElement as LiteTypeReferenceExpression);
                return;
            }
        }

        public void AddConstraint(LiteTypeParameterConstraintElement constraint) {
            if(constraint == null)
                return;
            LiteElementHelper.AddElement(this, ConstraintsList, constraint);
        }

        public void RemoveConstraint(LiteTypeParameterConstraintElement constraint) {
            LiteElementHelper.RemoveElement(_ConstraintsList, constraint);
        }

        /// <summary>
        /// Lazily creates the list for AddConstraint, while Constraints returns the shared empty
        /// collection instead, so reading never allocates.
        /// </summary>
        private LiteTypeParameterConstraintCollection ConstraintsList {
            get {
                if(_ConstraintsList == null)
                    _ConstraintsList = new LiteTypeParameterConstraintCollection();
                return _ConstraintsList;
            }
        }

        #region ITypeParameter

        public override string Name {
            get { return _Name; }
            set { _Name = value; }
        }

        public ITypeParameterConstraintCollection Constraints {
            get {
                if(_ConstraintsList == null)
                    return EmptyLiteElements.EmptyITypeParameterConstraintCollection;
                return _ConstraintsList;
            }
        }

        public bool IsActivated {
            get { return ActivatedType != null; }
        }

        /// <summary>
        /// The setter casts to LiteTypeReferenceExpression, so any other implementation is stored
        /// as null and IsActivated becomes false. The explicit ITypeParameterModifier method below
        /// stores its argument without that cast.
        /// </summary>
        public virtual ITypeReferenceExpression ActivatedType {
            get { return _ActivatedType; }
            set { SetActivatedType(value as LiteTypeReferenceExpression); }
        }

        public override LanguageElementType ElementType {
            get { return LanguageElementType.TypeParameter; }
        }

        public override int ImageIndex {
            get { return 129; }
        }

        public LiteTypeReferenceExpression ConstraintReference {
            get { return _ConstraintReference; }
            set { SetConstraintReference(value); }
        }

        #endregion ITypeParameter

        /// <summary>
        /// Forwards to the protected setter directly, so the given type is stored as is, whatever
        /// its implementation.
        /// </summary>
        void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type) {
            SetActivatedType(type);
        }
    }
}
