using System.Windows;
using System.Windows.Controls;
using Intel.SELRITIA.UI.Controls;
using Intel.SELRITIA.Preferences;


namespace Intel.SELRITIA.UI.Windows.Palettes
{
    /// <summary>
    /// System palette for view / edit configuration settings.
    /// </summary>
    public partial class ProcessorPalette : Palette
    {

        /// <summary>
        /// Public constructor.
        /// </summary>
        public ProcessorPalette()
        {
            // Loads the XAML and wires the Click handlers it names, which must exist on this
            // class.
            this.InitializeComponent();
        }

        /// <summary>
        /// Skips InitializeComponent, so the XAML layout, named controls and button Click handlers
        /// are not built here; only the base Palette(string) setup runs.
        /// </summary>
        public ProcessorPalette(string s)
            : base(s)
        {
            

        }

        /// <summary>
        /// This event handler is called when plugin is loaded.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Palette_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
