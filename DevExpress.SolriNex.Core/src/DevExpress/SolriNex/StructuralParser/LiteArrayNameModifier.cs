//-------------------------------------------------------------
// Class: LiteArrayNameModifier
//   Represents an 'Array Name Modifier' element.
//-------------------------------------------------------------
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Holds the size expressions of an array name modifier in a lazily created
    /// LiteExpressionCollection. One field backs the public and the IArrayNameModifier views of
    /// SizeInitializers, and it is also used for visiting, child enumeration, replacement and
    /// cloning.
    /// </summary>
    [Serializable]
    class LiteArrayNameModifier : LiteSolidElement, DevExpress.SolriNex.StructuralParser.IArrayNameModifier
    {
        /// <summary>
        /// Stays null until either SizeInitializers getter is read or CloneDataFrom copies in a
        /// non-empty collection. Accept and GetAllChildren test the field directly, so they never
        /// create it.
        /// </summary>
        private LiteExpressionCollection _SizeInitializers;

        public LiteArrayNameModifier() : base()
        {
        }

        /// <summary>
        /// The first read creates an empty collection, so this getter never returns null.
        /// </summary>
        public LiteExpressionCollection SizeInitializers
        {
            get
            {
                if (_SizeInitializers == null)
                {
                    _SizeInitializers = new LiteExpressionCollection();
                }
                return _SizeInitializers;
            }
        }
        /// <summary>
        /// Explicit interface version with the same lazy creation on the shared field, so both
        /// views return the same collection instance.
        /// </summary>
        IExpressionCollection IArrayNameModifier.SizeInitializers
        {
            get
            {
                if (_SizeInitializers == null)
                {
                    _SizeInitializers = new LiteExpressionCollection();
                }
                return _SizeInitializers;
            }
        }

        /// <summary>
        /// Null elements are ignored. Any other element is passed, together with this modifier and
        /// the lazily created collection, to LiteElementHelper.AddElement.
        /// </summary>
        public void AddSizeInitializer(LiteElement element)
        {
            if (element == null)
            {
                return;
            }
            LiteElementHelper.AddElement(this, SizeInitializers, element);
        }

        // Necessary for proper cloning
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            // Starts from a modifier with no collection, so a source without size initializers
            // gives a clone whose field stays null.
            LiteArrayNameModifier clone = new LiteArrayNameModifier();
            clone.CloneDataFrom(this, options);
            return clone;
        }
        /// <summary>
        /// After the base copy, the collection is deep-cloned only when the source holds at least
        /// one entry. An empty source collection is treated like a null one and is not copied.
        /// </summary>
        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
            {
                return;
            }
            base.CloneDataFrom(source, options);
            if (!(source is LiteArrayNameModifier))
            {
                return;
            }
            LiteArrayNameModifier sourceAst = (LiteArrayNameModifier)source;
            if ((sourceAst._SizeInitializers != null) && (sourceAst._SizeInitializers.Count > 0))
            {
                // If DeepClone returns something other than a LiteExpressionCollection, as yields
                // null here.
                _SizeInitializers = sourceAst._SizeInitializers.DeepClone(options) as LiteExpressionCollection;
                SetParent(_SizeInitializers);
            }
        }

        /// <summary>
        /// Goes through the SizeInitializers property, so calling this on a modifier with no size
        /// initializers creates an empty collection. When oldElement is not in the collection,
        /// nothing is replaced.
        /// </summary>
        public override void ReplaceChild(LiteElement oldElement, LiteElement newElement)
        {
            if (LiteElementHelper.Contains(SizeInitializers, oldElement))
            {
                LiteElementHelper.Replace(SizeInitializers, oldElement, newElement);
            }
        }

        /// <summary>
        /// Each size expression is visited through LiteModelUtils.VisitNodeList. Without a
        /// collection, nothing is visited.
        /// </summary>
        protected override void Accept(IElementVisitor visitor)
        {
            if (_SizeInitializers != null)
            {
                LiteModelUtils.VisitNodeList(_SizeInitializers, visitor);
            }
        }

        /// <summary>
        /// This is a lazy iterator, so the null check runs only when the sequence is enumerated.
        /// The size expressions are yielded in collection order.
        /// </summary>
        protected override IEnumerable<IElement> GetAllChildren()
        {
            if (_SizeInitializers != null)
            {
                foreach (IElement element in _SizeInitializers)
                {
                    yield return element;
                }
            }
        }

        public override LanguageElementType ElementType { get { return LanguageElementType.ArrayInitializerExpression; } }
        public override int ImageIndex { get { return 58; } }
    }
}
