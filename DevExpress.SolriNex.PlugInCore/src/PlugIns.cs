using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.SolriNex.Core;

namespace DevExpress.SolriNex.PlugInCore
{
	/// <summary>The title a tool window shows (and the name it is found by).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class TitleAttribute : Attribute
	{
		string _Title;

		public TitleAttribute(string title)
		{
			_Title = title;
		}
		public string Title { get { return _Title; } }
	}

	public enum UserLevel
	{
		NewUser,
		Advanced,
		PowerUser
	}

	/// <summary>The user level from which an options page is meant to be shown.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class UserLevelAttribute : Attribute
	{
		UserLevel _Level;

		public UserLevelAttribute(UserLevel level)
		{
			_Level = level;
		}
		public UserLevel Level { get { return _Level; } }
	}

	/// <summary>A plug-in component: the loader creates it when its assembly loads, then calls
	/// InitializePlugIn, and FinalizePlugIn when it unloads.</summary>
	public partial class StandardPlugIn : Component, IPlugIn, ISupportInitialize
	{
		public virtual void InitializePlugIn()
		{
		}
		public virtual void FinalizePlugIn()
		{
		}
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
	}

	/// <summary>
	/// A plug-in shown as a tool window. The loader registers its type; the IDE creates the control
	/// when the window is first shown. It is initialized when it first becomes visible (before
	/// WindowShow), WindowShow is raised each time the window is shown, and it is finalized when disposed.
	/// </summary>
	public class ToolWindowPlugIn : UserControl, IToolWindowPlugIn, ISupportInitialize
	{
		bool _Initialized;
		Image _Image;
		Color _ImageBackColor = Color.Empty;

		public event EventHandler WindowShow;

		public virtual void InitializePlugIn()
		{
			_Initialized = true;
		}
		public virtual void FinalizePlugIn()
		{
			_Initialized = false;
		}
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}

		/// <summary>The title of its Title attribute, else the class name.</summary>
		public string Title
		{
			get
			{
				TitleAttribute[] titles = (TitleAttribute[])GetType().GetCustomAttributes(typeof(TitleAttribute), true);
				return titles.Length > 0 ? titles[0].Title : GetType().Name;
			}
		}
		/// <summary>The window's icon.</summary>
		public Image Image { get { return _Image; } set { _Image = value; } }
		/// <summary>The color of Image shown as transparent.</summary>
		public Color ImageBackColor { get { return _ImageBackColor; } set { _ImageBackColor = value; } }

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			if (!Visible || Parent == null)
				return;
			if (!_Initialized)
				InitializePlugIn();
			if (WindowShow != null)
				WindowShow(this, EventArgs.Empty);
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && _Initialized)
				FinalizePlugIn();
			base.Dispose(disposing);
		}
	}
}

namespace DevExpress.ZenmeRix.PlugInCore
{
	/// <summary>The events object a tool window's designer drops on it; it belongs to the
	/// window's components and holds nothing else.</summary>
	public class ZenmeRixEvents : Component, ISupportInitialize
	{
		public ZenmeRixEvents(IContainer container)
		{
			if (container != null)
				container.Add(this);
		}
		public void BeginInit()
		{
		}
		public void EndInit()
		{
		}
	}
}
