using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace CleanUpVS2005Registration
{
    public class Program
    {
        /// <summary>
        /// Not referenced by any shown code.
        /// </summary>
        private const string RegistryKey = @"Software\Microsoft\VisualStudio\8.0";
        private const string AddinsRegistryKey = @"Software\Microsoft\VisualStudio\8.0\Addins";

        void LogException(Exception ex)
        {
            MessageBox.Show("Exception has been thrown when trying to remove ZenmeRix registration, " + ex.Message);
        }

        public void ClearRegistrationInRegistry()
        {
            try
            {
                String storageSolriNex = AddinsRegistryKey + "\\SolriNex";
                String storageZenmeRix = AddinsRegistryKey + "\\ZenmeRix";
                // DeleteSubKey with false does nothing when the key is absent, so a machine
                // without the add-ins passes cleanly. It still throws if the key has subkeys or
                // access is denied; a machine-wide key that throws (as without administrator
                // rights) is reported and the remaining deletions still run.
                Registry.CurrentUser.DeleteSubKey(storageSolriNex, false);
                try
                {
                    Registry.LocalMachine.DeleteSubKey(storageSolriNex, false);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
                Registry.CurrentUser.DeleteSubKey(storageZenmeRix, false);
                try
                {
                    Registry.LocalMachine.DeleteSubKey(storageZenmeRix, false);
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
        }

        /// <summary>
        /// MessageBox needs a single-threaded apartment on the calling thread.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Program program = new Program();
            program.ClearRegistrationInRegistry();
        }
    }
}
