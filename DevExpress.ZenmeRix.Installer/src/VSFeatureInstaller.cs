/*
 * Base installer that runs a feature once per installed Visual Studio configuration and logs its
 * work through the install context. Subclass constructors call AddConfiguration. The framework's
 * Install, Uninstall and Rollback then call the base Installer method and loop over the kept
 * configurations, setting currentCfg before each per-configuration call so overrides can read it.
 * The install loop rethrows errors, while the other loops log them and go on. LogEntry and LogExit
 * mark each method's start and end with the caller's name.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace DevExpress.ZenmeRix.Installer {
	public class VSFeatureInstaller : System.Configuration.Install.Installer {
		private static StreamWriter logWriter = null;
		/// <summary>
		/// Holds the configuration being processed; it is set only inside the loops below.
		/// </summary>
		protected VSConfiguration currentCfg = null;
		private bool isRollback = false;
		private ArrayList configurations = new ArrayList();

		public VSFeatureInstaller() : base() {}

		private string LogFilePath {
			get { return Context.Parameters["LogFile"]; }
		}
		protected virtual string LogFileName {
			get { return "ZenmeRixInstaller.log"; }
		}
		protected ArrayList Configurations {
			get { return configurations; }
		}
		protected bool IsRollback {
			get { return isRollback; }
		}
		/// <summary>
		/// Frame 0 is this method and frame 1 is LogEntry or LogExit, so frame 2 is the method
		/// whose entry or exit is being logged.
		/// </summary>
		private string GetProcName() {
			StackFrame sf = new StackTrace(0).GetFrame(2); 
			return sf.GetMethod().Name;
		}
		private StreamWriter GetLogWriter() {
			if (logWriter == null) {
				logWriter = new StreamWriter(LogFilePath, true);
				logWriter.WriteLine(string.Empty);
				logWriter.WriteLine(string.Empty);
				logWriter.WriteLine(new string('=', 80));
				logWriter.WriteLine(Assembly.GetExecutingAssembly().GetName().Version.ToString());
				logWriter.WriteLine(new string('=', 80));
				logWriter.Flush();
			}
			return logWriter;
		}
		/// <summary>
		/// A configuration whose DTE ProgID is not registered is left out, as is one whose check
		/// throws, so the later loops never see it.
		/// </summary>
		protected void AddConfiguration(VSConfiguration configuration) {
			LogEntry();
			try {
				LogMessage("Adding configuration: {0}", configuration.VersionString);
				if (!configuration.IsInstalled) {
					LogMessage("Configuration is not installed skipping!");
					return;
				}
				LogMessage("Configuration is installed!");
				configurations.Add(configuration);
			} catch(Exception e) {
				LogException(e);
			}
			LogExit();
		}
		protected virtual void InternalRollback(IDictionary savedState) {
			LogEntry();
			try {
				foreach(VSConfiguration configuration in configurations) {
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Rollback(configuration, savedState);
				}
			} catch(Exception e) {
				LogException(e);
			}
			LogExit();
		}
		protected virtual void InternalUninstall(IDictionary savedState) {
			LogEntry();
			try {
				foreach(VSConfiguration configuration in configurations) {
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Uninstall(configuration, savedState);
				}
			} catch(Exception e) {
				LogException(e);
			}
			LogExit();
		}
		/// <summary>
		/// Unlike the other loops, this one rethrows after logging, so the install fails and the
		/// framework can start its rollback.
		/// </summary>
		protected virtual void InternalInstall(IDictionary stateSaver) {
			LogEntry();
			try {
				foreach(VSConfiguration configuration in configurations) {
					currentCfg = configuration;
					LogMessage("currentConfiguration=" + currentCfg.VersionString);
					Install(configuration, stateSaver);
				}
			} catch(Exception e) {
				LogException(e);
				throw;
			}
			LogExit();
		}
		protected virtual void Install(VSConfiguration configuration, IDictionary stateSaver) {}
		protected virtual void Uninstall(VSConfiguration configuration, IDictionary stateSaver) {}
		protected virtual void Rollback(VSConfiguration configuration, IDictionary stateSaver) {}
		/// <summary>
		/// Adds a timestamp and the concrete type name, separated by tabs, and writes nothing while
		/// Context is null; formatting errors are logged, not thrown.
		/// </summary>
		protected void LogMessage(string message, params string[] args) {
			try {
				if (Context != null) {
					message = string.Format(message, args);
					string str = string.Format("{0}\t{1}\t{2}",
						DateTime.Now.ToString("yyyy.MM.dd HH.mm.ss"),
						this.GetType().Name,
						message);
					Context.LogMessage(str);
				}
			} catch(Exception e) {
				LogException(e);
			}
		}
		/// <summary>
		/// Logs the exception's text, message, source and stack trace, then recurses into each
		/// inner exception until it reaches null.
		/// </summary>
		protected void LogException(Exception e) {
			if (e == null)
				return;
			LogMessage("Exception:");
			LogMessage(e.ToString());
			LogMessage("Message:");
			LogMessage(e.Message);
			LogMessage("Source:");
			LogMessage(e.Source);
			LogMessage("StackTrace:");
			LogMessage(e.StackTrace);
			LogException(e.InnerException);
		}
		protected void LogEntry() {
			LogMessage(">\t" + GetProcName());
		}
		protected void LogExit() {
			LogMessage("<\t" + GetProcName());
		}
		#region Installer Members
		public override void Install(System.Collections.IDictionary stateSaver) {
			LogEntry();
			base.Install(stateSaver);
			InternalInstall(stateSaver);
			LogExit();
		}
		/// <summary>
		/// Sets IsRollback before the base rollback, so overrides can tell a rollback from a plain
		/// uninstall.
		/// </summary>
		public override void Rollback (System.Collections.IDictionary savedState) {
			LogEntry();
			isRollback = true;
			base.Rollback(savedState);
			InternalUninstall(savedState);
			LogExit();
		}
		public override void Uninstall(System.Collections.IDictionary savedState) {
			LogEntry();
			base.Uninstall (savedState);
			InternalUninstall(savedState);
			LogExit();
		}
		#endregion
	}
}
