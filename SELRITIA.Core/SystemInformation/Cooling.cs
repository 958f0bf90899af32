/*
 * Builds a lookup of temperature meter readers from a performance tuning client once, at
 * construction, and then hands them out by part through read-only properties. The constructor
 * first checks that the manual-tuning thermal properties exist. If they are null, it stops early
 * and every property returns null. Otherwise it logs each temperature meter from the read-only
 * hardware monitor and stores it under the text name of its meter type.
 */
using System.Collections.Generic;
using Intel.PerfTune.Public;
using Intel.PerfTune.Client;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.SystemInformation
{
    public class Cooling
    {
        private PerfTuneClient m_objPerfTuneClient;
        /// <summary>
        /// Keys come from MeterType.ToString(), so the exact strings the properties below use must
        /// match them, compared case-sensitively by the default comparer.
        /// </summary>
        private Dictionary<string, IMeterReader<float>> m_TempSensors;

        public Cooling(PerfTuneClient ptc)
        {
            m_objPerfTuneClient = ptc;

            m_TempSensors = new Dictionary<string, IMeterReader<float>>();
            // This object is read only to decide whether to go on; nothing else uses trmlTemps.
            ThermalProperties trmlTemps =  m_objPerfTuneClient.PerfTune.ManualTune.Thermals;

            if (trmlTemps == null)
            {
                 // Returning here leaves m_TempSensors empty but not null, so the getters never
                 // throw and all yield null.
                 return;
            }

            foreach (IMeterReader<float> imr in m_objPerfTuneClient.PerfTuneReadOnly.HardwareMonitor.Temperatures)
            {
                LoggerProxy.LogDebugMessage("SystemInformation::Cooling", "Detected temperature sensor for: " + imr.MeterType.ToString());
                // Add throws ArgumentException if two meters report the same type name, which
                // aborts construction.
                m_TempSensors.Add(imr.MeterType.ToString(), imr);
            }
        }

        public IMeterReader<float> CPUCoreTempSensor
        {
            get
            {
                // ContainsKey guards the indexer, which would throw KeyNotFoundException; a
                // machine with no "Temp_CPU_CORE" meter gets null.
                if (m_TempSensors.ContainsKey("Temp_CPU_CORE"))
                    return m_TempSensors["Temp_CPU_CORE"];
                else
                    return null;
            }
        }
        public IMeterReader<float> CPUDieTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_CPU_DIE"))
                    return m_TempSensors["Temp_CPU_DIE"];
                else
                    return null;
            }
        }

        public IMeterReader<float> MemoryTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_MEM"))
                    return m_TempSensors["Temp_MEM"];
                else
                    return null;
            }
        }

        public IMeterReader<float> AmbientTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_MOBO_AMBIENT"))
                    return m_TempSensors["Temp_MOBO_AMBIENT"];
                else
                    return null;
            }
        }

        public IMeterReader<float> CPUVRTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_VR"))
                    return m_TempSensors["Temp_VR"];
                else
                    return null;
            }
        }
       
        public IMeterReader<float> InletTempSensor
        {
             get
            {
                if (m_TempSensors.ContainsKey("Temp_SYS_INLET"))
                    return m_TempSensors["Temp_SYS_INLET"];
                else
                    return null;
            }
        }
        public IMeterReader<float> OutletTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_SYS_OUTLET"))
                    return m_TempSensors["Temp_SYS_OUTLET"];
                else
                    return null;
            }
        }

        public IMeterReader<float> QSTTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Reserved_Temp_QST_LAST"))
                    return m_TempSensors["Reserved_Temp_QST_LAST"];
                else
                    return null;
            }
        }
        public IMeterReader<float> MCHTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_MCH"))
                    return m_TempSensors["Temp_MCH"];
                else
                    return null;
            }
        }
        public IMeterReader<float> IOHTempSensor
        {
            get
            {
                if (m_TempSensors.ContainsKey("Temp_IOH"))
                    return m_TempSensors["Temp_IOH"];
                else
                    return null;
            }
        }
        public IMeterReader<float> PCHTempSensor
        {
            get
            {
                // Every property can return null, since what is present depends on what the
                // hardware monitor reported.
                if (m_TempSensors.ContainsKey("Temp_PCH"))
                    return m_TempSensors["Temp_PCH"];
                else
                    return null;
            }
        }
    }
}
