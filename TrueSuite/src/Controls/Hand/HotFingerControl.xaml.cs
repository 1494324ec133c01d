using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.Data;
using TrueSuite.Util.DragDrop;

namespace TrueSuite.Controls.Hand
{
    /// <summary>
    /// A finger of the hot-key hand shown when no sensor is connected: it needs no enrolment and
    /// holds the same shortcuts as the hand's finger of its type (the bits of MacroFinger).
    /// </summary>
    public partial class HotFingerControl : UserControl
    {
        public ObservableCollection<ShortcutItem> _FingerIconList = new ObservableCollection<ShortcutItem>();

        public HotFingerControl()
        {
            InitializeComponent();
            _IconsControl.ItemsSource = _FingerIconList;
            DragDropManager.SetDropTarget(LayoutRoot, new FingerDragTargetAdvisor());
            _FingerIconList.CollectionChanged += (s, e) => FingerControl.UpdateMacroFinger(e, FingerType);
            MainWindow.OnViewStateChanged += (newState, oldState) => FingerControl.LoadIcons(_FingerIconList, FingerType);
            MainWindow.OnUpdatedUIControl += status => FingerControl.LoadIcons(_FingerIconList, FingerType);
            ShortcutItem.OnItemDeleted += item => _FingerIconList.Remove(item);
        }

        /// <summary>
        /// Set in HotKeyControl.xaml.
        /// </summary>
        public FingerType FingerType { get; set; }

        public static ShortcutItem GetActualShortcutItem(ShortcutItem item)
        {
            return FingerControl.GetActualShortcutItem(item);
        }

        /// <summary>
        /// A full finger, or one the action rule bars, says so while an icon is dragged over it
        /// (HotKeyControl keeps that message up).
        /// </summary>
        public bool CanAddIcon(ShortcutItem item)
        {
            if (_FingerIconList.Contains(GetActualShortcutItem(item)))
                return false;
            if (_FingerIconList.Count >= Properties.Settings.Default.FingerShortcutLimit)
                FingerControl.ShowFingerMessage(Properties.Resources.txtPleaseRemoveShortcutFromFinger);
            else if (FingerControl.BreaksActionRule(_FingerIconList, item))
                FingerControl.ShowFingerMessage(Properties.Resources.txtActionItemsSolo);
            else
                return true;
            return false;
        }

        public void AddIcon(ShortcutItem item)
        {
            ShortcutItem actual = GetActualShortcutItem(item);
            if (FingerControl.BreaksActionRule(_FingerIconList, actual))
                FingerControl.ShowFingerMessage(Properties.Resources.txtActionItemsSolo);
            else
                _FingerIconList.Add(actual);
        }

        public void MoveIcon(HotFingerControl from, ShortcutItem item)
        {
            from._FingerIconList.Remove(GetActualShortcutItem(item));
            AddIcon(item);
        }
    }
}
