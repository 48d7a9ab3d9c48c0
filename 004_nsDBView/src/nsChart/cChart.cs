/*
 * Provides static helpers that drive a Windows Forms chart whose first chart area holds line
 * series built from a DataTable. vDisplayDataOnChart turns every table column after the first into
 * one series, with the row index as X. The zoom, cursor and show/hide helpers then act on that
 * series layout and on ChartAreas[0]'s view range. All callers share one static line annotation
 * used as a vertical cursor, so vAddArrowCursor must run before vSetArrowCursor or
 * vCenterAdnotation move it. vPrintChart parks the chart and database name in static fields that
 * the page handler later reads.
 */
using System;
using System.Linq;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Drawing;
using System.Data;
using System.Drawing.Printing;

namespace nsChart
{
    public class cChart
    {
        /// <summary>
        /// Display options supplied by the caller, where the arrays run in parallel and are indexed
        /// by table column minus one, since column 0 holds no series.
        /// </summary>
        public struct strDisplaySetup
        {
            public int iIndex;
            public bool bAutoSize;
            public string[] sSeriesName;
            /// <summary>
            /// Flags for which columns are plotted; vShowHideSeries and vDisplayDataOnChart both
            /// compact them so that only true entries take chart slots.
            /// </summary>
            public bool[] bDisplaySeries;
            /// <summary>
            /// Used by vDisplayDataOnChart as the fixed Y axis maximum and minimum.
            /// </summary>
            public double dYmax;
            public double dYmin;
            /// <summary>
            /// Must hold at least as many entries as the table has data columns, and bDisplaySeries
            /// at least as many as this array, or the compaction loop in vDisplayDataOnChart
            /// indexes past an end.
            /// </summary>
            public Color[] cSeriesColor;
        }

         
        /// <summary>
        /// One annotation instance is shared by every call in this class, so only the chart most
        /// recently passed to vAddArrowCursor has its axes bound to it.
        /// </summary>
        static LineAnnotation anX = new LineAnnotation(); // cursor object

        /// <summary>
        /// Filled by vPrintChart and read by pd_PrintPage, since the print event handler receives
        /// no caller data.
        /// </summary>
        private static Chart cChartToPrint;
        private static string sDatabaseNameToPrint;

        /// <summary>
        /// Turns a setup index into a position in chartRemote.Series by counting how many flagged
        /// series come before it. For example, with flags {true,false,true} and iSeriesIndex 2, one
        /// earlier series is displayed, so Series[1] is toggled.
        /// </summary>
        public static void vShowHideSeries(bool bState, Chart chartRemote, Int32 iSeriesIndex,cChart.strDisplaySetup xDisplaySetup)
        {
            Int32 iIndex;
            Int32 iActualIndex = 0;

            for (iIndex = 0; iIndex < iSeriesIndex; iIndex++)
            {
                if (xDisplaySetup.bDisplaySeries[iIndex] == true)
                {//this index should be used
                    iActualIndex++;
                }
            }

            // Skips the toggle silently when the counted position has no matching series.
            if (iActualIndex >= 0 && iActualIndex < chartRemote.Series.Count)//check if the index is below the legnth of the array
                chartRemote.Series[iActualIndex].Enabled = bState;
        }

