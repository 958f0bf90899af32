using System.Windows;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// Interaction logic for OneButtonMessage.xaml
    /// This is similar to a messagebox that has one button as the main user option.
    /// If you don't need to change the text of the main button or anything else to do with the control when clicked, then
    /// this could potentially be used as an easily configured messagebox replacement.
    /// </summary>
    public partial class OneButtonMessage
    {
        /// <summary>
        /// Construct a onebutton message with a single parameter: the message to display. Button text is automatically set.
        /// </summary>
        public OneButtonMessage(string message)
            : this(message, "OK")
        {
        }

        /// <summary>
        /// Construct a onebutton message with two parameters: the message to display and the button text
        /// </summary>
        public OneButtonMessage(string message, string centerButtonText)
        {
            // InitializeComponent must run first so the message and button controls exist before
            // their text is set.
            InitializeComponent();

            tblkMessage.Text = message;
            btnCenter.Content = centerButtonText;
        }

        //On Click of Center Button
        private void btnCenter_Click(object sender, RoutedEventArgs e)
        {
            // The window closes on the button click without setting a DialogResult.
            Close();
        }
    }
}
