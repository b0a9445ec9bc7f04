namespace DevExpress.ZenmeRix.WebProjectInfo {
  /// <summary>
  /// One assembly reference of a web site project, as WebSiteReferenceHelper reads it.
  /// </summary>
  public class WebSiteReferenceInfo {
    public EnvDTE.Project Project;
    public EnvDTE.Project ReferencedProject;
    public string StrongName;
    public string Name;
    public string FullPath;
  }
}
