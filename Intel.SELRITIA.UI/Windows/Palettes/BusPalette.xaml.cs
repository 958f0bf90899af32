/*
 * Palette control: the default constructor loads its markup via InitializeComponent, while the
 * string constructor only forwards its argument to the base Palette.
 */
using System.Windows.Controls;

namespace Intel.SELRITIA.UI.Windows.Palettes
{
    public partial class BusPalette : Palette
    {
        public BusPalette()
        {
            InitializeComponent();
        }

        public BusPalette(string s)
            : base(s)
        {
        }

        private void Palette_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
    }
}
