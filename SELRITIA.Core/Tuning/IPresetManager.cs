using System.Collections.Generic;
using System.Linq;

namespace Intel.SELRITIA.Tuning
{
    /// <summary>
    /// This interface serves as the point of contact for
    /// Preset and Scenario functionality.
    /// </summary>
    public interface IPresetManager
    {
        /// <summary>
        /// Get PresetName
        /// </summary>
        /// <returns></returns>
        string SetPreset();

        /// <summary>
        /// Preset Name
        /// </summary>
        /// <param name="presetName"></param>
        void LoadPreset(string presetName);

        /// <summary>
        /// Remove Preset from List
        /// </summary>
        /// <param name="presetName"></param>
        void RemovePreset(string presetName);
    }
}