        /// <summary>
        /// Puts the cursor line at the middle of the visible X range and stretches it over the full
        /// visible Y range. For example, a view of 10..50 centres it at 30.
        /// </summary>
        public static void vCenterAdnotation(Chart chartRemote)
        {
            double dXMin, dXMax, dYmax, dYmin, dCenter;

            dXMin = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
            dXMax = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMaximum;
            dYmin = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMinimum;
            dYmax = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMaximum;
            dCenter = dXMax;
            dCenter += dXMin;
            dCenter /= (double)2;

            anX.AnchorX = dCenter;
            anX.AnchorY = dYmin;
            anX.X = dCenter;
            anX.Y = dYmin;
            anX.Height = dYmax - dYmin;
        }
        /// <summary>
        /// Sets up the shared annotation as an absolute-sized vertical line tied to the first chart
        /// area's axes, with an arrowhead at each end, and attaches it to the chart.
        /// </summary>
        public static void vAddArrowCursor(Chart chartRemote)
        {
            anX.Name = "X";
            anX.IsSizeAlwaysRelative = false;
            anX.AxisX = chartRemote.ChartAreas[0].AxisX;
            anX.AxisY = chartRemote.ChartAreas[0].AxisY;
            // Placeholder height until vSetArrowCursor or vCenterAdnotation sizes the line to the
            // visible Y range.
            anX.Height = 1;
            anX.Width = 0;
            anX.LineWidth = 3;
            anX.StartCap = LineAnchorCapStyle.Arrow;
            anX.EndCap = LineAnchorCapStyle.Arrow;

            chartRemote.Annotations.Add(anX);
        }
        /// <summary>
        /// Moves the cursor line to the chart's X cursor position. When that position lies outside
        /// the visible X range, the view is first panned by the overshoot so that the width stays
        /// the same.
        /// </summary>
        public static void vSetArrowCursor(Chart chartRemote)
        {
            double dXMin, dXMax, dYmin, dYmax, dPosition, dCenter, dTmp;

            dXMin = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
            dXMax = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMaximum;
            dYmin = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMinimum;
            dYmax = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMaximum;
            dPosition = chartRemote.ChartAreas[0].CursorX.Position;

            // Cursor past the right edge: with a view of 0..100 and the cursor at 120, the shift
            // is 20 and the new view is 20..120. The bounds are truncated to whole numbers by the
            // int casts.
            if (dPosition > dXMax)
            {
                double dMin;
                double dMax;
                dCenter = dPosition - dXMax;
                dMin = dXMin + dCenter;
                dMax = dXMax + dCenter;
                chartRemote.ChartAreas[0].AxisX.ScaleView.Zoom((int)dMin, (int)dMax);
            }
            // Cursor past the left edge, which mirrors the case above. A view of 50..150 with the
            // cursor at 30 becomes 30..130.
            if (dPosition < dXMin)
            {
                double dMin;
                double dMax;
                dCenter = dXMin - dPosition;
                dMin = dXMin - dCenter;
                dMax = dXMax - dCenter;
                chartRemote.ChartAreas[0].AxisX.ScaleView.Zoom((int)dMin, (int)dMax);
            }

            // Uses the Y limits read before any pan, so the line covers the Y range that was
            // visible on entry.
            anX.AnchorX = dPosition;
            anX.AnchorY = dYmin;
            anX.X = dPosition;
            anX.Y = dYmin;
            anX.Height = dYmax - dYmin;
        }

