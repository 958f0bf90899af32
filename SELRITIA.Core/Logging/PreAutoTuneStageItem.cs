using System;

namespace Intel.SELRITIA.Logging
{
    /// <summary>
    /// One knob value of the stored pre-auto-tune profile: a &lt;value name="..." value="..."/&gt;
    /// element under &lt;values&gt;.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
    public class PreAutoTuneStageItem
    {
        [System.Xml.Serialization.XmlAttributeAttribute("name")]
        public string Name { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute("value")]
        public string Value { get; set; }
    }
}
