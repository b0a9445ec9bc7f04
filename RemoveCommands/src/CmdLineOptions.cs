/*
 * Collects the versions chosen on the command line, in the order they were added, and returns them
 * as a typed array.
 */
using System.Collections;

namespace RemoveCommands
{
  public class CmdLineOptions
  {
    private ArrayList versions; 

    public CmdLineOptions()
    {
      versions = new ArrayList();
    }

    public void AddVersion(VsVersion version)
    {
      versions.Add(version);
    }

    public VsVersion[] GetVersions()
    {      
      return (VsVersion[])versions.ToArray(typeof(VsVersion));
    }
  }
}
