using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// A named set of knob values. It reaches the client by copy; its XML is
    /// &lt;profile id="…" name="…"&gt;&lt;values&gt;&lt;value name="knob" value="value"/&gt;…&lt;/values&gt;&lt;/profile&gt;.
    /// </summary>
    [Serializable]
    public class Profile : IProfile
    {
        /// <summary>
        /// A new profile of these values under a new unique id.
        /// </summary>
        public Profile(IDictionary<KnobID, ValueID> values)
            : this(new ProfileID(Guid.NewGuid().ToString("N")), null, values)
        {
        }

        public Profile(ProfileID id, string name, IDictionary<KnobID, ValueID> values)
        {
            ID = id;
            Name = name;
            Values = new Dictionary<KnobID, ValueID>(values);
        }

        public ProfileID ID { get; private set; }

        public string Name { get; private set; }

        public IDictionary<KnobID, ValueID> Values { get; private set; }

        public XDocument ToXml()
        {
            return new XDocument(
                new XElement("profile",
                    new XAttribute("id", ID),
                    Name == null ? null : new XAttribute("name", Name),
                    new XElement("values",
                        Values.Select(v => new XElement("value", new XAttribute("name", v.Key), new XAttribute("value", v.Value))))));
        }

        /// <summary>
        /// The profile a document holds, or null when it holds none.
        /// </summary>
        public static Profile FromXml(XDocument doc)
        {
            XElement root = doc.Root;
            if (root == null || root.Name != "profile" || root.Attribute("id") == null)
            {
                return null;
            }
            var values = new Dictionary<KnobID, ValueID>();
            foreach (XElement value in root.Elements("values").Elements("value"))
            {
                values[new KnobID((string)value.Attribute("name"))] = new ValueID((string)value.Attribute("value"));
            }
            return new Profile(new ProfileID((string)root.Attribute("id")), (string)root.Attribute("name"), values);
        }

        /// <summary>
        /// The profile a file holds, or null when it is no profile.
        /// </summary>
        public static Profile FromXml(string path)
        {
            try
            {
                return FromXml(XDocument.Load(path));
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "Profile \"{0}\" (ID = {1}, {2} values)", Name, ID, Values.Count);
        }
    }

    /// <summary>
    /// The profile of every knob's default value.
    /// </summary>
    [Serializable]
    public class DefaultsProfile : Profile
    {
        public DefaultsProfile(IDictionary<KnobID, ValueID> values)
            : base(new ProfileID("Defaults"), "Defaults", values)
        {
        }
    }
}
