/*
 * Fills a draggable information window with computer details read from SystemData when it is
 * built, and tells its opener when it closes. The constructor logs feature use once, writes each
 * value into its label in the XAML layout, and hides rows that have nothing to show. Clicks on the
 * background canvas or the title label start a drag. Every close, whether from the Close button or
 * any other route, passes through the Closing handler, which raises OnSystemInformationClose.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.SystemInformation;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Interaction logic for SystemInformation.xaml
    /// </summary>
    public partial class SystemInformation : SELRITIAWindow
    {
        /// <summary>
        /// This event allows this window to notify the Chooser that it has been closed.
        /// </summary>
        public event SystemInformationClose OnSystemInformationClose;

        /// <summary>
        /// The base class receives the help page name that the Help button opens.
        /// </summary>
        public SystemInformation():base("System_information.htm")
        {
            // Required to initialize variables
            InitializeComponent();

            // Feature use is logged only while this flag is false, and the flag is then set, so it
            // is not logged a second time.
            if (m_bWindowLoadedLogged == false)
            {
                FeatureUsageLog.LogFeatureUsage("SELRITIA.SystemInformation");
                m_bWindowLoadedLogged = true;
            }

            // Only the memory text is guarded. If it fails, the error is logged, the memory label
            // stays blank, and the remaining labels are still filled.
            try
            {
                /* This is just basically used to make sure that the size of memory is nicely displayed in a
                 * GB format, so that it is readable. */
                lblSystemMemory.Content = string.Format(Resource.GBFormat, SystemData.SystemMemory.ToString());
            }
            catch (Exception ex)
            {
                Logging.LoggerProxy.LogException(Resource.Error, ex);
            }

            lblBiosRamValue.Content = SystemData.BIOSROMSize;
            lblBiosVersion.Content = SystemData.BIOSVersion;
            lblManufacturer.Content = SystemData.BIOSManufacturerName;
            lblReleasedate.Content = SystemData.BIOSReleaseDate;
            this.lblProcessorFamilyValue.Text = SystemData.ProcessorName;
            lblL2CacheValue.Content = SystemData.ProcessorL2CacheSize;
            lblProductValue.Content = SystemData.BoardName;
            lblBoardVersion.Content = SystemData.BoardVersion;
            lblHDSpace.Content = SystemData.TotalHardDiskSize;
            lblOperatingSystem.Content = SystemData.OperatingSystemDescription;
            lblBuildNumber.Content = SystemData.OperatingSystemBuildNumber;
            // The L2 cache row is always hidden, even though its value was set above. Hidden,
            // unlike Collapsed, still keeps the row's space in the grid.
            lblL2Cache.Visibility = Visibility.Hidden;
            lblL2CacheValue.Visibility = Visibility.Hidden;

            // A null or empty stepping hides both its caption and its value instead of showing a
            // blank entry.
            if (string.IsNullOrEmpty(SystemData.ProcessorStepping))
            {
                lblStepping.Visibility = Visibility.Hidden;
                lblSteppingValue.Visibility = Visibility.Hidden;
            }
            else
            {
                lblSteppingValue.Content = SystemData.ProcessorStepping;
            }
        }


        /// <summary>
        /// Close this dialog.
        /// </summary>
        private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
        {
            Close();
        }


        /// <summary>
        /// Let the user drag the window.
        /// </summary>
        private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
        {
            this.DragMove();
        }


        /// <summary>
        /// Tell the Chooser that this window has closed.
        /// </summary>
        private void Window_Closing(object objSender, System.ComponentModel.CancelEventArgs objEventArgs)
        {
            // Closing runs before the window goes away, so the opener is notified of every close.
            OnSystemInformationClose();
        }
    }
}
