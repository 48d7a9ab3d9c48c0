/*
 * Tests the chart helpers on a 600x400 chart set up as the viewer's window sets it up: turning a
 * table into series, hiding a series, click zoom in and out, the arrow cursor that pans the view,
 * and clearing the zoom with fixed or automatic Y limits. table builds rows whose values are known
 * multiples of the index, so the expected points and view limits can be worked out.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using nsChart;
using nsSettings;
using Xunit;

namespace Tests.nsDBView
{
    [Collection( "WinForms" )]
    public class ChartTests
    {
        // a 600x400 chart (the stand-in's plot: x 60..580, y 15..370) as the window sets it up
        static Chart new_chart()
        {
            // The mouse positions in the tests are pixels, so they hold only for this size.
            Chart chart = new Chart { Size = new Size( 600, 400 ) };
            chart.ChartAreas.Add( new ChartArea() );
            cChart.vInitializeSettings( chart );
            cChart.vEnableZoom( chart );
            cChart.vAddArrowCursor( chart );
            return chart;
        }

        // Index 0..100 and the given series, each row's values = the index times the column's factor
        static DataTable table( params string[] sSeries )
        {
            DataTable dt = new DataTable();
            dt.Columns.Add( "Index", typeof( int ) );
            foreach( string sName in sSeries )
                dt.Columns.Add( sName, typeof( double ) );
            for( int i = 0; i <= 100; i++ )
                dt.Rows.Add( new object[] { i }.Concat( sSeries.Select( ( s, n ) => (object)( i * ( n + 1.0 ) ) ) ).ToArray() );
            return dt;
        }

        static double[] view( Axis axis )
        {
            // The axis's visible range as { minimum, maximum }.
            return new[] { axis.ScaleView.ViewMinimum, axis.ScaleView.ViewMaximum };
        }

        [Fact]
        public void the_columns_after_the_index_become_series_in_the_colours_of_the_shown_setup_entries()
        {
            Chart chart = new_chart();
            cChart.strDisplaySetup xSetup = cSettings.xDefaultDisplaySetup();
            xSetup.bDisplaySeries[1] = false;
            xSetup.cSeriesColor[0] = Color.Red;
            xSetup.cSeriesColor[1] = Color.Green;
            xSetup.cSeriesColor[2] = Color.Blue;
            ProgressBar progressBar = new ProgressBar();

            cChart.vDisplayDataOnChart( chart, table( "A", "C" ), xSetup, progressBar );

            Assert.Equal( new[] { "A", "C" }, chart.Series.Select( s => s.Name ) );
            // Red and Blue, skipping Green: the columns take the colours of the shown setup
            // entries 0 and 2, and hidden entry 1 is passed over.
            Assert.Equal( new[] { Color.Red, Color.Blue }, chart.Series.Select( s => s.Color ) );
            Assert.Equal( 101, chart.Series[1].Points.Count );
            Assert.Equal( 200, chart.Series[1].Points[100].YValues[0] );
            // The progress bar ends back at 0.
            Assert.Equal( 0, progressBar.Value );

            cChart.vShowHideSeries( false, chart, 2, xSetup );   // setup entry 2 is the chart's second series
            Assert.True( chart.Series[0].Enabled );
            Assert.False( chart.Series[1].Enabled );
        }

        [Fact]
        public void a_table_without_rows_gives_empty_series()
        {
            Chart chart = new_chart();
            DataTable dt = table( "A" );
            // The column stays but the rows are gone, so there is one series with no points.
            dt.Rows.Clear();
            cChart.vDisplayDataOnChart( chart, dt, cSettings.xDefaultDisplaySetup(), new ProgressBar() );
            Assert.Empty( chart.Series.Single().Points );
        }

        [Fact]
        public void zoom_in_and_out_around_the_click_fit_and_the_arrow_cursor()
        {
            Chart chart = new_chart();
            cChart.vDisplayDataOnChart( chart, table( "A" ), cSettings.xDefaultDisplaySetup(), new ProgressBar() );

            cChart.vZoomIn( 2, 2, chart, new MouseEventArgs( MouseButtons.Left, 1, 320, 192, 0 ) );   // at (50, 50)
            // A factor of 2 halves the X range of 100 around the clicked 50, giving 25..75.
            Assert.Equal( new double[] { 25, 75 }, view( chart.ChartAreas[0].AxisX ) );
            Assert.Equal( new double[] { 25, 76 }, view( chart.ChartAreas[0].AxisY ) );

            cChart.vZoomIn( 2, 2, chart, new MouseEventArgs( MouseButtons.Left, 1, 30, 192, 0 ) );    // left of the plot: nothing
            Assert.Equal( new double[] { 25, 75 }, view( chart.ChartAreas[0].AxisX ) );

            // Doubling the width about 100 would reach 150; the view is kept within the data,
            // 0..100.
            cChart.vZoomOut( 2, 2, chart, new MouseEventArgs( MouseButtons.Right, 1, 580, 192, 0 ) ); // at the right edge: kept inside the data
            Assert.Equal( new double[] { 0, 100 }, view( chart.ChartAreas[0].AxisX ) );

            cChart.vZoomIn( 2, 2, chart, new MouseEventArgs( MouseButtons.Left, 1, 320, 192, 0 ) );
            chart.ChartAreas[0].CursorX.Position = 90;
            cChart.vSetArrowCursor( chart );
            LineAnnotation arrow = chart.Annotations.Single();
            Assert.InRange( 90, view( chart.ChartAreas[0].AxisX )[0], view( chart.ChartAreas[0].AxisX )[1] );
            Assert.Equal( 90, arrow.X );
            Assert.Equal( 51, arrow.Height );
            // The cursor at 90 lay outside 25..75, so the view moved until 90 is at its right
            // edge, keeping the width of 50.
            Assert.Equal( new double[] { 40, 90 }, view( chart.ChartAreas[0].AxisX ) );   // panned, as wide as before
            chart.ChartAreas[0].CursorX.Position = 10;
            cChart.vSetArrowCursor( chart );
            // For a cursor left of the view, it lands at the left edge instead.
            Assert.Equal( new double[] { 10, 60 }, view( chart.ChartAreas[0].AxisX ) );

            cChart.vClearZoomYLimits( chart, 10, 90 );
            Assert.Equal( new double[] { 0, 100 }, view( chart.ChartAreas[0].AxisX ) );
            // X goes back to the whole data, while Y takes the given limits.
            Assert.Equal( new double[] { 10, 90 }, view( chart.ChartAreas[0].AxisY ) );

            cChart.vClearZoomYAuto( chart );
            // Automatic Y goes back to the data's range.
            Assert.Equal( new double[] { 0, 100 }, view( chart.ChartAreas[0].AxisY ) );
        }
    }
}
