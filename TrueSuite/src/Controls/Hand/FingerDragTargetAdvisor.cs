/*
 * Deserializes shortcut items dropped as XML under the "ShortcutItem" format and applies them to
 * the finger controls of the hand view. The drag-drop manager asks IsValidDataObject whether the
 * target under the pointer accepts the drag and GetVisualFeedback for the drag ghost, then calls
 * OnDropCompleted on release. Each method walks up from DragDropManager._draggedElt to find the
 * finger the icon came from. It then takes one of two parallel branches, FingerControl when
 * MainWindow._sensorConnected is set and HotFingerControl otherwise. A target whose parent is a
 * Grid removes the icon from its source finger, and a target inside a finger adds or moves it
 * there.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using TrueSuite.Data;
using TrueSuite.Util.DragDrop;

namespace TrueSuite.Controls.Hand
{
    class FingerDragTargetAdvisor : DropTargetBase
    {
        /// <summary>
        /// ExtractElement reads the payload stored under this format name, and the base class uses
        /// the same name when matching incoming drags.
        /// </summary>
        public FingerDragTargetAdvisor() { SupportedFormat = "ShortcutItem"; }

        public delegate void ShortcutItemDropped(ShortcutItem item);
        /// <summary>
        /// Static, so one subscription hears drops from every advisor instance; it is raised only
        /// after an icon is added or moved onto a finger, not on removal or when enrolment starts.
        /// </summary>
        public static event ShortcutItemDropped OnShortcutItemDropped;

        public override object ExtractElement(IDataObject obj)
        {
            // The payload is expected to be an XML string; if it is absent or not a string, xml is
            // null and the StringReader constructor throws ArgumentNullException.
            var xml = obj.GetData(this.SupportedFormat) as string;
            var xmlSerializer = new XmlSerializer(typeof(ShortcutItem));
            // The result is a new object built from the XML, not the instance held in any finger's
            // icon list.
            return xmlSerializer.Deserialize(new System.IO.StringReader(xml)) as ShortcutItem;
        }

        public override void OnDropCompleted(IDataObject obj, Point dropPoint)
        {
            // A drop that ends a double-click is ignored; the flag is cleared after this block in
            // every case, so the next real drop is handled.
            if (!DragDropManager._isMouseDoubleClick)
            {
                object item = ExtractElement(obj);
                // Starting point for the walk up the visual tree that finds the finger the dragged
                // icon belongs to, if any.
                DependencyObject parent = VisualTreeHelper.GetParent(DragDropManager._draggedElt);

                if (MainWindow._sensorConnected)
                {
                    FingerControl fingerParent = null;
                    // Stops at the nearest FingerControl ancestor or at the root; fingerParent
                    // stays null when the icon was not dragged out of a finger.
                    while(parent != null && fingerParent == null)
                    {
                        if(parent is FingerControl)
                            fingerParent = parent as FingerControl;
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    if (item is ShortcutItem)
                    {
                        ShortcutItem shortcutItem = item as ShortcutItem;
                        if (shortcutItem != null)
                        {
                            // Dropping on a target that sits in a Grid means the icon was dragged
                            // off its finger. The deserialized copy is mapped back through
                            // GetActualShortcutItem before Remove, because it is a separate object
                            // from the list entry.
                            if ((TargetUI as FrameworkElement).Parent is Grid)
                            {
                                if (fingerParent != null)
                                    fingerParent._FingerIconList.Remove(FingerControl.GetActualShortcutItem(shortcutItem));
                            }
                            else if (TargetUI is FrameworkElement && (TargetUI as FrameworkElement).Parent is FingerControl)
                            {
                                var finger = (TargetUI as FrameworkElement).Parent as FingerControl;
                                // An unenrolled finger cannot hold icons yet, so the drop stores
                                // the item for after enrolment and starts enrolling, unless
                                // BreaksActionRule rejects the combination, in which case only the
                                // error is shown.
                                if (finger.FingerStatus == FingerStatus.FingerUnenrolled)
                                {
                                    if (FingerControl.BreaksActionRule(finger._FingerIconList, shortcutItem))
                                        finger.ShowActionItemsSoloError();
                                    else
                                    {
                                        finger.SetPostEnrollShortcutItem(shortcutItem, fingerParent);
                                        // The item is stored before the status changes, so it is
                                        // already in place when enrolment begins.
                                        finger.FingerStatus = FingerStatus.FingerEnrolling;
                                    }
                                }
                                else if (finger.CanAddIcon(shortcutItem))
                                {
                                    // An icon coming from another finger is moved, so it leaves
                                    // its source; one from elsewhere is added as new.
                                    if (fingerParent != null)
                                        finger.MoveIcon(fingerParent, shortcutItem);
                                    else
                                        finger.AddIcon(shortcutItem);

                                    if (OnShortcutItemDropped != null)
                                        OnShortcutItemDropped(shortcutItem);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // The same flow as the sensor branch, but for HotFingerControl, and without
                    // any enrolment step.
                    HotFingerControl fingerParent = null;
                    while (parent != null && fingerParent == null)
                    {
                        if (parent is HotFingerControl)
                            fingerParent = parent as HotFingerControl;
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    if (item is ShortcutItem)
                    {
                        ShortcutItem shortcutItem = item as ShortcutItem;
                        if (shortcutItem != null)
                        {
                            if ((TargetUI as FrameworkElement).Parent is Grid)
                            {
                                if (fingerParent != null)
                                    fingerParent._FingerIconList.Remove(HotFingerControl.GetActualShortcutItem(shortcutItem));
                            }
                            else if (TargetUI is FrameworkElement && (TargetUI as FrameworkElement).Parent is HotFingerControl)
                            {
                                var finger = (TargetUI as FrameworkElement).Parent as HotFingerControl;
                                if (finger.CanAddIcon(shortcutItem))
                                {
                                    if (fingerParent != null)
                                        finger.MoveIcon(fingerParent, shortcutItem);
                                    else
                                        finger.AddIcon(shortcutItem);

                                    if (OnShortcutItemDropped != null)
                                        OnShortcutItemDropped(shortcutItem);
                                }
                            }
                        }
                    }
                }
            }
            // Reset on every path so that one double-click suppresses only a single drop.
            DragDropManager._isMouseDoubleClick = false;
        }

        /// <summary>
        /// Called while dragging, and it deserializes the payload on each call. A Grid target is
        /// valid only if the dragged element has a finger ancestor to remove from; a finger target
        /// is valid only if it can take the item.
        /// </summary>
        public override bool IsValidDataObject(IDataObject obj)
        {
            bool retVal = false;

            var item = ExtractElement(obj);
            DependencyObject parent = VisualTreeHelper.GetParent(DragDropManager._draggedElt);
            if (MainWindow._sensorConnected)
            {
                if ((TargetUI as FrameworkElement).Parent is Grid)
                {
                    FingerControl fingerParent = null;
                    while (parent != null && fingerParent == null)
                    {
                        if (parent is FingerControl)
                            fingerParent = parent as FingerControl;
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    if (fingerParent != null)
                        retVal = true;
                }
                else if (item is ShortcutItem && TargetUI is FrameworkElement && (TargetUI as FrameworkElement).Parent is FingerControl)
                {
                    ShortcutItem shortcutItem = item as ShortcutItem;
                    if (shortcutItem != null)
                    {
                        FingerControl finger = (TargetUI as FrameworkElement).Parent as FingerControl;
                        // An unenrolled sensor finger accepts even when CanAddIcon is false,
                        // because the drop starts enrolment instead; BreaksActionRule is checked
                        // only on drop.
                        retVal = finger.CanAddIcon(shortcutItem) || finger.FingerStatus == FingerStatus.FingerUnenrolled;
                    }
                }
            }
            else
            {
                if ((TargetUI as FrameworkElement).Parent is Grid)
                {
                    HotFingerControl fingerParent = null;
                    while (parent != null && fingerParent == null)
                    {
                        if (parent is HotFingerControl)
                            fingerParent = parent as HotFingerControl;
                        parent = VisualTreeHelper.GetParent(parent);
                    }

                    if (fingerParent != null)
                        retVal = true;
                }
                else if (item is ShortcutItem && TargetUI is FrameworkElement && (TargetUI as FrameworkElement).Parent is HotFingerControl)
                {
                    ShortcutItem shortcutItem = item as ShortcutItem;
                    if (shortcutItem != null)
                    {
                        HotFingerControl finger = (TargetUI as FrameworkElement).Parent as HotFingerControl;
                        // Hot fingers have no enrolment state, so CanAddIcon alone decides.
                        retVal = finger.CanAddIcon(shortcutItem);
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Returns null when the payload is not a ShortcutItem, so no ghost is drawn. The lookup
        /// uses FingerControl in both sensor modes.
        /// </summary>
        public override UIElement GetVisualFeedback(IDataObject obj)
        {
            UIElement retVal = null;
            var item = ExtractElement(obj) as ShortcutItem;
            if (item != null)
            {
                var actual = FingerControl.GetActualShortcutItem(item);
                var image = new System.Windows.Controls.Image();
                // Cloned so the drag ghost's source is separate from the one shown in the list; a
                // shortcut without a loaded thumbnail (e.g. a website added by hand) drags none.
                image.Source = actual.Thumbnail == null ? null : actual.Thumbnail.Clone();
                // A fixed 30 by 30 ghost at half opacity, whatever the thumbnail's own size.
                image.Height = 30;
                image.Width = 30;
                image.Opacity = 0.5;
                retVal = image;
            }
            return retVal;
        }
    }
}
