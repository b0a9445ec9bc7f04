/*
 * An element reference that also records a single type character. The character is stored directly
 * by the constructor and by CloneDataFrom. The TypeCharacter setter goes through SetTypeChar
 * instead. Clone builds a bare instance and CloneDataFrom copies the base reference data first,
 * then the character.
 */
using System;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteTypedElementReferenceExpression : LiteElementReferenceExpression, ITypedElementReferenceExpression
    {
        /// <summary>
        /// Defaults to the char zero value when the protected constructor is used and nothing sets
        /// it later.
        /// </summary>
        private char _TypeCharacter;
        protected LiteTypedElementReferenceExpression()
            : base()
        {
        }
        public LiteTypedElementReferenceExpression(string name, bool isModified, char typeCharacter)
            : base(name, isModified)
        {
            _TypeCharacter = typeCharacter;
        }
        /// <summary>
        /// Shorthand that passes false for isModified.
        /// </summary>
        public LiteTypedElementReferenceExpression(string name, char typeCharacter)
            : this(name, false, typeCharacter)
        {
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteTypedElementReferenceExpression result = new LiteTypedElementReferenceExpression();
            result.CloneDataFrom(this, options);
            return result;
        }
        public char TypeCharacter
        {
            get
            {
                return _TypeCharacter;
            }
            set
            {
                SetTypeChar(value);
            }
        }
        /// <summary>
        /// Plain assignment; the property setter routes through here, so any added handling would
        /// apply to property writes too.
        /// </summary>
        public void SetTypeChar(char ch)
        {
            _TypeCharacter = ch;
        }

        protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
        {
            if (source == null)
                return;
            base.CloneDataFrom(source, options);
            // A source of another type still gets its base data copied, but the type character
            // stays as it was.
            if (!(source is LiteTypedElementReferenceExpression))
                return;
            LiteTypedElementReferenceExpression genericSource = (LiteTypedElementReferenceExpression)source;
            _TypeCharacter = genericSource._TypeCharacter;
        }

        public override LanguageElementType ElementType
        {
            get
            {
                return LanguageElementType.TypedElementReferenceExpression;
            }
        }
    }
}
