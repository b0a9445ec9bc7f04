/*
 * Starts a Visual Studio automation instance through its COM ProgID and creates a throwaway
 * Windows Application project from a template in a tempProj folder under the current directory. It
 * then closes the solution without saving, deletes the folder and quits the instance. Any
 * exception is swallowed.
 */
using System;
using EnvDTE;
using EnvDTE80;
using System.IO;

namespace WhidbeyActivator
{
	class WhidbeyActivator
	{
		const string STR_VSProgID = "VisualStudio.DTE.8.0";

		static DTE Activate()
		{ 
			object wObj = null;
		
			//Create the instance
			Type wType = ComActivation.ProgIDLookup.GetTypeFromProgID(STR_VSProgID, false);
						
			// If the ProgID is not registered then return null.
			if (wType == null)
				return null;

			// The as cast yields null when the created object is not a DTE, and Main then exits as
			// it does for an unregistered ProgID.
			wObj = System.Activator.CreateInstance(wType) as DTE;

			return (wObj == null) ? null : wObj as DTE;
		}

		[STAThread]
		static void Main(string[] args)
		{
			// **** MAIN

			DTE dteObj = null; 
			try
			{
				dteObj = Activate();
				if (dteObj == null)
					return;

				// look for temp directory
				string tempDir = Environment.CurrentDirectory + @"\tempProj";
				// Removes a folder left by an earlier run before the template is added there.
				if (System.IO.Directory.Exists(tempDir))
				{
					System.IO.Directory.Delete(tempDir, true);
				}

				// look for project template
				string template = ((Solution2) dteObj.Solution).GetProjectTemplate("WindowsApplication.zip", "CSharp"); 
				// When the C# lookup gives null or an empty string, the Visual Basic template is
				// tried next.
				if (template == null || template == String.Empty)
				{
					template = ((Solution2) dteObj.Solution).GetProjectTemplate("WindowsApplication.zip", "VisualBasic"); 
				}
				if (template == null || template == String.Empty)
				{
					template = ((Solution2) dteObj.Solution).GetProjectTemplate("WindowsApplication.zip", "csharp"); 
				}

				// add temp project
				dteObj.Solution.AddFromTemplate(template, tempDir, "temp.cproj", false);

				// close project
				dteObj.Solution.Close(false);

				// delete temp directory
				System.IO.Directory.Delete(tempDir, true);
			}
			catch (Exception)
			{
			}
			finally
			{
				if (dteObj != null)
				{
					// Runs even after a swallowed exception, but only when Activate returned an
					// instance.
					dteObj.Quit(); 
					dteObj = null;
				}
			}

			// **** MAIN
		}
	}
}
