using System;
using System.Collections.Generic;
using System.Globalization;
using System.Management;
using Intel.PerfTune.RemotingBoundary2;

namespace Intel.PerfTune.SysInfo
{
    /// <summary>
    /// The system-information list the server serves.
    /// </summary>
    public interface IPlatformInfo
    {
        IList<IComponentInfo> Components { get; }
    }

    /// <summary>
    /// One entry of the system information: its name, value, category and display metadata.
    /// </summary>
    public interface IComponentInfo
    {
        string Name { get; }
        IComponentData Value { get; }
        MetadataCategory Category { get; }
        IDictionary<string, string> Metadata { get; }
    }

    /// <summary>
    /// The value of an entry as it is displayed; read on the server each time.
    /// </summary>
    public interface IComponentData
    {
        string Display { get; }
    }

    /// <summary>
    /// Turns a displayed value into another form (named by the metadata's Reformatter).
    /// </summary>
    public interface IReformatter
    {
        string Reformat(string display);
    }

    [Serializable]
    public class ComponentInfo : IComponentInfo
    {
        public ComponentInfo(string name, IComponentData value, MetadataCategory category, IDictionary<string, string> metadata)
        {
            Name = name;
            Value = value;
            Category = category;
            Metadata = metadata;
        }

        public string Name { get; private set; }
        public IComponentData Value { get; private set; }
        public MetadataCategory Category { get; private set; }
        public IDictionary<string, string> Metadata { get; private set; }
    }

    /// <summary>
    /// How a WMI property is displayed: array values joined with ", ".
    /// </summary>
    public class WmiDisplayValue
    {
        private readonly bool m_IsArray;

        public WmiDisplayValue(PropertyData property)
        {
            m_IsArray = property.IsArray;
        }

        public string Format(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (m_IsArray)
            {
                List<string> parts = new List<string>();
                foreach (object part in (Array)value)
                {
                    parts.Add(Convert.ToString(part, CultureInfo.CurrentCulture));
                }
                return string.Join(", ", parts.ToArray());
            }
            return Convert.ToString(value, CultureInfo.CurrentCulture).Trim();
        }
    }

    /// <summary>A property of a WMI object.</summary>
    public class WmiValue : MarshalByRefObject, IComponentData
    {
        private readonly WmiDisplayValue m_DisplayValue;
        private readonly ManagementObject m_Object;
        private readonly string m_Property;

        public WmiValue(WmiDisplayValue displayValue, ManagementObject managementObject, string property)
        {
            m_DisplayValue = displayValue;
            m_Object = managementObject;
            m_Property = property;
        }

        public string Display
        {
            get { return m_DisplayValue.Format(m_Object[m_Property]); }
        }
    }

    /// <summary>A value the server computes (a static Func&lt;string&gt; property).</summary>
    public class FuncValue : MarshalByRefObject, IComponentData
    {
        private readonly Func<string> m_Func;

        public FuncValue(Func<string> func)
        {
            m_Func = func;
        }

        public string Display
        {
            get { return m_Func(); }
        }
    }

    /// <summary>Another value, passed through a reformatter.</summary>
    public class ReformattedValue : MarshalByRefObject, IComponentData
    {
        private readonly IComponentData m_Value;
        private readonly IReformatter m_Reformatter;

        public ReformattedValue(IComponentData value, IReformatter reformatter)
        {
            m_Value = value;
            m_Reformatter = reformatter;
        }

        public string Display
        {
            get { return m_Value == null ? null : m_Reformatter.Reformat(m_Value.Display); }
        }
    }
}
