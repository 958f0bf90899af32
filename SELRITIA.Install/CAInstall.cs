/*
 * Runs as a custom installer action. Install logs the version and location, saves every non-empty
 * install parameter into the saved state, and copies an optional brand image into the target
 * images folder. It then kills running copies of the application and checks the motherboard. An
 * unsupported board makes InstallLog.Error throw, which stops Install before the registry Install
 * and Version values are written. A 'BypassMotherboardCheck' parameter of 'Enabled' stores a
 * bypass in the registry that makes the check pass.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using Microsoft.Win32;

using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Preferences;
namespace Intel.SELRITIA.Install
{
    [System.ComponentModel.RunInstaller(true)]
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand)]
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.InheritanceDemand)]
    public class CAInstall : System.Configuration.Install.Installer
    {
        private const string BRANDFILENAME = "brand.png";
        
        private System.ComponentModel.IContainer components = null;
        
        public CAInstall()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            string assemblyVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();

            InstallLog.Info("*******************************************");
            InstallLog.Info(string.Format("Begin Install v.{0}", assemblyVersion));
            InstallLog.Info(string.Format("Install Location: {0}", Assembly.GetExecutingAssembly().Location));

            // Only non-empty parameters are saved, and the 'sourcedir' and 'targetdir' lookups
            // below depend on them being present here.
            foreach (DictionaryEntry item in Context.Parameters)
            {
                if (!string.IsNullOrEmpty(item.Value.ToString())) 
                {
                    InstallLog.Info(string.Format("Parameter[{0}]={1}", item.Key.ToString(), item.Value.ToString()));
                    stateSaver.Add(item.Key.ToString(), item.Value.ToString());
                }
            }


            //copy the brand.png file to image folder.
            string brandSource = string.Format("{0}{1}", stateSaver["sourcedir"], BRANDFILENAME);
            // Paths are joined with no separator, so sourcedir and targetdir must end in a
            // backslash. For example, a targetdir of 'C:\App\' gives 'C:\App\images\brand.png'.
            string brandTarget = string.Format(@"{0}images\{1}", stateSaver["targetdir"], BRANDFILENAME);

            if (File.Exists(brandSource))
            {
                // Overwrite is true, so a reinstall replaces an existing image. The images folder
                // must already exist, or Copy throws.
                File.Copy(brandSource, brandTarget, true);
                InstallLog.Info(string.Format("Install: The file '{0}' is copied from Parameter['sourcedir'] to Parameter['targetdir']", BRANDFILENAME));
            }
            else
            {
                InstallLog.Info(string.Format("Install: '{0}' doesn't exist in the installation directory", BRANDFILENAME));
            }

            //close all instances of {..}.exe
            InstallLog.Info(string.Format("Verify that {0}.exe is not currently running.", Settings.Default.Global_ApplicationName));
            CloseProcess(Settings.Default.Global_ApplicationName);

            
            // The comparison ignores case, so 'enabled' also works. Any other value leaves the
            // stored registry setting unchanged rather than clearing it.
            if (Context.Parameters.ContainsKey("BypassMotherboardCheck"))
            {
                string bypassMotherboardCheck = Context.Parameters["BypassMotherboardCheck"];
                if (0 == string.Compare(bypassMotherboardCheck, "Enabled", true))
                {
                    // This setter writes to the registry, so the bypass outlasts this install run
                    // and is read back by IsSupportedExtremeSeries.
                    IntelMotherboard.IsValidationBypassed = true;
                }
            }


            InstallLog.Info("Checking motherboard compatibility");
            if (IntelMotherboard.IsValidationBypassed)
            {
                InstallLog.Info("Passed: Motherboard compatiblity check bypassed.");
            }
            else
            {
                if (IntelMotherboard.IsSupportedExtremeSeries)
                {
                    InstallLog.Info("Passed: Motherboard compatiblity check.");

                }
                else
                {
                    // Error throws, so Install ends here and the success values below are not
                    // written.
                    InstallLog.Error("Motherboard detected is not a supported 'Intel(R) Extreme Series' motherboard. Please check website below for list of supported boards.");
                }
            }

            // Reached only when the board check passed or was bypassed.
            Registry.SetValue(Settings.Default.FullRegistryPath, "Install", "success");
            Registry.SetValue(Settings.Default.FullRegistryPath, "Version", assemblyVersion);

            InstallLog.Info("End Install");
        }

 
        private void CloseProcess(string processName)
        {
            // Strips '.exe' because GetProcessesByName expects the name without the extension.
            // Replace removes every occurrence, not just a trailing one.
            processName = processName.Replace(".exe", "");
            Process[] processList = Process.GetProcessesByName(processName);

            for (int i = 0; i < processList.Length; i++)
            {
                Process process = processList[i];
                InstallLog.Info(string.Format("Closing process '{0}.exe'", processName));
                // Kill does not wait for the process to exit, so it may still be running when
                // Install continues.
                process.Kill();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Generated code
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion
    }
}
