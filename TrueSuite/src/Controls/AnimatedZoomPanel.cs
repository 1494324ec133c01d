using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace TrueSuite.Controls
{
    /// <summary>
    /// Lays its children out left to right in one row. When the row is taller than the height
    /// the panel is given, the whole row is zoomed down to fit; the zoom is animated.
    /// </summary>
    public class AnimatedZoomPanel : Panel
    {
        private readonly ScaleTransform _Zoom = new ScaleTransform(1, 1);
        private double _ZoomTarget = 1;

        public AnimatedZoomPanel()
        {
            RenderTransform = _Zoom;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            Size row = new Size();
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                row.Width += child.DesiredSize.Width;
                row.Height = Math.Max(row.Height, child.DesiredSize.Height);
            }

            // Children are never zoomed above their own size.
            double zoom = 1;
            if (!double.IsInfinity(availableSize.Height) && row.Height > availableSize.Height)
            {
                zoom = availableSize.Height / row.Height;
            }
            if (zoom != _ZoomTarget)
            {
                _ZoomTarget = zoom;
                DoubleAnimation animation = new DoubleAnimation(zoom, TimeSpan.FromSeconds(0.3));
                _Zoom.BeginAnimation(ScaleTransform.ScaleXProperty, animation);
                _Zoom.BeginAnimation(ScaleTransform.ScaleYProperty, animation);
            }
            return new Size(row.Width * zoom, row.Height * zoom);
        }

        /// <summary>
        /// Children are arranged at full size; the render transform shrinks the row to the
        /// zoomed size reported by MeasureOverride.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            double x = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Arrange(new Rect(x, 0, child.DesiredSize.Width, child.DesiredSize.Height));
                x += child.DesiredSize.Width;
            }
            return finalSize;
        }
    }
}
