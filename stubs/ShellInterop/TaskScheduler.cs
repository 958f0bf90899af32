// STAND-IN: replaces the Task Scheduler 2.0 COM interop (taskschd.dll, namespace TaskScheduler),
// which has no package. It holds only the members Intel.SELRITIA.UI.TaskSchedulerHelper uses.
// A registered task is kept as a text file <name>.task in <LocalApplicationData>/TaskSchedulerStandIn,
// where it can be read.
namespace TaskScheduler
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_LOGON = 9 }
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }
    public enum _TASK_CREATION { TASK_CREATE = 2, TASK_UPDATE = 4, TASK_CREATE_OR_UPDATE = 6 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_INTERACTIVE_TOKEN = 3 }

    public interface IRegistrationInfo { string Author { get; set; } string Description { get; set; } }
    public interface ITrigger { string Id { get; set; } }
    public interface ILogonTrigger : ITrigger { string Delay { get; set; } }
    public interface IAction { }
    public interface IExecAction : IAction { string Path { get; set; } string Arguments { get; set; } string WorkingDirectory { get; set; } }
    public interface ITriggerCollection { ITrigger Create(_TASK_TRIGGER_TYPE2 type); }
    public interface IActionCollection { IAction Create(_TASK_ACTION_TYPE type); }
    public interface ITaskDefinition { IRegistrationInfo RegistrationInfo { get; } ITriggerCollection Triggers { get; } IActionCollection Actions { get; } }
    public interface IRegisteredTask { }
    public interface ITaskFolder
    {
        IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl);
        IRegisteredTask GetTask(string path);
        void DeleteTask(string name, int flags);
    }

    public class TaskSchedulerClass
    {
        private string m_Store;

        /// <summary>
        /// This stub ignores all four arguments and only creates a local folder, whereas the real
        /// Connect attaches to the Task Scheduler service on the named computer, or the local one,
        /// with those credentials.
        /// </summary>
        public void Connect(object serverName, object user, object domain, object password)
        {
            m_Store = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskSchedulerStandIn");
            Directory.CreateDirectory(m_Store);
        }

        /// <summary>
        /// The path is ignored and every call gives the one store folder, whereas the real
        /// GetFolder returns the folder at that path and fails if it does not exist.
        /// </summary>
        public ITaskFolder GetFolder(string path)
        {
            if (m_Store == null) throw new InvalidOperationException("Not connected");
            return new Folder(m_Store);
        }

        public ITaskDefinition NewTask(uint flags) { return new Definition(); }

        private class Folder : ITaskFolder
        {
            private readonly string m_Dir;
            public Folder(string dir) { m_Dir = dir; }
            private string FileOf(string name) { return Path.Combine(m_Dir, name.Trim('\\') + ".task"); }

            /// <summary>
            /// userId, password and sddl are ignored here, whereas the real method uses them to set
            /// the task's account and security descriptor.
            /// </summary>
            public IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl)
            {
                bool exists = File.Exists(FileOf(path));
                if ((exists && (flags & (int)_TASK_CREATION.TASK_UPDATE) == 0) || (!exists && (flags & (int)_TASK_CREATION.TASK_CREATE) == 0))
                    throw new IOException("Task " + path + (exists ? " already exists" : " does not exist"));
                List<string> lines = new List<string>();
                lines.Add("Author=" + definition.RegistrationInfo.Author);
                lines.Add("Description=" + definition.RegistrationInfo.Description);
                lines.Add("LogonType=" + logonType);
                foreach (ITrigger t in ((Definition)definition).TriggerList)
                    lines.Add("Trigger=" + t.Id + ";Logon;Delay=" + ((ILogonTrigger)t).Delay);
                foreach (IExecAction a in ((Definition)definition).ActionList)
                    lines.Add("Exec=" + a.Path + ";Arguments=" + a.Arguments + ";WorkingDirectory=" + a.WorkingDirectory);
                File.WriteAllLines(FileOf(path), lines.ToArray());
                return new Registered();
            }

            public IRegisteredTask GetTask(string path)
            {
                if (!File.Exists(FileOf(path))) throw new FileNotFoundException("No task " + path);
                return new Registered();
            }

            public void DeleteTask(string name, int flags)
            {
                if (!File.Exists(FileOf(name))) throw new FileNotFoundException("No task " + name);
                File.Delete(FileOf(name));
            }
        }

        private class Registered : IRegisteredTask { }
        private class Info : IRegistrationInfo { public string Author { get; set; } public string Description { get; set; } }
        private class Logon : ILogonTrigger { public string Id { get; set; } public string Delay { get; set; } }
        private class Exec : IExecAction { public string Path { get; set; } public string Arguments { get; set; } public string WorkingDirectory { get; set; } }

        private class Definition : ITaskDefinition, ITriggerCollection, IActionCollection
        {
            public readonly List<ITrigger> TriggerList = new List<ITrigger>();
            public readonly List<IAction> ActionList = new List<IAction>();
            private readonly Info m_Info = new Info();
            public IRegistrationInfo RegistrationInfo { get { return m_Info; } }
            public ITriggerCollection Triggers { get { return this; } }
            public IActionCollection Actions { get { return this; } }
            /// <summary>
            /// The trigger type is ignored and a logon trigger is always made, unlike the real
            /// collection, which creates a trigger of the requested type.
            /// </summary>
            public ITrigger Create(_TASK_TRIGGER_TYPE2 type) { Logon t = new Logon(); TriggerList.Add(t); return t; }
            public IAction Create(_TASK_ACTION_TYPE type) { Exec a = new Exec(); ActionList.Add(a); return a; }
        }
    }
}
