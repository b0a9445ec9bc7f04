// Stands in for the IDE (Visual Studio): what a project's items and references tell of themselves
// (EnvDTE.ProjectItem Kind, ProjectItems and Properties with BuildAction; VSLangProj.Reference's
// identity, version and source project), read from the MSBuild project file. An item is a file on
// disk (Compile items compile, Content items are content) with no items below it; a reference's
// identity and version are those its Include names ("System.Xml, Version=2.0.0.0, ..."), a project
// reference's are its project's, and its source project is the solution's project at its Include.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Xml;
using EnvDTE;

namespace VisualStudio
{
	public partial class DteProjectItem
	{
		const string PhysicalFileKind = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";

		public string Kind { get { return PhysicalFileKind; } }

		/// <summary>The items below this one: none (the stand-in's items are files).</summary>
		public ProjectItems ProjectItems { get { return new DteProjectItems(project); } }

		/// <summary>BuildAction (VSLangProj.prjBuildAction: 1 compile, 2 content), FullPath and FileName.</summary>
		public Properties Properties
		{
			get
			{
				int buildAction = 0;
				foreach (XmlElement item in project.Select("/m:Project/m:ItemGroup/m:Compile|/m:Project/m:ItemGroup/m:Content"))
					if (string.Equals(item.GetAttribute("Include"), include, StringComparison.OrdinalIgnoreCase))
						buildAction = item.LocalName == "Compile" ? 1 : 2;
				Hashtable values = new Hashtable();
				values["BuildAction"] = buildAction;
				values["FullPath"] = get_FileNames(1);
				values["FileName"] = Name;
				return (Properties)ComProxy.Create(new DteValueProperties(values), typeof(Properties));
			}
		}
	}

	public partial class DteReference
	{
		bool IsProjectReference { get { return element.LocalName == "ProjectReference"; } }

		/// <summary>The project file a project reference names, as a full path.</summary>
		string ProjectReferenceFile
		{
			get { return System.IO.Path.GetFullPath(System.IO.Path.Combine(project.Folder, element.GetAttribute("Include").Replace('\\', System.IO.Path.DirectorySeparatorChar))); }
		}

		string ProjectReferenceName
		{
			get
			{
				XmlElement name = Child("Name");
				return name != null ? name.InnerText : System.IO.Path.GetFileNameWithoutExtension(ProjectReferenceFile);
			}
		}

		/// <summary>The library the referenced project builds: its OutputPath (of its first
		/// configuration, else bin\Debug\) and AssemblyName (else its name) with ".dll".</summary>
		string ProjectReferenceOutput
		{
			get
			{
				DteProject source = SourceProject as DteProject;
				if (source == null)
					return string.Empty;
				string assemblyName = Convert.ToString(source.Properties.Item("AssemblyName").Value);
				if (string.IsNullOrEmpty(assemblyName))
					assemblyName = source.Name;
				string outputPath = "bin\\Debug\\";
				foreach (Configuration configuration in source.ConfigurationManager)
				{
					string value = Convert.ToString(configuration.Properties.Item("OutputPath").Value);
					if (!string.IsNullOrEmpty(value))
						outputPath = value;
					break;
				}
				return System.IO.Path.Combine(System.IO.Path.Combine(source.Folder, outputPath.Replace('\\', System.IO.Path.DirectorySeparatorChar)), assemblyName + ".dll");
			}
		}

		/// <summary>The assembly name in Include; null when Include is not one.</summary>
		AssemblyName Identify()
		{
			if (IsProjectReference)
				return null;
			try
			{
				return new AssemblyName(element.GetAttribute("Include"));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>The framework's library of the name Include gives, as the running runtime holds it (the
		/// folder of its mscorlib, or the Facades below it); empty when it holds none.</summary>
		string FrameworkFile
		{
			get
			{
				AssemblyName name = Identify();
				string folder = System.IO.Path.GetDirectoryName(typeof(object).Assembly.Location);
				foreach (string candidate in new string[] { folder, System.IO.Path.Combine(folder, "Facades") })
					if (name != null && File.Exists(System.IO.Path.Combine(candidate, name.Name + ".dll")))
						return System.IO.Path.Combine(candidate, name.Name + ".dll");
				return string.Empty;
			}
		}

		Version ReferenceVersion
		{
			get
			{
				AssemblyName name = Identify();
				return name == null || name.Version == null ? new Version(0, 0, 0, 0) : name.Version;
			}
		}

		/// <summary>The solution's project at the project reference's path; null for an assembly reference.</summary>
		public Project SourceProject
		{
			get
			{
				if (!IsProjectReference)
					return null;
				string file = ProjectReferenceFile;
				foreach (Project candidate in project.Dte.Solution.Projects)
					if (string.Equals(candidate.FullName, file, StringComparison.OrdinalIgnoreCase))
						return candidate;
				return null;
			}
		}

		public VSLangProj.prjReferenceType Type { get { return VSLangProj.prjReferenceType.prjReferenceTypeAssembly; } }
		public string Identity { get { return Name; } }
		public string Description { get { return Name; } }
		public string Culture
		{
			get
			{
				AssemblyName name = Identify();
				return name == null || name.CultureInfo == null ? string.Empty : name.CultureInfo.Name;
			}
		}
		public int MajorVersion { get { return ReferenceVersion.Major; } }
		public int MinorVersion { get { return ReferenceVersion.Minor; } }
		public int BuildNumber { get { return Math.Max(ReferenceVersion.Build, 0); } }
		public int RevisionNumber { get { return Math.Max(ReferenceVersion.Revision, 0); } }
		public string Version { get { return ReferenceVersion.ToString(); } }
		public string PublicKeyToken
		{
			get
			{
				AssemblyName name = Identify();
				byte[] token = name == null ? null : name.GetPublicKeyToken();
				return token == null ? string.Empty : BitConverter.ToString(token).Replace("-", string.Empty).ToLowerInvariant();
			}
		}
		public bool StrongName { get { return PublicKeyToken.Length > 0; } }
	}
}
