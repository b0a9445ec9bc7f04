namespace DX_PlugInManager
{
	partial class LoadAssemblyToolWindow :	
		DevExpress.SolriNex.PlugInCore.ToolWindowPlugIn
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			OnDispose();

			if(disposing && (components != null))
				components.Dispose();
			
			base.Dispose (disposing);
		}		
		
		#region Component Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoadAssemblyToolWindow));
			this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.gridAssembly = new DevExpress.ZenmeRix.Controls.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView();
			this.gridColumnAssembly = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
			this.gridColumnLoadState = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
			this.gridColumnLoadDisable = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
			this.cmbLoadType = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
			this.chEditLoadDisable = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
			this.cmbLoadState = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
			this.cmbEvaluationStatus = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
			this.barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
			this.bar1 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
			this.brBtnLoad = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.brBtnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
			this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
			((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridAssembly)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbLoadType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chEditLoadDisable)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbLoadState)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbEvaluationStatus)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// gridAssembly
			// 
			this.gridAssembly.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridAssembly.EmbeddedNavigator.Name = "";
			this.gridAssembly.Location = new System.Drawing.Point(0, 24);
			this.gridAssembly.MainView = this.gridView1;
			this.gridAssembly.Name = "gridAssembly";
			this.gridAssembly.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.cmbLoadType,
            this.chEditLoadDisable,
            this.cmbLoadState,
            this.cmbEvaluationStatus});
			this.gridAssembly.Size = new System.Drawing.Size(281, 270);
			this.gridAssembly.TabIndex = 1;
			this.gridAssembly.ViewCollection.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
			this.gridAssembly.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.gridAssembly_MouseDoubleClick);
			// 
			// gridView1
			// 
			this.gridView1.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn[] {
            this.gridColumnAssembly,
            this.gridColumnLoadState,
            this.gridColumnLoadDisable});
			this.gridView1.GridControl = this.gridAssembly;
			this.gridView1.Name = "gridView1";
			this.gridView1.OptionsNavigation.UseTabKey = false;
			this.gridView1.OptionsView.ShowIndicator = false;
			this.gridView1.FocusedRowChanged += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
			this.gridView1.CustomDrawCell += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView1_CustomDrawCell);
			// 
			// gridColumnAssembly
			// 
			this.gridColumnAssembly.AppearanceCell.Options.UseTextOptions = true;
			this.gridColumnAssembly.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Near;
			this.gridColumnAssembly.Caption = "Assembly";
			this.gridColumnAssembly.FieldName = "Name";
			this.gridColumnAssembly.Name = "gridColumnAssembly";
			this.gridColumnAssembly.OptionsColumn.AllowEdit = false;
			this.gridColumnAssembly.Visible = true;
			this.gridColumnAssembly.VisibleIndex = 0;
			this.gridColumnAssembly.Width = 38;
			// 
			// gridColumnLoadState
			// 
			this.gridColumnLoadState.AppearanceCell.Options.UseTextOptions = true;
			this.gridColumnLoadState.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
			this.gridColumnLoadState.AppearanceCell.TextOptions.VAlignment = DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center;
			this.gridColumnLoadState.Caption = "Load State";
			this.gridColumnLoadState.FieldName = "State";
			this.gridColumnLoadState.ImageAlignment = System.Drawing.StringAlignment.Center;
			this.gridColumnLoadState.Name = "gridColumnLoadState";
			this.gridColumnLoadState.OptionsColumn.AllowEdit = false;
			this.gridColumnLoadState.Visible = true;
			this.gridColumnLoadState.VisibleIndex = 1;
			this.gridColumnLoadState.Width = 38;
			// 
			// gridColumnLoadDisable
			// 
			this.gridColumnLoadDisable.Caption = "Load Disable";
			this.gridColumnLoadDisable.FieldName = "LoadDisable";
			this.gridColumnLoadDisable.Name = "gridColumnLoadDisable";
			this.gridColumnLoadDisable.Width = 40;
			// 
			// cmbLoadType
			// 
			this.cmbLoadType.AutoHeight = false;
			this.cmbLoadType.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbLoadType.Name = "cmbLoadType";
			// 
			// chEditLoadDisable
			// 
			this.chEditLoadDisable.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
			this.chEditLoadDisable.AutoHeight = false;
			this.chEditLoadDisable.Name = "chEditLoadDisable";
			// 
			// cmbLoadState
			// 
			this.cmbLoadState.AutoHeight = false;
			this.cmbLoadState.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbLoadState.Name = "cmbLoadState";
			// 
			// cmbEvaluationStatus
			// 
			this.cmbEvaluationStatus.AutoHeight = false;
			this.cmbEvaluationStatus.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbEvaluationStatus.Name = "cmbEvaluationStatus";
			// 
			// barManager
			// 
			this.barManager.AllowCustomization = false;
			this.barManager.AllowMoveBarOnToolbar = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.bar1});
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.brBtnLoad,
            this.brBtnRefresh});
			this.barManager.MaxItemId = 4;
			// 
			// bar1
			// 
			this.bar1.BarName = "Custom 2";
			this.bar1.DockCol = 0;
			this.bar1.DockRow = 0;
			this.bar1.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
			this.bar1.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.brBtnRefresh),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.brBtnLoad)});
			this.bar1.OptionsBar.AllowRename = true;
			this.bar1.OptionsBar.DisableClose = true;
			this.bar1.OptionsBar.DisableCustomization = true;
			this.bar1.OptionsBar.DrawDragBorder = false;
			this.bar1.Text = "Custom 2";
			// 
			// brBtnLoad
			// 
			this.brBtnLoad.Caption = "Load Assembly";
			this.brBtnLoad.Glyph = ((System.Drawing.Image)(resources.GetObject("brBtnLoad.Glyph")));
			this.brBtnLoad.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("brBtnLoad.GlyphDisabled")));
			this.brBtnLoad.Hint = "Load Assembly";
			this.brBtnLoad.Id = 2;
			this.brBtnLoad.Name = "brBtnLoad";
			this.brBtnLoad.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.brBtnLoad_ItemClick);
			// 
			// brBtnRefresh
			// 
			this.brBtnRefresh.Caption = "Refresh";
			this.brBtnRefresh.Glyph = ((System.Drawing.Image)(resources.GetObject("brBtnRefresh.Glyph")));
			this.brBtnRefresh.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("brBtnRefresh.GlyphDisabled")));
			this.brBtnRefresh.Hint = "Refresh PlugIns Table";
			this.brBtnRefresh.Id = 3;
			this.brBtnRefresh.Name = "brBtnRefresh";
			this.brBtnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.brBtnRefresh_ItemClick);
			// 
			// LoadAssemblyToolWindow
			// 
			this.Controls.Add(this.gridAssembly);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Image = ((System.Drawing.Bitmap)(resources.GetObject("$this.Image")));
			this.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
			this.Name = "LoadAssemblyToolWindow";
			this.Size = new System.Drawing.Size(281, 294);
			this.WindowShow += new System.EventHandler(this.LoadAssemblyToolWindow_WindowShow);
			((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridAssembly)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbLoadType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chEditLoadDisable)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbLoadState)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmbEvaluationStatus)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);
		}
		
		#endregion
		private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
		private DevExpress.ZenmeRix.Controls.XtraGrid.GridControl gridAssembly;
		private DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView gridView1;
		private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnAssembly;
		private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLoadState;
		private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLoadDisable;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbLoadType;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit chEditLoadDisable;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbLoadState;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbEvaluationStatus;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem brBtnLoad;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem brBtnRefresh;
	}
}
