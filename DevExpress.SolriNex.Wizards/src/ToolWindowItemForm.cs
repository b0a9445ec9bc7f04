/*
 * Shows a modal dialog that asks for a caption and a checkbox choice. GetInfo creates the form,
 * shows it over the given owner, copies the caption text and check state into its out parameters,
 * and disposes it; OK stays disabled until the caption becomes non-empty, since the TextChanged
 * handler re-checks it on every edit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.Utils;

namespace DevExpress.SolriNex.Wizards
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ToolWindowItemForm : System.Windows.Forms.Form
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnOK;
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edtCaption;
		/// <summary>
		/// Starts checked, so the returned flag is true unless the user clears it.
		/// </summary>
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkEventsObject;
		private System.Windows.Forms.Label lblCaption;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		public ToolWindowItemForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.lblCaption = new System.Windows.Forms.Label();
			this.edtCaption = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.chkEventsObject = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
			((System.ComponentModel.ISupportInitialize)(this.edtCaption.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEventsObject.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(176, 63);
			this.btnOK.Name = "btnOK";
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "&OK";
			// 
			// lblCaption
			// 
			this.lblCaption.AutoSize = true;
			this.lblCaption.Location = new System.Drawing.Point(8, 8);
			this.lblCaption.Name = "lblCaption";
			this.lblCaption.Size = new System.Drawing.Size(46, 16);
			this.lblCaption.TabIndex = 3;
			this.lblCaption.Text = "Caption:";
			this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// edtCaption
			// 
			this.edtCaption.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.edtCaption.EditValue = "";
			this.edtCaption.Location = new System.Drawing.Point(56, 4);
			this.edtCaption.Name = "edtCaption";
			this.edtCaption.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
			this.edtCaption.Size = new System.Drawing.Size(192, 21);
			this.edtCaption.TabIndex = 0;
			this.edtCaption.TextChanged += new System.EventHandler(this.edtCaption_TextChanged);
			// 
			// chkEventsObject
			// 
			this.chkEventsObject.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.chkEventsObject.EditValue = true;
			this.chkEventsObject.Location = new System.Drawing.Point(54, 30);
			this.chkEventsObject.Name = "chkEventsObject";
			this.chkEventsObject.Properties.Caption = "Create ZenmeRixEvents object";
			this.chkEventsObject.Properties.Style = new DevExpress.ZenmeRix.Controls.Utils.ViewStyle("ControlStyle", null, new System.Drawing.Font("Microsoft Sans Serif", 8F), "", DevExpress.ZenmeRix.Controls.Utils.StyleOptions.StyleEnabled | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseBackColor | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseDrawEndEllipsis | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseDrawFocusRect | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseFont | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseForeColor | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseHorzAlignment | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseImage | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseWordWrap | DevExpress.ZenmeRix.Controls.Utils.StyleOptions.UseVertAlignment, true, false, false, DevExpress.ZenmeRix.Controls.Utils.HorzAlignment.Default, DevExpress.ZenmeRix.Controls.Utils.VertAlignment.Center, null, System.Drawing.SystemColors.Control, System.Drawing.SystemColors.WindowText);
			this.chkEventsObject.Size = new System.Drawing.Size(193, 19);
			this.chkEventsObject.TabIndex = 1;
			// 
			// ToolWindowItemForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(255, 91);
			this.Controls.Add(this.chkEventsObject);
			this.Controls.Add(this.edtCaption);
			this.Controls.Add(this.lblCaption);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ToolWindowItemForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New ToolWindow Plug-in";
			((System.ComponentModel.ISupportInitialize)(this.edtCaption.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkEventsObject.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// OK starts disabled, so neither clicking it nor pressing Enter through AcceptButton can
		/// accept an empty caption.
		/// </summary>
		private void edtCaption_TextChanged(object aSender, System.EventArgs ea)
		{
			// Only an exactly empty string disables OK; a caption of spaces still enables it.
			btnOK.Enabled = edtCaption.Text != string.Empty;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		/// <summary>
		/// False when the dialog closes without OK. Values are read before the form is disposed.
		/// </summary>
		public static bool GetInfo(System.Windows.Forms.IWin32Window aOwner, out string aCaption, out bool aEventsObject)
		{
			using (ToolWindowItemForm dlg = new ToolWindowItemForm())
			{
				// Closing without OK still fills the out values with whatever was entered.
				bool ok = dlg.ShowDialog(aOwner) == DialogResult.OK;
				aCaption = dlg.edtCaption.Text;
				aEventsObject = dlg.chkEventsObject.Checked;
				return ok;
			}
		}
	}
}
