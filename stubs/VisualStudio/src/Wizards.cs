// Stands in for the IDE (Visual Studio): how it starts a wizard. DTE.LaunchWizard reads the .vsz
// file (Wizard=<ProgID>, Param=<value> lines), creates the wizard class by its ProgID (through the
// ProgID lookup that stands in for COM activation) and calls IDTWizard.Execute. "devenv /wizard"
// stands in for the New Project and Add New Item dialogs that launch one (see WizardLauncher).
using System;
using System.Collections;
using System.IO;
using EnvDTE;

namespace VisualStudio
{
	public partial class Dte
	{
		/// <summary>The IDE's program file.</summary>
		public string FullName { get { return new Uri(typeof(Dte).Assembly.CodeBase).LocalPath; } }

		/// <summary>The document window last activated.</summary>
		internal DteDocumentWindow ActiveDocumentWindow { get; set; }

		public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams)
		{
			string progID = null;
			ArrayList custom = new ArrayList();
			foreach (string line in File.ReadAllLines(VSZFile))
			{
				int equals = line.IndexOf('=');
				if (equals < 0)
					continue;
				string key = line.Substring(0, equals).Trim();
				string value = line.Substring(equals + 1).Trim();
				if (value.Length > 1 && value[0] == '"' && value[value.Length - 1] == '"')
					value = value.Substring(1, value.Length - 2);
				if (string.Equals(key, "Wizard", StringComparison.OrdinalIgnoreCase))
					progID = value;
				else if (string.Equals(key, "Param", StringComparison.OrdinalIgnoreCase))
					custom.Add(value);
			}
			if (progID == null)
				throw new ArgumentException("The file " + VSZFile + " names no wizard.");
			IDTWizard wizard = (IDTWizard)Activator.CreateInstance(ComActivation.ProgIDLookup.GetTypeFromProgID(progID, true));
			object[] customParams = custom.ToArray();
			wizardResult result = wizardResult.wizardResultFailure;
			wizard.Execute(this, IntPtr.Zero, ref ContextParams, ref customParams, ref result);
			return result;
		}
	}

	/// <summary>
	/// "devenv /wizard file.vsz target name [/silent]": what the IDE's dialogs do when the user picks
	/// a wizard's entry. When target is a project file, Add New Item: the project is opened and the
	/// wizard adds the item name to it. Otherwise New Project: target is the location, and the
	/// project name goes into its own folder there, in a new solution. The wizard runs against
	/// version 7.1 of the IDE, whose result is printed; then the IDE quits.
	/// </summary>
	public static class WizardLauncher
	{
		const string vsWizardNewProject = "{0F90E1D0-4999-11D1-B6D1-00A0C90F2744}";
		const string vsWizardAddItem = "{0F90E1D1-4999-11D1-B6D1-00A0C90F2744}";

		public static int Run(string[] args)
		{
			if (args.Length < 4)
			{
				Console.Error.WriteLine("usage: devenv /wizard file.vsz (project-file | location) name [/silent]");
				return 1;
			}
			string vsz = Path.GetFullPath(args[1]), target = Path.GetFullPath(args[2]), name = args[3];
			// The dialogs refuse an empty name before any wizard runs.
			if (name.Trim().Length == 0)
			{
				Console.Error.WriteLine("Enter a name.");
				return 1;
			}
			bool silent = args.Length > 4 && string.Equals(args[4], "/silent", StringComparison.OrdinalIgnoreCase);
			Dte dte = new Dte71();
			object[] context;
			if (File.Exists(target))
			{
				Project project = dte.Solution.AddFromFile(target, true);
				context = new object[] { vsWizardAddItem, project.Name, project.ProjectItems, Path.GetDirectoryName(target), name, dte.InstallDir, silent };
			}
			else
				context = new object[] { vsWizardNewProject, name, Path.Combine(target, name), dte.InstallDir, true, name, silent };
			wizardResult result = dte.LaunchWizard(vsz, ref context);
			Console.WriteLine(result);
			if (dte.ActiveDocumentWindow != null)
				Console.WriteLine("Active document: " + dte.ActiveDocumentWindow.File);
			dte.Quit();
			return result == wizardResult.wizardResultSuccess ? 0 : 1;
		}
	}
}
