/*
 * Adapts the Visual Studio CommandBars object model, reached through EnvDTE, to the SolriNex menu
 * types, with MenuManager70 taking the CommandBars collection from the DTE. GetBar and GetControl
 * reuse a wrapper already registered under the COM object's InstanceId and create one only when
 * none is found, with CreateControl choosing the button, combo box, popup or plain wrapper from
 * the MsoControlType. Wrappers expose zero-based indexes and shift by one for the one-based COM
 * collections. Many COM failures are logged and turned into null, false or placeholder text, and
 * each editor idle event makes the manager call RemoveDeadObjects.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Diagnostics.Menus;
using DevExpress.SolriNex.Diagnostics;
using DevExpress.SolriNex.VSCore;
using DevExpress.SolriNex.Win32;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using EnvDTE;
using Log=DevExpress.SolriNex.Diagnostics.Menus.Log;
using MsoOLEMenuGroup=Microsoft.VisualStudio.CommandBars.MsoOLEMenuGroup;

namespace DevExpress.SolriNex.Menus
{
	/// <summary>
	/// Zero-based view over the CommandBars collection; every bar it returns goes through
	/// Manager.Menus.GetBar, so a COM bar that already has a registered wrapper is handed back as
	/// that wrapper.
	/// </summary>
	public class MenuBars70:MenuBars
	{
		/// <summary>
		/// Set once by the constructor, which rejects null; the CommandBars property still checks
		/// it and reports ObjectDisposedException when it is null.
		/// </summary>
		Microsoft.VisualStudio.CommandBars.CommandBars _CommandBars = null;
		internal MenuBars70(Microsoft.VisualStudio.CommandBars.CommandBars bars)
		{
			if (bars == null)
				throw new ArgumentNullException("bars");
			this._CommandBars = bars;
		}
		Microsoft.VisualStudio.CommandBars.CommandBars CommandBars
		{
			get
			{
				if (this._CommandBars == null)
					throw new ObjectDisposedException("CommandBars");
				return this._CommandBars;
			}
		}
		/// <summary>
		/// Depth-first search: the bar itself is tested first, then the sub-bar of each popup
		/// control is searched recursively, and the first match wins. Controls that are not popups
		/// are skipped, and null comes back when nothing in the subtree has the ID.
		/// </summary>
		Microsoft.VisualStudio.CommandBars.CommandBar SearchBarForID(Microsoft.VisualStudio.CommandBars.CommandBar bar, int id)
		{
			if (bar.Id == id)
				return bar;

			// The COM Controls collection is one-based, so the loop runs from 1 to Count
			// inclusive.
			for (int i = 1;i<=bar.Controls.Count;i++)
			{
				Microsoft.VisualStudio.CommandBars.CommandBarControl ctrl = bar.Controls[i];
				if (ctrl is Microsoft.VisualStudio.CommandBars.CommandBarPopup)
				{
					Microsoft.VisualStudio.CommandBars.CommandBar control = SearchBarForID(((Microsoft.VisualStudio.CommandBars.CommandBarPopup) ctrl).CommandBar, id);
					if (control != null)
						return control;
				}
			}
			return null;
		}
		/// <summary>
		/// Creates the bar through CommandBars.Add with the position converted by EnumConverter,
		/// the temporary flag left as Type.Missing and the menu-bar flag set to true. A COM failure
		/// is logged and yields null rather than an exception; only a null name throws.
		/// </summary>
		public override MenuBar Add(string name, BarPosition position)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			// The COM Add takes its arguments as objects, so each value is put into an object
			// variable first.
			object Name=name;
			object Temporary=Type.Missing;
			object Position=EnumConverter.ToMsoBarPosition(position);
			object MenuBar=true;
			Microsoft.VisualStudio.CommandBars.CommandBar bar = null;
			try
			{
				bar = CommandBars.Add(Name, Temporary, Position, MenuBar);
			}
			catch (Exception x)
			{
				Log.SendException("There was a problem creating a MenuBar with the name, " + name, x);
			}
			if (bar == null)
				return null;
			else
				return Manager.Menus.GetBar(bar);
		}
		/// <summary>
		/// Same as the overload above, except that the position is also left as Type.Missing.
		/// </summary>
		public override MenuBar Add(string name)
		{
			if (name == null)
				throw new ArgumentNullException("name");
			object Name=name;
			object Temporary=Type.Missing;
			object Position=Type.Missing;
			object MenuBar=true;
			Microsoft.VisualStudio.CommandBars.CommandBar bar = null;
			try
			{
				bar = CommandBars.Add(Name, Temporary, Position, MenuBar);
			}
			catch (Exception x)
			{
				Log.SendException("There was a problem creating a MenuBar with the name, " + name, x);
			}
			if (bar == null)
				return null;
			else
				return Manager.Menus.GetBar(bar);
		}
		/// <summary>
		/// Any exception from the name lookup counts as not found, so an unknown name gives false
		/// instead of throwing.
		/// </summary>
		public override bool Exists(string name)
		{
			Microsoft.VisualStudio.CommandBars.CommandBar bar;
			try
			{
				bar = ((Microsoft.VisualStudio.CommandBars._CommandBars)this.CommandBars)[name];
			}
			catch
			{
				bar = null;
			}
			return !(bar == null);
		}
		/// <summary>
		/// Walks the top-level bars from 1 to Count and searches each one, including nested popup
		/// bars, through SearchBarForID. The first bar with the ID is wrapped and returned;
		/// otherwise the result is null.
		/// </summary>
		public override MenuBar FindByID(int id)
		{
			for (int i = 1;i<=this.CommandBars.Count;i++)
			{
				Microsoft.VisualStudio.CommandBars.CommandBar bar = SearchBarForID(((Microsoft.VisualStudio.CommandBars._CommandBars)this.CommandBars)[i], id);
				if (bar != null)
					return Manager.Menus.GetBar(bar);
			}
			return null;
		}
		public override void ReleaseFocus()
		{
			( (Microsoft.VisualStudio.CommandBars._CommandBars)this.CommandBars).ReleaseFocus();
		}
		public override int Count
		{
			get {return ((Microsoft.VisualStudio.CommandBars._CommandBars)this.CommandBars).Count;}
		}
		/// <summary>
		/// Zero-based indexer: index 0 reads COM item 1. A failed lookup is logged and returns
		/// null.
		/// </summary>
		public override MenuBar this[int index]
		{
			get
			{
				index ++;
				Microsoft.VisualStudio.CommandBars.CommandBar bar;
				try
				{
					bar = ((Microsoft.VisualStudio.CommandBars._CommandBars)this.CommandBars)[index];
				}
				catch (Exception x)
				{
					// The logged index is the already-incremented one-based value; for example, a
					// request for 4 logs 5.
					Log.SendException(String.Format("There was a problem getting the CommandBar at index {0}", index), x);
					bar = null;
				}
				if (bar == null)
					return null;
				return Manager.Menus.GetBar(bar);
			}
		}
		/// <summary>
		/// Looks the bar up by name; unlike Exists, a failure is logged before null is returned.
		/// </summary>
		public override MenuBar this[string name]
		{
			get
			{
				Microsoft.VisualStudio.CommandBars.CommandBar bar;
				try
				{
					bar = ((Microsoft.VisualStudio.CommandBars._CommandBars)this.CommandBars)[name];
				}
				catch (Exception x)
				{
					Log.SendException(String.Format("There was a problem getting the CommandBar with the name, \"{0}\"", name), x);
					bar = null;
				}
				if (bar == null)
					return null;
				return Manager.Menus.GetBar(bar);
			}
		}
	}

	/// <summary>
	/// Wraps one CommandBarControl and forwards most properties straight to it. Index, CopyTo and
	/// MoveTo translate between the wrapper's zero-based positions and the one-based COM ones.
	/// </summary>
	public class MenuControl70:MenuControl
	{
		Microsoft.VisualStudio.CommandBars.CommandBarControl _Control = null;
		internal MenuControl70(Microsoft.VisualStudio.CommandBars.CommandBarControl control)
		{
			if (control == null)
				throw new ArgumentNullException("control");
			this._Control = control;
			// Runs after _Control is assigned, so anything Initialize reads through Control sees
			// the wrapped object.
			this.Initialize();
		}
		protected override void DeleteControl()
		{
			this.Control.Delete(false);
		}
		/// <summary>
		/// Probes the COM object by reading InstanceId; any exception is taken to mean the control
		/// no longer exists, and the result is false.
		/// </summary>
		protected override bool IsAlive
		{
			get
			{
				try
				{
					int check = this.Control.InstanceId;
					return true;
				}
				catch
				{
					return false;
				}
			}
		}
		internal Microsoft.VisualStudio.CommandBars.CommandBarControl Control
		{
			get
			{
				if (this._Control == null)
					throw new ObjectDisposedException("Control");
				return this._Control;
			}
		}
		/// <summary>
		/// Two wrappers are equal only when their runtime types match exactly and they hold the
		/// same COM reference, so a MenuButton70 never equals a plain MenuControl70.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;
			if (obj.GetType() != this.GetType())
				return false;
			return (this._Control == ((MenuControl70) obj)._Control);
		}
		/// <summary>
		/// Hashes on the COM InstanceId, read through Control, so it throws ObjectDisposedException
		/// if _Control is null.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Control.InstanceId;
		}
		public override string ToString()
		{
			return this.Control.Caption;
		}
		/// <summary>
		/// A null bar passes Type.Missing as the target; a non-null bar must be a MenuBar70 for the
		/// cast to succeed. A negative index also becomes Type.Missing, while 0 or more is shifted
		/// to one-based; for example, 2 becomes 3.
		/// </summary>
		public override void CopyTo(MenuBar bar, int index)
		{
			object Bar = (bar != null) ? ((MenuBar70) bar).Bar : System.Type.Missing;
			object Index = (index >= 0 ? index + 1 : System.Type.Missing);
			this.Control.Copy(Bar, Index);
		}
		public override void Execute ()
		{
			this.Control.Execute();
		}
		/// <summary>
		/// Uses the same bar and index translation as CopyTo before calling Move.
		/// </summary>
		public override void MoveTo(MenuBar bar, int index)
		{
			object Bar = (bar != null) ? ((MenuBar70) bar).Bar : System.Type.Missing;
			object Index = (index >= 0 ? index + 1 : System.Type.Missing);
			this.Control.Move(Bar, Index);
		}
		public override void Reset()
		{
			this.Control.Reset();
		}
		public override void SetFocus()
		{
			this.Control.SetFocus();
		}
		public override bool BeginGroup
		{
			get {return this.Control.BeginGroup;}
			set {this.Control.BeginGroup = value;}
		}
		public override bool BuiltIn
		{
			get {return this.Control.BuiltIn;}
		}
		/// <summary>
		/// Resolves the command in two steps: CommandInfo yields the group text and ID for this
		/// control, then Commands.Item looks the command up by that pair. A failure in either step
		/// is logged and gives null. Manager.Menus must be a MenuManager70 for the DTE cast.
		/// </summary>
		public override EnvDTE.Command Command
		{
			get
			{
				EnvDTE.Commands commands = ((MenuManager70) Manager.Menus).DTE.Commands;
				string text;
				int id;
				try
				{
					commands.CommandInfo(this.Control, out text, out id);
				}
				catch(Exception x)
				{
					Log.SendException("Could not retrieve command for MenuControl.", x);
					return null;
				}
				try
				{
					return commands.Item(text, id);
				}
				catch(Exception x)
				{
					Log.SendException(String.Format("Could not retrieve command for MenuControl (group = {0}, id = {1})", text, this.ID), x);
					return null;
				}
			}
		}
		public override string Caption
		{
			get {return this.Control.Caption;}
			set {this.Control.Caption = value;}
		}
		public override string DescriptionText
		{
			get {return this.Control.DescriptionText;}
			set {this.Control.DescriptionText = value;}
		}
		public override bool Enabled
		{
			get {return this.Control.Enabled;}
			set {this.Control.Enabled = value;}
		}
		public override int Height
		{
			get {return this.Control.Height;}
			set {this.Control.Height = value;}
		}
		public override int HelpContextID
		{
			get {return this.Control.HelpContextId;}
			set {this.Control.HelpContextId = value;}
		}
		public override string HelpFile
		{
			get {return this.Control.HelpFile;}
			set {this.Control.HelpFile = value;}
		}
		public override int ID
		{
			get {return this.Control.Id;}
		}
		/// <summary>
		/// Converts the one-based COM position to zero-based; for example, the first control
		/// reports 0.
		/// </summary>
		public override int Index
		{
			get {return this.Control.Index-1;}
		}
		public override bool IsPriorityDropped
		{
			get {return this.Control.IsPriorityDropped;}
		}
		public override ControlOLEUsage OLEUsage
		{
			get {return EnumConverter.ToControlOLEUsage(this.Control.OLEUsage);}
			set {this.Control.OLEUsage = EnumConverter.ToMsoControlOLEUsage(value);}
		}
		/// <summary>
		/// Reading returns a placeholder string when the COM property throws, and writing ignores a
		/// throwing setter, so no exception escapes this property.
		/// </summary>
		public override string OnAction
		{
			get
			{
				try
				{
					return this.Control.OnAction;
				}
				catch
				{
					return "<<property not supported>>";
				}
			}
			set
			{
				try
				{
					this.Control.OnAction = value;
				}
				catch
				{
				}
			}
		}
		public override string Parameter
		{
			get {return this.Control.Parameter;}
			set {this.Control.Parameter = value;}
		}
		/// <summary>
		/// Wraps the control's parent bar through GetBar, so an already-registered wrapper is
		/// reused.
		/// </summary>
		public override MenuBar Parent
		{
			get {return Manager.Menus.GetBar(this.Control.Parent);}
		}
		public override int Priority
		{
			get {return this.Control.Priority;}
			set {this.Control.Priority = value;}
		}
		public override string Tag
		{
			get {return this.Control.Tag;}
			set {this.Control.Tag = value;}
		}
		public override string TooltipText
		{
			get
			{
				return this.Control.TooltipText;
			}
			set
			{
				this.Control.TooltipText = value;
			}
		}
		public override ControlType Type
		{
			get {return EnumConverter.ToControlType(this.Control.Type);}
		}
		public override bool Visible
		{
			get {return this.Control.Visible;}
			set {this.Control.Visible = value;}
		}
		public override int Width
		{
			get {return this.Control.Width;}
			set {this.Control.Width = value;}
		}
	}

	public partial class MenuButton70:MenuControl70, IMenuButton
	{
		/// <summary>
		/// Subscribers of Click; the COM click handler returns early while this is null.
		/// </summary>
		MenuButtonClickEventHandler _Click;
		/// <summary>
		/// One args object reused for every click, created on first use by ClickArgs and cleared
		/// after each dispatch.
		/// </summary>
		MenuButtonClickEventArgs _ClickArgs;
		bool _ClickHooked;
		internal MenuButton70(Microsoft.VisualStudio.CommandBars.CommandBarButton button)
			:base(button)
		{
		}
		/// <summary>
		/// Ignores the event when there are no subscribers, the sender is null, or the sender's
		/// InstanceId differs from this button's, so only clicks on this button reach Click.
		/// Subscribers get the shared args filled by SetValues, and the CancelDefault value they
		/// leave is copied back to the COM ref parameter before the args are cleared.
		/// </summary>
		private void ehClick(Microsoft.VisualStudio.CommandBars.CommandBarButton Ctrl, ref bool CancelDefault)
		{
			if (this._Click == null)
				return;
			if (Ctrl == null)
				return;
			if (Ctrl.InstanceId != this.Control.InstanceId)
				return;
			MenuButtonClickEventArgs e = this.ClickArgs;
			e.SetValues(this);
			this._Click(this, e);
			CancelDefault = e.CancelDefault;
			e.ClearValues();
		}


		/// <summary>
		/// Converts a COM picture back to a Bitmap. Type 1 is read as a bitmap handle plus palette
		/// and cloned, type 3 is read as an icon handle and converted, and any other type gives
		/// null.
		/// </summary>
		private Bitmap GetBitmapFromIPictureDisp(stdole.Picture pic)
		{
			Bitmap bitmap = null;
			if (pic.Type == 1)
			{
				Bitmap temp = Bitmap.FromHbitmap(new IntPtr(pic.Handle), new IntPtr(pic.hPal));
				bitmap = temp.Clone() as Bitmap;
			}
			else if (pic.Type == 3)
			{
				Icon temp = Icon.FromHandle(new IntPtr(pic.Handle));
				bitmap = temp.ToBitmap();
			}
			return bitmap;
		}

		MenuButtonClickEventArgs ClickArgs
		{
			get
			{
				if (this._ClickArgs == null)
					this._ClickArgs = new MenuButtonClickEventArgs();
				return this._ClickArgs;
			}
		}

		protected override void CleanUp()
		{
			this.UnhookClickIfNeeded();
		}
		/// <summary>
		/// Unhooks the click handler before base.DeleteControl removes the COM control.
		/// </summary>
		protected override void DeleteControl()
		{
			this.UnhookClickIfNeeded();
			base.DeleteControl();
		}
		internal Microsoft.VisualStudio.CommandBars.CommandBarButton Button
		{
			get {return (Microsoft.VisualStudio.CommandBars.CommandBarButton) this.Control;}
		}
		public void CopyFace()
		{
			this.Button.CopyFace();
		}
		public void PasteFace()
		{
			this.Button.PasteFace();
		}
		/// <summary>
		/// Resetting is done by switching BuiltInFace back on rather than by clearing Picture.
		/// </summary>
		public void ResetFace()
		{
			this.Button.BuiltInFace = true;
		}
		/// <summary>
		/// The Bitmap is turned into a COM picture by NativeMethods.OleCreatePictureIndirect and
		/// assigned to Picture; a null argument throws before anything changes.
		/// </summary>
		public void SetFace(Bitmap bmp)
		{
			if (bmp == null)
				throw new ArgumentNullException("bmp");

			this.Button.Picture = NativeMethods.OleCreatePictureIndirect(bmp);
		}
		/// <summary>
		/// Sets the picture first and the mask second; a null value for either argument throws
		/// before the button is touched.
		/// </summary>
		public void SetFace(Bitmap bmp, Bitmap mask)
		{
			if (bmp == null)
				throw new ArgumentNullException("bmp");
			if (mask == null)
				throw new ArgumentNullException("mask");

			this.Button.Picture = NativeMethods.OleCreatePictureIndirect(bmp);
			this.Button.Mask = NativeMethods.OleCreatePictureIndirect(mask);
		}
		public bool BuiltInFace
		{
			get {return this.Button.BuiltInFace;}
		}
		/// <summary>
		/// Reading converts the current COM picture back with GetBitmapFromIPictureDisp, so it is
		/// null for picture types other than 1 and 3. Writing works like SetFace(Bitmap).
		/// </summary>
		public Bitmap Face
		{
			get {return this.GetBitmapFromIPictureDisp(this.Button.Picture);}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				this.Button.Picture = NativeMethods.OleCreatePictureIndirect(value);
			}
		}
		public int FaceID
		{
			get {return this.Button.FaceId;}
			set {this.Button.FaceId = value;}
		}
		public ButtonHyperlinkType HyperlinkType
		{
			get {return EnumConverter.ToButtonHyperlinkType(this.Button.HyperlinkType);}
			set {this.Button.HyperlinkType = EnumConverter.ToMsoCommandBarButtonHyperlinkType(value);}
		}
		public Bitmap Mask
		{
			get {return this.GetBitmapFromIPictureDisp(this.Button.Mask);}
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");

				this.Button.Mask = NativeMethods.OleCreatePictureIndirect(value);
			}
		}
		public string ShortcutText
		{
			get {return this.Button.ShortcutText;}
			set {this.Button.ShortcutText = value;}
		}
		public ButtonState State
		{
			get {return EnumConverter.ToButtonState(this.Button.State);}
			set {this.Button.State = EnumConverter.ToMsoButtonState(value);}
		}
		public ButtonStyle Style
		{
			get {return EnumConverter.ToButtonStyle(this.Button.Style);}
			set {this.Button.Style = EnumConverter.ToMsoButtonStyle(value);}
		}
		/// <summary>
		/// Both accessors update the delegate list first and then call the hook or unhook helper,
		/// so the helper sees the new subscriber state.
		/// </summary>
		public event MenuButtonClickEventHandler Click
		{
			add
			{
				this._Click += value;
				this.HookClickIfNeeded();
			}
			remove
			{
				this._Click -= value;
				this.UnhookClickIfNeeded();
			}
		}
	}

	public partial class MenuComboBox70:MenuControl70, IMenuComboBox
	{
		bool _ChangeHooked;
		/// <summary>
		/// Change subscribers; ehChange does nothing while this is null.
		/// </summary>
		MenuComboBoxEventHandler _Change;
		/// <summary>
		/// Single args object reused for every change notification, created on first use by
		/// ChangeArgs.
		/// </summary>
		MenuComboBoxEventArgs _ChangeArgs;
		internal MenuComboBox70(Microsoft.VisualStudio.CommandBars.CommandBarComboBox comboBox)
			:base(comboBox)
		{
		}
		/// <summary>
		/// Unlike the button's click handler, this makes no InstanceId check. Every change event it
		/// receives is passed to the Change subscribers with the shared args, which are cleared
		/// afterwards.
		/// </summary>
		private void ehChange(Microsoft.VisualStudio.CommandBars.CommandBarComboBox Ctrl)
		{
			if (this._Change != null)
			{
				MenuComboBoxEventArgs e = this.ChangeArgs;
				e.SetValues(this);
				this._Change(this, e);
				e.ClearValues();
			}
		}
		MenuComboBoxEventArgs ChangeArgs
		{
			get
			{
				if (this._ChangeArgs == null)
					this._ChangeArgs = new MenuComboBoxEventArgs();
				return this._ChangeArgs;
			}
		}

		/// <summary>
		/// Unhooks ehChange before the COM control is deleted.
		/// </summary>
		protected override void DeleteControl()
		{
			this.UnhookChangeIfNeeded();
			base.DeleteControl();
		}
		internal Microsoft.VisualStudio.CommandBars.CommandBarComboBox ComboBox
		{
			get {return (Microsoft.VisualStudio.CommandBars.CommandBarComboBox) this.Control;}
		}
		/// <summary>
		/// Takes a zero-based position and passes it one-based; for example, 0 inserts at COM
		/// position 1. A null text throws.
		/// </summary>
		public void AddItem(string text, int index)
		{
			if (text == null)
				throw new ArgumentNullException("text");
			index ++;
			this.ComboBox.AddItem(text, index);
		}
		/// <summary>
		/// Passes -1, which the increment in the other overload turns into 0.
		/// </summary>
		public void AddItem(string text)
		{
			this.AddItem(text, -1);
		}
		public void Clear()
		{
			this.ComboBox.Clear();
		}
		/// <summary>
		/// Shifts the zero-based index to one-based with no range check; for example, 2 removes COM
		/// item 3.
		/// </summary>
		public void RemoveItem(int index)
		{
			index ++;
			this.ComboBox.RemoveItem(index);
		}
		public int Count
		{
			get {return this.ComboBox.ListCount;}
		}
		/// <summary>
		/// The write is applied only to custom Combo or DropdownCombo controls; in any other case
		/// it is silently dropped.
		/// </summary>
		public int DropDownLines
		{
			get {return this.ComboBox.DropDownLines;}
			set
			{
				if (!this.BuiltIn)
					if (this.Type == ControlType.Combo || this.Type == ControlType.DropdownCombo)
						this.ComboBox.DropDownLines = value;
			}
		}
		/// <summary>
		/// Same guard as DropDownLines: the write reaches COM only for custom Combo or
		/// DropdownCombo controls and is dropped otherwise.
		/// </summary>
		public int DropDownWidth
		{
			get {return this.ComboBox.DropDownWidth;}
			set
			{
				if (!this.BuiltIn)
					if (this.Type == ControlType.Combo || this.Type == ControlType.DropdownCombo)
						this.ComboBox.DropDownWidth = value;
			}
		}
		public int HeaderCount
		{
			get {return this.ComboBox.ListHeaderCount;}
			set {this.ComboBox.ListHeaderCount = value;}
		}
		/// <summary>
		/// Maps the one-based COM ListIndex to zero-based, so ListIndex 0 reads as -1 and setting
		/// -1 writes 0.
		/// </summary>
		public int SelectedIndex
		{
			get {return this.ComboBox.ListIndex-1;}
			set {this.ComboBox.ListIndex = value+1;}
		}
		public ComboStyle Style
		{
			get {return EnumConverter.ToComboStyle(this.ComboBox.Style);}
			set {this.ComboBox.Style = EnumConverter.ToMsoComboStyle(value);}
		}
		/// <summary>
		/// A throwing COM getter yields a placeholder string instead of an exception; the setter
		/// has no such guard.
		/// </summary>
		public string Text
		{
			get
			{
				try
				{
					return this.ComboBox.Text;
				}
				catch
				{
					return "<<Problem retrieving property>>";
				}
			}
			set {this.ComboBox.Text = value;}
		}
		/// <summary>
		/// Checks the zero-based index against ListCount before shifting it. For example, with 3
		/// items the valid indexes are 0 to 2, and 2 reads List(3); any other index throws
		/// ArgumentOutOfRangeException with the valid range in the message.
		/// </summary>
		public string this[int index]
		{
			get
			{
				if ((index<0) || (index>=this.Count))
					throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", this.Count-1));
				index ++;
				return this.ComboBox.get_List(index);
			}
			set
			{
				if ((index<0) || (index>=this.Count))
					throw new ArgumentOutOfRangeException("index", index, String.Format("index is out of range. Valid values are 0 to {0}", this.Count-1));
				index ++;
				this.ComboBox.set_List(index, value);
			}
		}
		/// <summary>
		/// As with Click on buttons, the delegate list is updated first and the hook helper is
		/// called afterwards.
		/// </summary>
		public event MenuComboBoxEventHandler Change
		{
			add
			{
				this._Change += value;
				this.HookChangeIfNeeded();
			}
			remove
			{
				this._Change -= value;
				this.UnhookChangeIfNeeded();
			}
		}
	}

	/// <summary>
	/// Entry point for the CommandBars-based menus. It holds the DTE and its CommandBars
	/// collection, caches the MenuBars70 view, and is the factory that creates every wrapper in
	/// this file.
	/// </summary>
	public class MenuManager70:MenuManager
	{
		EnvDTE.AddIn _AddIn;
		EnvDTE.DTE _DTE;
		Microsoft.VisualStudio.CommandBars.CommandBars _CommandBars = null;
		MenuBars _Bars;
		/// <summary>
		/// Runs on every editor idle event and hands off to RemoveDeadObjects.
		/// </summary>
		private void ehEditorIdle(EditorIdleEventArgs ea)
		{
			this.RemoveDeadObjects();
		}
		/// <summary>
		/// Both arguments are required. The DTE is kept for Command lookups, and its CommandBars
		/// are cast once and stored for Bars and GetMenuBarFinder.
		/// </summary>
		protected override void Initialize(EnvDTE.AddIn addInInstance, EnvDTE.DTE applicationObject)
		{
			if (addInInstance == null)
				throw new ArgumentNullException("addInInstance");
			if (applicationObject == null)
				throw new ArgumentNullException("applicationObject");
			this._AddIn = addInInstance;
			this._DTE = applicationObject;
			this._CommandBars = (Microsoft.VisualStudio.CommandBars.CommandBars) applicationObject.CommandBars;
			EventNexus.EditorIdle += new EditorIdleEventHandler(this.ehEditorIdle);
		}
		/// <summary>
		/// Unhooks the idle handler before base.ShutDown runs and before the fields are nulled, so
		/// ehEditorIdle stops firing once teardown begins. Removing with a new delegate works
		/// because delegates with the same target and method compare equal.
		/// </summary>
		protected override void ShutDown()
		{
			EventNexus.EditorIdle -= new EditorIdleEventHandler(this.ehEditorIdle);
			base.ShutDown();
			this._CommandBars = null;
			this._Bars = null;
			this._DTE = null;
			this._AddIn = null;
		}

		internal Microsoft.VisualStudio.CommandBars.CommandBars CommandBars
		{
			get {return this._CommandBars;}
		}
		internal EnvDTE.DTE DTE
		{
			get {return this._DTE;}
		}

		/// <summary>
		/// Chooses the wrapper by COM control type: buttons get MenuButton70, dropdowns and combo
		/// boxes get MenuComboBox70, the five popup kinds get MenuPopup70, and any other type gets
		/// a plain MenuControl70. The object must be a CommandBarControl, otherwise
		/// ArgumentException is thrown; no registered wrapper is looked up here.
		/// </summary>
		public override IMenuControl CreateControl(object ctrl)
		{
			if (ctrl == null)
				throw new ArgumentNullException("ctrl");
			Microsoft.VisualStudio.CommandBars.CommandBarControl cb = ctrl as Microsoft.VisualStudio.CommandBars.CommandBarControl;
			if (cb == null)
				throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");
			switch (cb.Type)
			{
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButton:
					return new MenuButton70((Microsoft.VisualStudio.CommandBars.CommandBarButton) cb);
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlDropdown:
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlComboBox:
					return new MenuComboBox70((Microsoft.VisualStudio.CommandBars.CommandBarComboBox) cb);
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlPopup:
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlGraphicPopup:
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlButtonPopup:
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonPopup:
				case Microsoft.VisualStudio.CommandBars.MsoControlType.msoControlSplitButtonMRUPopup:
					return new MenuPopup70((Microsoft.VisualStudio.CommandBars.CommandBarPopup) cb);
			}
			return new MenuControl70(cb);
		}
		/// <summary>
		/// Converts the zero-based index to one-based, has the command add its control to the bar,
		/// and wraps the result through GetControl. The bar must be a MenuBar70.
		/// </summary>
		public override IMenuControl CreateControlForCommand(EnvDTE.Command command, MenuBar bar, int index)
		{
			index ++;
			return this.GetControl(command.AddControl(((MenuBar70) bar).Bar, index));
		}
		/// <summary>
		/// Returns the wrapper already registered for the bar's InstanceId when FindObject has one,
		/// otherwise a new MenuBar70. Anything that is not a CommandBar throws ArgumentException.
		/// </summary>
		public override MenuBar GetBar(object bar)
		{
			if (bar == null)
				throw new ArgumentNullException("bar");
			Microsoft.VisualStudio.CommandBars.CommandBar cb = bar as Microsoft.VisualStudio.CommandBars.CommandBar;
			if (cb == null)
				throw new ArgumentException("bar must implement Microsoft.VisualStudio.CommandBars.CommandBar", "bar");
			MenuBar result = this.FindObject(cb.InstanceId) as MenuBar;
			if (result == null)
				result = new MenuBar70(cb);
			return result;
		}
		/// <summary>
		/// Uses the same registered-wrapper-first lookup as GetBar, but falls back to
		/// CreateControl, so a new wrapper's type follows the control type.
		/// </summary>
		public override IMenuControl GetControl(object ctrl)
		{
			if (ctrl == null)
				throw new ArgumentNullException("ctrl");
			Microsoft.VisualStudio.CommandBars.CommandBarControl cb = ctrl as Microsoft.VisualStudio.CommandBars.CommandBarControl;
			if (cb == null)
				throw new ArgumentException("ctrl must implement Microsoft.VisualStudio.CommandBars.CommandBarControl", "ctrl");
			IMenuControl result = this.FindObject(cb.InstanceId) as MenuControl;
			if (result == null)
				result = this.CreateControl(cb);
			return result;
		}
		public override MenuBarFinder GetMenuBarFinder()
		{
			return new MenuBarFinder70(this.CommandBars);
		}
		/// <summary>
		/// Created on first read from the stored CommandBars. After ShutDown both fields are null,
		/// so a later read passes null to MenuBars70, whose constructor throws
		/// ArgumentNullException.
		/// </summary>
		public override MenuBars Bars
		{
			get
			{
				if (this._Bars == null)
					this._Bars = new MenuBars70(this._CommandBars);
				return this._Bars;
			}
		}
	}

	/// <summary>
	/// Popup control whose container members forward to the CommandBar that the popup opens,
	/// wrapped as a MenuBar through Bar.
	/// </summary>
	public class MenuPopup70:MenuControl70, IMenuPopup
	{
		internal MenuPopup70(Microsoft.VisualStudio.CommandBars.CommandBarPopup popup)
			:base(popup)
		{
		}
		/// <summary>
		/// Deletes the popup's own bar first, then the popup control itself through the base class.
		/// </summary>
		protected override void DeleteControl()
		{
			this.Bar.Delete();
			base.DeleteControl();
		}
		internal Microsoft.VisualStudio.CommandBars.CommandBarPopup Popup
		{
			get {return (Microsoft.VisualStudio.CommandBars.CommandBarPopup) this.Control;}
		}
		/// <summary>
		/// Returns null when the popup has no CommandBar; otherwise the bar is wrapped through
		/// GetBar, which reuses a registered wrapper when there is one.
		/// </summary>
		public MenuBar Bar
		{
			get
			{
				Microsoft.VisualStudio.CommandBars.CommandBar popup = this.Popup.CommandBar;
				if (popup == null)
					return null;
				else
					return Manager.Menus.GetBar(popup);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public OLEMenuGroup OLEMenuGroup
		{
			get {return EnumConverter.ToOLEMenuGroup(this.Popup.OLEMenuGroup);}
			set {this.Popup.OLEMenuGroup = EnumConverter.ToMsoOLEMenuGroup(value);}
		}

		#region System.Collections.IEnumerable Members
		/// <summary>
		/// This member and every member below forward unchanged to Bar, so they share its
		/// zero-based indexing and behaviour.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this.Bar.GetEnumerator();
		}
		#endregion

		#region IMenuContainer Members
		public IMenuControl Add(ControlType type)
		{
			return this.Bar.Add(type);
		}
		public IMenuButton AddButton()
		{
			return this.Bar.AddButton();
		}
		public IMenuComboBox AddComboBox()
		{
			return this.Bar.AddComboBox();
		}
		public IMenuControl AddDropdown()
		{
			return this.Bar.AddDropdown();
		}
		public IMenuControl AddEdit()
		{
			return this.Bar.AddEdit();
		}
		public IMenuPopup AddPopup()
		{
			return this.Bar.AddPopup();
		}
		public IMenuControl Find(ControlType type, string tag, bool recursive)
		{
			return this.Bar.Find(type, tag, recursive);
		}
		public IMenuControl Find(ControlType type, string tag)
		{
			return this.Bar.Find(type, tag);
		}
		public IMenuControl Find(ControlType type, bool recursive)
		{
			return this.Bar.Find(type, recursive);
		}
		public IMenuControl Find(ControlType type)
		{
			return this.Bar.Find(type);
		}
		public IMenuControl Find(string tag, bool recursive)
		{
			return this.Bar.Find(tag, recursive);
		}
		public IMenuControl Find(string tag)
		{
			return this.Bar.Find(tag);
		}
		public IMenuControl FindByCaption(ControlType type, string caption, bool recursive)
		{
			return this.Bar.FindByCaption(type, caption, recursive);
		}
		public IMenuControl FindByCaption(ControlType type, string caption)
		{
			return this.Bar.FindByCaption(type, caption);
		}
		public IMenuControl FindByCaption(string caption, bool recursive)
		{
			return this.Bar.FindByCaption(caption, recursive);
		}
		public IMenuControl FindByCaption(string caption)
		{
			return this.Bar.FindByCaption(caption);
		}
		public IMenuControl Insert(int index, ControlType type)
		{
			return this.Bar.Insert(index, type);
		}
		public void Remove(IMenuControl control)
		{
			this.Bar.Remove(control);
		}
		public void RemoveAt(int index)
		{
			this.Bar.RemoveAt(index);
		}
		public int Count
		{
			get {return this.Bar.Count;}
		}
		public bool IsEmpty
		{
			get {return this.Bar.IsEmpty;}
		}
		public IMenuControl this[int index]
		{
			get {return this.Bar[index];}
		}
		#endregion
	}
}
