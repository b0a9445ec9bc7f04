/*
 * Wizard page where the user chooses whether to add an options page to the new project and
 * supplies its file name, category and page name. The check box enables or disables every other
 * field, and the category list is filled from the registered categories in an ini settings file.
 * Typing in the category or page name rebuilds the full-name preview. Leaving the page by Back or
 * Finish adds an entry to Manifest, and coming back removes that entry again so the next exit can
 * add it afresh. IsFinishEnabled requires all three text fields only while the option is checked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.SolriNex.Wizards
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SetupOptionsPage : WizardPage
	{
		private CheckEdit chkIncludeOptions;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edtPageName;
		private System.Windows.Forms.Label lblCategory;
		private System.Windows.Forms.Label lblPageName;
		private System.Windows.Forms.Label lblFullNameCaption;
		private System.Windows.Forms.Label lblFullName;
		private CheckEdit chkStandardName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edtFileName;
		private System.Windows.Forms.Label lblFileName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cbxCategory;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Holds the formatted file name last passed to Manifest.Add, so that Entered can remove
		/// that entry. It stays empty until SetManifestValues runs with the option checked.
		/// </summary>
		private string _FileName = string.Empty;

		public SetupOptionsPage()
		{
			InitializeComponent();
			InitPage();
		}
		public SetupOptionsPage(SolriNexProjectForm aForm)
			: base(aForm)
		{
			InitializeComponent();
			InitPage();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkIncludeOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.edtPageName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblCategory = new System.Windows.Forms.Label();
			this.lblPageName = new System.Windows.Forms.Label();
			this.lblFullNameCaption = new System.Windows.Forms.Label();
			this.lblFullName = new System.Windows.Forms.Label();
			this.chkStandardName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblFileName = new System.Windows.Forms.Label();
			this.edtFileName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.cbxCategory = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeOptions.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtPageName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkStandardName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtFileName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxCategory.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// chkIncludeOptions
			// 
			this.chkIncludeOptions.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.chkIncludeOptions.Location = new System.Drawing.Point(36, 36);
			this.chkIncludeOptions.Name = "chkIncludeOptions";
			this.chkIncludeOptions.Properties.Caption = "Include a ZenmeRix options page in this project.";
			this.chkIncludeOptions.Size = new System.Drawing.Size(440, 18);
			this.chkIncludeOptions.TabIndex = 1;
			this.chkIncludeOptions.CheckedChanged += new System.EventHandler(this.chkIncludeOptions_CheckedChanged);
			// 
			// edtPageName
			// 
			this.edtPageName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edtPageName.EditValue = "";
			this.edtPageName.Location = new System.Drawing.Point(136, 160);
			this.edtPageName.Name = "edtPageName";
			this.edtPageName.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edtPageName.Size = new System.Drawing.Size(212, 22);
			this.edtPageName.TabIndex = 5;
			this.edtPageName.TextChanged += new System.EventHandler(this.Edit_TextChanged);
			// 
			// lblCategory
			// 
			this.lblCategory.AutoSize = true;
			this.lblCategory.Enabled = false;
			this.lblCategory.Location = new System.Drawing.Point(72, 133);
			this.lblCategory.Name = "lblCategory";
			this.lblCategory.Size = new System.Drawing.Size(53, 16);
			this.lblCategory.TabIndex = 3;
			this.lblCategory.Text = "Category:";
			this.lblCategory.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblPageName
			// 
			this.lblPageName.AutoSize = true;
			this.lblPageName.Enabled = false;
			this.lblPageName.Location = new System.Drawing.Point(62, 162);
			this.lblPageName.Name = "lblPageName";
			this.lblPageName.Size = new System.Drawing.Size(65, 16);
			this.lblPageName.TabIndex = 4;
			this.lblPageName.Text = "Page name:";
			this.lblPageName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblFullNameCaption
			// 
			this.lblFullNameCaption.AutoSize = true;
			this.lblFullNameCaption.Enabled = false;
			this.lblFullNameCaption.Location = new System.Drawing.Point(69, 196);
			this.lblFullNameCaption.Name = "lblFullNameCaption";
			this.lblFullNameCaption.Size = new System.Drawing.Size(57, 16);
			this.lblFullNameCaption.TabIndex = 5;
			this.lblFullNameCaption.Text = "Full name:";
			this.lblFullNameCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lblFullName
			// 
			this.lblFullName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblFullName.AutoSize = true;
			this.lblFullName.Enabled = false;
			this.lblFullName.Location = new System.Drawing.Point(136, 197);
			this.lblFullName.Name = "lblFullName";
			this.lblFullName.Size = new System.Drawing.Size(0, 16);
			this.lblFullName.TabIndex = 6;
			this.lblFullName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// chkStandardName
			// 
			this.chkStandardName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.chkStandardName.EditValue = true;
			this.chkStandardName.Location = new System.Drawing.Point(136, 100);
			this.chkStandardName.Name = "chkStandardName";
			this.chkStandardName.Properties.Caption = "Follow ZenmeRix naming conventions";
			this.chkStandardName.Size = new System.Drawing.Size(340, 18);
			this.chkStandardName.TabIndex = 3;
			this.chkStandardName.CheckedChanged += new System.EventHandler(this.chkStandardName_CheckedChanged);
			// 
			// lblFileName
			// 
			this.lblFileName.AutoSize = true;
			this.lblFileName.Enabled = false;
			this.lblFileName.Location = new System.Drawing.Point(69, 75);
			this.lblFileName.Name = "lblFileName";
			this.lblFileName.Size = new System.Drawing.Size(57, 16);
			this.lblFileName.TabIndex = 9;
			this.lblFileName.Text = "File name:";
			this.lblFileName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edtFileName
			// 
			this.edtFileName.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edtFileName.EditValue = "";
			this.edtFileName.Location = new System.Drawing.Point(136, 72);
			this.edtFileName.Name = "edtFileName";
			this.edtFileName.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edtFileName.Properties.Mask.ShowPlaceHolders = false;
			this.edtFileName.Size = new System.Drawing.Size(212, 22);
			this.edtFileName.TabIndex = 2;
			this.edtFileName.TextChanged += new System.EventHandler(this.edtFileName_TextChanged);
			// 
			// cbxCategory
			// 
			this.cbxCategory.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.cbxCategory.EditValue = "";
			this.cbxCategory.Location = new System.Drawing.Point(136, 132);
			this.cbxCategory.Name = "cbxCategory";
			this.cbxCategory.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.cbxCategory.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																																									  new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cbxCategory.Size = new System.Drawing.Size(212, 22);
			this.cbxCategory.TabIndex = 4;
			this.cbxCategory.TextChanged += new System.EventHandler(this.Edit_TextChanged);
			// 
			// SetupOptionsPage
			// 
			this.Controls.Add(this.cbxCategory);
			this.Controls.Add(this.chkStandardName);
			this.Controls.Add(this.lblFileName);
			this.Controls.Add(this.edtFileName);
			this.Controls.Add(this.lblFullName);
			this.Controls.Add(this.lblFullNameCaption);
			this.Controls.Add(this.edtPageName);
			this.Controls.Add(this.lblPageName);
			this.Controls.Add(this.lblCategory);
			this.Controls.Add(this.chkIncludeOptions);
			this.Name = "SetupOptionsPage";
			this.BackColorChanged += new System.EventHandler(this.SetupOptionsPage_BackColorChanged);
			((System.ComponentModel.ISupportInitialize)(this.chkIncludeOptions.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtPageName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkStandardName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtFileName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxCategory.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Toggles every dependent control together, then calls UpdateButtons because
		/// IsFinishEnabled depends on this box.
		/// </summary>
		private void chkIncludeOptions_CheckedChanged(object aSender, System.EventArgs a)
		{
			bool bEnabled = chkIncludeOptions.Checked;
			lblFileName.Enabled = bEnabled;
			edtFileName.Enabled = bEnabled;
			chkStandardName.Enabled = bEnabled;
			lblCategory.Enabled = bEnabled;
			cbxCategory.Enabled = bEnabled;
			lblPageName.Enabled = bEnabled;
			edtPageName.Enabled = bEnabled;
			lblFullNameCaption.Enabled = bEnabled;
			lblFullName.Enabled = bEnabled;
			UpdateButtons();
		}
		private void chkStandardName_CheckedChanged(object aSender, System.EventArgs ea)
		{
			// The format string is read by the PlugInNameFormatter installed in InitPage, so it
			// changes the display text that SetManifestValues uses as the file name.
			if (chkStandardName.Checked)
				edtFileName.Properties.DisplayFormat.FormatString = "OP";
			else
				edtFileName.Properties.DisplayFormat.FormatString = "";
		}
		/// <summary>
		/// Shared by the category and page-name editors. For category "Editor" and page "Colors"
		/// the preview is "Editor\Colors". An empty category gives "Colors", and an empty page
		/// gives "Editor" with no backslash.
		/// </summary>
		private void Edit_TextChanged(object aSender, System.EventArgs ea)
		{
			string sFullName = cbxCategory.Text;
			if ((sFullName != null) && (sFullName.Length != 0) && (edtPageName.Text.Length != 0))
				sFullName += @"\";
			sFullName += edtPageName.Text;
			lblFullName.Text = sFullName;
			UpdateButtons();
		}
		private void edtFileName_TextChanged(object sender, System.EventArgs e)
		{
			UpdateButtons();
		}
		private void SetupOptionsPage_BackColorChanged(object sender, System.EventArgs e)
		{
			chkIncludeOptions.BackColor = BackColor;
			chkStandardName.BackColor = BackColor;
		}

		/// <summary>
		/// Reads a counted list from an ini section. The key "Categories" with Categories_Count = 3
		/// yields Categories_0 through Categories_2, and any missing item becomes an empty string.
		/// A missing count yields an empty array, while a count that isn't numeric makes
		/// Convert.ToInt32 throw.
		/// </summary>
		private string[] ReadStrings(DevExpress.ZenmeRix.IO.IniFile iniFile, string section, string key)
		{
			string arraySizeKey = key + "_Count";
			if (!iniFile.ValueExists(section, arraySizeKey))
				return new string[0];
			int arraySize = System.Convert.ToInt32(iniFile.GetValue(section, arraySizeKey));
			string[] items = new string[arraySize];
			for (int i = 0; i < arraySize; ++i)
			{
				string sKey = string.Format("{0}_{1}", key, i);
				if (iniFile.ValueExists(section, sKey))
					items[i] = (string)iniFile.GetValue(section, sKey);
				else
					items[i] = string.Empty;
			}
			return items;
		}
		protected override void Dispose(bool aDisposing)
		{
			if (aDisposing)
			{
				// Release all disposable components we hold on to.
				if (components != null)
					components.Dispose();
			}
			base.Dispose(aDisposing);
		}
		
		protected void InitPage()
		{
			DevExpress.SolriNex.Common.ZenmeRixPaths paths = new DevExpress.SolriNex.Common.ZenmeRixPaths();
			string strOptionsIniPath = paths.GetSettingsReadPath("Options Services.ini");
			DevExpress.ZenmeRix.IO.IniFile iniFile = new DevExpress.ZenmeRix.IO.IniFile(strOptionsIniPath);
			cbxCategory.Properties.Items.AddRange(ReadStrings(iniFile, "Registered", "Categories"));
			// The designer starts chkStandardName as checked, so this sets the initial format
			// string that the CheckedChanged handler would otherwise set only on a later change.
			edtFileName.Properties.DisplayFormat.FormatType = FormatType.Custom;
			edtFileName.Properties.DisplayFormat.Format = new PlugInNameFormatter();
			if (chkStandardName.Checked)
				edtFileName.Properties.DisplayFormat.FormatString = "OP";
		}
		
		protected void SetManifestValues()
		{
			if (!chkIncludeOptions.Checked)
				return;
			// Uses the formatted display text rather than the raw input, so the naming-convention
			// setting shapes the name stored in Manifest. An empty result adds nothing.
			_FileName = edtFileName.Properties.GetDisplayText(edtFileName.EditValue);
			if (_FileName == string.Empty)
				return;
			Manifest.Add(_FileName, typeof(OptionsPageItemWizard), cbxCategory.Text, edtPageName.Text);
		}
		public override void Entered()
		{
			// On a return visit, this removes the entry added when the page was last left, so the
			// entry is not added twice.
			if ((FirstView == false) && (_FileName != string.Empty))
				Manifest.Remove(_FileName);
		}
		public override void BackClicked()
		{
			SetManifestValues();
		}
		public override void FinishClicked()
		{
			SetManifestValues();
		}
		public override bool IsFinishEnabled
		{
			// When the option is unchecked, Finish is allowed whatever the fields contain.
			get { return !chkIncludeOptions.Checked || ((edtFileName.Text != string.Empty) && (cbxCategory.Text != string.Empty) && (edtPageName.Text != string.Empty)); }
		}
	}
}
