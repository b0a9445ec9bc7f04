/*
 * Keeps a control's paint style and skin name and resolves which settings apply: a look-and-feel
 * that uses the default defers up its parent chain, ending at the shared Default instance. Every
 * setter that changes a value raises StyleChanged.
 */
using System;
using DevExpress.Skins;

namespace DevExpress.ZenmeRix.Controls.LookAndFeel {
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }
	/// <summary>
	/// The paint style and skin name of a control. Unless UseDefaultLookAndFeel is off, the active
	/// settings are the parent's (or Default's when there is no parent).
	/// </summary>
	public class UserLookAndFeel : ISkinProvider {
		static UserLookAndFeel defaultLookAndFeel = new UserLookAndFeel(null);
		object owner;
		UserLookAndFeel parentLookAndFeel;
		LookAndFeelStyle style = LookAndFeelStyle.Flat;
		string skinName = SkinManager.DefaultSkinName;
		bool useDefaultLookAndFeel = true;
		public event EventHandler StyleChanged;
		public UserLookAndFeel(object owner) { this.owner = owner; }
		public static UserLookAndFeel Default { get { return defaultLookAndFeel; } }
		public object Owner { get { return owner; } }
		public UserLookAndFeel ParentLookAndFeel {
			get { return parentLookAndFeel; }
			set { if(parentLookAndFeel == value) return; parentLookAndFeel = value; OnStyleChanged(); }
		}
		public bool UseDefaultLookAndFeel { get { return useDefaultLookAndFeel; } set { if(useDefaultLookAndFeel == value) return; useDefaultLookAndFeel = value; OnStyleChanged(); } }
		/// <summary>
		/// Setting Style or SkinName turns off UseDefaultLookAndFeel, so the instance's own
		/// settings take effect at once.
		/// </summary>
		public LookAndFeelStyle Style { get { return style; } set { if(style == value) return; style = value; useDefaultLookAndFeel = false; OnStyleChanged(); } }
		public string SkinName { get { return skinName; } set { if(skinName == value) return; skinName = value; useDefaultLookAndFeel = false; OnStyleChanged(); } }
		public UserLookAndFeel ActiveLookAndFeel {
			get {
				// Example: a child that uses the default under a parent set to Skin resolves to
				// the parent, so its ActiveStyle is Skin; Default always resolves to itself.
				if(!UseDefaultLookAndFeel || this == Default) return this;
				return (ParentLookAndFeel ?? Default).ActiveLookAndFeel;
			}
		}
		public LookAndFeelStyle ActiveStyle { get { return ActiveLookAndFeel.Style; } }
		public string ActiveSkinName { get { return ActiveLookAndFeel.SkinName; } }
		/// <summary>
		/// Skin consumers get the active skin name, not this instance's own.
		/// </summary>
		string ISkinProvider.SkinName { get { return ActiveSkinName; } }
		/// <summary>
		/// Copies style, skin name and the default flag but not owner or parent, and always raises
		/// StyleChanged.
		/// </summary>
		public void Assign(UserLookAndFeel source) {
			style = source.style;
			skinName = source.skinName;
			useDefaultLookAndFeel = source.useDefaultLookAndFeel;
			OnStyleChanged();
		}
		protected virtual void OnStyleChanged() { if(StyleChanged != null) StyleChanged(this, EventArgs.Empty); }
	}
	public interface ISupportLookAndFeel {
		UserLookAndFeel LookAndFeel { get; }
	}
}
