using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.Data;
using TrueSuite.Util;
using TrueSuite.Util.DragDrop;

namespace TrueSuite.Controls.Hand
{
    /// <summary>
    /// One finger of the hand: shows its enrolment state and the shortcuts it launches (the
    /// shortcuts whose MacroFinger holds the finger's bit), and takes shortcut icons dropped on it.
    /// </summary>
    public partial class FingerControl : UserControl
    {
        public delegate void FingerStatusChanged(FingerControl fingerControl, FingerStatus oldStatus, FingerStatus newStatus);
        public delegate void FingerButtonClicked(FingerControl fingerControl);
        public static event FingerStatusChanged OnFingerStatusChanged;
        public static event FingerButtonClicked OnFingerButtonClicked;

        /// <summary>
        /// The finger's shortcuts; adding or removing one sets or clears the finger's bit in the
        /// shortcut's MacroFinger.
        /// </summary>
        public ObservableCollection<ShortcutItem> _FingerIconList = new ObservableCollection<ShortcutItem>();

        private static bool _loadingIcons = false;
        private FingerStatus _fingerStatus = FingerStatus.FingerUnenrolled;
        private ShortcutItem _postEnrollItem;
        private FingerControl _postEnrollFrom;

        public FingerControl()
        {
            InitializeComponent();
            _IconsControl.ItemsSource = _FingerIconList;
            DragDropManager.SetDropTarget(LayoutRoot, new FingerDragTargetAdvisor());
            _FingerIconList.CollectionChanged += (s, e) => UpdateMacroFinger(e, FingerType);
            MainWindow.OnViewStateChanged += (newState, oldState) => Refresh(MainWindow._sensorConnected);
            MainWindow.OnUpdatedUIControl += Refresh;
            ShortcutItem.OnItemDeleted += item => _FingerIconList.Remove(item);
        }

        /// <summary>
        /// Set in HandControl.xaml; the values are those of BioLayConvert.teTM_FINGER_INDEX.
        /// </summary>
        public FingerType FingerType { get; set; }

        public FingerStatus FingerStatus
        {
            get { return _fingerStatus; }
            set
            {
                FingerStatus oldStatus = _fingerStatus;
                var mainWindow = Application.Current.MainWindow as MainWindow;
                if (oldStatus == FingerStatus.FingerDeleting && value == FingerStatus.FingerUnenrolled)
                {
                    // The click that confirms a delete; if the enrolment cannot be deleted the
                    // finger stays enrolled.
                    if (Enrollment.UnenrollFinger(FingerType))
                    {
                        while (_FingerIconList.Count > 0)
                            _FingerIconList.RemoveAt(0);
                    }
                    else
                    {
                        value = FingerStatus.FingerEnrolled;
                    }
                }

                if (value == FingerStatus.FingerEnrolled && _postEnrollItem != null)
                {
                    // The shortcut dropped on the finger before it was enrolled.
                    if (_postEnrollFrom != null)
                        MoveIcon(_postEnrollFrom, _postEnrollItem);
                    else
                        AddIcon(_postEnrollItem);
                    _postEnrollItem = null;
                }
                else if (value == FingerStatus.FingerUnenrolled)
                {
                    // A retry after three bad swipes (MainWindow._enrollAgain) keeps the dropped shortcut.
                    if (!mainWindow._enrollAgain)
                        _postEnrollItem = null;
                    mainWindow._enrollAgain = false;
                }

                _fingerStatus = value;
                _FingerButton.Tag = value.ToString();
                _DeleteButton.Visibility = (value == FingerStatus.FingerEnrolled || value == FingerStatus.FingerDeleting) ? Visibility.Visible : Visibility.Collapsed;
                if (oldStatus != value && OnFingerStatusChanged != null)
                    OnFingerStatusChanged(this, oldStatus, value);
            }
        }

        public int FingerShortcutCount
        {
            get { return _FingerIconList.Count; }
        }

        /// <summary>
        /// Re-reads the shortcuts and, with a sensor, the enrolment; a finger being enrolled keeps
        /// its state.
        /// </summary>
        private void Refresh(bool sensorConnected)
        {
            if (sensorConnected && FingerStatus != FingerStatus.FingerEnrolling)
                FingerStatus = Enrollment.IsFingerEnrolled(FingerType) ? FingerStatus.FingerEnrolled : FingerStatus.FingerUnenrolled;
            LoadIcons(_FingerIconList, FingerType);
        }

        /// <summary>
        /// Fills a finger's list with the shortcuts of the main window's list that hold its bit.
        /// </summary>
        internal static void LoadIcons(ObservableCollection<ShortcutItem> list, FingerType finger)
        {
            _loadingIcons = true;
            list.Clear();
            foreach (ShortcutItem item in (Application.Current.MainWindow as MainWindow).QuickLaunchList)
            {
                if ((item.MacroFinger & (1 << (int)finger)) != 0)
                    list.Add(item);
            }
            _loadingIcons = false;
        }

