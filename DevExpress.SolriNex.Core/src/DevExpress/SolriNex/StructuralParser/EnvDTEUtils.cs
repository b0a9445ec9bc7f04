/*
 * Walks a Visual Studio automation solution to collect its projects, and classifies projects and
 * project items by their Kind GUID strings. GetProjects starts at the solution's top-level
 * Projects collection. Each project that IsValidProject accepts is collected. Anything it rejects
 * is searched through its ProjectItems and each item's SubProject, so projects nested inside
 * containers are still found. The other helpers are independent null-guarded predicates and
 * readers: kind tests, build action lookup, property logging to the parser log, and a language
 * name taken from the project kind.
 */
using EnvDTE;

namespace DevExpress.SolriNex.StructuralParser
{
	/// <summary>
	/// Holds no state, and every member is static, so the helpers can be called in any order.
	/// </summary>
	public class EnvDTEUtils
	{
		/// <summary>
		/// Kind GUIDs used by the predicates below. The predicates compare them as exact strings,
		/// except the two web kinds, which are compared ignoring case.
		/// </summary>
		const string STR_vsProjectItemKindMisc = "{66A2671F-8FB5-11D2-AA7E-00C04F688DDE}";
		const string STR_vsProjectItemKindPhysicalFile = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
		const string STR_vsProjectItemKindPhysicalFolder = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
		const string STR_vsProjectItemKindVirtualFolder = "{6BB5F8F0-4483-11D3-8BCF-00C04F8EC28C}";
		const string STR_vsProjectItemKindSubProject = "{EA6618E8-6E24-4528-94BE-6889FE16485C}";
		const string STR_vsProjectKindUnmodeled = "{67294A52-A4F0-11D2-AA88-00C04F688DDE}";
		const string STR_vsProjectKindMisc = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
		const string STR_vsProjectKindSolutionItems = "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}";
		const string STR_WebProjectKind = "{E24C65DC-7377-472b-9ABA-BC803B73C61A}";
		const string STR_WebAppProjectKind = "{349C5851-65DF-11DA-9384-00065B846F21}";
		/// <summary>
		/// Language names returned by GetLanguageId.
		/// </summary>
		const string STR_CSharp = "CSharp";
		const string STR_Basic = "Basic";
		const string STR_CPlusPlus = "C/C++";

		/// <summary>
		/// True only when the item wraps a SubProject that itself passes IsValidProject. A null
		/// item, or an item without a sub-project, yields false.
		/// </summary>
		static bool IsValidSubProject(ProjectItem project)
		{
			if (project == null)
				return false;
			if (project.SubProject == null)
				return false;
			return IsValidProject(project.SubProject);
		}

		static void GetProjectsRecursive(System.Collections.ArrayList result, ProjectItems projects)
		{
			if (projects == null || projects.Count == 0)
				return;

			int count = projects.Count;
			// EnvDTE collections are indexed from 1, so the loop runs from 1 through Count
			// inclusive. Count is read once, before iterating.
			for (int index = 1; index <= count; index++)
			{
				ProjectItem project = projects.Item(index);
				if (project != null)
				{
					// A valid sub-project is collected and not searched further. An item with no
					// children of its own is followed through its SubProject; the Project overload
					// returns at once on null. Otherwise the item's children are searched, so a
					// container item holding two project items adds both projects.
					if (IsValidSubProject(project))
						result.Add(project.SubProject);
					else if (project.ProjectItems == null || project.ProjectItems.Count == 0)
						GetProjectsRecursive(result, project.SubProject);
					else
						GetProjectsRecursive(result, project.ProjectItems);
				}
			}
		}

		/// <summary>
		/// Steps from a project back to its items, so the ProjectItems overload can keep
		/// descending.
		/// </summary>
		static void GetProjectsRecursive(System.Collections.ArrayList result, Project project)
		{
			if (project == null)
				return;
			GetProjectsRecursive(result, project.ProjectItems);
		}

