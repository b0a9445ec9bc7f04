/*
 * Abstract base for CSS parse elements that starts with an empty name, reports the generic Unknown
 * element type, and keeps its own name range, which is also copied when cloning from another CSS
 * element.
 */
namespace DevExpress.SolriNex.StructuralParser
{
    public abstract class BaseCssElement : LanguageElement
    {
        private SourceRange _NameRange = SourceRange.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCssElement"/> class.
        /// </summary>
        public BaseCssElement()
        {
            Name = string.Empty;
        }

        public override LanguageElementType ElementType
        {
            // The CSS-specific kind is reported by CssElementType instead.
            get { return LanguageElementType.Unknown; }
        }

        public override SourceRange NameRange
        {
            get { return _NameRange; }
            set { _NameRange = value; }
        }

        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;

            base.CloneDataFrom(source, options);

            // A source that is not a CSS element gets only the base copy, and this element's name
            // range is left unchanged.
            if (!(source is BaseCssElement))
                return;

            BaseCssElement src = (BaseCssElement)source;
            _NameRange = src._NameRange;
        }

        public abstract CssLanguageElementType CssElementType { get; }
    }
}
