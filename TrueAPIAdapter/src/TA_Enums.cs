/*
 * Numbers the properties, result codes, API versions and card kinds that the TA_Native wrappers
 * exchange with the native library. Each property enum reaches the native Get and Set calls as its
 * integer value and names the TA_Property read back through ToString, so a member's position and
 * its spelling both matter.
 */
using System;

namespace TrueAPIAdapter
{
	public enum TA_Card_Property
	{
		TA_Card_Prop_Kind,
		TA_Card_Prop_Bound,
		TA_Card_Prop_Created,
		TA_Card_Prop_Modified,
		TA_Card_Prop_RefNum,
		TA_Card_Prop_SyncId,
		TA_Card_Prop_IsDefault,
		TA_Card_Prop_Credential,
		TA_Card_Prop_Image_ico,
		TA_Card_Prop_Image_png,
		TA_Card_Prop_Image_jpg,
		TA_Card_Prompt_Allowed,
		TA_Card_UsageCounter,
		TA_Card_Display_DontShow,
		// 14 is not used: TA_Card_Protected_End shares TA_Card_Prop_IsDefault's value (last member), and the numbers after it stay.
		TA_Card_Verificaton_Bypassed = 15,
		/// <summary>
		/// Counting resumes after the explicit 15, so this member is 16, TA_Card_VIP_Prompt_Allowed
		/// 17, TA_Card_Prop_URL 18 and TA_Card_Prop_Username 19.
		/// </summary>
		TA_Card_Macro_Activated,
		TA_Card_VIP_Prompt_Allowed,
		TA_Card_Prop_URL,
		TA_Card_Prop_Username,
		/// <summary>
		/// Holds 6, the value of TA_Card_Prop_IsDefault, not 20, so it adds no new number to the
		/// range.
		/// </summary>
		TA_Card_Protected_End = TA_Card_Prop_IsDefault
	}

	public enum TA_App_Property
	{
		TA_App_Image_ico,
		TA_App_Image_png,
		TA_App_Image_jpg
	}

	public enum TA_Macro_Property
	{
		TA_Macro_Prop_Finger,
		TA_Macro_Prop_Created,
		TA_Macro_Prop_Modified,
		TA_Macro_Prop_CardRefNum
	}

	public enum TA_Shortcut_Property
	{
		TA_Shortcut_Prop_Created,
		TA_Shortcut_Prop_Modified,
		TA_Shortcut_Prop_Localize,
		TA_Shortcut_Prop_Preloaded,
		TA_Shortcut_Prop_Hidden,
		TA_Shortcut_Prop_Ratio,
		TA_Shortcut_Prop_Frequency,
		TA_Shortcut_Prop_Index,
		TA_Shortcut_Prop_Title,
		TA_Shortcut_Prop_URL,
		TA_Shortcut_Prop_Category,
		TA_Shortcut_Prop_Thumbnail,
		TA_Shortcut_Prop_UniqueID
	}

	public enum TA_Identity_Property
	{
		TA_Id_User_Enrolled,
		TA_Id_Subscription,
		TA_Id_Discovery_Allowed,
		TA_Id_VIP_Discovery_Allowed,
		TA_Id_Shared_Secret,
		TA_Identity_FullName,
		TA_Identity_Country,
		TA_Identity_ZIP,
		TA_Identity_Email
	}

	public enum TA_API_Context_Property
	{
		TA_API_Version,
		TA_API_LastError,
		TA_API_HasSensor,
		TA_API_AllowWindowsPassword,
		TA_API_Keep_Dialogs_OOP,
		TA_API_ShortcutCascadeDelete,
		TA_API_PbaEnabled,
		TA_API_SsoEnabled,
		TA_API_PbaType,
		TA_API_OTP_Type,
		TA_API_EventMask,
		TA_API_UserEnrollmentCount,
		TA_API_UserFingerMask,
		TA_API_VerifyTimeoutSecs,
		TA_API_BiometricAttemptLimit,
		TA_API_PasswordAttemptLimit,
		TA_API_SkinIndex,
		TA_API_Authenticated,
		TA_API_ParentWindowHandle
	}

	/// <summary>
	/// The native API's result codes: 0 or more is success, a negative value an error.
	/// </summary>
	public enum TA_ErrorKinds : short
	{
		/// <summary>
		/// A code not named here, such as -8, still throws in TA_Native.Check, and TA_Exception's
		/// message then shows the number where a name would be.
		/// </summary>
		TA_OK = 0,
		TA_Err_Failed = -1,
		TA_Err_InvalidParameter = -2,
		TA_Err_InvalidHandle = -3,
		TA_Err_OutOfMemory = -4,
		TA_Err_NotFound = -5,
		TA_Err_AccessDenied = -6,
		TA_Err_NotInitialized = -7,
		TA_Err_InvalidSession = -10,
		TA_Err_SyncFinished = -96
	}

	public enum TA_API_Version_Number : uint
	{
		TA_API_Version_Unknown = 0,
		/// <summary>
		/// The major number sits above the low 16 bits: 0x00010000 is 65536 and 0x00020000 is
		/// 131072.
		/// </summary>
		TA_API_Version_1_0 = 0x00010000,
		TA_API_Version_2_0 = 0x00020000
	}

	public enum TA_Card_Kind
	{
		TA_Card_Kind_Unknown = 0,
		TA_Card_Kind_Web = 1,
		TA_Card_Kind_Identity = 2,
		TA_Card_Kind_Application = 3
	}
}
