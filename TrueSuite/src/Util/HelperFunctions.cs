using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TrueSuite.Util
{
    internal static class HelperFunctions
    {
        private static readonly Duration FadeDuration = new Duration(TimeSpan.FromSeconds(0.3));

        /// <summary>
        /// The latest fade of each element, so that a fade-out overtaken by a newer fade does not
        /// hide the element when it ends.
        /// </summary>
        private static readonly ConditionalWeakTable<UIElement, DoubleAnimation> _lastFade = new ConditionalWeakTable<UIElement, DoubleAnimation>();

        /// <summary>
        /// Fades the element in (Visible) or out; a fade-out sets the given visibility when it
        /// ends.
        /// </summary>
        public static void Control_AnimateFade(UIElement element, Visibility visibility)
        {
            DoubleAnimation animation;
            if (visibility == Visibility.Visible)
            {
                animation = new DoubleAnimation(1, FadeDuration);
                if (element.Visibility != Visibility.Visible)
                {
                    animation.From = 0;
                    element.Visibility = Visibility.Visible;
                }
            }
            else
            {
                animation = new DoubleAnimation(0, FadeDuration);
                animation.Completed += delegate
                {
                    DoubleAnimation last;
                    if (_lastFade.TryGetValue(element, out last) && last == animation)
                    {
                        element.Visibility = visibility;
                        // Back to the element's own opacity, ready for the next fade-in.
                        element.BeginAnimation(UIElement.OpacityProperty, null);
                    }
                };
            }
            _lastFade.AddOrUpdate(element, animation);
            element.BeginAnimation(UIElement.OpacityProperty, animation);
        }

        /// <summary>
        /// Gives the element keyboard focus once pending layout and visibility changes are done.
        /// </summary>
        public static void FocusElement(UIElement element)
        {
            element.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(delegate
            {
                element.Focusable = true;
                element.Focus();
                Keyboard.Focus(element);
            }));
        }
    }
}
