// Stands in for the IDE's web site automation interop (VsWebSite.Interop): no package serves it.
// Only the members that 007 reads and the IDE stand-in (stubs/VisualStudio) serves: a web site
// project's Object (VSWebSite) and its assembly references.
namespace VsWebSite
{
	public interface AssemblyReference
	{
		EnvDTE.Project ContainingProject { get; }
		EnvDTE.Project ReferencedProject { get; }
		string StrongName { get; }
		string Name { get; }
		string FullPath { get; }
	}

	public interface AssemblyReferences : System.Collections.IEnumerable
	{
		int Count { get; }
		AssemblyReference Item(object index);
	}

	public interface VSWebSite
	{
		EnvDTE.Project Project { get; }
		AssemblyReferences References { get; }
	}
}
