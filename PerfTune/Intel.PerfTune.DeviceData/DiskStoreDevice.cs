using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Intel.PerfTune.CommonDefs;

namespace Intel.PerfTune.DeviceData
{
    /// <summary>
    /// Values kept on disk for items that have no hardware to hold them (DiskStore.xml beside the
    /// server): one value per ItemId with its type.
    /// </summary>
    public static class DiskStoreDevice
    {
        private static readonly object TheLock = new object();

        public static string DataFileName
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DiskStore.xml"); }
        }

        /// <summary>
        /// Starts an empty store, dropping the values of any earlier one (whose format may have
        /// changed).
        /// </summary>
        public static void InitializeDataFile()
        {
            lock (TheLock)
            {
                new XDocument(new XElement("DiskStore")).Save(DataFileName);
            }
        }

        /// <summary>The stored value of an item; null when none is stored.</summary>
        public static IComparable ReadCurrentValue(ItemId item)
        {
            lock (TheLock)
            {
                XElement e = _Load().Elements("Item").FirstOrDefault(x => (string)x.Attribute("id") == item.ToString());
                if (e == null)
                {
                    return null;
                }
                Type type = Type.GetType((string)e.Attribute("type"), true);
                string value = (string)e.Attribute("value");
                return (IComparable)(type.IsEnum ? Enum.Parse(type, value) : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            }
        }

        public static void WriteCurrentValue(ItemId item, IComparable value)
        {
            lock (TheLock)
            {
                XElement root = _Load();
                root.Elements("Item").Where(x => (string)x.Attribute("id") == item.ToString()).Remove();
                root.Add(new XElement("Item", new XAttribute("id", item.ToString()),
                    new XAttribute("type", value.GetType().AssemblyQualifiedName),
                    new XAttribute("value", Convert.ToString(value, CultureInfo.InvariantCulture))));
                root.Save(DataFileName);
            }
        }

        private static XElement _Load()
        {
            return File.Exists(DataFileName) ? XDocument.Load(DataFileName).Root : new XElement("DiskStore");
        }
    }
}
