using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace TrueSuite.Controls
{
    /// <summary>
    /// A key-ignoring ScrollViewer whose offsets can be animated. The offsets themselves are
    /// read-only, so the animation runs on two helper properties that scroll on every change.
    /// </summary>
    class AnimatedScrollViewer : ScrollViewerEx
    {
        private static readonly DependencyProperty AnimatedHorizontalOffsetProperty =
            DependencyProperty.Register("AnimatedHorizontalOffset", typeof(double), typeof(AnimatedScrollViewer),
                new PropertyMetadata(0.0, (d, e) => ((ScrollViewer)d).ScrollToHorizontalOffset((double)e.NewValue)));

        private static readonly DependencyProperty AnimatedVerticalOffsetProperty =
            DependencyProperty.Register("AnimatedVerticalOffset", typeof(double), typeof(AnimatedScrollViewer),
                new PropertyMetadata(0.0, (d, e) => ((ScrollViewer)d).ScrollToVerticalOffset((double)e.NewValue)));

        /// <summary>
        /// Scrolls from the current offsets to the given ones; offsets past the extent are clamped
        /// by the ScrollViewer.
        /// </summary>
        public void AnimateScroll(double horizontalOffset, double verticalOffset)
        {
            Duration duration = TimeSpan.FromSeconds(0.3);
            BeginAnimation(AnimatedHorizontalOffsetProperty, new DoubleAnimation(HorizontalOffset, horizontalOffset, duration));
            BeginAnimation(AnimatedVerticalOffsetProperty, new DoubleAnimation(VerticalOffset, verticalOffset, duration));
        }
    }
}
