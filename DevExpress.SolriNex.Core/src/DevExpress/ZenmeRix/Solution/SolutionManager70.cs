/*
 * Listens to Visual Studio solution build events and relays them. Initialize runs the base setup
 * and then registers this object with VsSolutionBuildManager, keeping the cookie that ShutDown
 * uses to unregister before the base teardown. Build begin and done raise SolutionBuildStarting
 * and SolutionBuildDone on EventNexus, a solution-level active configuration change is passed on
 * by name, and the remaining callbacks only return S_OK.
 */
using System;
using DevExpress.ZenmeRix;
using EnvDTE;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.VSIP;
using DevExpress.SolriNex.Interop;
using DevExpress.SolriNex.Interop.Services;

namespace DevExpress.ZenmeRix.Solution
{
	public class SolutionManager70:SolutionManager, IVsUpdateSolutionEvents2
	{
		const int S_OK = 0;
		/// <summary>
		/// Cookie returned by AdviseUpdateSolutionEvents; ShutDown passes it back to unregister.
		/// </summary>
		uint _UpdateSolutionEventsCookie = 0;
		protected override void Initialize(DTE dte)
		{
			base.Initialize(dte);
			VsSolutionBuildManager.AdviseUpdateSolutionEvents(this, out this._UpdateSolutionEventsCookie);
		}
		protected override void ShutDown()
		{
			VsSolutionBuildManager.UnadviseUpdateSolutionEvents(this._UpdateSolutionEventsCookie);
			base.ShutDown();
		}
		#region IVsUpdateSolutionEvents2 Members

		public int UpdateSolution_Cancel()
		{
			return S_OK;
		}

		public int UpdateSolution_Done(bool fSucceeded, bool fModified, bool fCancelCommand)
		{
			EventNexus.OnSolutionBuildDone(new SolutionBuildDoneEventArgs());
			return S_OK;
		}

		/// <summary>
		/// pfCancelUpdate is left unchanged, so this method does not cancel the build.
		/// </summary>
		public int UpdateSolution_Begin(ref bool pfCancelUpdate)
		{
			EventNexus.OnSolutionBuildStarting(new SolutionBuildStartingEventArgs());
			return S_OK;
		}

		/// <summary>
		/// Acts only when the hierarchy pointer is zero, a solution is present and that solution
		/// has an active configuration; the configuration's name goes to
		/// OnActiveConfigurationChanged.
		/// </summary>
		public int OnActiveProjectCfgChange(IntPtr pIVsHierarchy)
		{
			if (pIVsHierarchy == IntPtr.Zero && this.DTE.Solution != null)
			{
				SolutionBuild soluitonBuild = this.DTE.Solution.SolutionBuild;
				if (soluitonBuild != null && soluitonBuild.ActiveConfiguration != null)
					this.OnActiveConfigurationChanged(soluitonBuild.ActiveConfiguration.Name);
			}
			return S_OK;
		}

		public int UpdateSolution_StartUpdate(ref bool pfCancelUpdate)
		{
			return S_OK;
		}
		public int UpdateProjectCfg_Begin(IntPtr pHierProj, IntPtr pCfgProj, IntPtr pCfgSln, uint dwAction, ref bool pfCancel)
		{
			return S_OK;
		}
		public int UpdateProjectCfg_Done(IntPtr pHierProj, IntPtr pCfgProj, IntPtr pCfgSln, uint dwAction, bool fSuccess, bool fCancel)
		{
			return S_OK;
		}
		#endregion
	}
}
