/*
 * Fills a fixed-size window with hardware and operating-system details read from SystemData once,
 * in the constructor, and lets the user drag or close it. Closing raises OnSystemInformationClose
 * so the owner can react, and RefreshMemoryDetails redraws the memory list on request.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.SystemInformation;
using System.Windows.Threading;

namespace Intel.SELRITIA.UI.Windows
{
	/// <summary>
	/// Interaction logic for SystemInformationWindow.xaml
	/// </summary>
	public partial class SystemInformationWindow : WindowBase
	{
		#region Variables
		public delegate void SystemInformationClose();
		public event SystemInformationClose OnSystemInformationClose;
		#endregion Variables

		#region Methods
		public SystemInformationWindow()
		{
			InitializeComponent();

			// Memory is read in its own try block, so a failed lookup is logged at Information
			// level and leaves the label unset while the later fields still fill in; a value of 16
			// shows as "16 GB".
			try
			{
				lblSystemMemory.Content = string.Format("{0} GB",SystemData.SystemMemory.ToString()); // This variable will throw an error if this information can't be obtained
			}
			catch (Exception exc)
			{
				LoggingManager.Post(AlertType.Information, "Error", exc);
			}
			lblBiosRamValue.Content = SystemData.BIOSROMSize;
			lblBiosVersion.Content = SystemData.BIOSVersion;
			lblManufacturer.Content = SystemData.BIOSManufacturerName;
			lblReleasedate.Content = SystemData.BIOSReleaseDate;
			lblProcessorFamilyValue.Text = SystemData.ProcessorName;
			lblL2CacheValue.Content = SystemData.ProcessorL2CacheSize;
			lblProductValue.Content = SystemData.BoardName;
			lblBoardVersion.Content = SystemData.BoardVersion;
			lblHDSpace.Content = SystemData.TotalHardDiskSize;
			lblOperatingSystem.Content = SystemData.OperatingSystemDescription;
			lblBuildNumber.Content = SystemData.OperatingSystemBuildNumber;
			// The L2 cache row is hidden for every system, even though its value was assigned
			// above.
			lblL2Cache.Visibility = System.Windows.Visibility.Collapsed;
			lblL2CacheValue.Visibility = System.Windows.Visibility.Collapsed;

            // A null or empty stepping hides both its caption and its value instead of showing a
            // blank row.
            if (String.IsNullOrEmpty(SystemData.ProcessorStepping))
			{
                lblStepping.Visibility = System.Windows.Visibility.Collapsed;
                lblSteppingValue.Visibility = System.Windows.Visibility.Collapsed;
			}
            else
            {
                lblSteppingValue.Content = SystemData.ProcessorStepping;
            }
		}
		#endregion Methods

		#region Events
		private void CloseButton_Click(object objSender, RoutedEventArgs objEventArgs)
		{
			this.Close();
		}

		private void window_elements_MouseLeftButtonDown(object objSender, MouseButtonEventArgs objEventArgs)
		{
			//the window may still think it's being draged after the button was release a second before. This sometimes results in this exception being thrown.
			try
			{
				this.DragMove();
			}
			catch (System.InvalidOperationException ex)
			{
				LoggingManager.Post(AlertType.Error, "None primary mouse button pressed", ex);
			}
		}

		private void Window_Closing(object objSender, System.ComponentModel.CancelEventArgs objEventArgs)
		{
			// The event is invoked without a null check, so a handler must be attached before the
			// window closes.
			this.OnSystemInformationClose();
		}
		#endregion Events

		/// <summary>
		/// Re-reads the existing items of the memory list so changed values show without rebuilding
		/// the list.
		/// </summary>
		public void RefreshMemoryDetails()
		{
			lstMemoryDetails_Original.Items.Refresh();
		}
	} //class
} //namespace
