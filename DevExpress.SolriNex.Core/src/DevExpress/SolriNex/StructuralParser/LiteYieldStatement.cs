/*
 * Abstract yield statement, classed as a flow-break statement, adding no members.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteYieldStatement : LiteFlowBreakStatement, IYieldStatement
    {
    }
}
