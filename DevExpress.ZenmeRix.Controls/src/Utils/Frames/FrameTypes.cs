using System;
using System.Collections;

namespace DevExpress.ZenmeRix.Controls.Utils.Frames {
	/// <summary>
	/// The texts a label-info control shows.
	/// </summary>
	public class LabelInfoTextCollection : CollectionBase {
		public int Add(string text) { return List.Add(text); }
		public string this[int index] { get { return (string)List[index]; } }
	}
	public class LabelInfoItemClickEventArgs : EventArgs {
		object item;
		public LabelInfoItemClickEventArgs(object item) { this.item = item; }
		public object Item { get { return item; } }
	}
	public class RefreshWizardEventArgs : EventArgs {
		string condition;
		public RefreshWizardEventArgs(string condition) { this.condition = condition; }
		public string Condition { get { return condition; } }
	}
	/// <summary>
	/// A designer frame hosted in an owner window.
	/// </summary>
	public interface IEmbeddedFrame { }
}
