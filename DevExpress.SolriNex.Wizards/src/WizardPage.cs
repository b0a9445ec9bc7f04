/*
 * Base class for the pages hosted by SolriNexProjectForm. The form calls the virtual hooks around
 * navigation and reads the virtual properties to enable buttons, pick the accept button and
 * compute the next or previous index; subclasses override them. Manifest, ProjectName and
 * UpdateButtons reach through to the owning form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DevExpress.SolriNex.Wizards
{
	[ComVisible(false)]
	public class WizardPage : UserControl
	{
		private SolriNexProjectForm _Form;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		
		private bool _FirstView = true;

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public WizardPage()
		{
			InitializeComponent();
		}
		/// <summary>
		/// The form creates pages through Activator with itself as the only argument, so subclasses
		/// need a constructor with this signature.
		/// </summary>
		public WizardPage(SolriNexProjectForm aForm)
		{
			_Form = aForm;
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			// 
			// WizardPage
			// 
			this.Name = "WizardPage";
			this.Size = new System.Drawing.Size(478, 320);
		}
		#endregion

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

		/// <summary>
		/// Asks the form to reread this page's Is...Enabled and AcceptButton values.
		/// </summary>
		protected void UpdateButtons()
		{
			_Form.UpdateButtons();
		}

		#region Properties
		protected ProjectManifest Manifest 
		{
			get{ return _Form.Manifest; }
		}

		protected string ProjectName
		{
			get { return _Form.ProjectName; }
			set { _Form.ProjectName = value; }
		}

		public bool ProjectNameDefined
		{
			get { return _Form.ProjectNameDefined; }
		}
		#endregion

		#region Events
		public virtual void Entered()
		{
		}
		public virtual void Exited()
		{
		}
		public virtual void CancelClicked()
		{
		}
		public virtual void BackClicked()
		{
		}
		public virtual void FinishClicked()
		{
		}
		public virtual void NextClicked()
		{
		}
		#endregion

		#region Properties
		[Browsable(false)]
		public bool FirstView
		{
			get { return _FirstView; }
			set { _FirstView = value; }
		}
		/// <summary>
		/// Returns Finish by default; the form maps this value onto its own AcceptButton.
		/// </summary>
		public virtual ButtonKind AcceptButton
		{
			get { return ButtonKind.Finish; }
		}

		[Browsable(false)]
		public virtual bool IsCancelEnabled
		{
			get { return true; }
		}
		[Browsable(false)]
		public virtual bool IsBackEnabled
		{
			get { return true; }
		}
		[Browsable(false)]
		public virtual bool IsNextEnabled
		{
			get { return true; }
		}
		[Browsable(false)]
		public virtual bool IsFinishEnabled
		{
			get { return true; }
		}

		/// <summary>
		/// The form subtracts this value from the current index on Back and adds NextPageOffset on
		/// Next, so a larger value skips pages.
		/// </summary>
		[Browsable(false)]
		public virtual int BackPageOffset
		{
			get { return 1; }
		}

		[Browsable(false)]
		public virtual int NextPageOffset
		{
			get { return 1; }
		}
		#endregion
	}
}
