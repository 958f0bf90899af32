/*
 * Keeps an in-memory dictionary of profiles keyed by ID, mirrored as Profile{ID}.xml files in one
 * directory that a file watcher observes. Setting StorePath creates the directory if needed,
 * points the watcher at it and reloads every matching file. Save and Delete change the dictionary
 * and the matching file under one lock and then raise Changed. Paths the store writes or deletes
 * itself are recorded in a sorted list, so the watcher event they cause is consumed instead of
 * triggering a reload; other events stamped at or after the last reload cause a full Reload. A
 * defaults profile is built lazily from the current tuning state and can be neither saved nor
 * deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;
using System.Security.Permissions;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

namespace Intel.PerfTune.Profiles
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remote callers work through a proxy; the dictionary, the
    /// updated-file list and the watcher are read and changed under theLock.
    /// </summary>
    public class ProfileStore : MarshalByRefObject, IProfileStore, IDisposable
    {
        /// <summary>
        /// Null until DefaultsProfile is first read, so until then Save and Delete cannot match the
        /// defaults ID and do not reject it.
        /// </summary>
        private IProfile defaultsProfile;
        const string PROFILE_FILE_PATTERN = "Profile*.xml";
        const string FORMAT_PROFILE_FILE = "Profile{0}.xml";
        const double FILE_WATCH_GROUP_TIME = 500;  //Milliseconds to wait for a group of file system events to complete.
        /// <summary>
        /// Passes autoReload as false, so the watcher raises no events until AutoReload is set to
        /// true.
        /// </summary>
        public ProfileStore(string pathProfileStore)
            : this(pathProfileStore, false)
        {
        }

        // File IO with exceptions could be thrown
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public ProfileStore(string pathProfileStore, bool autoReload)
        {
            if (String.IsNullOrEmpty(pathProfileStore))
            {
                throw new ArgumentNullException("pathProfileStore");
            }
            Logger.Trace("Initializing ProfileStore. Path = {0}, AutoUpdate = {1}", pathProfileStore, autoReload);
            // The watcher is configured first because the StorePath setter assigns its path and
            // calls Reload; StorePath is set before AutoReload so the initial load runs before
            // events are enabled.
            fileWatcher.IncludeSubdirectories = false;

        	fileWatcher.Filter = PROFILE_FILE_PATTERN;
			fileWatcher.GroupTime = FILE_WATCH_GROUP_TIME;
            fileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite;
            fileWatcher.Changed += new FileSystemEventHandler(fileWatcher_Changed);
            fileWatcher.Created += new FileSystemEventHandler(fileWatcher_Created);
            fileWatcher.Deleted += new FileSystemEventHandler(fileWatcher_Deleted);
			
            StorePath = pathProfileStore;
            AutoReload = autoReload;
        }
		
        /// <summary>
        /// Reload replaces this instance wholesale, which is why Profiles hands out copies instead
        /// of this reference.
        /// </summary>
        private Dictionary<ProfileID, IProfile> profiles = new Dictionary<ProfileID, IProfile>();

        private SmartFileSystemWatcher fileWatcher = new SmartFileSystemWatcher();

        /// <summary>
        /// Kept sorted so BinarySearch works; holds full paths the store itself wrote or deleted,
        /// and each entry is removed when its event is seen.
        /// </summary>
        private List<string> updatedFiles = new List<string>();

        private object theLock = new object();

        /// <summary>
        /// Reset by every Reload; events stamped earlier are dropped in ProcessFileChange because
        /// that reload already read the files.
        /// </summary>
        private DateTime lastUpdate = System.DateTime.Now; // Don't Process Any File System Event Triggered Before This Point!

        #region IProfileStore Members

        public IDictionary<ProfileID, IProfile> Profiles
        {
            get 
			{
				IDictionary<ProfileID, IProfile> result;
                lock (theLock)
                {
                    // Callers get a snapshot, so later saves, deletes or reloads do not show up in
                    // a dictionary already returned.
                    result = new Dictionary<ProfileID, IProfile>(profiles); // Return A Thread-Safe Copy
                }
				return result;
			}
        }

        public IProfile DefaultsProfile
        {
            get
            {
                IProfile result;
                lock (theLock)
                {
				    if(defaultsProfile == null)
				    {
	                    // Maps each knob key from ITuning's current state to the ID of that knob's
	                    // default value; the result is cached, so later changes to the tuning
	                    // state are not reflected.
	                    var tuning = IoC.Resolve<ITuning>();
	                    var dict = tuning.CurrentState.Knobs.ToDictionary(k => k.Key, v => v.Value.Values.Default.ID);
	                    defaultsProfile = new DefaultsProfile(dict);

	                    Logger.Trace("DefaultsProfile created with {0} values.", dict.Count);
				    }
	                result = defaultsProfile;
                }
                return result;
            }
        }

        public IProfile Save(IProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }
            IProfile result;
            lock (theLock)
            {
                if (defaultsProfile != null && profile.ID == defaultsProfile.ID)
                {
                    throw new ArgumentException("The \"Defaults\" profile cannot be saved.");
                }
                Logger.Trace("Saving Profile \"{0}\" (ProfileID = {1}) with {2} values", profile.Name, profile.ID, profile.Values.Count);
                string path = GetProfilePath(profile);
                // Recorded before the write so the watcher event the write causes is consumed
                // instead of reloading; TrackUpdatedFile records nothing when AutoReload is off.
                TrackUpdatedFile(path); // Must be sure to " ignore" this file system change event.
                // The dictionary is updated before the file is written; if Save throws, the
                // previous entry is restored and Changed is not raised.
                IProfile previous;
                // The old entry is kept so the catch block can put the dictionary back exactly as
                // it was.
                bool hadPrevious = profiles.TryGetValue(profile.ID, out previous);
                profiles[profile.ID] = profile;
                
                try
                {
                    profile.ToXml().Save(path);
                }
                catch
                {
                    if (hadPrevious)
                    {
                        profiles[profile.ID] = previous;
                    }
                    else
                    {
                        profiles.Remove(profile.ID);
                    }
                    // No write event is expected after a failed save, so the tracked path is
                    // dropped again; otherwise the next external change to that file would be
                    // mistaken for this store's own write.
                    IsAlreadyUpdated(path);
                    throw;
                }
                // Raised while theLock is still held, so handlers run synchronously inside the
                // lock.
                OnChanged();
                result = profile;
            }
            return result;
        }

        public void Delete(IProfile profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException("profile");
            }

            lock (theLock)
            {
                if (defaultsProfile != null && profile.ID == defaultsProfile.ID)
                {
                    throw new ArgumentException("The \"Defaults\" profile cannot be deleted.");
                }

                // The file is deleted and Changed raised only when the ID was in the dictionary; a
                // missing file is only logged, and the entry stays removed.
                if (profiles.Remove(profile.ID))
                {
                    string path = GetProfilePath(profile);
                    if (File.Exists(path))
                    {
                        File.Delete(path);
                        TrackUpdatedFile(path); // Must Be Sure To " Ignore" THis File System Event.
                    }
                    else
                    {
                        Logger.TraceWarn("Profile XML file \"{0}\" not found!", path);
                    }
                    
                    OnChanged();
                    Logger.Trace("Deleted Profile named \"{0}\" (ProfileID = {1})", profile.Name, profile.ID);
                }
                else
                {
                    Logger.TraceWarn("Profile with ID = {0} Not Found!", profile.ID);
                }
            }
        }

        /// <summary>
        /// When FromXml yields null, nothing is saved and null is returned; otherwise Save
        /// overwrites any profile with the same ID, writes its file and raises Changed.
        /// </summary>
        public IProfile ProfileFromXml(XDocument doc)
        {
            IProfile result = Profile.FromXml(doc);
            if (result != null)
                Save(result);
            return result;
        }


        public event EventHandler<EventArgs> Changed;

        #endregion

        private void OnChanged()
        {
            // Copied to a local so an unsubscribe between the null check and the call cannot leave
            // the call on null.
            var notify = Changed;
            if (notify != null)
            {
                notify(this, new EventArgs());
            }
        }

		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public string StorePath
        { 
            get
            {
				string result;
                lock (theLock)
                {
                    result = fileWatcher.Path;
                }
				return result;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                lock (theLock)
                {
                    // Compared without regard to case, so setting "C:\P" after "c:\p" changes
                    // nothing and triggers no reload.
                    if (!String.Equals(fileWatcher.Path, value, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Trace("ProfileStore Path set to \"{0}\"", value);
                        if(!Directory.Exists(value))
                        {
                            Directory.CreateDirectory(value);
                        }
                    	fileWatcher.Path = value;
	                    // Called while theLock is held; C# locks are reentrant, so Reload's own
	                    // lock on the same object does not block.
	                    Reload();
					}
                }
            }
        }

		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public bool AutoReload
        { 
            get
            {
                bool result;
                lock (theLock)
                {
                    // AutoReload has no field of its own; it is the watcher's EnableRaisingEvents
                    // flag.
                    result = fileWatcher.EnableRaisingEvents;
                }
                return result;
            }
            set
            {
                lock (theLock)
                {
                    fileWatcher.EnableRaisingEvents = value;
                }
            }
        }
		
		/// <summary>
		/// Loads the ProfileStore into memory from XML file storage.
		/// </summary>
        [SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        public void Reload()
        {
            lock (theLock)
            {
                Logger.Trace("Loading ProfileStore from \"{0}\"", fileWatcher.Path);
                // Stamped before reading, so an event whose timestamp is at or after this moment
                // still causes another reload.
                lastUpdate = DateTime.Now;
                var filePaths = Directory.GetFiles(fileWatcher.Path, PROFILE_FILE_PATTERN);
                // Files for which FromXml yields null are skipped; two files that parse to the
                // same ID make ToDictionary throw, and the old dictionary stays in place.
                profiles = filePaths.Select(path => new { path, profile = Profile.FromXml(path) }).Where(e => e.profile != null).Select(e => e.profile).ToDictionary(k => k.ID, v => (IProfile)v);
                Logger.Trace("ProfileStore contains {0} profiles ({1} files examined)", profiles.Count, filePaths.Length);
                OnChanged(); 
            }
        }

		/// <summary>
		/// Returning null gives the remoted object an unlimited lease, so it stays alive as long as
		/// the process does.
		/// </summary>
		[SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // Returning null causes CLR to give this object an infinite lease time.
            return null;
        }

        void fileWatcher_Deleted(object sender, FileSystemEventArgs e)
        {
            Logger.Trace("ProfileStore detected deleted file: \"{0}\"", e.FullPath);
            // Each of the three handlers passes the path and the watcher's event timestamp to
            // ProcessFileChange.
            ProcessFileChange(e.FullPath, (e as SmartFileSystemEventArgs).TimeStamp);
        }

        void fileWatcher_Created(object sender, FileSystemEventArgs e)
        {
            Logger.Trace("ProfileStore detected created file: \"{0}\"", e.FullPath);
            ProcessFileChange(e.FullPath, (e as SmartFileSystemEventArgs).TimeStamp);
        }

        void fileWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            Logger.Trace("ProfileStore detected changed file: \"{0}\", Type = {1}, Name = {2}", e.FullPath, e.ChangeType, e.Name);
            ProcessFileChange(e.FullPath, (e as SmartFileSystemEventArgs).TimeStamp);
            
        }
        
		[SuppressMessage("Microsoft.Globalization", "CA1305:SpecifyIFormatProvider", MessageId = "System.String.Format(System.String,System.Object)")]
		[SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands")]
        private string GetProfilePath(IProfile profile)
        {
            // A profile with ID 7 maps to Profile7.xml inside the watched directory, which matches
            // PROFILE_FILE_PATTERN.
            return Path.Combine(fileWatcher.Path, String.Format(FORMAT_PROFILE_FILE, profile.ID));
        }
        
        /// <summary>
        /// Reload() if the FileSystem event is for something other than a profile
        /// UpdatedFile that was updated by the ProfileStore itself via the Save() method.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="dt"></param>
        private void ProcessFileChange(string filePath, DateTime dt)
        {
            lock (theLock)
            {
                // IsAlreadyUpdated is evaluated first and removes a tracked path even when the
                // timestamp check would have dropped the event anyway.
                if (!IsAlreadyUpdated(filePath) && dt >= lastUpdate)
                {
                    Reload();
                }
            }
        }
		
        private void TrackUpdatedFile(string filePath)
        {
            if (AutoReload)
            {
                // BinarySearch returns the bitwise complement of the insertion point when the path
                // is absent; with [a, c], searching b gives -2 and ~-2 is 1, so b lands between
                // them. A path already present is not added twice.
                var index = updatedFiles.BinarySearch(filePath);
                if(index < 0)
                {
                    updatedFiles.Insert(~index, filePath);
                }
            }
        }
				
        private bool IsAlreadyUpdated(string filePath)
        {
            // Removing the entry means only one event per tracked write is swallowed; a second
            // event for the same path with a current timestamp reloads.
            var index = updatedFiles.BinarySearch(filePath);
            if(index >= 0)
            {
                updatedFiles.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only the watcher is released; when explicitDisposing is false nothing is done.
        /// </summary>
        protected virtual void Dispose(bool explicitDisposing)
        {
            if(explicitDisposing)
            {
                ((IDisposable)fileWatcher).Dispose();
            }
        }

        public void Dispose()
        {
            // SuppressFinalize is called because everything needing cleanup was released by
            // Dispose(true).
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
