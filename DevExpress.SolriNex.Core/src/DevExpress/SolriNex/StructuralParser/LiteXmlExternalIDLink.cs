/*
 * Models the system and public external-identifier links that a DTD declaration can carry. Both
 * are leaf nodes with no fields of their own: visiting and child replacement do nothing, and
 * cloning only copies base data. Only the public link derives from the shared abstract base. The
 * system link inherits LiteBaseXmlNode directly, so it is not an INewExternalIDLink through that
 * abstract class.
 */
using System;
using System.ComponentModel;

namespace DevExpress.SolriNex.StructuralParser
{
    [Serializable]
    abstract class LiteNewExternalIDLink : LiteBaseXmlNode, INewExternalIDLink
    {
        protected LiteNewExternalIDLink() : base() { }
	}

	[Serializable]
	class LiteNewExternalIDSystemLink : LiteBaseXmlNode, INewExternalIDSystemLink
	{
		public LiteNewExternalIDSystemLink() : base() { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNewExternalIDSystemLink newElement = new LiteNewExternalIDSystemLink();
			newElement.CloneDataFrom(this, options);
			return newElement;
		}

		/// <summary>
		/// Empty and not calling the base class, so a visitor sees nothing below this node.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
       {
           if (source == null)
               return;
           base.CloneDataFrom(source, options);

           if (!(source is LiteNewExternalIDSystemLink))
               return;
       }
        /// <summary>
        /// Ignores the request and does not defer to the base class, so the node's children cannot
        /// be replaced through this method.
        /// </summary>
        public override void ReplaceChild (LiteElement oldElement, LiteElement newElement)
		{
		}

		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.ExternalSystemID; }
		}
	}
	
	
	[Serializable]
	class LiteNewExternalPublicLink : LiteNewExternalIDLink, INewExternalPublicLink
	{
		public LiteNewExternalPublicLink() : base() { }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options)
		{
			LiteNewExternalPublicLink newElement = new LiteNewExternalPublicLink();
			newElement.CloneDataFrom(this, options);
			return newElement;
		}

		/// <summary>
		/// As with the system link, visiting stops here and produces no callbacks.
		/// </summary>
		protected override void Accept(IElementVisitor visitor)
		{
		}

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options)
		{
		    if (source == null)
		        return;
		    base.CloneDataFrom(source, options);

		    if (!(source is LiteNewExternalPublicLink))
                return;
		}

		/// <summary>
		/// Replacement requests are dropped rather than passed to the base class.
		/// </summary>
		public override void ReplaceChild (LiteElement oldElement, LiteElement newElement)
		{
		}

		public override XmlNodeType XmlNodeType
		{
			get { return XmlNodeType.ExternalPublicID; }
		}
	}
}
