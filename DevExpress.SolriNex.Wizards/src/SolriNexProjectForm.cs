/*
 * Hosts a multi-page wizard dialog that builds a ProjectManifest. Pages are created lazily from a
 * list of types, each receiving this form, and are cached, so going back shows the same instance
 * with FirstView cleared. Next and Back ask the current page for an offset, then ChangePage swaps
 * pages inside the panel and UpdateButtons applies that page's button states. The static
 * GetManifest methods show the dialog and return the manifest only when it closes with OK; pages
 * fill in the manifest and the project name through this form.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Wizards.Controls;

namespace DevExpress.SolriNex.Wizards
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SolriNexProjectForm : Form
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCancel;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnFinish;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBack;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNext;
		private DevExpress.SolriNex.Wizards.Controls.BorderedPanel pnlPage;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		
		#region Private Variables
		private ProjectManifest _Manifest = null;
		/// <summary>
		/// _PageTypes and _Pages are parallel arrays: _Pages[i] holds the instance created for
		/// _PageTypes[i], or null until that page is first shown.
		/// </summary>
		private Type[] _PageTypes = null;
		private WizardPage[] _Pages = null;
		/// <summary>
		/// A value of -1 means no page is shown, which is the state left when there are no page
		/// types.
		/// </summary>
		private int _PageIndex = -1;
		private string _ProjectName = null;
		/// <summary>
		/// Set only by the constructor that takes a project name; pages read it through
		/// WizardPage.ProjectNameDefined.
		/// </summary>
		private bool _ProjectNameDefined = false;

		#endregion

		#region Public properties
		public ProjectManifest Manifest
		{
			get{ return _Manifest; }
		}
		
		public string ProjectName
		{
			get { return _ProjectName; }
			set { _ProjectName = value; }
		}

		public bool ProjectNameDefined
		{
			get { return _ProjectNameDefined; }
		}

		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public SolriNexProjectForm()
		{
			InitializeComponent();
			UpdateButtons();
		}

		public SolriNexProjectForm(Type[] aPageTypes, string language)
		{
			InitializeComponent();
			_Manifest = new ProjectManifest( language );
			// With no page types the form stays at index -1, where UpdateButtons enables only
			// Cancel.
			if(aPageTypes == null || aPageTypes.Length == 0)
			{
				UpdateButtons();
				return;
			}
			_PageTypes = aPageTypes;
			_Pages = new WizardPage[_PageTypes.Length];
			ChangePage(0);
		}
		
		public SolriNexProjectForm(Type[] aPageTypes, string aProjectName, string language)
		{
			InitializeComponent();
			_Manifest = new ProjectManifest( language );
			_ProjectName = aProjectName;
			_ProjectNameDefined = true;
			if(aPageTypes == null || aPageTypes.Length == 0)
			{
				UpdateButtons();
				return;
			}
			_PageTypes = aPageTypes;
			_Pages = new WizardPage[_PageTypes.Length];
			ChangePage(0);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBack = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnNext = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnFinish = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.pnlPage = new DevExpress.SolriNex.Wizards.Controls.BorderedPanel();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(176, 344);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnBack
			// 
			this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnBack.Location = new System.Drawing.Point(256, 344);
			this.btnBack.Name = "btnBack";
			this.btnBack.TabIndex = 2;
			this.btnBack.Text = "< &Back";
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// btnNext
			// 
			this.btnNext.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnNext.Location = new System.Drawing.Point(332, 344);
			this.btnNext.Name = "btnNext";
			this.btnNext.TabIndex = 3;
			this.btnNext.Text = "&Next >";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// btnFinish
			// 
			this.btnFinish.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
			this.btnFinish.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnFinish.Location = new System.Drawing.Point(412, 344);
			this.btnFinish.Name = "btnFinish";
			this.btnFinish.TabIndex = 4;
			this.btnFinish.Text = "&Finish";
			this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
			// 
			// pnlPage
			// 
			this.pnlPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.pnlPage.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(236)), ((System.Byte)(233)), ((System.Byte)(216)));
			this.pnlPage.BackColor1Percent = 50;
			this.pnlPage.BorderColor1Percent = 50;
			this.pnlPage.Location = new System.Drawing.Point(8, 8);
			this.pnlPage.Name = "pnlPage";
			this.pnlPage.Size = new System.Drawing.Size(478, 320);
			this.pnlPage.TabIndex = 0;
			this.pnlPage.TabStop = true;
			// 
			// SolriNexProjectForm
			// 
			this.AcceptButton = this.btnFinish;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(494, 373);
			this.Controls.Add(this.pnlPage);
			this.Controls.Add(this.btnFinish);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SolriNexProjectForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "New ZenmeRix Project";
			this.ResumeLayout(false);

		}
		#endregion

		private void btnBack_Click(object aSender, EventArgs ea)
		{
			if(_PageIndex == -1)
				return;
			_Pages[_PageIndex].BackClicked();
			// With the default offset of 1, leaving page 1 goes to page 0.
			int offset = _PageIndex - _Pages[_PageIndex].BackPageOffset;
			ChangePage( offset );
		}

		private void btnFinish_Click(object aSender, EventArgs ea)
		{
			if(_PageIndex == -1)
				return;
			_Pages[_PageIndex].FinishClicked();
		}

		private void btnNext_Click(object aSender, EventArgs ea)
		{
			if(_PageIndex == -1)
				return;
			_Pages[_PageIndex].NextClicked();
			// UpdateButtons disables Next on the last page, so this button cannot step past the
			// end with the default offset.
			int offset = _PageIndex + _Pages[_PageIndex].NextPageOffset;
			ChangePage( offset );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		public void ChangePage(int newPageIndex)
		{
			if(_PageIndex >= 0)
			{
				// The old page is detached before its Exited hook runs, but it stays in _Pages for
				// reuse.
				WizardPage oldPage = _Pages[_PageIndex];
				oldPage.Hide();
				oldPage.Parent = null;
				oldPage.Exited();
			}
			_PageIndex = newPageIndex;
			if(_PageIndex >= 0)
			{
				WizardPage newPage = _Pages[_PageIndex];
				if(newPage == null)
				{
					try
					{
						Type pageType = _PageTypes[_PageIndex];
						// Each page type needs a public constructor that takes this form; any
						// failure while creating the page is rethrown as
						// InvalidOperationException, with the original exception as the inner
						// exception.
						newPage = (WizardPage)Activator.CreateInstance( pageType, new object[]{ this } );
						_Pages[_PageIndex] = newPage;
					}
					catch(Exception xUnhandledFromActivator)
					{
						throw new InvalidOperationException("Error creating page", xUnhandledFromActivator);
					}
				}
				else
				{
					newPage.FirstView = false;
				}
				newPage.Parent = pnlPage;
				newPage.Dock = DockStyle.Fill;
				// Pages take the form's back color rather than the panel's.
				newPage.BackColor = this.BackColor;
				newPage.Show();
				newPage.Focus();
				newPage.Entered();
			}
			// Runs after Entered, so the button state reflects anything the page set on entry.
			UpdateButtons();
		}

		public void UpdateButtons()
		{
			if(_PageIndex >= 0)
			{
				WizardPage oldPage = _Pages[_PageIndex];
				btnCancel.Enabled = oldPage.IsCancelEnabled;
				btnBack.Enabled = oldPage.IsBackEnabled;
				btnNext.Enabled = oldPage.IsNextEnabled;
				btnFinish.Enabled = oldPage.IsFinishEnabled;
				// A value that matches none of the cases keeps the previous AcceptButton, which is
				// initially Finish.
				switch(oldPage.AcceptButton)
				{
					case ButtonKind.Back:
						AcceptButton = btnBack;
						break;
					case ButtonKind.Cancel:
						AcceptButton = btnCancel;
						break;
					case ButtonKind.Finish:
						AcceptButton = btnFinish;
						break;
					case ButtonKind.Next:
						AcceptButton = btnNext;
						break;
				}
				// These bounds checks override the page's own flags: Next is off on the last page
				// and Back is off on the first.
				if(_PageIndex >= _Pages.Length - 1)
					btnNext.Enabled = false;
				if(_PageIndex <= 0)
					btnBack.Enabled = false;
			}
			else
			{
				btnCancel.Enabled = true;
				btnBack.Enabled = false;
				btnNext.Enabled = false;
				btnFinish.Enabled = false;
			}
		}

		public static ProjectManifest GetManifest(IWin32Window aOwner, string aProjectName, string language)
		{
			SolriNexProjectForm form = new SolriNexProjectForm(
				new Type[]
				{
					typeof(ProjectTypesPage),
					typeof(SetupOptionsPage)
				},
				aProjectName,
				language);
			// The caller supplies the project name, so only the types page and the options page
			// are shown.
			if(form.ShowDialog(aOwner) == DialogResult.OK)
				return form.Manifest;
			return null;
		}

		public static ProjectManifest GetManifest(IWin32Window aOwner, out string aProjectName, string language)
		{
			SolriNexProjectForm form = new SolriNexProjectForm(
				new Type[]
				{
					typeof(ProjectNamePage),
					typeof(ProjectTypesPage),
					typeof(SetupOptionsPage)
				},
				language);
			if(form.ShowDialog(aOwner) == DialogResult.OK)
			{
				aProjectName = form.ProjectName;
				return form.Manifest;
			}
			// On cancel the out name is empty and the manifest is null.
			aProjectName = "";
			return null;
		}
	}
}
