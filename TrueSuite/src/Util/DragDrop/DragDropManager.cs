using System;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using TrueSuite.Data;

namespace TrueSuite.Util.DragDrop
{
    /// <summary>
    /// Attached properties for shortcut drag and drop. IsDragSource makes an element drag the
    /// ShortcutItem in its DataContext, serialized as XML under the format "ShortcutItem";
    /// DropTarget makes an element hand drags over it and drops on it to a DropTargetBase.
    /// </summary>
    public static class DragDropManager
    {
        /// <summary>
        /// Set by a double click on an icon, so the drop that may follow is ignored; the drop
        /// target and the next press clear it.
        /// </summary>
        public static bool _isMouseDoubleClick = false;

        /// <summary>
        /// The element the current drag started from.
        /// </summary>
        public static DependencyObject _draggedElt;

        private static UIElement _pressedElt;
        private static Point _pressedPoint;
        private static bool _dropAllowed;
        private static FeedbackAdorner _feedback;

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached("IsDragSource", typeof(bool), typeof(DragDropManager), new UIPropertyMetadata(false, OnIsDragSourceChanged));
        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached("DropTarget", typeof(DropTargetBase), typeof(DragDropManager), new UIPropertyMetadata(null, OnDropTargetChanged));

        public static bool GetIsDragSource(DependencyObject obj) { return (bool)obj.GetValue(IsDragSourceProperty); }
        public static void SetIsDragSource(DependencyObject obj, bool value) { obj.SetValue(IsDragSourceProperty, value); }
        public static DropTargetBase GetDropTarget(DependencyObject obj) { return (DropTargetBase)obj.GetValue(DropTargetProperty); }
        public static void SetDropTarget(DependencyObject obj, DropTargetBase value) { obj.SetValue(DropTargetProperty, value); }

        private static void OnIsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += Source_PreviewMouseLeftButtonDown;
                element.PreviewMouseMove += Source_PreviewMouseMove;
            }
        }

        private static void OnDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            ((DropTargetBase)e.NewValue).TargetUI = element;
            element.AllowDrop = true;
            element.DragEnter += Target_DragEnter;
            element.DragOver += Target_DragOver;
            element.DragLeave += Target_DragLeave;
            element.Drop += Target_Drop;
        }

        private static void Source_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _pressedElt = (UIElement)sender;
            _pressedPoint = e.GetPosition(null);
            // A double click starts no drag here, so its flag is cleared at the next press, before
            // that press's own MouseDoubleClick; else it would swallow the next real drop.
            _isMouseDoubleClick = false;
        }

        /// <summary>
        /// Starts the drag once the pressed mouse has moved past the system drag distance.
        /// </summary>
        private static void Source_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point point = e.GetPosition(null);
            var item = ((FrameworkElement)sender).DataContext as ShortcutItem;
            if (e.LeftButton != MouseButtonState.Pressed || sender != _pressedElt || item == null
                || (Math.Abs(point.X - _pressedPoint.X) < SystemParameters.MinimumHorizontalDragDistance
                    && Math.Abs(point.Y - _pressedPoint.Y) < SystemParameters.MinimumVerticalDragDistance))
                return;

            _pressedElt = null;
            var writer = new StringWriter();
            new XmlSerializer(typeof(ShortcutItem)).Serialize(writer, item);
            _draggedElt = (DependencyObject)sender;
            System.Windows.DragDrop.DoDragDrop(_draggedElt, new DataObject("ShortcutItem", writer.ToString()), DragDropEffects.Move);
        }

        private static void Target_DragEnter(object sender, DragEventArgs e)
        {
            var target = (UIElement)sender;
            DropTargetBase advisor = GetDropTarget(target);
            _dropAllowed = e.Data.GetDataPresent(advisor.SupportedFormat) && advisor.IsValidDataObject(e.Data);
            if (_dropAllowed)
            {
                UIElement feedback = advisor.GetVisualFeedback(e.Data);
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(target);
                if (feedback != null && layer != null)
                {
                    _feedback = new FeedbackAdorner(target, feedback);
                    layer.Add(_feedback);
                }
            }
            Target_DragOver(sender, e);
        }

        private static void Target_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = _dropAllowed ? DragDropEffects.Move : DragDropEffects.None;
            if (_feedback != null)
            {
                _feedback.Position = e.GetPosition((IInputElement)sender);
                _feedback.InvalidateArrange();
            }
            e.Handled = true;
        }

        private static void Target_DragLeave(object sender, DragEventArgs e)
        {
            if (_feedback != null)
            {
                AdornerLayer.GetAdornerLayer(_feedback.AdornedElement).Remove(_feedback);
                _feedback = null;
            }
            e.Handled = true;
        }

        private static void Target_Drop(object sender, DragEventArgs e)
        {
            Target_DragLeave(sender, e);
            if (_dropAllowed)
            {
                // MainWindow stops showing the quick launch hint once the user has dropped an icon.
                if (!_isMouseDoubleClick && !Properties.Settings.Default.IsUserDragedIcon)
                {
                    Properties.Settings.Default.IsUserDragedIcon = true;
                    Properties.Settings.Default.Save();
                }
                GetDropTarget((DependencyObject)sender).OnDropCompleted(e.Data, e.GetPosition((IInputElement)sender));
            }
            _dropAllowed = false;
        }

        /// <summary>
        /// Draws a drop target's feedback element at the mouse position, above the target.
        /// </summary>
        private class FeedbackAdorner : Adorner
        {
            private readonly UIElement _child;
            internal Point Position;

            public FeedbackAdorner(UIElement adornedElement, UIElement child) : base(adornedElement)
            {
                _child = child;
                IsHitTestVisible = false;
                AddVisualChild(child);
            }

            protected override int VisualChildrenCount { get { return 1; } }

            protected override Visual GetVisualChild(int index) { return _child; }

            protected override Size MeasureOverride(Size constraint)
            {
                _child.Measure(constraint);
                return _child.DesiredSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                _child.Arrange(new Rect(Position, _child.DesiredSize));
                return finalSize;
            }
        }
    }
}
