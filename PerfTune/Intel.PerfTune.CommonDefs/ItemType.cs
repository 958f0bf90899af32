

namespace Intel.PerfTune.CommonDefs
{
    /// <summary>
    /// Setting/Derive/Monitor item type.
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// @SETTING_ITEM_TYPE
        /// </summary>
        SETTING_ITEM_TYPE,
        
        /// <summary>
        /// @DERIVED_SETTING_TYPE
        /// </summary>           
        DERIVED_SETTING_TYPE,
        
        /// <summary>
        /// @MONITORING_ITEM_TYPE
        /// </summary>            
        MONITORING_ITEM_TYPE,
    }
}
