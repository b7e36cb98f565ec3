/*
 * Control that pulses the opacity of whatever brush is assigned to its Brush property.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;



namespace AnimeoGUIControls
{
    public class BrushAnimationHelper : Control
    {
        public BrushAnimationHelper()
        {
        }

        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(BrushAnimationHelper), new UIPropertyMetadata(new PropertyChangedCallback(BrushChanged)));

        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

        }

        private static void BrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Each non-null new Brush starts a storyboard on this control's Brush.Opacity: 1 at 0
            // s, 0.65 at 0.75 s and back to 1 at 1.5 s. AutoReverse then plays that backwards, so
            // one cycle lasts 3 s, and RepeatBehavior.Forever keeps it running. Setting Brush to
            // null starts nothing.
            if (e.NewValue != e.OldValue && e.NewValue != null)
            {
                DoubleAnimationUsingKeyFrames kf = new DoubleAnimationUsingKeyFrames();
                kf.KeyFrames.Add(new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
                kf.KeyFrames.Add(new SplineDoubleKeyFrame(0.65, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.75))));
                kf.KeyFrames.Add(new SplineDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(1.5))));
                Storyboard sb = new Storyboard();
                sb.RepeatBehavior = RepeatBehavior.Forever;
                sb.AutoReverse = true;

                sb.Children.Add(kf);
                Storyboard.SetTarget(kf, d);
                Storyboard.SetTargetProperty(kf, new PropertyPath("Brush.Opacity"));
                sb.Begin();
            } 
        }
    }
}
