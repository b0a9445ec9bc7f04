// Stands in for the IDE's web site automation interop (VsWebSite.Interop): no package serves it.
// Only the members that 007 reads.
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
}