		static void GetProjectsRecursive(System.Collections.ArrayList result, Projects projects)
		{
			if (projects == null || projects.Count == 0)
				return;
			int count = projects.Count;
			for (int index = 1; index <= count; index++)
			{
				Project project = projects.Item(index);
				if (project != null)
				{
					// Accepted top-level projects are collected whole. Rejected ones are treated
					// as containers and searched through their items.
					if (IsValidProject(project))
						result.Add(project);
					else
						GetProjectsRecursive(result, project.ProjectItems);
				}
			}
		}

		/// <summary>
		/// Returns null for a null solution; otherwise returns a fresh list, possibly empty, of
		/// Project objects in depth-first order.
		/// </summary>
		static System.Collections.ArrayList GetProjectsRecursive(Solution solution)
		{
			if (solution == null)
				return null;
			// If the cast yields null, the overload returns at once and the list stays empty.
			Projects projects = solution.Projects as Projects;
			System.Collections.ArrayList result = new System.Collections.ArrayList();
			GetProjectsRecursive(result, projects);
			return result;
		}

		/// <summary>
		/// A project is valid when its Kind matches none of the ten listed GUIDs. Any other kind,
		/// including an unrecognized one, is accepted.
		/// </summary>
		public static bool IsValidProject(Project project)
		{
			if (project == null)
				return false;
			return (project.Kind != "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}") &&
					(project.Kind != EnvDTEUtils.STR_vsProjectKindUnmodeled) &&
					(project.Kind != "{96410B9F-3542-4A14-877F-BC7227B51D3B}") &&
					(project.Kind != EnvDTEUtils.STR_vsProjectItemKindMisc) &&
					(project.Kind != EnvDTEUtils.STR_vsProjectItemKindPhysicalFile) &&
					(project.Kind != EnvDTEUtils.STR_vsProjectItemKindPhysicalFolder) &&
					(project.Kind != EnvDTEUtils.STR_vsProjectKindSolutionItems) &&
					(project.Kind != EnvDTEUtils.STR_vsProjectItemKindVirtualFolder) &&
					(project.Kind != "{66A2671E-8FB5-11D2-AA7E-00C04F688DDE}") &&
					(project.Kind != "{66A26721-8FB5-11D2-AA7E-00C04F688DDE}");
		}

		public static bool IsUnmodeledProject(Project project)
		{
			if (project == null)
				return false;
			return IsUnmodeledProject(project.Kind);
		}

		/// <summary>
		/// Null or empty kinds give false before the exact, case-sensitive comparison; the Misc and
		/// SolutionItem overloads work the same way.
		/// </summary>
		public static bool IsUnmodeledProject(string kind)
		{
			if (kind == null || kind.Length == 0)
				return false;
			return (kind == EnvDTEUtils.STR_vsProjectKindUnmodeled);
		}

		public static bool IsMiscProject(Project project)
		{
			if (project == null)
				return false;
			return IsMiscProject(project.Kind);
		}

		public static bool IsMiscProject(string kind)
		{
			if (kind == null || kind.Length == 0)
				return false;
			return (kind == EnvDTEUtils.STR_vsProjectKindMisc);
		}

		public static bool IsSolutionItemProject(Project project)
		{
			if (project == null)
				return false;
			return IsSolutionItemProject(project.Kind);
		}

		public static bool IsSolutionItemProject(string kind)
		{
			if (kind == null || kind.Length == 0)
				return false;
			return (kind == EnvDTEUtils.STR_vsProjectKindSolutionItems);
		}

		public static bool IsPhysicalFile(ProjectItem item)
		{
			return (item != null) && (item.Kind == EnvDTEUtils.STR_vsProjectItemKindPhysicalFile);
		}

		public static bool IsPhysicalFolder(ProjectItem item)
		{
			return (item != null) && (item.Kind == EnvDTEUtils.STR_vsProjectItemKindPhysicalFolder);
		}