        /// <summary>
        /// Turns on mouse range selection and zooming for both axes of the first chart area, with
        /// the scrollbars drawn inside the plot area.
        /// </summary>
        public static void vEnableZoom(Chart chartRemote)
        {
            chartRemote.ChartAreas[0].CursorX.IsUserEnabled = true;
            chartRemote.ChartAreas[0].CursorX.IsUserSelectionEnabled = true;
            chartRemote.ChartAreas[0].AxisX.ScaleView.Zoomable = true;
            chartRemote.ChartAreas[0].AxisX.ScrollBar.IsPositionedInside = true;

            chartRemote.ChartAreas[0].CursorY.IsUserEnabled = true;
            chartRemote.ChartAreas[0].CursorY.IsUserSelectionEnabled = true;
            chartRemote.ChartAreas[0].AxisY.ScaleView.Zoomable = true;
            chartRemote.ChartAreas[0].AxisY.ScrollBar.IsPositionedInside = true;
        }
        /// <summary>
        /// Zooms around the mouse point to a window factor times smaller than the current view on
        /// each axis, kept inside the current view. If any step throws, the zoom is cleared through
        /// vClearZoomYAuto.
        /// </summary>
        public static void vZoomIn(double dXZoomFactor,double dYZoomFactor, Chart chartRemote, MouseEventArgs e)
        {
            try
            {
                double dXmin, dXmax, dYmin, dYmax,
                    dXStart, dYStart,
                    dXZoomMin, dYZoomMin,
                    dXZoomMax, dYZoomMax,
                    dSupportXmin, dSupportXmax, dSupportYmin, dSupportYmax;
                int iX, iY, iValueX, iValueY;

                dXmin = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
                dXmax = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMaximum;
                dYmin = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMinimum;
                dYmax = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMaximum;
                iX = e.X;
                iY = e.Y;
                // Converts the mouse coordinates into pixels measured from the plot's left edge
                // and top edge.
                iX -= chartRemote.Location.X;
                iY -= chartRemote.Location.Y;
                iX -= (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmin);
                iY -= (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmax);
                // iValueX is briefly reused to hold the plot height in pixels, so that the next
                // two lines flip iY to count upward from the bottom of the plot, as Y values grow.
                iValueX = (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmin);
                iValueX -= (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmax);

                iValueX -= iY;
                iY = iValueX;

                // Mouse points outside the plot area produce no zoom.
                if ((iX > 0) && (iX < (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmax)) &&
                    (iY > 0) && (iY < (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmin)))
                {
                    iValueX = (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmax);
                    iValueX -= (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmin);

                    iValueY = (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmin);
                    iValueY -= (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmax);

                    // Linear pixel-to-value mapping: a view of 0..100 on a 400-pixel-wide plot
                    // with iX of 160 gives dXStart 40.
                    dXStart = dXmax;
                    dXStart -= dXmin;
                    dXStart *= iX;
                    dXStart /= iValueX;
                    dXStart += dXmin;

                    dYStart = dYmax;
                    dYStart -= dYmin;
                    dYStart *= iY;
                    dYStart /= iValueY;
                    dYStart += dYmin;

                    // The new window is range divided by factor, centred on the clicked value.
                    // With range 100, factor 2 and dXStart 40, the window is 15..65.
                    dXZoomMin = dXmax;
                    dXZoomMin -= dXmin;
                    dXZoomMin /= dXZoomFactor;
                    dXZoomMin /= 2;
                    dXZoomMin *= -1;
                    dXZoomMin += dXStart;

                    dXZoomMax = dXmax;
                    dXZoomMax -= dXmin;
                    dXZoomMax /= dXZoomFactor;
                    dXZoomMax += dXZoomMin;

                    dYZoomMin = dYmax;
                    dYZoomMin -= dYmin;
                    dYZoomMin /= dYZoomFactor;
                    dYZoomMin /= 2;
                    dYZoomMin *= -1;
                    dYZoomMin += dYStart;

                    dYZoomMax = dYmax;
                    dYZoomMax -= dYmin;
                    dYZoomMax /= dYZoomFactor;
                    dYZoomMax += dYZoomMin;

                    // Zoom-in clamps to the current view rather than the full axis, so it can only
                    // narrow what is shown.
                    dSupportXmin = dXmin;
                    dSupportXmax = dXmax;

                    dSupportYmin = dYmin;
                    dSupportYmax = dYmax;

                    // A window that overhangs one side is slid back inside, keeping its width
                    // where possible. With a click at 10 the window starts at -15..35 and slides
                    // by 15 to 0..50. If it is then too wide, the far side is cut at the limit.
                    if (dXZoomMin < dSupportXmin)
                    {
                        double dTmp;
                        dTmp = dSupportXmin - dXZoomMin;
                        dXZoomMin = dSupportXmin;
                        dXZoomMax += dTmp;
                        if (dXZoomMax > dSupportXmax)
                        {
                            dXZoomMax = dSupportXmax;
                        }
                    }
                    if (dXZoomMax > dSupportXmax)
                    {
                        double dTmp;
                        dTmp = dXZoomMax - dSupportXmax;
                        dXZoomMax = dSupportXmax;
                        dXZoomMin -= dTmp;
                        if (dXZoomMin < dSupportXmin)
                        {
                            dXZoomMin = dSupportXmin;
                        }
                    }

                    if (dYZoomMin < dSupportYmin)
                    {
                        double dTmp;
                        dTmp = dSupportYmin - dYZoomMin;
                        dYZoomMin = dSupportYmin;
                        dYZoomMax += dTmp;
                        if (dYZoomMax > dSupportYmax)
                        {
                            dYZoomMax = dSupportYmax;
                        }
                    }
                    if (dYZoomMax > dSupportYmax)
                    {
                        double dTmp;
                        dTmp = dYZoomMax - dSupportYmax;
                        dYZoomMax = dSupportYmax;
                        dYZoomMin -= dTmp;
                        if (dYZoomMin < dSupportYmin)
                        {
                            dYZoomMin = dSupportYmin;
                        }
                    }

                    // Rounds outward to whole units before the int casts, so the window never ends
                    // up smaller than computed.
                    dXZoomMin = Math.Floor(dXZoomMin);
                    dXZoomMax = Math.Ceiling(dXZoomMax);

                    dYZoomMin = Math.Floor(dYZoomMin);
                    dYZoomMax = Math.Ceiling(dYZoomMax);

                    chartRemote.ChartAreas[0].AxisX.ScaleView.Zoom((int)dXZoomMin, (int)dXZoomMax);
                    chartRemote.ChartAreas[0].AxisY.ScaleView.Zoom((int)dYZoomMin, (int)dYZoomMax);
                }
            }
            catch
            {
                vClearZoomYAuto(chartRemote);
            }
        }
        /// <summary>
        /// Zooms out around the mouse point by scaling its distance to each view edge by the
        /// factor, so the point keeps its relative place in the view. The same pixel mapping as
        /// vZoomIn is used.
        /// </summary>
        public static void vZoomOut(double dXZoomFactor,double dYZoomFactor, Chart chartRemote, MouseEventArgs e)
        {
            try
            {
                double dXmin, dXmax, dYmin, dYmax,
                    dXStart, dYStart,
                    dXZoomMin, dYZoomMin,
                    dXZoomMax, dYZoomMax,
                    dSupportXmin, dSupportXmax, dSupportYmin, dSupportYmax;
                int iX, iY, iValueX, iValueY;

                dXmin = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMinimum;
                dXmax = chartRemote.ChartAreas[0].AxisX.ScaleView.ViewMaximum;
                dYmin = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMinimum;
                dYmax = chartRemote.ChartAreas[0].AxisY.ScaleView.ViewMaximum;
                iX = e.X;
                iY = e.Y;
                iX -= chartRemote.Location.X;
                iY -= chartRemote.Location.Y;
                iX -= (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmin);
                iY -= (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmax);
                iValueX = (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmin);
                iValueX -= (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmax);

                iValueX -= iY;
                iY = iValueX;

                if ((iX > 0) && (iX < (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmax)) &&
                    (iY > 0) && (iY < (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmin)))
                {
                    iValueX = (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmax);
                    iValueX -= (int)chartRemote.ChartAreas[0].AxisX.ValueToPixelPosition(dXmin);

                    iValueY = (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmin);
                    iValueY -= (int)chartRemote.ChartAreas[0].AxisY.ValueToPixelPosition(dYmax);

                    dXStart = dXmax;
                    dXStart -= dXmin;
                    dXStart *= iX;
                    dXStart /= iValueX;
                    dXStart += dXmin;

                    dYStart = dYmax;
                    dYStart -= dYmin;
                    dYStart *= iY;
                    dYStart /= iValueY;
                    dYStart += dYmin;

                    // Example: with a view of 20..60, the point at 30 and a factor of 2, the new
                    // window is 30-10*2 = 10 to 30+30*2 = 90.
                    dXZoomMin = dXStart - dXmin;
                    dXZoomMin *= dXZoomFactor;
                    dXZoomMin *= -1;
                    dXZoomMin += dXStart;

                    dXZoomMax = dXmax - dXStart;
                    dXZoomMax *= dXZoomFactor;
                    dXZoomMax += dXStart;

                    dYZoomMin = dYStart - dYmin;
                    dYZoomMin *= dYZoomFactor;
                    dYZoomMin *= -1;
                    dYZoomMin += dYStart;

                    dYZoomMax = dYmax - dYStart;
                    dYZoomMax *= dYZoomFactor;
                    dYZoomMax += dYStart;

                    // Unlike vZoomIn, this clamps to the axis Minimum and Maximum. If those are
                    // NaN because the axis is auto-scaled, every comparison below is false and no
                    // clamping happens.
                    dSupportXmin = chartRemote.ChartAreas[0].AxisX.Minimum;
                    dSupportXmax = chartRemote.ChartAreas[0].AxisX.Maximum;

                    dSupportYmin = chartRemote.ChartAreas[0].AxisY.Minimum;
                    dSupportYmax = chartRemote.ChartAreas[0].AxisY.Maximum;

                    if (dXZoomMin < dSupportXmin)
                    {
                        double dTmp;
                        dTmp = dSupportXmin - dXZoomMin;
                        dXZoomMin = dSupportXmin;
                        dXZoomMax += dTmp;
                        if (dXZoomMax > dSupportXmax)
                        {
                            dXZoomMax = dSupportXmax;
                        }
                    }
                    if (dXZoomMax > dSupportXmax)
                    {
                        double dTmp;
                        dTmp = dXZoomMax - dSupportXmax;
                        dXZoomMax = dSupportXmax;
                        dXZoomMin -= dTmp;
                        if (dXZoomMin < dSupportXmin)
                        {
                            dXZoomMin = dSupportXmin;
                        }
                    }

                    if (dYZoomMin < dSupportYmin)
                    {
                        double dTmp;
                        dTmp = dSupportYmin - dYZoomMin;
                        dYZoomMin = dSupportYmin;
                        dYZoomMax += dTmp;
                        if (dYZoomMax > dSupportYmax)
                        {
                            dYZoomMax = dSupportYmax;
                        }
                    }
                    if (dYZoomMax > dSupportYmax)
                    {
                        double dTmp;
                        dTmp = dYZoomMax - dSupportYmax;
                        dYZoomMax = dSupportYmax;
                        dYZoomMin -= dTmp;
                        if (dYZoomMin < dSupportYmin)
                        {
                            dYZoomMin = dSupportYmin;
                        }
                    }

                    dXZoomMin = Math.Floor(dXZoomMin);
                    dXZoomMax = Math.Ceiling(dXZoomMax);

                    dYZoomMin = Math.Floor(dYZoomMin);
                    dYZoomMax = Math.Ceiling(dYZoomMax);

                    chartRemote.ChartAreas[0].AxisX.ScaleView.Zoom((int)dXZoomMin, (int)dXZoomMax);
                    chartRemote.ChartAreas[0].AxisY.ScaleView.Zoom((int)dYZoomMin, (int)dYZoomMax);
                }
            }
            catch
            {
                vClearZoomYAuto(chartRemote);
            }
        }

