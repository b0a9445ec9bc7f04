/*
 * Lists plug-in assemblies whose LoadAbility is Always, regular ones first and then system ones,
 * in a grid, and lets the user force-load the focused one if it is not loaded yet, from the
 * toolbar or by double-clicking. Showing the window fills the bound record list, focus changes
 * enable or disable the Load button, and a load calls ForcedAssemblyLoad and then
 * Options.ReloadAll. An OptionsChanged event rebuilds the list and keeps the scroll and focus
 * positions. Custom painting of the focused row stores its bounds, which the double-click handler
 * uses as a hit test. The OptionsChanged subscription is made in InitializePlugIn and removed when
 * the window is disposed.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using EnvDTE;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
using DevExpress.ZenmeRix.Controls.XtraGrid.Columns;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;

namespace DX_PlugInManager
{
	[	
		Title("Plug-in Manager"),
		Guid("b743ef26-76b4-4dcb-a24b-c5219fdf5107")    
	]
	public partial class LoadAssemblyToolWindow : ToolWindowPlugIn
	{
		/// <summary>
		/// Records bound to the grid; they are rebuilt in place by ReLoadCollection and searched by
		/// name in CollectionGetAssemblyByName.
		/// </summary>
		private GridIBindingListRecords collection;
        /// <summary>
        /// Bounds of the last focused-row cell painted by gridView1_CustomDrawCell;
        /// gridAssembly_MouseDoubleClick uses only its Y and Bottom.
        /// </summary>
        private Rectangle _FocusedRectangle;

        public LoadAssemblyToolWindow()
		{
			InitializeComponent();
		}

		public override void InitializePlugIn()
		{
			// The base plug-in initializes first, so EventNexus is ready before Initialize
			// subscribes to it.
			base.InitializePlugIn();
			Initialize();
		}

		private void Initialize()
		{
         collection = new GridIBindingListRecords();
         
         EventNexus.OptionsChanged += new DevExpress.SolriNex.Core.OptionsChangedEventHandler(EventNexus_OptionsChanged);
         
         gridAssembly.DataSource = collection;
         gridColumnAssembly.FieldName = "Name";
         gridColumnLoadState.FieldName = "State";
         // These repeat the field names set in the designer; they must match the properties of
         // GridIBindingListRecord.
         gridColumnLoadDisable.FieldName = "LoadDisable";
      }

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		/// <summary>
		/// clear and load
		/// </summary>
		private void ReLoadCollection()
		{
			gridView1.BeginUpdate();
			
         // The grid is detached while the list is cleared and refilled, and the finally block
         // reattaches it even if enumeration throws.
         gridAssembly.DataSource = null;
			
         collection.Clear();
			try
			{
				// PlugIns
            IPlugInAssemblyCollection pcoll = SolriNex.LoaderEngine.PlugIns;
            if (pcoll != null)
            {
               foreach (IPlugInAssembly assembly in pcoll)
               {
                  // Assemblies with any other LoadAbility are left out, so the grid never shows
                  // them.
                  if (assembly.LoadAbility != LoadAbilityType.Always)
                        continue;
                   collection.Add(new GridIBindingListRecord(assembly));
                  
               }
            }

				// SystemPlugIns
            IPlugInAssemblyCollection syscoll = SolriNex.LoaderEngine.SystemPlugIns;
            if (syscoll != null)
            {
               foreach (IPlugInAssembly assembly in syscoll)
               {
                  if (assembly.LoadAbility != LoadAbilityType.Always)
                        continue;
                   collection.Add(new GridIBindingListRecord(assembly));
               }
            }

			}
			finally
			{
				gridAssembly.DataSource = collection;
				gridView1.EndUpdate();
			}
			// Runs after EndUpdate so the focused row it reads belongs to the refreshed list.
			CheckButtonsStates();
		}


		/// <summary>
		/// Check states of controlesl which controls Load
		/// </summary>
		private void CheckButtonsStates()
		{
			IPlugInAssembly assembly = GetFocusedRowAssembly();

		    CheckButtonsStateFor(assembly);
		}

		private void CheckButtonsStateFor(IPlugInAssembly assembly)
		{
			// With no focused assembly, such as an empty grid, Load stays disabled.
			if (assembly == null)
				{
                    brBtnLoad.Enabled = false;
					return;
				}
              
               brBtnLoad.Enabled = !assembly.Loaded;
		}

		private void ReLoad()
		{
			// Row handles are saved and restored as positions, so if the list changed, focus lands
			// on whatever row now sits at the old position.
			int topRow = gridView1.TopRowIndex;
			int focusRow = gridView1.FocusedRowHandle;
			ReLoadCollection();
			gridView1.FocusedRowHandle = focusRow;
			gridView1.TopRowIndex = topRow;
		}

		/// <summary>
		/// Make LoadState as Now
		/// </summary>
		private void LoadAssembly()
		{
            try
            {
                // The success path leaves the wait cursor on; EventNexus_OptionsChanged is where
                // it goes back to default, and the catch resets it only when loading or ReloadAll
                // throws.
                this.Cursor = Cursors.WaitCursor;
			IntLoadAssembly();
            SolriNex.Options.ReloadAll();
            }
            catch
            {
                this.Cursor = Cursors.Default;
                return;
            }
     }

		public void IntLoadAssembly()
		{
			IPlugInAssembly assembly = GetFocusedRowAssembly();
			if (assembly != null)
				SolriNex.LoaderEngine.ForcedAssemblyLoad(assembly);
		}

		/// <summary>
		/// Get Focused Row
		/// </summary>
		private IPlugInAssembly GetFocusedRowAssembly()
		{
			IPlugInAssembly assembly = null;
			try
			{
				// If there is no focused row value, ToString on null throws and the catch returns
				// null, so callers only need to check for null.
				string assemblyname = gridView1.GetFocusedRowCellValue("Name").ToString(); ;
				assembly = CollectionGetAssemblyByName(assemblyname);
			}
			catch (Exception)
			{
				return null;
			}
			return assembly;
		}

		/// <summary>
		/// Get assembly by name
		/// </summary>
		private IPlugInAssembly CollectionGetAssemblyByName(string assemblyname)
		{
			IPlugInAssembly assembly = null;
			// A null or empty name returns null without scanning.
			if (assemblyname == null | assemblyname == string.Empty)
				return assembly;

			for (int i = 0; i < collection.Count; i++)
			{
				// Linear scan in list order; if two records share a name, the first one wins.
				if (collection[i].Name == assemblyname)
				{
					assembly = collection[i].lPlugInAssembly;
					break;
				}
			}
			return assembly;
		}

        void EventNexus_OptionsChanged(DevExpress.SolriNex.Core.OptionsChangedEventArgs ea)
        {
            ReLoad();
            // Resets the wait cursor set by LoadAssembly once the reload is done.
            this.Cursor =Cursors.Default; 
        }

        #region Grid Events
        /// <summary>
        /// For highlight by color focus row
        /// </summary>
        private void gridView1_CustomDrawCell(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Only cells in the focused row get custom painting; the grid draws all other rows
            // itself.
            if (e.RowHandle != gridView1.FocusedRowHandle)
                return;

            Rectangle rect = e.Bounds;
            _FocusedRectangle = rect;

                Graphics gs = e.Graphics;
                gs.FillRectangle(SystemBrushes.Window, rect);
                // Alpha 80 out of 255 puts a light lavender tint over the window-colored
                // background.
                DrawOverlayTransparentRect(gs, Color.Lavender, rect);
                GridDrawText(e);
                gs.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Top, rect.Right, rect.Top);
                // Drawn at Bottom - 1 so the line stays inside the cell bounds.
                gs.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
           }
        

        /// <summary>
        /// Text drawing
        /// </summary>
        private void GridDrawText(DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e == null)
                return;
            // Returns before setting Handled, so the grid still draws the LoadDisable cell over
            // the painted background.
            if (e.Column == this.gridColumnLoadDisable)
                return;

            // Marks the cell as handled before the text checks, so a cell with empty text shows
            // only the tinted background.
            e.Handled = true;

            string text;
            Rectangle textRect;
            Font font;
            Brush textBrush;

            text = gridView1.GetRowCellValue(e.RowHandle, e.Column).ToString();
            Rectangle boundsRect = e.Bounds;
            textRect = new Rectangle(boundsRect.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);

            if (text == null || text == string.Empty)
                return;
            font = e.Appearance.GetFont();
            textBrush = SystemBrushes.WindowText;

            GridDrawSubText(e, text, font, textBrush, ref textRect);
        }

        private void GridDrawSubText(DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
        {
            // GridDrawText already skips empty text, so this check and the next only guard direct
            // calls.
            if (SolriNex.StrUtil.IsNullOrEmpty(text))
                return;
            if (e == null || font == null || brush == null)
                return;
            Graphics gf = e.Graphics;
            gf.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
        }

        private void DrawOverlayTransparentRect(Graphics g, Color color, Rectangle boundsRect)
        {
            if (g == null)
                return;
            // Color.FromArgb keeps the RGB of the given color and replaces only its alpha, so
            // Lavender becomes semi-transparent.
            using (Brush brush = new SolidBrush(Color.FromArgb(80, color)))
            {
                g.FillRectangle(brush, boundsRect);
            }
        }

        private void gridAssembly_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point pt = e.Location;
            // Ignores double-clicks above or below the last painted focused cell, so only clicks
            // in the focused row's band count.
            if (pt.Y < _FocusedRectangle.Y || e.Location.Y > _FocusedRectangle.Bottom)
                return;

            IPlugInAssembly assembly = GetFocusedRowAssembly();
            // Already loaded assemblies are skipped without asking, matching the disabled Load
            // button.
            if (assembly == null || assembly.Loaded)
                return;
            if (MessageBox.Show(this, "Load assembly? " + assembly.Name, this.Title, MessageBoxButtons.OKCancel) != DialogResult.OK)
                return;
            this.LoadAssembly();
        }
        #endregion

        private void OnDispose()
        {
            // Called from Dispose in the designer part; a new delegate for the same method and
            // target compares equal, so this removes the handler added in Initialize.
            EventNexus.OptionsChanged -= new DevExpress.SolriNex.Core.OptionsChangedEventHandler(EventNexus_OptionsChanged);
        }

        private void gridView1_FocusedRowChanged(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // Keeps the Load button in step with the newly focused assembly.
            CheckButtonsStates();
        }
			
		#region Control Events

        private void LoadAssemblyToolWindow_WindowShow(object sender, EventArgs e)
        {
            // The list is rebuilt each time the window is shown.
            ReLoadCollection();
        }

        private void brBtnRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            ReLoad();
        }

        private void brBtnLoad_ItemClick(object sender, ItemClickEventArgs e)
        {
            LoadAssembly();
        }
        #endregion
        #region ExposedMethods

public static Window ShowWindow()
{
    // The GUID comes from the Guid attribute on this class, which is how the tool window service
    // identifies this window.
    return SolriNex.ToolWindows.Show(typeof(LoadAssemblyToolWindow).GUID); // TW-Support
}

public static Window HideWindow()
{
    return SolriNex.ToolWindows.Hide(typeof(LoadAssemblyToolWindow).GUID); // TW-Support
}

#endregion ExposedMethods

	}
}
