/*
 * Base for IDE-version-specific solution tracking: Start passes the automation object to
 * Initialize, which rejects null and stores it for derived classes; Stop runs ShutDown, which
 * clears it; configuration switches are reported through EventNexus.
 */
using System;
using DevExpress.SolriNex.Core;
using EnvDTE;

namespace DevExpress.ZenmeRix.Solution
{
	/// <summary>Follows the IDE's solution for one IDE version.</summary>
	public abstract class SolutionManager
	{
		DTE _DTE;

		protected virtual void Initialize(DTE dte)
		{
			if (dte == null)
				throw new ArgumentNullException("dte");
			_DTE = dte;
		}
		protected virtual void ShutDown()
		{
			_DTE = null;
		}
		internal void Start(DTE dte)
		{
			Initialize(dte);
		}
		internal void Stop()
		{
			ShutDown();
		}
		protected DTE DTE { get { return _DTE; } }
		protected void OnActiveConfigurationChanged(string configurationName)
		{
			EventNexus.OnActiveConfigurationChanged(new ActiveConfigurationChangedEventArgs(configurationName));
		}
	}
}
