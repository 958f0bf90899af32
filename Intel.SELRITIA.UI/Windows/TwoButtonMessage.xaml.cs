using System.ComponentModel;
using System.Windows;
using Intel.SELRITIA.UI.Controls;

namespace Intel.SELRITIA.UI.Windows
{
    /// <summary>
    /// <para>Interaction logic for TwoButtonMessage.xaml</para>
    /// </summary>
    public partial class TwoButtonMessage
    {
        /// <summary>
        /// None marks that no button has been clicked; it stays None when the window is closed any
        /// other way.
        /// </summary>
        private ButtonState m_DialogResult = ButtonState.None;
        public ButtonState DialogResult
        {
            get { return m_DialogResult; }
        }
        
        /// <summary>
        /// <para>Initializes a new instance of the <see cref="TwoButtonMessage"/> class.</para>
        /// </summary>
        /// <param name="message"><para>Pass in the warning message you want to preview to user</para></param>
        /// <param name="leftButtonText"><para>Specify the text to be displayed on messagebox left button</para></param>
        /// <param name="rightButtonText"><para>Specify the text to be displayed on messagebox right button</para></param>
        public TwoButtonMessage(string message, string leftButtonText, string rightButtonText)
        {
            InitializeComponent();
            tblkMessage.Text = message;
            btnLeft.Content = leftButtonText;
            btnRight.Content = rightButtonText;
        }

        /// <summary>
        /// intBtnWidth sets both buttons to the same width and intFormWidth the window width; the
        /// height still follows SizeToContent.
        /// </summary>
        public TwoButtonMessage(string message, string leftButtonText, string rightButtonText, double intBtnWidth, double intFormWidth, bool isDisableF4)
        {
            InitializeComponent();
            tblkMessage.Text = message;
            btnLeft.Width = intBtnWidth;
            btnLeft.Content = leftButtonText;
            btnRight.Width = intBtnWidth;
            btnRight.Content = rightButtonText;
            this.Width = intFormWidth;
            if (isDisableF4)
            {
                // When isDisableF4 is true, the window can only be closed through one of its two
                // buttons, which also blocks Alt+F4 and the close box.
                this.Closing += new CancelEventHandler(TwoButtonMessage_Closing);
            }
        }

        private void TwoButtonMessage_Closing(object sender, CancelEventArgs e)
        {
            // Each button handler sets the result before calling Close, so this check lets those
            // closes through and cancels all others.
            if (m_DialogResult == ButtonState.None)
            {
                e.Cancel = true;
            }
        }
                
        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            m_DialogResult = ButtonState.LeftButtonClicked;
            this.Close();
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            m_DialogResult = ButtonState.RightButtonClicked;
            this.Close();
        }
    }
}
