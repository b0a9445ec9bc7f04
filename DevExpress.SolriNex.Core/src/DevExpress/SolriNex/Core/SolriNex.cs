using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.SolriNex.Common;

namespace DevExpress.SolriNex.Core
{
	/// <summary>The framework's entry point: the loader, the options, tool window and view pane
	/// registries, the UI thread's synchronizing object and the idle timer switch.</summary>
	public sealed partial class SolriNex
	{
		static ILoaderEngine _LoaderEngine;
		static ISynchronizeInvoke _Synchronization;
		static readonly OptionsServices _Options = new OptionsServices();
		static readonly ToolWindowServices _ToolWindows = new ToolWindowServices();
		static readonly ViewPaneServices _ViewPane = new ViewPaneServices();
		static int _IdleTimerDisabledCount;

		private SolriNex() { }

		public static ILoaderEngine LoaderEngine { get { return _LoaderEngine; } set { _LoaderEngine = value; } }
		public static ISynchronizeInvoke Synchronization { get { return _Synchronization; } set { _Synchronization = value; } }
		public static OptionsServices Options { get { return _Options; } }
		public static ToolWindowServices ToolWindows { get { return _ToolWindows; } }
		public static ViewPaneServices ViewPane { get { return _ViewPane; } }

		/// <summary>Suspends the idle timer (e.g. while a plug-in loads); calls nest and pair with
		/// <see cref="ResumeIdleTimer"/>.</summary>
		public static void DisableIdleTimer()
		{
			_IdleTimerDisabledCount++;
		}
		public static void ResumeIdleTimer()
		{
			if (_IdleTimerDisabledCount > 0)
				_IdleTimerDisabledCount--;
		}
		/// <summary>False while a disable is in force; the host's idle timer fires only when true.</summary>
		public static bool IdleTimerEnabled { get { return _IdleTimerDisabledCount == 0; } }
	}

	/// <summary>The options pages the loader registered and the storage behind them.</summary>
	public class OptionsServices
	{
		ArrayList _Pages = new ArrayList();

		public void Register(Type pageType)
		{
			if (pageType == null)
				throw new ArgumentNullException("pageType");
			if (!_Pages.Contains(pageType))
				_Pages.Add(pageType);
		}
		public Type[] Pages { get { return (Type[])_Pages.ToArray(typeof(Type)); } }
		public DecoupledStorage GetStorage(string category, string pageName)
		{
			return new DecoupledStorage(category, pageName);
		}
		/// <summary>Tells every listener that the options were changed (by another process) and must be read again.</summary>
		public void ReloadAll()
		{
			EventNexus.OnOptionsChanged(new OptionsChangedEventArgs(Pages));
		}
	}

	/// <summary>The tool window types the loader registered.</summary>
	public class ToolWindowServices
	{
		ArrayList _Types = new ArrayList();

		public void Register(Type windowType)
		{
			if (windowType == null)
				throw new ArgumentNullException("windowType");
			if (!_Types.Contains(windowType))
				_Types.Add(windowType);
		}
		public Type[] Types { get { return (Type[])_Types.ToArray(typeof(Type)); } }
	}

	/// <summary>The view pane types the loader registered.</summary>
	public class ViewPaneServices
	{
		ArrayList _Types = new ArrayList();

		public void Register(Type paneType)
		{
			if (paneType == null)
				throw new ArgumentNullException("paneType");
			if (!_Types.Contains(paneType))
				_Types.Add(paneType);
		}
		public Type[] Types { get { return (Type[])_Types.ToArray(typeof(Type)); } }
	}
}
