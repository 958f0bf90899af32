/*
 * Builds the summary window shown after an auto tuning run, both as on-screen rows and as a text
 * table appended to a log file. When the window loads, it removes the auto tuning restart shortcut
 * and checks that a start-of-run state exists. It then opens the log file and, for each setting
 * the current manual tune object exposes, builds one row with three values: the default, the value
 * held in the start-of-run state, and the current value. Each row is written to the log by the
 * same call that creates it, so screen and file show the same rows in the same order, grouped
 * under Processor, Bus and Memory headings. The client constructor must be used, because the load
 * handler reads the cached tuning object without checking it for null; closing the window by any
 * path raises OnAutoTuneSummaryClose.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.ServiceProcess;
using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.PerfTune;
using Intel.SELRITIA.CustomControls;
using Intel.SELRITIA.Windows;

using Intel.SELRITIA.Logging;


namespace Intel.SELRITIA.Windows
{
	/// <summary>
	/// Interaction logic for AutoTuneSummary.xaml
	/// </summary>
	public partial class AutoTuneSummary : SELRITIAWindow
	{

		#region EventHandlers

		/// <summary>
		/// Parameterless callback signature for listeners who need to know that the summary window
		/// has closed.
		/// </summary>
		public delegate void AutoTuneSummaryClose();
		/// <summary>
		/// Raised from the Closing handler. It therefore fires for the Close and Cancel buttons and
		/// for the early close in the load handler when no start-of-run state exists.
		/// </summary>
		public event AutoTuneSummaryClose OnAutoTuneSummaryClose;

		#endregion

		#region Constructor

		/// <summary>
		/// Loads the XAML layout and relabels the bottom button. The client constructor chains
		/// here, so this setup always runs first.
		/// </summary>
		public AutoTuneSummary()
		{
			// Must run before CancelButton is touched, because InitializeComponent is what assigns
			// the named element fields.
			this.InitializeComponent();

			this.ShowInTaskbar=true;

			// Overrides the XAML text "Cancel". The button's handler only closes the window, so
			// "Close" matches what it does.
			CancelButton.Content = "Close";
		}

		/// <summary>
		/// Stores the client and caches its PerfTune object. If either is null, m_objPerfTune stays
		/// null; InitializeStreamWriter then skips the log file, but the load handler still reads
		/// m_objPerfTune directly.
		/// </summary>
		public AutoTuneSummary( PerfTuneClient objPerfTuneClient ) :
			this()
		{
			m_objPerfTuneClient = objPerfTuneClient;

			if( null != m_objPerfTuneClient )
			{
				// The nested checks mean a null client and a client without PerfTune end the same
				// way, with no cached tuning object.
				if( null != m_objPerfTuneClient.PerfTune )
				{
					m_objPerfTune = m_objPerfTuneClient.PerfTune;
				}
			}
		}

		#endregion

		#region Members

		/// <summary>
		/// Source of the ManualTune settings, which give both the current (active) value and,
		/// through GetDefaultValue, the default value of each row.
		/// </summary>
		private PerfTuneClient m_objPerfTuneClient;
		/// <summary>
		/// Same object as the client's PerfTune when set by the constructor. Its AutoTuneProgress
		/// supplies the run start time for the elapsed time and log name, and the
		/// StateAtAutoTuneStart snapshot for the original column.
		/// </summary>
		private IPerfTuneInput m_objPerfTune;
		/// <summary>
		/// Opened lazily by InitializeStreamWriter. While it is null, every log write in this class
		/// is skipped, so the window still fills without a log. The load handler closes it once the
		/// table is written.
		/// </summary>
		private StreamWriter m_objStreamWriter;

		#endregion

		#region Methods

		/// <summary>
		/// Pads one time component to two characters. For example, "5" becomes "05" and "12" is
		/// returned unchanged. A null string throws when Length is read.
		/// </summary>
		public static string TimePartFormatting( string strTime )
		{
			// The test "1 >= Length" catches both a single digit and an empty string; an empty
			// string becomes "0".
			if( 1 >= strTime.Length )
			{
				return "0" + strTime;
			}

			return strTime;
		}

		/// <summary>
		/// Formats a span as [d.]hh:mm:ss. A span of 1 day 2 h 3 min 4.9 s gives "1.02:03:04", and
		/// 5 min 7 s gives "00:05:07". Fractional seconds are dropped, not rounded.
		/// </summary>
		public static string TimeSpanToString( TimeSpan objTimeSpan )
		{
			string strReturnVal = "";

			// The day part and its dot appear only for a positive day count, so spans under 24
			// hours start directly with the hours.
			if( 0 < objTimeSpan.Days )
			{
				strReturnVal += objTimeSpan.Days + ".";
			}

			strReturnVal += TimePartFormatting( objTimeSpan.Hours.ToString() ) + ":";

			strReturnVal += TimePartFormatting( objTimeSpan.Minutes.ToString() ) + ":";

			strReturnVal += TimePartFormatting( objTimeSpan.Seconds.ToString() );

			return strReturnVal;
		}

		/// <summary>
		/// Opens the log file for the current run, at most once per window. It returns early if a
		/// writer already exists or if there is no tuning object. An error from opening the file is
		/// logged and leaves the writer null, so the window fills without a log.
		/// </summary>
		private void InitializeStreamWriter()
		{
			// Debug trace pairing with the one at the end, showing whether the writer existed
			// before and after this call.
			LoggerProxy.LogDebugMessage( "InitializeStreamWriter", "stream writer initialized at start? " + (m_objStreamWriter != null).ToString() );

			if( null != m_objStreamWriter )
			{
				return;
			}

			if( null == m_objPerfTune )
			{
				return;
			}

			DateTime dtAutoTuneStart = m_objPerfTune.AutoTuneProgress.TimeScriptStarted;

			StringBuilder strLogFileName = new StringBuilder();

			// The file name comes from a resource format whose single argument is the run start
			// time, formatted with a resource date pattern. Every summary for the same run
			// therefore maps to the same file name.
			strLogFileName.AppendFormat( Resource.AutoTuneLogFileName, m_objPerfTune.AutoTuneProgress.TimeScriptStarted.ToString( Resource.AutoTuneLogFilenNameDateTimeFormat ) );

			// Despite its name, strLogDirectory holds the full file path: the application base
			// directory, then the "logs" folder, then the file name.
			string strLogDirectory = AppDomain.CurrentDomain.BaseDirectory + "logs\\" + strLogFileName.ToString();
			LoggerProxy.LogDebugMessage( "Auto tune log directory", strLogDirectory );

			//ensure the log file exists
			FileMode logFileMode = FileMode.Create;
			// Create would truncate an existing file. Switching to Append keeps earlier output for
			// the same run, so each summary adds another table below the previous one.
			if( File.Exists( strLogDirectory ) )
			{
				logFileMode = FileMode.Append;
			}

			// FileShare.None makes other attempts to open the file fail while this writer is open.
			// WriteThrough asks the OS to write each flushed block straight to disk rather than
			// leave it in the cache.
			try
			{
				m_objStreamWriter = new System.IO.StreamWriter( new System.IO.FileStream( strLogDirectory, logFileMode, FileAccess.Write, FileShare.None, 4096, FileOptions.WriteThrough ) );
			}
			catch( Exception objException )
			{
				LoggerProxy.LogException( "InitializeStreamWriter", objException );
			}
			LoggerProxy.LogDebugMessage( "InitializeStreamWriter", "stream writer initialized at end? " + (m_objStreamWriter != null).ToString() );
		}

		/// <summary>
		/// Builds one summary row control from four display strings and mirrors the same values
		/// into the log as a fixed-width line. Write failures are logged and swallowed, so the row
		/// is returned either way.
		/// </summary>
		private AutoTuningResultsGrid CreateResultsGrid( string strResultTitle, string strDefaultValue, string strOriginalValue, string strActiveValue )
		{
			// Debug trace naming the row being added, so a failed load can be traced to the
			// setting that was being read.
			LoggerProxy.LogDebugMessage( "CreateResultsGrid", "Adding " + strResultTitle );

			AutoTuningResultsGrid objLabel = null;

			objLabel = new AutoTuningResultsGrid( strResultTitle, strDefaultValue, strOriginalValue, strActiveValue );

			//write to the log file if the file has already been created
			if( null != m_objStreamWriter )
			{
				try
				{
					// Columns are two leading spaces, the title left-aligned in 34 characters,
					// then default and original in 10 each, then active unpadded. For example,
					// ("Multiplier", "20", "22", "24") gives "  Multiplier" followed by 24 spaces,
					// a space, then "20" and eight spaces, and so on. Longer titles are not cut;
					// they push the other columns right.
					m_objStreamWriter.WriteLine( String.Format( "  {0,-34} {1,-10} {2,-10} {3}", strResultTitle, strDefaultValue, strOriginalValue, strActiveValue ) );
				}
				catch( Exception objException )
				{
					// Failure here affects only the log line; the screen row is still created and
					// returned.
					LoggerProxy.LogException( "Exception during auto tuning logging", objException );
				}
			}

			return objLabel;
		}

		/// <summary>
		/// Same as the four-value overload, but passes bSubResult through to the row control. The
		/// log line has the same format whether the flag is true or false.
		/// </summary>
		private AutoTuningResultsGrid CreateResultsGrid( string strResultTitle, string strDefaultValue, string strOriginalValue, string strActiveValue, bool bSubResult )
		{
			LoggerProxy.LogDebugMessage( "CreateResultsGrid", "Adding " + strResultTitle );

			AutoTuningResultsGrid objLabel = null;

			// The row is built before the log write, so a write failure cannot stop it from being
			// returned.
			objLabel = new AutoTuningResultsGrid( strResultTitle, strDefaultValue, strOriginalValue, strActiveValue, bSubResult );

			//write to the log file if the file has already been created
			if( null != m_objStreamWriter )
			{
				try
				{
					// The log line is the same fixed-width format as the other overload, so
					// sub-result rows line up with ordinary rows in the file.
					m_objStreamWriter.WriteLine( String.Format( "  {0,-34} {1,-10} {2,-10} {3}", strResultTitle, strDefaultValue, strOriginalValue, strActiveValue ) );
				}
				catch (Exception objException)
				{
					LoggerProxy.LogException( "Exception during auto tuning logging", objException );
				}
			}
			
			return objLabel;
		}

		#endregion
		/// <summary>
		/// Fills the window and writes the log table in one pass. The order is: remove shortcut,
		/// validate start state, open writer, write header, then add Processor, Bus and Memory
		/// rows, then flush and close the writer. Any exception inside the try ends the pass,
		/// leaving the rows added so far and skipping the rest of the pass; the writer is still
		/// flushed and closed.
		/// </summary>
		private void wndAutoTuneSummary_Loaded( object objSender, RoutedEventArgs objEventArgs )
		{
			LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Removing auto tuning restarting shortcut" );
			// Runs before the state check, so the shortcut is removed even when the window closes
			// straight away.
			AutoTuneWizard.RemoveAutoTuneShortcut();

			//verify that the state at auto tune state is valid, if not then close the window
			if( null == m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart )
			{
				// Without a start snapshot, no original column can be filled, so no rows are built
				// at all.
				LoggerProxy.LogWarningMessage( "Auto Tune Summary", "Auto Tune Summary window opened without a valid auto tuning state, closing" );
				// Close raises Closing, so OnAutoTuneSummaryClose subscribers are still notified.
				// The return stops the load handler from going on.
				this.Close();
				return;
			}

			//initialize the file writer if it has not been initialized
			InitializeStreamWriter();

			// Catches failures from any setting read, for example a start-state property that is
			// null even though the current one is not.
			try
			{
				DateTime dtAutoTuneStart = m_objPerfTune.AutoTuneProgress.TimeScriptStarted;

				// Elapsed time is the current clock minus the script start time. The log header
				// computes it again a moment later, so the two values may differ slightly.
				tbTotalElapsedTime.Text = TimeSpanToString( DateTime.Now.Subtract( dtAutoTuneStart ) );

				AutoTuningResultsGrid objResults = null;

				// Children.Add always appends, so the Bus and Memory headings are taken out here
				// and re-added after their preceding groups. Only the Processor heading keeps its
				// XAML position at the top.
				spAutoTune.Children.Remove( lblBusTaskSummaryTitle );
				spAutoTune.Children.Remove( lblMemoryTaskSummaryTitle );

				// The log header is written only when a writer exists. Screen rows are built the
				// same way whether or not a writer exists.
				if( null != m_objStreamWriter )
				{
					//write header
					m_objStreamWriter.WriteLine( "\n--------------------------------------------------------------------------------\n" );
					m_objStreamWriter.WriteLine( "|---------------------------------|" );
					m_objStreamWriter.WriteLine( "| Auto Tuning summary information |" );
					m_objStreamWriter.WriteLine( "|---------------------------------|" );
					m_objStreamWriter.WriteLine( "Total Elapsed Time: {0}\n", TimeSpanToString( DateTime.Now.Subtract( dtAutoTuneStart ) ) );
					// Uses the row format with an empty title, so "Default", "Original" and
					// "Active" sit above the value columns of every row line.
					m_objStreamWriter.WriteLine( String.Format( "  {0,-34} {1,-10} {2,-10} {3}", "", "Default", "Original", "Active" ) );

					//write processor header
					m_objStreamWriter.WriteLine( "Processor" );
				}

				//create labels for processor tests
				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.Multiplier )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.Multiplier" );
					// Pattern shared by every row: show it only if the current setting exists. The
					// default comes from GetDefaultValue, the original from the same property in
					// StateAtAutoTuneStart, and the active value from the current setting. The
					// start-state property is not null-checked, so a missing one throws into the
					// outer catch.
					objResults = this.CreateResultsGrid( "Multiplier", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.Multiplier ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.Multiplier.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.Multiplier.Value.ToString());

					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.HostClockFrequency )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.HostClockFrequency" );
					objResults = this.CreateResultsGrid( "Host Clock Frequency", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.HostClockFrequency ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.HostClockFrequency.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.HostClockFrequency.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}
				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.CpuVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding CPU Voltage" );
					objResults = this.CreateResultsGrid( "CPU Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.CpuVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.CpuVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.CpuVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.FsbVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.FsbVoltage" );
					objResults = this.CreateResultsGrid( "FSB Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.FsbVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.FsbVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.FsbVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.IchVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.IchVoltage" );
					objResults = this.CreateResultsGrid( "ICH Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.IchVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.IchVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.IchVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.MchVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.MchVoltage" );
					objResults = this.CreateResultsGrid( "MCH Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.MchVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.MchVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.MchVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboModeEnable )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.TurboModeEnable" );
					objResults = this.CreateResultsGrid( "Intel Turbo Boost Enabled", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboModeEnable ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.TurboModeEnable.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboModeEnable.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboCurrentMax )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.TurboCurrentMax" );
					// This row and the remaining turbo limit and per-core ratio rows use the
					// overload with bSubResult set to true; all other rows use the four-value
					// overload.
					objResults = this.CreateResultsGrid( "Current Limit Override (Amps)", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboCurrentMax ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.TurboCurrentMax.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboCurrentMax.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboPowerMax )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.TurboPowerMax" );
					objResults = this.CreateResultsGrid( "Power Limit Override (Watts)", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboPowerMax ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.TurboPowerMax.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboPowerMax.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboCurrentLimiter )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.TurboCurrentLimiter" );
					objResults = this.CreateResultsGrid( "CPU VR Current Limit Override", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboCurrentLimiter ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.TurboCurrentLimiter.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.TurboCurrentLimiter.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.FourCoreMaxTurboRatio )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.FourCoreMaxTurboRatio" );
					objResults = this.CreateResultsGrid( "Four Core Ratio Limit", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.FourCoreMaxTurboRatio ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.FourCoreMaxTurboRatio.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.FourCoreMaxTurboRatio.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.ThreeCoreMaxTurboRatio )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.ThreeCoreMaxTurboRatio" );
					objResults = this.CreateResultsGrid( "Three Core Ratio Limit", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.ThreeCoreMaxTurboRatio ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.ThreeCoreMaxTurboRatio.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.ThreeCoreMaxTurboRatio.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.TwoCoreMaxTurboRatio )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.TwoCoreMaxTurboRatio" );
					objResults = this.CreateResultsGrid( "Two Core Ratio Limit", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.TwoCoreMaxTurboRatio ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.TwoCoreMaxTurboRatio.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.TwoCoreMaxTurboRatio.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.OneCoreMaxTurboRatio )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.OneCoreMaxTurboRatio" );
					objResults = this.CreateResultsGrid( "One Core Ratio Limit", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.OneCoreMaxTurboRatio ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.OneCoreMaxTurboRatio.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.OneCoreMaxTurboRatio.Value.ToString(), true );
					spAutoTune.Children.Add( objResults );
				}

				//add spacer label
				spAutoTune.Children.Add( new Label() );
				// An empty Label is added just before this as a spacer, then the Bus heading is
				// re-added at the end of the panel so that the rows after it fall under it.
				LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding Bus Label" );
				spAutoTune.Children.Add( lblBusTaskSummaryTitle );
				if( null != m_objStreamWriter )
				{
					// Mirrors the on-screen Bus heading so the log groups rows the same way.
					m_objStreamWriter.WriteLine( "Bus" );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Bus.PcieFrequency )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Bus.PcieFrequency" );
					objResults = this.CreateResultsGrid( "PCI Express Bus Frequency", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Bus.PcieFrequency ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Bus.PcieFrequency.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Bus.PcieFrequency.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Bus.PciFrequency )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Bus.PciFrequency" );
					objResults = this.CreateResultsGrid( "PCI Bus Frequency", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Bus.PciFrequency ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Bus.PciFrequency.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Bus.PciFrequency.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}


				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.IohVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.IohVoltage" );
					// This row and the next two read Processor properties but come after the Bus
					// heading. They therefore appear under Bus both on screen and in the log.
					objResults = this.CreateResultsGrid( "IOH Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.IohVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.IohVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.IohVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}
				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.UncoreVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.UncoreVoltage" );
					objResults = this.CreateResultsGrid( "Intel Uncore Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.UncoreVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.UncoreVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.UncoreVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}
				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.QpiMultiplier )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.QpiMultiplier" );
					objResults = this.CreateResultsGrid( "Intel Uncore Multiplier", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.QpiMultiplier ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.QpiMultiplier.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.QpiMultiplier.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				//add spacer label
				spAutoTune.Children.Add( new Label() );
				// Same spacer and heading pattern as for Bus. Every row added after this point
				// appears under Memory.
				LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding Memory Label" );
				spAutoTune.Children.Add( lblMemoryTaskSummaryTitle );
				if( null != m_objStreamWriter )
				{
					m_objStreamWriter.WriteLine( "Memory" );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.Processor.UncoreMultiplier )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...Processor.UncoreMultiplier" );
					// A Processor property, listed under the Memory heading because it is added
					// after that heading.
					objResults = this.CreateResultsGrid( "Uncore Multiplier", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.Processor.UncoreMultiplier ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.Processor.UncoreMultiplier.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.Processor.UncoreMultiplier.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryMultiplier )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryBasics.MemoryMultiplier" );
					objResults = this.CreateResultsGrid( "DDR Multiplier", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryMultiplier ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryBasics.MemoryMultiplier.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryMultiplier.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryFrequencyMhz )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryBasics.MemoryFrequencyMhz" );
					objResults = this.CreateResultsGrid( "Memory Frequency (MHz)", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryFrequencyMhz ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryBasics.MemoryFrequencyMhz.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryFrequencyMhz.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.ReferenceFrequencyMhz )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryBasics.ReferenceFrequencyMhz" );
					objResults = this.CreateResultsGrid( "Memory Reference Frequency (MHz)", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.ReferenceFrequencyMhz).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryBasics.ReferenceFrequencyMhz.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.ReferenceFrequencyMhz.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryVoltage )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryBasics.MemoryVoltage" );
					objResults = this.CreateResultsGrid( "Memory Voltage", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryVoltage ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryBasics.MemoryVoltage.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryBasics.MemoryVoltage.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.CPC )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.CPC" );
					// The row title differs from the property name: CPC is shown as "Command
					// Rate". Likewise tRASmin is shown later as "tRAS".
					objResults = this.CreateResultsGrid( "Command Rate", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.CPC ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.CPC.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.CPC.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tCL )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tCL" );
					objResults = this.CreateResultsGrid( "tCL", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tCL ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tCL.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tCL.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tFAW )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tFAW" );
					objResults = this.CreateResultsGrid( "tFAW", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tFAW ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tFAW.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tFAW.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRP )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRP" );
					objResults = this.CreateResultsGrid( "tRP", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRP ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRP.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRP.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRC )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRC" );
					objResults = this.CreateResultsGrid( "tRC", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRC ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRC.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRC.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRCD )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRCD" );
					objResults = this.CreateResultsGrid( "tRCD", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRCD ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRCD.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRCD.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRASmin )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRASmin" );
					objResults = this.CreateResultsGrid( "tRAS", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRASmin ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRASmin.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRASmin.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRFC )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRFC" );
					objResults = this.CreateResultsGrid( "tRFC", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRFC ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRFC.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRFC.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRRD )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRRD" );
					objResults = this.CreateResultsGrid( "tRRD", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRRD ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRRD.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRRD.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tWR )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tWR" );
					objResults = this.CreateResultsGrid( "tWR", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tWR ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tWR.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tWR.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tWTR )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tWTR" );
					objResults = this.CreateResultsGrid( "tWTR", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tWTR ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tWTR.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tWTR.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

				if( null != m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRTP )
				{
					LoggerProxy.LogDebugMessage( "wndAutoTuneSummary_Loaded", "Adding ...MemoryTiming.SystemMemoryTiming.tRTP" );
					objResults = this.CreateResultsGrid( "tRTP", m_objPerfTuneClient.PerfTune.ManualTune.GetDefaultValue( m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRTP ).ToString(), m_objPerfTune.AutoTuneProgress.StateAtAutoTuneStart.MemoryTiming.SystemMemoryTiming.tRTP.Value.ToString(), m_objPerfTuneClient.PerfTune.ManualTune.MemoryTiming.SystemMemoryTiming.tRTP.Value.ToString() );
					spAutoTune.Children.Add( objResults );
				}

			}
			catch (Exception objException)
			{
				LoggerProxy.LogException( "Exception during auto tuning logging", objException );
			}
			finally
			{
				// Ends the log for this run and releases the exclusive file handle, also after a
				// failed setting read. The field is not cleared, so a later InitializeStreamWriter
				// call returns early without reopening the file.
				if( null != m_objStreamWriter )
				{
					try
					{
						m_objStreamWriter.Flush();
						m_objStreamWriter.Close();
					}
					catch( IOException objException )
					{
						LoggerProxy.LogException( "Exception during auto tuning logging", objException );
					}
				}
			}
		}

		/// <summary>
		/// Lets the user drag the borderless window, which has WindowStyle None and so no title bar
		/// to grab. DragMove throws InvalidOperationException when the left mouse button is not
		/// down; that case is logged as a warning and otherwise ignored.
		/// </summary>
		private void wndAutoTuneSummary_MouseLeftButtonDown( object objSender, RoutedEventArgs objEventArgs )
		{
			try
			{
				DragMove();
			}
			catch( InvalidOperationException objExeption )
			{
				LoggerProxy.LogWarnException( "None primary mouse button pressed", objExeption );
			} //catch
		}

		/// <summary>
		/// Notifies subscribers on every close and never sets Cancel, so closing always proceeds.
		/// </summary>
		private void wndAutoTuneSummary_Closing( object objSender, System.ComponentModel.CancelEventArgs objEventArgs )
		{
			if( null != OnAutoTuneSummaryClose )
			{

				this.OnAutoTuneSummaryClose();

			} //if we have some subscribers
		}

		/// <summary>
		/// Same effect as the bottom button: both only call Close, and the Closing handler raises
		/// the event.
		/// </summary>
		private void CloseButton_Copy1_Click( object objSender, RoutedEventArgs objEventArgs )
		{
			this.Close();
		}

		/// <summary>
		/// Closes the window. The Closing handler then raises OnAutoTuneSummaryClose.
		/// </summary>
		private void CancelButton_Click( object objSender, RoutedEventArgs objEventArgs )
		{
			this.Close();
		}
	}
}
