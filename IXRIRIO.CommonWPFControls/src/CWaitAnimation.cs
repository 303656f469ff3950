using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace IXRIRIO.CommonWPFControls
{
    /// <summary>
    /// A turning ring segment that shows that something is going on. It turns only while it is
    /// visible; roundTime is the time of one full turn in milliseconds.
    /// </summary>
    public class CWaitAnimation : UserControl
    {
        public static readonly DependencyProperty roundTimeProperty = DependencyProperty.Register(
            "roundTime",
            typeof(int),
            typeof(CWaitAnimation),
            new FrameworkPropertyMetadata(1000, roundTimePropertyChanged));

        private RotateTransform m_rotateTransform = new RotateTransform();

        public CWaitAnimation()
        {
            MinWidth = 16;
            MinHeight = 16;

            Ellipse ring = new Ellipse();
            ring.Stroke = new LinearGradientBrush(Colors.SteelBlue, Colors.Transparent, 0.0);
            ring.StrokeThickness = 3;
            ring.RenderTransformOrigin = new Point(0.5, 0.5);
            ring.RenderTransform = m_rotateTransform;
            Content = ring;

            IsVisibleChanged += CWaitAnimation_IsVisibleChanged;
        }

        public int roundTime
        {
            get { return (int)GetValue(roundTimeProperty); }
            set { SetValue(roundTimeProperty, value); }
        }

        private static void roundTimePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CWaitAnimation waitAnimation = (CWaitAnimation)d;
            if (waitAnimation.IsVisible)
                waitAnimation.startAnimation();
        }

        private void CWaitAnimation_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
                startAnimation();
            else
                m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, null);
        }

        private void startAnimation()
        {
            DoubleAnimation animation = new DoubleAnimation(0, 360, TimeSpan.FromMilliseconds(Math.Max(1, roundTime)));
            animation.RepeatBehavior = RepeatBehavior.Forever;
            m_rotateTransform.BeginAnimation(RotateTransform.AngleProperty, animation);
        }
    }
}
