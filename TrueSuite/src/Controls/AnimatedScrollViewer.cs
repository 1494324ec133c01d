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
            DoubleAnimation horizontal = new DoubleAnimation(HorizontalOffset, horizontalOffset, duration);
            horizontal.Completed += (s, e) => _animating = false;
            _animating = true;
            BeginAnimation(AnimatedHorizontalOffsetProperty, horizontal);
            BeginAnimation(AnimatedVerticalOffsetProperty, new DoubleAnimation(VerticalOffset, verticalOffset, duration));
        }

        /// <summary>
        /// ScrollChanged is held back while an animation runs, so a listener that snaps to whole
        /// pages (DetailViewer) sees only where the scroll ends, not each step past a page.
        /// </summary>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            if (!_animating)
            {
                base.OnScrollChanged(e);
            }
        }

        private bool _animating;
    }
}
