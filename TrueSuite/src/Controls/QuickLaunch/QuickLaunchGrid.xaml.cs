/*
 * Shows the quick-launch shortcuts in a ListView and handles its row buttons, arrow-key focus,
 * header sorting and launching. The items come from a collection view that the main window hands
 * over. A header click stores a property name and a direction, which ReSortListView can apply
 * again later. The ShowPassword dependency property drives the password cell: when it changes, the
 * text typed in the selected row is saved and the items are refreshed so the template selectors
 * choose again. When the containers are regenerated, the selected row's TextBox is refilled and
 * focused. Selection, edit and delete actions reach listeners through OnSelectedItemChanged and
 * OnItemDeleted.
 */
namespace TrueSuite.Controls.QuickLaunch
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using TrueSuite.Data;
    using TrueSuite.Dialogs;
    using System.Windows.Controls.Primitives;
    using TrueSuite.Util;
    using System.ComponentModel;

    /// <summary>
    ///  QuickLaunchGrid Class is a User Control for QuickLaunch Data.
    /// </summary>
    public partial class QuickLaunchGrid : UserControl
    {
        /// <summary>
        /// Signature of OnSelectedItemChanged; newItem is the ListView selection at the moment of
        /// raising, which can be null when nothing is selected.
        /// </summary>
        public delegate void SelectedItemChanged(object newItem);

        /// <summary>
        /// Raised on every selection change and again just before the edit dialog opens, each time
        /// with the current ListView selection.
        /// </summary>
        public event SelectedItemChanged OnSelectedItemChanged;

        public delegate void ItemDeleted();

        /// <summary>
        /// Raised after a confirmed hide has called Delete on the item; it carries no argument, so
        /// listeners must find out what changed on their own.
        /// </summary>
        public event ItemDeleted OnItemDeleted;

        /// <summary>
        /// Property name of the last header sort, such as Title or Kind; it stays empty until a
        /// sortable header is clicked, and while empty ReSortListView does nothing.
        /// </summary>
        private string _TitleNameForSort = string.Empty;

        /// <summary>
        /// Direction saved in the same step as _TitleNameForSort, so the two always belong
        /// together.
        /// </summary>
        private ListSortDirection _ListSortDirection;

        private MainWindow _MainWindow;

        /// <summary>
        /// Each value is a child position inside a row's GridViewRowPresenter and is cast to int
        /// when KeyUp looks up a cell; Invalid means no button column has arrow-key focus.
        /// </summary>
        public enum ColumnIndex
        {
            Invalid = -1,
            Edit = 5,
            Delete = 6,
            Print = 7
        }

        /// <summary>
        /// Button column the arrow keys last moved to; it starts as Invalid and is reset to
        /// Invalid, so the next Left or Right press lands on Edit.
        /// </summary>
        private ColumnIndex focusedColumnIndex = ColumnIndex.Invalid;

        public QuickLaunchGrid()
        {
            InitializeComponent();
            // Requires the application's main window to be a MainWindow; the list has no items
            // until that window raises OnQuickLaunchListLoaded.
            _MainWindow = Application.Current.MainWindow as MainWindow;
            _MainWindow.OnQuickLaunchListLoaded += new MainWindow.QuickLaunchListLoaded(_MainWindow_OnQuickLaunchListLoaded);
            _ListView.SelectionChanged += new SelectionChangedEventHandler(_ListView_SelectionChanged);
            // Container regeneration, for example after the refresh made when ShowPassword
            // changes, is where the selected row's password TextBox gets filled and focused.
            _ListView.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        /// <summary>
        /// ItemContainerGenerator_StatusChanged
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // Acts only once containers exist; in earlier generator states the selected row has no
            // visuals to search.
            if (_ListView.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                // A null row means the selection has no container, as when nothing is selected or
                // the row has not been generated.
                var row = (ListViewItem)_ListView.ItemContainerGenerator.ContainerFromItem(_ListView.SelectedItem);
                if (row != null)
                {
                    var presenter = FindVisualChild<GridViewRowPresenter>(row);

                    // Child 3 of the row presenter is treated as the password cell;
                    // OnShowPasswordChangedCallback uses the same index.
                    var passwordCell = VisualTreeHelper.GetChild(presenter, 3);
                    var textBox = FindVisualChild<TextBox>(passwordCell);
                    if (textBox != null)
                    {
                        // Fills the box with the item's RealDefaultPassword and puts the caret
                        // after the last character, so typing adds to the end.
                        textBox.Text = (_ListView.SelectedItem as ShortcutItem).RealDefaultPassword;
                        textBox.Focus();
                        textBox.CaretIndex = textBox.Text.Length;
                    }
                }
            }
        }

        /// <summary>
        /// _ListView_SelectionChanged
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        void _ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resets the password cell for the new selection; if ShowPassword was true, its change
            // callback runs here and refreshes the items.
            ShowPassword = false;
            if (OnSelectedItemChanged != null)
            {
                OnSelectedItemChanged(_ListView.SelectedItem);
            }
        }

        /// <summary>
        /// _MainWindow_OnQuickLaunchListLoaded
        /// </summary>
        /// <param name="QuickLaunchList">QuickLaunchList</param>
        void _MainWindow_OnQuickLaunchListLoaded(CollectionViewSource QuickLaunchList)
        {
            // Sorting elsewhere goes through _ListView.Items, which works on this view, so header
            // sorts apply to the collection view passed in here.
            _ListView.ItemsSource = QuickLaunchList.View;
        }

        /// <summary>
        /// Default method for Resort the Quicklaunch list
        /// </summary>
        public void ReSortListView()
        {
            // Before the first sortable header click this does nothing; after it, other sorts are
            // cleared and the stored property and direction, for example Title Ascending, are
            // applied again.
            if (!string.IsNullOrEmpty(_TitleNameForSort))
            {
                _ListView.Items.SortDescriptions.Clear();
                _ListView.Items.SortDescriptions.Add(new SortDescription(_TitleNameForSort, _ListSortDirection));
            }
        }

        #region ButtonEvents

        /// <summary>
        /// Defaults to false; the change callback runs only when the value really changes, not on
        /// every set.
        /// </summary>
        public static readonly DependencyProperty ShowPasswordProperty =
            DependencyProperty.Register("ShowPassword", typeof(bool), typeof(QuickLaunchGrid), new UIPropertyMetadata(false, OnShowPasswordChangedCallback));

        public bool ShowPassword
        {
            get
            {
                return (bool)GetValue(ShowPasswordProperty);
            }
            set
            {
                SetValue(ShowPasswordProperty, value);
            }
        }

        private static void OnShowPasswordChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is QuickLaunchGrid)
            {
                QuickLaunchGrid quickLaunchGrid = d as QuickLaunchGrid;
                
                // The selected row's password text is read before the refresh below, because the
                // refresh makes the template selectors choose again and the cell may then hold a
                // different template.
                var row = (ListViewItem)quickLaunchGrid._ListView.ItemContainerGenerator.ContainerFromItem(quickLaunchGrid._ListView.SelectedItem);
                if (row != null)
                {
                    var presenter = FindVisualChild<GridViewRowPresenter>(row);

                    var passwordCell = VisualTreeHelper.GetChild(presenter, 3);
                    var textBox = FindVisualChild<TextBox>(passwordCell);
                    // Empty text leaves the stored identity as it is; otherwise the typed text is
                    // saved together with the item's current DefaultUsername.
                    if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
                    {
                        ShortcutItem item = quickLaunchGrid._ListView.SelectedItem as ShortcutItem;
                        item.CreateOrUpdateIdentity(item.DefaultUsername, textBox.Text);
                    }
                }
                // Runs whether or not anything was saved, so PasswordTemplateSelector chooses each
                // row's template again with the new ShowPassword value.
                quickLaunchGrid._SelectTemplates();
            }
        }

        private void _SelectTemplates()
        {
            // Refreshing the items regenerates the containers, which in turn raises
            // ItemContainerGenerator_StatusChanged.
            _ListView.Items.Refresh();
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it and returns the first
        /// match; for a cell holding a Border with a TextBox inside, FindVisualChild&lt;TextBox&gt;
        /// returns that TextBox, or null if the subtree has none.
        /// </summary>
        private static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
        /// <summary>
        /// Column header click handler
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        void _ListViewColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            _HandleColumnClick(sender, e);
        }

        /// <summary>
        /// _HandleColumnClick for default sorting the items in Quicklaunch
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        private void _HandleColumnClick(object sender, RoutedEventArgs e)
        {
            // Handles only clicks whose source is a column header with a column and a header
            // value; padding headers without a column are ignored.
            if (e.OriginalSource is GridViewColumnHeader && (e.OriginalSource as GridViewColumnHeader).Column != null
            && (e.OriginalSource as GridViewColumnHeader).Column.Header != null)
            {
                string sortBy = (e.OriginalSource as GridViewColumnHeader).Column.Header.ToString();
                // Defaults to Descending when no sort exists yet, so the first click on any column
                // sorts Ascending.
                ListSortDirection sortDirection = ListSortDirection.Descending;
                string currentTitle = string.Empty;
                // If several sort descriptions exist, the last one decides the current column and
                // direction.
                foreach (SortDescription sortDescription in (sender as ListView).Items.SortDescriptions)
                {
                    currentTitle = sortDescription.PropertyName;
                    sortDirection = sortDescription.Direction;
                }

                var valueToSort = string.Empty;

                // Header text is compared with localized resource strings and mapped to
                // ShortcutItem property names; any other header leaves valueToSort empty, and the
                // click changes nothing.
                if (sortBy == TrueSuite.Properties.Resources.txtName)
                {
                    valueToSort = "Title";
                }
                else if (sortBy == TrueSuite.Properties.Resources.txtCategoryEx)
                {
                    valueToSort = "Kind";
                }
                else if (sortBy == TrueSuite.Properties.Resources.txtUsername)
                {
                    valueToSort = "DefaultUsername";
                }
                else if (sortBy == TrueSuite.Properties.Resources.txtPassword)
                {
                    valueToSort = "DefaultPassword";
                }

                if (!string.IsNullOrEmpty(valueToSort))
                {
                    (sender as ListView).Items.SortDescriptions.Clear();
                    // Example: the first click on the name header gives Title Ascending, the
                    // second Title Descending, the third Ascending again; clicking the username
                    // header next gives DefaultUsername Ascending.
                    var sortingOrder = ListSortDirection.Ascending;
                    if (valueToSort == currentTitle && sortDirection == ListSortDirection.Ascending) // Same column again: reverse the order
                    {
                        sortingOrder = ListSortDirection.Descending;
                    }
                    // Stored so that ReSortListView can restore exactly this sort later.
                    _TitleNameForSort = valueToSort;
                    _ListSortDirection = sortingOrder;
                    (sender as ListView).Items.SortDescriptions.Add(new SortDescription(valueToSort, sortingOrder));
                }
            }
        }
        /// <summary>
        /// _ListView_MouseDoubleClick with save check and open it in new browser
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        void _ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject originalSource = (DependencyObject)e.OriginalSource;
            // Launching reacts only to double-clicks that start on an Image; double-clicks
            // elsewhere in the row do nothing.
            if (null != originalSource && originalSource is System.Windows.Controls.Image)
            {
                ShortcutItem item = _ListView.SelectedItem as ShortcutItem;
                
                if (item != null)
                {
                    try
                    {
                        // Action, Application and Folder items are not opened by a double-click.
                        if (item.Kind != ShortcutKind.Action
                            && item.Kind != ShortcutKind.Application
                            && item.Kind != ShortcutKind.Folder)
                        {
                            // Items with an identity card open their login URI and others their
                            // plain URI, through the shell, so the system's handler for that URI
                            // opens it.
                            if (item.HasIdentityCard)
                            {
                                Process.Start(new ProcessStartInfo(item.LoginUriString) { UseShellExecute = true });
                            }
                            else
                            {
                                Process.Start(new ProcessStartInfo(item.UriString) { UseShellExecute = true });
                            }
                        }
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        // A Win32Exception from Process.Start is logged and answered with a
                        // warning about the default browser instead of being passed on.
                        LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, string.Format("{0} in launching browser", ex.ToString()));
                        // Takes the UI culture if it is neutral and its parent otherwise, so both
                        // ar-SA and ar give ar; Arabic and Hebrew then get a right-aligned,
                        // right-to-left message box.
                        System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture.IsNeutralCulture ? System.Globalization.CultureInfo.CurrentUICulture :
                                    System.Globalization.CultureInfo.CurrentUICulture.Parent;
                        if (ci.Name == "ar"|| ci.Name == "he")
                        {
                            // The title is AppPEFullName when IsBiometriclessVersion is set and
                            // AppFullName otherwise; HandleHideClicked makes the same choice.
                            if (Properties.Settings.Default.IsBiometriclessVersion)
                                System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppPEFullName, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.RightAlign|MessageBoxOptions.RtlReading);
                            else
                                System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppFullName, MessageBoxButton.OK, MessageBoxImage.Stop, MessageBoxResult.OK, MessageBoxOptions.RightAlign|MessageBoxOptions.RtlReading);
                        }
                        else
                        {
                            if (Properties.Settings.Default.IsBiometriclessVersion)
                                System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppPEFullName, MessageBoxButton.OK, MessageBoxImage.Stop);
                            else
                                System.Windows.MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppFullName, MessageBoxButton.OK, MessageBoxImage.Stop);
                        }
                    }                    
                }
            }

        }
        /// <summary>
        /// _ListView_KeyUp with allowing on __ListView perform like KeyboardNavigation
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        void _ListView_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Left and Right move focus; Tab and Up or Down only update focusedColumnIndex
            // for the next arrow press.
            bool processKey = false;
            if (e.Key.Equals(System.Windows.Input.Key.Left))
            {
                processKey = true;
                // Left goes from Print to Delete to Edit and then wraps round to Print; from
                // Invalid it starts at Edit.
                if (focusedColumnIndex == ColumnIndex.Edit)
                {
                    focusedColumnIndex = ColumnIndex.Print;
                }
                else if (focusedColumnIndex == ColumnIndex.Invalid)
                {
                    focusedColumnIndex = ColumnIndex.Edit;
                }
                else
                {
                    focusedColumnIndex--;
                }
            }
            else if (e.Key.Equals(System.Windows.Input.Key.Right))
            {
                processKey = true;
                // Right goes from Edit to Delete to Print and wraps round to Edit; from Invalid it
                // also starts at Edit.
                if (focusedColumnIndex == ColumnIndex.Print)
                {
                    focusedColumnIndex = ColumnIndex.Edit;
                }
                else if (focusedColumnIndex == ColumnIndex.Invalid)
                {
                    focusedColumnIndex = ColumnIndex.Edit;
                }
                else
                {
                    focusedColumnIndex++;
                }
            }
            else if (e.Key.Equals(System.Windows.Input.Key.Tab))
            {
                // Tab sets Edit without moving focus, so the next Right press goes to Delete and
                // the next Left press to Print.
                focusedColumnIndex = ColumnIndex.Edit;
            }
            else if (e.Key.Equals(System.Windows.Input.Key.Up) || e.Key.Equals(System.Windows.Input.Key.Down))
            {
                // Moving to another row forgets the button column, so the next arrow press starts
                // at Edit.
                focusedColumnIndex = ColumnIndex.Invalid;
            }

            if (processKey == true)
            {
                var row = (ListViewItem)_ListView.ItemContainerGenerator.ContainerFromItem(_ListView.SelectedItem);
                if (row != null)
                {
                    // Any exception while finding the cell or its button, such as an index beyond
                    // the row's cell count, is swallowed, and focus stays where it was.
                    try
                    {
                        var presenter = FindVisualChild<GridViewRowPresenter>(row);
                        // The cell index is the enum value, so Edit looks up child 5 of the row
                        // presenter.
                        var buttonCell = VisualTreeHelper.GetChild(presenter, (int)focusedColumnIndex);
                        if (buttonCell != null)
                        {
                            var button = FindVisualChild<Button>(buttonCell);

                            if (button != null)
                            {
                                button.Focus();
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Mouse_Enter Event for making the OTP message visible on an OTP site's icon
        /// </summary>
        /// <param name="sender">sender Image Control</param>
        /// <param name="e">e</param>
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            if (((FrameworkElement)sender).DataContext is ShortcutItem)
            {
                var item = (sender as FrameworkElement).DataContext as ShortcutItem;

                // The OTP message is considered only for items without an identity card, and only
                // while an OTP type other than none is set.
                if (!item.HasIdentityCard && TrueAPI.OTPType != TrueAPI.OTP_TYPE.OTP_TYPE_NONE)
                {
                    // QuickLaunchDock.firstTime is shared static state, so the JSON file in the
                    // entry assembly's folder is read on the first qualifying hover and the flag
                    // is then cleared.
                    if (QuickLaunchDock.firstTime)
                    {
                        BioLayConvert.OTPReadJsonFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location), "WhiteListExample.json"));
                        QuickLaunchDock.firstTime = false;
                    } 
                    // The message is shown only when OTPSearchURL returns true for the item's
                    // login URI.
                    if (BioLayConvert.OTPSearchURL(item.LoginUriString))
                    {
                        _MainWindow._DetailViewer.ShowOTPMessage(true);
                    }
                }
            }
        }

        /// <summary>
        /// Mouse_MouseLeave Event for hiding the OTP message again
        /// </summary>
        /// <param name="sender">sender Image Control</param>
        /// <param name="e">e</param>
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            // Hides the message on every mouse leave, whether or not MouseEnter showed it.
            _MainWindow._DetailViewer.ShowOTPMessage(false);
        }

        /// <summary>
        /// Print Button OnClick
        /// </summary>
        /// <param name="sender">sender Print Button Control</param>
        /// <param name="e">e</param>
        private void Print_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The button-up handler and the Click handler both go to the same print handler.
            HandlePrintClicked(sender);
        }
        /// <summary>
        /// Print Button OnClick
        /// </summary>
        /// <param name="sender">sender Print Button Control</param>
        /// <param name="e">e</param>
        private void Print_click(object sender, RoutedEventArgs e)
        {
            HandlePrintClicked(sender);
        }
        /// <summary>
        /// Print Button OnClick
        /// </summary>
        /// <param name="sender">sender Print Button Control</param>
        private static void HandlePrintClicked(object sender)
        {
            // The row's item is the button's DataContext; if that is not a ShortcutItem, nothing
            // is printed, but the button still takes focus.
            ShortcutItem item = ((FrameworkElement)sender).DataContext as ShortcutItem;

            if (item != null)
            {
                item.Print();
            }
            (sender as Button).Focus();
        }
        /// <summary>
        /// Delete Button OnClick
        /// </summary>
        /// <param name="sender">sender Hide Button Control</param>
        /// <param name="e">e</param>
        private void Hide_click(object sender, RoutedEventArgs e)
        {
            // Click and button-up both go through HandleHideClicked, which asks for confirmation
            // first.
            HandleHideClicked(sender);
        }
        /// <summary>
        /// Delete Button OnClick
        /// </summary>
        /// <param name="sender">sender Hide Button Control</param>
        /// <param name="e">e</param>
        private void Hide_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HandleHideClicked(sender);
        }
        /// <summary>
        /// Edit Button Click
        /// </summary>
        /// <param name="sender">sender Edit Button Control</param>
        /// <param name="e">e</param>
        private void Edit_click(object sender, RoutedEventArgs e)
        {
            // Click and button-up both go through HandleEditClicked.
            HandleEditClicked(sender);
        }
        /// <summary>
        /// Edit Button Click
        /// </summary>
        /// <param name="sender">sender Edit Button Control</param>
        /// <param name="e">e</param>
        private void Edit_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            HandleEditClicked(sender);
        }
        /// <summary>
        /// Edit Button Click
        /// </summary>
        /// <param name="sender">sender Edit Button Control</param>
        private void HandleEditClicked(object sender)
        {
            // Uses the clicked button's DataContext, which may differ from the ListView selection
            // reported just below.
            ShortcutItem item = ((FrameworkElement)sender).DataContext as ShortcutItem;

            if (item != null)
            {
                // Resets the password cell; when ShowPassword was true, the change callback saves
                // any typed password first.
                ShowPassword = false;
                if (OnSelectedItemChanged != null)
                {
                    OnSelectedItemChanged(_ListView.SelectedItem);
                }
                ShortcutItemDetail itemDetailWindow = new ShortcutItemDetail();
                itemDetailWindow.DataContext = ((FrameworkElement)sender).DataContext;
                // ShowDialog blocks until the detail window closes; only then does the button get
                // focus back.
                itemDetailWindow.ShowDialog();
            }
            (sender as Button).Focus();
        }

        /// <summary>
        /// HideOrDelete_Loaded Event Handling
        /// </summary>
        /// <param name="sender">sender control</param>
        /// <param name="e">e</param>
        private void HideOrDelete_Loaded(object sender, RoutedEventArgs e)
        {
            // Application, Action and Folder rows get no Edit, Hide or Print button; the check runs each
            // time a button is loaded.
            if (((FrameworkElement)sender).DataContext is ShortcutItem)
            {
                var item = (sender as FrameworkElement).DataContext as ShortcutItem;
                if (item.Kind == ShortcutKind.Application
                    || item.Kind == ShortcutKind.Action 
                    || item.Kind == ShortcutKind.Folder)
                {
                    (sender as Button).Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// HandleHideClicked
        /// </summary>
        /// <param name="sender">sender Hide button control</param>
        private void HandleHideClicked(object sender)
        {
            // Nothing happens when the button's DataContext is not a ShortcutItem.
            ShortcutItem item = ((FrameworkElement)sender).DataContext as ShortcutItem;

            if (item != null)
            {
                // Same culture rule as the browser warning: the neutral UI culture or its parent,
                // so Arabic and Hebrew variants get the right-to-left box.
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.CurrentUICulture.IsNeutralCulture ? System.Globalization.CultureInfo.CurrentUICulture :
                            System.Globalization.CultureInfo.CurrentUICulture.Parent;
                string appName = Properties.Settings.Default.IsBiometriclessVersion ? Properties.Settings.Default.AppPEFullName : Properties.Settings.Default.AppFullName;
                if (ci.Name == "ar" || ci.Name == "he")
                {
                    if (System.Windows.MessageBox.Show(Properties.Resources.txtConfirmHide, appName, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.Yes, MessageBoxOptions.RtlReading|MessageBoxOptions.RightAlign) == MessageBoxResult.Yes)
                    {
                        // After Yes, Delete runs first, then OnItemDeleted is raised, then the
                        // column focus is reset; No leaves everything unchanged.
                        item.Delete();
                        if (OnItemDeleted != null)
                        {
                            OnItemDeleted();
                        }
                        focusedColumnIndex = ColumnIndex.Invalid;
                    }
                }
                else
                {
                    // Same confirmation without right-to-left options, for all other cultures.
                    if (System.Windows.MessageBox.Show(Properties.Resources.txtConfirmHide, appName, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        item.Delete();
                        if (OnItemDeleted != null)
                        {
                            OnItemDeleted();
                        }
                        focusedColumnIndex = ColumnIndex.Invalid;
                    }
                }
            }
        }
        
        #endregion
    }
}
