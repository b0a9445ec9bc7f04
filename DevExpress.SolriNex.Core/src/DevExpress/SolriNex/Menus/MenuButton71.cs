/*
 * Wraps an Office CommandBarButton, adding face image handling and a Click event on top of the
 * shared MenuControl71 behaviour. Picture and mask bitmaps are converted to OLE pictures on write
 * and back to Bitmap on read. Subscribing to Click triggers hooking of the underlying Office
 * event. The Office callback is filtered to this exact control before the library handlers run
 * with a reused args object.
 */
using System;
using System.Drawing;
using Microsoft.Office.Core;
using DevExpress.SolriNex.Win32;


namespace DevExpress.SolriNex.Menus
{
	public partial class MenuButton71 : MenuControl71, IMenuButton
	{
		#region Constructors
		internal MenuButton71(CommandBarButton button)
			: base(button)
		{
		}
		#endregion Constructors

		#region Event Handlers
		/// <summary>
		/// Returns early when no handler is attached or when the event came from a different
		/// control instance, so only this wrapper's own InstanceId raises Click. The args are
		/// filled before the handlers run and cleared afterwards. The handlers' CancelDefault is
		/// copied back to Office, which lets them suppress the built-in action.
		/// </summary>
		private void ehClick(CommandBarButton Ctrl, ref bool CancelDefault)
		{

			if (_Click == null)
				return;

			if (Ctrl == null)
				return;

			if (Ctrl.InstanceId != Control.InstanceId)
				return;

			MenuButtonClickEventArgs ea = ClickArgs;
			ea.SetValues(this);

			_Click(this, ea);

			CancelDefault = ea.CancelDefault;
			ea.ClearValues();
		}
		#endregion Event Handlers
		#region Private Methods
		/// <summary>
		/// A picture Type of 1 is read as a bitmap handle with its palette and cloned into a new
		/// Bitmap. A Type of 3 is read as an icon handle and drawn into a Bitmap. Any other type
		/// returns null.
		/// </summary>
		private Bitmap GetBitmapFromIPictureDisp(stdole.IPictureDisp pic)
		{
			Bitmap result = null;
			if (pic.Type == 1)
			{
				var bitmap = Image.FromHbitmap(new IntPtr(pic.Handle), new IntPtr(pic.hPal));
				result = bitmap.Clone() as Bitmap;
			}
			else if (pic.Type == 3)
			{
				var icon = System.Drawing.Icon.FromHandle(new IntPtr(pic.Handle));
				result = icon.ToBitmap();
			}
			return result;
		}
		#endregion Private Methods
		#region Private Attributes
		/// <summary>
		/// Lazily creates a single args instance that ehClick reuses for every click.
		/// </summary>
		private MenuButtonClickEventArgs ClickArgs
		{
			get
			{
				if (_ClickArgs == null)
					_ClickArgs = new MenuButtonClickEventArgs();
				return _ClickArgs;
			}
		}
		#endregion
		#region Protected Methods
		protected override void CleanUp()
		{
			UnhookClickIfNeeded();
		}

		/// <summary>
		/// Unhooks the Office click event before the base class deletes the control itself.
		/// </summary>
		protected override void DeleteControl()
		{
            UnhookClickIfNeeded();
			base.DeleteControl();
		}
		#endregion Protected Methods
		#region Other Public Members
		internal CommandBarButton Button { get { return (CommandBarButton)Control; } }
		public void CopyFace()
		{
			Button.CopyFace();
		}
		public void PasteFace()
		{
			Button.PasteFace();
		}
		public void ResetFace()
		{
			// Restores the built-in image by setting BuiltInFace back to true.
			Button.BuiltInFace = true;
		}
		public void SetFace(Bitmap bmp)
		{
			if (bmp == null)
				throw new ArgumentNullException("bmp");
			Button.Picture =
				NativeMethods.OleCreatePictureIndirect(bmp);
		}
		/// <summary>
		/// Both arguments are checked before either is written; the picture is then set first and
		/// the mask second.
		/// </summary>
		public void SetFace(Bitmap bmp, Bitmap mask)
		{
			if (bmp == null)
				throw new ArgumentNullException("bmp");
			if (mask == null)
				throw new ArgumentNullException("mask");
			Button.Picture =
				NativeMethods.OleCreatePictureIndirect(bmp);
			Button.Mask =
				NativeMethods.OleCreatePictureIndirect(mask);
		}

		public bool BuiltInFace
		{
			get { return Button.BuiltInFace; }
		}
		public Bitmap Face
		{
			get { return GetBitmapFromIPictureDisp(Button.Picture); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				Button.Picture =
					NativeMethods.OleCreatePictureIndirect(value);
			}
		}
		public int FaceID
		{
			get { return Button.FaceId; }
			set { Button.FaceId = value; }
		}
		public ButtonHyperlinkType HyperlinkType
		{
			get { return EnumConverter.ToButtonHyperlinkType(Button.HyperlinkType); }
			set { Button.HyperlinkType = EnumConverter.ToMsoCommandBarButtonHyperlinkType(value); }
		}
		public Bitmap Mask
		{
			get { return GetBitmapFromIPictureDisp(Button.Mask); }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				Button.Mask =
					NativeMethods.OleCreatePictureIndirect(value);
			}
		}
		public string ShortcutText
		{
			get { return Button.ShortcutText; }
			set { Button.ShortcutText = value; }
		}
		public ButtonState State
		{
			get { return EnumConverter.ToButtonState(Button.State); }
			set { Button.State = EnumConverter.ToMsoButtonState(value); }
		}
		public ButtonStyle Style
		{
			get { return EnumConverter.ToButtonStyle(Button.Style); }
			set { Button.Style = EnumConverter.ToMsoButtonStyle(value); }
		}
		#endregion
		#region Events
		/// <summary>
		/// Each accessor updates the delegate first and then calls the hook or unhook helper, so
		/// the helper sees the updated _Click.
		/// </summary>
		public event MenuButtonClickEventHandler Click
		{
			add
			{
				_Click += value;
				HookClickIfNeeded();
			}
			remove
			{
				_Click -= value;
				UnhookClickIfNeeded();
			}
		}
		#endregion
		#region Member Variables
		private MenuButtonClickEventHandler _Click;
		private MenuButtonClickEventArgs _ClickArgs;
		private bool _ClickHooked = false;
		#endregion Member Variables
	}
}
