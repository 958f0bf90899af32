/*
 * Draws a circular temperature gauge and shows a live reading from a monitor. The gauge is an arc
 * of one-degree tick lines split into red, yellow and green bands, and every geometry or band
 * setter rebuilds it through Draw. On load the control subscribes to the "observableMonitor"
 * resource under MonitorName. Each notification queues three UI updates: the text, which is
 * converted to the user's unit preference; the needle, which is driven by a progress bar whose
 * ValueChanged handler redraws the arc; and, on the first notification only, the band percentages.
 * TempUnitChange reparses the shown label to convert it again after the preference changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Intel.SELRITIA.Logging;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.Utilities;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Intel.SELRITIA.UI.Controls
{
    public partial class TemperatureGauge : UserControl, IObserver
    {
        #region Members
        private IObservable _observableMonitor;
        /// <summary>
        /// Set as soon as the first band update is queued; later notifications never change the
        /// band percentages.
        /// </summary>
        private bool _IsPercentInitialized;
        #endregion

        #region Properties

        public string DisplayName
        {
            get
            {
                return Convert.ToString(this.CenterTempLabel.Content);
            }
            set
            {
                this.CenterTempLabel.Content = value;
            }
        }

        public string MonitorName { get; set; }

        public Dispatcher Dispatcher
        {
            get { return base.Dispatcher; }
        }

        #endregion, Properties

        #region Data
        /// <summary>
        /// Backing fields for the public properties below; the constructor writes them directly, so
        /// Draw runs only once there.
        /// </summary>
        private int m_PercentRed;
        private int m_PercentYellow;
        private double m_Radius;
        private int m_ArcThickness;
        private int m_ArcDegrees;
        #endregion

        #region Public Properties

        public int PercentRed
        {
            get
            {
                return this.m_PercentRed;
            }
            set
            {
                // Capped at 100; values below zero pass through unchanged.
                this.m_PercentRed = Math.Min(value, 100);
                this.Draw();
            }
        }

        public int PercentYellow
        {
            get
            {
                return this.m_PercentYellow;
            }
            set
            {
                this.m_PercentYellow = Math.Min(value, 100);
                this.Draw();
            }
        }

        public double Radius
        {
            get
            {
                return this.m_Radius;
            }
            set
            {
                this.m_Radius = value;
                // Draw uses these only until layout gives the control an ActualWidth and
                // ActualHeight.
                this.Width = 2 * this.m_Radius;
                this.Height = 2 * this.m_Radius;
                this.Draw(); //redraw with new measurement.
            }
        }

        /// <summary>
        /// Gets or sets the arc thickness.
        /// </summary>
        /// <value>The arc thickness.</value>
        public int ArcThickness
        {
            get
            {
                return this.m_ArcThickness;
            }
            set
            {
                this.m_ArcThickness = value;
                this.Draw();
            }
        }

        /// <summary>
        /// Gets or sets the arc degrees.
        /// </summary>
        /// <value>The arc degrees.</value>
        public int ArcDegrees
        {
            get
            {
                return this.m_ArcDegrees;
            }
            set
            {
                // Clamped to 0..360, so the loop in Draw draws at most 361 lines.
                if (value > 360)
                {
                    this.m_ArcDegrees = 360;
                }
                else if (value < 0)
                {
                    this.m_ArcDegrees = 0;
                }
                else
                {
                    this.m_ArcDegrees = value;
                }
                this.Draw();
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TemperatureGauge"/> class.
        /// </summary>
        public TemperatureGauge()
        {
            this.InitializeComponent();
            // Defaults: 10% red, 20% yellow, radius 30 (a 60x60 control), thickness 5, a 270° arc.
            // The Draw call below runs before layout, so it takes its size from Width and Height.
            this.m_PercentRed = 10;
            this.m_PercentYellow = 20;
            this.m_Radius = 30;
            this.m_ArcThickness = 5;
            this.m_ArcDegrees = 270;
            this.Width = 2 * this.m_Radius;
            this.Height = 2 * this.m_Radius;
            this.Draw();
            _IsPercentInitialized = false;
            this.Loaded += new RoutedEventHandler(TemperatureGauge_Loaded);
            this.Unloaded += new RoutedEventHandler(TemperatureGauge_Unloaded);
        }
        #endregion

        #region Event handlers

        private void TemperatureGauge_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a MonitorName, no subscription is made and visibility is left as declared.
            if (string.IsNullOrEmpty(this.MonitorName))
            {
                return;
            }

            if ((this._observableMonitor = TryFindResource("observableMonitor") as IObservable) != null)
            {
                bool r = false;
                try
                {
                    r = ControlHelper.TrySubscribe(this._observableMonitor, this, this.MonitorName);
                }
                catch (Exception ex)
                {
                    this.Visibility = Visibility.Collapsed;
                    NotificationManager.Post(AlertType.Error, "Error uninitializing large temperature gauge", string.Format("Cannot subscribe to [{0}]", this.MonitorName));
                    LoggingManager.Post(AlertType.Error, "Error initializing large temperature gauge", ex);
                }

                // After an exception r is still false, so the Collapsed set in the catch is
                // replaced by Hidden, which keeps the gauge's layout space.
                this.Visibility = r ? Visibility.Visible : Visibility.Hidden;
            }
        }

        private void TemperatureGauge_Unloaded(object sender, RoutedEventArgs e)
        {
            // Mirrors the load conditions, so it unsubscribes only when a subscription could have
            // been attempted.
            if (!string.IsNullOrEmpty(this.MonitorName) && this._observableMonitor != null)
            {
                try
                {
                    ControlHelper.TryUnsubscribe(this._observableMonitor, this, this.MonitorName);
                }
                catch (Exception ex)
                {
                    NotificationManager.Post(AlertType.Error, "Error uninitializing large temperature gauge", string.Format("Cannot stop subscription for [{0}]", this.MonitorName));
                    LoggingManager.Post(AlertType.Error, "Error uninitializing large temperature gauge", ex);
                }
            }
        }

        /// <summary>
        /// Method to draw the temperature gauge, using all the properties of the gauge.
        /// </summary>
        private void Draw()
        {
            // All old lines are removed and rebuilt, one per whole degree from 0 through
            // ArcDegrees inclusive; 270° gives 271 lines.
            this.x_Gauge.Children.Clear();
            var width = this.ActualWidth > 0 ? this.ActualWidth : this.Width;
            var height = this.ActualHeight > 0 ? this.ActualHeight : this.Height;

            Point start = new Point(width / 2, height / 2);
            // The offset centres the gap at the bottom. With 270°, (270 - 180) / 2 = 45 by integer
            // division, so i = 0 sits at -45° (lower right) and i = 270 at 225° (lower left).
            double offset = UIHelper.DegreesToRadians((this.ArcDegrees - 180) / 2);

            SolidColorBrush GreenBrush = new SolidColorBrush();
            GreenBrush.Color = Color.FromArgb(255, 26, 193, 14);

            SolidColorBrush YellowBrush = new SolidColorBrush();
            YellowBrush.Color = Color.FromArgb(255, 255, 225, 0);

            SolidColorBrush RedBrush = new SolidColorBrush();
            RedBrush.Color = Color.FromArgb(255, 239, 30, 8);

            for (int i = 0; i <= this.ArcDegrees; i++)
            {
                Line l = new Line();

                // The bands use integer cross-multiplication. With the defaults (10, 20, 270), a
                // line is red while 100i < 2700, so i = 0..26; yellow while 100i < 8100, so i =
                // 27..80; and green for the rest.
                if ((100 * i < this.PercentRed * this.ArcDegrees))
                {
                    l.Stroke = RedBrush;
                }
                else if (100 * i < (this.PercentYellow + this.PercentRed) * this.ArcDegrees)
                {
                    l.Stroke = YellowBrush;
                }
                else
                {
                    l.Stroke = GreenBrush;
                }

                var cos = Math.Cos(UIHelper.DegreesToRadians(i) - offset);
                var sin = Math.Sin(UIHelper.DegreesToRadians(i) - offset);

                // The radius comes from the width only; the height only sets the centre.
                var length = width / 2;

                // The inner end is pulled in by ArcThickness, capped at the radius so it never
                // crosses the centre; a width of 60 gives lines from radius 25 to 30.
                l.X1 = start.X + (length - Math.Min(length, this.ArcThickness)) * cos;
                // Y is subtracted because screen Y grows downward.
                l.Y1 = start.Y - (length - Math.Min(length, this.ArcThickness)) * sin;
                l.X2 = start.X + length * cos;
                l.Y2 = start.Y - length * sin;

                this.x_Gauge.Children.Add(l);
            }
        }

        private void BottomLeftTempProgressBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (CenterTempGrid != null && CenterTempArc != null && CenterTempNeedle != null)
            {
                // Redraws the arc and needle to follow the progress bar's new value, only when the
                // grid, arc and needle elements all exist.
                UIHelper.CreateGaugeArc(this.CenterTempProgressBar, this.CenterTempGrid, this.CenterTempArc, this.CenterTempNeedle);
            }
        }

        /// <summary>
        /// Displays the temperature taking into account user's temperature preference
        /// </summary>
        /// <param name="temperature">Numeric value</param>
        /// <param name="displayUnits">°C or °F</param>
        private void DisplayTemperature(double temperature, string displayUnits)
        {
            // A negative reading is treated as a difference: the sign is dropped and the units
            // become ΔT. Neither unit test below matches ΔT, so a difference is shown unconverted.
            bool isDelta = false;
            if (temperature < 0)
            {
                temperature *= -1;
                displayUnits = "ΔT";
                isDelta = true;
            }

            //convert to fahrenheit and append F suffix
            if ("°C" == displayUnits
                && Preferences.Preferences.TemperatureUnit == TemperatureUnit.Fahrenheit)
            {
                // Convert.ToInt32 rounds halves to even; for example, 40°C gives 104°F, and 40.5°C
                // gives 104.9, which shows as 105°F.
                temperature = Convert.ToInt32((temperature * 9 / 5) + 32);
                if (!isDelta)
                {
                    displayUnits = "°F";
                }
            }
            //convert to celsius and append C suffix
            else if ("°F" == displayUnits
                && Preferences.Preferences.TemperatureUnit == TemperatureUnit.Celsius)
            {
                // For example, 104°F gives (104 - 32) * 5 / 9 = 40°C.
                temperature = Convert.ToInt32((temperature - 32) * 5 / 9);
                if (!isDelta)
                {
                    displayUnits = "°C";
                }
            }

            // The number and the units are joined with no space, which is the shape TempUnitChange
            // parses back.
            CenterTempValueLabel.Content = string.Format("{0}{1}", temperature, displayUnits);
        }

        /// <summary>
        /// Converts from whatever units the label shows now to the current preference, so repeated
        /// calls are stable. A ΔT label, or one whose units already match, is shown again
        /// unchanged. A label without digits leaves group 1 empty, and the resulting conversion
        /// exception is caught and logged as a warning.
        /// </summary>
        public void TempUnitChange()
        {
            TemperatureUnit newTemperature = Preferences.Preferences.TemperatureUnit;
            try
            {
                // Only unsigned digits, with an optional decimal part, are matched. A decimal
                // label such as 40.5°C yields 40.5 and "°C" as the units.
                const string regexPattern = @"(\d+(?:[.,]\d+)?)(\D+)";
                var m = Regex.Match(CenterTempValueLabel.Content.ToString(), regexPattern);
                double temperature = Convert.ToDouble(m.Groups[1].Value);
                string displayUnits = m.Groups[2].Value;
                DisplayTemperature(temperature, displayUnits);
            }
            catch (Exception e)
            {// an exception could indicate temperature sensors
                // failed to read
                LoggingManager.Post(AlertType.Warning, "Unsupport Temperature Sensor", e);
            }
        }
        #endregion

        #region IObserver Members

        public void Notify(IObservable o)
        {
        }

        public void Notify(IObservable o, IList<IValue> valueList)
        {
            // Notifications are dropped while the control is hidden or the list has no first
            // value.
            if (!this.IsVisible
                || valueList.Count == 0
                || valueList[0] == null)
            {
                return;
            }

            // updates text, may need to convert between c and f
            var val = new Action<IValue>(value =>
            {
                // The tooltip is taken once, from the first Description seen, and is never
                // overwritten.
                if (this.ToolTip == null && value.Metadata.ContainsKey("Description"))
                {
                    this.ToolTip = value.Metadata["Description"];
                }

                double temperature = Convert.ToDouble(value.Value);
                // Only "°C" and "°F" are converted; any other units string is shown as it is.
                String displayUnits = value.Metadata["Units"];
                DisplayTemperature(temperature, displayUnits);
            });

            // updates the control needle
            var imageUpdate = new Action<IValue>(value =>
            {
                // The needle range is reread from the Min and Max metadata on every update.
                this.CenterTempProgressBar.Minimum = Convert.ToDouble(value.Metadata["Min"]);
                this.CenterTempProgressBar.Maximum = Convert.ToDouble(value.Metadata["Max"]);
                this.CenterTempProgressBar.Value = Convert.ToDouble(value.Value);
            });

            var percentUpdate = new Action<IValue>(value =>
            {
                // Each setter calls Draw, so this update rebuilds the arc twice.
                this.PercentYellow = Convert.ToInt32(UIHelper.CalculatePercentYellow(value.Metadata));
                this.PercentRed = Convert.ToInt32(UIHelper.CalculatePercentRed(value.Metadata));
            });

            // The three updates are queued separately, and each receives the same first value.
            this.CenterTempValueLabel.Dispatcher.BeginInvoke(DispatcherPriority.Normal, val, valueList[0]);
            this.CenterTempProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Normal, imageUpdate, valueList[0]);
            if (_IsPercentInitialized == false)
            {
                this.x_Gauge.Dispatcher.BeginInvoke(DispatcherPriority.Normal, percentUpdate, valueList[0]);
                // The flag is set on the calling thread before the queued update runs, so only the
                // first notification's metadata sets the bands.
                _IsPercentInitialized = true;
            }
        }

        #endregion
    }
}