        /// <summary>
        /// X labels use the custom format "######", which rounds to whole numbers and shows zero as
        /// an empty label. Y labels show one decimal place.
        /// </summary>
        public static void vInitializeSettings(Chart chartRemote)
        {
            chartRemote.ChartAreas[0].AxisX.LabelStyle.Format = "######";
            chartRemote.ChartAreas[0].AxisY.LabelStyle.Format = "F1";
        }
        /// <summary>
        /// Restores the full view with Y auto-scaling, and swallows any exception. It is also the
        /// fallback for failed zoom attempts.
        /// </summary>
        public static void vClearZoomYAuto(Chart chartRemote)
        {
            try
            {
                // The limits are read before the Y limits are cleared, so the Zoom calls below
                // still get the old values.
                double dXMin = chartRemote.ChartAreas[0].AxisX.Minimum;
                double dXMax = chartRemote.ChartAreas[0].AxisX.Maximum;

                double dYmin = chartRemote.ChartAreas[0].AxisY.Minimum;
                double dYmax = chartRemote.ChartAreas[0].AxisY.Maximum;

                // NaN makes the chart compute the Y limits from the data again.
                chartRemote.ChartAreas[0].AxisY.Maximum = double.NaN;
                chartRemote.ChartAreas[0].AxisY.Minimum = double.NaN;

                chartRemote.ChartAreas[0].AxisX.ScaleView.Zoom(dXMin, dXMax);
                chartRemote.ChartAreas[0].AxisY.ScaleView.Zoom(dYmin, dYmax);

                // ZoomReset(0) undoes every stored zoom step, including the ones added just above,
                // which leaves both axes unzoomed.
                chartRemote.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                chartRemote.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
            catch
            { }
        }

        /// <summary>
        /// Same reset as vClearZoomYAuto, but the Y axis is fixed to the given limits instead of
        /// returning to auto-scaling.
        /// </summary>
        public static void vClearZoomYLimits(Chart chartRemote, double dYmin, double dYmax)
        {
            try
            {
                double dXMin = chartRemote.ChartAreas[0].AxisX.Minimum;
                double dXMax = chartRemote.ChartAreas[0].AxisX.Maximum;

                chartRemote.ChartAreas[0].AxisX.ScaleView.Zoom(dXMin, dXMax);

                chartRemote.ChartAreas[0].AxisY.Maximum = dYmax;
                chartRemote.ChartAreas[0].AxisY.Minimum = dYmin;

                chartRemote.ChartAreas[0].AxisX.ScaleView.ZoomReset(0);
                chartRemote.ChartAreas[0].AxisY.ScaleView.ZoomReset(0);
            }
            catch
            { }
        }

        /// <summary>
        /// Increments only while below Maximum, so extra calls can never push Value out of range
        /// and throw.
        /// </summary>
        private static void vIncrementProgressBar(ProgressBar pbBar)
        {
            if (pbBar.Value < pbBar.Maximum)
                pbBar.Value = pbBar.Value + 1;
        }
        /// <summary>
        /// Rebuilds every series from the table: column 0 is skipped, each later column becomes one
        /// line series, and the row number is used as X. The progress bar advances during the build
        /// and is reset to its minimum at the end.
        /// </summary>
        public static void vDisplayDataOnChart(Chart chartRemote, DataTable dtChartDataTable, strDisplaySetup xChartDisplaySetup, ProgressBar pbProgressBar)
        {
            chartRemote.Series.Clear();

            chartRemote.ChartAreas[0].AxisY.Maximum = xChartDisplaySetup.dYmax;
            chartRemote.ChartAreas[0].AxisY.Minimum = xChartDisplaySetup.dYmin;

            pbProgressBar.Minimum = 0;
            // An upper bound on the increments. With 3 columns and 10 rows the Maximum is 30,
            // while the actual count is at most 1 + 2 + 2*10 = 23.
            pbProgressBar.Maximum = dtChartDataTable.Columns.Count * dtChartDataTable.Rows.Count;
            pbProgressBar.Value = pbProgressBar.Minimum;
            vIncrementProgressBar(pbProgressBar);

            Series[] ss = new Series[dtChartDataTable.Columns.Count - 1];
            CultureInfo ci = new CultureInfo("en-US", false);
            NumberFormatInfo numberFormatInfo = ci.NumberFormat;

            // Moves the colour and flag of each displayed entry to the front of new arrays, so
            // slot n belongs to the n-th displayed series. Flags {true,false,true} with colours
            // {R,G,B} become {true,true,false} and {R,B,default}, which is the same mapping
            // vShowHideSeries uses.
            Color[] cSeriesColor = new Color[xChartDisplaySetup.cSeriesColor.Length];
            bool[] bDisplaySeries = new bool[xChartDisplaySetup.bDisplaySeries.Length];
            int iIndexDisplay = 0;
            for (int iIndex = 0; iIndex < xChartDisplaySetup.cSeriesColor.Length; iIndex++)
            {
                if (xChartDisplaySetup.bDisplaySeries[iIndex] == true)
                {
                    cSeriesColor[iIndexDisplay] = xChartDisplaySetup.cSeriesColor[iIndex];
                    bDisplaySeries[iIndexDisplay] = xChartDisplaySetup.bDisplaySeries[iIndex];

                    iIndexDisplay++;
                }
            }

            for (int iColumn = 0; iColumn < dtChartDataTable.Columns.Count - 1; iColumn++)
            {
                vIncrementProgressBar(pbProgressBar);

                ss[iColumn] = new Series();
                ss[iColumn].Name = dtChartDataTable.Columns[iColumn + 1].ColumnName;
                // Uses the compacted colour, so table column iColumn+1 is assumed to match the
                // iColumn-th displayed series.
                ss[iColumn].Color = cSeriesColor[iColumn];
                
                ss[iColumn].IsVisibleInLegend = true;
                // Indexed X spaces points by their order rather than by their X values.
                ss[iColumn].IsXValueIndexed = true;
                ss[iColumn].ChartType = SeriesChartType.Line;
                // A series that is hidden, or a table with no rows, still gets added as an empty
                // series, so series positions stay aligned with the table columns.
                if (bDisplaySeries[iColumn] == true && dtChartDataTable.Rows.Count > 0)
                {
                    // Only the first row is checked: if it contains any ASCII letter, the whole
                    // column is treated as text and left unplotted.
                    if (Regex.IsMatch(dtChartDataTable.Rows[0][iColumn + 1].ToString(), "[a-zA-Z]") == false)
                    {
                        Int32 iRowCounter = 0;
                        foreach (DataRow drCurrentRow in dtChartDataTable.Rows)
                        {
                            vIncrementProgressBar(pbProgressBar);
                            try
                            {
                                // Parses with en-US number formatting, so the dot is the decimal
                                // separator whatever the machine culture is. Cells that fail to
                                // convert are skipped, but the row counter still advances, so
                                // later points keep their row-number X.
                                ss[iColumn].Points.AddXY(iRowCounter, Convert.ToDouble(drCurrentRow[iColumn + 1], numberFormatInfo));
                            }
                            catch
                            { }
                            iRowCounter++;
                        }
                    }
                }

                chartRemote.Series.Add(ss[iColumn]);
            }

            // Forces a repaint after all series are in place.
            chartRemote.Invalidate();
            pbProgressBar.Value = pbProgressBar.Minimum;
        }
        /// <summary>
        /// Prints the chart in landscape on one page. The chart and name go into static fields
        /// first because pd_PrintPage, the only page handler, reads them.
        /// </summary>
        public static void vPrintChart(Chart chartRemote, string sDatabaseName)
        {
            cChartToPrint = chartRemote;
            sDatabaseNameToPrint = sDatabaseName;
            PrintDocument pd = new PrintDocument();
            pd.PrintPage += new PrintPageEventHandler(pd_PrintPage);
            pd.DefaultPageSettings.Landscape = true;
            pd.Print();
        }

        /// <summary>
        /// Draws a timestamp line, the chart and a database-name line. All positions are scaled
        /// from the bounds of a fresh default PageSettings, not from the event's own page settings.
        /// </summary>
        private static void pd_PrintPage(System.Object sender,
             System.Drawing.Printing.PrintPageEventArgs ev)
        {
            Font drawFont = new Font("Arial", 12);

            PageSettings settings = new PageSettings();
            double width, height;
            Rectangle chartRect;

            // Page height drives the horizontal measures and page width the vertical ones. With
            // bounds of 850 wide by 1400 high, the chart rectangle is at (40,60) and is 1260 by
            // 748, with text at (100,40) and (100,790).
            height = settings.Bounds.Height;
            width = settings.Bounds.Width;
            chartRect = new Rectangle(Convert.ToInt32(height * 40 / 1400),
                Convert.ToInt32(width * 60 / 850),
                Convert.ToInt32(height - height * 0.1),
                Convert.ToInt32(width - width * 0.12));

            ev.Graphics.DrawString("Printed at: " + DateTime.Now.ToString(), drawFont, Brushes.Black, Convert.ToInt32(height * 100 / 1400), Convert.ToInt32(width * 40 / 850));
            // Renders the chart into the given rectangle on the printer graphics, between the two
            // text lines.
            cChartToPrint.Printing.PrintPaint(ev.Graphics, chartRect);
            ev.Graphics.DrawString("Database Name: " + sDatabaseNameToPrint, drawFont, Brushes.Black, Convert.ToInt32(height * 100 / 1400), Convert.ToInt32(width * 790 / 850));
            // A new font is created on every page, so it is released here once drawing is done.
            drawFont.Dispose();
        }
    }

}
