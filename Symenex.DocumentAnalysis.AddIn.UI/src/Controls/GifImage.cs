/*
 * Plays an animated GIF inside an Image by decoding every frame and animating an integer frame
 * index over them forever. Setting Source or GifSource runs Initialize, which builds the decoder
 * and an Int32Animation and shows frame 0; each animated FrameIndex value then swaps the displayed
 * frame in ChangingFrameIndex. Playback starts through AutoStart, StartAnimation or becoming
 * Visible, and stops through StopAnimation or becoming hidden or collapsed. The decoder, the
 * animation and _isInitialized are shared state that Initialize must fill before a frame index can
 * be shown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Symenex.DocumentAnalysis.AddIn.UI.Controls
{
    internal class GifImage : Image
    {
        private bool _isInitialized;
        private GifBitmapDecoder _gifDecoder;
        private Int32Animation _animation;

        public static readonly DependencyProperty SpeedRationProperty;
        public static readonly DependencyProperty SourceProperty;
        public static readonly DependencyProperty FrameIndexProperty;
        public static readonly DependencyProperty AutoStartProperty;
        public static readonly DependencyProperty GifSourceProperty;

        static GifImage()
        {
            SpeedRationProperty = DependencyProperty.Register("SpeedRation", typeof(double), typeof(GifImage),
            new PropertyMetadata((double)30));

            // This Source is a separate property registered on GifImage that hides Image.Source,
            // so the picture actually drawn is the base Image.Source that Initialize and
            // ChangingFrameIndex write.
            SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(GifImage),
            new PropertyMetadata(null, (o, args) => ((GifImage)o).Initialize()));

            FrameIndexProperty = DependencyProperty.Register("FrameIndex", typeof(int), typeof(GifImage),
                new UIPropertyMetadata(0, ChangingFrameIndex));

            AutoStartProperty = DependencyProperty.Register("AutoStart", typeof(bool), typeof(GifImage),
                new UIPropertyMetadata(false, AutoStartPropertyChanged));

            GifSourceProperty = DependencyProperty.Register("GifSource", typeof(string), typeof(GifImage),
                new UIPropertyMetadata(string.Empty, GifSourcePropertyChanged));

            VisibilityProperty.OverrideMetadata(
                typeof(GifImage), new FrameworkPropertyMetadata(VisibilityPropertyChanged));
        }

        /// <summary>
        /// Source, or GifSource when Source is unset, must hold an absolute URI in its string form,
        /// otherwise the Uri constructor throws.
        /// </summary>
        private void Initialize()
        {
            var source = Source != null ? Source.ToString() : GifSource;
            if (string.IsNullOrEmpty(source))
                return;

            // HasAnimatedProperties keeps a running animation playing after the source is
            // replaced; stopping first keeps the old animation from indexing into the new
            // decoder's frames.
            var wasAnimating = HasAnimatedProperties;
            StopAnimation();

            var uriSource = new Uri(source, UriKind.Absolute);

            _gifDecoder = new GifBitmapDecoder(uriSource, BitmapCreateOptions.PreservePixelFormat,
                BitmapCacheOption.Default);

            // Duration is Frames.Count / SpeedRation seconds, split into whole seconds and
            // milliseconds; with 45 frames at the default 30, 45/30 gives 1 second and (1.5 - 1) *
            // 1000 gives 500 ms. SpeedRation below 1 truncates to 0 and the integer division
            // throws.
            _animation = new Int32Animation(0, _gifDecoder.Frames.Count - 1,
                new Duration(new TimeSpan(0, 0, 0, _gifDecoder.Frames.Count / (int)SpeedRation,
                    (int)((_gifDecoder.Frames.Count / SpeedRation - _gifDecoder.Frames.Count / (int)SpeedRation) * 1000))))
                    { RepeatBehavior = RepeatBehavior.Forever };

            base.Source = _gifDecoder.Frames[0];

            _isInitialized = true;

            if (wasAnimating || AutoStart)
                BeginAnimation(FrameIndexProperty, _animation);
        }

        public double SpeedRation
        {
            get => (double)GetValue(SpeedRationProperty);
            set => SetValue(SpeedRationProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public int FrameIndex
        {
            get => (int)GetValue(FrameIndexProperty);
            set => SetValue(FrameIndexProperty, value);
        }

        private static void VisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if ((Visibility)e.NewValue == Visibility.Visible)
            {
                ((GifImage) sender).StartAnimation();
                return;
            }
            ((GifImage) sender).StopAnimation();
        }

        private static void ChangingFrameIndex(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
        {
            // Needs _gifDecoder set by Initialize; the animation keeps the index within 0 to
            // Frames.Count - 1.
            var gifImage = (GifImage)obj;
            ((Image)gifImage).Source = gifImage._gifDecoder.Frames[(int)ev.NewValue];
        }

        public bool AutoStart
        {
            get => (bool)GetValue(AutoStartProperty);
            set => SetValue(AutoStartProperty, value);
        }

        private static void AutoStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only true starts playback; setting AutoStart back to false does not stop it.
            if ((bool)e.NewValue)
                ((GifImage)sender).StartAnimation();
        }

        public string GifSource
        {
            get => (string)GetValue(GifSourceProperty);
            set => SetValue(GifSourceProperty, value);
        }

        private static void GifSourcePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            ((GifImage)sender).Initialize();
        }

        public void StartAnimation()
        {
            // With no source, Initialize returns early, _animation stays null, and BeginAnimation
            // with null only clears any running animation.
            if (!_isInitialized)
                this.Initialize();

            BeginAnimation(FrameIndexProperty, _animation);
        }

        public void StopAnimation()
        {
            BeginAnimation(FrameIndexProperty, null);
        }
    }
}
