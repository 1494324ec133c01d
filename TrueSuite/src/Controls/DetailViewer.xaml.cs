/*
 * Shows a horizontally paged strip of docks (card, image, message, video and a one-time-password
 * dock) and scrolls to one of them whenever the View dependency property changes. ShowMessage sets
 * the text, the status images and which buttons are visible and focused from MessageFlags, then
 * sets View to UnSet and back to Message so the change callback always runs and rescrolls. Three
 * DispatcherTimers hide a message, chain a follow-up message, or reset an error prompt after seven
 * seconds. Media playback, choosing and saving the avatar through the main window's TrueAPI, and
 * page buttons and arrow keys kept in step with a ScrollPageController make up the rest.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using TrueSuite.Util;
using System.ComponentModel;
using TrueSuite.Data;

namespace TrueSuite.Controls
{
    /// <summary>
    /// Interaction logic for DetailViewer.xaml
    /// </summary>
    public partial class DetailViewer : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Taken from Application.Current.MainWindow with an "as" cast, so it is null if the main
        /// window is not a MainWindow; AvatarImage and _ChangeImage_Click dereference it.
        /// </summary>
        MainWindow _MainWindow;

        /// <summary>
        /// Runs once after a message is shown with a duration and no follow-up, then hides the
        /// message and switches View to Card.
        /// </summary>
        DispatcherTimer _HideMessageTimer;
        /// <summary>
        /// Runs once after a message is shown with a duration and a follow-up, then shows
        /// _NextMessage. It fires only once because ShowMessage stops it before doing anything
        /// else.
        /// </summary>
        DispatcherTimer _NextMessageTimer;
        /// <summary>
        /// Restarted for every error-swipe message. After seven seconds it puts back the slide
        /// prompt.
        /// </summary>
        DispatcherTimer _ErrorMessageTimer;
        /// <summary>
        /// Follow-up text for _NextMessageTimer. _StopAndHideMessaging clears it.
        /// </summary>
        string _NextMessage;

        /// <summary>
        /// _MainWindow is read before InitializeComponent. All handler wiring comes after it,
        /// because the named elements such as _MediaElement and _AnimatedScrollViewer exist only
        /// once InitializeComponent has run.
        /// </summary>
        public DetailViewer()
        {
            _MainWindow = Application.Current.MainWindow as MainWindow;

            InitializeComponent();

            _MediaElement.MediaOpened += new RoutedEventHandler(_MediaElement_MediaOpened);

            _MediaElement.MediaFailed +=new EventHandler<ExceptionRoutedEventArgs>(_MediaElement_MediaFailed);

            _MediaElement.MediaEnded += new RoutedEventHandler(_MediaElement_MediaEnded);

            _AnimatedScrollViewer.SizeChanged += new SizeChangedEventHandler(_AnimatedScrollViewer_SizeChanged);

            _AnimatedScrollViewer.ScrollChanged += new ScrollChangedEventHandler(_AnimatedScrollViewer_ScrollChanged);

            _ScrollPageController.OnSelectedPageChanged += new ScrollPageController.SelectedPageChanged(_ScrollPageController_OnSelectedPageChanged);

            _HideMessageTimer = new DispatcherTimer();
            _HideMessageTimer.Tick += new EventHandler(_HideMessageTimer_Tick);

            _NextMessageTimer = new DispatcherTimer();
            _NextMessageTimer.Tick += new EventHandler(_NextMessageTimer_Tick);

            _ErrorMessageTimer = new DispatcherTimer();
            // Only the error timer has a fixed interval; ShowMessage sets the other two intervals
            // from each call's duration.
            _ErrorMessageTimer.Interval = TimeSpan.FromSeconds(7);
            _ErrorMessageTimer.Tick += new EventHandler(_ErrorMessageTimer_Tick);

            Hand.FingerDragTargetAdvisor.OnShortcutItemDropped += new Hand.FingerDragTargetAdvisor.ShortcutItemDropped(FingerDragTargetAdvisor_OnShortcutItemDropped);

            SetLabelVisibility();
        }

        /// <summary>
        /// Replaces an error text with the slide prompt and hides both status images. View is left
        /// alone, so the message dock stays on screen. Stopping the timer makes it one-shot until
        /// ShowMessage starts it again.
        /// </summary>
        void _ErrorMessageTimer_Tick(object sender, EventArgs e)
        {
            _MessageText.Text = Properties.Resources.txtSlideTheSelectedFinger;
            _BadImage.Visibility = Visibility.Collapsed;
            _GoodImage.Visibility = Visibility.Collapsed;
            _ErrorMessageTimer.Stop();
        }

        /// <summary>
        /// Clears the message only while the add-quick-launch prompt is showing, so any other
        /// message survives a drop; HideMessage() also switches View to Card.
        /// </summary>
        void FingerDragTargetAdvisor_OnShortcutItemDropped(ShortcutItem item)
        {
            if (_MessageText.Text == Properties.Resources.txtAddQuickLaunch)
            {
                HideMessage();
            }
        }

        /// <summary>
        /// Stops the hide and next-message timers, if they were created, when the control is
        /// finalized.
        /// </summary>
        ~DetailViewer()
        {
            if (null != _HideMessageTimer)
            {
                _HideMessageTimer.Stop();
            }

            if (null != _NextMessageTimer)
            {
                _NextMessageTimer.Stop();
            }
        }

        /// <summary>
        /// The image is kept in _MainWindow.TrueAPI rather than in this control. The setter raises
        /// PropertyChanged so that bindings to AvatarImage on this control refresh.
        /// </summary>
        public ImageSource AvatarImage
        {
            get
            {
                return _MainWindow.TrueAPI.AvatarImage;
            }
            set
            {
                _MainWindow.TrueAPI.AvatarImage = value;
                NotifyPropertyChanged("AvatarImage");
            }
        }

        #region Scroll Buttons
        /// <summary>
        /// Page index times the viewport width gives the target offset; for example page 2 at width
        /// 600 scrolls to 1200. The vertical offset is kept.
        /// </summary>
        void _ScrollPageController_OnSelectedPageChanged(int newPage)
        {
            _AnimatedScrollViewer.AnimateScroll(_AnimatedScrollViewer.ActualWidth * newPage, _AnimatedScrollViewer.VerticalOffset);
        }

        /// <summary>
        /// Setting View to UnSet here means the next assignment of any state is a real change, so
        /// its callback runs again. The page math is skipped while the width is 0 so there is no
        /// division by zero.
        /// </summary>
        void _AnimatedScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            View = ViewState.UnSet; // force refresh after scroll
            if (_AnimatedScrollViewer.ActualWidth != 0)
            {
                // Truncating division; for example an extent of 1800 and a width of 600 gives 3
                // pages.
                int pageCount = (int)(_AnimatedScrollViewer.ExtentWidth / _AnimatedScrollViewer.ActualWidth);
                _ScrollPageController.PageCount = pageCount;

                // For example an offset of 650 at width 600 gives page 1, and the next line snaps
                // the offset back to 600.
                int selectedPage = (int)(_AnimatedScrollViewer.HorizontalOffset / _AnimatedScrollViewer.ActualWidth);
                _ScrollPageController.SelectedPage = selectedPage;
                _AnimatedScrollViewer.ScrollToHorizontalOffset((double)selectedPage * _AnimatedScrollViewer.ActualWidth);
                // wait until now to unhide the buttons
                if (_AnimatedScrollViewer.HorizontalOffset == 0)
                {
                    // There is no earlier page at offset 0.
                    _PageLeftButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _PageLeftButton.Visibility = Visibility.Visible;
                }
                // The right button is hidden when everything fits in one page or the last page is
                // showing; with extent 1800 and width 600 that is any offset of 1200 or more.
                if (_AnimatedScrollViewer.ExtentWidth <= _AnimatedScrollViewer.ActualWidth || _AnimatedScrollViewer.HorizontalOffset >= _AnimatedScrollViewer.ExtentWidth - _AnimatedScrollViewer.ActualWidth)
                {
                    _PageRightButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    _PageRightButton.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Keeps the same page showing across a resize. The page index comes from the old width and
        /// the offset from the new width. For example, offset 1200 at old width 600 is page 2,
        /// which becomes offset 1600 at new width 800. On the first layout the previous width is 0,
        /// so page 0 is used.
        /// </summary>
        void _AnimatedScrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int selectedPage = 0;
            if (e.PreviousSize.Width > 0)
            {
                selectedPage = (int)(_AnimatedScrollViewer.HorizontalOffset / e.PreviousSize.Width);
            }
            _AnimatedScrollViewer.ScrollToHorizontalOffset((double)selectedPage * e.NewSize.Width);
        }
        #endregion

        #region Media controls
        /// <summary>
        /// The source is cleared first so that the same path set again counts as a new source. The
        /// URI is built as relative, so mediaPath must be a relative path. Showing the video dock
        /// and switching View happen later, in _MediaElement_MediaOpened.
        /// </summary>
        public void PlayMedia(string mediaPath)
        {
            _MediaElement.Source = null;
            _MediaElement.Source = new Uri(mediaPath, UriKind.Relative);
            _MediaElement.Play();
        }

        /// <summary>
        /// Hides the video dock but does not change View.
        /// </summary>
        void _MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Media Ended");
            _VideoDock.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Writes the error to the console and hides the dock. View has not become Video, because
        /// MediaOpened never ran.
        /// </summary>
        void _MediaElement_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            Console.WriteLine(e.ErrorException.Message);
            _VideoDock.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Setting View to Video runs _StopAndHideMessaging from the view callback, so pending
        /// message timers stop and the message text is cleared.
        /// </summary>
        void _MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Media Opened");
            _VideoDock.Visibility = Visibility.Visible;
            View = ViewState.Video;
        }

        /// <summary>
        /// When true, the dock is shown and the strip scrolls to it. When false, the dock is only
        /// hidden and View is left as it is.
        /// </summary>
        public void ShowOTPMessage(bool visible)
        {
            if(visible)
            {
                _OTPDock.Visibility = Visibility.Visible;
                View = ViewState.OTPMessage;
            }
            else
            {
                _OTPDock.Visibility = Visibility.Hidden;
            }
        }
        #endregion
    
        #region Message controls

        /// <summary>
        /// Passing through UnSet makes the callback run again even when View is already Message, so
        /// the strip scrolls back to the message dock on every progress update. The callback still
        /// hides the message dock if the text is empty.
        /// </summary>
        internal void SetProgress(double progress)
        {
            _Progress.Visibility = Visibility.Visible;
            _Progress.Value = progress;
            View = ViewState.UnSet;  // force refresh on progress (because it's a fake scrolling screen)
            View = ViewState.Message;
        }

        /// <summary>
        /// HideMessage() switches to Card, and stopping the timer afterwards makes it fire only
        /// once.
        /// </summary>
        void _HideMessageTimer_Tick(object sender, EventArgs e)
        {
            HideMessage();
            _HideMessageTimer.Stop();
        }

        internal void HideMessage()
        {
            HideMessage(true);
        }

        /// <summary>
        /// Clears the text. With switchView true, the Card callback also hides the message dock
        /// because the text is now empty. With false, neither View nor the dock's visibility
        /// changes.
        /// </summary>
        internal void HideMessage(bool switchView)
        {
            _MessageText.Text = string.Empty;
            if (switchView)
            {
                View = ViewState.Card;
            }
        }

        /// <summary>
        /// The follow-up has no buttons and no duration, so it stays until another message replaces
        /// it. ShowMessage stops this timer, so it does not fire again.
        /// </summary>
        void _NextMessageTimer_Tick(object sender, EventArgs e)
        {
            ShowMessage(_NextMessage, MessageFlags.None);
        }

        /// <summary>
        /// A zero duration means the message never hides on its own.
        /// </summary>
        internal void ShowMessage(string messageText, MessageFlags flags)
        {
            ShowMessage(messageText, flags, TimeSpan.FromTicks(0));
        }

        /// <summary>
        /// An empty follow-up means that, when the duration is non-zero, the message is hidden
        /// rather than chained.
        /// </summary>
        internal void ShowMessage(string messageText, MessageFlags flags, TimeSpan duration)
        {
            ShowMessage(messageText, flags, duration, String.Empty);
        }

        /// <summary>
        /// Stops both timers first, so that a pending hide or follow-up from an earlier call cannot
        /// overwrite this message. The status image is then chosen by comparing the text with
        /// resource strings: the good-swipe text shows the good image, the error texts show the bad
        /// image and start the seven-second error timer, and any other text shows neither.
        /// </summary>
        internal void ShowMessage(string messageText, MessageFlags flags, TimeSpan duration, string nextMessage)
        {

            _HideMessageTimer.Stop();
            _NextMessageTimer.Stop();
            _MessageText.Text = messageText;
            if (messageText == Properties.Resources.txtGoodSwipe)
            {
                _GoodImage.Visibility = Visibility.Visible;
                _BadImage.Visibility = Visibility.Collapsed;
                _ErrorMessageTimer.Stop();
            }
            else if (messageText == Properties.Resources.txtErrorSwipeTooHigh ||
                messageText == Properties.Resources.txtErrorSwipeTooHigh ||
                messageText == Properties.Resources.txtErrorSwipeTooLow ||
                messageText == Properties.Resources.txtErrorSwipeFarLeft ||
                messageText == Properties.Resources.txtErrorSwipeFarRight ||
                messageText == Properties.Resources.txtErrorSwipeTooFast ||
                messageText == Properties.Resources.txtErrorSwipeTooSlow ||
                messageText == Properties.Resources.txtErrorSwipeDefault ||
                messageText == Properties.Resources.txtErrorSwipeTooShort)
            {
                _BadImage.Visibility = Visibility.Visible;
                _GoodImage.Visibility = Visibility.Collapsed;
                _ErrorMessageTimer.Start();
            }
            else
            {//default case
                _BadImage.Visibility = Visibility.Collapsed;
                _GoodImage.Visibility = Visibility.Collapsed;
                _ErrorMessageTimer.Stop();
            }
            // Each button is shown when its bit is set in flags. For example, Yes|Cancel (17)
            // shows Yes and Cancel and collapses Back, Next and NoThanks.
            _BackButton.Visibility = (flags & MessageFlags.Back) == MessageFlags.Back ? Visibility.Visible : System.Windows.Visibility.Collapsed;
            _NextButton.Visibility = (flags & MessageFlags.Next) == MessageFlags.Next ? Visibility.Visible : System.Windows.Visibility.Collapsed;
            // Next, Yes and Cancel take focus in that order when visible, so the last visible one
            // keeps it; with Yes|Cancel, Cancel ends up focused. A button that is not visible is
            // made non-focusable.
            if (_NextButton.Visibility == Visibility.Visible)
            {
                _NextButton.Focusable = true;
                _NextButton.Focus();
            }
            else
            {
                _NextButton.Focusable = false;
            }


            _YesButton.Visibility = (flags & MessageFlags.Yes) == MessageFlags.Yes ? Visibility.Visible : System.Windows.Visibility.Collapsed;

            if (_YesButton.Visibility == Visibility.Visible)
            {
                _YesButton.Focusable = true;
                _YesButton.Focus();
            }
            else
            {
                _YesButton.Focusable = false;
            }

            // Progress and Cancel use Hidden rather than Collapsed, so they keep their layout
            // space when they are not shown.
            _Progress.Visibility = (flags & MessageFlags.Progress) == MessageFlags.Progress ? Visibility.Visible : System.Windows.Visibility.Hidden;
            _CancelButton.Visibility = (flags & MessageFlags.Cancel) == MessageFlags.Cancel ? Visibility.Visible : System.Windows.Visibility.Hidden;
            if (_CancelButton.Visibility == Visibility.Visible)
            {
                _CancelButton.Focusable = true;
                _CancelButton.Focus();
            }
            else
            {
                _CancelButton.Focusable = false;
            }


            _NoThanksButton.Visibility = (flags & MessageFlags.NoThanks) == MessageFlags.NoThanks ? Visibility.Visible : System.Windows.Visibility.Collapsed;
            // Going through UnSet guarantees the Message callback runs, so a new message rescrolls
            // even if View was already Message.
            View = ViewState.UnSet; // force refresh on next message
            View = ViewState.Message;
            // For example, a 3-second duration with no follow-up hides the message and shows Card
            // after 3 s. With a follow-up, the follow-up replaces the text after 3 s and stays.
            if (duration.Ticks != 0)
            {
                if (String.IsNullOrEmpty(nextMessage))
                {
                    _HideMessageTimer.Interval = duration;
                    _HideMessageTimer.Start();
                }
                else
                {
                    _NextMessageTimer.Interval = duration;
                    _NextMessage = nextMessage;
                    _NextMessageTimer.Start();
                }
            }
        }
        #endregion

        // Scroll Enabled DependencyProperty
        public static readonly DependencyProperty ScrollEnabledProperty = DependencyProperty.Register("ScrollEnabled", typeof(bool), typeof(DetailViewer), new UIPropertyMetadata(true, OnScrollEnabledChangedCallback));


        /// <summary>
        /// Bit values that callers OR together; None shows no buttons and hides the progress bar.
        /// </summary>
        [Flags]
        internal enum MessageFlags : uint
        {
            None = 0,
            Yes = 1,
            Next = 2,
            Back = 4,
            Progress = 8,
            Cancel = 16,
            NoThanks = 32
        }

        /// <summary>
        /// Defaults to true, as registered in ScrollEnabledProperty.
        /// </summary>
        public bool ScrollEnabled
        {
            get { return (bool)GetValue(ScrollEnabledProperty); }
            set { SetValue(ScrollEnabledProperty, value); }
        }

        /// <summary>
        /// True shows the scroll button dock and sets the horizontal scrollbar to Hidden, so the
        /// viewer can still scroll while the bar stays out of sight. False hides the dock and sets
        /// the scrollbar to Disabled, which turns off horizontal scrolling.
        /// </summary>
        private static void OnScrollEnabledChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DetailViewer dv = d as DetailViewer;
            if (dv != null)
            {
                dv._ScrollButtonDock.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;

                dv._AnimatedScrollViewer.HorizontalScrollBarVisibility = (bool)e.NewValue ? ScrollBarVisibility.Hidden : ScrollBarVisibility.Disabled;
            }
        }

        /// <summary>
        /// UnSet has no dock. It is only set so that the next real state counts as a change.
        /// </summary>
        public enum ViewState
        {
            Video, Image, Message, Card, OTPMessage, UnSet
        };

        // View DependencyProperty
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View",
            typeof(ViewState), typeof(DetailViewer), new UIPropertyMetadata(ViewState.Image, OnViewChangedCallback));

        /// <summary>
        /// Defaults to Image, as registered in ViewProperty.
        /// </summary>
        public ViewState View
        {
            get { return (ViewState)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// The message dock is shown for Message, then hidden whenever the text is empty, whatever
        /// the state. Switching to another state with text still present therefore leaves the
        /// message dock visible. Each state maps to its dock and the strip scrolls there; UnSet
        /// matches no case, so no scroll happens.
        /// </summary>
        private static void OnViewChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DetailViewer dv = d as DetailViewer;
            if (dv != null)
            {

                ViewState newValue = ((ViewState)e.NewValue);
                if (newValue == ViewState.Message)
                {
                    dv._MessageDock.Visibility = Visibility.Visible;
                }
                if (String.IsNullOrEmpty(dv._MessageText.Text))
                {
                    dv._MessageDock.Visibility = Visibility.Hidden;
                }
                FrameworkElement scrollTarget = null;

                switch (newValue)
                {
                    case ViewState.Card:
                        scrollTarget = dv._CardDock;
                        break;
                    case ViewState.Image:
                        scrollTarget = dv._ImageDock;
                        break;
                    case ViewState.Message:
                        scrollTarget = dv._MessageDock;
                        break;
                    case ViewState.Video:
                        dv._StopAndHideMessaging();
                        scrollTarget = dv._VideoDock;
                        break;
                    case ViewState.OTPMessage:
                        scrollTarget = dv._OTPDock;
                        break;
                }

                if (scrollTarget != null)
                {
                    dv.ScrollToPage(scrollTarget);
                }
            }
        }

        /// <summary>
        /// Uses HideMessage(false) because this runs inside the view callback while View is
        /// becoming Video; switching to Card here would override that. Both timers exist once the
        /// constructor has run, so the text is cleared whenever this runs.
        /// </summary>
        void _StopAndHideMessaging()
        {
            bool stopped = false;
            if (_HideMessageTimer != null)
            {
                _HideMessageTimer.Stop();
                stopped = true;
            }
            if (_NextMessageTimer != null)
            {
                _NextMessageTimer.Stop();
                stopped = true;
            }
            _NextMessage = String.Empty;
            if (stopped)
            {
                HideMessage(false);
            }
        }

        /// <summary>
        /// Adds up the widths of the children before the target. Collapsed children take no space
        /// and are skipped, while Hidden ones still count. For example, widths 600, 600 and 600
        /// before the target with the middle one collapsed give 1200. If the target is not a child,
        /// the total is the width of every non-collapsed child.
        /// </summary>
        private void ScrollToPage(FrameworkElement scrollTarget)
        {
            double totalX = 0;
            foreach (FrameworkElement child in _DockScrollPanel.Children)
            {
                if (child == scrollTarget)
                {
                    break;
                }
                else
                {
                    if (child.Visibility != Visibility.Collapsed)
                    {
                        totalX += child.ActualWidth;
                    }
                }
            }
            _AnimatedScrollViewer.AnimateScroll(totalX, _AnimatedScrollViewer.VerticalOffset);
        }

        private void _ImageButton_Click(object sender, RoutedEventArgs e)
        {
            View = ViewState.Image;
        }

        private void _CardButton_Click(object sender, RoutedEventArgs e)
        {
            View = ViewState.Card;
        }

        /// <summary>
        /// Raised with the message button that was clicked.
        /// </summary>
        public delegate void ButtonClickedEvent(Button button);

        public event ButtonClickedEvent OnButtonClickedEvent;


        private delegate void SetCollapsedDelegate(UIElement element);

        /// <summary>
        /// Called through Dispatcher.Invoke in _MessageButton_Click.
        /// </summary>
        private void SetCollapsed(UIElement element)
        {
            element.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The event is raised only when there is a subscriber and the button is still visible. The
        /// button is collapsed first, at Send priority; from the UI thread, Invoke runs it at once.
        /// A second click on the same button therefore finds it collapsed and raises nothing.
        /// </summary>
        private void _MessageButton_Click(object sender, RoutedEventArgs e)
        {

            lock (sender as Button)
            {
                Button b = sender as Button;
                if (OnButtonClickedEvent != null && b.Visibility == Visibility.Visible)
                {
                    Dispatcher.Invoke(DispatcherPriority.Send, new SetCollapsedDelegate(SetCollapsed), b);
                    OnButtonClickedEvent(sender as Button);
                }
                
            }
        }

        /// <summary>
        /// Moves one viewport width left. ScrollChanged then snaps the offset and updates the page
        /// controller and the buttons.
        /// </summary>
        private void _PageLeftButton_Click(object sender, RoutedEventArgs e)
        {
            _AnimatedScrollViewer.AnimateScroll(_AnimatedScrollViewer.HorizontalOffset - _AnimatedScrollViewer.ActualWidth,
                _AnimatedScrollViewer.VerticalOffset);
        }

        /// <summary>
        /// Moves one viewport width right; ScrollChanged handles the snapping and the button
        /// visibility in the same way.
        /// </summary>
        private void _PageRightButton_Click(object sender, RoutedEventArgs e)
        {
            _AnimatedScrollViewer.AnimateScroll(_AnimatedScrollViewer.HorizontalOffset + _AnimatedScrollViewer.ActualWidth,
                _AnimatedScrollViewer.VerticalOffset);
        }

        /// <summary>
        /// Opens a Windows Forms file dialog that starts in My Pictures, or in Personal when that
        /// folder is empty or missing. The main window's FlowDirection is saved, set to
        /// right-to-left for an Arabic or Hebrew UI culture while the dialog is open, and restored
        /// afterwards whatever the result.
        /// </summary>
        private void _ChangeImage_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = Properties.Resources.txtChooseImage;
            openFileDialog.Filter = Properties.Resources.txtImageFilter;
            openFileDialog.Multiselect = false;
            string startFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            if (String.IsNullOrEmpty(startFolder) || !System.IO.Directory.Exists(startFolder))
            {
                startFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }


            openFileDialog.InitialDirectory = startFolder;
            FlowDirection flow = Application.Current.MainWindow.FlowDirection;
            // A neutral culture gives its own name, and a specific culture gives its parent's
            // name; for example "he-IL" gives "he".
            string culName = System.Globalization.CultureInfo.CurrentUICulture.IsNeutralCulture ? System.Globalization.CultureInfo.CurrentUICulture.Name : System.Globalization.CultureInfo.CurrentUICulture.Parent.Name;
            if (culName == "ar" || culName == "he")
            {
                Application.Current.MainWindow.FlowDirection = FlowDirection.RightToLeft;
            }
            if ((openFileDialog.ShowDialog(new Util.WindowWrapper(Application.Current.MainWindow))) == System.Windows.Forms.DialogResult.OK)
            {
                Application.Current.MainWindow.FlowDirection = flow;
                if (!String.IsNullOrEmpty(openFileDialog.FileName))
                {
                    try
                    {
                        // Decodes the chosen picture and picks an encoder from its lower-cased
                        // extension, with JPEG for any extension not listed. It then writes the
                        // picture to TrueAPI.AvatarImageFileName, creating or overwriting that
                        // file, and reloads the chosen file as the new AvatarImage. Any exception
                        // is logged and the avatar property is not set.
                        BitmapSource src = new BitmapImage(new Uri(openFileDialog.FileName));
                        string fileExt = Path.GetExtension(openFileDialog.FileName).ToLower();
                        BitmapEncoder encoder;
                        switch (fileExt)
                        {
                            case ".gif":
                                encoder = new GifBitmapEncoder();
                                break;
                            case ".png":
                                encoder = new PngBitmapEncoder();
                                break;
                            case ".jpg":
                                encoder = new JpegBitmapEncoder();
                                break;
                            case ".jpeg":
                                encoder = new JpegBitmapEncoder();
                                break;
                            case ".bmp":
                                encoder = new BmpBitmapEncoder();
                                break;
                            case ".tif":
                                encoder = new TiffBitmapEncoder();
                                break;
                            case ".tiff":
                                encoder = new TiffBitmapEncoder();
                                break;
                            default:
                                encoder = new JpegBitmapEncoder();
                                break;
                        }
                        encoder.Frames.Add(BitmapFrame.Create(src));
                        // Opened only once the picture has decoded, so a picture that fails
                        // leaves the avatar file as it was; closed on failure as well.
                        using FileStream stream = new FileStream(_MainWindow.TrueAPI.AvatarImageFileName, FileMode.Create, FileAccess.Write);
                        encoder.Save(stream);
                        stream.Flush();
                        stream.Close();

                        // Load fully into memory so the picture file is not kept locked
                        BitmapImage bitSrc = new BitmapImage();
                        bitSrc.BeginInit();
                        bitSrc.CacheOption = BitmapCacheOption.OnLoad;
                        bitSrc.UriSource = new Uri(openFileDialog.FileName, UriKind.RelativeOrAbsolute);
                        RenderOptions.SetBitmapScalingMode(bitSrc, BitmapScalingMode.LowQuality);
                        bitSrc.EndInit();
                        bitSrc.Freeze();
                        AvatarImage = bitSrc;
                    }
                    catch (Exception ex)
                    {
                        LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "_ChangeImage_Click", "Error loading image", ex);
                    }
                }
            }
            Application.Current.MainWindow.FlowDirection = flow;
            Application.Current.MainWindow.Focus();
        }

        /// <summary>
        /// Does nothing when avatar.jpg is missing from UserAppDataPath. IgnoreImageCache makes WPF
        /// read a rewritten file again instead of reusing a cached image for the same URI. OnLoad
        /// reads the whole file during EndInit, and Freeze makes the bitmap unmodifiable.
        /// </summary>
        public void UpdateAvatarImage()
        {
            String avatarPath = Path.Combine(Properties.Settings.Default.UserAppDataPath, "avatar.jpg");
            if (File.Exists(avatarPath))
            {
                BitmapImage bitSrc = new BitmapImage();
                bitSrc.BeginInit();
                bitSrc.CacheOption = BitmapCacheOption.OnLoad;
                bitSrc.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                bitSrc.UriSource = new Uri(avatarPath, UriKind.RelativeOrAbsolute);
                RenderOptions.SetBitmapScalingMode(bitSrc, BitmapScalingMode.LowQuality);
                bitSrc.EndInit();
                bitSrc.Freeze();
                AvatarImage = bitSrc;
            }
        }




        #region INotifyPropertyChanged stuff


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any exception thrown by a handler is caught and dropped, so the setter that called this
        /// carries on.
        /// </summary>
        internal void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                try
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// The registration dialog is modal, and the labels are refreshed after it closes because
        /// the settings may have changed.
        /// </summary>
        private void _EditDetails_Click(object sender, RoutedEventArgs e)
        {
            new Dialogs.UserRegistration().ShowDialog();
            SetLabelVisibility();
        }

        /// <summary>
        /// Each label is Hidden, keeping its space, when its setting is empty.
        /// </summary>
        internal void SetLabelVisibility()
        {
            _EMailLabel.Visibility = String.IsNullOrEmpty(Properties.Settings.Default.Email) ? Visibility.Hidden : Visibility.Visible;
            _Zip.Visibility = String.IsNullOrEmpty(Properties.Settings.Default.Zip) ? Visibility.Hidden : Visibility.Visible;
            _CountryLabel.Visibility = String.IsNullOrEmpty(Properties.Settings.Default.Country) ? Visibility.Hidden : Visibility.Visible;
        }

        /// <summary>
        /// Right moves forward only when the current page is not the last one and leaves the key
        /// unhandled; on the last page the key is marked handled. For example, with PageCount 3 and
        /// SelectedPage 2, Right changes nothing and is handled. Left moves back when above page 0
        /// and is never handled. Up and Down are always handled.
        /// </summary>
        private void _NoArrowKeys_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Right:
                    //Right-arrow Key Pressed
                    if (_ScrollPageController.SelectedPage < _ScrollPageController.PageCount - 1)
                    {
                        _ScrollPageController.SelectedPage = _ScrollPageController.SelectedPage + 1;
                        e.Handled = false;
                    }
                    else
                    {
                        e.Handled = true;
                    }
                    break;
                case Key.Left:
                    //Left-arrow Key Pressed
                    if (_ScrollPageController.SelectedPage > 0)
                    {
                        _ScrollPageController.SelectedPage = _ScrollPageController.SelectedPage - 1;
                    }
                    e.Handled = false;
                    break;
                case Key.Up:
                    //up-arrow Key Pressed
                    e.Handled = true;
                    break;
                case Key.Down:
                    //down-arrow Key Pressed
                    e.Handled = true;
                    break;
            }

        }
    }
}
