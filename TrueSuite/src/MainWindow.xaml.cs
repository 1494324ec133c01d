/*
 * Runs the main window: startup, authentication, the guided first fingerprint enrollment, later
 * enrollments and the filtered list of quick-launch shortcuts. The constructor creates the TrueAPI
 * wrapper, wires static and instance event handlers and builds the shortcut list. It then queues
 * HandleStartupAuthentication on the dispatcher, which installs a native device-connection hook
 * and chooses the first ViewState. Most methods read or set the View dependency property, and its
 * change callback shows, hides, fades and enables the child controls for each state. Sensor,
 * finger and enrollment events are re-posted through Dispatcher.BeginInvoke before they touch the
 * UI, and search text and the kind filter both feed one CollectionViewSource filter.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Diagnostics;
using TrueSuite.Util;
using TrueSuite.Controls.Hand;
using TrueSuite.Controls;
using TrueSuite.Data;
using System.Globalization;
using System.Printing;
using System.Threading;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxDefaultButton = System.Windows.Forms.MessageBoxDefaultButton;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using MessageBoxOptions = System.Windows.Forms.MessageBoxOptions;

namespace TrueSuite
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : WindowBase
    {
        /// <summary>
        /// Order matters here: TrueAPI is created before InitializeComponent, and everything that
        /// depends on it (identity card, theme, handlers, shortcuts, startup authentication) runs
        /// only if it was created. When creation throws TrueAPIInitFailedException the field stays
        /// null, only the dock-view handler is wired, and Close is posted to the dispatcher. Any
        /// other exception is logged and rethrown.
        /// </summary>
        public MainWindow()
        {
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "------------Enter MainWindow()------------");

            try
            {
                try
                {
                    // A failed initialization is reported by this one exception type; any other
                    // exception goes to the outer catch, which logs and rethrows it.
                    _trueAPI = new TrueAPI();
                }
                catch (TrueAPIInitFailedException)
                {
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Fatal, "TrueSuite", "TrueAPI failed initialization.");

                    _trueAPI = null;
                }

                LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "Bef InitializeComponent() in MainWindow()");
                InitializeComponent();
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "Aft InitializeComponent() in MainWindow()");
                // Icons dragged off a finger onto the window's background are taken off the finger.
                Util.DragDrop.DragDropManager.SetDropTarget(_OverlayCanvas, new FingerDragTargetAdvisor());

                // Reduces the UI culture to its neutral name: a specific culture such as ar-SA
                // becomes ar through Parent, while an already neutral culture such as he keeps its
                // own name. The same reduction is repeated before printing and before each message
                // box.
                string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;

                // Arabic and Hebrew mirror only these four panels; the rest of the window keeps
                // the flow direction set in XAML.
                if (culture == "ar" || culture == "he")
                {
                    _MenuBar.FlowDirection = FlowDirection.RightToLeft;
                    _RightVideoViewer.FlowDirection = FlowDirection.RightToLeft;
                    _DetailViewer.FlowDirection = FlowDirection.RightToLeft;
                    _QuickLaunch.FlowDirection = FlowDirection.RightToLeft;
                }

                BioLayConvert.RecordOperationTime();

                // Passing true makes the updater process start with the Scheduled argument; see
                // CheckSoftwareUpdate.
                CheckSoftwareUpdate(true);

                if (_trueAPI != null)
                {
                    // Copies the identity card into user settings before the theme loads and
                    // before the detail viewer labels are used.
                    UpdateHCard();

                    if (Properties.Settings.Default.IsBiometriclessVersion)
                    {
                        this.Title = Properties.Settings.Default.AppPEName;
                    }
                    else
                    {
                        this.Title = Properties.Settings.Default.AppName;
                    }

                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "Bef LoadDefaultTheme() in MainWindow()");
                    ((App)(Application.Current)).LoadDefaultTheme();
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "Aft LoadDefaultTheme() in MainWindow()");

                    // These events are static, so the handlers attach to the classes rather than
                    // to one instance.
                    FingerControl.OnFingerStatusChanged += FingerControl_OnFingerStatusChanged;
                    _DetailViewer.OnButtonClickedEvent += _DetailViewer_OnButtonClickedEvent;
                    Enrollment.OnEnrollmentStarted += Enrollment_OnEnrollmentStarted;
                    Enrollment.OnEnrollmentProgress += Enrollment_OnEnrollmentProgress;
                    Enrollment.OnEnrollmentCompleted += Enrollment_OnEnrollmentCompleted;
                    OnSensorStatusChanged += new SensorStatusChanged(MainWindow_OnSensorStatusChanged);
                    _QuickLaunch.OnFilterChanged += _QuickLaunch_OnFilterChanged;
                    // Holding the callback delegate in a static field keeps it reachable for as
                    // long as native code may call it; the hook itself is installed later, in
                    // HandleStartupAuthentication.
                    _deviceConnectionCallback = new BioLayConvert.ConversationCallbackDelegate(DeviceConnectionCallback);
                    _QuickLaunch._SearchTextBox.OnSearchModeChanged += new SearchTextBox.SearchModeChanged(_SearchTextBox_OnSearchModeChanged);

                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "Bef LoadShortcuts() in MainWindow()");
                    // Creates _QuickLaunchList and QuickLaunchView; the search and filter handlers
                    // assume QuickLaunchView exists once this has run.
                    LoadShortcuts();
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "Aft LoadShortcuts() in MainWindow()");

                    // Posted at Loaded priority, so the splash event is set only after the window
                    // has been laid out.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new DispatcherOperationCallback(delegate
                    {
                        CloseSplashScreen();
                        return null;
                    }), this);

                    ShortcutItem.OnItemDeleted += new ShortcutItem.HiddenChangedDelegate(ShortcutItem_OnItemDeleted);
                    // PreLaunch hides the detail viewer and the hand and dims the quick launch and
                    // menu bar while startup decides which view comes next.
                    View = ViewState.PreLaunch;

                    // Input priority is lower than Loaded, so this runs after the splash close
                    // above and after the window has loaded; any dialog it shows therefore appears
                    // over a loaded window.
                    this.Dispatcher.BeginInvoke(new VoidDelegate(HandleStartupAuthentication), DispatcherPriority.Input);
                }
            }
            catch (Exception ex)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "TrueSuite", "MainWindow", ex);
                throw ex;
            }

            LogFile.LogLine(LogFile.LogLevel.LogLevel_Information, "------------Leave MainWindow()------------");
            // Wired even when TrueAPI failed, because the handler only restyles the dock's image
            // buttons.
            ShortcutItem.OnUpdatedDockView += new ShortcutItem.UpdatedDockView(MainWindow_OnUpdatedDockView);

            if (_trueAPI == null)
            {
                // Deferred to the dispatcher so the close happens after the constructor has
                // returned.
                this.Dispatcher.BeginInvoke(new VoidDelegate(this.Close));
            }            
        }

        /// <summary>
        /// Check Software Update
        /// </summary>
        public void CheckSoftwareUpdate(bool bScheduled)
        {
            // Looks up an install folder under HKLM and, if CheckUpdate.exe is there, starts it
            // hidden without waiting for it. TBA_HOME is joined to the file name without a
            // separator, so the stored value has to end in one. Only Win32Exception, as thrown by
            // Process.Start, is caught; any other exception reaches the caller.
            try
            {
                using Microsoft.Win32.RegistryKey regkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\RenviNia\TrueSuite");
                if (regkey != null)
                {
                    // Convert.ToString turns a missing value (null) into an empty string, so the
                    // empty test below also covers an absent TBA_HOME.
                    string tbaHome = Convert.ToString(regkey.GetValue("TBA_HOME"));
                    if (tbaHome != null && "" != tbaHome)
                    {
                        LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, @"Software\RenviNia\TrueSuite\TBA_HOME found");
                        string checkUpdatePath = tbaHome + "CheckUpdate.exe";
                        if (System.IO.File.Exists(checkUpdatePath))
                        {
                            ProcessStartInfo processInfo = new ProcessStartInfo(checkUpdatePath);

                            processInfo.WindowStyle = ProcessWindowStyle.Hidden;

                            if (bScheduled)
                            {
                                // Without this argument the updater runs with no arguments at all.
                                processInfo.Arguments = "Scheduled";
                            }

                            Process.Start(processInfo);
                        }
                        else
                        {
                            LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, checkUpdatePath + "not exist");
                        }
                    }
                    regkey.Close();
                }
            }
            catch (Win32Exception Win32Ex)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "MainWindow.CheckSoftwareUpdate", "threw", Win32Ex);
            }
        }

        /// <summary>
        /// Handler for ShortcutItem.OnUpdatedDockView; it restyles the dock's image buttons to
        /// match.
        /// </summary>
        public void MainWindow_OnUpdatedDockView()
        {
            this._QuickLaunch._QuickLaunchDock.UpdateImageButtonStyle();
        }
        
        /// <summary>
        /// Pulls identity fields from TrueAPI into user settings and saves them. The full name is
        /// split at the first comma, or else at the first space, when that separator is neither
        /// first nor last: 'ab,cd' gives FirstName ab, LastName cd and FullName 'ab cd'; 'ab cd'
        /// gives ab and cd; 'abcd' or ' abcd' clears both parts.
        /// </summary>
        public void UpdateHCard()
        {
            Properties.Settings.Default.FullName = _trueAPI.GetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_FullName);

            if (Properties.Settings.Default.FullName != string.Empty)
            {
                int index = Properties.Settings.Default.FullName.IndexOf(',');

                // index > 0 rules out a leading separator and index < Length - 1 a trailing one,
                // so both parts come out non-empty.
                if (index > 0 && index < Properties.Settings.Default.FullName.Length - 1)
                {
                    Properties.Settings.Default.FirstName = Properties.Settings.Default.FullName.Substring(0, index);
                    Properties.Settings.Default.LastName = Properties.Settings.Default.FullName.Substring(index + 1);
                    // Only the display name has its commas replaced by spaces; first and last
                    // names were cut before this replacement.
                    Properties.Settings.Default.FullName = Properties.Settings.Default.FullName.Replace(',', ' ');
                }
                else
                {
                    index = Properties.Settings.Default.FullName.IndexOf(" ");
                    if (index > 0 && index < Properties.Settings.Default.FullName.Length - 1)
                    {
                        Properties.Settings.Default.FirstName = Properties.Settings.Default.FullName.Substring(0, index);
                        Properties.Settings.Default.LastName = Properties.Settings.Default.FullName.Substring(index + 1);
                    }
                    else
                    {
                        Properties.Settings.Default.FirstName = string.Empty;
                        Properties.Settings.Default.LastName = string.Empty;
                    }
                }
            }
            else
            {
                Properties.Settings.Default.FirstName = string.Empty;
                Properties.Settings.Default.LastName = string.Empty;
            }
            Properties.Settings.Default.Country = _trueAPI.GetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_Country);
            Properties.Settings.Default.Zip = _trueAPI.GetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_ZIP);
            Properties.Settings.Default.Email = _trueAPI.GetIdentityProperty(TrueAPIAdapter.TA_Identity_Property.TA_Identity_Email);

            // The user counts as registered when either the full name or the email is non-empty;
            // the other fields do not affect this.
            if ((Properties.Settings.Default.FullName != string.Empty) || (Properties.Settings.Default.Email != string.Empty))
            {
                Properties.Settings.Default.Registered = true;
            }
            else
            {
                Properties.Settings.Default.Registered = false;
            }
            // Save persists every changed setting, and SetLabelVisibility then refreshes the
            // detail viewer from the new values.
            Properties.Settings.Default.Save();
            _DetailViewer.SetLabelVisibility();
        }
        
        /// <summary>
        /// Sets a named, manual-reset event so that any process waiting on that name is released;
        /// the name has to match the waiting side character for character. Disposing this handle
        /// right after Set does not reset the event.
        /// </summary>
        private void CloseSplashScreen()
        {
            using (EventWaitHandle eventWaitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, "CloseSplashScreenEvent-TrueSuite5.0-SplashScreen"))
                eventWaitHandle.Set();
        }

        /// <summary>
        /// Defaults to Launch, and every change runs OnViewChangedCallback, which owns the layout
        /// for each state. Assigning the value the property already holds raises no callback, which
        /// is why the Back button sets Launch before FirstEnrollment.
        /// </summary>
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register("View", typeof(ViewState), typeof(MainWindow), new UIPropertyMetadata(ViewState.Launch, OnViewChangedCallback));
        internal delegate void QuickLaunchListLoaded(CollectionViewSource QuickLaunchList);
        /// <summary>
        /// Raised once from LoadShortcuts, inside the constructor, right after the list and its
        /// view are built.
        /// </summary>
        internal event QuickLaunchListLoaded OnQuickLaunchListLoaded;
        internal delegate void ViewStateChanged(ViewState newState, ViewState oldState);
        /// <summary>
        /// Static, and raised through a dispatcher post from OnViewChangedCallback with the new
        /// state first and the old one second.
        /// </summary>
        internal static event ViewStateChanged OnViewStateChanged;
        internal delegate void UpdatedUIControl(bool status);
        /// <summary>
        /// Raised asynchronously from UpdateUI with the sensor's connected status.
        /// </summary>
        internal static event UpdatedUIControl OnUpdatedUIControl;
        internal delegate void SensorStatusChanged(bool status);
        /// <summary>
        /// Raised from the native DeviceConnectionCallback; this window handles it in
        /// MainWindow_OnSensorStatusChanged.
        /// </summary>
        internal static event SensorStatusChanged OnSensorStatusChanged;

        /// <summary>
        /// FirstEnrollment is the guided first-run flow, Enrollment the dimmed layout while an
        /// enrollment is running, PreLaunch the hidden startup state and Launch the normal working
        /// view.
        /// </summary>
        internal enum ViewState
        {
            FirstEnrollment = 0,
            Enrollment = 1,
            PreLaunch = 2,
            Launch = 3,
        }

        private static BioLayConvert.ConversationCallbackDelegate _deviceConnectionCallback;

        /// <summary>
        /// Callback for device connection messages. Only user-defined messages are looked at:
        /// wParam 9 raises OnSensorStatusChanged(true) and 10 raises it with false. Every other
        /// message or wParam is ignored, and the return value is always 0. It runs on whatever
        /// thread the native side calls it from, so listeners have to marshal to the UI thread, as
        /// MainWindow_OnSensorStatusChanged does.
        /// </summary>
        public static int DeviceConnectionCallback(IntPtr pCallbackContext, uint uiMessage, UIntPtr wParam, IntPtr lParam)
        {
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, string.Format("DeviceConnectionCallback (uiMessage,wParam,lParam) {0} {1} {2}", uiMessage, wParam, lParam));

            switch (uiMessage)
            {
                case (uint)BioLayConvert.PM_MESSAGE.PM_MESSAGE_USER_DEFINED:
                     switch ((uint)wParam)
                        {
                            case 9:
                                if (OnSensorStatusChanged != null)
                                {
                                    OnSensorStatusChanged(true);
                                }
                                break;
                            case 10:
                                if (OnSensorStatusChanged != null)
                                {
                                    OnSensorStatusChanged(false);
                                }
                                break;
                        
                        }

                    break;
                    
                default:
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Written by HandleStartupAuthentication and UpdateUI; FingerStatusCallback reads it to
        /// decide whether to check the enrollment again.
        /// </summary>
        public static bool _sensorConnected = false;

        /// <summary>
        /// Hands the status to UpdateUI on the window's dispatcher, because the event can arrive
        /// from the native callback.
        /// </summary>
        private void MainWindow_OnSensorStatusChanged(bool status)
        {
            this.Dispatcher.BeginInvoke(new UpdateUIDelegate(UpdateUI), status);
        }

        /// <summary>
        /// Applies a sensor connect or disconnect. The reload flag, the static connection flag and
        /// the macros change in every view, but the controls change only in Enrollment or Launch,
        /// since FirstEnrollment and PreLaunch return early. Connected shows the hand and hides the
        /// hot-key control; disconnected does the reverse and shows the quick-launch hint unless
        /// the user has already dragged an icon.
        /// </summary>
        private void UpdateUI(bool status)
        {
            Enrollment._reloadEnrolledFingers = status;
            _sensorConnected = status;
            // LoadMacros runs before the early returns, so it also runs during first enrollment
            // and during startup.
            _trueAPI.LoadMacros();

            if (View == ViewState.FirstEnrollment)
            {
                return;
            }
            
            if (View == ViewState.PreLaunch)
            {
                //
                // PreLaunch: The startup process is loading identities before LaunchView.
                //
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "receiving SensorStatusChanged when the ViewState is PreLaunch, ignore it.");
                return;
            }

            // Hidden rather than Collapsed keeps the layout space of both controls reserved.
            _HandControl.Visibility = status ? Visibility.Visible : Visibility.Hidden;
            _HotKeyControl.Visibility = status ? Visibility.Hidden : Visibility.Visible;

            if (status)
            {
                // hide the disconnect message
                _DetailViewer.HideMessage();
            }
            else if (!Properties.Settings.Default.IsUserDragedIcon)
            {
                // show the disconnect message if the quick launch is docked
                _DetailViewer.ShowMessage(Properties.Resources.txtQuickLaunchHint, DetailViewer.MessageFlags.None);
            }
            else
            {
                _DetailViewer.HideMessage();
            }

            // Dispatcher.CurrentDispatcher is the window's dispatcher here, because UpdateUI
            // itself is invoked through this.Dispatcher.
            if (OnUpdatedUIControl != null)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(OnUpdatedUIControl, status);
            }
        }
        /// <summary>
        /// Calls Remove until Contains is false, so every occurrence of the deleted item leaves the
        /// list, not just the first one.
        /// </summary>
        private void ShortcutItem_OnItemDeleted(ShortcutItem item)
        {
            while (_QuickLaunchList.Contains(item))
            {
                _QuickLaunchList.Remove(item);
            }
        }

        /// <summary>
        /// Shows the first enrollment dialog.
        /// </summary>
        /// <returns>true if the user decided to enroll; otherwise false</returns>
        private bool ShowEnrollmentDialog(bool bCreatePswFlag)
        {
            // Uses the Password dialog: true shows the create-password title and hint, false shows
            // the verify-password title. The hint text is made visible in both cases but filled in
            // only for the create case.
            Dialogs.Password dialog = new Dialogs.Password();
            dialog.ShowCreatePassword = bCreatePswFlag;
            dialog._PasswrodTitle.Visibility = System.Windows.Visibility.Visible;
            dialog._PasswordHintText.Visibility = System.Windows.Visibility.Visible;
            dialog.Title = "";
            if (bCreatePswFlag)
            {
                dialog._PasswrodTitle.Text = Properties.Resources.txtCreatePassword;
                dialog._PasswordHintText.Text = Properties.Resources.txtCreatePasswordHintText;
                
            }
            else
            {
                dialog._PasswrodTitle.Text = Properties.Resources.txtVerifyPassword;
                
            }
            dialog.ShowDialog();
            // A WPF dialog closed without setting a result reports false, so Value gives false for
            // a dismissed dialog and the caller shuts the application down.
            return dialog.DialogResult.Value;
        }

        /// <summary>
        /// Handles the logic for a fresh launch of the application, including checking if the user has ever enrolled, 
        /// displaying the introductory screen that asks "Have You Found Your Fingerprint Sensor?"
        /// and showing the UserRegistration screen to first-time and new users.
        /// It is important to perform all of these steps while displaying TrueSuite in the "PreLaunch" ViewState to avoid 
        /// having any of the icons, buttons or sub-popups visible behind the desktop.
        /// </summary>
        private void HandleStartupAuthentication()
        {
            // The hook is installed first, so a sensor plugged in or pulled out while the dialogs
            // below are open already reaches DeviceConnectionCallback; OnClosed removes it again.
            BioLayConvert.InstallDeviceConnectionHook(_deviceConnectionCallback, IntPtr.Zero);

            // With a sensor, the outcome depends on the enrollment query and GetSOAuthentication.
            // Without one, it depends on whether the Windows password is empty and on the stored
            // enrolled flag.
            if (Enrollment.CheckIsSensorConnected())
            {
                _sensorConnected = true;

                if (CheckIsUserEnrolled())
                {
                    //
                    // Authenticate before Launch
                    //

                    int result = _trueAPI.GetSOAuthentication();

                    // GetSOAuthentication has three outcomes here: 1 launches, 0 counts as a
                    // failure, and any other value falls back to the interactive
                    // GetAuthentication.
                    if (result == 1)
                    {
                        //
                        // Authenticated
                        //

                        View = ViewState.Launch;
                    }
                    else if (result == 0)
                    {
                        //
                        // Not Authenticated
                        // Do not exit TrueSuite if the authentication will be triggered by a user login.
                        // For example: UserLogon-Reset.
                        //
                        if (!_bClosed)
                        {
                            // _bClosed is set only in OnClosed, so the application shuts down here
                            // unless the window has already closed, in which case the view is set
                            // to Launch instead.
                            Application.Current.Shutdown();
                        }
                        else
                        {
                            View = ViewState.Launch;
                        }
                    }
                    else
                    {
                        if (_trueAPI.GetAuthentication())
                        {
                            View = ViewState.Launch;
                        }
                        else
                        {
                            if (!_bClosed)
                            {
                                Application.Current.Shutdown();
                            }
                            else
                            {
                                View = ViewState.Launch;
                            }
                        }
                    }
                }
                else
                {
                    //
                    // View the first enrollment page.
                    //

                    View = ViewState.FirstEnrollment;       
                }
                // Returns before the shared tail below, so on the sensor path the hint and the
                // hot-key layout are left to the View callback and to UpdateUI.
                return;
            }
            else
            {
                _sensorConnected = false;

                // An empty Windows password leads to creating a software password; a non-empty
                // password without the enrolled flag leads to verifying the password; anything
                // else goes to normal authentication.
                if (Enrollment.IsEmptyWindowsPassword())
                {
                    //
                    // Create Software Profile
                    //
                    
                    if (ShowEnrollmentDialog(true))
                    {
                        // Once this flag is set, a later start with no sensor and a non-empty
                        // Windows password skips the verify dialog and goes straight to
                        // GetAuthentication.
                        _trueAPI.SetUserEnrolledFlag(true);
                    }
                    else
                    {
                        // Declining the dialog ends the application, and the return keeps the rest
                        // of this method from running while it shuts down.
                        Application.Current.Shutdown();
                        return;
                    }

                    if (!Properties.Settings.Default.Registered)
                    {
                        // Registration is offered only while settings say the user is
                        // unregistered; the labels are then refreshed from whatever the settings
                        // hold afterwards.
                        new TrueSuite.Dialogs.UserRegistration().ShowDialog();

                        _DetailViewer.SetLabelVisibility();
                    }
                }
                else if (!_trueAPI.GetUserEnrolledFlag())
                {
                    //
                    // Authenticate before Launch
                    //

                    if (ShowEnrollmentDialog(false))
                    {
                        _trueAPI.SetUserEnrolledFlag(true);
                    }
                    else
                    {
                        Application.Current.Shutdown();
                        return;
                    }

                    if (!Properties.Settings.Default.Registered)
                    {
                        new TrueSuite.Dialogs.UserRegistration().ShowDialog();

                        _DetailViewer.SetLabelVisibility();
                    }
                }
                else
                {
                    //
                    // Authenticate before Launch / Ignore Fingerprint Sensor is not connected
                    // Do not exit TrueSuite if the authentication will be triggered by a user login.
                    // For example: UserLogon-Reset.
                    //
                    if (!_trueAPI.GetAuthentication())
                    {
                        // When authentication fails after the window has closed, there is no
                        // shutdown and control falls through to the Launch tail below.
                        if (!_bClosed)
                        {
                            Application.Current.Shutdown();
                            return;
                        }
                    }
                }
            }

            // Every path without a sensor that did not return ends up here.
            if (!Properties.Settings.Default.IsUserDragedIcon)
            {
                _DetailViewer.ShowMessage(Properties.Resources.txtQuickLaunchHint, DetailViewer.MessageFlags.None);
            }

            // Setting Launch makes the callback show the hand; the next two lines override that
            // and show the hot-key control, the same layout UpdateUI uses when no sensor is
            // connected.
            View = ViewState.Launch;
            _HandControl.Visibility = Visibility.Hidden;
            _HotKeyControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Stops the thumbnail thread, marks the window closed for the shutdown checks in
        /// HandleStartupAuthentication, and removes the native hook before the base class raises
        /// Closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            ShortcutItem.ShutdownThumbnailThread();

            _bClosed = true;

            BioLayConvert.RemoveDeviceConnectionHook();

            base.OnClosed(e);
        }

        /// <summary>
        /// Null when TrueAPI initialization failed; in that case the window closes right after
        /// construction.
        /// </summary>
        public TrueAPI TrueAPI
        {
            get { return _trueAPI; }
        }

        /// <summary>
        /// Null until LoadShortcuts runs, which happens only when TrueAPI was created.
        /// </summary>
        public ShortcutItemList QuickLaunchList
        {
            get
            {
                return _QuickLaunchList;
            }
        }

        /// <summary>
        /// Prints one element per distinct web shortcut once the user has authenticated. An item is
        /// kept when its kind is not Application, Action or Folder, it has an identity card and its
        /// UriString has not been seen yet, so two shortcuts with the same URI print only once. For
        /// Arabic and Hebrew the flow direction is right-to-left while the dialog is up, and it is
        /// restored afterwards.
        /// </summary>
        internal void PrintWebShortcutItems()
        {
            // Captured before the try, so both the normal path and the catch can put it back.
            FlowDirection flowDirectionType = Application.Current.MainWindow.FlowDirection;

            try
            {
                if (_trueAPI.GetAuthentication())
                {

                    List<UIElement> elements = new List<UIElement>();
                    List<string> printedUris = new List<string>();
                    // The print dialog is still shown when no item qualified; this flag only skips
                    // PrintDocument.
                    bool atleastOne = false;

                    foreach (ShortcutItem shortcutItem in this.QuickLaunchList)
                    {
                        //only print Web Shortcuts
                        if ((shortcutItem.Kind != ShortcutKind.Application)
                            && (shortcutItem.Kind != ShortcutKind.Action)
                            && (shortcutItem.Kind != ShortcutKind.Folder)
                            && shortcutItem.HasIdentityCard
                            && !printedUris.Contains(shortcutItem.UriString)
                            )
                        {
                            printedUris.Add(shortcutItem.UriString);
                            elements.Add(shortcutItem.GetPrintElement());
                            atleastOne = true;
                        }
                    }

                    //launch print dialog
                    PrintDialog dialog = new PrintDialog();

                    string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                    if (culture == "ar" || culture == "he")
                    {
                        Application.Current.MainWindow.FlowDirection = FlowDirection.RightToLeft;
                    }

                    // ShowDialog returns bool?, so printing happens only on an explicit true.
                    if (dialog.ShowDialog() == true)
                    {
                        PrintCapabilities capabilities = dialog.PrintQueue.GetPrintCapabilities(dialog.PrintTicket);
                        //default to 96 units - about an inch using the assumption from WPF that 96 units = 1 inch
                        Thickness printMargins = new Thickness(96);
                        Size printArea = new Size(dialog.PrintableAreaWidth, dialog.PrintableAreaHeight);
                        //calculate with the imageable area
                        if (capabilities != null)
                        {
                            if (capabilities.PageImageableArea != null)
                            {
                                // When the printer reports an imageable area, its extent becomes
                                // the page size and each margin becomes the origin offset plus 10
                                // units. For example, an origin of 24 by 18 gives left and right
                                // margins of 34 and top and bottom margins of 28.
                                printArea = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
                                printMargins = new Thickness(capabilities.PageImageableArea.OriginWidth + 10, capabilities.PageImageableArea.OriginHeight + 10, capabilities.PageImageableArea.OriginWidth + 10, capabilities.PageImageableArea.OriginHeight + 10);
                            }
                        }

                        // Elements are added in QuickLaunchList order, as filtered by the loop
                        // above.
                        ShortcutPaginator paginator = new ShortcutPaginator(printArea, printMargins);
                        foreach (UIElement element in elements)
                        {
                            paginator.AddElement(element);
                        }

                        if (atleastOne)
                        {
                            dialog.PrintDocument(paginator, this.Title);
                        }
                    }

                    //reset the  mainwindow 
                    Application.Current.MainWindow.FlowDirection = flowDirectionType;
                }
            }
            catch (Exception ex)
            {
                // Restores the flow direction here as well, because an exception skips the reset
                // at the end of the try block.
                Application.Current.MainWindow.FlowDirection = flowDirectionType;
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "MainWindow.PrintAllShortcutItems", "threw", ex);
            }
        }

        #region Fields

        /// <summary>
        /// The full list, owned by this window; QuickLaunchView filters it for display.
        /// </summary>
        private ShortcutItemList _QuickLaunchList;
        /// <summary>
        /// Its Filter handler does both the search and the kind filtering.
        /// </summary>
        public CollectionViewSource QuickLaunchView;
        /// <summary>
        /// Null means no kind filter, which gives the default web-only listing; it is set from the
        /// filter combo through _QuickLaunch_OnFilterChanged.
        /// </summary>
        internal ShortcutKind? ShortcutKindFilter = null;

        private TrueAPI _trueAPI = null;
        /// <summary>
        /// The finger whose enrollment started most recently; DoEnrollmentComplete sets its status
        /// when the result arrives.
        /// </summary>
        private FingerControl _enrollingFinger;
        /// <summary>
        /// Set only in OnClosed; HandleStartupAuthentication reads it so that it does not shut the
        /// application down after the window has gone.
        /// </summary>
        private bool _bClosed;
        #endregion

        #region Generic
        /// <summary>
        /// True while the three-bad-swipes message box is open. It stops a second box from being
        /// stacked on the first and tells DoEnrollmentComplete to end the box once a final result
        /// arrives.
        /// </summary>
        private bool _dialogExist = false;
        /// <summary>
        /// Set when three bad swipes restart enrollment of the same finger.
        /// </summary>
        internal bool _enrollAgain = false;

        /// <summary>
        /// FindWindow and EndDialog let DoEnrollmentComplete end the modal message box that is
        /// still open, found by its caption, once the enrollment finishes.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32.dll")]
        static extern bool EndDialog(IntPtr hDlg, out IntPtr nResult);
        #endregion
        #region Search box implementation
        /// <summary>
        /// Caches the search mode and text, so the filter reads these fields instead of the text
        /// box. Entering search mode resets the kind combo to its first entry, and attaching the
        /// filter again refreshes the view. The no-match labels follow whether the filtered view
        /// ended up empty.
        /// </summary>
        void _SearchTextBox_OnSearchModeChanged(TextBoxMode mode)
        {
            _SearchBoxMode = mode;
            _SearchBoxText = _QuickLaunch._SearchTextBox.Text;
            if (QuickLaunchView != null)
            {
                //Set selecteditemindex for filterCombo if search mode changed.
                if (_SearchBoxMode == TextBoxMode.SearchMode)
                {
                    _QuickLaunch._FilterCombo.SelectedIndex = 0;
                }
                UpdateQuickLaunchList();
            }
            if (this.QuickLaunchView.View.IsEmpty)
            {
                _QuickLaunch._DockNoMatchText.Visibility = Visibility.Visible;
                _QuickLaunch._GridNoMatchText.Visibility = Visibility.Visible;
            }
            else
            {
                _QuickLaunch._DockNoMatchText.Visibility = Visibility.Hidden;
                _QuickLaunch._GridNoMatchText.Visibility = Visibility.Hidden;
            }
        }
        internal TextBoxMode _SearchBoxMode = TextBoxMode.DefaultMode;
        internal string _SearchBoxText = string.Empty;
        #endregion
        #region QuickLaunch filtering implementation
        /// <summary>
        /// Stores the chosen kind and refreshes the filter. If the search box holds text, the
        /// search is raised again so that text is applied once more on top of the new kind.
        /// </summary>
        void _QuickLaunch_OnFilterChanged(ShortcutKind? newKind)
        {
            if (QuickLaunchView != null)
            {
                ShortcutKindFilter = newKind;

                UpdateQuickLaunchList();

                if (!string.IsNullOrEmpty(_QuickLaunch._SearchTextBox.Text))
                {
                    _QuickLaunch._SearchTextBox.RaiseSearchEvent();
                }
            }
        }
        /// <summary>
        /// Removing the handler and adding it back makes the view run the filter again over every
        /// item; removing it first also keeps it attached only once.
        /// </summary>
        public void UpdateQuickLaunchList()
        {
            QuickLaunchView.Filter -= QuickLaunchView_Filter;
            QuickLaunchView.Filter += QuickLaunchView_Filter;
        }
        /// <summary>
        /// Decides whether each item is shown, and rejects anything that is not a ShortcutItem. In
        /// search mode with text, an item matches on a case-insensitive substring of its title, or
        /// of its registered login domain when its kind is not Action, Folder or Application.
        /// Outside search, a null kind filter shows only the web-type kinds and a set filter shows
        /// exactly that kind.
        /// </summary>
        void QuickLaunchView_Filter(object sender, FilterEventArgs e)
        {
            bool result = e.Item is ShortcutItem;
            if (result)
            {
                string registeredDomain = String.Empty;
                // GetRegisteredDomain is called only for items with a login URI, once per item on
                // every filter pass.
                if (!string.IsNullOrEmpty((e.Item as ShortcutItem).LoginUriString))
                {
                    registeredDomain = _MainWindow.TrueAPI.GetRegisteredDomain((e.Item as ShortcutItem).LoginUriString);
                }

                if ((_SearchBoxMode == TextBoxMode.SearchMode) && (!string.IsNullOrEmpty(_SearchBoxText)))
                {
                    // With OTP_TYPE_NONE, VeriSignVIP items are always hidden. A domain match counts
                    // only for web-type kinds, while a title match counts for any kind.
                    if (TrueAPI.OTPType == TrueAPI.OTP_TYPE.OTP_TYPE_NONE)
                    {
                        if (string.IsNullOrEmpty(registeredDomain))
                        {
                            result = ((e.Item as ShortcutItem).Title.ToLower().Contains(_SearchBoxText.ToLower())
               && ((e.Item as ShortcutItem).Kind != ShortcutKind.VeriSignVIP));
                        }
                        else
                        {
                            // For example, searching 'mail' shows a web item titled 'Inbox' whose
                            // registered domain contains mail, but not an Application item that
                            // has the same domain.
                            result = (((e.Item as ShortcutItem).Title.ToLower().Contains(_SearchBoxText.ToLower())) ||
                                (registeredDomain.ToLower().Contains(_SearchBoxText.ToLower()) && (e.Item as ShortcutItem).Kind != ShortcutKind.Action
                                && (e.Item as ShortcutItem).Kind != ShortcutKind.Folder && (e.Item as ShortcutItem).Kind != ShortcutKind.Application))
                                && ((e.Item as ShortcutItem).Kind != ShortcutKind.VeriSignVIP);
                        }
                    }
                    else
                    {
                        // Special case for PayPal & eBay OTP profiles: if the user is searching for these two cases, 
                        // we have to revert to only matching on the profile name because their websites are loaded dynamically and the URL will never be consistent enough for search.
                        String payPal = "paypal";
                        String eBay = "ebay";
                        // The substring test runs the other way round here: the typed text must
                        // appear inside one of the two hard-coded names, so 'pay', 'bay' and even
                        // a single letter such as 'a' all take this branch.
                        if (payPal.Contains(_SearchBoxText.ToLower()) || eBay.Contains(_SearchBoxText.ToLower()))
                        {
                            // In this branch ShortcutKind.VeriSignVIP items are excluded; the
                            // title and domain rules are the same as in the branch below.
                            if (string.IsNullOrEmpty(registeredDomain))
                            {
                                result = ((e.Item as ShortcutItem).Title.ToLower().Contains(_SearchBoxText.ToLower())
                                    && ((e.Item as ShortcutItem).Kind != ShortcutKind.VeriSignVIP)
                                    );
                            }
                            else
                            {
                                result = (((e.Item as ShortcutItem).Title.ToLower().Contains(_SearchBoxText.ToLower())
                                    ) ||
                                    (registeredDomain.ToLower().Contains(_SearchBoxText.ToLower()) && (e.Item as ShortcutItem).Kind != ShortcutKind.Action
                                    && (e.Item as ShortcutItem).Kind != ShortcutKind.Folder && (e.Item as ShortcutItem).Kind != ShortcutKind.Application))
                                    && ((e.Item as ShortcutItem).Kind != ShortcutKind.VeriSignVIP);
                            }
                        }
                        else
                        {
                            // Outside that branch, ShortcutKind.VeriSignVIP items can match like
                            // any other kind.
                            if (string.IsNullOrEmpty(registeredDomain))
                            {
                                result = ((e.Item as ShortcutItem).Title.ToLower().Contains(_SearchBoxText.ToLower())
                                    );
                            }
                            else
                            {
                                result = (((e.Item as ShortcutItem).Title.ToLower().Contains(_SearchBoxText.ToLower())
                                    ) ||
                                    (registeredDomain.ToLower().Contains(_SearchBoxText.ToLower()) && (e.Item as ShortcutItem).Kind != ShortcutKind.Action
                                    && (e.Item as ShortcutItem).Kind != ShortcutKind.Folder
                                    && (e.Item as ShortcutItem).Kind != ShortcutKind.Application));
                            }
                        }
                    }
                }
                else if (ShortcutKindFilter == null)
                {

                    // With no search and no kind filter, the default list shows only web-type
                    // kinds, and ShortcutKind.VeriSignVIP joins it only when an OTP type is
                    // configured.
                    if (TrueAPI.OTPType == TrueAPI.OTP_TYPE.OTP_TYPE_NONE)
                    {
                        result = ((e.Item as ShortcutItem).Kind != ShortcutKind.Application
                            && (e.Item as ShortcutItem).Kind != ShortcutKind.Folder
                            && (e.Item as ShortcutItem).Kind != ShortcutKind.Action
                            && (e.Item as ShortcutItem).Kind != ShortcutKind.VeriSignVIP);
                    }
                    else
                    {
                        result = ((e.Item as ShortcutItem).Kind != ShortcutKind.Application
                                && (e.Item as ShortcutItem).Kind != ShortcutKind.Folder
                                && (e.Item as ShortcutItem).Kind != ShortcutKind.Action);
                    }
                }
                else
                {
                    // For example, a Folder filter shows only folders, even when there is text in
                    // the box but search mode is off.
                    result = ((e.Item as ShortcutItem).Kind == ShortcutKindFilter);
                }
            }
            // An item that is not a ShortcutItem leaves result false, so the view hides it.
            e.Accepted = result;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Builds the list from TrueAPI, wraps it in a CollectionViewSource, hooks the view's
        /// collection changes for the no-match labels and attaches the filter. View is read right
        /// after Source is set, when the source already exposes a view over the list.
        /// </summary>
        private void LoadShortcuts()
        {
            _QuickLaunchList = new ShortcutItemList(_trueAPI);

            QuickLaunchView = new CollectionViewSource();
            QuickLaunchView.Source = _QuickLaunchList;
            QuickLaunchView.View.CollectionChanged += new NotifyCollectionChangedEventHandler(View_CollectionChanged);
            QuickLaunchView.Filter += QuickLaunchView_Filter;

            if (OnQuickLaunchListLoaded != null)
            {
                OnQuickLaunchListLoaded(QuickLaunchView);
            }
        }

        /// <summary>
        /// Runs on every change the filtered view reports, so the no-match labels in both the dock
        /// and the grid layout follow the result of the filter.
        /// </summary>
        public void View_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.QuickLaunchView.View.IsEmpty)
            {
                _QuickLaunch._DockNoMatchText.Visibility = Visibility.Visible;
                _QuickLaunch._GridNoMatchText.Visibility = Visibility.Visible;
            }
            else
            {
                _QuickLaunch._DockNoMatchText.Visibility = Visibility.Hidden;
                _QuickLaunch._GridNoMatchText.Visibility = Visibility.Hidden;
            }
        }

        #endregion

        #region View handling code

        /// <summary>
        /// Asks the biometric layer for up to 10 enrolled finger indices, and switches to Launch if
        /// there are any or to FirstEnrollment if there are none. numFingers goes in as the array's
        /// capacity and is read back as the count. When the query fails, the view does not change
        /// and the closing trace is skipped.
        /// </summary>
        private void CheckForAnEnrolledFinger()
        {
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "+CheckForAnEnrolledFinger");
            int numFingers = 10;
            BioLayConvert.teTM_FINGER_INDEX[] pFingerIndices = new BioLayConvert.teTM_FINGER_INDEX[10];

            // get list of enrolled
            if (BioLayConvert.GetEnrollment(ref numFingers, pFingerIndices) == (uint)TE_RESULT.TE_RESULT_SUCCESS)
            {
                if (numFingers > 0)
                {
                    View = ViewState.Launch;
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Enrolled");
                }
                else
                {
                    View = ViewState.FirstEnrollment;
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Not Enrolled");
                }
            }
            else
            {
                return;
            }

            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "-CheckForAnEnrolledFinger");
        }

        /// <summary>
        /// Checks if user is enrolled.
        /// </summary>
        /// <returns>
        /// true: if user is enrolled
        /// false: if user is not enrolled
        /// </returns>
        private bool CheckIsUserEnrolled()
        {
            // Runs the same enrollment query as CheckForAnEnrolledFinger but returns the answer
            // instead of setting the view. ACCESS_DENIED shows the not-allowed-to-enroll message
            // and any other failure shows the sensor error. Both then call Shutdown and return
            // false, so the caller still goes on to its not-enrolled branch.
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "+CheckIsUserEnrolled");
            bool result = false;

            int numFingers = 10;
            BioLayConvert.teTM_FINGER_INDEX[] pFingerIndices = new BioLayConvert.teTM_FINGER_INDEX[10];
            int status = BioLayConvert.GetEnrollment(ref numFingers, pFingerIndices);
            // get list of enrolled
            if (status == (uint)TE_RESULT.TE_RESULT_SUCCESS)
            {
                if (numFingers > 0)
                {
                    result = true;
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Enrolled");
                }
                else
                {
                    result = false;
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Not Enrolled");
                }
            }
            else if (status == (uint)TE_RESULT.TE_RESULT_ERROR_ACCESS_DENIED)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "-CheckIsUserEnrolled");
				// Right-to-left cultures get a right-aligned message box with RTL reading, and the
				// caption is the PE or the full application name depending on the biometricless
				// flag; the same four-way choice is repeated below for the sensor error.
				string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                if (culture == "ar" || culture == "he")
                {
					if(Properties.Settings.Default.IsBiometriclessVersion)
						{
							System.Windows.Forms.MessageBox.Show(Properties.Resources.txtNotAllowEnroll, Properties.Settings.Default.AppPEFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(Properties.Resources.txtNotAllowEnroll, Properties.Settings.Default.AppFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
						}
				}
				else
				{
					if(Properties.Settings.Default.IsBiometriclessVersion)
						{
							System.Windows.Forms.MessageBox.Show(Properties.Resources.txtNotAllowEnroll, Properties.Settings.Default.AppPEFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(Properties.Resources.txtNotAllowEnroll, Properties.Settings.Default.AppFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
				}
                Application.Current.Shutdown();
                return false;
            }
            else
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "-CheckIsUserEnrolled");
				string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                if (culture == "ar" || culture == "he")
                {
					if(Properties.Settings.Default.IsBiometriclessVersion)
					{
						System.Windows.Forms.MessageBox.Show(Properties.Resources.txtSensorError, Properties.Settings.Default.AppPEFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(Properties.Resources.txtSensorError, Properties.Settings.Default.AppFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading);
					}
				}
				else
				{
					if(Properties.Settings.Default.IsBiometriclessVersion)
					{
						System.Windows.Forms.MessageBox.Show(Properties.Resources.txtSensorError, Properties.Settings.Default.AppPEFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
					else
					{
						System.Windows.Forms.MessageBox.Show(Properties.Resources.txtSensorError, Properties.Settings.Default.AppFullName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
					
                Application.Current.Shutdown();
                return false;
            }

            // Only the success path reaches this point.
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "-CheckIsUserEnrolled");
            return result;
        }
        #endregion

        #region View state updating code

        /// <summary>
        /// Drives the first-run wizard from the detail viewer's buttons. Yes is read against the
        /// message currently on screen: on the sensor question it moves to the ready-to-enroll step
        /// and plays the enrollment video. On any other message it shows the hand, with a prompt
        /// that depends on whether a finger is already enrolled.
        /// </summary>
        private void _DetailViewer_OnButtonClickedEvent(Button button)
        {
            if (button == _DetailViewer._YesButton)
            {
                // The step is recognised by comparing the displayed text with the resource string,
                // so both must come from the same resource.
                if (_DetailViewer._MessageText.Text == Properties.Resources.txtHaveYouFoundYourSensor)
                {
                    _DetailViewer.ShowMessage(Properties.Resources.txtAreYouReadyToEnroll, DetailViewer.MessageFlags.Yes | DetailViewer.MessageFlags.Back);
                    _RightVideoViewer.PlayMedia(@"Resources\Video\Enrollment.wmv");
                }
                else
                {
                    if (_HandControl.CheckForFingerStatus(FingerStatus.FingerEnrolled))
                    {
                        _DetailViewer.ShowMessage(Properties.Resources.txtSelectOrContinue, DetailViewer.MessageFlags.Next);
                    }
                    else
                    {
                        _DetailViewer.ShowMessage(Properties.Resources.txtSelectAFinger, DetailViewer.MessageFlags.None);
                    }
                    _HandControl.Visibility = Visibility.Visible;
                    _RightVideoViewer.Visibility = Visibility.Collapsed;
                }
            }
            else if (button == _DetailViewer._NextButton)
            {
                // Next ends the wizard and then runs a scheduled update check.
                CompleteInitialLaunch();
                CheckSoftwareUpdate(true); //Check software update when user first time use this program
            }
            else if (button == _DetailViewer._BackButton)
            {
                // Setting Launch first makes the second assignment a real change, so the
                // FirstEnrollment callback runs again and the wizard restarts at the sensor
                // question.
                View = ViewState.Launch;
                View = ViewState.FirstEnrollment;
            }
            else if (button == _DetailViewer._CancelButton)
            {             
             // Cancel aborts an enrollment that is running; if none is running it ends the wizard
             // like Next, but without the update check.
             if (_HandControl.CheckForFingerStatus(FingerStatus.FingerEnrolling))
                {
                    Enrollment.CancelEnrollment();
                }
                else
                {
                    CompleteInitialLaunch();
                }
            }
            else if (button == _DetailViewer._NoThanksButton)
            {
                 // No Thanks closes the window, which runs OnClosed.
                 Close();
            }
        }

        /// <summary>
        /// Offers registration if needed, then shows a congratulation message for three seconds
        /// with the add-quick-launch text as a further argument.
        /// </summary>
        private void CompleteInitialLaunch()
        {
            if (!Properties.Settings.Default.Registered)
            {
                new TrueSuite.Dialogs.UserRegistration().ShowDialog();
                _DetailViewer.SetLabelVisibility();
            }

            _DetailViewer.ShowMessage(Properties.Resources.txtCongratsYourPCisSecure, DetailViewer.MessageFlags.None, TimeSpan.FromSeconds(3), Properties.Resources.txtAddQuickLaunch);
            //This step is important so if reset the TrueSuite wont redirect to the Authentication But Launch View.
            View = ViewState.Launch;
        }

        /// <summary>
        /// Re-posts the finger status change to the dispatcher at Normal priority;
        /// FingerStatusCallback does the work.
        /// </summary>
        private void FingerControl_OnFingerStatusChanged(FingerControl fingerControl, FingerStatus oldStatus, FingerStatus newStatus)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new FingerStatusCallbackDelegate(FingerStatusCallback), fingerControl, oldStatus, newStatus);
        }

        private delegate void FingerStatusCallbackDelegate(FingerControl fingerControl, FingerStatus oldStatus, FingerStatus newStatus);

        /// <summary>
        /// Enrolling hides Next, Back and Yes, remembers the finger in _enrollingFinger and starts
        /// enrolling it. Any result other than Success resets the finger to Unenrolled here, with
        /// an error message for Failed and BiometricNotAllowed. Unenrolled checks the enrollment
        /// again outside the first-run flow while a sensor is connected, which can move the view
        /// back to FirstEnrollment when no finger is left.
        /// </summary>
        private void FingerStatusCallback(FingerControl fingerControl, FingerStatus oldStatus, FingerStatus newStatus)
        {
            if (newStatus == FingerStatus.FingerEnrolling)
            {
                _DetailViewer._NextButton.Visibility = Visibility.Collapsed;
                _DetailViewer._BackButton.Visibility = Visibility.Collapsed;
                _DetailViewer._YesButton.Visibility = Visibility.Collapsed;
                _enrollingFinger = fingerControl;
                // The return value is handled here, while DoEnrollmentComplete reacts to the
                // completion event; for Success the status is left to that path.
                switch (Enrollment.DoEnrolment(fingerControl.FingerType))
                {
                    case Enrollment.EnrollReslt.Success:
                        break;
                    case Enrollment.EnrollReslt.Failed:
                        _DetailViewer.ShowMessage(Properties.Resources.txtSensorError, DetailViewer.MessageFlags.None);
                        fingerControl.FingerStatus = FingerStatus.FingerUnenrolled;
                        break;
                    case Enrollment.EnrollReslt.BiometricNotAllowed:
                        _DetailViewer.ShowMessage(Properties.Resources.txtErrorBiometricNotAllowed, DetailViewer.MessageFlags.None);
                        fingerControl.FingerStatus = FingerStatus.FingerUnenrolled;
                        break;
                    case Enrollment.EnrollReslt.Cancelled:
                        fingerControl.FingerStatus = FingerStatus.FingerUnenrolled;
                        break;
                    default:
                        fingerControl.FingerStatus = FingerStatus.FingerUnenrolled;
                        break;
                }
            }
            else if (newStatus == FingerStatus.FingerUnenrolled)
            {
                if ((View != ViewState.FirstEnrollment) && _sensorConnected)
                {
                    CheckForAnEnrolledFinger();
                }
            }
        }

        /// <summary>
        /// Three separate posts at the same priority, which run in this order: message text with a
        /// Cancel button, progress percent, then the Enrollment view.
        /// </summary>
        private void Enrollment_OnEnrollmentProgress(int percent, string status)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateMessageText(DoUpdateMessageText), status);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateProgress(DoUpdateProgress), percent);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateViewDelegate(UpdateView), ViewState.Enrollment);
        }

        /// <summary>
        /// Shows the slide-finger prompt and asks for the Enrollment view; UpdateView keeps
        /// FirstEnrollment in place if that flow is active.
        /// </summary>
        private void Enrollment_OnEnrollmentStarted()
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateMessageText(DoUpdateMessageText), Properties.Resources.txtSlideTheSelectedFinger);
            this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new UpdateViewDelegate(UpdateView), ViewState.Enrollment);
        }

        /// <summary>
        /// The result is handled on the dispatcher by DoEnrollmentComplete.
        /// </summary>
        private void Enrollment_OnEnrollmentCompleted(Enrollment.EnrollReslt result)
		{
			this.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new EnrollmentComplete(DoEnrollmentComplete), result);
        }

        /// <summary>
        /// Always shows the hand. A request for Enrollment is ignored during FirstEnrollment so the
        /// first-run layout stays; any other state is applied as given.
        /// </summary>
        private void UpdateView(ViewState view)
        {
            ShowHand(true);
            if (view == ViewState.Enrollment)
            {
                if (View != ViewState.FirstEnrollment)
                {
                    View = view;
                }
            }
            else
            {
                View = view;
            }

        }

        /// <summary>
        /// The lock on the window is shared with DoUpdateProgress and DoEnrollmentComplete.
        /// </summary>
        private void DoUpdateMessageText(string message)
        {
            lock (this)
            {
                _DetailViewer.ShowMessage(message, DetailViewer.MessageFlags.Cancel);
            }
        }

        private void DoUpdateProgress(int percent)
        {
            lock (this)
            {
                _DetailViewer.SetProgress(percent);
            }
        }

        /// <summary>
        /// Attached only when the user agrees to watch the video after three bad swipes. Both
        /// handlers detach themselves, so each playback is handled once.
        /// </summary>
        private void AddRightHandMediaHandlers()
        {
            _RightVideoViewer.OnMediaEnded += _RightVideoViewer_OnMediaEnded;
            _RightVideoViewer.OnMediaFailed += _RightVideoViewer_OnMediaFailed;
        }

        private void RemoveRightHandMediaHandlers()
        {
            _RightVideoViewer.OnMediaEnded -= _RightVideoViewer_OnMediaEnded;
            _RightVideoViewer.OnMediaFailed -= _RightVideoViewer_OnMediaFailed;
        }

        /// <summary>
        /// On a failed playback the hand comes back, just as when the video ends.
        /// </summary>
        private void _RightVideoViewer_OnMediaFailed(Exception errorException)
        {
            RemoveRightHandMediaHandlers();
            ShowHand(true);
        }

        /// <summary>
        /// The hand and the right video viewer share the same area, and showing one collapses the
        /// other.
        /// </summary>
        private void ShowHand(bool show)
        {
            this._HandControl.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            this._RightVideoViewer.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        private void _RightVideoViewer_OnMediaEnded()
        {
            RemoveRightHandMediaHandlers();

            ShowHand(true);
        }

        /// <summary>
        /// Delegate types for Dispatcher.BeginInvoke, which needs a concrete delegate type and
        /// passes the extra arguments through to it.
        /// </summary>
        private delegate void UpdateMessageText(string message);

        private delegate void UpdateViewDelegate(ViewState view);

        private delegate void VoidDelegate();

        private delegate void UpdateProgress(int percent);

        private delegate void UpdateUIDelegate(bool status);

		private delegate void EnrollmentComplete(Enrollment.EnrollReslt result);
        /// <summary>
        /// Applies an enrollment result in one of two flows. In FirstEnrollment, Success marks the
        /// finger enrolled and offers Next; Cancelled and BiometricNotAllowed reset it; Duplicate
        /// and other failures ask to try again and replay the video. Otherwise ThreeBadSwipes
        /// restarts the same finger and may offer the video, while every other result hides the
        /// progress bar, updates the finger, ends any open three-bad-swipes box and returns to
        /// Launch.
        /// </summary>
        private void DoEnrollmentComplete(Enrollment.EnrollReslt result)
        {
            lock (this)
            {
                if (_MainWindow.View == ViewState.FirstEnrollment)
                {
                    if (result == Enrollment.EnrollReslt.Success)
                    {
                        //Show message next step.
                        _DetailViewer.ShowMessage(Properties.Resources.txtSelectOrContinue, DetailViewer.MessageFlags.Next);
                        // _enrollingFinger was set by FingerStatusCallback when this enrollment
                        // started.
                        _enrollingFinger.FingerStatus = FingerStatus.FingerEnrolled;
                    }
                    else if (result == Enrollment.EnrollReslt.Cancelled)
                    {
                        //Show message next step.
                        if (_HandControl.CheckForFingerStatus(FingerStatus.FingerEnrolled))
                        {
                            _DetailViewer.ShowMessage(Properties.Resources.txtSelectOrContinue, DetailViewer.MessageFlags.Next);
                        }
                        else
                        {
                            _DetailViewer.ShowMessage(Properties.Resources.txtSelectAFinger, DetailViewer.MessageFlags.None);
                        }
                        _enrollingFinger.FingerStatus = FingerStatus.FingerUnenrolled;
                    }
                    else if (result == Enrollment.EnrollReslt.BiometricNotAllowed)
                    {
                        _DetailViewer.ShowMessage(Properties.Resources.txtErrorBiometricNotAllowed, DetailViewer.MessageFlags.None);
                        _enrollingFinger.FingerStatus = FingerStatus.FingerUnenrolled;
                    }
                    else
                    {
                        // show Yes - No Message, and play video
                        if (result == Enrollment.EnrollReslt.Duplicate)
                        {
                            // Duplicate offers only Yes; other failures also offer No Thanks,
                            // which closes the window.
                            _DetailViewer.ShowMessage(Properties.Resources.txtEnrollFingerProblemDuplicateAgain, DetailViewer.MessageFlags.Yes);
                        }
                        else
                        {
                            _DetailViewer.ShowMessage(Properties.Resources.txtEnrollProblem, DetailViewer.MessageFlags.Yes | DetailViewer.MessageFlags.NoThanks);
                        }
                        _RightVideoViewer.PlayMedia(@"Resources\Video\Enrollment.wmv");
                        // Set directly instead of through ShowHand, with the same result: the
                        // video takes the hand's place.
                        _HandControl.Visibility = Visibility.Collapsed;
                        _RightVideoViewer.Visibility = Visibility.Visible;
                        _enrollingFinger.FingerStatus = FingerStatus.FingerUnenrolled;
                    }

                }
                else
                {
                    if (result == Enrollment.EnrollReslt.ThreeBadSwipes)
                    {
                        // The two status assignments move the finger back through Unenrolled to
                        // Enrolling, so its status reads as a new enrollment of the same finger.
                        _enrollAgain = true;
                        _enrollingFinger.FingerStatus = FingerStatus.FingerUnenrolled;
                        _enrollingFinger.FingerStatus = FingerStatus.FingerEnrolling;
                        // _dialogExist stays true while the modal box below is open, so a repeated
                        // ThreeBadSwipes in that time does not open a second box.
                        if (!_dialogExist)
                        {
                            _dialogExist = true;
                            string culture = CultureInfo.CurrentUICulture.IsNeutralCulture ? CultureInfo.CurrentUICulture.Name : CultureInfo.CurrentUICulture.Parent.Name;
                            if (culture == "ar" || culture == "he")
                            {
                                if (Properties.Settings.Default.IsBiometriclessVersion)
                                {
                                    // MessageBox.Show blocks this handler until it returns, but
                                    // its modal loop keeps pumping, so queued dispatcher work such
                                    // as the final enrollment result can run meanwhile. That
                                    // re-entry takes the same lock again on the same thread, which
                                    // Monitor allows. Yes plays the video in place of the hand and
                                    // hooks the handlers that bring the hand back.
                                    if (System.Windows.Forms.MessageBox.Show(Properties.Resources.txtThreeBadSwipesVideo, Properties.Settings.Default.AppPEFullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        _RightVideoViewer.PlayMedia(@"Resources\Video\Enrollment.wmv");
                                        ShowHand(false);
                                        AddRightHandMediaHandlers();
                                    }
                                }
                                else
                                {
                                    if (System.Windows.Forms.MessageBox.Show(Properties.Resources.txtThreeBadSwipesVideo, Properties.Settings.Default.AppFullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.RightAlign | MessageBoxOptions.RtlReading) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        _RightVideoViewer.PlayMedia(@"Resources\Video\Enrollment.wmv");
                                        ShowHand(false);
                                        AddRightHandMediaHandlers();
                                    }
                                }
                            }
                            else
                            {
                                if (Properties.Settings.Default.IsBiometriclessVersion)
                                {
                                    if (System.Windows.Forms.MessageBox.Show(Properties.Resources.txtThreeBadSwipesVideo, Properties.Settings.Default.AppPEFullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        _RightVideoViewer.PlayMedia(@"Resources\Video\Enrollment.wmv");
                                        ShowHand(false);
                                        AddRightHandMediaHandlers();
                                    }
                                }
                                else
                                {
                                    if (System.Windows.Forms.MessageBox.Show(Properties.Resources.txtThreeBadSwipesVideo, Properties.Settings.Default.AppFullName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                                    {
                                        _RightVideoViewer.PlayMedia(@"Resources\Video\Enrollment.wmv");
                                        ShowHand(false);
                                        AddRightHandMediaHandlers();
                                    }
                                }
                            }

                            // Cleared once the box returns, whether the user answered it or
                            // EndDialog below ended it.
                            _dialogExist = false;
                        }

                        // Returns without changing the view, so the Enrollment layout stays for
                        // the restarted attempt.
                        return;
                    }
                    else
                    {
                        // The progress bar is hidden for every final result outside the first-run
                        // flow.
                        _DetailViewer._Progress.Visibility = Visibility.Collapsed;
                        if (result == Enrollment.EnrollReslt.Success)
                        {
                            if (_dialogExist)
                            {
                                // If the three-bad-swipes box is still open, it is found by its
                                // caption, the same application name that was passed to
                                // MessageBox.Show above, and ended; its Show call then returns and
                                // clears _dialogExist.
                                IntPtr hWnd = IntPtr.Zero;
                                if (Properties.Settings.Default.IsBiometriclessVersion)
                                {
                                    hWnd = FindWindow("#32770", Properties.Settings.Default.AppPEFullName);
                                }
                                else
                                {
                                    hWnd = FindWindow("#32770", Properties.Settings.Default.AppFullName);
                                }
                                if (hWnd != System.IntPtr.Zero)
                                {
                                    IntPtr nResult;
                                    EndDialog(hWnd, out nResult);
                                }

                            }

                            // show Congrat message             
                            _DetailViewer.ShowMessage(Properties.Resources.txtEnrollSuccess, DetailViewer.MessageFlags.None, TimeSpan.FromSeconds(5));
                            _enrollingFinger.FingerStatus = FingerStatus.FingerEnrolled;
                        }
                        else
                        {
                            // show Yes - No Message, and play video
                            if (result == Enrollment.EnrollReslt.Duplicate)
                            {
                                _DetailViewer.ShowMessage(Properties.Resources.txtEnrollFingerProblemDuplicate, DetailViewer.MessageFlags.None);
                            }
                            else if (result == Enrollment.EnrollReslt.Cancelled)
                            {
                                // Cancelled only clears the message.
                                _DetailViewer.HideMessage();
                            }
                            else if (result == Enrollment.EnrollReslt.BiometricNotAllowed)
                            {
                                _DetailViewer.ShowMessage(Properties.Resources.txtErrorBiometricNotAllowed, DetailViewer.MessageFlags.None);
                            }
                            else
                            {
                                _DetailViewer.ShowMessage(Properties.Resources.txtEnrollFingerProblem, DetailViewer.MessageFlags.None);
                            }
                            _enrollingFinger.FingerStatus = FingerStatus.FingerUnenrolled;
                            
                            if (_dialogExist)
                            {
                                IntPtr hWnd = IntPtr.Zero;
                                if (Properties.Settings.Default.IsBiometriclessVersion)
                                {
                                    hWnd = FindWindow("#32770", Properties.Settings.Default.AppPEFullName);
                                }
                                else
                                {
                                    hWnd = FindWindow("#32770", Properties.Settings.Default.AppFullName);
                                }
                                if (hWnd != System.IntPtr.Zero)
                                {
                                    IntPtr nResult;
                                    EndDialog(hWnd, out nResult);
                                }
                            }
                        }
                        // Every result other than three bad swipes ends here, outside the
                        // first-run flow, in Launch, which restores and enables the quick launch
                        // and menu bar again.
                        View = ViewState.Launch;
                    }
                }

            }
        }

        /// <summary>
        /// Wrapper over ViewProperty; setting a different value runs OnViewChangedCallback
        /// synchronously before the setter returns.
        /// </summary>
        internal ViewState View
        {
            get { return (ViewState)GetValue(ViewProperty); }
            set { SetValue(ViewProperty, value); }
        }

        /// <summary>
        /// Lays out the window for the new state in two passes: general visibility rules first,
        /// then overrides and fades for each state. For example, entering Launch while the hot-key
        /// control is visible leaves the hand Hidden, shows the detail viewer with scrolling, and
        /// fades the quick launch and menu bar from 0.25 to 1 over 0.3 seconds. OnViewStateChanged
        /// listeners are told afterwards, asynchronously.
        /// </summary>
        static void OnViewChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MainWindow window = d as MainWindow;
            if (window != null)
            {
                ViewState newState = (ViewState)e.NewValue;

                window._RightVideoViewer.Visibility = (newState == ViewState.FirstEnrollment) ? Visibility.Visible : Visibility.Collapsed;
                window._HandControl.Visibility = (newState == ViewState.FirstEnrollment) ? Visibility.Collapsed : Visibility.Visible;
                // The hot-key control, shown while no sensor is connected, wins over the hand in
                // every state.
                if (window._HotKeyControl.Visibility == Visibility.Visible)
                {
                    window._HandControl.Visibility = Visibility.Hidden;
                }
                window._DetailViewer.Visibility = (newState == ViewState.PreLaunch) ? Visibility.Collapsed : Visibility.Visible;
                window._DetailViewer.ScrollEnabled = ((newState == ViewState.Launch));
                window._QuickLaunch.Visibility = (newState == ViewState.FirstEnrollment) ? Visibility.Collapsed : Visibility.Visible;
                window._MenuBar.Visibility = (newState == ViewState.FirstEnrollment) ? Visibility.Collapsed : Visibility.Visible;

                // Opacity of dimmed controls; the fades run between this value and 1.
                double hideOpacity = 0.25;

                switch (newState)
                {
                    case ViewState.PreLaunch:
                        {
                            window._DetailViewer.Visibility = Visibility.Collapsed;
                            window._HandControl.Visibility = Visibility.Collapsed;
                            // PreLaunch only dims the quick launch and menu bar; their hit testing
                            // and enabled state stay as they were.
                            window._QuickLaunch.Opacity = hideOpacity;
                            window._MenuBar.Opacity = hideOpacity;
                        }
                        break;

                    case ViewState.FirstEnrollment:
                        {
                            // FirstEnrollment starts the wizard at the sensor question, the text
                            // that _DetailViewer_OnButtonClickedEvent compares against.
                            window._DetailViewer.ShowMessage(Properties.Resources.txtHaveYouFoundYourSensor, DetailViewer.MessageFlags.Yes);
                            window._RightVideoViewer.PlayMedia(@"Resources\Video\SensorDiscovery.wmv");
                        }
                        break;

                    case ViewState.Launch:
                        {
                            // FillBehavior.Stop drops the animated value when the fade ends, so
                            // the local Opacity set next is what remains; Compose takes over from
                            // any fade that is still running.
                            DoubleAnimation quickLaunchFade = new DoubleAnimation(hideOpacity, 1, TimeSpan.FromSeconds(0.3), FillBehavior.Stop);
                            window._QuickLaunch.BeginAnimation(OpacityProperty, quickLaunchFade, HandoffBehavior.Compose);
                            window._QuickLaunch.Opacity = 1;
                            window._QuickLaunch.IsHitTestVisible = true;
                            window._QuickLaunch.IsEnabled = true;
                            DoubleAnimation menuBarFade = new DoubleAnimation(hideOpacity, 1, TimeSpan.FromSeconds(0.3), FillBehavior.Stop);
                            window._MenuBar.BeginAnimation(OpacityProperty, menuBarFade, HandoffBehavior.Compose);
                            window._MenuBar.Opacity = 1;
                            window._MenuBar.IsHitTestVisible = true;
                            window._MenuBar.IsEnabled = true;
                            window._DetailViewer._ChangeImage.IsEnabled = true;
                        }
                        break;

                    case ViewState.Enrollment:
                        {
                            // Enrollment fades the other way and also disables the quick launch,
                            // the menu bar and the change-image control, so they take no input
                            // while an enrollment runs.
                            DoubleAnimation quickLaunchFade = new DoubleAnimation(1, hideOpacity, TimeSpan.FromSeconds(0.3), FillBehavior.Stop);
                            window._QuickLaunch.BeginAnimation(OpacityProperty, quickLaunchFade, HandoffBehavior.Compose);
                            window._QuickLaunch.Opacity = hideOpacity;
                            window._QuickLaunch.IsHitTestVisible = false;
                            window._QuickLaunch.IsEnabled = false;
                            DoubleAnimation menuBarFade = new DoubleAnimation(1, hideOpacity, TimeSpan.FromSeconds(0.3), FillBehavior.Stop);
                            window._MenuBar.BeginAnimation(OpacityProperty, menuBarFade, HandoffBehavior.Compose);
                            window._MenuBar.Opacity = hideOpacity;
                            window._MenuBar.IsHitTestVisible = false;
                            window._MenuBar.IsEnabled = false;
                            window._DetailViewer._ChangeImage.IsEnabled = false;
                        }
                        break;
                }

                if (OnViewStateChanged != null)
                {
                    //If the updating PreferenceOnEvent.Configure.Hide is running at same time, the deadlock may be generated as the PreferenceOnEvent.Configure.Hide is also calling ChangeView window. It will stuck here to let PreferenceOnEvent.Configure.Hide hold. PreferenceOnEvent.Configure.Hide will wait until OnViewStateChanged() return. Then deadlock will be generated.
                    //For solving the deadlock, using asynchronous delegate. 
                    Dispatcher.CurrentDispatcher.BeginInvoke(OnViewStateChanged, e.NewValue, e.OldValue);
                }
            }
        }

        #endregion
    }
}
