using System.Windows;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// <para>The class representing the window that is seen when an update is available</para>
    /// </summary>
    public partial class UpdateNotificationWindow : Window
    {

        /// <summary>
        /// <para>Initializes a new instance of the <see cref="UpdateNotificationWindow"/> class.</para>
        /// </summary>
        public UpdateNotificationWindow()
        {
            // The window has no code-behind logic; its buttons and checkbox are declared in the
            // XAML only.
            InitializeComponent();
        }
    }
}
