/*
 * Base window for the tuning palettes: a derived palette is built with a tuning client and a name
 * that must match a PaletteTypes member, and that name picks which hardware area is reset or
 * released. The Apply button raises OnApply, and the subscribers do the actual applying. The Reset
 * button resets that area's boot state in ManualTune, re-applies it, then raises OnReset. Closing
 * raises OnClose and then disconnects the area. The IsChanged helpers compare control values with
 * the parameters' proposed values so that derived palettes can maintain ChangesMade, and the Reset
 * helpers put the controls back to those proposed values.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Intel.SELRITIA.Logging;
using Intel.SELRITIA.CustomControls;
using Intel.SELRITIA.Utilities;
using Intel.SELRITIA.Tuning;
using Intel.PerfTune.Client;
using Intel.PerfTune.Public;
using Intel.GenericParameters;
using Intel.GenericParameters.Input;
using Intel.GenericParameters.ReadOnly;

namespace Intel.SELRITIA.Windows
{
    /// <summary>
    /// Delegate to implement close event.
    /// </summary>
    public delegate void PaletteClose();

    /// <summary>
    /// Delegate to implement reset event.
    /// </summary>
    /// <param name="palette"></param>
    public delegate void PaletteReset(String palette);

    /// <summary>
    /// Delegate to implement apply event.
    /// </summary>
    /// <param name="palette"></param>
    public delegate void PaletteApply(String palette);

    /// <summary>
    /// Palette Control Base class.
    /// </summary>
    public class Palette : SELRITIAWindow
    {
        /// <summary>
        /// Client passed in by the caller; the three-argument constructor builds m_objManualTune on
        /// this same client.
        /// </summary>
        protected PerfTuneClient                m_objPerfTuneClient;
        /// <summary>
        /// Created only by the three- and five-argument constructors; after the default constructor
        /// it stays null, and PaletteClosing then returns without disconnecting anything.
        /// </summary>
        protected ManualTune                    m_objManualTune;
        /// <summary>
        /// Cleared by ApplySettings and ResetSettings after their events have been raised.
        /// </summary>
        protected Boolean                       m_bRebootRequired;
        protected Boolean                       m_bChangesMade;
        /// <summary>
        /// Parsed by name into PaletteTypes in ResetSettings and PaletteClosing, so it must spell a
        /// member exactly, for example "CoolingPalette"; EnumConverter throws on any other text.
        /// </summary>
        protected string                        m_strPaletteName;
        protected Boolean                       m_bAutoApply;
        protected IPerfTuneInput                m_objPerfTuneInput;

        /// <summary>
        /// Gets and sets the reboot requirement
        /// </summary>
        public Boolean RebootRequired
        {
            get { return m_bRebootRequired; }
            set { m_bRebootRequired = value; }
        }

        /// <summary>
        /// Changes Made
        /// </summary>
        public Boolean ChangesMade
        {
            get { return m_bChangesMade; }
            set { m_bChangesMade = value; }
        }

        /// <summary>
        /// Defines the delegate class.
        /// </summary>
        public event PaletteClose OnClose;

        /// <summary>
        /// Defines the delegate apply event class.
        /// </summary>
        public event PaletteApply OnApply;

        /// <summary>
        /// Defines the delegate reset event class.
        /// </summary>
        public event PaletteReset OnReset;

        /// <summary>
        /// Mouse left button down event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void PaletteWindow_MouseLeftButtonDown(Object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held down, which is why it is called only from
            // a left-button-down handler.
            DragMove();
        }

        /// <summary>
        /// Default c'tor
        /// </summary>
        public Palette()
        {
            // The palette name and m_objManualTune are left null here, so only the parameterised
            // constructors give a palette that can reset or disconnect.
            m_objPerfTuneClient = null;
            m_bAutoApply = false;
        }

        /// <summary>
        /// 3-parameter c'tor
        /// </summary>
        /// <param name="objClient"></param>
        /// <param name="strPaletteName"></param>
        /// <param name="strHelpFileName"></param>
        public Palette(PerfTuneClient objClient, string strPaletteName, string strHelpFileName) : base(strHelpFileName)
        {
            m_objPerfTuneClient = objClient;
            m_strPaletteName = strPaletteName;
            // One ManualTune per palette, shared by reset and close, so the area that was reset is
            // the same one that is later disconnected.
            m_objManualTune = new ManualTune(m_objPerfTuneClient);
            m_bAutoApply = false;
        }

        /// <summary>
        /// 5-parameter c'tor
        /// </summary>
        /// <param name="objClient"></param>
        /// <param name="strPaletteName"></param>
        /// <param name="strHelpFileName"></param>
        /// <param name="dLeft"></param>
        /// <param name="dTop"></param>
        public Palette(PerfTuneClient objClient, string strPaletteName, string strHelpFileName, double dLeft, double dTop)
            : this(objClient, strPaletteName, strHelpFileName)
        {
            // Applied after the chained constructor has run; for example, 200 and 100 place the
            // window's top-left corner at those screen coordinates.
            this.Left = dLeft;
            this.Top = dTop;
        }

        /// <summary>
        /// Optional virtual function to log a message, called after settings
        /// are reset. Derived classes can override this.
        /// </summary>
        protected virtual void LogInformativeMessage()
        {
        }

        /// <summary>
        /// Returns Hidden rather than Collapsed, so a control made invisible still keeps its space
        /// in the layout.
        /// </summary>
        protected Visibility ConvertToVisibility(bool bVisibility)
        {
            if(bVisibility == false)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// Palette close event handler.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        internal void PaletteClosingEventHandler(Object objSender, System.ComponentModel.CancelEventArgs objEventArgs)
        {
            // Cancel on the event args is never set, so the window always goes on to close after
            // the disconnect.
            PaletteClosing(m_strPaletteName);
        }

        /// <summary>
        /// Mouse left button down event handler.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        internal void MouseLeftButtonDownEventHandler(object objSender, System.Windows.Input.MouseButtonEventArgs objEventArgs)
        {
            this.DragMove();
        }

        /// <summary>
        /// Apply Button event handler.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        internal void ApplySettingsEventHandler(Object objSender, RoutedEventArgs objEventArgs)
        {
            ApplySettings();
        }

        /// <summary>
        /// Reset Button event handler.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        internal void ResetSettingsEventHandler(Object objSender, RoutedEventArgs objEventArgs)
        {
            // The using block disposes the wait cursor when ResetSettings returns or throws.
            using (new WaitCursor())
            {
                ResetSettings(m_strPaletteName);
            }
        }

        /// <summary>
        /// Close Button event handler.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        internal void CloseButtonEventHandler(Object objSender, RoutedEventArgs objEventArgs)
        {
            // Close raises the window's Closing event, and the tuning resources are released in
            // PaletteClosingEventHandler when that handler is attached to Closing.
            this.Close();
        }

        /// <summary>
        /// Cancel Button event handler.
        /// </summary>
        /// <param name="objSender"></param>
        /// <param name="objEventArgs"></param>
        internal void CancelButtonEventHandler(Object objSender, RoutedEventArgs objEventArgs)
        {
            // Does exactly what the Close button does; nothing is rolled back here beyond the
            // disconnect that runs on closing.
            this.Close();
        }

        /// <summary>
        /// Logs first and then shows a modal dialog, so the caller waits until the user dismisses
        /// the error.
        /// </summary>
        protected void LogException(Exception ex, string message)
        {
            LoggerProxy.LogException(Resource.Error, ex);
            ErrorWindow objErrWindow = new ErrorWindow(message, ex);
            objErrWindow.ShowDialog();
        }

        /// <summary>
        /// Counts as changed only when a value is selected and it differs from the proposed value;
        /// for example, selected 4 with proposed 4 gives false and 5 gives true. With no selection
        /// the result is false. The instance Equals also compares boxed types, so an int 4 does not
        /// equal a long 4.
        /// </summary>
        protected Boolean IsChanged<T>(SettingComboBox scb, IParameterInputDiscrete<T> pd) where T : IComparable
        {
            Boolean bChanged = false;

            if (scb != null && pd != null && scb.ComboBox != null
                && scb.ComboBox.SelectedValue != null)
            {
                IComparable val1 = (IComparable)scb.ComboBox.SelectedValue;
                IComparable val2 = (IComparable)pd.ProposedValue;
                IComparable currVal = (IComparable)pd.Value;

                bChanged = (!val1.Equals(val2));
            }
            return bChanged;
        }

        /// <summary>
        /// Compares the hosted check box's state with the proposed value; a missing control or
        /// parameter gives false.
        /// </summary>
        protected Boolean IsChanged<T>(SettingCheckBox scb, IParameterInputDiscrete<T> pd) where T : IComparable
        {
            Boolean bChanged = false;

            if (scb != null && scb.CheckBox != null && pd != null)
            {
                IComparable val1 = (IComparable)scb.CheckBox.IsChecked;
                IComparable val2 = (IComparable)pd.ProposedValue;
                IComparable currVal = (IComparable)pd.Value;

                bChanged = (!val1.Equals(val2));
            }
            return bChanged;
        }

        /// <summary>
        /// Object.Equals accepts null on either side, so an indeterminate box (IsChecked null)
        /// against a proposed true counts as changed.
        /// </summary>
        protected Boolean IsChanged<T>(CheckBox cb, IParameterInputDiscrete<T> pd) where T : IComparable
        {
            Boolean bChanged = false;

            if (cb != null && pd != null)
            {
                IComparable val1 = (IComparable)cb.IsChecked;
                IComparable val2 = (IComparable)pd.ProposedValue;

                bChanged = (!Object.Equals(val1, val2));
            }
            return bChanged;
        }

        /// <summary>
        /// A SelectedIndex of -1 means nothing is selected, and that counts as unchanged.
        /// </summary>
        protected Boolean IsChanged<T>(ComboBox cb, IParameterInputDiscrete<T> pd) where T : IComparable
        {
            Boolean bChanged = false;

            if (cb != null && pd != null && cb.SelectedIndex != -1)
            {
                IComparable val1 = (IComparable)cb.SelectedValue;
                IComparable val2 = (IComparable)pd.ProposedValue;

                bChanged = (!Object.Equals(val1, val2));
            }
            return bChanged;
        }

        /// <summary>
        /// IndexOf matches items with Equals; if the proposed value is not in the list it returns
        /// -1, which clears the selection.
        /// </summary>
        protected void Reset<T>(ComboBox cb, IParameterInputDiscrete<T> pd) where T : IComparable
        {
            if (cb != null && pd != null)
            {
                cb.SelectedIndex = cb.Items.IndexOf(pd.ProposedValue);
            }
        }

        /// <summary>
        /// The proposed Boolean is assigned to the nullable IsChecked, so this never leaves the box
        /// indeterminate.
        /// </summary>
        protected void Reset(CheckBox cb, IParameterInputDiscrete<Boolean> pd)
        {
            if (cb != null && pd != null)
            {
                cb.IsChecked = pd.ProposedValue;
            }
        }

        /// <summary>
        /// Reset settings
        /// Will be maintained in base class, will invoke appropriate event handlers
        /// that will be implemented in derived classes.
        /// </summary>
        /// <param name="strPaletteName"></param>
        private void ResetSettings(string strPaletteName)
        {
            // Parses the name into PaletteTypes; for example, "MemoryPalette" selects the memory
            // branch.
            PaletteTypes palette = new PaletteTypes();
            EnumConverter enumconverter = new EnumConverter(palette.GetType());
            palette = (PaletteTypes)enumconverter.ConvertFromString(strPaletteName);

            switch (palette)
            {
                // Each branch first resets that area's state at boot and then applies it, so the
                // reset values take effect at once.
                case PaletteTypes.ProcessorPalette:
                    m_objManualTune.ResetProcStateAtBoot();
                    m_objManualTune.ApplyProcessorValues();
                    break;
                case PaletteTypes.MemoryPalette:
                    m_objManualTune.ResetMemoryStateAtBoot();
                    m_objManualTune.ApplyMemoryTiming();
                    break;
                case PaletteTypes.BusSpeedPalette:
                    m_objManualTune.ResetBusStateAtBoot();
                    m_objManualTune.ApplyBusValues();
                    break;
                case PaletteTypes.CoolingPalette:
                    m_objManualTune.ResetCoolingStateAtBoot();
                    m_objManualTune.ApplyCoolingPaletteValues();
                    break;
                // None and any other member skip the tuning calls, but logging, OnReset and the
                // flag clearing still run.
                default:
                    // Should never happen.
                    break;
            }

            // Derived palettes hook in here after the hardware reset and before the OnReset
            // subscribers run.
            LogInformativeMessage();

            // Invoke the reset event.
            OnReset(strPaletteName);

            // Reset reboot and changes flag, will be set again as needed by event handlers.
            m_bRebootRequired = false;
            // Runs after OnReset, so any flag a subscriber set during the event is cleared here.
            m_bChangesMade = false;
        }

        /// <summary>
        ///	Raise the close event and disconnect the palette's tuning resources.
        /// </summary>
        /// <param name="strPaletteName"></param>
        private void PaletteClosing(string strPaletteName)
        {
            PaletteTypes palette = new PaletteTypes();
            EnumConverter enumconverter = new EnumConverter(palette.GetType());
            palette = (PaletteTypes)enumconverter.ConvertFromString(strPaletteName);

            // The name is parsed before this check, so a bad name throws even when there is
            // nothing to disconnect.
            if (m_objManualTune == null)
            {
                return;
            }


            try
            {
                // Disconnect from manual tune to free up the resources.
                switch (palette)
                {
                    case PaletteTypes.ProcessorPalette:
                        // OnClose is raised before each disconnect, so the subscribers still see a
                        // connected area.
                        OnClose();
                        m_objManualTune.DisconnectProcessor();
                        break;
                    case PaletteTypes.MemoryPalette:
                        OnClose();
                        m_objManualTune.DisconnectMemoryTiming();
                        break;
                    case PaletteTypes.BusSpeedPalette:
                        OnClose();
                        m_objManualTune.DisconnectBus();
                        break;
                    case PaletteTypes.CoolingPalette:
                        OnClose();
                        m_objManualTune.DisconnectCooling();
                        break;
                    // For None, no close event is raised and nothing is disconnected.
                    case PaletteTypes.None:
                    default:
                        break;
                }
            }
            catch (Exception exp)
            {
                // Failures from OnClose or from a disconnect are logged and shown, and the window
                // still closes.
                LoggerProxy.LogException(Resource.Error, exp);
                ErrorWindow objErrWindow = new ErrorWindow(Resource.ErrorManualTuneProcDiscconection, exp);
                objErrWindow.ShowDialog();
            }
            return;
        }

        /// <summary>
        /// Apply the changes.
        /// Will be maintained in base class, will invoke appropriate event handlers
        /// that will be implemented in derived classes.
        /// </summary>
        private void ApplySettings()
        {
            try
            {
                using (new WaitCursor())
                {
                    // The base class only raises the event and does none of the applying itself;
                    // if a subscriber throws, the flags below are never cleared and the error
                    // dialog is shown.
                    OnApply(m_strPaletteName);

                    // Reset both flags when settings are applied. If reboot required this will be set again.
                    m_bRebootRequired = false;
                    m_bChangesMade = false;
                }
            }
            catch (Exception exp)
            {
                LoggerProxy.LogException(Resource.Error, exp);
                ErrorWindow objErrWindow = new ErrorWindow(Resource.ErrorApplyValue, exp);
                objErrWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Empty virtual hook for derived palettes to restore their controls; the base class never
        /// calls it.
        /// </summary>
        public virtual void ResetPaletteValues()
        {
        }
    }
}
