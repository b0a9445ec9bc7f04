using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using EnvDTE;
using DevExpress.SolriNex.Common;
using DevExpress.SolriNex.Diagnostics.Wizards;

namespace DevExpress.SolriNex.Wizards.Base
{
	/// <summary>
	/// Base of the wizards the IDE starts from .vsz files: it keeps the IDE's context (the DTE,
	/// the owner window and the context parameters) and hands the custom parameters to the
	/// derived wizard. Templates are read from the WizardTemplates\&lt;language&gt; folder beside
	/// this assembly; the language is "CSharp" or "Basic".
	/// </summary>
	public abstract class BaseWizard : IDTWizard
	{
		#region Nested types
		/// <summary>A template token: %Name% in a template is replaced with Value.</summary>
		public struct TemplateArgument
		{
			public readonly string Name;
			public readonly string Value;

			public TemplateArgument(string name, string value)
			{
				Name = name;
				Value = value;
			}
		}

		private class OwnerWindow : IWin32Window
		{
			private readonly IntPtr _Handle;
			public OwnerWindow(IntPtr handle) { _Handle = handle; }
			public IntPtr Handle { get { return _Handle; } }
		}
		#endregion

		public const string CSharpProjectKind = "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}";
		public const string BasicProjectKind = "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}";

		protected string _Language = "CSharp";
		private DTE _ApplicationObject;
		private IWin32Window _Owner;
		private object[] _ContextParams = new object[0];

		/// <summary>
		/// Called by the IDE. ContextParams[0] is the wizard kind; the rest depend on it (see
		/// the derived bases).
		/// </summary>
		public void Execute(object Application, IntPtr hwndOwner, ref object[] ContextParams, ref object[] CustomParams, ref wizardResult retval)
		{
			_ApplicationObject = (DTE)Application;
			_Owner = hwndOwner == IntPtr.Zero ? null : new OwnerWindow(hwndOwner);
			_ContextParams = ContextParams == null ? new object[0] : ContextParams;
			ReadContext();
			retval = Execute(CustomParams);
		}

		/// <summary>Reads the context parameters into the wizard's properties.</summary>
		protected virtual void ReadContext()
		{
		}

		protected abstract wizardResult Execute(object[] aCustomParams);

		protected object ContextParam(int index)
		{
			return index < _ContextParams.Length ? _ContextParams[index] : null;
		}

		internal static string LanguageOfProjectKind(string kind)
		{
			return string.Equals(kind, BasicProjectKind, StringComparison.OrdinalIgnoreCase) ? "Basic" : "CSharp";
		}

		#region Properties
		protected DTE ApplicationObject
		{
			get { return _ApplicationObject; }
		}
		protected IWin32Window Owner
		{
			get { return _Owner; }
		}
		protected string Language
		{
			get { return _Language; }
		}
		/// <summary>The project's name (ContextParams[1]).</summary>
		protected virtual string ProjectName
		{
			get { return ContextParam(1) as string; }
		}
		protected string TemplatePath
		{
			get { return Path.Combine(Path.Combine(Path.GetDirectoryName(new Uri(typeof(BaseWizard).Assembly.CodeBase).LocalPath), "WizardTemplates"), Language); }
		}
		protected string CodeFileExtension
		{
			get { return Language == "Basic" ? ".vb" : ".cs"; }
		}
		#endregion

		#region Template helpers
		/// <summary>
		/// Adds a reference to the project: an assembly of the add-in's install folder by its
		/// full path, any other by its name. Null when the project refuses it.
		/// </summary>
		protected VSLangProj.Reference AddReference(Project project, string assemblyFile)
		{
			try
			{
				string path = Path.Combine(new ZenmeRixPaths().InstallPath, assemblyFile);
				if (!File.Exists(path))
					path = assemblyFile;
				return ((VSLangProj.VSProject)project.Object).References.Add(path);
			}
			catch (Exception ex)
			{
				Log.SendException("Error adding the reference " + assemblyFile, ex);
				return null;
			}
		}

		/// <summary>The item's file on disk.</summary>
		protected static string GetFileName(ProjectItem item)
		{
			return item.get_FileNames(1);
		}
		protected static string ReadText(ProjectItem item)
		{
			return File.ReadAllText(GetFileName(item));
		}
		protected static void WriteText(ProjectItem item, string text)
		{
			File.WriteAllText(GetFileName(item), text, Encoding.UTF8);
		}

		/// <summary>Replaces each %Name% in the item's text with its value.</summary>
		protected void ReplaceArguments(ProjectItem item, params TemplateArgument[] args)
		{
			StringBuilder text = new StringBuilder(ReadText(item));
			foreach (TemplateArgument arg in args)
				text.Replace("%" + arg.Name + "%", arg.Value);
			WriteText(item, text.ToString());
		}
		#endregion
	}
}
