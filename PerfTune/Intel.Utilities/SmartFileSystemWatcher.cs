using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Intel.Utilities
{
    /// <summary>
    /// The arguments SmartFileSystemWatcher raises: the event and the time it last occurred.
    /// </summary>
    public class SmartFileSystemEventArgs : FileSystemEventArgs
    {
        public SmartFileSystemEventArgs(WatcherChangeTypes changeType, string directory, string name, DateTime timeStamp)
            : base(changeType, directory, name)
        {
            TimeStamp = timeStamp;
        }

        public DateTime TimeStamp { get; private set; }
    }

    /// <summary>
    /// A FileSystemWatcher that groups its events: events are held until GroupTime milliseconds
    /// pass without a new one, then each distinct event (kind and path) is raised once, stamped
    /// with the time it last occurred.
    /// </summary>
    public class SmartFileSystemWatcher : IDisposable
    {
        private readonly FileSystemWatcher m_Watcher = new FileSystemWatcher();
        private readonly object m_Lock = new object();
        private readonly List<SmartFileSystemEventArgs> m_Pending = new List<SmartFileSystemEventArgs>();
        private readonly Timer m_GroupTimer;

        public event FileSystemEventHandler Changed;
        public event FileSystemEventHandler Created;
        public event FileSystemEventHandler Deleted;

        public SmartFileSystemWatcher()
        {
            GroupTime = 100;
            m_GroupTimer = new Timer(RaiseGroup, null, Timeout.Infinite, Timeout.Infinite);
            m_Watcher.Changed += OnWatcherEvent;
            m_Watcher.Created += OnWatcherEvent;
            m_Watcher.Deleted += OnWatcherEvent;
        }

        /// <summary>
        /// Milliseconds of quiet that close a group of events.
        /// </summary>
        public double GroupTime { get; set; }

        public bool IncludeSubdirectories
        {
            get { return m_Watcher.IncludeSubdirectories; }
            set { m_Watcher.IncludeSubdirectories = value; }
        }

        public string Filter
        {
            get { return m_Watcher.Filter; }
            set { m_Watcher.Filter = value; }
        }

        public NotifyFilters NotifyFilter
        {
            get { return m_Watcher.NotifyFilter; }
            set { m_Watcher.NotifyFilter = value; }
        }

        public string Path
        {
            get { return m_Watcher.Path; }
            set { m_Watcher.Path = value; }
        }

        public bool EnableRaisingEvents
        {
            get { return m_Watcher.EnableRaisingEvents; }
            set { m_Watcher.EnableRaisingEvents = value; }
        }

        public void Dispose()
        {
            m_Watcher.Dispose();
            m_GroupTimer.Dispose();
        }

        private void OnWatcherEvent(object sender, FileSystemEventArgs e)
        {
            var args = new SmartFileSystemEventArgs(e.ChangeType, m_Watcher.Path, e.Name, DateTime.Now);
            lock (m_Lock)
            {
                // A repeat of a held event replaces it, so it keeps its place but takes the later time.
                int index = m_Pending.FindIndex(p => p.ChangeType == args.ChangeType && p.FullPath == args.FullPath);
                if (index >= 0)
                {
                    m_Pending[index] = args;
                }
                else
                {
                    m_Pending.Add(args);
                }
                m_GroupTimer.Change((long)GroupTime, Timeout.Infinite);
            }
        }

        private void RaiseGroup(object state)
        {
            SmartFileSystemEventArgs[] group;
            lock (m_Lock)
            {
                group = m_Pending.ToArray();
                m_Pending.Clear();
            }
            foreach (SmartFileSystemEventArgs e in group)
            {
                FileSystemEventHandler handler = e.ChangeType == WatcherChangeTypes.Created ? Created
                    : e.ChangeType == WatcherChangeTypes.Deleted ? Deleted : Changed;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
    }
}
