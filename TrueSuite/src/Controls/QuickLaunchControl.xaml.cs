/*
 * Hosts the quick-launch shortcuts in either a dock view or a grid view, with a kind filter, a
 * search box, an add button and a password reveal toggle. The View dependency property drives the
 * switch: its callback fades the two panels, scrolls the shared scroll viewer and recomputes
 * whether the reveal toggle shows. The view toggle handlers also hide the main window's hand,
 * hotkey and detail panels and stretch its border over two rows, and they undo this when switching
 * back. Filter changes go out through OnFilterChanged as the selected kind, with null meaning all
 * kinds, after which the grid list is re-sorted. The add button opens either the website dialog
 * or, under the Application filter, an executable picker that registers a new shortcut.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using TrueSuite.Data;
using TrueSuite.Util;
using TrueSuite.Util.DragDrop;
using System.Windows.Controls.Primitives;
using TrueSuite.Dialogs;
using System.IO;
using System.Windows.Threading;
using System.Resources;
using System.Globalization;
using TrueSuite.Properties;
using System.Security.Policy;

namespace TrueSuite.Controls
{
    /// <summary>
    /// Interaction logic for QuickLaunchControl.xaml
    /// </summary>
    public partial class QuickLaunchControl : UserControl
    {
        #region QuickLaunchControlDependencies

        /// <summary>
        /// The default is Invalid, so setting Dock in the constructor is a real change and the
        /// callback runs to lay out the initial view.
        /// </summary>
        public static readonly DependencyProperty ViewProperty =
            DependencyProperty.Register("View", typeof(ViewState), typeof(QuickLaunchControl),
                                        new UIPropertyMetadata(ViewState.Invalid, OnViewChangedCallback));

        #endregion QuickLaunchControlDependencies

        #region Public Enums

        public enum ViewState
        {
            /// <summary>
            /// Used only as the registered default; the control itself sets Grid or Dock.
            /// </summary>
            Invalid = 0x00,
            Grid,
            Dock
        }

        #endregion Public Enums

        ////////////////////////////////////////////////

        #region "Control"

        #region filterChangedEvent

        public delegate void FilterChangedEvent(ShortcutKind? newKind);

        /// <summary>
        /// The argument is the Tag of the selected filter item; the leading "all" item has no Tag,
        /// so it arrives as null.
        /// </summary>
        public event FilterChangedEvent OnFilterChanged;

        #endregion "filterChangedEvent"

        #region Mouse Events

        /// <summary>
        /// Cached once in the constructor; the handlers reach the main window's panels, search
        /// text, shortcut list and API through it.
        /// </summary>
        private MainWindow _MainWindow { set; get; }

        #endregion Mouse Events

        public ViewState View
        {
            get { return (ViewState)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        #endregion "Control"

        #region Public Methods

        public QuickLaunchControl()
        {
            // Must run first, because everything below touches named elements from the XAML.
            InitializeComponent();
            _MainWindow = Application.Current.MainWindow as MainWindow;

            View = ViewState.Dock;

            SizeChanged += QuickLaunchControl_SizeChanged;
            _FilterCombo.SelectionChanged += _FilterCombo_SelectionChanged;
            // The handler is attached before the combo is filled, so setting SelectedIndex to 0
            // inside LoadFilterCombo raises it. No one can have subscribed to OnFilterChanged yet
            // at that point, so the handler returns at once.
            LoadFilterCombo();

            _QuickLaunchGrid.OnSelectedItemChanged += _QuickLaunchGrid_OnSelectedItemChanged;
            _QuickLaunchGrid.OnItemDeleted += _QuickLaunchGrid_RefreshFilter;
            _QuickLaunchDock.OnEditItemDialogClosed += _QuickLaunchGrid_RefreshFilter;

        }

        /// <summary>
        /// Re-announces the current filter after an item is deleted from the grid or the dock's
        /// edit dialog closes, so the filtered list reflects the change; it does nothing when no
        /// one listens.
        /// </summary>
        private void _QuickLaunchGrid_RefreshFilter()
        {
            if (OnFilterChanged != null)
            {
                var item = _FilterCombo.SelectedItem as ComboBoxItem;

                OnFilterChanged(item.Tag as ShortcutKind?);
                _QuickLaunchGrid.ReSortListView();
            }
        }

        private void _QuickLaunchGrid_OnSelectedItemChanged(object newItem)
        {
            _SetShowPasswordToggleVisibility();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Null gives false. Actions, applications and folders never show the reveal toggle; other
        /// kinds need an identity card and a non-empty default username.
        /// </summary>
        private static bool _ShouldItemShowRevealPassword(ShortcutItem item)
        {
            return item != null && item.Kind != ShortcutKind.Action && item.Kind != ShortcutKind.Application && item.Kind != ShortcutKind.Folder
                && item.HasIdentityCard && !String.IsNullOrEmpty(item.DefaultUsername);
        }

        private static void OnViewChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var launcher = d as QuickLaunchControl;
            if (launcher != null)
            {
                ViewState currentView = (ViewState)e.NewValue;

                HelperFunctions.Control_AnimateFade(launcher._GridGrid,
                    currentView == ViewState.Grid
                    ? Visibility.Visible
                    : Visibility.Collapsed
                    );

                HelperFunctions.Control_AnimateFade(launcher._DockGrid,
                    currentView == ViewState.Dock
                        ? Visibility.Visible
                        : Visibility.Collapsed
                    );

                // Keeps the horizontal offset and scrolls to the bottom (ExtentHeight) for the
                // grid or to the top for the dock, the same rule the SizeChanged handler applies
                // without animation.
                if (currentView == ViewState.Grid)
                    launcher._AnimatedScrollViewer.AnimateScroll(
                                                launcher._AnimatedScrollViewer.HorizontalOffset,
                                                launcher._AnimatedScrollViewer.ExtentHeight
                                                );
                else
                    launcher._AnimatedScrollViewer.AnimateScroll(
                                                launcher._AnimatedScrollViewer.HorizontalOffset,
                                                0
                                                );

                // The toggle is shown in the grid view only.
                launcher._SetShowPasswordToggleVisibility();
            }
        }


        /// <summary>
        /// The toggle is unchecked on every call, so a change of view or of selected item always
        /// hides passwords again through the Unchecked handler.
        /// </summary>
        private void _SetShowPasswordToggleVisibility()
        {
            var visible = View == ViewState.Grid  && _ShouldItemShowRevealPassword(_QuickLaunchGrid._ListView.SelectedItem as ShortcutItem) 
                ? Visibility.Visible : Visibility.Collapsed;

            _ShowPasswordToggle.IsChecked = false;

            // The fade runs only when the visibility actually changes, so an already matching
            // state is left alone.
            if (_ShowPasswordToggle.Visibility != visible)
            {
                HelperFunctions.Control_AnimateFade(_ShowPasswordToggle, visible);
            }
        }

        #endregion Private Methods

        #region filtering

        private void _FilterCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (OnFilterChanged != null)
            {
                // The search text is cleared when the no-match text has the same visibility as
                // this control, or when a search is active and a category other than the first is
                // chosen.
                if (_DockNoMatchText.Visibility == this.Visibility || (!string.IsNullOrEmpty(_MainWindow._SearchBoxText) && _FilterCombo.SelectedIndex != 0)) //If we're in no match screen, or if we're in a non default category and have text in the box
                {
                    _SearchTextBox.Text = "";
                }

                var item = _FilterCombo.SelectedItem as ComboBoxItem;
                // Subscribers get the kind before the add button is updated and the list
                // re-sorted.
                OnFilterChanged(item.Tag as ShortcutKind?);

                var selectedKind = item.Tag as ShortcutKind?;
                // Application shows the button with its own tooltip, Action and Folder hide it,
                // and every other kind, including the null "all" tag, shows it with the general
                // tooltip.
                if (selectedKind == ShortcutKind.Application && selectedKind != null)
                {
                    _AddItems.ToolTip = TrueSuite.Properties.Resources.txtPlusApplicationToolTip;
                    _AddItems.Visibility = Visibility.Visible;
                }

                else if (selectedKind == ShortcutKind.Action || selectedKind == ShortcutKind.Folder)
                    _AddItems.Visibility = Visibility.Collapsed;
                else
                {
                    _AddItems.ToolTip = TrueSuite.Properties.Resources.txtPlusToolTip;
                    _AddItems.Visibility = Visibility.Visible;
                }

                _QuickLaunchGrid.ReSortListView();
            }
        }

        /// <summary>
        /// Builds the filter list: first an untagged "all" entry selected at index 0, then one
        /// entry per ShortcutKind value tagged with that value.
        /// </summary>
        private void LoadFilterCombo()
        {
            String txt = TrueSuite.Properties.Resources.ResourceManager.GetString("EnumCategoryAll");
            ComboBoxItem item = new ComboBoxItem();
            item.Content = txt;
            _FilterCombo.Items.Add(item);
            _FilterCombo.SelectedIndex = 0;
            foreach (var kind in Enum.GetValues(typeof(ShortcutKind)))
            {
                
                // The VeriSignVIP category is left out when the API reports no OTP type.
                if (kind.Equals(ShortcutKind.VeriSignVIP) && TrueAPI.OTPType == TrueAPI.OTP_TYPE.OTP_TYPE_NONE)
                    continue;

                // The label key is "EnumCategory" plus the enum name, so Folder looks up
                // "EnumCategoryFolder"; a missing resource falls back to the bare enum name below.
                txt = TrueSuite.Properties.Resources.ResourceManager.GetString("EnumCategory" + kind);

                item = new ComboBoxItem();
                if (string.IsNullOrEmpty(txt))
                    item.Content = kind.ToString();
                else
                    item.Content = txt;
                item.Tag = kind;
                _FilterCombo.Items.Add(item);
            }
        }

        #endregion filtering

        #region Events

        /// <summary>
        /// Without animation, the dock stays pinned to the top and the grid to the bottom when the
        /// control is resized.
        /// </summary>
        private void QuickLaunchControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (View == ViewState.Dock)
                _AnimatedScrollViewer.ScrollToTop();
            else
                _AnimatedScrollViewer.ScrollToBottom();
        }

        #endregion Events

        #region Icon Stuff

        /// <summary>
        /// Switching to the grid hides the main window's side panels by opacity only and moves its
        /// border to row 0 spanning two rows; the Unchecked handler must reverse each of these
        /// steps.
        /// </summary>
        private void _ShowViewToggle_Checked(object sender, RoutedEventArgs e)
        {
            View = ViewState.Grid;
            HelperFunctions.FocusElement(_DockImage);
            _GridImage.Visibility = Visibility.Collapsed;
            _DockImage.Visibility = Visibility.Visible;
            _ShowViewToggle.ToolTip = TrueSuite.Properties.Resources.txtDockToolTip;
            
            _MainWindow._HandControl.Opacity = 0;
            _MainWindow._HotKeyControl.Opacity = 0;
            _MainWindow._DetailViewer.Opacity = 0;
            Grid.SetRow(_MainWindow._Border, 0);
            Grid.SetRowSpan(_MainWindow._Border, 2);
        }

        /// <summary>
        /// Mirrors the Checked handler: back to the dock view, panels fully visible and the border
        /// in row 1 with a span of 1.
        /// </summary>
        private void _ShowViewToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            View = ViewState.Dock;
            HelperFunctions.FocusElement(_GridImage);
            _GridImage.Visibility = Visibility.Visible;
            _DockImage.Visibility = Visibility.Collapsed;
            
            _ShowViewToggle.ToolTip = TrueSuite.Properties.Resources.txtGridToolTip;

            _MainWindow._HandControl.Opacity = 1;
            _MainWindow._HotKeyControl.Opacity = 1;
            _MainWindow._DetailViewer.Opacity = 1;
            Grid.SetRow(_MainWindow._Border, 1);
            Grid.SetRowSpan(_MainWindow._Border, 1);
        }

        /// <summary>
        /// Also fires when _SetShowPasswordToggleVisibility clears the toggle, so passwords are
        /// hidden whenever the selection or view changes.
        /// </summary>
        private void _ShowPasswordToggle_Unchecked(object sender, RoutedEventArgs e)
        {
            _RevealPasswordText.Visibility = Visibility.Visible;
            _HidePasswordText.Visibility = Visibility.Collapsed;
            _QuickLaunchGrid.ShowPassword = false;
        }

        private void _ShowPasswordToggle_Checked(object sender, RoutedEventArgs e)
        {
            // Passwords are revealed only if GetAuthentication returns true; otherwise the toggle
            // stays checked while the labels and the grid keep their hidden state.
            Boolean isLoggedIn = _MainWindow.TrueAPI.GetAuthentication();

            if (isLoggedIn)
            {
                _RevealPasswordText.Visibility = Visibility.Collapsed;
                _HidePasswordText.Visibility = Visibility.Visible;
                _QuickLaunchGrid.ShowPassword = true;
            }
        }

        private void AddWebsite_Click(object sender, RoutedEventArgs e)
        {
            var item = _FilterCombo.SelectedItem as ComboBoxItem;
            var filterTag = item.Tag as ShortcutKind?;
            // Any filter but Application, including the null "all" tag, takes the website branch.
            if (filterTag != ShortcutKind.Application || filterTag == null)
            {
                var addWebsiteDialog = new AddWebsite();
                var result = addWebsiteDialog.ShowDialog();
                // ShowDialog returns a bool once the dialog closes, so the refresh runs for both
                // true and false results.
                if (result != null)
                {
                    _MainWindow.UpdateQuickLaunchList();
                    _QuickLaunchGrid.ReSortListView();

                    if (!string.IsNullOrEmpty(_SearchTextBox.Text))
                        _SearchTextBox.RaiseSearchEvent();
                }
            }
            else
            {
                System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
                dialog.Multiselect = false;
                dialog.Filter = "Executable Files(*.exe)|*.exe";
                dialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                FlowDirection oldFlow = Application.Current.MainWindow.FlowDirection;
                // Reduces the UI culture to its language, so "ar-SA" becomes "ar"; for Arabic or
                // Hebrew the main window is flipped to right-to-left while the picker is open.
                string lang = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                if (lang == "ar" || lang == "he")
                {
                    Application.Current.MainWindow.FlowDirection = FlowDirection.RightToLeft;
                }
                // The picker is shown modal to the main window through WindowWrapper.
                if (dialog.ShowDialog(new WindowWrapper(Application.Current.MainWindow)) == System.Windows.Forms.DialogResult.OK)
                {
                    // The flow direction is restored before the early return below, and again
                    // after the block for a cancelled picker.
                    Application.Current.MainWindow.FlowDirection = oldFlow;
                    // A .lnk shortcut is created for the chosen executable; an empty or null path
                    // aborts without adding anything.
                    String path = ShortcutItemList.CreateShortcutLnk(dialog.FileName);
                    if (string.IsNullOrEmpty(path))
                        return;

                    // The title is the executable's name without extension, so "notepad.exe" gives
                    // "notepad".
                    String name = Path.GetFileNameWithoutExtension(dialog.FileName);
                    ShortcutItem newItem = new ShortcutItem();
                    newItem.Title = name;
                    newItem.Uri = new Uri(path);
                    newItem.Kind = ShortcutKind.Application;
                    // The macro finger flags returned by the API for this URI are OR-ed into the
                    // new item's existing flags.
                    newItem.MacroFinger |= _MainWindow.TrueAPI.MacroFinger(newItem.UriString);
                    // ThumbnailPath holds only the .lnk file name, while ThumbnailFileName holds
                    // its full path.
                    newItem.ThumbnailPath = (Path.GetFileName(path));
                    newItem.ThumbnailFileName = path;
                    newItem.UniqueID = Guid.NewGuid().ToString();
                    // The item is registered with the API first, then added to the main window's
                    // list, which is refreshed afterwards.
                    _MainWindow.TrueAPI.AddShortcut(newItem);
                    _MainWindow.QuickLaunchList.Add(newItem);
                    _MainWindow.UpdateQuickLaunchList();

                    _QuickLaunchGrid.ReSortListView();
                    // An active search is run again so the new item is matched against it.
                    if (!string.IsNullOrEmpty(_SearchTextBox.Text))
                        _SearchTextBox.RaiseSearchEvent();
                }
                Application.Current.MainWindow.FlowDirection = oldFlow;
            }
        }
        #endregion Icon Stuff
    }
}
