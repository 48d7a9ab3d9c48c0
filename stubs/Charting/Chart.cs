/*
 * Stand-in for the Windows Forms chart control (System.Windows.Forms.DataVisualization.Charting), whose Mono
 * copy throws NotImplementedException. Only the members that 004_nsDBView's cChart and its window use: a plain
 * GDI+ line plot of the first chart area with its axes (automatic range from the data when Minimum/Maximum
 * are NaN), zoom views, value-to-pixel mapping, cursors that a click sets, line annotations and PrintPaint.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Line }

    public enum LineAnchorCapStyle { None, Arrow }

    public class ChartElement
    {
        internal Chart Chart;

        internal void Changed()
        {
            if( Chart != null ) Chart.Invalidate();
        }
    }

    public class ElementCollection<T> : Collection<T> where T : ChartElement
    {
        readonly Chart chart;

        internal ElementCollection( Chart chart ) { this.chart = chart; }

        protected override void InsertItem( int index, T item )
        {
            item.Chart = chart;
            base.InsertItem( index, item );
            item.Changed();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            chart.Invalidate();
        }
    }

    public class ChartArea : ChartElement
    {
        public ChartArea()
        {
            AxisX = new Axis( this, true );
            AxisY = new Axis( this, false );
            CursorX = new Cursor( AxisX );
            CursorY = new Cursor( AxisY );
        }

        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public Cursor CursorX { get; }
        public Cursor CursorY { get; }
    }

    public class Axis
    {
        internal readonly ChartArea Area;
        internal readonly bool IsX;
        double minimum = double.NaN, maximum = double.NaN;

        internal Axis( ChartArea area, bool isX )
        {
            Area = area;
            IsX = isX;
            ScaleView = new AxisScaleView( this );
        }

        // NaN sets the automatic range, which the getters then return
        public double Minimum { get { return double.IsNaN( minimum ) ? Area.Chart.AutoRange( IsX )[0] : minimum; } set { minimum = value; Area.Changed(); } }
        public double Maximum { get { return double.IsNaN( maximum ) ? Area.Chart.AutoRange( IsX )[1] : maximum; } set { maximum = value; Area.Changed(); } }
        public AxisScaleView ScaleView { get; }
        public AxisScrollBar ScrollBar { get; } = new AxisScrollBar();
        public LabelStyle LabelStyle { get; } = new LabelStyle();

        public double ValueToPixelPosition( double value )
        {
            return Area.Chart.Map( this, Area.Chart.ClientRectangle )( value );
        }
    }

    public class AxisScaleView
    {
        readonly Axis axis;
        readonly List<double[]> views = new List<double[]>();

        internal AxisScaleView( Axis axis ) { this.axis = axis; }

        public bool Zoomable { get; set; }
        public double ViewMinimum { get { return views.Count > 0 ? views[views.Count - 1][0] : axis.Minimum; } }
        public double ViewMaximum { get { return views.Count > 0 ? views[views.Count - 1][1] : axis.Maximum; } }

        public void Zoom( double viewStart, double viewEnd )
        {
            views.Add( new[] { viewStart, viewEnd } );
            axis.Area.Changed();
        }

        // undoes the last numberOfViews zooms; 0 undoes them all
        public void ZoomReset( int numberOfViews )
        {
            int count = numberOfViews <= 0 ? views.Count : Math.Min( numberOfViews, views.Count );
            views.RemoveRange( views.Count - count, count );
            axis.Area.Changed();
        }
    }

    public class AxisScrollBar
    {
        /// <summary>
        /// Stored only: this stub draws no scroll bar, while the library shows one on a zoomed
        /// axis.
        /// </summary>
        public bool IsPositionedInside { get; set; }
    }

    public class LabelStyle
    {
        public string Format { get; set; } = "";
    }

    public class Cursor
    {
        internal readonly Axis Axis;
        double position = double.NaN;

        internal Cursor( Axis axis ) { Axis = axis; }

        public double Position { get { return position; } set { position = value; Axis.Area.Changed(); } }
        public bool IsUserEnabled { get; set; }
        /// <summary>
        /// Stored only: a drag selects nothing here, while in the library this lets the user select
        /// a range with the mouse.
        /// </summary>
        public bool IsUserSelectionEnabled { get; set; }
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>
        /// Returns the new point; the library's AddXY returns the point's index.
        /// </summary>
        public DataPoint AddXY( double xValue, double yValue )
        {
            DataPoint point = new DataPoint { XValue = xValue, YValues = new[] { yValue } };
            Add( point );
            return point;
        }
    }

    public class Series : ChartElement
    {
        bool enabled = true;

        public string Name { get; set; }
        public Color Color { get; set; }
        public bool IsVisibleInLegend { get; set; }
        public bool IsXValueIndexed { get; set; }
        public SeriesChartType ChartType { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();
        public bool Enabled { get { return enabled; } set { enabled = value; Changed(); } }

        internal double X( int index )
        {
            return IsXValueIndexed ? index : Points[index].XValue;
        }
    }

    public class LineAnnotation : ChartElement
    {
        public string Name { get; set; }
        public bool IsSizeAlwaysRelative { get; set; } = true;
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
        public double AnchorX { get; set; }
        public double AnchorY { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int LineWidth { get; set; } = 1;
        public LineAnchorCapStyle StartCap { get; set; }
        public LineAnchorCapStyle EndCap { get; set; }
    }

    public class PrintingManager
    {
        readonly Chart chart;

        internal PrintingManager( Chart chart ) { this.chart = chart; }

        // drawn as an image: Mono's printer graphics places text and lines at different scales
        public void PrintPaint( Graphics graphics, Rectangle position )
        {
            using( Bitmap image = new Bitmap( position.Width, position.Height ) )
            {
                using( Graphics g = Graphics.FromImage( image ) )
                    chart.Draw( g, new Rectangle( Point.Empty, position.Size ) );
                graphics.DrawImage( image, position );
            }
        }
    }

    public class Chart : Control
    {
        public Chart()
        {
            SetStyle( ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true );
            BackColor = Color.White;
            ChartAreas = new ElementCollection<ChartArea>( this );
            Series = new ElementCollection<Series>( this );
            Annotations = new ElementCollection<LineAnnotation>( this );
            Printing = new PrintingManager( this );
        }

        public ElementCollection<ChartArea> ChartAreas { get; }
        public ElementCollection<Series> Series { get; }
        public ElementCollection<LineAnnotation> Annotations { get; }
        public PrintingManager Printing { get; }

        // the data's range over the enabled series (whole numbers for Y), 0..1 when there is none
        internal double[] AutoRange( bool isX )
        {
            double min = double.MaxValue, max = double.MinValue;
            foreach( Series series in Series )
                for( int i = 0; series.Enabled && i < series.Points.Count; i++ )
                {
                    double value = isX ? series.X( i ) : series.Points[i].YValues[0];
                    min = Math.Min( min, value );
                    max = Math.Max( max, value );
                }
            if( min > max ) return new double[] { 0, 1 };
            if( !isX ) { min = Math.Floor( min ); max = Math.Ceiling( max ); }
            return new[] { min, max > min ? max : min + 1 };
        }

        static RectangleF Plot( Rectangle bounds )
        {
            return new RectangleF( bounds.Left + 60, bounds.Top + 15, Math.Max( bounds.Width - 80, 1 ), Math.Max( bounds.Height - 45, 1 ) );
        }

        // value to pixel over the axis's view, which is found once
        internal Func<double, float> Map( Axis axis, Rectangle bounds )
        {
            RectangleF plot = Plot( bounds );
            double min = axis.ScaleView.ViewMinimum, max = axis.ScaleView.ViewMaximum;
            return value =>
            {
                double part = max > min ? ( value - min ) / ( max - min ) : 0;
                return (float)( axis.IsX ? plot.Left + part * plot.Width : plot.Bottom - part * plot.Height );
            };
        }

        double PixelToValue( Axis axis, double pixel, Rectangle bounds )
        {
            RectangleF plot = Plot( bounds );
            double min = axis.ScaleView.ViewMinimum, max = axis.ScaleView.ViewMaximum;
            double part = axis.IsX ? ( pixel - plot.Left ) / plot.Width : ( plot.Bottom - pixel ) / plot.Height;
            return min + part * ( max - min );
        }

        // a click inside the plot moves each user-enabled cursor there (interval 1)
        protected override void OnMouseDown( MouseEventArgs e )
        {
            if( ChartAreas.Count > 0 && Plot( ClientRectangle ).Contains( e.Location ) )
            {
                ChartArea area = ChartAreas[0];
                if( area.CursorX.IsUserEnabled ) area.CursorX.Position = Math.Round( PixelToValue( area.AxisX, e.X, ClientRectangle ) );
                if( area.CursorY.IsUserEnabled ) area.CursorY.Position = Math.Round( PixelToValue( area.AxisY, e.Y, ClientRectangle ) );
            }
            base.OnMouseDown( e );
        }

        protected override void OnPaint( PaintEventArgs e )
        {
            Draw( e.Graphics, ClientRectangle );
        }

        internal void Draw( Graphics g, Rectangle bounds )
        {
            g.FillRectangle( Brushes.White, bounds );
            if( ChartAreas.Count == 0 ) return;
            ChartArea area = ChartAreas[0];
            RectangleF plot = Plot( bounds );
            DrawAxis( g, area.AxisX, bounds, plot );
            DrawAxis( g, area.AxisY, bounds, plot );
            GraphicsState state = g.Save();
            g.SetClip( plot );
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Func<double, float> x = Map( area.AxisX, bounds ), y = Map( area.AxisY, bounds );
            foreach( Series series in Series )
            {
                if( !series.Enabled || series.Points.Count < 2 ) continue;
                PointF[] points = new PointF[series.Points.Count];
                for( int i = 0; i < points.Length; i++ )
                    points[i] = new PointF( x( series.X( i ) ), y( series.Points[i].YValues[0] ) );
                // A series with no color is drawn black here; the library gives it a color from
                // its palette.
                using( Pen pen = new Pen( series.Color.IsEmpty ? Color.Black : series.Color ) )
                    g.DrawLines( pen, points );
            }
            // Only CursorX is drawn in this stub; the library draws the Y cursor as well.
            if( !double.IsNaN( area.CursorX.Position ) )
                g.DrawLine( Pens.Red, x( area.CursorX.Position ), plot.Top, x( area.CursorX.Position ), plot.Bottom );
            foreach( LineAnnotation line in Annotations )
            {
                if( line.AxisX == null || line.AxisY == null ) continue;
                Func<double, float> lineX = Map( line.AxisX, bounds ), lineY = Map( line.AxisY, bounds );
                using( Pen pen = new Pen( Color.Black, line.LineWidth ) )
                {
                    if( line.StartCap == LineAnchorCapStyle.Arrow ) pen.StartCap = LineCap.ArrowAnchor;
                    if( line.EndCap == LineAnchorCapStyle.Arrow ) pen.EndCap = LineCap.ArrowAnchor;
                    // Width and Height are always taken in axis units, whatever
                    // IsSizeAlwaysRelative says; in the library, with it true (the default), they
                    // are relative to the chart, not to the axes.
                    g.DrawLine( pen, lineX( line.X ), lineY( line.Y ), lineX( line.X + line.Width ), lineY( line.Y + line.Height ) );
                }
            }
            g.Restore( state );
            g.DrawRectangle( Pens.Black, plot.X, plot.Y, plot.Width, plot.Height );
        }

        // grid lines and labels at a round step, about eight of them
        void DrawAxis( Graphics g, Axis axis, Rectangle bounds, RectangleF plot )
        {
            double min = axis.ScaleView.ViewMinimum, max = axis.ScaleView.ViewMaximum;
            if( !( max > min ) ) return;
            double step = Math.Pow( 10, Math.Floor( Math.Log10( ( max - min ) / 8 ) ) );
            foreach( double factor in new double[] { 1, 2, 5, 10 } )
                if( ( max - min ) / ( step * factor ) <= 10 ) { step *= factor; break; }
            Func<double, float> map = Map( axis, bounds );
            for( double value = Math.Ceiling( min / step ) * step; value <= max; value += step )
            {
                float pixel = map( value );
                string label = value.ToString( axis.LabelStyle.Format );
                if( axis.IsX )
                {
                    g.DrawLine( Pens.LightGray, pixel, plot.Top, pixel, plot.Bottom );
                    g.DrawString( label, Font, Brushes.Black, pixel - g.MeasureString( label, Font ).Width / 2, plot.Bottom + 4 );
                }
                else
                {
                    g.DrawLine( Pens.LightGray, plot.Left, pixel, plot.Right, pixel );
                    SizeF size = g.MeasureString( label, Font );
                    g.DrawString( label, Font, Brushes.Black, plot.Left - size.Width - 4, pixel - size.Height / 2 );
                }
            }
        }
    }
}
