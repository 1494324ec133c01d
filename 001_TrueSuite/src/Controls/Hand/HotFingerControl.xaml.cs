using System.Collections.ObjectModel;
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

        public bool CanAddIcon(ShortcutItem item)
        {
            return !_FingerIconList.Contains(GetActualShortcutItem(item)) && _FingerIconList.Count < Properties.Settings.Default.FingerShortcutLimit;
        }

        public void AddIcon(ShortcutItem item)
        {
            _FingerIconList.Add(GetActualShortcutItem(item));
        }

        public void MoveIcon(HotFingerControl from, ShortcutItem item)
        {
            from._FingerIconList.Remove(GetActualShortcutItem(item));
            AddIcon(item);
        }
    }
}
