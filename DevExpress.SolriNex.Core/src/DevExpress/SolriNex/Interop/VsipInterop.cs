/*
 * Declares the product's own form of the IDE's solution build events and registers a sink for them
 * with the IDE's solution build manager. AdviseUpdateSolutionEvents wraps the sink in an adapter
 * that the IDE calls: it turns int flags into booleans, writes cancel flags back as ints, and
 * hands hierarchies and configurations on as IUnknown pointers that are released as soon as the
 * sink returns. The cookie from advising is what UnadviseUpdateSolutionEvents takes to stop the
 * events.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using DevExpress.SolriNex.Core;
using VsShell = Microsoft.VisualStudio.Shell.Interop;

namespace DevExpress.SolriNex.Interop
{
	/// <summary>The interop layer: the product's own declarations of the IDE's COM interfaces and the
	/// services behind them.</summary>
	internal sealed class InteropNamespace
	{
		private InteropNamespace() { }
	}
}

namespace DevExpress.SolriNex.Interop.VSIP
{
	/// <summary>The solution build events (IVsUpdateSolutionEvents2) with boolean flags and raw
	/// hierarchy and configuration pointers.</summary>
	public interface IVsUpdateSolutionEvents2
	{
		int UpdateSolution_Begin(ref bool pfCancelUpdate);
		int UpdateSolution_Done(bool fSucceeded, bool fModified, bool fCancelCommand);
		int UpdateSolution_StartUpdate(ref bool pfCancelUpdate);
		int UpdateSolution_Cancel();
		int OnActiveProjectCfgChange(IntPtr pIVsHierarchy);
		int UpdateProjectCfg_Begin(IntPtr pHierProj, IntPtr pCfgProj, IntPtr pCfgSln, uint dwAction, ref bool pfCancel);
		int UpdateProjectCfg_Done(IntPtr pHierProj, IntPtr pCfgProj, IntPtr pCfgSln, uint dwAction, bool fSuccess, bool fCancel);
	}
}

namespace DevExpress.SolriNex.Interop.Services
{
	using DevExpress.SolriNex.Interop.VSIP;

	/// <summary>The IDE's solution build manager (SVsSolutionBuildManager): advises a sink of the
	/// build events through an adapter that turns the IDE's int flags and hierarchies into the
	/// sink's booleans and pointers.</summary>
	public sealed class VsSolutionBuildManager
	{
		private VsSolutionBuildManager() { }

		static VsShell.IVsSolutionBuildManager2 GetManager()
		{
			// The as cast gives null when the service object lacks IVsSolutionBuildManager2.
			return Core.Services.GetService<VsShell.SVsSolutionBuildManager, VsShell.IVsSolutionBuildManager2>() as VsShell.IVsSolutionBuildManager2;
		}
		public static void AdviseUpdateSolutionEvents(IVsUpdateSolutionEvents2 events, out uint cookie)
		{
			// The cookie stays 0 when no manager is found, and UnadviseUpdateSolutionEvents
			// ignores 0.
			cookie = 0;
			VsShell.IVsSolutionBuildManager2 manager = GetManager();
			if (manager == null)
				return;
			// The adapter, not the sink, is registered, so the IDE only ever reaches the sink
			// through it.
			manager.AdviseUpdateSolutionEvents(new UpdateSolutionEventsAdapter(events), out cookie);
		}
		public static void UnadviseUpdateSolutionEvents(uint cookie)
		{
			if (cookie == 0)
				return;
			VsShell.IVsSolutionBuildManager2 manager = GetManager();
			if (manager != null)
				manager.UnadviseUpdateSolutionEvents(cookie);
		}

		sealed class UpdateSolutionEventsAdapter : VsShell.IVsUpdateSolutionEvents2
		{
			readonly IVsUpdateSolutionEvents2 _Events;
			public UpdateSolutionEventsAdapter(IVsUpdateSolutionEvents2 events)
			{
				_Events = events;
			}
			static IntPtr Pointer(object o)
			{
				// Marshal.GetIUnknownForObject adds a reference, so every pointer made here is
				// released by Release in a finally once the sink returns.
				return o == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(o);
			}
			static void Release(IntPtr p)
			{
				if (p != IntPtr.Zero)
					Marshal.Release(p);
			}
			public int UpdateSolution_Begin(ref int pfCancelUpdate)
			{
				// A nonzero flag reads as true; the sink's answer is written back as 1 or 0 for
				// the IDE.
				bool cancel = pfCancelUpdate != 0;
				int hr = _Events.UpdateSolution_Begin(ref cancel);
				pfCancelUpdate = cancel ? 1 : 0;
				return hr;
			}
			public int UpdateSolution_Done(int fSucceeded, int fModified, int fCancelCommand)
			{
				// Each int flag is passed on as true when nonzero.
				return _Events.UpdateSolution_Done(fSucceeded != 0, fModified != 0, fCancelCommand != 0);
			}
			public int UpdateSolution_StartUpdate(ref int pfCancelUpdate)
			{
				bool cancel = pfCancelUpdate != 0;
				int hr = _Events.UpdateSolution_StartUpdate(ref cancel);
				pfCancelUpdate = cancel ? 1 : 0;
				return hr;
			}
			public int UpdateSolution_Cancel()
			{
				return _Events.UpdateSolution_Cancel();
			}
			public int OnActiveProjectCfgChange(VsShell.IVsHierarchy pIVsHierarchy)
			{
				IntPtr p = Pointer(pIVsHierarchy);
				try
				{
					return _Events.OnActiveProjectCfgChange(p);
				}
				finally
				{
					Release(p);
				}
			}
			public int UpdateProjectCfg_Begin(VsShell.IVsHierarchy pHierProj, VsShell.IVsCfg pCfgProj, VsShell.IVsCfg pCfgSln, uint dwAction, ref int pfCancel)
			{
				// All three pointers are released below, so a sink that keeps one past the call
				// has to add its own reference.
				IntPtr h = Pointer(pHierProj), p = Pointer(pCfgProj), s = Pointer(pCfgSln);
				try
				{
					bool cancel = pfCancel != 0;
					int hr = _Events.UpdateProjectCfg_Begin(h, p, s, dwAction, ref cancel);
					pfCancel = cancel ? 1 : 0;
					return hr;
				}
				finally
				{
					Release(h);
					Release(p);
					Release(s);
				}
			}
			public int UpdateProjectCfg_Done(VsShell.IVsHierarchy pHierProj, VsShell.IVsCfg pCfgProj, VsShell.IVsCfg pCfgSln, uint dwAction, int fSuccess, int fCancel)
			{
				IntPtr h = Pointer(pHierProj), p = Pointer(pCfgProj), s = Pointer(pCfgSln);
				try
				{
					return _Events.UpdateProjectCfg_Done(h, p, s, dwAction, fSuccess != 0, fCancel != 0);
				}
				finally
				{
					Release(h);
					Release(p);
					Release(s);
				}
			}
		}
	}
}

namespace DevExpress.SolriNex.Interop.OLE
{
	/// <summary>The product's name for the IDE's OLE service provider.</summary>
	public interface IServiceProvider : Microsoft.VisualStudio.OLE.Interop.IServiceProvider
	{
	}
}
