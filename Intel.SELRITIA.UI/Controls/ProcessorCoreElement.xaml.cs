/*
 * Shows the usage of one processor core as a progress bar, a percentage label and an optional
 * gauge arc. On load it finds the "observableSystemMonitor" resource and subscribes to it under
 * CoreID, and on unload it unsubscribes from the same instance. Updates arrive through the
 * value-list Notify, which reads only the first value and queues the redraw onto the UI
 * dispatcher. Subscribe and unsubscribe errors are shown as notifications and written to the log
 * rather than rethrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Intel.SELRITIA.Utilities;
using System.Collections.Generic;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class ProcessorCoreElement : UserControl, IObserver
    {
        public string CoreID { get; set; }
        public string DisplayName { get; set; }

        public ProcessorCoreElement()
        {
            InitializeComponent();

            Loaded += ProcessorCoreElement_Loaded;
            Unloaded += ProcessorCoreElement_Unloaded;
        }

        private void ProcessorCoreElement_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Kept in a field so Unloaded can unsubscribe from the same object; it is null
                // when the resource is missing or isn't an IObservable.
                this._observableMonitor = TryFindResource("observableSystemMonitor") as IObservable;
                ControlHelper.TrySubscribe(this._observableMonitor, this, CoreID);
            }
            catch (Exception ex)
            {
                // The message names the control by its Name, not by CoreID.
                NotificationManager.Post(AlertType.Error, "Error initializing processor core monitor", string.Format("Cannot subscribe to SystemMonitor::{0}", Name));
                LoggingManager.Post(AlertType.Error, "Error initializing processor core monitor", ex);
            }
        }

        private void ProcessorCoreElement_Unloaded(object sender, RoutedEventArgs e)
        {
            // When the resource lookup failed at load, there is nothing to unsubscribe from.
            if (this._observableMonitor != null)
            {
                try
                {
                    ControlHelper.TryUnsubscribe(this._observableMonitor, this, CoreID);
                }
                catch (Exception ex)
                {
                    NotificationManager.Post(AlertType.Error, "Error deinitializing processor core monitor", string.Format("Cannot stop subscription for SystemMonitor::{0}", Name));
                    LoggingManager.Post(AlertType.Error, "Error deinitializing processor core monitor", ex);
                }
            }
        }

        #region IObserver Members

        /// <summary>
        /// Notifications without values are ignored; only value-list updates change the display.
        /// </summary>
        void IObserver.Notify(IObservable o)
        {
        }

        void IObserver.Notify(IObservable o, IList<IValue> valueList)
        {

            // Updates that arrive while the control is hidden are dropped, not queued.
            if (this.IsVisible)
            {
                // valueList[0] is read on the calling thread and passed as the delegate's
                // argument, so the queued work uses that captured value.
                ProgressBarCore.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action<IValue>)(value =>
                {
                    var val = Convert.ToDouble(value.Value);
                    NameLabelCore.Content = this.DisplayName;
                    ProgressBarCore.Value = val;
                    ValueLabelCore.Content = string.Format(Properties.Resources.PercentageFormat, val);
                    ValueLabelCore.ToolTip = string.Format(Properties.Resources.ProcessorCoreTooltipFormat, this.DisplayName);
                    // The arc is rebuilt from the progress bar only when both gauge elements
                    // exist.
                    if (this.GaugeCore != null && this.ArcCore != null)
                    {
                        UIHelper.CreateGaugeArc(this.ProgressBarCore, this.GaugeCore, this.ArcCore);
                    }
                }), valueList[0]);
            }
        }

        #endregion

        private IObservable _observableMonitor;

    }
}
