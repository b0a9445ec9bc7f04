/*
 * A wizard page that collects a project name and a target language. The name box accepts only
 * letters, digits, underscores and control keys, and Next is enabled only while the box is not
 * empty. Each text change calls UpdateButtons, so the button state follows the text. On Next, the
 * name goes into ProjectName and the selected language key goes into Manifest._Language. Back and
 * Finish are never offered from this page.
 */
using DevExpress.ZenmeRix.Controls.Utils;
#region Using Directives
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using System.Runtime.InteropServices;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.SolriNex.Wizards;
#endregion

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(false)]
	public class ProjectNamePage : WizardPage
	{
		private Label lblProjectName;
		private TextEdit edtProjectName;
		private RadioGroup rgLanguage;
		private Label lblLanguage;

		private System.ComponentModel.IContainer components = null;

		#region Constructors
		public ProjectNamePage()
		{
			InitializeComponent();
		}

		public ProjectNamePage(SolriNexProjectForm aForm) 
			: base(aForm) 
		{
			InitializeComponent();
		}
		#endregion
		#region Designer generated code
		private void InitializeComponent()
		{
			this.edtProjectName = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblProjectName = new System.Windows.Forms.Label();
			this.rgLanguage = new DevExpress.ZenmeRix.Controls.XtraEditors.RadioGroup();
			this.lblLanguage = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.edtProjectName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rgLanguage.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// edtProjectName
			// 
			this.edtProjectName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left);
			this.edtProjectName.EditValue = "";
			this.edtProjectName.Location = new System.Drawing.Point(156, 116);
			this.edtProjectName.Name = "edtProjectName";
			this.edtProjectName.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edtProjectName.Size = new System.Drawing.Size(224, 21);
			this.edtProjectName.TabIndex = 0;
			this.edtProjectName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.edtProjectName_KeyPress);
			this.edtProjectName.TextChanged += new System.EventHandler(this.edtProjectName_TextChanged);
			// 
			// lblProjectName
			// 
			this.lblProjectName.AutoSize = true;
			this.lblProjectName.Location = new System.Drawing.Point(68, 119);
			this.lblProjectName.Name = "lblProjectName";
			this.lblProjectName.Size = new System.Drawing.Size(74, 16);
			this.lblProjectName.TabIndex = 1;
			this.lblProjectName.Text = "Project name:";
			this.lblProjectName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// rgLanguage
			// 
			this.rgLanguage.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Left);
			this.rgLanguage.EditValue = "CSharp";
			this.rgLanguage.Location = new System.Drawing.Point(156, 152);
			this.rgLanguage.Name = "rgLanguage";
			this.rgLanguage.Properties.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem[] {
																						 new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem("CSharp", "C#"),
																						 new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.RadioGroupItem("Basic", "Visual Basic .NET")});
			this.rgLanguage.Properties.Style = new DevExpress.ZenmeRix.Controls.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.ZenmeRix.Controls.Utils.StyleOptions.StyleEnabled, true, false, false, DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Default, DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.WindowText);
			this.rgLanguage.Size = new System.Drawing.Size(224, 56);
			this.rgLanguage.TabIndex = 1;
			// 
			// lblLanguage
			// 
			this.lblLanguage.AutoSize = true;
			this.lblLanguage.Location = new System.Drawing.Point(85, 156);
			this.lblLanguage.Name = "lblLanguage";
			this.lblLanguage.Size = new System.Drawing.Size(58, 16);
			this.lblLanguage.TabIndex = 3;
			this.lblLanguage.Text = "Language:";
			this.lblLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ProjectNamePage
			// 
			this.Controls.Add(this.lblLanguage);
			this.Controls.Add(this.rgLanguage);
			this.Controls.Add(this.lblProjectName);
			this.Controls.Add(this.edtProjectName);
			this.Name = "ProjectNamePage";
			((System.ComponentModel.ISupportInitialize)(this.edtProjectName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rgLanguage.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void edtProjectName_KeyPress(object aSender, System.Windows.Forms.KeyPressEventArgs ea)
		{
			// A key is marked handled, and so dropped, unless it is a letter, a digit, '_' or a
			// control character such as Backspace. For example, typing "My-App" leaves "MyApp" in
			// the box.
			ea.Handled = !(char.IsLetterOrDigit(ea.KeyChar) || 
				(ea.KeyChar == '_') ||
				char.IsControl(ea.KeyChar));
		}

		private void edtProjectName_TextChanged(object aSender, EventArgs ea)
		{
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

		#region WizardPage derived methods
		public override void NextClicked()
		{
			ProjectName = this.edtProjectName.Text;
			// EditValue holds the item value, "CSharp" or "Basic", rather than the caption the
			// user sees.
			Manifest._Language = (string)this.rgLanguage.EditValue;
		}

		public override ButtonKind AcceptButton
		{
			get
			{
				// The accept key maps to Next once a name has been typed, and to Cancel while the
				// box is empty.
				if (IsNextEnabled)
					return ButtonKind.Next;
				else
					return ButtonKind.Cancel;
			}
		}

		public override bool IsBackEnabled
		{
			get
			{
				return false;
			}
		}

		public override bool IsNextEnabled
		{
			get
			{
				return edtProjectName.Text != "";
			}
		}

		public override bool IsFinishEnabled
		{
			get
			{
				return false;
			}
		}
		#endregion
	}
}
