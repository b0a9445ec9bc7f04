/*
 * Abstract base for statements that break control flow; it adds no members.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteFlowBreakStatement : LiteStatement, IFlowBreakStatement
    {
    }
}
