/*
 * Acts as an installer custom action that cleans up when the product is removed. Before removal it
 * reads up to three profile names from registry values and deletes the matching profile files
 * under the machine-wide application data folder. During Uninstall it logs the non-empty context
 * parameters, deletes a brand image beside the installed assembly, and then kills any running
 * instance of the application by name. Every step logs through InstallLog.Info, and file deletion
 * failures are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Permissions;

using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Install
{
    /// <summary>
    /// RunInstaller(true) marks this class for discovery by installer tooling that runs Installer
    /// subclasses.
    /// </summary>
    [RunInstaller(true)]
    [SecurityPermission(SecurityAction.LinkDemand)]
    [SecurityPermission(SecurityAction.InheritanceDemand)]
    public class CAUninstall : System.Configuration.Install.Installer
    {
        public CAUninstall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called to delete any profiles set by OEMs
        /// </summary>
        /// <param name="savedState"></param>
        protected override void OnBeforeUninstall(System.Collections.IDictionary savedState)
        {
            // The separator marks where this run's entries begin in the append-only install log.
            InstallLog.Info("*******************************************");
            string szProfileCommonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            string szOEMProfilePath = Path.Combine(szProfileCommonPath, Preferences.Settings.Default.XTUProfilePath);

            InstallLog.Info(string.Format("OnBeforeUninstall - Delete profiles in \"{0}\"", szOEMProfilePath));
            // Runs for i = 1, 2 and 3; each index is formatted into the ProfileRegKeyName pattern
            // to get the registry value name for that profile slot.
            for (int i = 1; i < 4; i++)
            {
                string szProfileSearchKey = string.Format(Preferences.Settings.Default.ProfileRegKeyName, i);
                // Registry.GetValue returns null when the key path is missing, and the
                // String.Empty default when the value is missing; both cases skip the slot.
                object objKey = Microsoft.Win32.Registry.GetValue(Preferences.Settings.Default.FullPrefRegistryPath,szProfileSearchKey, String.Empty);
                if (null == objKey)
                    continue;
                if (String.IsNullOrEmpty(objKey.ToString()))
                    continue;

                // The registry text fills the ProfileName format to give the file name, which is
                // then joined to the profile folder.
                string szProfileName =
                string.Format(Preferences.Settings.Default.ProfileName, (object)objKey.ToString());
                string szProfilePath = Path.Combine(szOEMProfilePath, szProfileName);
                if (File.Exists(szProfilePath))
                {
                    // A failure here is only logged, so the loop still goes on to the remaining
                    // slots.
                    try
                    {
                        // If it is set to read only, multiple attempts to delete it for multiple profiles will cause an error message from the installer.
                        // So turn off the read-only flag.
                        File.SetAttributes(szProfilePath, FileAttributes.Normal);
                        File.Delete(szProfilePath);
                        InstallLog.Info(string.Format("Delete \"{0}\" successful", szProfilePath));
                    }
                    catch
                    {
                        InstallLog.Info(string.Format("Delete \"{0}\" failed", szProfilePath));
                    }
                }
            }

            // call base
            base.OnBeforeUninstall(savedState);

        }

        /// <summary>
        /// Called when uninstalling product.
        /// </summary>
        /// <param name="savedState"></param>
        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            // call base
            base.Uninstall(savedState);

            // Logging the assembly version shows in the log which build of this custom action ran.
            string szCacVersionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            InstallLog.Info(string.Format("Begin Uninstall v.{0}", szCacVersionNumber));
            foreach (System.Collections.DictionaryEntry o in Context.Parameters)
            {
                // Parameters with empty values are left out of the log.
                if (!string.IsNullOrEmpty(o.Value.ToString()))
                {
                    InstallLog.Info(string.Format("Parameter[{0}]={1}", o.Key.ToString(), o.Value.ToString()));
                }
            }

            //----------------
            // Get the folder where the installer assembly was installed
            //
            string APPLICATIONFOLDER = Context.Parameters["assemblypath"].ToString();
            // Cuts the path at its last backslash, so "C:\App\Setup.dll" becomes "C:\App", the
            // folder that holds the images subfolder.
            APPLICATIONFOLDER = APPLICATIONFOLDER.Substring(0, APPLICATIONFOLDER.LastIndexOf('\\'));
            string ImageFolder = string.Format("{0}\\images\\brand.png", APPLICATIONFOLDER);
            // Any exception from the existence check, attribute change or delete is caught and
            // logged, so the uninstall continues.
            try
            {
                // if this file exists, delete it
                if (File.Exists(ImageFolder))
                {
                    InstallLog.Info(string.Format("Uninstall: Brand image file [{0}] exists - attempting to delete.", ImageFolder));

                    // Turn off the read-only flag so the delete succeeds.
                    File.SetAttributes(ImageFolder, FileAttributes.Normal);
                    File.Delete(ImageFolder);
                }
            }
            catch
            {
                InstallLog.Info("Uninstall: Unable to delete the brand image file");
            }

            InstallLog.Info(string.Format("Verify that {0}.exe is not currently running.", Preferences.Settings.Default.Global_ApplicationName));
            // Runs after the base uninstall and the image cleanup, so a running instance is ended
            // as the last step.
            CloseProcess(Preferences.Settings.Default.Global_ApplicationName);

            InstallLog.Info("End Uninstall");

        }

        /// <summary>
        /// see if the process is running, and stop it.
        /// </summary>
        /// <param name="processName"></param>
        private void CloseProcess(string processName)
        {
            Process[] prs;

            // GetProcessesByName expects names without an extension, so "App.exe" becomes "App".
            processName = processName.Replace(".exe", "");

            prs = Process.GetProcessesByName(processName);
            foreach (Process p in prs)
            {
                InstallLog.Info(string.Format("Closing process '{0}.exe'", processName));
                // Kill ends each matching process at once and does not wait for it to exit.
                p.Kill();
            }
        }

        /// <summary>
        /// Disposes the designer container created in InitializeComponent before the base installer
        /// disposes its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Created by InitializeComponent from the constructor and released in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
