using System.Windows;

namespace TrueSuite.Util.DragDrop
{
    /// <summary>
    /// Decides what an element registered through DragDropManager.SetDropTarget accepts and what
    /// a drop on it does.
    /// </summary>
    public abstract class DropTargetBase
    {
        /// <summary>
        /// The data format this target takes; data without it never reaches the advisor.
        /// </summary>
        public string SupportedFormat { get; set; }

        /// <summary>
        /// The element the advisor is registered on; set by DragDropManager.
        /// </summary>
        public UIElement TargetUI { get; internal set; }

        public virtual object ExtractElement(IDataObject obj)
        {
            return obj.GetData(SupportedFormat);
        }

        public virtual bool IsValidDataObject(IDataObject obj)
        {
            return obj.GetDataPresent(SupportedFormat);
        }

        public abstract void OnDropCompleted(IDataObject obj, Point dropPoint);

        /// <summary>
        /// The element drawn under the mouse while the data is over the target; null for none.
        /// </summary>
        public virtual UIElement GetVisualFeedback(IDataObject obj)
        {
            return null;
        }
    }
}
