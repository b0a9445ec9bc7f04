using System;
using System.Collections;
using System.Drawing;
using DevExpress.Skins.Info;

namespace DevExpress.Skins {
	/// <summary>
	/// Makes the skins of one named skin, one per product, on first request.
	/// </summary>
	public class SkinCreator {
		string name;
		Hashtable skins = new Hashtable();
		public SkinCreator(string name) { this.name = name; }
		public string Name { get { return name; } }
		public Skin GetSkin(SkinProductId productId) {
			Skin skin = (Skin)skins[productId];
			if(skin == null) skins[productId] = skin = new Skin(this, productId);
			return skin;
		}
		/// <summary>
		/// The image of an element; null when this skin carries no image data for it.
		/// </summary>
		protected internal virtual Image LoadImage(SkinImage image) { return null; }
	}

	/// <summary>
	/// The elements of one product in one named skin. An element the skin data does not describe
	/// is made on first use with default colors and a blank image.
	/// </summary>
	public class Skin {
		SkinCreator creator;
		SkinProductId productId;
		Hashtable elements = new Hashtable();
		public Skin(SkinCreator creator, SkinProductId productId) {
			this.creator = creator;
			this.productId = productId;
		}
		public string Name { get { return creator.Name; } }
		public SkinProductId ProductId { get { return productId; } }
		public SkinCreator Creator { get { return creator; } }
		public SkinElement this[string elementName] {
			get {
				SkinElement element = (SkinElement)elements[elementName];
				if(element == null) elements[elementName] = element = new SkinElement(this, elementName);
				return element;
			}
		}
	}

	public class SkinElement {
		Skin owner;
		string name;
		SkinImage image;
		SkinColor color = new SkinColor();
		public SkinElement(Skin owner, string name) {
			this.owner = owner;
			this.name = name;
			this.image = new SkinImage(name);
		}
		public Skin Owner { get { return owner; } }
		public string ElementName { get { return name; } }
		public SkinColor Color { get { return color; } }
		public SkinImage Image { get { return image; } }
		public Image GetImage() {
			if(image.Image == null) image.Image = owner.Creator.LoadImage(image) ?? SkinImage.CreateBlank(image.ImageSize);
			return image.Image;
		}
	}

	public class SkinColor {
		Color foreColor = Color.Empty, backColor = Color.Empty;
		public Color ForeColor { get { return foreColor; } set { foreColor = value; } }
		public Color BackColor { get { return backColor; } set { backColor = value; } }
		public Color GetForeColor() { return foreColor.IsEmpty ? SystemColors.ControlText : foreColor; }
		public Color GetBackColor() { return backColor.IsEmpty ? SystemColors.Control : backColor; }
	}

	/// <summary>
	/// The registered skins by name. A provider naming no registered skin gets the default one.
	/// </summary>
	public class SkinManager {
		public const string DefaultSkinName = "Default";
		static SkinManager defaultManager = new SkinManager();
		Hashtable creators = new Hashtable(StringComparer.OrdinalIgnoreCase);
		public SkinManager() { RegisterSkin(new SkinCreator(DefaultSkinName)); }
		public static SkinManager Default { get { return defaultManager; } }
		public ICollection Skins { get { return creators.Values; } }
		public void RegisterSkin(SkinCreator creator) { creators[creator.Name] = creator; }
		public SkinCreator GetSkinCreator(string skinName) { return skinName == null ? null : (SkinCreator)creators[skinName]; }
		public Skin GetSkin(SkinProductId productId, ISkinProvider provider) {
			SkinCreator creator = GetSkinCreator(provider == null ? null : provider.SkinName) ?? GetSkinCreator(DefaultSkinName);
			return creator.GetSkin(productId);
		}
	}
}
