/*
 * Copies a web site assembly reference's project links, name, path and strong name into a new
 * WebSiteReferenceInfo.
 */
using EnvDTE;
using System;
using VsWebSite;

namespace DevExpress.ZenmeRix.WebProjectInfo {
  public static class WebSiteReferenceHelper {
    public static WebSiteReferenceInfo GetWebSiteReferenceInfo(AssemblyReference reference) {
      WebSiteReferenceInfo result = new WebSiteReferenceInfo();
      result.Project = reference.ContainingProject;
      result.ReferencedProject = reference.ReferencedProject;
      // If reading StrongName throws, the empty string is kept, so the other fields are still
      // filled in.
      string strongName = string.Empty;
      try {
        strongName = reference.StrongName;
      }
      catch (Exception) { }
      result.StrongName = strongName;
      result.Name = reference.Name;
      result.FullPath = reference.FullPath;
      return result;
    }
  }
}
