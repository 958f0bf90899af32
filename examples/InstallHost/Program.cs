// Stand-in for the Windows installer host (InstallUtil / an MSI custom action through
// AssemblyInstaller), which Mono does not provide: it loads SELRITIA.Install.dll, builds an
// InstallContext from /name=value arguments and runs every [RunInstaller(true)] class.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

namespace InstallHost
{
    public static class Program
    {
        // InstallHost.exe /install|/uninstall /sourcedir=… /targetdir=… [/BypassMotherboardCheck=Enabled] [/assemblypath=…]
        public static int Main(string[] args)
        {
            string dll = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SELRITIA.Install.dll");
            Assembly assembly = Assembly.LoadFrom(dll);

            // As the Windows host: keys lose their '/' or '-', values keep their case, and
            // assemblypath names the custom-action assembly (in the Windows form unless given).
            InstallContext context = new InstallContext();
            context.Parameters["assemblypath"] = assembly.Location.Replace('/', '\\');
            foreach (string arg in args.Select(a => a.TrimStart('/', '-')).Where(a => a.Contains("=")))
            {
                int equals = arg.IndexOf('=');
                context.Parameters[arg.Substring(0, equals)] = arg.Substring(equals + 1);
            }
            bool uninstall = args.Contains("/uninstall") || args.Contains("/u");

            IDictionary savedState = new Hashtable();
            foreach (Type type in assembly.GetTypes().Where(t => typeof(Installer).IsAssignableFrom(t)))
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run == null || !run.RunInstaller)
                    continue;
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = context;
                try
                {
                    if (uninstall)
                    {
                        // The .NET base Uninstall raises OnBeforeUninstall first; Mono's does not.
                        typeof(Installer).GetMethod("OnBeforeUninstall", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(installer, new object[] { savedState });
                        installer.Uninstall(savedState);
                    }
                    else
                    {
                        installer.Install(savedState);
                        installer.Commit(savedState);
                    }
                    Console.WriteLine("{0}: {1} done", type.Name, uninstall ? "Uninstall" : "Install");
                }
                catch (Exception e)
                {
                    Exception cause = e is TargetInvocationException ? e.InnerException : e;
                    Console.WriteLine("{0}: {1} failed: {2} {3}", type.Name, uninstall ? "Uninstall" : "Install", cause.Message, cause.GetBaseException().Message);
                    if (!uninstall)
                        installer.Rollback(savedState);
                    return 1;
                }
            }
            return 0;
        }
    }
}