		public static bool IsVirtualFolder(ProjectItem item)
		{
			return (item != null) && (item.Kind == EnvDTEUtils.STR_vsProjectItemKindVirtualFolder);
		}

		public static bool IsMiscItem(ProjectItem item)
		{
			return (item != null) && (item.Kind == EnvDTEUtils.STR_vsProjectItemKindMisc);
		}

		/// <summary>
		/// Accepts either the unmodeled project kind or the sub-project item kind.
		/// </summary>
		public static bool IsSubProject(ProjectItem item)
		{
			return (item != null) && ((item.Kind == EnvDTEUtils.STR_vsProjectKindUnmodeled) || (item.Kind == EnvDTEUtils.STR_vsProjectItemKindSubProject));
		}

		public static System.Collections.ArrayList GetProjects(Solution solution)
		{
			return GetProjectsRecursive(solution);
		}

		public static bool IsWebProject(Project project)
		{
			if (project == null)
				return false;
			// The comparison ignores case, and a null Kind compares unequal, giving false.
			return string.Compare(project.Kind, EnvDTEUtils.STR_WebProjectKind, true) == 0;
		}

		public static bool IsWebAppProject(Project project)
		{
			if (project == null)
				return false;
			return string.Compare(project.Kind, EnvDTEUtils.STR_WebAppProjectKind, true) == 0;
		}

		/// <summary>
		/// Reads the item's BuildAction property and unboxes its value as SourceFileBuildAction. A
		/// null item, missing Properties or a missing property yields None.
		/// </summary>
		public static SourceFileBuildAction GetBuildAction(ProjectItem projectItem)
		{
			if (projectItem == null)
				return SourceFileBuildAction.None;
			try
			{
				if (projectItem.Properties == null)
					return SourceFileBuildAction.None;
				EnvDTE.Property property = projectItem.Properties.Item("BuildAction");
				if (property == null)
					return SourceFileBuildAction.None;
				// Unboxing succeeds only if the boxed value matches the enum or its underlying
				// type. An InvalidCastException, like any other exception in the block, is caught
				// and turned into None.
				SourceFileBuildAction result = (SourceFileBuildAction)property.Value;
				return result;
			}
			catch
			{
				return SourceFileBuildAction.None;
			}
		}

		/// <summary>
		/// Logs every property in the collection, one message per property.
		/// </summary>
		public static void LogProperties(EnvDTE.Properties properties)
		{
			if (properties == null)
				return;
			int count = properties.Count;
			for (int index = 1; index <= count; index++)
				LogProperty(properties.Item(index));
		}

		public static void LogProperty(EnvDTE.Property property)
		{
			if (property == null)
				return;
			string name = property.Name;
			string value = string.Empty;
			// Any exception while reading or formatting Value is swallowed, so the property is
			// still logged by name with an empty value.
			try
			{
				if (property.Value != null)
					value = property.Value.ToString();
			}
			catch
			{
			}
			DevExpress.SolriNex.Diagnostics.Parser.Log.SendMsg("Property {0} = {1}", new object[] { name, value });
		}

		/// <summary>
		/// Maps three fixed project-kind GUIDs to CSharp, Basic or C/C++. A null project, any other
		/// kind, or an exception while reading Kind returns an empty string.
		/// </summary>
		public static string GetLanguageId(Project project)
		{
			if (project == null)
				return string.Empty;
			string result = string.Empty;
			try
			{
				string projectKind = project.Kind;
				switch (projectKind)
				{
					case "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}":
						result = STR_CSharp;
						break;
					case "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}":
						result = STR_Basic;
						break;
					case "{8BC9CEB8-8B4A-11D0-8D11-00A0C91BC942}":
						result = STR_CPlusPlus;
						break;
				}
			}
			catch
			{
				result = string.Empty;
			}
			return result;
		}
	}
}
