/*
 * Extends SolutionManager with Visual Studio solution build events by registering itself with the
 * build manager as an IVsUpdateSolutionEvents2 sink. The start and finish of a build are
 * republished through EventNexus, and a solution-level active configuration change is reported by
 * name. Every callback returns 0.
 */
using System;
using EnvDTE;
using DevExpress.SolriNex.Diagnostics.Error;
using DevExpress.SolriNex.Diagnostics.Native;
using DevExpress.SolriNex.Interop.VSIP;
using DevExpress.SolriNex.Core;
using DevExpress.SolriNex.Interop.Services;

namespace DevExpress.ZenmeRix.Solution
{
    public class SolutionManager71 : SolutionManager, IVsUpdateSolutionEvents2
    {
		#region Member Variables
        /// <summary>
        /// Cookie returned by AdviseUpdateSolutionEvents, needed to unregister in ShutDown.
        /// </summary>
        uint _UpdateSolutionEventsCookie = 0;
		#endregion
		
		#region Protected Methods
		protected override void Initialize(DTE dte)
        {
            base.Initialize(dte);
            // Registers only after base initialization has completed.
            VsSolutionBuildManager.AdviseUpdateSolutionEvents(this, out _UpdateSolutionEventsCookie);
        }
        protected override void ShutDown()
        {
			// Unregisters before the base shuts down.
			VsSolutionBuildManager.UnadviseUpdateSolutionEvents(_UpdateSolutionEventsCookie);
            base.ShutDown();
        }
		#endregion

		#region VSIP service members

        #region UpdateSolutionEvents2 Members
        public int UpdateSolution_Cancel()
        {
            return 0;
        }
        /// <summary>
        /// Raises the build-done event whatever the success, modified and cancel flags say; the
        /// flags are not passed on.
        /// </summary>
        public int UpdateSolution_Done(bool fSucceeded, bool fModified, bool fCancelCommand)
        {
            EventNexus.OnSolutionBuildDone(new SolutionBuildDoneEventArgs());
            return 0;
        }
        public int UpdateSolution_Begin(ref bool pfCancelUpdate)
        {
            EventNexus.OnSolutionBuildStarting(new SolutionBuildStartingEventArgs());
            return 0;
        }
        public int OnActiveProjectCfgChange(IntPtr pIVsHierarchy)
        {
			// Only a zero hierarchy pointer is handled. Solution, SolutionBuild and
			// ActiveConfiguration are each null-checked before the configuration name is reported.
			if (pIVsHierarchy == IntPtr.Zero)
			{
				if (DTE.Solution != null)
				{
					SolutionBuild build = DTE.Solution.SolutionBuild;

					if (build != null)
					{
						if (build.ActiveConfiguration != null)
						{
							OnActiveConfigurationChanged(build.ActiveConfiguration.Name);
						}
					}
				}
			}
            return 0;
        }

        #region Unused
        public int UpdateSolution_StartUpdate(ref bool pfCancelUpdate)
        {
            return 0;
        }
        public int UpdateProjectCfg_Begin(IntPtr pHierProj, IntPtr pCfgProj, IntPtr pCfgSln, uint dwAction, ref bool pfCancel)
        {
            return 0;
        }
        public int UpdateProjectCfg_Done(IntPtr pHierProj, IntPtr pCfgProj, IntPtr pCfgSln, uint dwAction, bool fSuccess, bool fCancel)
        {
            return 0;
        }
        #endregion
       
        #endregion

        #endregion
    }
}
