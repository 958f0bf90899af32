using System.Windows;
using System.Windows.Controls;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for the "update notification"
    /// window
    /// </summary>
    public partial class UpdateNotification : Window
    {
        //--------------------------------------------------
        /// <summary>
        /// Standard constructor
        /// </summary>
        public UpdateNotification()
        {
            // Create the component graph
            this.InitializeComponent();
        }
    }
}
