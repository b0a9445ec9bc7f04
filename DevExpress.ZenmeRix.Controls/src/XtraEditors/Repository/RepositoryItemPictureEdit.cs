/*
 * Holds the settings of a picture editor and turns an edit value into an image for printing. The
 * size mode, alignment, menu flag and custom height setters notify through OnPropertiesChanged
 * only when the value really changes. When printing, GetBrick turns the value into an Image and
 * prepares a view info, then GetBrickImage draws it into a bitmap that is cached under a key of
 * size, value and display settings. Assign copies the settings inside a BeginUpdate/EndUpdate pair
 * and then carries over the ImageChanged handlers.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;

using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Registrator;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Internal;
using DevExpress.ZenmeRix.Controls.XtraEditors.Design;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.Utils.Serializing;
using DevExpress.ZenmeRix.Controls.XtraPrinting;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository { 
	/// <summary>
	/// RepositoryItemPictureEdit constructed item is used for the PictureEdit editor customization
	/// </summary>
	public class RepositoryItemPictureEdit : RepositoryItem {
		/// <summary>
		/// Negative values are never stored, because the setter clamps them to 0.
		/// </summary>
		int customHeight;
		bool showMenu;
		PictureStoreMode pictureStoreMode;
		PictureSizeMode sizeMode;
		ContentAlignment pictureAlignment;
		/// <summary>
		/// These defaults match the DefaultValue attributes on the properties, so the designer
		/// treats a new item as unchanged.
		/// </summary>
		public RepositoryItemPictureEdit() {
			pictureAlignment = ContentAlignment.MiddleCenter;
			customHeight = 0;
			pictureStoreMode = PictureStoreMode.Default;
			showMenu = true;
			sizeMode = PictureSizeMode.Clip;
			// Sets the base field directly, so the AllowFocused setter and any notification it may
			// send are not run.
			this.fAllowFocused = true;
		}

		/// <summary>
		/// This member overrides RepositoryItem.AllowFocused.
		/// </summary>
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,AllowFocused"), DefaultValue(true), Category("Appearance")]
		public override bool AllowFocused { get { return base.AllowFocused; } set { base.AllowFocused = value; } }

		/// <summary>
		/// Gets or sets the value that specifies how the editor's PictureEdit.Image property should be stored in a database.
		/// </summary>
		[DefaultValue(PictureStoreMode.Default), Category("Data"), 
		DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,PictureStoreMode")]
		public PictureStoreMode PictureStoreMode { get { return pictureStoreMode; } set { pictureStoreMode = value; }}

		/// <summary>
		/// This member overrides RepositoryItem.EditorTypeName.
		/// </summary>
		[Browsable(false)]
		public override string EditorTypeName { get { return "PictureEdit";} }
		
		/// <summary>
		/// Gets or sets a constant editor's height, when the editor is not in auto height
		/// Default value is 0
		/// </summary>
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,CustomHeight"), DefaultValue(0), Category("Behavior")]
		public int CustomHeight { 
			get { return customHeight; } 
			set {
				// For example, -5 becomes 0, and if 0 is already stored the equality check below
				// returns without notifying.
				if(value < 0) value = 0;
				if(CustomHeight == value) return;
				customHeight = value; 
				OnPropertiesChanged();
			}
		}
		
		/// <summary>
		/// Gets or sets a value determining whether to show or hide the Pop-up Menu ( "Copy", "Paste", "Delete" ) when a user right-clicks this PictureEdit.
		/// Default value is true
		/// </summary>
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,ShowMenu"), Category("Behavior"), DefaultValue(true)]
		public bool ShowMenu { 
			get { return showMenu; } 
			set {
				if(ShowMenu == value) return;
				showMenu = value;
				OnPropertiesChanged();
			}
		}
		
		/// <summary>
		/// Gets a value indicating whether the editor's height is determined automatically
		/// Default value is false
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AutoHeight { get { return false;}}
		
		/// <summary>
		/// Gets or sets a value indicating how the edited image is displayed.
		/// </summary>
		[DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,SizeMode"), DefaultValue(PictureSizeMode.Clip), Category("Behavior")]
		public PictureSizeMode SizeMode { 
			get { return sizeMode; } 
			set {
				if(SizeMode == value) return;
				sizeMode = value;
				OnPropertiesChanged();
			}
		}

		/// <summary>
		/// Positions an image within a PictureEdit control.
		/// </summary>
		[DefaultValue(ContentAlignment.MiddleCenter), Category("Behavior"), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,PictureAlignment")]
		public ContentAlignment PictureAlignment { 
			get { return pictureAlignment; } 
			set {
				if(PictureAlignment == value) return;
				pictureAlignment = value;
				OnPropertiesChanged();
			}
		}
		/// <summary>
		/// Handlers are kept in the shared Events list under the static imageChanged key, not in a
		/// delegate field.
		/// </summary>
		[Category("Events"), DXDescription("DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemPictureEdit,ImageChanged")]
		public event EventHandler ImageChanged {
			add { Events.AddHandler(imageChanged, value); }
			remove { Events.RemoveHandler(imageChanged, value); }
		}
		
		/// <summary>
		/// Every edit value change also raises ImageChanged, after the base event has been raised.
		/// </summary>
		protected override void RaiseEditValueChangedCore(EventArgs e) {
			base.RaiseEditValueChangedCore (e);
			RaiseImageChanged(e);
		}
		
		/// <summary>
		/// One key object is shared by all instances; each instance's own Events list holds its
		/// handlers under it.
		/// </summary>
		static object imageChanged = new object();
		protected internal virtual void RaiseImageChanged(EventArgs e) {
			EventHandler handler = Events[imageChanged] as EventHandler;
			if(handler != null) handler(GetEventSender(), e);
		}

		/// <summary>
		/// Returns the item itself, so old code that reads item.Properties.X still compiles but
		/// gets a warning.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Obsolete("Please remove the 'Properties.' string from the call.")]
		public RepositoryItemPictureEdit Properties { get { return this; } }

		protected Image GetBrickImage(PictureEditViewInfo peVi, PrintCellHelperInfo info) {
			// The key holds everything that changes the rendered result, so equal cells in one
			// print session reuse one bitmap.
			MultiKey key = new MultiKey(
				peVi.Bounds.Size, 
				info.EditValue,
				AutoHeight, BorderStyle, Enabled, PictureAlignment, SizeMode, EditorTypeName);
			Image res = GetCachedPrintImage(key, info.PS);
			if(res != null) return res;
			Rectangle rect = peVi.Bounds;
			using(var cache = new BitmapGraphicsHelper(rect.Width, peVi.Bounds.Height)) {
				// Moves the view info to the bitmap's origin, because the bitmap covers only the
				// editor's area and not its place on the page.
				peVi.Bounds = new Rectangle(Point.Empty, cache.Bitmap.Size);
				peVi.CalcViewInfo(cache.Graphics);
				PictureEditPainter pePainter = new PictureEditPainter();
				pePainter.Draw(new ControlGraphicsInfoArgs(peVi, new GraphicsCache(cache.Graphics), new Rectangle(Point.Empty, cache.Bitmap.Size)));
				// The image that comes back from the cache call is what gets returned, not the
				// local bitmap.
				res = AddImageToPrintCache(key, cache.MemSafeBitmap, info.PS);
			}
			return res;
		}
		public override IVisualBrick GetBrick(PrintCellHelperInfo info) {
			IImageBrick res = CreateImageBrick(info);
			res.Sides = BorderSide.None;
			object val;
			// An Image is used as it is; any other value is turned into a byte array and decoded
			// back into an image.
			if(info.EditValue is Image) {
				val = info.EditValue;
			} else
				val = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ByteImageConverter.FromByteArray(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ByteImageConverter.ToByteArray(info.EditValue));
			// The result is cast with as and used without a null check, so it relies on
			// PreparePrintViewInfo returning a PictureEditViewInfo.
			PictureEditViewInfo peVi = PreparePrintViewInfo(info) as PictureEditViewInfo;
			peVi.Image = (Image)val;
			res.Image = GetBrickImage(peVi, info);
			ApplyPrintVHLinesSettings(res, info);
			return res;
		}
		public override void Assign(RepositoryItem item) {
			RepositoryItemPictureEdit source = item as RepositoryItemPictureEdit;
			// Between BeginUpdate and EndUpdate the fields are written directly, so the
			// per-property change notifications do not run.
			BeginUpdate();
			try {
				base.Assign(item);
				// For a source of another type only the base settings are copied; the return still
				// passes through finally, so EndUpdate runs.
				if(source == null) return;
				pictureStoreMode = source.pictureStoreMode;
				customHeight = source.CustomHeight;
				pictureAlignment = source.PictureAlignment;
				showMenu = source.ShowMenu;
				sizeMode = source.SizeMode;
			}
			finally {
				EndUpdate();
			}
			// Only reached when the source is a RepositoryItemPictureEdit, and it adds the
			// source's ImageChanged handlers to this item's own.
			Events.AddHandler(imageChanged, source.Events[imageChanged]);
		}
	}
	
}
