/*
 * Represents an alias used as a namespace qualifier, stored through the element-reference base as
 * a name and a modified flag. A global variant passes a null name and reports IsGlobal as true,
 * while the ordinary alias reports false. Each class overrides Clone to create its own type before
 * copying data, so cloning a global alias does not turn it into a plain one.
 */
using System;
using System.ComponentModel;
namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    internal class LiteQualifiedAliasExpression : LiteElementReferenceExpression, IQualifiedAliasExpression
    {
        protected LiteQualifiedAliasExpression() { }  //restrict creation 
        /// <summary>
        /// Defaults the modified flag to false.
        /// </summary>
        public LiteQualifiedAliasExpression(string name) : this(name, false) { }
        public LiteQualifiedAliasExpression(string name, bool isModified) : base(name, isModified) { } //internal creation
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteQualifiedAliasExpression clonedElement = new LiteQualifiedAliasExpression();
            clonedElement.CloneDataFrom(this, options);
            return clonedElement;
        }
        public override LanguageElementType ElementType
        {
            get { return LanguageElementType.QualifiedAliasExpression; }
        }
        public virtual bool IsGlobal
        {
            get { return false; }
        }
    }
    [Serializable]
    internal class LiteGlobalQualifiedAliasExpression : LiteQualifiedAliasExpression //not represented by a single keyword
    {
        public LiteGlobalQualifiedAliasExpression() : this(false) { }
        /// <summary>
        /// The global form carries no name; IsGlobal is what marks it.
        /// </summary>
        public LiteGlobalQualifiedAliasExpression(bool isModified) : base(null, isModified) {}
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override LiteElement Clone(ElementCloneOptions options)
        {
            LiteGlobalQualifiedAliasExpression clonedElement = new LiteGlobalQualifiedAliasExpression();
            clonedElement.CloneDataFrom(this, options);
            return clonedElement;
        }
        public override bool IsGlobal
        {
            get { return true; }
        }
    }
}
