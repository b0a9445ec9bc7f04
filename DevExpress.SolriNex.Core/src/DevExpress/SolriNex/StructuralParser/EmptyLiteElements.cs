/*
 * A stateless factory of empty child collections for lite nodes. Every property builds a brand-new
 * instance of the matching collection type on each get, and the class holds no fields. Nothing is
 * cached or shared between reads, and the properties can be read in any order.
 */
using System;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// The empty collections lite nodes hand out when they have no children of a kind. Each read
	/// gives a new collection, so a caller that adds to one changes no other node.
	/// </summary>
	internal static class EmptyLiteElements
	{
		public static IAttributeElementCollection EmptyIAttributeElementCollection { get { return new LiteAttributeElementCollection(); } }
		public static ICaseStatementCollection EmptyICaseStatementCollection { get { return new LiteCaseStatementCollection(); } }
		/// <summary>
		/// Unlike its neighbours, this returns an EmptyIElementCollection rather than a Lite
		/// collection type.
		/// </summary>
		public static IElementCollection EmptyIElementCollection { get { return new EmptyIElementCollection(); } }
		public static IExpressionCollection EmptyIExpressionCollection { get { return new LiteExpressionCollection(); } }
		public static IHtmlAttributeCollection EmptyIHtmlAttributeCollection { get { return new LiteHtmlAttributeCollection(); } }
		public static IMemberElementCollection EmptyIMemberElementCollection { get { return new LiteMemberElementCollection(); } }
		public static INamespaceElementCollection EmptyINamespaceElementCollection { get { return new LiteNamespaceElementCollection(); } }
		public static IParameterElementCollection EmptyIParameterElementCollection { get { return new LiteParameterElementCollection(); } }
		public static IProjectElementCollection EmptyIProjectElementCollection { get { return new LiteProjectElementCollection(); } }
		public static ISourceFileCollection EmptyISourceFileCollection { get { return new LiteSourceFileCollection(); } }
		public static ITypeElementCollection EmptyITypeElementCollection { get { return new LiteTypeElementCollection(); } }
		public static ITypeParameterCollection EmptyITypeParameterCollection { get { return new LiteTypeParameterCollection(); } }
		public static ITypeParameterConstraintCollection EmptyITypeParameterConstraintCollection { get { return new LiteTypeParameterConstraintCollection(); } }
		public static ITypeReferenceExpressionCollection EmptyITypeReferenceExpressionCollection { get { return new LiteTypeReferenceExpressionCollection(); } }
		public static IXmlAttributeDeclarationCollection EmptyIXmlAttributeDeclarationCollection { get { return new LiteXmlAttributeDeclarationCollection(); } }
		public static IXmlContentParticleCollection EmptyIXmlContentParticleCollection { get { return new LiteXmlContentParticleCollection(); } }
		/// <summary>
		/// This property is typed as the concrete LiteVariableDeclarationStatementCollection, not
		/// an interface, so callers get that class's full surface.
		/// </summary>
		public static LiteVariableDeclarationStatementCollection EmptyIVariableDeclarationStatementCollection { get { return new LiteVariableDeclarationStatementCollection(); } }
		/// <summary>
		/// Text ranges come back as a plain TextRangeCollection, not a Lite variant.
		/// </summary>
		public static ITextRangeCollection EmptyTextRangeCollection { get { return new TextRangeCollection(); } }
	}
}
