using System;
using System.Collections;
using System.Reflection;
using DevExpress.SolriNex.Menus;
using DevExpress.SolriNex.VSCore;

namespace DevExpress.SolriNex.Core
{
	public sealed partial class SolriNex
	{
		static readonly MenuServices _Menus = new MenuServices();
		static readonly WindowServices _Windows = new WindowServices();

		public static MenuServices Menus { get { return _Menus; } }
		public static WindowServices Windows { get { return _Windows; } }
	}

	/// <summary>The add-in's own menus.</summary>
	public class MenuServices
	{
		readonly AddInMenu _ZenmeRix = new AddInMenu();
		public AddInMenu ZenmeRix { get { return _ZenmeRix; } }
	}
	/// <summary>The add-in's menu on the IDE's main menu; the add-in's start sets its bar.</summary>
	public class AddInMenu
	{
		MenuBar _Bar;
		public MenuBar Bar { get { return _Bar; } set { _Bar = value; } }
	}

	/// <summary>The IDE's windows.</summary>
	public class WindowServices
	{
		/// <summary>The IDE's active window; null before the IDE is connected.</summary>
		public EnvDTE.Window Active
		{
			get
			{
				EnvDTE.DTE dte = Manager.DTE;
				return dte == null ? null : dte.ActiveWindow;
			}
		}
		/// <summary>True for a document window in the HTML editor's source view.</summary>
		public bool IsHTMLCodeWindow(EnvDTE.Window window)
		{
			if (window == null || window.Type != EnvDTE.vsWindowType.vsWindowTypeDocument)
				return false;
			EnvDTE.Document document = window.Document;
			if (document == null)
				return false;
			return string.Equals(document.Language, "HTML", StringComparison.OrdinalIgnoreCase);
		}
	}

	public partial class ToolWindowServices
	{
		readonly Hashtable _Windows = new Hashtable();

		/// <summary>The registered type with that GUID; null when none is.</summary>
		public Type FindType(Guid guid)
		{
			foreach (Type type in _Types)
				if (type.GUID == guid)
					return type;
			return null;
		}
		/// <summary>The title a tool window type declares with its Title attribute, else its name.</summary>
		public static string GetTitle(Type type)
		{
			foreach (CustomAttributeData data in CustomAttributeData.GetCustomAttributes(type))
				if (data.Constructor.DeclaringType.Name == "TitleAttribute" && data.ConstructorArguments.Count == 1)
					return data.ConstructorArguments[0].Value as string;
			return type.Name;
		}
		/// <summary>Shows the registered tool window with that GUID, creating it in the IDE the
		/// first time; null when no such window is registered.</summary>
		public EnvDTE.Window Show(Guid guid)
		{
			EnvDTE.Window window = _Windows[guid] as EnvDTE.Window;
			if (window == null)
			{
				Type type = FindType(guid);
				if (type == null || Manager.DTE == null)
					return null;
				object control = null;
				EnvDTE80.Windows2 windows = (EnvDTE80.Windows2)Manager.DTE.Windows;
				window = windows.CreateToolWindow2(Manager.AddIn, type.Assembly.Location, type.FullName, GetTitle(type), guid.ToString("B"), ref control);
				_Windows[guid] = window;
			}
			window.Visible = true;
			return window;
		}
		/// <summary>Hides the tool window with that GUID; null when it was never shown.</summary>
		public EnvDTE.Window Hide(Guid guid)
		{
			EnvDTE.Window window = _Windows[guid] as EnvDTE.Window;
			if (window != null)
				window.Visible = false;
			return window;
		}
	}
}
