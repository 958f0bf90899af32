/*
 * Draws an arc gauge as a fan of short radial lines on a canvas, one per degree, coloured red,
 * then yellow, then green along the arc by percentage. Every property setter stores its value and
 * calls Draw, which clears the canvas and rebuilds all lines, so the picture follows the latest
 * settings. Radius also sets Width and Height, which Draw uses to find the centre.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Intel.SELRITIA.CustomControls
{
    /// <summary>
    /// Interaction logic for TemperatureGauge.xaml
    /// </summary>
    public partial class TemperatureGauge : UserControl
    {
        public TemperatureGauge()
        {
            InitializeComponent();

            // defaults
            m_PercentRed = 10;
            m_PercentYellow = 20;
            m_Radius = 30;
            m_ArcThickness = 5;
            m_ArcDegrees = 270;
            
            this.Width = 2*m_Radius;
            this.Height = 2*m_Radius;

            Draw();
        }

        /// <summary>
        /// Only the upper bound is clamped, to 100.
        /// </summary>
        public int     PercentRed     { get { return m_PercentRed;     } set { m_PercentRed     = Math.Min(value, 100); Draw(); } }
        public int     PercentYellow  { get { return m_PercentYellow;  } set { m_PercentYellow  = Math.Min(value, 100); Draw(); } }
        public double  Radius         { get { return m_Radius;         } set { m_Radius = value; this.Width = 2*m_Radius; this.Height = 2*m_Radius; Draw(); } }
        public int     ArcThickness   { get { return m_ArcThickness;   } set { m_ArcThickness = value;   Draw(); } }
        public int     ArcDegrees     { get { return m_ArcDegrees;   } set
            {
                // Clamped to the range 0 to 360; Draw emits ArcDegrees + 1 lines, one per degree.
                if (value > 360) { m_ArcDegrees = 360; }
                else if (value < 0) { m_ArcDegrees = 0; }
                else { m_ArcDegrees = value; }
                Draw();
            } 
        }

        void Draw()
        {
            x_Gauge.Children.Clear();

            // where we center and spin the gauge
            Point center = new Point(this.Width/2, this.Height/2);
            // this factor is used to get the gauge to be symmetric about the middle
            double m_SpinFactor       = DegreesToRadians((this.ArcDegrees-180)/2);

            // green gauge area
            SolidColorBrush gray = new SolidColorBrush();
            gray.Color = Color.FromArgb(255, 26, 193, 14);
            // yellow gauge area
            SolidColorBrush yellow = new SolidColorBrush();
            yellow.Color = Color.FromArgb(255, 255, 225, 0);
            //red gauge area
            SolidColorBrush red = new SolidColorBrush();
            red.Color = Color.FromArgb(255, 239, 30, 8);

            // draw our lines
            for (int i = 0; i <= ArcDegrees; i++)
            {
                Line gaugeLine = new Line();

                if (100*i < PercentRed*ArcDegrees)
                {
                    gaugeLine.Stroke = red;
                }
                else if (100*i < (PercentYellow + PercentRed)*ArcDegrees)
                {
                    gaugeLine.Stroke = yellow;
                }
                else
                {
                    gaugeLine.Stroke = gray;
                }

                // Each line runs from the inner radius Radius - min(Radius, ArcThickness) out to
                // Radius, so the thickness never reaches past the centre; the defaults give 25 to
                // 30. Y is subtracted because screen Y grows downward, so angles run
                // counterclockwise from the lower right.
                gaugeLine.X1 = center.X + (Radius - Math.Min(this.Radius, ArcThickness)) * Math.Cos(DegreesToRadians(i) - m_SpinFactor);
                gaugeLine.Y1 = center.Y - (Radius - Math.Min(this.Radius, ArcThickness)) * Math.Sin(DegreesToRadians(i) - m_SpinFactor);
                gaugeLine.X2 = center.X + (Radius)                   * Math.Cos(DegreesToRadians(i) - m_SpinFactor);
                gaugeLine.Y2 = center.Y - (Radius)                   * Math.Sin(DegreesToRadians(i) - m_SpinFactor);

                // add it our canvas
                x_Gauge.Children.Add(gaugeLine);

            }
        }

        private double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        private double RadiansToDegrees(double radians)
        {
            return radians * 180 / Math.PI;
        }

        private int m_PercentRed;
        private int m_PercentYellow;
        private double m_Radius;
        private int m_ArcThickness;
        private int m_ArcDegrees;
    }
}
