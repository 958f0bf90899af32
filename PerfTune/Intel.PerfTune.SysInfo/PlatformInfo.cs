/*
 * Builds a list of platform components described in the metadata manager's systemInformation
 * section and offers it to callers as a remotable object. The constructor starts a background
 * thread that runs Init, and it waits until that thread holds the shared lock, so a later read of
 * Components waits on the same lock until the list is complete. Init groups component entries by
 * lookup type and class. CreateClassComponents then turns each group into ComponentInfo items,
 * reading WMI class instances for "wmi" or static Func<string> properties found by reflection for
 * "internal". An optional reformatter wraps each value, and the finished list is sorted by
 * category order, path, instance, display order and names.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Management;
using System.Security.Permissions;
using System.Threading;
using System.Xml.Linq;
using Intel.PerfTune.Instrumentation;
using Intel.PerfTune.Instrumentation.Core;
using Intel.PerfTune.Metadata;
using Intel.PerfTune.RemotingBoundary2;
using Intel.Utilities;

using System;
using System.Globalization;
using System.Reflection;

namespace Intel.PerfTune.SysInfo
{
    /// <summary>
    /// Derives from MarshalByRefObject, so remote callers work through a proxy to this instance,
    /// and InitializeLifetimeService returning null keeps that instance alive with no lease expiry.
    /// </summary>
    public class PlatformInfo : MarshalByRefObject, IPlatformInfo, IDisposable
    {
        public PlatformInfo()
        {
            // Resolved before the thread starts because Init reads metadataManager as its first
            // step.
            metadataManager = ObtainMetadataManager();

            // Placeholder only; Init replaces the whole list under theLock instead of adding to
            // this one.
            componentList = new List<IComponentInfo>();
            initThread = new Thread(Init);
            initThread.Start();

            // Don't start using the Components property until the list is initialized. 
            startThreadEvent.WaitOne();
        }

        public IList<IComponentInfo> Components
        {
            get
            {
                IList<IComponentInfo> retVal;
                lock (theLock)
                {
                    // Hides entries whose value is null or shows an empty Display, and copies the
                    // result into a new list so callers can enumerate it without holding the lock.
                    retVal = (from c in componentList
                              where c.Value != null && !string.IsNullOrEmpty(c.Value.Display)
                              select c).
                        ToList();
                }

                return retVal;
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // Returning null makes this “live indefinitely”
            return null;
        }

        #region private methods

        private static IMetadataManager ObtainMetadataManager()
        {
            return IoC.Resolve<IMetadataManager>();
        }

        /// <summary>
        /// Initialize the current platform information.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void Init()
        {
            XNamespace ns = metadataManager.DefaultNamespace;

            // Init sets the event only after taking the lock, so a Components call made right
            // after the constructor returns blocks until componentList has been assigned.
            lock (theLock)
            {
                startThreadEvent.Set();
                LoggerBase<Logger>.Trace("Building SysInfo Component List...");
                // Each component needs name and categoryPath attributes and a lookup element with
                // a type attribute, and the lookup data must hold Class and Property entries, with
                // Reformatter optional. Grouping by type and class means two wmi components naming
                // the same class form one group, so that class's instances are fetched only once.
                componentList = (from sysinfo in metadataManager.GetMetadataSection(ns + "systemInformation")
                                 from complist in sysinfo.Elements(ns + "componentList")
                                 from comp in complist.Elements(ns + "component")
                                 let lookupElem = comp.Element(ns + "lookup")
                                 let lookupName = comp.Attribute("name").Value
                                 let lookupType = lookupElem.Attribute("type").Value
                                 let lookupData = metadataManager.ReadXmlMetadata(lookupElem)
                                 let lookupCat = metadataManager.GetMetadataCategory(comp.Attribute("categoryPath").Value)
                                 let lookupMeta = metadataManager.ReadXmlMetadata(comp.Element(ns + "metadata"))
                                 group new LookupInfo
                                 {
                                     Name = lookupName,
                                     Category = lookupCat,
                                     Metadata = lookupMeta,
                                     PropName = lookupData["Property"],
                                     Reformatter = lookupData.ContainsKey("Reformatter") ? GetReformatter(lookupData["Reformatter"]) : null
                                 } by new {LookupType = lookupType, Class = lookupData["Class"]}
                                   into classLookups
                                 from item in CreateClassComponents(classLookups.Key.LookupType, classLookups.Key.Class, classLookups)
                                 orderby item.Category.Order ?? ulong.MaxValue, item.Category.Path,
                                         item.Metadata.ContainsKey("Instance") ? UInt64.Parse(item.Metadata["Instance"], NumberStyles.Integer, CultureInfo.InvariantCulture) : 0UL,
                                         item.Metadata.ContainsKey("DisplayOrder")
                                             ? UInt64.Parse(item.Metadata["DisplayOrder"].Split()[0], NumberStyles.Integer, CultureInfo.InvariantCulture)
                                             : ulong.MaxValue,
                                         item.Metadata["Name"],
                                         item.Name
                                 select item).
                    ToList();

                // Logs the sorted total, which includes entries that Components later hides.
                LoggerBase<Logger>.Trace("{0} items added to the SysInfo component list.", componentList.Count);
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static IEnumerable<IComponentInfo> CreateClassComponents(string lookupType, string lookupClass, IEnumerable<PlatformInfo.LookupInfo> lookups)
        {
            switch (lookupType)
            {
                case "wmi":
                    // The using block disposes the class when the method returns, which is why the
                    // query below is materialized before leaving it.
                    using (var mc = new ManagementClass(lookupClass))
                    {
                        // Amended qualifiers make localized qualifiers such as Description
                        // readable, which AddPerClassWmiMetadata uses to fill in Desc.
                        mc.Options.UseAmendedQualifiers = true;
                        // Pairs each instance with its zero-based index, which drives both the
                        // item name and the Instance metadata.
                        var manobjects = mc.GetInstances().Cast<ManagementObject>().Select((mo, i) => new { ManObj = mo, Index = i });
                        // This query is run at once, while mc is still open.
                        return (from lookup in lookups
                               let metadata = AddPerClassWmiMetadata(lookup.Metadata, mc, lookup.PropName)
                               let dispval = new WmiDisplayValue(mc.Properties[lookup.PropName])
                               from mo in manobjects
                               let instmeta = AddPerInstanceWmiMetadata(lookup.Metadata, mo.Index)
                               let val = (IComponentData) new WmiValue(dispval, mo.ManObj, lookup.PropName)
                               let val2 = lookup.Reformatter != null ? new ReformattedValue(val, lookup.Reformatter) : val
                               select new ComponentInfo(
                                   mo.Index == 0 ? lookup.Name : string.Format(CultureInfo.InvariantCulture, "{0}{1}", lookup.Name, mo.Index + 1),
                                   val2,
                                   lookup.Category,
                                   instmeta)).ToList();
                    }
                case "internal":
                    // Resolved case-insensitively and without throwing, so an unknown class gives
                    // null and GetStringFunc(Type, …) returns no function.
                    Type type = Type.GetType(lookupClass, false, true);
                    // Unlike the wmi branch, this returns a lazy query that runs when Init's query
                    // enumerates it. With no reformatter, a missing function leaves the value null
                    // and Components hides the item.
                    return from lookup in lookups
                           let func = GetStringFunc(type, lookup.PropName)
                           let val = func != null ? (IComponentData) new FuncValue(func) : null
                           let val2 = lookup.Reformatter != null ? new ReformattedValue(val, lookup.Reformatter) : val
                           select new ComponentInfo(
                             lookup.Name,
                             val2,
                             lookup.Category,
                             lookup.Metadata);
                default:
                    // An unknown type is only logged, and its group contributes no items.
                    LoggerBase<Logger>.TraceError("Unknown Lookup Type=\"{0}\"", lookupType);
                    return Enumerable.Empty<IComponentInfo>();
            }
        }

        /// <summary>
        /// Holds one component's XML settings between parsing and per-class expansion.
        /// </summary>
        private class LookupInfo
        {
            public string Name { get; set; }
            public MetadataCategory Category { get; set; }
            public IDictionary<string, string> Metadata { get; set; }
            public string PropName { get; set; }
            public IReformatter Reformatter { get; set; }
        }

        /// <summary>
        /// Fills in Name from the property name and Desc from the WMI Description qualifier when
        /// the XML gave neither. It changes and returns the same dictionary, so these values are
        /// shared by every instance built from that lookup. A failed qualifier read is only logged,
        /// and null metadata passes through unchanged.
        /// </summary>
        private static IDictionary<string, string> AddPerClassWmiMetadata(IDictionary<string, string> metadata, ManagementClass mc, string propName)
        {
            if (metadata != null)
            {
                if (!metadata.Keys.Contains("Name"))
                {
                    metadata["Name"] = propName;
                }

                if (!metadata.Keys.Contains("Desc"))
                {
                    try
                    {
                        metadata["Desc"] = mc.Properties[propName].Qualifiers["Description"].Value.ToString();
                    }
                    catch (ManagementException e)
                    {
                        LoggerBase<Logger>.TraceError("Metadata Enhancement Exception: {0}", LogTools.ExceptionDump(e));
                    }
                }
            }

            return metadata;
        }

        private static IDictionary<string, string> AddPerInstanceWmiMetadata(IDictionary<string, string> metadata, int instance)
        {
            // The first instance reuses the lookup's own dictionary instead of a copy.
            if (instance == 0)
            {
                return metadata;
            }

            var retVal = new Dictionary<string, string>(metadata);
            // When the second instance is reached, the shared dictionary still used by the first
            // instance gets Instance "1". With three instances the Instance values end up as "1",
            // "2" and "3".
            if (instance == 1)
            {
                metadata["Instance"] = instance.ToString(CultureInfo.InvariantCulture);
            }

            retVal["Instance"] = (instance + 1).ToString(CultureInfo.InvariantCulture);
            return retVal;
        }

        /// <summary>
        /// Generate a Func<string> from a class name and property name.
        /// </summary>
        /// <param name="className">The type name.</param>
        /// <param name="propName">The static property name.</param>
        /// <returns></returns>
        private static Func<string> GetStringFunc(string className, string propName)
        {
            // A type that cannot be found still yields a function, so the item shows a marker
            // string instead of disappearing.
            var type = Type.GetType(className, false);
            if (type != null)
            {
                return GetStringFunc(type, propName);
            }

            LoggerBase<Logger>.TraceError("Failed to lookup Func<string> for: \"{0}\" in \"{1}\"", className, propName);
            return () => "!*! Bad Func<string> specified: \"" + className + "." + propName + "\" !*!";
        }

        /// <summary>
        /// Generate a Func<string> from a type and property name.
        /// </summary>
        /// <param name="type">The type name.</param>
        /// <param name="propName">The static property name.</param>
        /// <returns></returns>
        private static Func<string> GetStringFunc(Type type, string propName)
        {
            if (type != null)
            {
                // The value is read with no target object, so the property must be public and
                // static, and a value that is not a Func<string> becomes null through the as cast.
                var pi = type.GetProperty(propName);
                if (pi != null)
                {
                    return pi.GetValue(null, BindingFlags.Static | BindingFlags.GetProperty, null, null, null) as Func<string>;
                }

                LoggerBase<Logger>.TraceError("Failed to lookup Func<string> for: \"{0}\" in \"{1}\"", type.Name, propName);
                // A missing property returns a marker-producing function so the misconfiguration
                // is visible in the display.
                return () => "!*! Bad Func<string> specified: \"" + type.Name + "." + propName + "\" !*!";
            }

            LoggerBase<Logger>.TraceError("No Type Specified for Prop \"{0}\" in GetStringFunc", propName);
            // Only a null type gives no function, which leaves the caller's value null.
            return null;
        }

        private static IReformatter GetReformatter(string className)
        {
            if (!string.IsNullOrEmpty(className))
            {
                var type = Type.GetType(className, false);
                if (type != null)
                {
                    // Builds the reformatter through its parameterless constructor, so each
                    // component gets its own instance.
                    var ci = type.GetConstructor(Type.EmptyTypes);
                    var retVal = ci.Invoke(null) as IReformatter;
                    // A class that does not implement IReformatter is logged and returned as null,
                    // so the value goes unwrapped.
                    if (retVal == null)
                    {
                        LoggerBase<Logger>.TraceError("Class \"{0}\" does not implement IReformatter", className);
                    }

                    return retVal;
                }

                LoggerBase<Logger>.TraceError("Failed to lookup IReformatter class: \"{0}\"", className);
            }

            return null;
        }

        #endregion // private methods

        #region IDisposable Members

        protected virtual void Dispose(bool explicitDisposing)
        {
            // Releases only the wait handle; the init thread and the component list are left as
            // they are.
            startThreadEvent.Dispose();
        }
        
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region private members

        /// <summary>
        /// Guards componentList between the init thread, which assigns it, and the Components
        /// getter, which reads it.
        /// </summary>
        private readonly object theLock = new object();
        private IList<IComponentInfo> componentList;
        private IMetadataManager metadataManager;
        private Thread initThread;
        /// <summary>
        /// Manual reset keeps the handle signaled once Init sets it, so the single WaitOne in the
        /// constructor cannot miss the signal.
        /// </summary>
        private EventWaitHandle startThreadEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

        #endregion
    }
}
