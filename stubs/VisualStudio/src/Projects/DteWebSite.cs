// Stands in for the IDE (Visual Studio): a file-system web site project (a folder), seen as an
// EnvDTE.Project whose items are the site's files and whose Object is the web site
// (VsWebSite.VSWebSite); its assembly references are the assemblies in the site's Bin folder.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using EnvDTE;
using VsWebSite;

namespace VisualStudio
{
	public class DteWebSite
	{
		readonly Dte dte;
		readonly string name;
		readonly string folder;
		object proxy;

		internal DteWebSite(Dte dte, string name, string folder)
		{
			this.dte = dte;
			this.name = name;
			this.folder = folder.TrimEnd(System.IO.Path.DirectorySeparatorChar);
		}
		internal Project Proxy
		{
			get
			{
				if (proxy == null)
					proxy = ComProxy.Create(this, typeof(Project));
				return (Project)proxy;
			}
		}

		public string Name { get { return name; } }
		public string FullName { get { return folder + System.IO.Path.DirectorySeparatorChar; } }
		public string FileName { get { return FullName; } }
		public string Kind { get { return DteSolution.WebSiteKind; } }
		public DTE DTE { get { return dte; } }

		/// <summary>The site's files (those of the Bin folder are its references, not items).</summary>
		public ProjectItems ProjectItems
		{
			get
			{
				ArrayList files = new ArrayList();
				string bin = System.IO.Path.Combine(folder, "Bin") + System.IO.Path.DirectorySeparatorChar;
				foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
					if (!file.StartsWith(bin, StringComparison.OrdinalIgnoreCase))
						files.Add(new DteFileItem(Proxy, file));
				return (ProjectItems)ComProxy.Create(new DteFileItems(Proxy, files, null), typeof(ProjectItems));
			}
		}

		public object Object { get { return ComProxy.Create(this, typeof(VSWebSite)); } }
		public Project Project { get { return Proxy; } }

		public AssemblyReferences References
		{
			get
			{
				ArrayList list = new ArrayList();
				string bin = System.IO.Path.Combine(folder, "Bin");
				if (Directory.Exists(bin))
					foreach (string file in Directory.GetFiles(bin, "*.dll"))
						list.Add(ComProxy.Create(new DteAssemblyReference(this, file), typeof(AssemblyReference)));
				return (AssemblyReferences)ComProxy.Create(new DteAssemblyReferences(list), typeof(AssemblyReferences));
			}
		}
	}

	public class DteAssemblyReferences
	{
		readonly ArrayList list;

		internal DteAssemblyReferences(ArrayList list)
		{
			this.list = list;
		}
		public int Count { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
		public AssemblyReference Item(object index) { return (AssemblyReference)list[Convert.ToInt32(index) - 1]; }
	}

	/// <summary>An assembly in the site's Bin folder.</summary>
	public class DteAssemblyReference
	{
		readonly DteWebSite site;
		readonly string path;

		internal DteAssemblyReference(DteWebSite site, string path)
		{
			this.site = site;
			this.path = path;
		}
		public Project ContainingProject { get { return site.Proxy; } }
		/// <summary>The solution's project whose output this is (by assembly name); null for none.</summary>
		public Project ReferencedProject
		{
			get
			{
				foreach (Project project in site.DTE.Solution.Projects)
					if (project.Kind != DteSolution.WebSiteKind && string.Equals(project.Name, Name, StringComparison.OrdinalIgnoreCase))
						return project;
				return null;
			}
		}
		public string Name { get { return System.IO.Path.GetFileNameWithoutExtension(path); } }
		public string FullPath { get { return path; } }
		/// <summary>The assembly's full name when it is signed; empty when not. Reading it fails for a
		/// file that is no assembly.</summary>
		public string StrongName
		{
			get
			{
				AssemblyName name = AssemblyName.GetAssemblyName(path);
				byte[] token = name.GetPublicKeyToken();
				return token != null && token.Length > 0 ? name.FullName : string.Empty;
			}
		}
	}
}
