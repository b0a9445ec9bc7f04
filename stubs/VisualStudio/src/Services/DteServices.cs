// Stands in for the IDE (Visual Studio): its OLE service provider
// (Microsoft.VisualStudio.OLE.Interop.IServiceProvider on the automation object). It serves the
// solution build manager (SVsSolutionBuildManager), the text manager (SVsTextManager) and the
// running document table (SVsRunningDocumentTable), each handed out as a COM pointer.
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace VisualStudio
{
	public partial class Dte : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
	{
		const int E_NOINTERFACE = unchecked((int)0x80004002);

		DteBuildManager buildManager;
		DteTextManager textManager;

		internal DteBuildManager BuildManager
		{
			get
			{
				if (buildManager == null)
					buildManager = new DteBuildManager(this);
				return buildManager;
			}
		}

		/// <summary>The service asked for by its GUID, as the interface riid names.</summary>
		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;
			object service;
			Type[] interfaces;
			if (guidService == typeof(SVsSolutionBuildManager).GUID)
			{
				service = BuildManager;
				interfaces = new Type[] { typeof(IVsSolutionBuildManager2), typeof(IVsSolutionBuildManager) };
			}
			else if (guidService == typeof(SVsTextManager).GUID)
			{
				if (textManager == null)
					textManager = new DteTextManager(this);
				service = textManager;
				interfaces = new Type[] { typeof(IVsTextManager) };
			}
			else if (guidService == typeof(SVsRunningDocumentTable).GUID)
			{
				service = new DteRunningDocumentTable(this);
				interfaces = new Type[] { typeof(IVsRunningDocumentTable) };
			}
			else
				return E_NOINTERFACE;
			foreach (Type type in interfaces)
				if (type.GUID == riid)
				{
					ppvObject = Marshal.GetIUnknownForObject(ComProxy.Create(service, interfaces));
					return 0;
				}
			return E_NOINTERFACE;
		}
	}

	/// <summary>
	/// The solution build manager: the sinks advised for the build events, told of each build of
	/// the solution (the built-in command Build.BuildSolution).
	/// </summary>
	public class DteBuildManager
	{
		readonly Dte dte;
		readonly System.Collections.Hashtable sinks = new System.Collections.Hashtable();
		uint lastCookie;

		internal DteBuildManager(Dte dte)
		{
			this.dte = dte;
		}

		public int AdviseUpdateSolutionEvents(IVsUpdateSolutionEvents pIVsUpdateSolutionEvents, out uint pdwCookie)
		{
			pdwCookie = ++lastCookie;
			sinks[pdwCookie] = pIVsUpdateSolutionEvents;
			return 0;
		}

		public int UnadviseUpdateSolutionEvents(uint dwCookie)
		{
			sinks.Remove(dwCookie);
			return 0;
		}

		IVsUpdateSolutionEvents[] Sinks
		{
			get
			{
				IVsUpdateSolutionEvents[] list = new IVsUpdateSolutionEvents[sinks.Count];
				sinks.Values.CopyTo(list, 0);
				return list;
			}
		}

		/// <summary>
		/// Builds the open solution: the sinks hear the start (any of them may cancel it), each
		/// project is built and the sinks hear the end with the outcome. Returns whether every
		/// project built.
		/// </summary>
		internal bool BuildSolution()
		{
			IVsUpdateSolutionEvents[] sinks = Sinks;
			int cancel = 0;
			foreach (IVsUpdateSolutionEvents sink in sinks)
				if (cancel == 0)
					sink.UpdateSolution_Begin(ref cancel);
			if (cancel != 0)
			{
				foreach (IVsUpdateSolutionEvents sink in sinks)
					sink.UpdateSolution_Cancel();
				return false;
			}
			foreach (IVsUpdateSolutionEvents sink in sinks)
				sink.UpdateSolution_StartUpdate(ref cancel);
			int built = 0, failed = 0;
			foreach (string error in dte.SolutionModel.Build())
			{
				if (error == null)
					built++;
				else
				{
					failed++;
					dte.BuildOutput(error);
				}
			}
			dte.BuildOutput(string.Format("========== Build: {0} succeeded, {1} failed ==========", built, failed));
			foreach (IVsUpdateSolutionEvents sink in sinks)
				sink.UpdateSolution_Done(failed == 0 ? 1 : 0, 1, 0);
			return failed == 0;
		}
	}
}
