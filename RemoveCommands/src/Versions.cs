/*
 * Each subclass supplies the COM ProgID that Program looks up to start that version's automation
 * instance.
 */
namespace RemoveCommands
{
  public abstract class VsVersion
  {
    public abstract string ProgID { get; }
  }

  public class Vs2002Version : VsVersion
  {
    public override string ProgID 
    {
      get { return "VisualStudio.DTE.7"; }
    }
  }

  public class Vs2003Version : VsVersion
  {
    public override string ProgID 
    {
      get { return "VisualStudio.DTE.7.1"; }
    }
  }

  public class Vs2005Version : VsVersion
  {
    public override string ProgID 
    {
      get { return "VisualStudio.DTE.8.0"; }
    }
  }
}
