/*
 * Builds the memory palette: the constructor narrows the XMP profile combo and fills the
 * total-memory and memory-type labels from SystemData, and the Loaded handler switches both
 * multiplier combos to instant apply with this palette as their owner window.
 */
using System.Windows;
using Intel.SELRITIA.UI.Controls;
using Intel.SELRITIA.SystemInformation;

namespace Intel.SELRITIA.UI.Windows.Palettes
{
    /// <summary>
    /// Interaction logic for MemoryPalette.xaml
    /// </summary>
    public partial class MemoryPalette
    {
        #region C'tor

        public MemoryPalette()
        {
            InitializeComponent();
            ComboBox xmpCombo;
            // FindName gives null when no element has this name or it is not this project's
            // ComboBox, and then the width is left unchanged.
            if ((xmpCombo = this.FindName("XmpProfileSettingCombo") as ComboBox) != null)
                xmpCombo.InnerComboBox.Width = 90;

            // SystemMemory is shown as-is with a GB suffix, so 16 becomes "16 GB".
            lblTotalMemory.Content = string.Format("{0} GB", SystemData.SystemMemory.ToString());
            lblMemoryMode.Content = SystemData.MemoryType;
        }

        /// <summary>
        /// This overload runs only the base constructor, without InitializeComponent or the label
        /// setup.
        /// </summary>
        public MemoryPalette(string s)
            : base(s)
        { }

        #endregion //C'tor

        #region Palette Events

        private void Palette_Loaded(object sender, RoutedEventArgs e)
        {
            // Both combos must be visible; if either is hidden, neither gets instant apply.
            if ((UncoreMultiplerSettingCombo.Visibility == Visibility.Visible) && (DDRMultiplerSettingCombo.Visibility == Visibility.Visible))
            {
                this.UncoreMultiplerSettingCombo.InstantApply = true;
                this.DDRMultiplerSettingCombo.InstantApply = true;
                this.UncoreMultiplerSettingCombo.OwnerWindow = this;
                this.DDRMultiplerSettingCombo.OwnerWindow = this;
            }
        }
        
        #endregion //Palette Events

    }
}
