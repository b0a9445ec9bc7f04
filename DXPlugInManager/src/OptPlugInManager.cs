/*
 * Presents an options page, filed under "Core" as "Plug-in Manager", that lists the plug-in and
 * system plug-in assemblies of SolriNex.LoaderEngine in a grid, with a tree on the right showing
 * the demandable items of the focused assembly. The shared collection field is refilled by
 * ReLoadCollection when the page is prepared, on Refresh, after a delete attempt and whenever the
 * host raises OptionsChanged, and grid edits are saved back only when the dialog commits. Focusing
 * a grid row rebuilds the tree and sets the Load and Delete buttons. Focusing a tree node sets the
 * go-to button, whose click asks the host to open that feature's page. Both controls paint their
 * focused row or node themselves with a translucent lavender highlight. The constructor subscribes
 * to an event that Dispose removes again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace DX_PlugInManager
{
   /// <summary>
   /// Options page listing the loaded plug-in and system plug-in assemblies. It lets the user
   /// force-load an assembly, delete an unloaded one, and open the options page of a feature that
   /// an assembly provides.
   /// </summary>
   [UserLevel(UserLevel.PowerUser)]
    public class OptPlugInManager : OptionsPage 
    {
        /// <summary>
        /// Created once in the constructor and then cleared and refilled in place by
        /// ReLoadCollection. The grid, the name lookup in CollectionGetAssemblyByName and the save
        /// in CommitChanges therefore all work on this same instance.
        /// </summary>
        GridIBindingListRecords collection;

        /// <summary>
        /// Owns the bar manager and the image list, which InitializeComponent constructs with this
        /// container. Dispose releases them through it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panel1;
        private DevExpress.ZenmeRix.Controls.XtraGrid.GridControl gridAssembly;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbLoadType;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit chEditLoadDisable;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlProfile;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colCategory;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn colProfileItem;
        private System.Windows.Forms.Splitter splitter1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbLoadState;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager optBarManager;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnLoad;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem1;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnRefresh;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnGroup;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnAssembly;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLoadType;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLoadState;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLoadTime;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLoadDisable;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnGoToOptPage;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox cmbEvaluationStatus;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnEvaluationStatus;
        private DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn gridColumnLDAfterRestart;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barBtnUnInstallAssembly;
        private System.Windows.Forms.ImageList barBtnImageList;

        /// <summary>
        /// InitializeComponent must run first, because it creates gridAssembly and the columns that
        /// the following lines configure.
        /// </summary>
        public OptPlugInManager()
        {
         InitializeComponent();
         // This subscription is paired with the removal in Dispose. Any page that is never
         // disposed stays registered.
         EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);
         collection = new GridIBindingListRecords();
         // The grid is bound while the collection is still empty. Rows appear only once
         // PreparePage calls ReLoadCollection.
         gridAssembly.DataSource = collection;

         // The grid binds each column by this name to a property of the row records, so renaming a
         // record property means changing the matching string here and in InitializeComponent.
         gridColumnGroup.FieldName = "AssemblyType";
         gridColumnAssembly.FieldName= "Name";
         gridColumnLoadType.FieldName = "LoadType";
         gridColumnLoadState.FieldName = "State";
         gridColumnLoadTime.FieldName = "LoadTime";
         gridColumnLoadDisable.FieldName = "LoadDisable";
         gridColumnLDAfterRestart.FieldName = "LoadDisableAfterRestart";
         gridColumnEvaluationStatus.FieldName = "EvalStatus";
        }
   

      /// <summary>
      /// Adds nothing to the base initialization. The page's data is loaded in the PreparePage
      /// handler instead.
      /// </summary>
      protected override void Initialize()
        {
            base.Initialize();
        }

		/// <summary>
		/// The category and page name are static so that Storage can resolve them without an
		/// instance. The Category and PageName overrides return these same strings, which keeps the
		/// static and instance identities in step.
		/// </summary>
		public static string GetCategory()
        {
			 return "Core";
        }
        public static string GetPageName()
        {
			 return "Plug-in Manager";
        }
        /// <summary>
        /// Each read asks SolriNex.Options for the storage keyed by the two static names, so
        /// nothing is cached on this class.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return SolriNex.Options.GetStorage(GetCategory(), GetPageName()); }
        }
		public override string Category
		{
			get
			{
				return OptPlugInManager.GetCategory();
			}
		}

		public override string PageName
		{
			get
			{
				return OptPlugInManager.GetPageName();
			}
		}

        /// <summary>
        /// Lays out the page: the grid fills the panel, the profile tree docks to the right with
        /// the splitter between them, and the bar docks on top. Only the Load Type, Load Disable
        /// and Load Disable After Restart columns stay editable, because every other column sets
        /// AllowEdit to false. The tree is read-only. It also wires the focus, custom-draw, button
        /// and PreparePage/CommitChanges handlers, and BeginInit/EndInit bracket the setup so that
        /// each control applies its properties together.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptPlugInManager));
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.gridAssembly = new DevExpress.ZenmeRix.Controls.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid.GridView();
            this.gridColumnGroup = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.gridColumnAssembly = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.gridColumnLoadType = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.cmbLoadType = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.gridColumnLoadState = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.gridColumnLoadTime = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.gridColumnLoadDisable = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.gridColumnLDAfterRestart = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.gridColumnEvaluationStatus = new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn();
            this.chEditLoadDisable = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.cmbLoadState = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.cmbEvaluationStatus = new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox();
            this.tlProfile = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.colCategory = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.colProfileItem = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.optBarManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
            this.barBtnLoad = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barBtnRefresh = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barBtnGoToOptPage = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barBtnUnInstallAssembly = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barBtnImageList = new System.Windows.Forms.ImageList(this.components);
            this.barButtonItem1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridAssembly)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadType)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chEditLoadDisable)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadState)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEvaluationStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlProfile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.optBarManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.splitter1);
            this.panel1.Controls.Add(this.gridAssembly);
            this.panel1.Controls.Add(this.tlProfile);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 24);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(530, 456);
            this.panel1.TabIndex = 0;
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(324, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 456);
            this.splitter1.TabIndex = 8;
            this.splitter1.TabStop = false;
            // 
            // gridAssembly
            // 
            this.gridAssembly.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridAssembly.EmbeddedNavigator.Name = "";
            this.gridAssembly.Location = new System.Drawing.Point(0, 0);
            this.gridAssembly.MainView = this.gridView1;
            this.gridAssembly.Name = "gridAssembly";
            this.gridAssembly.RepositoryItems.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItem[] {
            this.cmbLoadType,
            this.chEditLoadDisable,
            this.cmbLoadState,
            this.cmbEvaluationStatus});
            this.gridAssembly.Size = new System.Drawing.Size(327, 456);
            this.gridAssembly.TabIndex = 0;
            this.gridAssembly.ViewCollection.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraGrid.Columns.GridColumn[] {
            this.gridColumnGroup,
            this.gridColumnAssembly,
            this.gridColumnLoadType,
            this.gridColumnLoadState,
            this.gridColumnLoadTime,
            this.gridColumnLoadDisable,
            this.gridColumnLDAfterRestart,
            this.gridColumnEvaluationStatus});
            this.gridView1.GridControl = this.gridAssembly;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsNavigation.UseTabKey = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.FocusedRowChanged += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridView1_FocusedRowChanged);
            this.gridView1.CustomDrawCell += new DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.gridView1_CustomDrawCell);
            // 
            // gridColumnGroup
            // 
            this.gridColumnGroup.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnGroup.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnGroup.Caption = "Group";
            this.gridColumnGroup.FieldName = "AssemblyType";
            this.gridColumnGroup.Name = "gridColumnGroup";
            this.gridColumnGroup.OptionsColumn.AllowEdit = false;
            this.gridColumnGroup.Visible = true;
            this.gridColumnGroup.VisibleIndex = 0;
            this.gridColumnGroup.Width = 38;
            // 
            // gridColumnAssembly
            // 
            this.gridColumnAssembly.Caption = "Assembly";
            this.gridColumnAssembly.FieldName = "Name";
            this.gridColumnAssembly.Name = "gridColumnAssembly";
            this.gridColumnAssembly.OptionsColumn.AllowEdit = false;
            this.gridColumnAssembly.Visible = true;
            this.gridColumnAssembly.VisibleIndex = 1;
            this.gridColumnAssembly.Width = 38;
            // 
            // gridColumnLoadType
            // 
            this.gridColumnLoadType.Caption = "Load Type";
            this.gridColumnLoadType.ColumnEdit = this.cmbLoadType;
            this.gridColumnLoadType.FieldName = "LoadType";
            this.gridColumnLoadType.Name = "gridColumnLoadType";
            this.gridColumnLoadType.Visible = true;
            this.gridColumnLoadType.VisibleIndex = 2;
            this.gridColumnLoadType.Width = 38;
            // 
            // cmbLoadType
            // 
            this.cmbLoadType.AutoHeight = false;
            this.cmbLoadType.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbLoadType.Name = "cmbLoadType";
            // 
            // gridColumnLoadState
            // 
            this.gridColumnLoadState.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnLoadState.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnLoadState.Caption = "Load State";
            this.gridColumnLoadState.FieldName = "State";
            this.gridColumnLoadState.Name = "gridColumnLoadState";
            this.gridColumnLoadState.OptionsColumn.AllowEdit = false;
            this.gridColumnLoadState.Visible = true;
            this.gridColumnLoadState.VisibleIndex = 3;
            this.gridColumnLoadState.Width = 38;
            // 
            // gridColumnLoadTime
            // 
            this.gridColumnLoadTime.Caption = "Load Time";
            this.gridColumnLoadTime.FieldName = "LoadTime";
            this.gridColumnLoadTime.GroupFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Numeric;
            this.gridColumnLoadTime.Name = "gridColumnLoadTime";
            this.gridColumnLoadTime.OptionsColumn.AllowEdit = false;
            this.gridColumnLoadTime.Visible = true;
            this.gridColumnLoadTime.VisibleIndex = 4;
            this.gridColumnLoadTime.Width = 38;
            // 
            // gridColumnLoadDisable
            // 
            this.gridColumnLoadDisable.Caption = "Load Disable";
            this.gridColumnLoadDisable.FieldName = "LoadDisable";
            this.gridColumnLoadDisable.Name = "gridColumnLoadDisable";
            this.gridColumnLoadDisable.Visible = true;
            this.gridColumnLoadDisable.VisibleIndex = 5;
            this.gridColumnLoadDisable.Width = 40;
            // 
            // gridColumnLDAfterRestart
            // 
            this.gridColumnLDAfterRestart.Caption = "Load Disable After Restart";
            this.gridColumnLDAfterRestart.FieldName = "LoadDisableAfterRestart";
            this.gridColumnLDAfterRestart.Name = "gridColumnLDAfterRestart";
            this.gridColumnLDAfterRestart.Visible = true;
            this.gridColumnLDAfterRestart.VisibleIndex = 6;
            this.gridColumnLDAfterRestart.Width = 44;
            // 
            // gridColumnEvaluationStatus
            // 
            this.gridColumnEvaluationStatus.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnEvaluationStatus.AppearanceCell.TextOptions.HAlignment = DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Center;
            this.gridColumnEvaluationStatus.Caption = "Evaluation Status";
            this.gridColumnEvaluationStatus.FieldName = "EvalStatus";
            this.gridColumnEvaluationStatus.Name = "gridColumnEvaluationStatus";
            this.gridColumnEvaluationStatus.OptionsColumn.AllowEdit = false;
            this.gridColumnEvaluationStatus.Visible = true;
            this.gridColumnEvaluationStatus.VisibleIndex = 7;
            this.gridColumnEvaluationStatus.Width = 36;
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
            // tlProfile
            // 
            this.tlProfile.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.colCategory,
            this.colProfileItem});
            this.tlProfile.Dock = System.Windows.Forms.DockStyle.Right;
            this.tlProfile.Location = new System.Drawing.Point(327, 0);
            this.tlProfile.Name = "tlProfile";
            this.tlProfile.OptionsBehavior.AutoChangeParent = false;
            this.tlProfile.OptionsBehavior.AutoSelectAllInEditor = false;
            this.tlProfile.OptionsBehavior.CloseEditorOnLostFocus = false;
            this.tlProfile.OptionsBehavior.Editable = false;
            this.tlProfile.OptionsBehavior.ExpandNodeOnDrag = false;
            this.tlProfile.OptionsBehavior.KeepSelectedOnClick = false;
            this.tlProfile.OptionsBehavior.MoveOnEdit = false;
            this.tlProfile.OptionsMenu.EnableColumnMenu = false;
            this.tlProfile.OptionsMenu.EnableFooterMenu = false;
            this.tlProfile.OptionsView.ShowIndicator = false;
            this.tlProfile.Size = new System.Drawing.Size(203, 456);
            this.tlProfile.TabIndex = 1;
            this.tlProfile.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlProfile_CustomDrawNodeCell);
            this.tlProfile.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlProfile_FocusedNodeChanged);
            // 
            // colCategory
            // 
            this.colCategory.Caption = "Category";
            this.colCategory.FieldName = "Category";
            this.colCategory.Name = "colCategory";
            this.colCategory.Visible = true;
            this.colCategory.VisibleIndex = 0;
            this.colCategory.Width = 32;
            // 
            // colProfileItem
            // 
            this.colProfileItem.Caption = "Item";
            this.colProfileItem.FieldName = "Item";
            this.colProfileItem.Name = "colProfileItem";
            this.colProfileItem.Visible = true;
            this.colProfileItem.VisibleIndex = 1;
            this.colProfileItem.Width = 65;
            // 
            // optBarManager
            // 
            this.optBarManager.AllowCustomization = false;
            this.optBarManager.AllowMoveBarOnToolbar = false;
            this.optBarManager.AllowQuickCustomization = false;
            this.optBarManager.AllowShowToolbarsPopup = false;
            this.optBarManager.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {
            this.bar1});
            this.optBarManager.DockControls.Add(this.barDockControlTop);
            this.optBarManager.DockControls.Add(this.barDockControlBottom);
            this.optBarManager.DockControls.Add(this.barDockControlLeft);
            this.optBarManager.DockControls.Add(this.barDockControlRight);
            this.optBarManager.Form = this;
            this.optBarManager.Images = this.barBtnImageList;
            this.optBarManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.barButtonItem1,
            this.barBtnLoad,
            this.barBtnRefresh,
            this.barBtnGoToOptPage,
            this.barBtnUnInstallAssembly});
            this.optBarManager.MaxItemId = 5;
            // 
            // bar1
            // 
            this.bar1.BarName = "Custom 2";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnLoad),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnRefresh),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnGoToOptPage),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.barBtnUnInstallAssembly)});
            this.bar1.OptionsBar.AllowQuickCustomization = false;
            this.bar1.OptionsBar.DrawDragBorder = false;
            this.bar1.Text = "btnBar";
            // 
            // barBtnLoad
            // 
            this.barBtnLoad.Caption = "Load Assembly";
            this.barBtnLoad.Glyph = ((System.Drawing.Image)(resources.GetObject("barBtnLoad.Glyph")));
            this.barBtnLoad.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("barBtnLoad.GlyphDisabled")));
            this.barBtnLoad.Hint = "Load assembly";
            this.barBtnLoad.Id = 1;
            this.barBtnLoad.Name = "barBtnLoad";
            this.barBtnLoad.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnLoad_ItemClick);
            // 
            // barBtnRefresh
            // 
            this.barBtnRefresh.Caption = "Refresh";
            this.barBtnRefresh.Glyph = ((System.Drawing.Image)(resources.GetObject("barBtnRefresh.Glyph")));
            this.barBtnRefresh.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("barBtnRefresh.GlyphDisabled")));
            this.barBtnRefresh.Hint = "Refresh PlugIns table";
            this.barBtnRefresh.Id = 2;
            this.barBtnRefresh.Name = "barBtnRefresh";
            this.barBtnRefresh.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnRefresh_ItemClick);
            // 
            // barBtnGoToOptPage
            // 
            this.barBtnGoToOptPage.Caption = "Go to OptionPage";
            this.barBtnGoToOptPage.Hint = "Go to option page";
            this.barBtnGoToOptPage.Id = 3;
            this.barBtnGoToOptPage.ImageIndex = 2;
            this.barBtnGoToOptPage.Name = "barBtnGoToOptPage";
            this.barBtnGoToOptPage.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnGoToOptPage_Click);
            // 
            // barBtnUnInstallAssembly
            // 
            this.barBtnUnInstallAssembly.Caption = "Delete";
            this.barBtnUnInstallAssembly.Glyph = ((System.Drawing.Image)(resources.GetObject("barBtnUnInstallAssembly.Glyph")));
            this.barBtnUnInstallAssembly.GlyphDisabled = ((System.Drawing.Image)(resources.GetObject("barBtnUnInstallAssembly.GlyphDisabled")));
            this.barBtnUnInstallAssembly.Hint = "Delete PlugIn assembly";
            this.barBtnUnInstallAssembly.Id = 4;
            this.barBtnUnInstallAssembly.Name = "barBtnUnInstallAssembly";
            this.barBtnUnInstallAssembly.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.barBtnUnInstallAssembly_ItemClick);
            // 
            // barBtnImageList
            // 
            this.barBtnImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("barBtnImageList.ImageStream")));
            this.barBtnImageList.TransparentColor = System.Drawing.Color.Transparent;
            this.barBtnImageList.Images.SetKeyName(0, "Untitled2.bmp");
            this.barBtnImageList.Images.SetKeyName(1, "ReferencesRefresh.png");
            this.barBtnImageList.Images.SetKeyName(2, "Untitled.bmp");
            // 
            // barButtonItem1
            // 
            this.barButtonItem1.Caption = "barButtonItem1";
            this.barButtonItem1.Id = 0;
            this.barButtonItem1.Name = "barButtonItem1";
            // 
            // OptPlugInManager
            // 
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Name = "OptPlugInManager";
            this.PreparePage += new OptionsPage.PreparePageEventHandler(this.OptPlugInManager_PreparePage);
            this.CommitChanges += new OptionsPage.CommitChangesEventHandler(this.OptPlugInManager_CommitChanges);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridAssembly)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadType)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chEditLoadDisable)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLoadState)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbEvaluationStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlProfile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.optBarManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Unsubscribes from the static event. Without this, the host's event would keep the
        /// disposed page alive and keep calling into it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A new delegate over the same method and target compares equal to the one added in
            // the constructor, so this removes that subscription.
            EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Fills the combo editors from the enum values each time the page is prepared.
        /// </summary>
        void OptPlugInManager_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            // Enum.GetValues returns an untyped Array, so its values are copied into an object[]
            // for AddRange. An enum with three values yields three combo items.
            Array LoadtypesSource = Enum.GetValues(typeof(PlugInLoadType));
            object[] p_src_array = new object[LoadtypesSource.Length];
            
            for (int i = 0; i < LoadtypesSource.Length; i++ )
            {
                p_src_array[i] = LoadtypesSource.GetValue(i);
            }
            // Cleared first because PreparePage can run many times, and without this each run
            // would append the enum values again.
            cmbLoadType.Items.Clear();
            cmbLoadType.Items.AddRange(p_src_array);

            // The evaluation-status combo is filled the same way as the load-type combo.
            Array EvaluationStatusSource = Enum.GetValues(typeof(EvaluationStatus));
            object[] p_src_array2 = new object[EvaluationStatusSource.Length];
            for (int i = 0; i < EvaluationStatusSource.Length; i++)
            {
                p_src_array2[i] = EvaluationStatusSource.GetValue(i);
            }
            cmbEvaluationStatus.Items.Clear();
            cmbEvaluationStatus.Items.AddRange(p_src_array2);

            // Runs last, after both combos are filled, so the rows are rebuilt from the loader
            // engine's current lists on every prepare.
            ReLoadCollection();
        }

        /// <summary>
        /// The data source is detached while the list is rebuilt, so the grid never sees a
        /// half-filled collection. The finally block reattaches it and ends the update even if
        /// enumeration throws. Entries whose file no longer exists on disk are skipped, so an
        /// assembly deleted from here drops out of the list.
        /// </summary>
        private void ReLoadCollection()
        {
            // Paired with EndUpdate in the finally block, so the view leaves update mode even when
            // enumeration throws.
            this.gridView1.BeginUpdate();
            this.gridAssembly.DataSource = null;
            
            collection.Clear();
            try
            {
                IPlugInAssemblyCollection pluginassemblycollection;
                // The first pass covers the ordinary plug-ins. A null collection skips the pass
                // and leaves only system plug-ins, if any.
                pluginassemblycollection = SolriNex.LoaderEngine.PlugIns;
                if (pluginassemblycollection != null)
                {
                    foreach (IPlugInAssembly pluginassembly in pluginassemblycollection)
                    {
                        if(System.IO.File.Exists(pluginassembly.FileName))
                        {
                            collection.Add(new GridIBindingListRecord(pluginassembly));
                        }
                    }
                }

                // System plug-ins follow the ordinary ones, so they are listed after them. A null
                // collection from either source is skipped without error.
                pluginassemblycollection = SolriNex.LoaderEngine.SystemPlugIns;
                if (pluginassemblycollection != null)
                {
                    foreach (IPlugInAssembly pluginassembly in pluginassemblycollection)
                    {
                        if (System.IO.File.Exists(pluginassembly.FileName))
                        {
                            collection.Add(new GridIBindingListRecord(pluginassembly));
                        }
                    }
                }
            }
            finally
            {
                this.gridAssembly.DataSource = collection;
                this.gridView1.EndUpdate();
            }
        }
   
        /// <summary>
        /// Runs for every options change in the host. It refreshes the grid and clears any wait
        /// cursor set by the load button.
        /// </summary>
        void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
                // Goes through ReLoad rather than ReLoadCollection, so the scroll position and
                // focused row survive a change made elsewhere in the host.
                ReLoad();
                // Clears the wait cursor set by barBtnLoad_ItemClick. It is reset on every options
                // change, whether or not a load was started here.
                this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Forces the focused row's assembly to load. With no focused row, or no record matching
        /// its name, it returns without calling the loader.
        /// </summary>
        public void IntLoadAssembly()
        {
            IPlugInAssembly asembly = GetFocusedRowAssembly();
            if (asembly != null)
                SolriNex.LoaderEngine.ForcedAssemblyLoad(asembly);
        }

        /// <summary>
        /// Looks up the focused row by its displayed Name rather than by row index. Any failure
        /// returns null, for example no focused row, which makes ToString throw on a null value. If
        /// two records share a name, the first match in the collection wins.
        /// </summary>
        IPlugInAssembly GetFocusedRowAssembly()
        {
            IPlugInAssembly assembly = null;

            try
            {
                // Reads the focused row's cell by the field name "Name", the same string bound to
                // gridColumnAssembly.
                string assemblyname = (gridView1.GetFocusedRowCellValue("Name")).ToString();
                assembly = CollectionGetAssemblyByName(assemblyname);
            }
            catch (Exception)
            {
                return null;
            }
            return assembly;
        }

        /// <summary>
        /// Scans the collection in list order and stops at the first record whose Name equals the
        /// argument. String == is ordinal and case-sensitive, so "Alpha" does not match "alpha". A
        /// null or empty name returns null without scanning.
        /// </summary>
        IPlugInAssembly CollectionGetAssemblyByName(string assemblyname)
        {
            IPlugInAssembly assembly = null;
            // The single bar is a non-short-circuit OR. This is harmless here because both
            // operands are plain comparisons with no side effects.
            if (assemblyname == null | assemblyname == String.Empty)
                return assembly;

            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Name == assemblyname)
                {
                    assembly = collection[i].lPlugInAssembly;
                    break;
                }
            }
            return assembly;
        }

        /// <summary>
        /// The wait cursor is reset here only when loading throws. On success, the reset is left to
        /// the OptionsChanged handler.
        /// </summary>
        private void barBtnLoad_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            // The wait cursor is set before the load, and ReloadAll runs after the load attempt
            // even when no row was focused and nothing was loaded.
            try
            {
                this.Cursor = Cursors.WaitCursor;
                IntLoadAssembly();
                SolriNex.Options.ReloadAll();
            }
            catch
            {
                // Any exception from the load or from ReloadAll ends here without a message. Only
                // the cursor is restored.
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Rebuilds the right-hand tree from the focused assembly. The tree is cleared first, so a
        /// row with no matching assembly leaves it empty. Only the demand types that have items get
        /// a header node.
        /// </summary>
        private void gridView1_FocusedRowChanged(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // The assembly is looked up by the focused row's Name, so this handler depends on
            // GetFocusedRowAssembly returning null on any failure instead of throwing.
            IPlugInAssembly assembly = GetFocusedRowAssembly();
            tlProfile.ClearNodes();
            if (assembly == null) 
                return;
            CheckButtonsStateFor(assembly);
            // The table is indexed by demand type. Each index yields the items of that type, and
            // an empty result adds no nodes.
            IDemandableItemTable demandableitems = assembly.DemandableItems;
            // BeginUnboundLoad and EndUnboundLoad bracket all appends. The finally block ends the
            // load and expands the tree even if reading the items throws.
            tlProfile.BeginUnboundLoad();
            try
            {
                // Enum.GetValues returns the values sorted by their underlying numbers, so the
                // groups appear in that numeric order.
                foreach (DemandType demandable in Enum.GetValues(typeof(DemandType)))
                {
                    TreeListNode nd = null;
                    // The first item of each demand type creates a header node whose name cell is
                    // empty. Every item of that type is then appended under that header. The empty
                    // name is what later tells a header apart from a real item when enabling the
                    // go-to button.
                    foreach (IDemandableItem demand in demandableitems[demandable])
                    {
                        if (nd == null)
                            nd = tlProfile.AppendNode(new object[] { demand.Type, String.Empty }, nd);
                        tlProfile.AppendNode(new object[] { demand.Type, demand.Name }, nd);
                    }
                }
            }
            finally
            {
                tlProfile.EndUnboundLoad();
                // Expands every group so that the item nodes are visible without clicking each
                // header.
                tlProfile.ExpandAll();
            }
        }

        private void barBtnGoToOptPage_Click(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            // The focused node is null when the tree is empty, for example after a row with no
            // matching assembly.
            TreeListNode node = tlProfile.FocusedNode;
            if (node == null)
                return;

            // Item values are stored as object arrays when nodes are appended. The category cell
            // therefore holds a boxed DemandType, and the name cell holds a string.
            if ((DemandType)node.GetValue(colCategory) == DemandType.Feature)
            {
                // A header node carries an empty name and returns here, so only an item node under
                // the Feature group can trigger a page change.
                string str = (string)node.GetValue(colProfileItem);
                if (str == null || str == String.Empty)
                    return;

                // Passes the item name exactly as stored in the tree, so the host receives the
                // demandable item's Name as the page to open.
                EventNexus.OnSetNewOptionPage(new SetNewOptionPageEventArgs(str));
            }
        }

        /// <summary>
        /// Every node cell is painted here, and the focused node gets the same highlight as the
        /// focused grid row.
        /// </summary>
        private void tlProfile_CustomDrawNodeCell(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventArgs e)
        {
            Rectangle rect = e.Bounds;
            Graphics g = e.Graphics;
              // Fills the cell with the window colour first, because setting Handled stops the
              // tree from painting its own background.
              g.FillRectangle(SystemBrushes.Window, rect);
            if (e.Node == tlProfile.FocusedNode)
            {
                DrawOverlayTransparentRect(g, Color.Lavender, rect); 
                // The bottom line is drawn at Bottom - 1 because Bottom is one past the last pixel
                // row. A cell with Top 20 and Height 18 has Bottom 38, so the lines fall on rows
                // 20 and 37.
                g.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Top, rect.Right, rect.Top);
                g.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
            }

            // Text is drawn after the overlay and the border lines, so it stays on top of both.
            DrawText(e);
            // Marks the cell as painted, so the tree skips its default drawing of this cell.
            e.Handled = true;
        }

        /// <summary>
        /// Returns the bounds the text would occupy in the given rectangle. Empty text gives a
        /// zero-size rectangle at the rectangle's origin, and a missing graphics, font or format
        /// gives RectangleF.Empty.
        /// </summary>
        RectangleF StringRectF(Graphics g, string text, Font font, Rectangle rect, StringFormat format)
        {
            if (g == null || font == null || format == null) return RectangleF.Empty;
            RectangleF NeededRect = new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            if (text == null || text == String.Empty)
            {
                NeededRect.Width = 0; NeededRect.Height = 0; 
                return NeededRect; 
            }
            // Works on a copy so that SetMeasurableCharacterRanges does not alter the caller's
            // format, which comes from the cell appearance.
            StringFormat computeSF = new StringFormat(format);
            // One range spanning the whole text yields exactly one region, which is the one read
            // below.
            computeSF.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
            Region[] regions = new Region[1];           
            regions = g.MeasureCharacterRanges(text, font, NeededRect, computeSF);            
            // The bounds come from laying the text out in NeededRect with the same format, so they
            // reflect any wrapping or trimming that the rectangle forces.
            return regions[0].GetBounds(g);
        }
  
         void DrawOverlayTransparentRect(Graphics g, Color color, Rectangle boundsRect)
        {
            // A null graphics draws nothing and returns.
            if (g == null) return;
            // An alpha of 80 out of 255 makes the fill about 31% opaque, so the window background
            // shows through.
            using (Brush gb = new SolidBrush(Color.FromArgb(80, color)))
            {
                g.FillRectangle(gb, boundsRect);
            }
        }

         /// <summary>
         /// Draws the text, then moves the rectangle right by the measured width rounded up.
         /// Consecutive calls can then lay text side by side. For example, text measuring 41.2
         /// pixels shifts X by 42 and shrinks Width by 42.
         /// </summary>
         void DrawSubText(CustomDrawNodeCellEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
         {
             if (SolriNex.StrUtil.IsNullOrEmpty(text)) 
                 return;
             if (e == null || font == null || brush == null) 
                 return;
             Graphics g = e.Graphics;
             // The text is drawn and then measured with the same string format, so the measured
             // width matches what was actually painted.
             g.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
             RectangleF rf = StringRectF(g, text, font, rect, e.Appearance.GetStringFormat());
             int delta = (int)Math.Ceiling(rf.Width);
             rect.X += delta;
             rect.Width -= delta; 
         }

        /// <summary>
        /// Draws only the value that belongs to the cell's own column, using the tree's font and
        /// the window text colour.
        /// </summary>
        void DrawText(CustomDrawNodeCellEventArgs e)
        {
            if (e == null) return;

            // Column 0 is colCategory and column 1 is colProfileItem, following the AddRange order
            // in InitializeComponent. The category cell is unboxed as a DemandType before its name
            // is taken.
            string s1 = ((DemandType)e.Node.GetValue(tlProfile.Columns[0])).ToString();
            string s2 = (string)e.Node.GetValue(tlProfile.Columns[1]);

            // Insets the text one pixel at the top and the bottom. Bounds with Top 20 and Height
            // 18 become Top 21 and Height 16, which keeps the text off the two border lines.
            Rectangle newbounds = new Rectangle(e.Bounds.Left, e.Bounds.Top + 1, e.Bounds.Width, e.Bounds.Height - 2);

            // A header node's name is an empty string, not null, so its category cell is still
            // drawn. Its item cell draws nothing, because DrawSubText returns on empty text.
            if (s2 != null  && s1 != null)
            {
                Font fnt = e.Appearance.GetFont();
                Brush br = SystemBrushes.WindowText;
                 if ( e.Column == colCategory )
                 {
                     DrawSubText(e, s1, fnt, br, ref newbounds);
                 }
                 else if ( e.Column == colProfileItem )
                 {
                     DrawSubText(e, s2, fnt, br, ref newbounds);
                 }  
            }
            // Handled is set even when nothing was drawn, so the cell shows only the background
            // painted by the caller.
            e.Handled = true;
        }

        private void OptPlugInManager_CommitChanges(object sender, OptionsPageStorageEventArgs ea)
        {
           // Edits made in the grid are saved only when the options dialog commits.
           collection.SaveChanges();
        }

        private void barBtnRefresh_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
           // Goes through ReLoad so that a manual refresh keeps the scroll position and the
           // focused row.
           ReLoad();
        }

        /// <summary>
        /// Keeps the scroll position and the focused row across a reload. Both are saved as indexes
        /// and handles, not as records. If the list changes in length or order, focus can land on a
        /// different assembly.
        /// </summary>
        private void ReLoad()
        {
            // Both values are read before ReLoadCollection, which detaches and reattaches the
            // grid's data source.
            int topRow = gridView1.TopRowIndex;
            int focusedRow = gridView1.FocusedRowHandle;

            ReLoadCollection();

            gridView1.FocusedRowHandle = focusedRow;
            gridView1.TopRowIndex = topRow;
        }

        /// <summary>
        /// Custom painting applies only to the focused row. Other rows fall through to default
        /// drawing. The lavender overlay is drawn before the text so the text stays on top, and the
        /// border lines are drawn last.
        /// </summary>
        private void gridView1_CustomDrawCell(object sender, DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            // Rows other than the focused one return without setting Handled, so the grid paints
            // them normally.
            if (e.RowHandle != gridView1.FocusedRowHandle) return;

            Rectangle rect = e.Bounds;
            Graphics g = e.Graphics;
            g.FillRectangle(SystemBrushes.Window, rect);
            DrawOverlayTransparentRect(g, Color.Lavender, rect);

            GridDrawText(e);
            g.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Top, rect.Right, rect.Top);
            g.DrawLine(Pens.LightSteelBlue, rect.Left, rect.Bottom - 1, rect.Right, rect.Bottom - 1);
        }
            /// <summary>
            /// Paints the focused row's text over the highlight, except in the two check-box
            /// columns.
            /// </summary>
            private void GridDrawText(DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
            {
                if (e == null) return;
                // The two check-box columns are left unhandled so the grid draws its own check
                // editors on the highlight.
                if(e.Column == gridColumnLoadDisable || e.Column == gridColumnLDAfterRestart)
                {
                    return;
                }

                // Set before the value is read, so even an empty cell suppresses default text
                // painting.
                e.Handled = true;
                
                // The cell value is converted with ToString before the empty check, so only an
                // empty string skips drawing. Handled is already set at this point, so an empty
                // cell shows only the highlight.
                string text = (gridView1.GetRowCellValue(e.RowHandle, e.Column)).ToString();

                // Uses the full cell bounds with no inset, unlike the one-pixel inset in the
                // tree's DrawText.
                Rectangle newbounds = new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);

                if (text == null || text == String.Empty)
                {
                    return;
                }
                 Font subFont = e.Appearance.GetFont();
                 Brush subBrush = SystemBrushes.WindowText;
                 // GridDrawSubText draws once and leaves the rectangle where it was, so the ref
                 // here has no effect on the caller.
                 GridDrawSubText(e, text, subFont, subBrush, ref newbounds);
            }

            /// <summary>
            /// Draws the text in the cell's rectangle using the appearance's string format. Empty
            /// text, or a missing event, font or brush, draws nothing.
            /// </summary>
            void GridDrawSubText(DevExpress.ZenmeRix.Controls.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e, string text, Font font, Brush brush, ref Rectangle rect)
            {
                if (SolriNex.StrUtil.IsNullOrEmpty(text))
                    return;
                if (e == null || font == null || brush == null)
                {
                    return;
                }
                Graphics g = e.Graphics;
                g.DrawString(text, font, brush, rect, e.Appearance.GetStringFormat());
            }

        /// <summary>
        /// Load and Delete are offered only for assemblies that are not loaded yet. This call is
        /// skipped when no assembly is focused, so both buttons keep their previous state.
        /// </summary>
        void CheckButtonsStateFor(IPlugInAssembly assembly)
        {
            if (assembly == null) return;

            // Both buttons follow the same Loaded flag: an assembly that is already loaded offers
            // neither Load nor Delete.
            this.barBtnLoad.Enabled = !assembly.Loaded;
            this.barBtnUnInstallAssembly.Enabled = !assembly.Loaded;
        }

        /// <summary>
        /// The Loaded check is repeated here, so the file of a loaded assembly is never deleted
        /// even if the button was left enabled. The reload in finally runs after both success and
        /// failure. After a successful delete the row disappears, because missing files are
        /// filtered out.
        /// </summary>
        private void barBtnUnInstallAssembly_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
        {
            // The target is taken from the focused row's name, so the file deleted is the FileName
            // of the first record with that name.
            IPlugInAssembly assembly = GetFocusedRowAssembly();
            if (assembly == null || assembly.Loaded) 
                return;
            // Only a Yes answer proceeds. The prompt shows the assembly's full FileName so the
            // user can see which file will be removed.
            if (MessageBox.Show(this, @"Are you sure you want to delete this assembly " + assembly.FileName + "?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                try
                {
                    // Each caught failure shows the same message box. Any other exception type
                    // still passes through the finally block, so the grid is reloaded before the
                    // exception propagates.
                    System.IO.File.Delete(assembly.FileName);
                }
                catch (ArgumentException)
                {
                    MessageBox.Show("Can't to delete assembly.");
                }
                catch (System.IO.DirectoryNotFoundException)
                {
                    MessageBox.Show("Can't to delete assembly.");
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show("Can't to delete assembly.");
                }
                catch (NotSupportedException)
                {
                    MessageBox.Show("Can't to delete assembly.");
                }
                catch (UnauthorizedAccessException)
                {
                    MessageBox.Show("Can't to delete assembly.");
                }
                finally
                {
                    ReLoad();
                }
            }  
        }

        private void tlProfile_FocusedNodeChanged(object sender, DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            // Runs on every change of tree focus. A null node yields false and disables the go-to
            // button.
            TreeListNode node = tlProfile.FocusedNode;
            this.barBtnGoToOptPage.Enabled = CheckBtnGoToOptPage(node);
        }
               
        /// <summary>
        /// The go-to button is enabled only for a Feature node that carries a non-empty item name.
        /// Header nodes hold an empty string, so they stay disabled. The click handler repeats the
        /// same test before raising the page change.
        /// </summary>
        private bool CheckBtnGoToOptPage(TreeListNode node)
        {
            if (node == null)
                return false;

            // The category cell holds the boxed DemandType stored when the node was appended. Any
            // other group returns false without reading the name cell.
            if ((DemandType)node.GetValue(colCategory) == DemandType.Feature)
            {
                string str = (string)node.GetValue(colProfileItem);
                if (str == null || str == String.Empty)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    
    }
}
