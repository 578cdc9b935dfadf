/*
 * Declares a ring chart's size, fill and colour settings as dependency properties so markup can
 * bind, style and animate them, and turns the end of an animation into a bubbling routed event.
 * None of the code here reads these properties; they only store values that bindings can use. When
 * Timeline_OnCompleted runs it raises AnimationCompleted, which travels up the element tree so a
 * container can react without holding a reference to this control.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    /// <summary>
    /// Interaction logic for DonutControl.xaml
    /// </summary>
    public partial class DonutControl
    {
        /// <summary>
        /// Radius is registered as int while Thickness, FillValue and Maximum are double, so
        /// SetValue with a double on Radius throws an ArgumentException; the defaults are 50, 20,
        /// 50 and 100.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register(nameof(Radius), typeof(int), typeof(DonutControl), new PropertyMetadata(50));

        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register(nameof(Thickness), typeof(double), typeof(DonutControl), new PropertyMetadata(20.0d));
        
        public static readonly DependencyProperty IsAnimateProperty =
         DependencyProperty.Register(nameof(IsAnimate), typeof(bool), typeof(DonutControl), new PropertyMetadata(true));

        public static readonly DependencyProperty FillValueProperty =
            DependencyProperty.Register(nameof(FillValue), typeof(double), typeof(DonutControl), new PropertyMetadata(50d));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register(nameof(Maximum), typeof(double), typeof(DonutControl), new PropertyMetadata(100.0d));

        /// <summary>
        /// Bubble routing means handlers attached on any ancestor, not only on this control,
        /// receive the event; the AnimationCompleted add and remove accessors forward to AddHandler
        /// and RemoveHandler on this registration.
        /// </summary>
        public static readonly RoutedEvent AnimationCompletedEvent =
        EventManager.RegisterRoutedEvent(nameof(AnimationCompleted), RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            typeof(DonutControl));

        /// <summary>
        /// The three brush properties are typed SolidColorBrush, so gradient or image brushes are
        /// rejected, and all start as null until a caller or style assigns them.
        /// </summary>
        public static readonly DependencyProperty ColorBackgroundProperty =
            DependencyProperty.Register(nameof(ColorBackground), typeof(SolidColorBrush), typeof(DonutControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ColorBorderProperty =
            DependencyProperty.Register(nameof(ColorBorder), typeof(SolidColorBrush), typeof(DonutControl), new PropertyMetadata(null));

        public static readonly DependencyProperty ColorFillProperty =
            DependencyProperty.Register(nameof(ColorFill), typeof(SolidColorBrush), typeof(DonutControl), new PropertyMetadata(null));

        public DonutControl()
        {
            this.InitializeComponent();
        }

        public SolidColorBrush ColorFill
        {
            get => (SolidColorBrush) GetValue(ColorFillProperty);
            set => SetValue(ColorFillProperty, value);
        }

        public SolidColorBrush ColorBorder
        {
            get => (SolidColorBrush) GetValue(ColorBorderProperty);
            set => SetValue(ColorBorderProperty, value);
        }

        public SolidColorBrush ColorBackground
        {
            get => (SolidColorBrush) GetValue(ColorBackgroundProperty);
            set => SetValue(ColorBackgroundProperty, value);
        }

        public int Radius
        {
            get { return (int) GetValue(RadiusProperty); }
            set { SetValue(RadiusProperty, value); }
        }

        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }

        public bool IsAnimate
        {
            get { return (bool)GetValue(IsAnimateProperty); }
            set { SetValue(IsAnimateProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }
        public double FillValue
        {
            get { return (double)GetValue(FillValueProperty); }
            set { SetValue(FillValueProperty, value); }
        }

        public event RoutedEventHandler AnimationCompleted
        {
            add => AddHandler(AnimationCompletedEvent, value);
            remove => RemoveHandler(AnimationCompletedEvent, value);
        }

        /// <summary>
        /// Matches the (object, EventArgs) shape of a timeline's Completed event and converts it
        /// into a routed event whose source is this control, so a RoutedEventArgs handler such as
        /// RiskAssessmentTileControl.DonutControl_OnAnimationCompleted can receive it.
        /// </summary>
        private void Timeline_OnCompleted(object sender, EventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(AnimationCompletedEvent));
        }
    }
}
