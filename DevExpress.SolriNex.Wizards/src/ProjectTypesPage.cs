/*
 * A wizard page that picks a plug-in name and a plug-in type, Standard ("STD") or Tool window
 * ("TW"). Changing the type updates the info panel from _InfoTexts and shows the tool-window
 * options only for "TW". When the naming-conventions box is checked, the type key becomes the
 * display format string of the name editor, and InitPage gives that editor a PlugInNameFormatter.
 * Every exit path (Back, Next, Finish) calls SetManifestValues, which adds a manifest entry under
 * the formatted name. On a later visit, Entered removes that entry so it can be added again
 * without a duplicate.
 */
using DevExpress.ZenmeRix.Controls.Utils;
#region Using Directives
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Wizards.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

#endregion

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(false)]
	public class ProjectTypesPage : WizardPage
	{
		#region Fields
		private RadioGroup rgProjectTypes;
		private TextEdit edtPlugInName;
		private Label lblPlugInName;
		private CheckEdit chkStandardName;
		private BorderedPanel pnlInfo;
		private Label lblInfoCaption;
		private Line lineCaption;
		private Label lblInfoText;
		private Label lblToolWindowCaption;
		private TextEdit edtToolWindowCaption;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkToolWindowEventsObject;
		private BorderedPanel pnlToolWindowOptions;
		private Label lblPlugInType;

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Maps each type key to the text shown in the info panel. It is filled in InitPage.
		/// </summary>
		private Hashtable _InfoTexts;

		/// <summary>
		/// Holds the name last added to the manifest, so Entered can remove that entry on a
		/// revisit. While it is empty, nothing has been added.
		/// </summary>
		private string _PlugInName = string.Empty;
		#endregion

		#region Constructors
		public ProjectTypesPage() 
		{
			InitializeComponent();

			// InitPage runs after InitializeComponent because it works on the controls created
			// there.
			InitPage();
		}

		public ProjectTypesPage(SolriNexProjectForm aForm)
			: base(aForm) 
		{
			InitializeComponent();
			InitPage();
		}
		#endregion
		#region Designer generated code
		private void InitializeComponent()
		{
			this.rgProjectTypes = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.edtPlugInName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblPlugInName = new System.Windows.Forms.Label();
			this.chkStandardName = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.pnlInfo = new BorderedPanel();
			this.lblInfoText = new System.Windows.Forms.Label();
			this.lblInfoCaption = new System.Windows.Forms.Label();
			this.lineCaption = new Line();
			this.pnlToolWindowOptions = new BorderedPanel();
			this.chkToolWindowEventsObject = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			this.lblToolWindowCaption = new System.Windows.Forms.Label();
			this.edtToolWindowCaption = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblPlugInType = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.rgProjectTypes.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtPlugInName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkStandardName.Properties)).BeginInit();
			this.pnlInfo.SuspendLayout();
			this.pnlToolWindowOptions.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkToolWindowEventsObject.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtToolWindowCaption.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// rgProjectTypes
			// 
			this.rgProjectTypes.EditValue = "STD";
			this.rgProjectTypes.Location = new System.Drawing.Point(88, 84);
			this.rgProjectTypes.Name = "rgProjectTypes";
			this.rgProjectTypes.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
																									   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem("STD", "Standard"),
																									   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem("TW", "Tool window")});
			this.rgProjectTypes.Properties.Style = new DevExpress.ZenmeRix.Controls.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.ZenmeRix.Controls.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Default, DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.WindowText);
			this.rgProjectTypes.Size = new System.Drawing.Size(168, 64);
			this.rgProjectTypes.TabIndex = 2;
			this.rgProjectTypes.EditValueChanged += new System.EventHandler(this.rgProjectTypes_EditValueChanged);
			// 
			// edtPlugInName
			// 
			this.edtPlugInName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.edtPlugInName.EditValue = "";
			this.edtPlugInName.Location = new System.Drawing.Point(88, 12);
			this.edtPlugInName.Name = "edtPlugInName";
			this.edtPlugInName.Size = new System.Drawing.Size(204, 19);
			this.edtPlugInName.TabIndex = 0;
			this.edtPlugInName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edtPlugInName_KeyPress);
			this.edtPlugInName.EditValueChanged += new System.EventHandler(this.edtPlugInName_EditValueChanged);
			// 
			// lblPlugInName
			// 
			this.lblPlugInName.AutoSize = true;
			this.lblPlugInName.Location = new System.Drawing.Point(0, 15);
			this.lblPlugInName.Name = "lblPlugInName";
			this.lblPlugInName.Size = new System.Drawing.Size(74, 16);
			this.lblPlugInName.TabIndex = 2;
			this.lblPlugInName.Text = "Plug-in name:";
			this.lblPlugInName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkStandardName
			// 
			this.chkStandardName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.chkStandardName.EditValue = true;
			this.chkStandardName.Location = new System.Drawing.Point(88, 38);
			this.chkStandardName.Name = "chkStandardName";
			this.chkStandardName.Properties.Caption = "Follow ZenmeRix naming conventions";
			this.chkStandardName.Size = new System.Drawing.Size(388, 19);
			this.chkStandardName.TabIndex = 1;
			this.chkStandardName.CheckedChanged += new System.EventHandler(this.chkStandardName_CheckedChanged);
			// 
			// pnlInfo
			// 
			this.pnlInfo.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.pnlInfo.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(251)), ((System.Byte)(251)), ((System.Byte)(251)));
			this.pnlInfo.BackColor1 = System.Drawing.SystemColors.Highlight;
			this.pnlInfo.BackColor1Percent = 5;
			this.pnlInfo.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
			this.pnlInfo.BorderColor1 = System.Drawing.SystemColors.Highlight;
			this.pnlInfo.BorderColor1Percent = 50;
			this.pnlInfo.BorderColor2 = System.Drawing.SystemColors.ControlLight;
			this.pnlInfo.Controls.Add(this.lblInfoText);
			this.pnlInfo.Controls.Add(this.lblInfoCaption);
			this.pnlInfo.Controls.Add(this.lineCaption);
			this.pnlInfo.Location = new System.Drawing.Point(36, 236);
			this.pnlInfo.Name = "pnlInfo";
			this.pnlInfo.Size = new System.Drawing.Size(441, 84);
			this.pnlInfo.TabIndex = 3;
			// 
			// lblInfoText
			// 
			this.lblInfoText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.lblInfoText.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblInfoText.Location = new System.Drawing.Point(4, 36);
			this.lblInfoText.Name = "lblInfoText";
			this.lblInfoText.Size = new System.Drawing.Size(433, 44);
			this.lblInfoText.TabIndex = 2;
			this.lblInfoText.Text = "Info text";
			// 
			// lblInfoCaption
			// 
			this.lblInfoCaption.AutoSize = true;
			this.lblInfoCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblInfoCaption.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblInfoCaption.Location = new System.Drawing.Point(3, 3);
			this.lblInfoCaption.Name = "lblInfoCaption";
			this.lblInfoCaption.Size = new System.Drawing.Size(67, 20);
			this.lblInfoCaption.TabIndex = 0;
			this.lblInfoCaption.Text = "Standard";
			// 
			// lineCaption
			// 
			this.lineCaption.LineColor1Percent = 50;
			this.lineCaption.LineColor2 = System.Drawing.SystemColors.ControlLight;
			this.lineCaption.LineWidth = 1.5F;
			this.lineCaption.Location = new System.Drawing.Point(28, 24);
			this.lineCaption.Name = "lineCaption";
			this.lineCaption.Size = new System.Drawing.Size(112, 8);
			this.lineCaption.TabIndex = 1;
			this.lineCaption.TabStop = false;
			// 
			// pnlToolWindowOptions
			// 
			this.pnlToolWindowOptions.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left);
			this.pnlToolWindowOptions.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(251)), ((System.Byte)(251)), ((System.Byte)(251)));
			this.pnlToolWindowOptions.BackColor1 = System.Drawing.SystemColors.Highlight;
			this.pnlToolWindowOptions.BackColor1Percent = 5;
			this.pnlToolWindowOptions.BackColor2 = System.Drawing.SystemColors.ControlLightLight;
			this.pnlToolWindowOptions.BorderColor1 = System.Drawing.SystemColors.Highlight;
			this.pnlToolWindowOptions.BorderColor1Percent = 50;
			this.pnlToolWindowOptions.BorderColor2 = System.Drawing.SystemColors.ControlLight;
			this.pnlToolWindowOptions.Controls.Add(this.chkToolWindowEventsObject);
			this.pnlToolWindowOptions.Controls.Add(this.lblToolWindowCaption);
			this.pnlToolWindowOptions.Controls.Add(this.edtToolWindowCaption);
			this.pnlToolWindowOptions.Location = new System.Drawing.Point(264, 112);
			this.pnlToolWindowOptions.Name = "pnlToolWindowOptions";
			this.pnlToolWindowOptions.Size = new System.Drawing.Size(214, 64);
			this.pnlToolWindowOptions.TabIndex = 6;
			this.pnlToolWindowOptions.Visible = false;
			this.pnlToolWindowOptions.BackColorChanged += new System.EventHandler(this.pnlToolWindowOptions_BackColorChanged);
			// 
			// chkToolWindowEventsObject
			// 
			this.chkToolWindowEventsObject.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left);
			this.chkToolWindowEventsObject.EditValue = true;
			this.chkToolWindowEventsObject.Location = new System.Drawing.Point(8, 36);
			this.chkToolWindowEventsObject.Name = "chkToolWindowEventsObject";
			this.chkToolWindowEventsObject.Properties.Caption = "Add ZenmeRixEvents object";
			this.chkToolWindowEventsObject.Size = new System.Drawing.Size(200, 19);
			this.chkToolWindowEventsObject.TabIndex = 4;
			// 
			// lblToolWindowCaption
			// 
			this.lblToolWindowCaption.AutoSize = true;
			this.lblToolWindowCaption.ForeColor = System.Drawing.SystemColors.Highlight;
			this.lblToolWindowCaption.Location = new System.Drawing.Point(8, 11);
			this.lblToolWindowCaption.Name = "lblToolWindowCaption";
			this.lblToolWindowCaption.Size = new System.Drawing.Size(46, 16);
			this.lblToolWindowCaption.TabIndex = 7;
			this.lblToolWindowCaption.Text = "Caption:";
			this.lblToolWindowCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edtToolWindowCaption
			// 
			this.edtToolWindowCaption.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left);
			this.edtToolWindowCaption.EditValue = "";
			this.edtToolWindowCaption.Location = new System.Drawing.Point(64, 10);
			this.edtToolWindowCaption.Name = "edtToolWindowCaption";
			this.edtToolWindowCaption.Size = new System.Drawing.Size(144, 19);
			this.edtToolWindowCaption.TabIndex = 3;
			this.edtToolWindowCaption.TextChanged += new System.EventHandler(this.edtToolWindowCaption_TextChanged);
			// 
			// lblPlugInType
			// 
			this.lblPlugInType.AutoSize = true;
			this.lblPlugInType.Location = new System.Drawing.Point(96, 76);
			this.lblPlugInType.Name = "lblPlugInType";
			this.lblPlugInType.Size = new System.Drawing.Size(64, 16);
			this.lblPlugInType.TabIndex = 7;
			this.lblPlugInType.Text = "Plug-in type";
			this.lblPlugInType.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// ProjectTypesPage
			// 
			this.Controls.Add(this.lblPlugInType);
			this.Controls.Add(this.pnlToolWindowOptions);
			this.Controls.Add(this.pnlInfo);
			this.Controls.Add(this.chkStandardName);
			this.Controls.Add(this.lblPlugInName);
			this.Controls.Add(this.edtPlugInName);
			this.Controls.Add(this.rgProjectTypes);
			this.Name = "ProjectTypesPage";
			this.BackColorChanged += new System.EventHandler(this.ProjectTypesPage_BackColorChanged);
			((System.ComponentModel.ISupportInitialize)(this.rgProjectTypes.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtPlugInName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkStandardName.Properties)).EndInit();
			this.pnlInfo.ResumeLayout(false);
			this.pnlToolWindowOptions.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.chkToolWindowEventsObject.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtToolWindowCaption.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void chkStandardName_CheckedChanged(object aSender, System.EventArgs ea)
		{
			// With the box checked, the selected type key becomes the format string that
			// PlugInNameFormatter receives. Unchecking clears the format string.
			if (chkStandardName.Checked)
				edtPlugInName.Properties.DisplayFormat.FormatString = (string)rgProjectTypes.EditValue;
			else
				edtPlugInName.Properties.DisplayFormat.FormatString = "";
		}

		private void edtPlugInName_EditValueChanged(object aSender, System.EventArgs ea)
		{
			UpdateButtons();
		}

		private void edtPlugInName_KeyPress(object aSender, System.Windows.Forms.KeyPressEventArgs ea)
		{
			ea.Handled = !(char.IsLetterOrDigit(ea.KeyChar) || 
				(ea.KeyChar == '_') ||
				char.IsControl(ea.KeyChar));
		}

		private void edtToolWindowCaption_TextChanged(object aSender, System.EventArgs ea)
		{
			UpdateButtons();
		}

		private void pnlToolWindowOptions_BackColorChanged(object aSender, System.EventArgs ea)
		{
			chkToolWindowEventsObject.BackColor = pnlToolWindowOptions.BackColor;
		}
		
		private void ProjectTypesPage_BackColorChanged(object sender, System.EventArgs e)
		{
			chkStandardName.BackColor = this.BackColor;
		}

		private void rgProjectTypes_EditValueChanged(object aSender, System.EventArgs ea)
		{
			lblInfoCaption.Text = rgProjectTypes.Properties.Items[rgProjectTypes.SelectedIndex].Description;
			string PlugInType = (string)rgProjectTypes.Properties.Items[rgProjectTypes.SelectedIndex].Value;
			string fInfoText;
			// A type key with no info text shows an empty panel.
			if (_InfoTexts.ContainsKey(PlugInType))
				fInfoText = (string)_InfoTexts[PlugInType];
			else
				fInfoText = "";
			lblInfoText.Text = fInfoText;
			if (chkStandardName.Checked)
				edtPlugInName.Properties.DisplayFormat.FormatString = (string)rgProjectTypes.EditValue;
			// Hiding the options first and then showing them only for "TW" means that switching
			// back to Standard hides them again.
			pnlToolWindowOptions.Visible = false;
			switch(PlugInType)
			{
				case "TW": pnlToolWindowOptions.Visible = true; break;
			}
			UpdateButtons();
		}
		protected override void Dispose( bool aDisposing )
		{
			if( aDisposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( aDisposing );
		}

		#region Helper methods
		protected void InitPage()
		{
			_InfoTexts = new Hashtable(2);
			_InfoTexts.Add("STD", "The Standard Plug-in is the plug-in developer's basic entry point into the SolriNex architecture. Use this when you don't need any of the other specialized plug-in types.");
			_InfoTexts.Add("TW", "SolriNex's ToolWindow technology makes it easy to create dockable windows just like those found in the VS .NET IDE.");

			lblInfoText.Text = (string)_InfoTexts["STD"];

			// A custom format is set so that GetDisplayText in SetManifestValues returns the
			// formatter's output instead of the raw text.
			this.edtPlugInName.Properties.DisplayFormat.FormatType = DevExpress.ZenmeRix.Controls.Utils.FormatType.Custom;
			this.edtPlugInName.Properties.DisplayFormat.Format = new PlugInNameFormatter();
			if (chkStandardName.Checked)
				edtPlugInName.Properties.DisplayFormat.FormatString = (string)rgProjectTypes.EditValue;

			// InitializeComponent assigns the panel's BackColor before it attaches
			// BackColorChanged, so the starting color has to be copied here once.
			chkToolWindowEventsObject.BackColor = pnlToolWindowOptions.BackColor;
		}
		protected void SetManifestValues()
		{
			// The display text is used, so the formatted name, not the typed one, is what enters
			// the manifest. An empty result adds nothing and leaves _PlugInName empty.
			_PlugInName = edtPlugInName.Properties.GetDisplayText(this.edtPlugInName.EditValue);
			if (_PlugInName == string.Empty)
				return;

			// Add a manifest object corresponding to this plug-in & project type.
			System.Type PlugInClass;
			object[] Arguments = new object[] {};
			string PlugInType = (string)rgProjectTypes.EditValue;
			switch(PlugInType)
			{
				case "STD": 
				{
					PlugInClass = typeof(StandardPlugInItemWizard);
					break;
				}
				case "TW":
				{
					PlugInClass = typeof(ToolWindowItemWizard);
					string Caption = edtToolWindowCaption.Text;
					// An empty caption falls back to the plug-in name.
					if ((Caption == null) || (Caption.Length == 0))
						Caption = _PlugInName;
					bool AddEventsObject = chkToolWindowEventsObject.Checked;
					// A tool window gets its caption and the events-object flag as arguments,
					// while Standard keeps the empty array.
					Arguments = new object[]{Caption, AddEventsObject};
					break;
				}
				
				default:
				{
					PlugInClass = null;
					break;
				}
			}
			Manifest.Add(_PlugInName, PlugInClass, Arguments);
		}

		#endregion
		#region WizardPage derived methods
		/// <summary>
		/// SetManifestValues runs on each exit, so a revisit first removes the entry it added. On
		/// the first view, the name is suggested from ProjectName with a leading "CR_" removed; for
		/// example, "CR_Tools" becomes "Tools".
		/// </summary>
		public override void Entered()
		{
			// Remove the previous item (if any)
			if (!FirstView && (_PlugInName != string.Empty))
				Manifest.Remove(_PlugInName);
			// Display a suggested plug-in name
			if (FirstView)
			{
				string suggestedName = ProjectName;
				if (suggestedName.StartsWith("CR_"))
					suggestedName = suggestedName.Substring(3);

				edtPlugInName.Text = suggestedName;
			}

		}

		public override void BackClicked()
		{
			SetManifestValues();
		}

		public override void FinishClicked()
		{
			SetManifestValues();
		}

		public override void NextClicked()
		{
			SetManifestValues();
		}

		public override bool IsBackEnabled
		{
			get
			{
				// Back is offered only while ProjectNameDefined is false.
				return !ProjectNameDefined;
			}
		}

		public override bool IsFinishEnabled
		{
			get
			{
				// Finish needs a plug-in name and, for a tool window, a caption as well, even
				// though SetManifestValues could fall back to the name.
				if (edtPlugInName.Text == "")
					return false;
				if ((string)rgProjectTypes.EditValue == "TW")
					if (edtToolWindowCaption.Text == "")
						return false;
				return true;
			}
		}

		public override bool IsNextEnabled
		{
			get
			{
				return edtPlugInName.Text != "";
			}
		}
		#endregion
	}
}
