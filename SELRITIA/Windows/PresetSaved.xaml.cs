/*
 * A small confirmation dialog that shows which preset number was saved, can be dragged by its
 * background, and closes on OK.
 */
using System.Windows;
using System.Windows.Input;
using Intel.SELRITIA.Logging;


namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for PresetSaved.xaml
    /// </summary>
    /// 
    public partial class PresetSaved : Window
    {
        public PresetSaved()
        {
            // Required to initialize variables
            InitializeComponent();
        }
        public PresetSaved(int iPreset)
            : this()
        {
            // The label's XAML content is the template with a {0} placeholder, so a preset number
            // of 3 shows "Your settings have been saved as preset 3."
            labelInstructions2.Content = string.Format((string)labelInstructions2.Content, iPreset);
        }

        void ChoosePresetFace_MouseDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            try
            {
                this.DragMove();
            }
            catch (System.InvalidOperationException ex)
            {
                // MouseDown fires for any button, but DragMove throws InvalidOperationException
                // unless the left button is held, so that case is logged as a warning.
                LoggerProxy.LogWarnException("None primary mouse button pressed", ex);
            }
        }

        private void OKButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            // Close this window.
            this.Close();
        }
    }

}