        /// <summary>
        /// Keeps MacroFinger, and the native macros it is read from at start, in step with a
        /// finger's list, except while the list is being loaded from it.
        /// </summary>
        internal static void UpdateMacroFinger(NotifyCollectionChangedEventArgs e, FingerType finger)
        {
            if (_loadingIcons)
                return;
            if (e.NewItems != null)
            {
                foreach (ShortcutItem item in e.NewItems)
                {
                    item.MacroFinger |= 1 << (int)finger;
                    item.WriteMacro((int)finger, true);
                }
            }
            if (e.OldItems != null)
            {
                foreach (ShortcutItem item in e.OldItems)
                {
                    item.MacroFinger &= ~(1 << (int)finger);
                    item.WriteMacro((int)finger, false);
                }
            }
        }

        /// <summary>
        /// The instance in the main window's list for the given shortcut, e.g. for the copy a drop
        /// deserializes; shortcuts are matched by UniqueID.
        /// </summary>
        public static ShortcutItem GetActualShortcutItem(ShortcutItem item)
        {
            return (Application.Current.MainWindow as MainWindow).QuickLaunchList.FirstOrDefault(i => i.UniqueID == item.UniqueID);
        }

        /// <summary>
        /// Only an enrolled finger takes a shortcut, at most FingerShortcutLimit of them, none
        /// twice, and an action only as its sole shortcut. A full finger, or one the action rule
        /// bars, says so while an icon is dragged over it.
        /// </summary>
        public bool CanAddIcon(ShortcutItem item)
        {
            if (FingerStatus != FingerStatus.FingerEnrolled || _FingerIconList.Contains(GetActualShortcutItem(item)))
                return false;
            if (FingerShortcutCount >= Properties.Settings.Default.FingerShortcutLimit)
                ShowTooManyIconsError();
            else if (BreaksActionRule(_FingerIconList, item))
                ShowActionItemsSoloError();
            else
                return true;
            return false;
        }

        /// <summary>
        /// An action stands alone on a finger; hot-key fingers keep the same rule.
        /// </summary>
        internal static bool BreaksActionRule(IList<ShortcutItem> icons, ShortcutItem item)
        {
            return icons.Count > 0 && (item.Kind == ShortcutKind.Action || icons[0].Kind == ShortcutKind.Action);
        }

        public void AddIcon(ShortcutItem item)
        {
            ShortcutItem actual = GetActualShortcutItem(item);
            if (_FingerIconList.Contains(actual))
                return;
            if (BreaksActionRule(_FingerIconList, actual))
                ShowActionItemsSoloError();
            else
                _FingerIconList.Add(actual);
        }

        public void MoveIcon(FingerControl from, ShortcutItem item)
        {
            from._FingerIconList.Remove(GetActualShortcutItem(item));
            AddIcon(item);
        }

        /// <summary>
        /// Keeps a shortcut dropped on an unenrolled finger until its enrolment succeeds; from is
        /// the finger it was dragged off, or null.
        /// </summary>
        public void SetPostEnrollShortcutItem(ShortcutItem item, FingerControl from)
        {
            _postEnrollItem = item;
            _postEnrollFrom = from;
        }

        public bool IsPostEnrollShortcutItemSet()
        {
            return _postEnrollItem != null;
        }

        public void ShowTooManyIconsError()
        {
            ShowFingerMessage(Properties.Resources.txtPleaseRemoveShortcutFromFinger);
        }

        /// <summary>
        /// Tells the user why a finger refuses a shortcut; hot-key fingers say the same.
        /// </summary>
        internal static void ShowFingerMessage(string text)
        {
            (Application.Current.MainWindow as MainWindow)._DetailViewer.ShowMessage(text, DetailViewer.MessageFlags.None, TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// An action stands alone on a finger, so the finger must be emptied first.
        /// </summary>
        public void ShowActionItemsSoloError()
        {
            ShowFingerMessage(Properties.Resources.txtActionItemsSolo);
        }

        private void _FingerButton_Click(object sender, RoutedEventArgs e)
        {
            if (OnFingerButtonClicked != null)
                OnFingerButtonClicked(this);
        }

        /// <summary>
        /// Marks an enrolled finger for deletion, or takes the mark back; clicking the marked
        /// finger deletes its enrolment (HandControl sets it Unenrolled).
        /// </summary>
        private void _DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            FingerStatus = (FingerStatus == FingerStatus.FingerEnrolled) ? FingerStatus.FingerDeleting : FingerStatus.FingerEnrolled;
        }
    }
}
