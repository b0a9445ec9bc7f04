/*
 * Border settings owned by a style, exposed as eight side accessors, with Changing and Changed
 * events that can be batched. BeginUpdate and EndUpdate nest through a counter. While the counter
 * is above zero, only the first side change raises Changing, and Changed is held back until the
 * outermost EndUpdate. For example, Begin, Begin, two side edits, End, End raises one Changing and
 * then one Changed at the last End.
 */
#region Using Directives

using System;
using DevExpress.ZenmeRix.Controls.XtraRichTextEdit.Utils;

#endregion

namespace DevExpress.ZenmeRix.Controls.XtraRichTextEdit {
	public class BorderStyle : BordersCore {
		#region Fields
		StyleBase owner;
		EventHandler onChanging;
		EventHandler onChanged;
		/// <summary>
		/// Nesting depth of BeginUpdate calls; it is never decremented below zero.
		/// </summary>
		int suspendCount;
		/// <summary>
		/// Records whether any side changed during the current batch; it is reset only when the
		/// outermost BeginUpdate starts.
		/// </summary>
		bool changed;
		#endregion
		public BorderStyle(StyleBase owner) {
			if (owner == null)
				Exceptions.ThrowArgumentException("owner", owner);
			this.owner = owner;
			Init(owner.DocumentManager);
		}
		#region Properties
		public StyleBase Owner { get { return owner; } }
		#endregion
		#region Implementation CreateAccessors
		/// <summary>
		/// Index i becomes (BorderSide)i, so the slots follow the enum's numeric order. The count
		/// of 8 matches the eight sides that Create accepts.
		/// </summary>
		protected override BorderSideCoreFormattingAccessor[] CreateAccessors() {
			int count = 8;
			BorderSideCoreFormattingAccessor[] result = new BorderSideCoreFormattingAccessor[count];
			for (int i = 0; i < count; i++)
				result[i] = BorderSideFormattingStyleAccessor.Create(this, (BorderSide)i);
			return result;
		}
		#endregion
		#region Events

		public event EventHandler Changing { add { onChanging += value; } remove { onChanging -= value; } }
		public event EventHandler Changed { add { onChanged += value; } remove { onChanged -= value; } }
		/// <summary>
		/// When locked, the first change of the batch sets changed and raises Changing. Later
		/// changes in the same batch return early. When unlocked, every change raises Changing.
		/// </summary>
		internal void OnBorderSideChanging() {
			if (IsUpdateLocked)
				if (!changed) {
					changed = true;
				}
				else
					return;
			RaiseOnChanging();
		}
		internal void OnBorderSideChanged() {
			if (IsUpdateLocked)
				return;
			RaiseOnChanged();
		}
		void RaiseOnChanging() {
			if (onChanging != null)
				onChanging(this, EventArgs.Empty);
		}
		void RaiseOnChanged() {
			if (onChanged != null)
				onChanged(this, EventArgs.Empty);
		}
		public bool IsUpdateLocked { get { return suspendCount > 0; } }
		public void BeginUpdate() {
			if (!IsUpdateLocked)
				changed = false;
			suspendCount++;
		}
		/// <summary>
		/// An EndUpdate with no matching BeginUpdate does nothing. Changed fires only when the
		/// count returns to zero and something changed.
		/// </summary>
		public void EndUpdate() {
			if (IsUpdateLocked) {
				suspendCount--;
				if (!IsUpdateLocked && changed)
					RaiseOnChanged();
			}
		}
		#endregion
	}
}
