/*
 * Deletes commands from development-environment automation instances chosen by command-line
 * switches. Main hands the arguments to RemoveCommands, which parses them into a CmdLineOptions
 * list. For each listed version it then starts an instance from that version's ProgID, deletes the
 * matching commands and quits the instance. A failure for one version shows a message box, and the
 * next version is still processed.
 */
using System;
using System.Windows.Forms;
using EnvDTE;

namespace RemoveCommands
{
	public class Program
	{
    private void RemoveCommands(string[] args)
    {
      CmdLineOptions cmdLineOptions = ParseCmdLine(args); 
      // A null args array yields null options, so nothing runs; an empty array yields an empty
      // list, so the loop does nothing.
      if (cmdLineOptions == null)
        return;

      RemoveCommands(cmdLineOptions);
    }

    private void RemoveCommands(CmdLineOptions cmdLine)
    {
      if (cmdLine == null)
        return;

      VsVersion[] versions = cmdLine.GetVersions();
      foreach (VsVersion version in versions)
      {        
        RemoveCommands(version);
      }
    }

    private void RemoveCommands(VsVersion version)
    {
      if (version == null)
        return;

      string progId = version.ProgID;
      
      DTE dte = null;
      try
      {
        Type visualStudioType = ComActivation.ProgIDLookup.GetTypeFromProgID(progId);
        // ProgIDLookup.GetTypeFromProgID returns null for an unregistered ProgID, so the failure
        // surfaces here and lands in the catch below.
        dte = (DTE)Activator.CreateInstance(visualStudioType);      
        foreach (EnvDTE.Command command in dte.Commands)
        {
          // Only commands whose name starts with "SolriNex." are deleted; the null check skips
          // unnamed commands.
          if ((command.Name != null) && command.Name.StartsWith("SolriNex."))
            command.Delete();
        }
      }
      catch (Exception ex)
      {
        string message = string.Format("Exception has occured when removing ZenmeRix commands: {0}", ex.Message);
        MessageBox.Show(message, "Exception", MessageBoxButtons.OK, MessageBoxIcon.Error); 
      }
      finally
      {
        // Quits only an instance that was actually created, including after a failed deletion.
        if (dte != null)
          dte.Quit();
      }
    }

    private CmdLineOptions ParseCmdLine(string[] args)
    {
      if (args == null)
        return null;

      CmdLineOptions result = new CmdLineOptions();      
      foreach (string argument in args)
      {
        ParseCmdArg(result, argument);
      }      
      return result;
    }

    /// <summary>
    /// Only the value "1" enables a version: "/VS2003=1" adds Vs2003Version, "/VS2003=0" adds
    /// nothing, unknown arguments are ignored, and a repeated switch adds its version twice.
    /// </summary>
    private void ParseCmdArg(CmdLineOptions result, string argument)
    {
      string enabled = string.Empty;
      if (argument.StartsWith("/VS2002="))
      {
        enabled = argument.Substring("/VS2002=".Length);
        if (enabled == "1")
        {
          result.AddVersion(new Vs2002Version());
        }
      }
      else
      if (argument.StartsWith("/VS2003="))
      {
        enabled = argument.Substring("/VS2003=".Length);
        if (enabled == "1")
        {
          result.AddVersion(new Vs2003Version());
        }
      }
      else
      if (argument.StartsWith("/VS2005="))
      {
        enabled = argument.Substring("/VS2005=".Length);
        if (enabled == "1")
        {
          result.AddVersion(new Vs2005Version());
        }
      }
    }

    /// <summary>
    /// Joins the arguments with single spaces, so {"/VS2002=1", "/VS2005=0"} gives "/VS2002=1
    /// /VS2005=0"; a null array gives an empty string.
    /// </summary>
    private static string GetCmdLine(string[] args)
    {
      if (args == null)
        return string.Empty;
      
      string result = string.Empty;
      for (int i = 0; i < args.Length; i++)
      {
        result += args[i];
        if(i < args.Length - 1)
          result += " ";        
      }
      return result;
    }

		/// <summary>
		/// Runs in a single-threaded apartment, which Windows Forms dialogs require.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
      Program application = new Program();
			application.RemoveCommands(args);
    }		
	}
}
