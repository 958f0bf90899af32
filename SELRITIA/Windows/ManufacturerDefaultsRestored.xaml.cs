/*
 * Code-behind for the borderless notice dialog: clicking OK closes the window, and pressing the
 * mouse on any of the three background rectangles starts a drag, so the dialog can be moved
 * without a title bar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Windows
{
    public partial class ManufacturerDefaultsRestored : Window
    {
        
        public ManufacturerDefaultsRestored()
        {
            InitializeComponent();
        }
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {

            this.Close();
        }

        private void ChoosePresetFace_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Moves the whole window while the button is held; if the drag fails, it is only
                // logged and the dialog stays open.
                this.DragMove();
            }
            catch (InvalidOperationException ex)
            {
                //This exception occurs when window dragging happens on a mouse button other than the primary mouse button.
                LoggerProxy.LogWarnException("None primary mouse button pressed", ex);
            }
        }
    }
}
