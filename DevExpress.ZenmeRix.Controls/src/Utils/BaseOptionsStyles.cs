using System;

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// Provides data for the <see cref="ViewStyleHashtable.CreateViewStyle"/> event.
	/// </summary>
	public class CreateViewStyleEventArgs : EventArgs {
		private string styleName;
		private string creatorName;
		private ViewStyle style;
		/// <summary>
		/// Creates an instance of the CreateViewStyleEventArgs class with the given fields.
		/// </summary>
		/// <param name="styleName"><see cref="ViewStyle"/> name.</param>
		/// <param name="creatorName">The name of the object, which created the style.</param>
		public CreateViewStyleEventArgs(string styleName, string creatorName) {
			this.styleName = styleName;
			this.creatorName = creatorName;
			// Style starts null; a handler assigns the created style through the setter.
			this.style = null;
		}
		/// <summary>
		/// Gets the name of the style the object will be associated with.
		/// </summary>
		public string StyleName { get { return styleName; } }
		/// <summary>
		/// Gets the name of the object, which created the style.
		/// </summary>
		public string CreatorName { get { return creatorName; } }
		/// <summary>
		/// Gets the created style.
		/// </summary>
		public ViewStyle Style { get { return style; } set { style = value; } }
	}

	/// <summary>
	/// Provides information about the event, which checks if the style is needed to be serialized.
	/// </summary>
	public class CheckIsNeedSerializeStyleEventArgs : EventArgs {
		private ViewStyle style;
		public bool NeedSerialize;
		public CheckIsNeedSerializeStyleEventArgs(ViewStyle style) {
			// Serialization is assumed needed until a handler clears the flag.
			this.NeedSerialize = true;
			this.style = style;
		}
		public ViewStyle Style { get { return style; } }
	}
}
