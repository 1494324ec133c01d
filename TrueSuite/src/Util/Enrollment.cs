/*
 * Enrolls, deletes and queries the current user's fingerprints through the BioLayConvert layer,
 * and reports enrollment to the rest of the program as static events. The static constructor
 * registers a database event callback and an application Exit handler. During enrollment, the
 * library calls ConversationCallback, which turns swipe quality, progress, password requests and
 * start or end states into the started, progress and completed events. The enrolled-finger list is
 * cached and read again only after DoEnrolment, UnenrollFinger or a successful end message sets
 * _reloadEnrolledFingers. Windows password checks use a native helper for local accounts and a
 * network logon for domain accounts.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using TrueSuite.Controls.Hand;
using TrueSuite.Dialogs;

namespace TrueSuite.Util
{
    internal static class Enrollment
    {
        /// <summary>
        /// Held in a static field for the life of the class so the delegate handed to
        /// CreateEnrollment is not garbage collected while native code can still call it.
        /// </summary>
        private static BioLayConvert.ConversationCallbackDelegate _enrollCallback;

        /// <summary>
        /// Callers treat a return value of 0 as the user name and password matching.
        /// </summary>
        [DllImport("TrueSuite.EnumWindowsUsers.dll")]
        static extern int VerifyLocalWindowsUserPassword([MarshalAs(UnmanagedType.LPWStr)]string userName,
                                                                        [MarshalAs(UnmanagedType.LPWStr)]string password);

        /// <summary>
        /// Win32 LogonUser arguments: a network logon with the default provider, used only to test
        /// whether a password is accepted.
        /// </summary>
        private const int LOGON32_LOGON_NETWORK = 3;
        private const int LOGON32_PROVIDER_DEFAULT = 0;

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool LogonUser(string userName, string domain, string password, int logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll")]
        static extern bool CloseHandle(IntPtr handle);

        /// <summary>
        /// Event signatures. The progress event receives a percent from 0 to 99 and a status text;
        /// see ConversationCallback.
        /// </summary>
        public delegate void EnrollmentStarted();
        public delegate void EnrollmentProgress(int percent, string status);
        public delegate void EnrollmentCompleted(EnrollReslt result);
        public delegate void ShortcutListChanged();
        private delegate void PasswordUI();

        /// <summary>
        /// Backing fields for the custom events. Each is null while it has no subscribers, so every
        /// raise below checks for null first.
        /// </summary>
        private static EnrollmentStarted _enrollmentStarted;
        private static EnrollmentProgress _enrollmentProgress;
        private static EnrollmentCompleted _enrollmentCompleted;
        private static ShortcutListChanged _shortcutListChanged;

        /// <summary>
        /// Kept static for the same reason as _enrollCallback: the native layer holds this delegate
        /// until UnRegisterDsEventProc is called.
        /// </summary>
        private static BioLayConvert.DatabaseEventProcDelegate dsCallback;

        /// <summary>
        /// Swipes with quality code 0 in the current enrollment. DoEnrolment resets it, and it
        /// drives the progress percent.
        /// </summary>
        private static int _goodSwipeCount = 0;
        /// <summary>
        /// Last percent reported, used as the base once more than two good swipes are counted.
        /// </summary>
        private static int _currentPercent = 0;
        /// <summary>
        /// Text sent with each progress update. DoEnrolment sets it, and each feature message
        /// replaces it.
        /// </summary>
        private static string _swipeStatusMessage;
        /// <summary>
        /// Starts true, so the first IsFingerEnrolled call reads the list from the library.
        /// </summary>
        public static bool _reloadEnrolledFingers = true;
        /// <summary>
        /// Hand-off between ShowPasswordDialog on the UI thread and ConversationCallback. Both are
        /// cleared after each password request.
        /// </summary>
        private static bool _passwordAccepted = false;
        private static string pwdValue = string.Empty;
        /// <summary>
        /// Room for ten fingers; IsFingerEnrolled uses it as the cache.
        /// </summary>
        static BioLayConvert.teTM_FINGER_INDEX[] _enrolledFingers = new BioLayConvert.teTM_FINGER_INDEX[10];

        public static event EnrollmentStarted OnEnrollmentStarted
        {
            add { _enrollmentStarted += value; }
            remove { _enrollmentStarted -= value; }
        }

        public static event EnrollmentProgress OnEnrollmentProgress
        {
            add { _enrollmentProgress += value; }
            remove { _enrollmentProgress -= value; }
        }

        public static event EnrollmentCompleted OnEnrollmentCompleted
        {
            add { _enrollmentCompleted += value; }
            remove { _enrollmentCompleted -= value; }
        }

        public static event ShortcutListChanged OnShortcutListChanged
        {
            add { _shortcutListChanged += value; }
            remove { _shortcutListChanged -= value; }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke. Create-password mode is shown when the
        /// Windows account has an empty password. The typed value is kept only if the dialog was
        /// accepted, and the accept flag is set either way.
        /// </summary>
        private static void ShowPasswordDialog()
        {
            TrueSuite.Dialogs.Password pwd = new TrueSuite.Dialogs.Password();
            if(IsEmptyWindowsPassword())
            {
              pwd.ShowCreatePassword = true;
            }
            else
            {
                pwd.ShowCreatePassword = false;
            }
            pwd.ShowDialog();

            if (pwd.DialogResult.Value)
            {
                pwdValue = pwd.PasswordValue;
            }

            _passwordAccepted = pwd.DialogResult.Value;

        }
        /// <summary>
        /// Static constructor
        /// </summary>
        static Enrollment()
        {
            // Reads Application.Current, so the first use of this class must happen while a WPF
            // Application exists.
            Application.Current.Exit += new System.Windows.ExitEventHandler(Current_Exit);

            _enrollCallback = ConversationCallback;
            dsCallback      = DSEventCallback;

            // Registered once per process with no caller context; Current_Exit removes it.
            BioLayConvert.RegisterDsEventProc(IntPtr.Zero, dsCallback);
        }

        //To track database update and change short cut list accordingly.
        public static void DSEventCallback(IntPtr pCallerContext, int uiType, int uiKind)
        {
            // Only event type 2 raises OnShortcutListChanged. All other types, and uiKind, are
            // ignored.
            switch (uiType)
            {
                case 2:
                    if (_shortcutListChanged != null)
                    {
                        _shortcutListChanged();
                    }
                    break;
            }
        }

        /// <summary>
        /// Also aborts any enrollment still running so the native layer is not left mid-enrollment
        /// when the process ends.
        /// </summary>
        private static void Current_Exit(object sender, System.Windows.ExitEventArgs e)
        {
            //Unregister the Database callback on exit.
            BioLayConvert.UnRegisterDsEventProc();

            BioLayConvert.AbortEnrollment();
        }
        /// <summary>
        /// Delete enrollment of a single finger
        /// </summary>
        /// <param name="finger"></param>
        /// <returns></returns>
        public static bool UnenrollFinger(FingerType finger)
        {
            // A nonzero status from DeleteEnrollment means failure. The cache is invalidated
            // either way.
            bool ret = true;
            int result = BioLayConvert.DeleteEnrollment((BioLayConvert.teTM_FINGER_INDEX)finger);
            // The next IsFingerEnrolled reads the list again, so the deleted finger is not found
            // in the cache.
            _reloadEnrolledFingers = true;
            if (result != 0)
            {
                ret = false;
            }
            return ret;
        }

        public static void CancelEnrollment()
        {
            // The same abort that runs on application exit; the end of the enrollment then arrives
            // through ConversationCallback.
            BioLayConvert.AbortEnrollment();            
        }

        /// <summary>
        /// Check whether a given finger is enrolled
        /// </summary>
        /// <param name="finger"></param>
        /// <returns></returns>
        public static bool IsFingerEnrolled(FingerType finger)
        {
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "IsFingerEnrolled() entered");
            bool fingerIsEnrolled = false;
            // Passed by reference as the array's capacity; the count the library writes back is
            // not used here.
            int enrollmentCount = 10;

            // GetEnrollment is called only on the first query after startup or after DoEnrolment
            // resets _reloadEnrolledFingers. Later calls read the cached _enrolledFingers.
            if (_reloadEnrolledFingers)
            {
                //Array for the enrolled finger count
                // Cleared first: the entries past the enrolled fingers need not be written, and a
                // deleted finger must not stay in them.
                Array.Clear(_enrolledFingers, 0, _enrolledFingers.Length);
                int bioGetEnrollmentStatus = BioLayConvert.GetEnrollment(ref enrollmentCount, _enrolledFingers);
                _reloadEnrolledFingers = false;

                LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, string.Format("GetEnrollment() function returned {0}", bioGetEnrollmentStatus));

            }

            // Scans all ten entries. FingerType and teTM_FINGER_INDEX are matched by integer
            // value, as in the casts passed to the native calls.
            foreach (var enrolledFinger in _enrolledFingers)
            {
                if ((int)(enrolledFinger) == (int)finger)
                {
                    fingerIsEnrolled = true;
                    break;
                }
            }

            return fingerIsEnrolled;
        }

        /// <summary>
        /// Uses its own array and leaves the cache alone. Returns the count as written by the
        /// library, and the call's status is not checked.
        /// </summary>
        public static int GetEnrollmentCount()
        {
            int count = 10;
            BioLayConvert.teTM_FINGER_INDEX[] fingers = new BioLayConvert.teTM_FINGER_INDEX[10];
            BioLayConvert.GetEnrollment(ref count, fingers);

            return count;
        }

        /// <summary>
        /// Sets up per-enrollment state, then calls CreateEnrollment with _enrollCallback and maps
        /// its status to an EnrollReslt. Both branches make the same call and use the same mapping;
        /// only the log text differs. For example, a status of 276 gives Cancelled, and 273 gives
        /// BiometricNotAllowed. The completed event raised from the callback carries its own
        /// result.
        /// </summary>
        public static EnrollReslt DoEnrolment(FingerType finger)
        {
            EnrollReslt enrollResult = EnrollReslt.Failed;

            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "+DoEnrolment");
            try
            {
                _reloadEnrolledFingers = true;
                _goodSwipeCount = 0;
                _swipeStatusMessage = TrueSuite.Properties.Resources.txtSlideTheSelectedFinger;
                // If quick launch is off but this finger already has a shortcut waiting to be set
                // after enrollment, quick launch is switched on and saved, and the first progress
                // text says so.
                if (!TrueSuite.Properties.Settings.Default.QuickLaunch)
                {
                    // If the main window is not a MainWindow, this throws, and the catch below
                    // returns Failed without enrolling.
                    var fingerControl = (Application.Current.MainWindow as MainWindow)._HandControl.GetFingerControl(finger);
                    if (fingerControl != null && fingerControl.IsPostEnrollShortcutItemSet())
                    {
                        TrueSuite.Properties.Settings.Default.QuickLaunch = true;
                        TrueSuite.Properties.Settings.Default.Save();
                        _swipeStatusMessage = TrueSuite.Properties.Resources.txtQuickLaunchEnabledEnroll;
                    }
                }

                int enrollState;
                if (BioLayConvert.IsCurrentUserEnrolled())
                {
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Create enrollment, more than one finger");
                    enrollState = BioLayConvert.CreateEnrollment((BioLayConvert.teTM_FINGER_INDEX)finger, System.IntPtr.Zero, null, _enrollCallback, IntPtr.Zero);
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, string.Format("returned {0}", enrollState));
                    switch (enrollState)
                    {
                        case 0:
                            enrollResult = EnrollReslt.Success;
                            break;
                        case 256:
                        case 258:
                        case 269:
                            enrollResult = EnrollReslt.Failed;
                            break;
                        case 270:
                        case 273:
                            enrollResult = EnrollReslt.BiometricNotAllowed;
                            break;
                        case 276:
                            enrollResult = EnrollReslt.Cancelled;
                            break;
                        default:
                            enrollResult = EnrollReslt.Failed;
                            break;
                    }
                }
                else
                {
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "Create enrollment, first finger");
                    enrollState = BioLayConvert.CreateEnrollment((BioLayConvert.teTM_FINGER_INDEX)finger, System.IntPtr.Zero, null, _enrollCallback, IntPtr.Zero);
                    LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, string.Format("returned {0}", enrollState));
                    switch (enrollState)
                    {
                        case 0:
                            enrollResult = EnrollReslt.Success;
                            break;
                        case 256:
                        case 258:
                        case 269:
                            enrollResult = EnrollReslt.Failed;
                            break;
                        case 270:
                        case 273:
                            enrollResult = EnrollReslt.BiometricNotAllowed;
                            break;
                        case 276:
                            enrollResult = EnrollReslt.Cancelled;
                            break;
                        default:
                            enrollResult = EnrollReslt.Failed;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.LogLine(LogFile.LogLevel.LogLevel_Error, "Enrollment.DoEnrolment", "threw", ex);
            }
            // Any exception is logged, and the caller gets Failed.
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "-DoEnrolment");
            return enrollResult;
        }

        /// <summary>
        /// Does nothing when no one subscribes to OnEnrollmentProgress.
        /// </summary>
        private static void UpdateEnrollmentStatus(int progress, string message)
        {
            if (_enrollmentProgress != null)
            {
                _enrollmentProgress(progress, message);
            }
        }

        /// <summary>
        /// Called by the library during CreateEnrollment. The return value goes back to it: 0 for
        /// every message except a declined password request, which returns 259.
        /// </summary>
        public static int ConversationCallback(IntPtr pCallbackContext, uint uiMessage, UIntPtr wParam, IntPtr lParam)
        {
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, string.Format("ConversationCallback (uiMessage,wParam,lParam) {0} {1} {2}", uiMessage, wParam, lParam));
            switch (uiMessage)
            {
                case (uint)BioLayConvert.PM_MESSAGE.PM_MESSAGE_FEATURE:  //Feature callback for extraction result
                    // Quality code 0 is the only one that counts as a good swipe. Codes 1 to 9
                    // choose a specific error text, with 7 and 8 sharing the default one, and any
                    // other code uses the default text.
                    uint featureQualityCode = wParam.ToUInt32();
                    switch (featureQualityCode)
                    {
                        case 0:
                            _goodSwipeCount++;
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtGoodSwipe;
                            break;
                        case 1:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeTooHigh;
                            break;
                        case 2:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeTooLow;
                            break;
                        case 3:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeFarLeft;
                            break;
                        case 4:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeFarRight;
                            break;
                        case 5:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeTooFast;
                            break;
                        case 6:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeTooSlow;
                            break;
                        case 7:
                        case 8:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeDefault;
                            break;
                        case 9:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeTooShort;
                            break;
                        default:
                            _swipeStatusMessage = TrueSuite.Properties.Resources.txtErrorSwipeDefault;
                            break;
                    }
                    break;
                case (uint)BioLayConvert.PM_MESSAGE.PM_MESSAGE_PROGRESS: // Progress callback
                    uint phase = wParam.ToUInt32();
                    switch (phase)
                    {
                        case 1:
                        case 2:
                            int percent = 0;
                            // Up to two good swipes, the percent is the count out of three: 1
                            // gives 33 and 2 gives 66. After that, each update covers half the
                            // remaining distance, with truncation: 66 becomes 83, then 91, 95, 97,
                            // 98, 99, and then it stays at 99, because half of 1 truncates to 0.
                            if (_goodSwipeCount > 2)
                            {
                                percent = _currentPercent + (int)((100 - _currentPercent) / 2d);
                            }
                            else
                                percent = (int)(((double)_goodSwipeCount / 3) * 100);
                            UpdateEnrollmentStatus(percent, _swipeStatusMessage);
                            _currentPercent = percent;
                            break;
                        case 6:
                            // Phase 6 asks for a password. A stale value is cleared before the
                            // dialog runs.
                            pwdValue = string.Empty;
                            // Invoke blocks until the dialog closes, so _passwordAccepted and pwdValue
                            // are set before they are read below.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new PasswordUI(ShowPasswordDialog));
                            if(!_passwordAccepted)
                                return 259;

                            // Copies pwdValue.Length UTF-16 characters, with no terminator, into
                            // the buffer that lParam points to. Then the static copy and the flag
                            // are cleared for the next request.
                            Marshal.Copy(pwdValue.ToCharArray(), 0, lParam, pwdValue.Length);
                            pwdValue = string.Empty;
                            _passwordAccepted = false;
                            return 0;
                    }
                    break;
                case (uint)BioLayConvert.PM_MESSAGE.PM_MESSAGE_STATUS: // Start callback
                    // Status 1 marks the start, 2 a successful end and 4 a failed end. For status
                    // 4, lParam carries the failure code.
                    switch (wParam.ToUInt32())
                    {
                        case 1:
                            if (_enrollmentStarted != null)
                            {
                                _enrollmentStarted();
                            }
                            break;
                        case 2: // End callback
                            // The list read while the finger was enrolling lacks it; read it again.
                            _reloadEnrolledFingers = true;
                            if (_enrollmentCompleted != null)
                            {
                                _enrollmentCompleted(EnrollReslt.Success);
                            }
                            break;
                        case 4: // End callback
                            EnrollReslt failureResult;
                            // 259, the value this callback returns for a declined password, maps
                            // to Cancelled here, as does 276. Any code not listed gives Failed.
                            switch ((int)lParam)
                            {
                                case 266:
                                    failureResult = EnrollReslt.Duplicate;
                                    break;
                                case 259:
                                case 276:
                                    failureResult = EnrollReslt.Cancelled;
                                    break;
                                case 279:
                                    failureResult = EnrollReslt.ThreeBadSwipes;
                                    break;
                                case 270:
                                case 274:
                                case 275:
                                    failureResult = EnrollReslt.BiometricNotAllowed;
                                    break;
                                default:
                                    failureResult = EnrollReslt.Failed;
                                    break;
                            }
                            if (_enrollmentCompleted != null)
                            {
                                _enrollmentCompleted(failureResult);
                            }
                            break;
                    }
                    break;
            }
            return 0;
        }

        public static bool IsEmptyWindowsPassword()
        {
            // Only local accounts are checked: the account counts as local when the machine name
            // equals the user's domain name, ignoring case. A domain account always gives false.
            bool emptyPassword = false;

            //check if user belongs to local machine
            if (System.Environment.MachineName.ToUpper().Equals(System.Environment.UserDomainName.ToUpper()))
            {
                emptyPassword = VerifyLocalWindowsUserPassword(System.Environment.UserName, string.Empty) == 0;
            }
            return emptyPassword;
        }

        /// <summary>
        /// Checks the password of a local account the same way; a domain account is checked by a
        /// network logon, which only Windows' acceptance of the password lets through.
        /// </summary>
        public static bool IsWindowsPassword(string password)
        {
            if (System.Environment.MachineName.ToUpper().Equals(System.Environment.UserDomainName.ToUpper()))
            {
                return VerifyLocalWindowsUserPassword(System.Environment.UserName, password) == 0;
            }
            IntPtr token;
            if (!LogonUser(System.Environment.UserName, System.Environment.UserDomainName, password, LOGON32_LOGON_NETWORK, LOGON32_PROVIDER_DEFAULT, out token))
            {
                return false;
            }
            // The token from a successful logon is only needed as proof, so it is closed at once.
            CloseHandle(token);
            return true;
        }

        public static bool CheckIsSensorConnected()
        {
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "+CheckIsSensorConnected");

            bool ret = false;

            // Any exception, including one from the device query, leaves the result false.
            try
            {
                //Get device information...
                BioLayConvert.sBIO_DEVICE_UNIT_INORMATION di;
                // Connected means the query returned 0 and reported at least one device.
                if ((BioLayConvert.GetDeviceInfo(out di) == 0) && (di.deviceCount > 0))
                {
                    ret = true;
                }
            }
            catch (Exception)
            {
            }
            LogFile.LogLine(LogFile.LogLevel.LogLevel_Trace, "-CheckIsSensorConnected");

            return ret;
        }

        /// <summary>
        /// The completed event and DoEnrolment both return these values. Duplicate and
        /// ThreeBadSwipes come only from a failed end message in ConversationCallback.
        /// </summary>
        public enum EnrollReslt
        {
            Success,
            Cancelled,
            Duplicate,
            Failed,
            ThreeBadSwipes,
            BiometricNotAllowed
        }
    }
}
