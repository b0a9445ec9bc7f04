/*
 * Models the choice and sequence content particles of an XML content model. A shared abstract base
 * owns an ordered, lazily created particle list. The two concrete classes add no fields and differ
 * only in the XmlNodeType they report, so cloning, visiting, enumeration and replacement all
 * happen in the base. Visiting, enumeration and cloning handle the inherited content particle data
 * before the list, while ReplaceChild searches the list first.
 */
namespace DevExpress.SolriNex.StructuralParser {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using DevExpress.SolriNex.Common;
	using System.Windows.Forms;
	using DevExpress.SolriNex.StructuralParser;
	using DevExpress.SolriNex.Diagnostics;

	#region LiteXmlSequencedContentParticle
	[Serializable]
	abstract class LiteXmlSequencedContentParticle : LiteXmlContentParticle, IXmlSequencedContentParticle {
		private LiteXmlContentParticleCollection _Particles;

		#region Ctors
		public LiteXmlSequencedContentParticle() {
		}
		#endregion

		#region Overrides
		protected override void Accept(IElementVisitor visitor) {
			base.Accept(visitor);
			if (_Particles != null)
			   LiteModelUtils.VisitNodeList(_Particles, visitor);
		}
		/// <summary>
		/// Non-iterator wrapper that lets the iterator below reach the base implementation, since
		/// C# flags base access inside an iterator body as unverifiable.
		/// </summary>
		IEnumerable<IElement> GetBaseAllChildren() {
			return base.GetAllChildren();
		}
		protected override IEnumerable<IElement> GetAllChildren() {
			foreach (IElement element in this.GetBaseAllChildren())
				yield return element;
			if (_Particles != null)
				foreach (IXmlContentParticle obj in _Particles)
					yield return obj;
		}
		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlSequencedContentParticle))
				return;
			LiteXmlSequencedContentParticle it = (LiteXmlSequencedContentParticle)source;
			if (it._Particles != null) {
				_Particles = it._Particles.DeepClone(options) as LiteXmlContentParticleCollection;
				SetParent(_Particles);
			}
		}
		#endregion
		#region IXmlSequencedContentParticle Members
		/// <summary>
		/// Clears and then appends. ParticlesList does not store the collection it creates, so when
		/// there are no particles yet the clear acts on a temporary instance and AddParticles
		/// creates the real list. A null collection leaves an existing list emptied.
		/// </summary>
		public void SetParticles(LiteElementCollection coll) {
			ParticlesList.Clear();
			AddParticles(coll);
		}
		/// <summary>
		/// A null collection is ignored. Otherwise the list is created if needed and the
		/// collection's elements are added through LiteElementHelper.AddElements.
		/// </summary>
		public void AddParticles(LiteElementCollection coll) {
			if (coll == null)
				return;
			if (_Particles == null)
				_Particles = new LiteXmlContentParticleCollection();
			LiteElementHelper.AddElements(this, _Particles, coll);
		}
		public void AddParticle(LiteXmlContentParticle element) {
			if (element == null)
				return;
			if (_Particles == null)
				_Particles = new LiteXmlContentParticleCollection();
			LiteElementHelper.AddElement(this, _Particles, element);
		}
		LiteXmlContentParticleCollection ParticlesList {
			get {
				if (_Particles == null)
					return new LiteXmlContentParticleCollection();
				return _Particles;
			}
		}
		/// <summary>
		/// Read-only view that returns the shared empty collection until a particle is added.
		/// </summary>
		public IXmlContentParticleCollection Particles {
			get {
				if (_Particles == null)
					return EmptyLiteElements.EmptyIXmlContentParticleCollection;
				return _Particles;
			}
		}
		#endregion
		#region LiteElement implementation
		/// <summary>
		/// Anything not in the particle list, including every element when no list exists, goes to
		/// the base content particle's ReplaceChild.
		/// </summary>
		public override void ReplaceChild(LiteElement oldElement, LiteElement newElement) {
			if (_Particles != null && LiteElementHelper.Contains(_Particles, oldElement))
				LiteElementHelper.Replace(_Particles, oldElement, newElement);
			else
				base.ReplaceChild(oldElement, newElement);
		}
		#endregion
	}
	#endregion
	#region LiteXmlChoiceContentParticle
	[Serializable]
	class LiteXmlChoiceContentParticle : LiteXmlSequencedContentParticle, IXmlChoiceContentParticle {
		#region Ctors
		public LiteXmlChoiceContentParticle() {
		}
		#endregion

		#region ILiteElement Members
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlChoiceContentParticle it = new LiteXmlChoiceContentParticle();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlChoiceContentParticle))
				return;
			LiteXmlChoiceContentParticle it = (LiteXmlChoiceContentParticle)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.CPChoice; } }
	}
	#endregion
	#region LiteXmlSequenceContentParticale
	[Serializable]
	class LiteXmlSequenceContentParticale : LiteXmlSequencedContentParticle, IXmlSequenceContentParticle {
		#region Ctors
		public LiteXmlSequenceContentParticale() {
		}
		#endregion

		#region ILiteElement Members
		[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
		public override LiteElement Clone(ElementCloneOptions options) {
			LiteXmlSequenceContentParticale it = new LiteXmlSequenceContentParticale();
			it.CloneDataFrom(this, options);
			return it;
		}
		#endregion

		protected override void CloneDataFrom(LiteElement source, ElementCloneOptions options) {
			if (source == null)
				return;
			base.CloneDataFrom(source, options);
			if (!(source is LiteXmlSequenceContentParticale))
				return;
			LiteXmlSequenceContentParticale it = (LiteXmlSequenceContentParticale)source;
		}
		public override XmlNodeType XmlNodeType { get { return XmlNodeType.CPSequence; } }
	}
	#endregion
}
