//-------------------------------------------------------------
// Class: LiteTypeParameterConstraintElement
// Base class for all constraint elements.
//-------------------------------------------------------------
using System;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.StructuralParser
{
    /// <summary>
    /// Abstract common base for the constraint elements. It adds no members, so the concrete
    /// constraints supply their own Accept, GetAllChildren, ReplaceChild, CloneDataFrom and Clone.
    /// </summary>
    [Serializable]
    abstract class LiteTypeParameterConstraintElement : LiteSolidElement, ITypeParameterConstraint
    {
        /// <summary>
        /// Because the class is abstract, this public constructor runs only through derived
        /// constructors.
        /// </summary>
        public LiteTypeParameterConstraintElement():base()
        {
            
        }
    }
}
