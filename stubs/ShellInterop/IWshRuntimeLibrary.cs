// STAND-IN: replaces the Windows Script Host Object Model COM interop (wshom.ocx, namespace
// IWshRuntimeLibrary), which has no package. It holds only the members
// Intel.SELRITIA.UI.TaskSchedulerHelper uses. A saved shortcut is a text file at the shortcut's
// path holding its target path (not a Windows .lnk).
namespace IWshRuntimeLibrary
{
    using System.IO;

    public interface IWshShortcut
    {
        string TargetPath { get; set; }
        void Save();
    }

    public interface WshShell
    {
        object CreateShortcut(string pathLink);
    }

    public class WshShellClass : WshShell
    {
        public object CreateShortcut(string pathLink) { return new Shortcut(pathLink); }

        private class Shortcut : IWshShortcut
        {
            private readonly string m_Path;
            public Shortcut(string path) { m_Path = path; }
            public string TargetPath { get; set; }
            public void Save()
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_Path));
                File.WriteAllText(m_Path, "TargetPath=" + TargetPath);
            }
        }
    }
}
