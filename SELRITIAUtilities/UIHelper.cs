/*
 * Draws WPF gauge and fan arcs and sizes the warning and danger bands of a gauge. CreateGaugeArc
 * turns the ProgressBar's position between Minimum and Maximum into a 270-degree arc of short
 * ArcSegments and sets the Path's margins from where the arc ends; its four-argument overload also
 * turns a needle by the same fraction. CreateFanArc and RotateHandle do the same for a half-circle
 * fan handle.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Utilities
{
	public static class UIHelper
	{
		/// <summary>
		/// Angles in radians, measured clockwise from straight up, as the points (radius + r·sin,
		/// radius - r·cos) below use: pie_offset is -3π/4, the gauge start, full_pie is 3π/2, the
		/// 270-degree sweep, and root_half approximates cos 45°.
		/// </summary>
		static double root_half = 0.707;
		static double pie_offset = -2.356194490192345;
		static double full_pie = 4.71238898038469;

		static double fan_offset = -Math.PI/2;
		static double full_fan = Math.PI;


        public static void CreateGaugeArc(ProgressBar pBar, Grid gGauge, Path pArc, Grid Needle)
        {
            CreateGaugeArc(pBar, gGauge, pArc);

            TransformGroup tgNeedle = new TransformGroup();
            // Same fraction as the arc, times 270 degrees: Minimum 0, Maximum 100 and Value 25
            // turn the needle 67.5 degrees.
            RotateTransform radarRotTransform = new RotateTransform(270.0 * (pBar.Value - pBar.Minimum) / (pBar.Maximum - pBar.Minimum));
            tgNeedle.Children.Add(radarRotTransform);
            Needle.RenderTransform = tgNeedle;
        }


        public static void CreateGaugeArc(ProgressBar pBar, Grid gGauge, Path pArc)
		{
			if (pArc != null)
			{
				//Scaling issues in UI 
				double width = gGauge.ActualWidth > 0 ? gGauge.ActualWidth : gGauge.Width;
				double radius = width /2.0;
				// The arc follows the middle of the stroke, half a thickness inside the edge;
				// arcRadiusSquared subtracts the full thickness and is used only for margins.
				double arcRadius = radius - pArc.StrokeThickness/2.0;
				double arcRadiusSquared = radius - pArc.StrokeThickness;
				double percent = (pBar.Value - pBar.Minimum) / (pBar.Maximum - pBar.Minimum);
				// Lower-left start at -3π/4: radius 100 and arcRadius 95 give about (32.8, 167.2).
				Point startPoint = new Point(radius - root_half*arcRadius, radius + root_half*arcRadius);
				
				// Both branches give -3π/4 + percent·3π/2: percent 0 ends at the start point, 0.5
				// at the top and 1 at the lower right.
				double ang2 = (percent < .5 ? (pie_offset + percent * full_pie) : ((percent - .5) * full_pie));
                double qy2 = Math.Sin(ang2);
				double qx2 = Math.Cos(ang2);
				Point endPoint = new Point(radius + arcRadius * qy2, radius - arcRadius * qx2);

				PathGeometry newGeomtery = new PathGeometry();

        		PathFigure newFigure = new PathFigure();
				newFigure.StartPoint = startPoint;
				// Adds a point every 0.1 of the sweep (27 degrees) below percent, so each
				// small-arc segment spans less than half a circle; percent 0.35 adds points at
				// 0.1, 0.2 and 0.3 before the end point.
				for (double ang1 = .1; ang1 < percent; ang1 += .1)
				{
					double angle = (ang1 < .5 ? (pie_offset + ang1 * full_pie) : ((ang1 - .5) * full_pie));
					double qx1 = Math.Cos(angle);
					double qy1 = Math.Sin(angle);
					newFigure.Segments.Add(new ArcSegment(new Point(radius + arcRadius * qy1, radius - arcRadius * qx1),
						new System.Windows.Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
				}

				newFigure.Segments.Add(new ArcSegment(endPoint, 
						new System.Windows.Size(radius, radius), 0, false, SweepDirection.Clockwise, true));
				newGeomtery.Figures.Add(newFigure);

				
				pArc.Data = newGeomtery;

				
				double leftMargin = 0;
				double rightMargin = 0;
				double topMargin = 0;
				// The arc's ends sit 0.707·radius below the centre, so radius 100 gives a bottom
				// margin of about 29.3.
				double bottomMargin = (radius - (root_half * radius));
	#region Geometric Optimization
			
				// From 0.5 to about 0.8333 the end lies in the upper-right quarter, and the right
				// margin is the gap from its x to the right edge.
				if (percent > .5 && percent < 0.83334)
				{
					rightMargin = radius - radius*qy2;
				}
				else if (percent <= .5)
				{
					// Above about 0.333 the end angle is between -π/4 and 0, so qy2 is negative
					// and the margin exceeds the radius; below that it is fixed by the 45-degree
					// start.
					if (percent > 0.333)
						rightMargin = radius - arcRadiusSquared * qy2;
					else
						rightMargin = radius + arcRadiusSquared * root_half;

					// Near 0.166 the end angle passes -π/2; above it the top margin follows the
					// end point's height, below it the end sits under the centre and a left margin
					// is added.
					if (percent > 0.166)
						topMargin = radius - radius * qx2;
					else
					{
						topMargin = radius - arcRadiusSquared * qx2;
						leftMargin = radius + radius * qy2;
					}
			
				}
				#endregion
				pArc.Margin = new Thickness(leftMargin,topMargin,rightMargin,bottomMargin);
			}
		}

        public static void RotateHandle(double arc_perc, Grid FanHandle)
        {
            TransformGroup tgHandle = new TransformGroup();
            RotateTransform radarRotHandleTransform = new RotateTransform(180.0 * arc_perc);
            tgHandle.Children.Add(radarRotHandleTransform);
            FanHandle.RenderTransform = tgHandle;
        }

        public static void CreateFanArc(double arc_perc, Grid gFan, Path pArc, Grid FanHandle)
        {
            TransformGroup tgHandle = new TransformGroup();
            RotateTransform radarRotHandleTransform = new RotateTransform(180.0 * arc_perc);
            tgHandle.Children.Add(radarRotHandleTransform);
            FanHandle.RenderTransform = tgHandle;

            //Scaling issues in UI
            Point startPoint = new Point(2, 2);
            Point endPoint = new Point(0, 2);

            // roundPoint lies on a unit circle around (2, 2): arc_perc 0 gives (1, 2), 0.5 gives
            // (2, 1) and 1 gives (3, 2).
            double angle = fan_offset + arc_perc * full_fan;
            double qx1 = Math.Cos(angle);
            double qy1 = Math.Sin(angle);
            Point roundPoint = new Point(2 + qy1, 2 - qx1);

            PathGeometry newGeometry = new PathGeometry();

            PathFigure newFigure = new PathFigure();
            newFigure.StartPoint = startPoint;

            // Both LineSegments pass false for isStroked, so only the arc of the closed outline is
            // stroked.
            newFigure.Segments.Add(new LineSegment(endPoint, false));
            newFigure.Segments.Add(new ArcSegment(roundPoint, new System.Windows.Size(1, 1), 0, false, SweepDirection.Clockwise, true));
            newFigure.Segments.Add(new LineSegment(startPoint, false));
            newFigure.IsClosed = true;

            newGeometry.Figures.Add(newFigure);

            pArc.Data = newGeometry;


            // Past halfway (roundPoint.X > 2) the top margin stays 7.5 and the right margin scales
            // with roundPoint.X; otherwise the right margin is 11 plus half the width and the top
            // grows with roundPoint.Y, e.g. arc_perc 0.25 gives about 7.5 + 0.65·ActualHeight.
            pArc.Margin = new Thickness(11, 7.5 + (roundPoint.X > startPoint.X ? 0 : roundPoint.Y / 2 * gFan.ActualHeight),
                                         11 + (roundPoint.X > startPoint.X ? roundPoint.X / 2 * gFan.ActualWidth : gFan.ActualWidth / 2),
                                         9);
        }

        public static double DegreesToRadians(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }
        public static double RadiansToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        public static double CalculatePercentYellow(IDictionary<string, string> metadata)
        {
            //convert these to doubles because even if they are stored as such
            //in the xml file the keys are all strings
            double AllOnTemp = Convert.ToDouble(metadata["HighDanger"]);
            // LowWarning is only logged; a missing key throws before anything is computed.
            double MinTemp = Convert.ToDouble(metadata["LowWarning"]);
            double MaxTemp = Convert.ToDouble(metadata["HighWarning"]);
            double UpperBound = Convert.ToDouble(metadata["Max"]);
            double LowerBound = Convert.ToDouble(metadata["Min"]);

            double TempRange = (UpperBound - LowerBound);

            //the metadata only have integer temps, we need these floating point values
            //for calculations
            LoggingManager.Post(AlertType.Information, "SELRITIA2::PercentYellow", " All On Temp: " + AllOnTemp.ToString("F2") +
                ", Min Temp: " + MinTemp.ToString("F2") +
                ", Max Temp: " + MaxTemp.ToString("F2") +
                ", Temp Range: " + TempRange.ToString("F2") +
                ", Lower Bound: " + LowerBound.ToString("F2") +
                ", Upper Bound: " + UpperBound.ToString("F2"));

            if (0 == TempRange)
                return 0;

            if (MaxTemp > AllOnTemp)
            {
                LoggingManager.Post(AlertType.Information, "SELRITIA2::PercentYellow",
                    "MaxTemp > AllOnTemp, the yellow region will not be shown in the gauge");
                return 0;
            }

            // HighWarning to HighDanger as a share of Min to Max: Min 0, Max 100, HighWarning 80
            // and HighDanger 90 give 10.
            return 100 * (AllOnTemp - MaxTemp) / TempRange;

        }
        public static double CalculatePercentRed(IDictionary<string, string> metadata)
        {
            //convert these to doubles because even if they are stored as such
            //in the xml file the keys are all strings
            double AllOnTemp = Convert.ToDouble(metadata["HighDanger"]);
            double TempRange = Convert.ToDouble(metadata["Max"]) - Convert.ToDouble(metadata["Min"]);
            double UpperBound = Convert.ToDouble(metadata["Max"]);

            if (0 == TempRange)
                return 0;

            if (AllOnTemp >= UpperBound)
            {
                LoggingManager.Post(AlertType.Information, "SELRITIA2::PercentYellow",
                    "AllOnTemp > UpperBound, the red region will not be shown in the gauge");
                return 0;
            }

            // HighDanger up to Max: with the same numbers, 100·(100 - 90)/100 gives 10.
            return 100 * (UpperBound - AllOnTemp) / TempRange;
        }

	}
}
