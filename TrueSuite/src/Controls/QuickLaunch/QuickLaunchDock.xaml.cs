/*
 * Shows the quick-launch shortcut list as a horizontal strip sized for twelve buttons, and turns
 * clicks, double-clicks and keys into an edit dialog or a shell launch of the shortcut's URL.
 * Items arrive through the main window's list-loaded event. The scroll buttons, the mouse wheel,
 * window state changes and zoom-panel resizes all move the ScrollViewer inside the ItemsControl
 * template. firstVisibleIndex records the leftmost button so the offset can be rebuilt after the
 * edit dialog closes or a resize. For shortcuts that are not actions, applications or folders, and
 * only while an OTP type is set, a whitelist JSON file next to the entry assembly is read once per
 * process. Matching login URLs then show an OTP message in the detail viewer. showOTPMessage keeps
 * a hover-leave from hiding that message while the edit dialog owns it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using TrueSuite.Util;
using TrueSuite.Util.DragDrop;
using TrueSuite.Data;
using TrueSuite.Dialogs;
using System.Diagnostics;
using System.Windows.Threading;
using System.Printing;
using System.Reflection;
using System.IO;
using System.Windows.Interop;

namespace TrueSuite.Controls.QuickLaunch
{
    /// <summary>
    /// Interaction logic for QuickLaunchDock.xaml
    /// </summary>
    public partial class QuickLaunchDock : UserControl
    {
        /// <summary>
        /// Set once in the constructor. Every detail-viewer call in this control goes through it.
        /// </summary>
        MainWindow _MainWindow;
        /// <summary>
        /// The strip width is sized for this many buttons. It also caps firstVisibleIndex at
        /// Items.Count - 12, so with 20 items the index stays within 0..8, and with 12 or fewer
        /// items it never rises above 0.
        /// </summary>
        const int visibleNum = 12;
        /// <summary>
        /// Null until a page button's visibility first changes. Until then, _SetReflectionWidth and
        /// the window-state handler do nothing.
        /// </summary>
        private ScrollViewer _ScrollViewer;
        /// <summary>
        /// Last size reported by any image button, used as the scroll-button step. It stays 0x0
        /// until the first button SizeChanged, so early clicks step only the 6-unit margin.
        /// </summary>
        private Size _ImageButtonSize;

        public delegate void EditItemDialogClosed();
        /// <summary>
        /// Raised after the edit dialog closes, whether it was accepted or cancelled.
        /// </summary>
        public event EditItemDialogClosed OnEditItemDialogClosed;

        private delegate void _ScrollDelegate(double offset);

        /// <summary>
        /// Only the scroll buttons change this index. Their checks keep it between 0 and
        /// Items.Count - 12, counting clicks even when the offset itself is already clamped.
        /// </summary>
        int firstVisibleIndex = 0;

        /// <summary>
        /// Static, so a whitelist read by one dock instance is shared by every other instance and
        /// by the hover path.
        /// </summary>
        public static bool firstTime = true;    // Flag used for checking the first time OTP whitelist file is loaded.

        /// <summary>
        /// True while the edit dialog has put the OTP message up. Image_MouseLeave reads it.
        /// </summary>
        public bool showOTPMessage = false;

        public QuickLaunchDock()
        {
            InitializeComponent();
            _MainWindow = Application.Current.MainWindow as MainWindow;
            // The list-loaded event is what supplies ItemsSource. Nothing is shown until the main
            // window raises it.
            _MainWindow.OnQuickLaunchListLoaded += new MainWindow.QuickLaunchListLoaded(_MainWindow_OnQuickLaunchListLoaded);
            _MainWindow.StateChanged += _MainWindow_StateChanged;
            this.SizeChanged += new SizeChangedEventHandler(QuickLaunchDock_SizeChanged);
            App.OnStyleChanged += new App.StyleChangedDelegate(App_OnStyleChanged);
        }

        void App_OnStyleChanged()
        {
            _SetReflectionWidth();
        }

        void _ScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _SetReflectionWidth();
        }

        /// <summary>
        /// Parks the viewer at the left end, then restores the saved offset at SystemIdle priority.
        /// The restore therefore runs after the queued layout work from the state change has been
        /// processed.
        /// </summary>
        void _MainWindow_StateChanged(object sender, EventArgs e)
        {
            // We reset the scroll viewer to the left end in case when we get back from the maximized state
            if (_ScrollViewer != null)
            {
                double offset = _ScrollViewer.HorizontalOffset;
                _ScrollViewer.ScrollToLeftEnd();
                Dispatcher.BeginInvoke(new _ScrollDelegate(ScrollToOffset), DispatcherPriority.SystemIdle, offset);
            }
        }

        void ScrollToOffset(double offset)
        {
            _ScrollViewer.ScrollToHorizontalOffset(offset);
        }

        void QuickLaunchDock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _SetReflectionWidth();
        }

        void _MainWindow_OnQuickLaunchListLoaded(CollectionViewSource QuickLaunchList)
        {
            // Binds to the collection view rather than the raw list, so the view's current sort
            // and filter apply to the strip.
            _ItemsControl.ItemsSource = QuickLaunchList.View;
        }

        private void _ScrollLeftButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)_ItemsControl.Template.FindName("_ScrollViewer", _ItemsControl);
            // One step is a button width plus its 6-unit margin. For example, a 64-wide button
            // moves the strip 70 units.
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - _ImageButtonSize.Width - 6);
            if (firstVisibleIndex > 0)
                firstVisibleIndex--;
        }

        private void _ScrollRightButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)_ItemsControl.Template.FindName("_ScrollViewer", _ItemsControl);
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + _ImageButtonSize.Width + 6);
            if (firstVisibleIndex < _ItemsControl.Items.Count - visibleNum)
                firstVisibleIndex++;
        }

        private void Grid_MouseWheel(Object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)_ItemsControl.Template.FindName("_ScrollViewer", _ItemsControl);
            // One line scroll per started 80 units of wheel delta. Delta 120 gives two steps (i =
            // 0, 80) and delta -240 gives three. Positive delta scrolls right, negative scrolls
            // left.
            for (int i = 0; i < Math.Abs(e.Delta); i += 80)
            {
                if (e.Delta > 0)
                    scrollViewer.LineRight();
                else
                    scrollViewer.LineLeft();
            }
        }

        private void ImageButton_Click(object sender, RoutedEventArgs e)
        {
            HandleImageButtonClicked(sender);
        }

        private void ImageButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Both a Click and a preview mouse-up route to the same handler, so a single press may
            // reach it twice.
            HandleImageButtonClicked(sender);
        }
        
        private void HandleImageButtonClicked(object sender)
        {
            var button = sender as Button;
            if (button != null && button.DataContext is ShortcutItem)
            {
                ShortcutItem item = button.DataContext as ShortcutItem;

                // Action, application and folder shortcuts get no edit dialog from this path.
                // Every other kind does.
                if (item.Kind != ShortcutKind.Action
                    && item.Kind != ShortcutKind.Application
                    && item.Kind != ShortcutKind.Folder)
                {

#region OTP Whitelist 
                    // Read OTP Whitelist only when an OTP type is set
                    if (TrueAPI.OTPType != TrueAPI.OTP_TYPE.OTP_TYPE_NONE)
                    {
                        // Check to see if OTP Whitelist has already loaded once.
                        if (firstTime == true)
                        {
                            // Read OTP File
                            BioLayConvert.OTPReadJsonFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WhiteListExample.json"));
                            // Cleared only after the read returns. If the read throws, the flag
                            // stays set and the next click or hover tries again.
                            firstTime = false;
                        }

                        // Check the login URL against the OTP Whitelist
                        if (BioLayConvert.OTPSearchURL(item.LoginUriString) == true)
                        {
                            _MainWindow._DetailViewer.ShowOTPMessage(true);
                            // Records that this dialog owns the message, so hover-leave does not
                            // hide it while the dialog is open.
                            showOTPMessage = true;
                        }
                    }
#endregion

                    var dialog = new ShortcutItemDetail();
                    dialog.DataContext = button.DataContext;

                    // ShowDialog returns a bool? that has a value whether the dialog was accepted
                    // or cancelled, so the cleanup below runs on either close.
                    if (dialog.ShowDialog().HasValue)
                    {
                        // If we asked for OTP Whitelist show and to hide it when this dialog is done
                        if (showOTPMessage == true)
                        {
                            _MainWindow._DetailViewer.ShowOTPMessage(false);
                            showOTPMessage = false;
                        }

                        // Checked for null because the event may have no subscribers.
                        if (OnEditItemDialogClosed != null)
                            OnEditItemDialogClosed();

                        ScrollViewer scrollViewer = (ScrollViewer)_ItemsControl.Template.FindName("_ScrollViewer", _ItemsControl);
                        // this is to check whether the modifying icon is beyond the scroll viewer
                        if (scrollViewer.HorizontalOffset > 0)
                        {
                            // Below the last-page limit, the offset is rebuilt as the button's
                            // width plus its 6-unit margin times the index, as the page buttons
                            // step.
                            if (firstVisibleIndex < _ItemsControl.Items.Count - visibleNum)
                            {
                                // we need to scroll to position that is beyond the scroll viewer
                                scrollViewer.ScrollToHorizontalOffset((button.ActualWidth + 6) * firstVisibleIndex);
                            }
                            else
                            {
                                // At or past the last page, the offset is taken from the viewer's
                                // right end instead of being computed from the index.
                                scrollViewer.ScrollToRightEnd();
                            }
                        }
                    }
                }
            }
        }

        private void _PageButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The page button lives in the ScrollViewer's template, so its templated parent is the
            // viewer this control keeps.
            _ScrollViewer = (sender as FrameworkElement).TemplatedParent as ScrollViewer;
            _SetReflectionWidth();
        }

        private void _SetReflectionWidth()
        {
            // The reflection is kept as wide as the scroll viewer. Style changes, control resizes
            // and page-button visibility changes all re-run this.
            if (_ScrollViewer != null)
                _Reflection.Width = _ScrollViewer.ActualWidth;
        }

        private void ImageButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The static DragDropManager flag is set before the launch.
            DragDropManager._isMouseDoubleClick = true;
            HandleImageButtonDoubleClicked(sender);
        }

        private void ImageButton_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _ImageButtonSize = e.NewSize;
            // Sizes the strip for twelve buttons plus 100 extra units. For example, a 64-wide
            // button gives (64 + 6) * 12 + 100 = 940.
            _ItemsControl.Width = (_ImageButtonSize.Width + 6) * visibleNum + 100;
        }

        private void HandleImageButtonDoubleClicked(object sender)
        {
            var button = sender as Button;
            if (button != null && button.DataContext is ShortcutItem)
            {
                ShortcutItem item = button.DataContext as ShortcutItem;

                try
                {
                    if (item.Kind != ShortcutKind.Action &&
                        item.Kind != ShortcutKind.Application &&
                        item.Kind != ShortcutKind.Folder)
                    {
                        if (item.HasIdentityCard)
                        {
                            // Shortcuts with an identity card open their login URI, others open
                            // UriString. UseShellExecute hands the string to the shell, so the
                            // default handler for the URL opens it.
                            Process.Start(new ProcessStartInfo(item.LoginUriString) { UseShellExecute = true });
                        }
                        else
                        {
                            // default browser
                            Process.Start(new ProcessStartInfo(item.UriString) { UseShellExecute = true });
                        }
                    }
                }
                catch (System.ComponentModel.Win32Exception ex)
                {
                    // A Win32Exception from Process.Start lands here. It is logged and the user is
                    // shown a message instead of the exception propagating.
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, String.Format("{0} in launching browser", ex.ToString()));

                    // A specific culture falls back to its parent's name, so "he-IL" becomes "he".
                    // A neutral culture is used as is.
                    string lang = System.Globalization.CultureInfo.CurrentUICulture.IsNeutralCulture ? System.Globalization.CultureInfo.CurrentUICulture.Name : System.Globalization.CultureInfo.CurrentUICulture.Parent.Name;
                    if (lang == "ar" || lang == "he")
                    {
                        // Arabic and Hebrew get a right-aligned, right-to-left message box. In
                        // each branch the title is AppPEFullName for the biometricless build and
                        // AppFullName otherwise.
                        if (Properties.Settings.Default.IsBiometriclessVersion)
                            MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppPEFullName, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                        else
                            MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppFullName, MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
                    }
                    else
                    {
                        if (Properties.Settings.Default.IsBiometriclessVersion)
                            MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppPEFullName, MessageBoxButton.OK, MessageBoxImage.Hand);
                        else
                            MessageBox.Show(Properties.Resources.txtSetDefaultBrowserWarning, Properties.Settings.Default.AppFullName, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }
        }

        /// <summary>
        /// Enter does the same as a double-click (launch), and the Apps key does the same as a
        /// click (edit dialog).
        /// </summary>
        private void ImageButton_KeyUp(object sender, KeyEventArgs e)
        {
            // if the enter key was pressed (it's easy to get carried away
            // by that open menu button and miss these two...)
            if (e.Key.Equals(Key.Return))
            {
                HandleImageButtonDoubleClicked(sender);
            }
            else if (e.Key.Equals(Key.Apps))
            {
                HandleImageButtonClicked(sender);
            }
        }

        private void _ZoomPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-applies the offset when the zoom panel resizes, but only when the viewer is not
            // at the origin.
            ScrollViewer scrollViewer = (ScrollViewer)_ItemsControl.Template.FindName("_ScrollViewer", _ItemsControl);

            // this is to check whether the scroll viewer is being reset to origin
            if (scrollViewer.HorizontalOffset > 0)
            {
                AnimatedZoomPanel panel = (AnimatedZoomPanel)sender;
                // Each branch breaks, so only the first child's width is used. The offset here is
                // child width times the index, with no margin term added.
                foreach (FrameworkElement child in panel.Children)
                {
                    if (firstVisibleIndex < _ItemsControl.Items.Count - visibleNum)
                    {
                        // we need to scroll to position that is beyond the scroll viewer
                        scrollViewer.ScrollToHorizontalOffset(child.ActualWidth * firstVisibleIndex);
                        break;
                    }
                    else
                    {
                        scrollViewer.ScrollToRightEnd();
                        break;
                    }
                }
            }
        }

        private void ImageButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The handler expects an Image whose direct parent is the Button. Any other sender
            // does nothing.
            Image image = sender as Image;
            if (image != null && image.DataContext is ShortcutItem)
            {
                ScrollViewer scrollViewer = (ScrollViewer)_ItemsControl.Template.FindName("_ScrollViewer", _ItemsControl);
                Button button = image.Parent as Button;
                if (button != null)
                {
                    // this is to check whether the scroll viewer is being reset to origin
                    if (scrollViewer.HorizontalOffset > 0)
                    {
                        if (firstVisibleIndex < _ItemsControl.Items.Count - visibleNum)
                        {
                            // we need to scroll back to the first visible item
                            scrollViewer.ScrollToHorizontalOffset((button.ActualWidth + 6) * firstVisibleIndex);
                        }
                        else
                        {
                            scrollViewer.ScrollToRightEnd();
                        }
                    }
                }
            }
        }

        // If this if a OTP Message Log URL, show message in DetailView.
        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            // The handler expects the sender to be a Button carrying a ShortcutItem.
            var button = sender as Button;
            if (button != null && button.DataContext is ShortcutItem)
            {
                ShortcutItem item = button.DataContext as ShortcutItem;

                // Unlike the click path, this also requires that the item has no identity card. It
                // never sets showOTPMessage, so Image_MouseLeave is free to hide the message
                // again.
                if (item.Kind != ShortcutKind.Action &&
                    item.Kind != ShortcutKind.Application &&
                    item.Kind != ShortcutKind.Folder &&
                    item.HasIdentityCard != true &&
                    TrueAPI.OTPType != TrueAPI.OTP_TYPE.OTP_TYPE_NONE)
                {
                    
                    // Check to see if OTP Whitelist has already loaded once.
                    if (firstTime == true)
                    {
                        // Read OTP File
                        BioLayConvert.OTPReadJsonFile(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WhiteListExample.json"));
                        firstTime = false;
                    }

                    // Check the login URL against the OTP Whitelist
                    if (BioLayConvert.OTPSearchURL(item.LoginUriString) == true)
                    {
                        _MainWindow._DetailViewer.ShowOTPMessage(true);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the message on leave unless the edit dialog path is still holding it.
        /// </summary>
        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            // While the edit dialog has asked for the OTP Whitelist, don't hide it when the mouse leaves
            if (!showOTPMessage)
                _MainWindow._DetailViewer.ShowOTPMessage(false);
        }

        /// <summary>
        /// Reads the thumbnail's pixel size with System.Drawing, disposing the image after use. It
        /// returns false, leaving size untouched, if the file is missing or anything throws.
        /// </summary>
        private bool GetThumbFileSize(ShortcutItem item, ref System.Drawing.Size size)
        {
            bool bRes = false;

            try
            {
                string path = System.IO.Path.Combine(item.ThumbnailPath, item.ThumbnailFileName);
                if (System.IO.File.Exists(path) == true)
                {
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(path))
                    {
                        size = image.Size;
                    }
                    bRes = true;
                }
            }
            catch{

            }
            return bRes;
        }

        private void ImageButton_Initialized(object sender, EventArgs e)
        {
            var button = sender as Button;

            // The button comes from an "as" cast, so a non-Button sender reaches UpdateImageButton
            // as null and is skipped there.
            UpdateImageButton(button);
        }

        /// <summary>
        /// For downloaded icons narrower than the button, sets a uniform margin of half the spare
        /// width minus 4. For example, a 64-wide button with a 32-wide thumbnail gets (64 - 32) / 2
        /// - 4 = 12. Every ShortcutItem button gets its IconType name in Tag. Any exception is
        /// swallowed.
        /// </summary>
        private void UpdateImageButton(Button button)
        {
            try
            {
                if (button != null && button.DataContext is ShortcutItem)
                {
                    ShortcutItem item = button.DataContext as ShortcutItem;
                    if (item != null &&
                        item.Kind != ShortcutKind.Action &&
                        item.Kind != ShortcutKind.Application &&
                        item.Kind != ShortcutKind.Folder &&
                        item.IconType == ShortcutIconType.DownLoaded)
                    {
                        Image image = button.FindName("_Image") as Image;

                        System.Drawing.Size thumbFileSize = new System.Drawing.Size();
                        if (GetThumbFileSize(item, ref thumbFileSize) && image != null)
                        {
                            if (thumbFileSize.Width < button.Width)
                            {
                                // Modify image margin to center thumb image
                                double margin = (button.Width - thumbFileSize.Width) / 2 - 4;
                                image.Margin = new Thickness(margin);
                            }
                        }
                    }
                    button.Tag = item.IconType.ToString();
                }
            }
            catch
            {
                // Do nothing
            }
        }

        public void UpdateImageButtonStyle()
        {
            // Re-applies thumbnail margins and Tag to every button currently in the strip's visual
            // tree.
            EnumVisual(_ItemsControl);
        }

        /// <summary>
        /// Depth-first walk of the whole visual subtree. Buttons are updated, and their own
        /// children are walked too.
        /// </summary>
        public void EnumVisual(Visual myVisual)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(myVisual); i++)
            {
                Visual childVisual = (Visual)VisualTreeHelper.GetChild(myVisual, i);
                
                if(childVisual is Button){
                    Button button = childVisual as Button;
                    
                    UpdateImageButton(button);
                }

                // Enumerate children of the child visual object.
                EnumVisual(childVisual);
            }

        }

    }
}
