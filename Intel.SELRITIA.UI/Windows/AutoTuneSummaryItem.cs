/*
 * Holds one row of the auto tune summary: the knob name to look up, its display text, three
 * formatted values and the format that produced them.
 */
namespace Intel.SELRITIA.UI.Windows
{
    public class AutoTuneSummaryItem
    {
        public string MonitorName { get; set; }
        public string Description { get; set; }
        public string DefaultValue { get; set; }
        public string OriginalValue { get; set; }
        public string ActiveValue { get; set; }
        public bool IsSubItem { get; set; }
        public string ValueFormat { get; set; }

        public AutoTuneSummaryItem()
            : base()
        {
            // The default format prints the value unchanged.
            ValueFormat = "{0}";
            IsSubItem = false;
        }
    }
}
