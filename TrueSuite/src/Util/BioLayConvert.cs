using System;
using System.Runtime.InteropServices;

namespace TrueSuite.Util
{
    /// <summary>
    /// P/Invoke declarations of the native biometric layer. Results are TE_RESULT codes
    /// (0 is success) unless noted otherwise.
    /// </summary>
    internal static class BioLayConvert
    {
        private const string BioLayDll = "BioLay.dll";

        /// <summary>
        /// Native code calls this during enrollment and for device events. The caller must keep
        /// the delegate alive while it is registered.
        /// </summary>
        public delegate int ConversationCallbackDelegate(IntPtr pCallbackContext, uint uiMessage, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Raised by the native database when its content changes (uiType 2: shortcut list).
        /// </summary>
        public delegate void DatabaseEventProcDelegate(IntPtr pCallerContext, int uiType, int uiKind);

        /// <summary>
        /// ANSI/NIST finger positions. 0 means no finger, so the unused entries of a
        /// zero-filled result array match no finger. FingerType uses the same values.
        /// </summary>
        public enum teTM_FINGER_INDEX
        {
            TM_FINGER_NONE = 0,
            TM_FINGER_RIGHT_THUMB = 1,
            TM_FINGER_RIGHT_INDEX = 2,
            TM_FINGER_RIGHT_MIDDLE = 3,
            TM_FINGER_RIGHT_RING = 4,
            TM_FINGER_RIGHT_PINKY = 5,
            TM_FINGER_LEFT_THUMB = 6,
            TM_FINGER_LEFT_INDEX = 7,
            TM_FINGER_LEFT_MIDDLE = 8,
            TM_FINGER_LEFT_RING = 9,
            TM_FINGER_LEFT_PINKY = 10
        }

        /// <summary>
        /// uiMessage values of ConversationCallbackDelegate.
        /// </summary>
        public enum PM_MESSAGE : uint
        {
            PM_MESSAGE_FEATURE = 0x10,
            PM_MESSAGE_PROGRESS = 0x20,
            PM_MESSAGE_STATUS = 0x30,
            PM_MESSAGE_USER_DEFINED = 0x40
        }

        public enum TS_SETTING_TYPE
        {
            TS_TOUCHCONTROL,
            TS_APPCONTROL
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TS_TOUCHCONTROL_SETTING
        {
            public bool bIsFusEnabled;
            public bool bIsQLEnabled;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TS_APPCONTROL_SETTING
        {
            public bool bIsLEDEnabled;
            public bool bIsWLOEnabled;
        }

        /// <summary>
        /// Union: the TS_SETTING_TYPE passed with the call tells which member is valid.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct TS_SETTING_UNION
        {
            [FieldOffset(0)]
            public TS_TOUCHCONTROL_SETTING m_TouchControl;
            [FieldOffset(0)]
            public TS_APPCONTROL_SETTING m_AppControl;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct TS_SETTING
        {
            public TS_SETTING_UNION m_Setting;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct sBIO_DEVICE_UNIT_INORMATION
        {
            public uint deviceCount;
        }

        [DllImport(BioLayDll)]
        public static extern int GetSetting(TS_SETTING_TYPE type, ref TS_SETTING setting);

        [DllImport(BioLayDll)]
        public static extern int SetSetting(TS_SETTING_TYPE type, ref TS_SETTING setting);

        [DllImport(BioLayDll)]
        public static extern int RecordOperationTime();

        [DllImport(BioLayDll)]
        public static extern int InstallDeviceConnectionHook(ConversationCallbackDelegate callback, IntPtr pCallbackContext);

        [DllImport(BioLayDll)]
        public static extern int RemoveDeviceConnectionHook();

        /// <summary>
        /// count goes in as the capacity of fingerIndices and comes back as the number of
        /// enrolled fingers.
        /// </summary>
        [DllImport(BioLayDll)]
        public static extern int GetEnrollment(ref int count, [In, Out] teTM_FINGER_INDEX[] fingerIndices);

        [DllImport(BioLayDll)]
        public static extern int RegisterDsEventProc(IntPtr pCallerContext, DatabaseEventProcDelegate callback);

        [DllImport(BioLayDll)]
        public static extern int UnRegisterDsEventProc();

        [DllImport(BioLayDll)]
        public static extern int AbortEnrollment();

        [DllImport(BioLayDll)]
        public static extern int DeleteEnrollment(teTM_FINGER_INDEX finger);

        [DllImport(BioLayDll)]
        public static extern bool IsCurrentUserEnrolled();

        /// <summary>
        /// Blocks until the enrollment ends. With a null password the layer asks for it through
        /// the callback (progress phase 6, a UTF-16 buffer in lParam).
        /// </summary>
        [DllImport(BioLayDll, CharSet = CharSet.Unicode)]
        public static extern int CreateEnrollment(teTM_FINGER_INDEX finger, IntPtr hParentWnd, string password,
                                                  ConversationCallbackDelegate callback, IntPtr pCallbackContext);

        [DllImport(BioLayDll)]
        public static extern int GetDeviceInfo(out sBIO_DEVICE_UNIT_INORMATION deviceInfo);

        /// <summary>
        /// Loads the OTP whitelist (a JSON file of login URLs) that OTPSearchURL checks.
        /// </summary>
        [DllImport(BioLayDll, CharSet = CharSet.Unicode)]
        public static extern int OTPReadJsonFile(string path);

        [DllImport(BioLayDll, CharSet = CharSet.Unicode)]
        public static extern bool OTPSearchURL(string url);
    }
}
