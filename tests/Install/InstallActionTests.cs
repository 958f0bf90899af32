/*
 * Drives the installer's custom actions directly, with hand-built InstallContext objects and real
 * temporary folders, the install log and the registry. The install test checks that the brand
 * image is copied and that the action then fails at the motherboard check. The uninstall test
 * calls the non-public OnBeforeUninstall through reflection and then Uninstall, the same order the
 * host uses. It then checks that only the profile named in the registry is deleted, along with the
 * brand image. Its finally block removes the kept profile and the registry value it wrote.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using Intel.SELRITIA.Install;
using Intel.SELRITIA.Preferences;
using Microsoft.Win32;
using Xunit;

namespace Intel.SELRITIA.Tests.Install
{
    public class InstallActionTests
    {
        // A folder in the form the installer passes: ending with a separator.
        private static string NewFolder()
        {
            // A new Guid gives each call its own folder. The trailing "/" matters because callers
            // join paths by plain concatenation, such as folder + "images".
            string folder = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N")) + "/";
            // Creates the images subfolder, and with it the folder itself, so files can be written
            // there at once.
            Directory.CreateDirectory(folder + "images");
            return folder;
        }

        private static InstallContext Context(params string[] nameValues)
        {
            InstallContext context = new InstallContext();
            // The arguments are name and value pairs, so ("sourcedir", s, "targetdir", t) gives
            // two parameters; an odd count throws IndexOutOfRangeException on the last name.
            for (int i = 0; i < nameValues.Length; i += 2)
                context.Parameters[nameValues[i]] = nameValues[i + 1];
            return context;
        }

        [Fact]
        public void InstallCopiesTheBrandImageThenStopsAtTheBoardCheck()
        {
            string source = NewFolder(), target = NewFolder();
            string log = Path.Combine(Path.GetTempPath(), "SELRITIA", "install.log");

            // No brand.png in the source: only logged, and the install goes on to the board check.
            CAInstall install = new CAInstall { Context = Context("sourcedir", source, "targetdir", target) };
            Hashtable state = new Hashtable();
            // The action throws, yet state is checked below, so sourcedir is recorded before the
            // action reaches the board check.
            Assert.Throws<TypeInitializationException>(() => install.Install(state));
            Assert.False(File.Exists(target + "images/brand.png"));
            // Takes the last log line that names brand.png, since the log file can hold lines from
            // earlier runs.
            Assert.Contains("INFO: Install: 'brand.png' doesn't exist", File.ReadAllLines(log).Last(l => l.Contains("brand.png")));
            Assert.Equal(source, state["sourcedir"]);

            // With one it is copied into targetdir\images; the board is read through WMI, which
            // Mono does not implement, so the action ends there.
            File.WriteAllText(source + "brand.png", "image");
            // A fresh context replaces the first one. The action still throws even with
            // BypassMotherboardCheck set to Enabled, as the next line expects.
            install.Context = Context("sourcedir", source, "targetdir", target, "BypassMotherboardCheck", "Enabled");
            // Keeps the exception so that its inner exception can be checked.
            Exception e = Assert.Throws<TypeInitializationException>(() => install.Install(new Hashtable()));
            Assert.IsType<NotImplementedException>(e.InnerException);
            Assert.Equal("image", File.ReadAllText(target + "images/brand.png"));
        }

        [Fact]
        public void UninstallDeletesTheBrandImageAndTheProfilesTheRegistryNames()
        {
            Settings settings = Settings.Default;
            string target = NewFolder();
            File.WriteAllText(target + "images/brand.png", "image");
            // Makes the image read-only, so the assertion below shows that uninstalling removes
            // even a read-only file.
            File.SetAttributes(target + "images/brand.png", FileAttributes.ReadOnly);

            string profiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), settings.XTUProfilePath);
            Directory.CreateDirectory(profiles);
            // Creates two profile files from the ProfileName format. Only "OemTest" is written to
            // the registry, so only that file should be deleted and the other must remain.
            string named = Path.Combine(profiles, string.Format(settings.ProfileName, "OemTest"));
            string other = Path.Combine(profiles, string.Format(settings.ProfileName, "OemTestKept"));
            File.WriteAllText(named, "<profile/>");
            File.WriteAllText(other, "<profile/>");
            // Writes the name into the registry value whose name comes from formatting
            // ProfileRegKeyName with index 2.
            Registry.SetValue(settings.FullPrefRegistryPath, string.Format(settings.ProfileRegKeyName, 2), "OemTest");
            try
            {
                // What the host does: OnBeforeUninstall, then Uninstall, with the assembly's path
                // in the Windows form under the install folder.
                CAUninstall uninstall = new CAUninstall { Context = Context("assemblypath", target.Replace('/', '\\') + "SELRITIA.Install.dll") };
                // OnBeforeUninstall is not public, so it is invoked through reflection, before
                // Uninstall.
                typeof(CAUninstall).GetMethod("OnBeforeUninstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(uninstall, new object[] { new Hashtable() });
                uninstall.Uninstall(new Hashtable());

                Assert.False(File.Exists(named));
                Assert.True(File.Exists(other));
                Assert.False(File.Exists(target + "images/brand.png"));
            }
            finally
            {
                File.Delete(other);
                // Opens the preferences key by a literal path under LocalMachine, rather than
                // through settings.FullPrefRegistryPath, and deletes the value written above.
                Registry.LocalMachine.OpenSubKey(@"Software\Intel\SELRITIA\Preferences", true).DeleteValue(string.Format(settings.ProfileRegKeyName, 2));
            }
        }
    }
}
