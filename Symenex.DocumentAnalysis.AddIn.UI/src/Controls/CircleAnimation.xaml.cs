using System;
using System.Windows;
using System.Windows.Controls;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    ///   Interaction logic for CircleAnimation.xaml
    /// </summary>
    public partial class CircleAnimation : UserControl
    {
        /// <summary>
        /// Callbacks do not run for default values, so the angle and arc are computed here once.
        /// With the defaults 65 and 100 the angle is 234 degrees.
        /// </summary>
        public CircleAnimation()
        {
            this.InitializeComponent();
            this.Angle = (this.Value * 360 / this.Maximum);
            this.RenderArc();
        }

        public double Maximum
        {
            get { return (double)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        public int Radius
        {
            get { return (int)this.GetValue(RadiusProperty); }
            set { this.SetValue(RadiusProperty, value); }
        }

        public double Thickness
        {
            get { return (double) this.GetValue(ThicknessProperty); }
            set { this.SetValue(ThicknessProperty, value);}
        }

        public double Value
        {
            get { return (double)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public double Angle
        {
            set { this.SetValue(AngleProperty, value); }
            get { return (double) this.GetValue(AngleProperty); }
        }

        /// <summary>
        /// Converts Value to degrees. For example, Value 25 with Maximum 100 gives 90. A Maximum of
        /// 0 gives a full 360 instead of dividing by zero.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var circleAnimation = (CircleAnimation)sender;
            circleAnimation.Angle = circleAnimation.Maximum == 0 ? 360 : circleAnimation.Value * 360 / circleAnimation.Maximum;
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var circleAnimation = (CircleAnimation)sender;
            circleAnimation.RenderArc();
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
          typeof(double), typeof(CircleAnimation), new PropertyMetadata((double)65, OnValueChanged));

        /// <summary>
        /// Thickness has no change callback, so a new value only takes effect at the next arc
        /// render.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register("Thickness", 
          typeof(double), typeof(CircleAnimation), new PropertyMetadata((double)5));

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("Radius", 
          typeof(int), typeof(CircleAnimation), new PropertyMetadata(25, OnPropertyChanged));

        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle",
          typeof(double), typeof(CircleAnimation), new PropertyMetadata((double)120, OnPropertyChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
          typeof(double), typeof(CircleAnimation), new PropertyMetadata((double)100, OnValueChanged));

        /// <summary>
        /// Draw Arc from (0,0) with respect to (Radius,Radius) with angle = @Angle
        /// </summary>
        public void RenderArc()
        {
            // vertices
            var startPoint = new Point(this.Radius, 0);
            // Shifts the endpoint from a center at the origin to the center (Radius, Radius),
            // which matches the start point at the top.
            var endPoint = ComputeCartesianCoordinate(this.Angle, this.Radius);
            endPoint.X += Radius;
            endPoint.Y += Radius;

            // we need space large enough to accommodate Radius for arc
            this.PathRoot.Width = Radius * 2 + this.Thickness;
            this.PathRoot.Height = Radius * 2 + this.Thickness;

            this.PathRoot.Margin = new Thickness(this.Thickness, this.Thickness, 0, 0); // leave space for thickness

            // An arc past 180 degrees needs the large-arc flag, or the shorter of the two possible
            // arcs would be drawn.
            var isLargeArc = this.Angle > 180; // as per the spec
            var outerArc = new Size(this.Radius, this.Radius);
            // path the two vertices
            this.PathFigure.StartPoint = startPoint; // change starting point
                                                     // we are constructing full circle in cases where start and end point overlap, 
                                                     //avoid it as it will construct full circle
            if (this.Maximum != 0 // if they are not zero then indicator should also be visiable
                && startPoint.X == Math.Round(endPoint.X) // rounding to avoid floating point error/loss precision
                && startPoint.Y == Math.Round(endPoint.Y))
            {
                // When the start and end points coincide, as at 360 degrees, the arc would draw
                // nothing. The tiny offset keeps an almost full circle visible.
                endPoint.X -= 0.01;
            }


            // path end point
            this.ArcSegment.Point = endPoint;
            // bounding box for the arc.
            // ellipse i.e. both x, and y side radius are same.
            this.ArcSegment.Size = outerArc;
            // if angle is way more than 180 draw large arc in clockwise direction
            this.ArcSegment.IsLargeArc = isLargeArc;
        }

        /// <summary>
        /// Angle 0 points up because of the 90 degree shift, and angles grow clockwise in screen
        /// coordinates. For example, 90 degrees at radius 25 gives (25, 0), relative to the center.
        /// </summary>
        private static Point ComputeCartesianCoordinate(double angle, double radius)
        {
            // convert to radians
            var angleRad = (Math.PI / 180.0) * (angle - (90));

            var x = radius * Math.Cos(angleRad);
            var y = radius * Math.Sin(angleRad);

            return new Point(x, y);
        }
    }
}
