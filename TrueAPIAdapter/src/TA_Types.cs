using System;
using System.Text;
using System.Data;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace TrueAPIAdapter
{
	public partial class TA_Property
	{
		public TA_Property() {}
		/// <summary>
		/// Leaves every field at its default, so m_TA_PropData is null: the String conversion turns
		/// such an instance into an empty string, but op_Assign cannot copy from it because it
		/// clones the data array.
		/// </summary>
		public TA_Property(TA_Card_Property prop, String ta_String)
		{
			TA_Property ta_Prop = null;
			// The case decides which numeric width the text is parsed as; each Convert call throws
			// FormatException on text it cannot parse and OverflowException when the value does
			// not fit, e.g. "256" for TA_Card_Prop_Bound fails in Convert.ToByte.
			switch(prop)
			{
				case TA_Card_Property.TA_Card_Prop_Bound:
					ta_Prop = (TA_Property)Convert.ToByte(ta_String);
					break;

				case TA_Card_Property.TA_Card_Prop_Created:
				case TA_Card_Property.TA_Card_Prop_Modified:
				case TA_Card_Property.TA_Card_Prop_RefNum:
				case TA_Card_Property.TA_Card_Prompt_Allowed:
					ta_Prop = (TA_Property)Convert.ToInt64(ta_String);
					break;

				case TA_Card_Property.TA_Card_UsageCounter:
				case TA_Card_Property.TA_Card_Display_DontShow:
					ta_Prop = (TA_Property)Convert.ToUInt32(ta_String);
					break;

				case TA_Card_Property.TA_Card_Prop_Kind:
				case TA_Card_Property.TA_Card_Prop_SyncId:
					ta_Prop = (TA_Property)Convert.ToInt32(ta_String);
					break;

				case TA_Card_Property.TA_Card_Prop_IsDefault:
				case TA_Card_Property.TA_Card_Verificaton_Bypassed:
				case TA_Card_Property.TA_Card_Macro_Activated:
				case TA_Card_Property.TA_Card_VIP_Prompt_Allowed:
					// Convert.ToBoolean takes "True" or "False" in any letter case; text such as
					// "1" throws FormatException.
					ta_Prop = (TA_Property)Convert.ToBoolean(ta_String);
					break;

				default:
					// Names not listed above keep the text as its UTF-8 bytes, with no trailing
					// zero.
					ta_Prop = (TA_Property)ta_String;
                    break;
			}

			// The enum name set here is what the String conversion later compares against its
			// string literals, so a name missing from those lists is decoded as text.
			ta_Prop.m_TA_PropName = Enum.GetName(prop.GetType(), prop);

            // TA_Card_Protected_End shares this value, so GetName may give either name. The String
            // conversion only lists TA_Card_Prop_IsDefault among the boolean names, so without this
            // step the value would be decoded as text.
            if( prop == TA_Card_Property.TA_Card_Prop_IsDefault && ta_Prop.m_TA_PropName != "TA_Card_Prop_IsDefault" )
            {
                ta_Prop.m_TA_PropName = "TA_Card_Prop_IsDefault";
            }
            
			// The conversion builds a separate temporary instance; op_Assign copies its name,
			// sizes and a clone of its bytes into this instance, since a constructor cannot swap
			// in another object.
			this.op_Assign(ta_Prop);
		}

		/// <summary>
		/// App properties skip numeric parsing and are always kept as UTF-8 text.
		/// </summary>
		public TA_Property(TA_App_Property prop, String ta_String)
		{
			TA_Property ta_Prop = (TA_Property)ta_String;
	        ta_Prop.m_TA_PropName = Enum.GetName(prop.GetType(), prop);
			this.op_Assign(ta_Prop);
		}

		/// <summary>
		/// Same pattern as the card constructor: parse by type, stamp the name, copy into this
		/// instance.
		/// </summary>
		public TA_Property(TA_Macro_Property prop, String ta_String)
		{
			TA_Property ta_Prop = null;
			switch(prop)
			{
				case TA_Macro_Property.TA_Macro_Prop_Finger:
					ta_Prop = (TA_Property)Convert.ToByte(ta_String);
					break;

				case TA_Macro_Property.TA_Macro_Prop_Created:
				case TA_Macro_Property.TA_Macro_Prop_Modified:
				case TA_Macro_Property.TA_Macro_Prop_CardRefNum:
					ta_Prop = (TA_Property)Convert.ToInt64(ta_String);
					break;

				default:
					ta_Prop = (TA_Property)ta_String;
					break;
			}

			ta_Prop.m_TA_PropName = Enum.GetName(prop.GetType(), prop);
			this.op_Assign(ta_Prop);
		}

		public TA_Property(TA_Shortcut_Property prop, String ta_String)
		{
			TA_Property ta_Prop = null;

            // Created and Modified are parsed as UInt64 here, while Ratio and Frequency take
            // UInt32 and Index takes Int32.
            switch(prop)
            {
                case TA_Shortcut_Property.TA_Shortcut_Prop_Created:
                case TA_Shortcut_Property.TA_Shortcut_Prop_Modified:
                    ta_Prop = (TA_Property)Convert.ToUInt64(ta_String);
                    break;

                case TA_Shortcut_Property.TA_Shortcut_Prop_Localize:
                case TA_Shortcut_Property.TA_Shortcut_Prop_Preloaded:
                case TA_Shortcut_Property.TA_Shortcut_Prop_Hidden:
                    ta_Prop = (TA_Property)Convert.ToBoolean(ta_String);
                    break;

                case TA_Shortcut_Property.TA_Shortcut_Prop_Ratio:
                case TA_Shortcut_Property.TA_Shortcut_Prop_Frequency:
                    ta_Prop = (TA_Property)Convert.ToUInt32(ta_String);
                    break;

                case TA_Shortcut_Property.TA_Shortcut_Prop_Index:
                    ta_Prop = (TA_Property)Convert.ToInt32(ta_String);
                    break;

                default:
                    ta_Prop = (TA_Property)ta_String;
                    break;
            }
            
			ta_Prop.m_TA_PropName = Enum.GetName(prop.GetType(), prop);
			this.op_Assign(ta_Prop);
		}

        public TA_Property(TA_Identity_Property prop, String ta_String)
		{
			TA_Property ta_Prop = null;

            // TA_Id_User_Enrolled is a boolean, TA_Id_Subscription a UInt32 and both discovery
            // flags Int64; other identity names stay text.
            switch(prop)
            {
                case TA_Identity_Property.TA_Id_User_Enrolled:
                    ta_Prop = (TA_Property)Convert.ToBoolean(ta_String);
                    break;

                case TA_Identity_Property.TA_Id_Subscription:
                    ta_Prop = (TA_Property)Convert.ToUInt32(ta_String);
                    break;

                case TA_Identity_Property.TA_Id_Discovery_Allowed:
                case TA_Identity_Property.TA_Id_VIP_Discovery_Allowed:
                    ta_Prop = (TA_Property)Convert.ToInt64(ta_String);
                    break;

                default:
                    ta_Prop = (TA_Property)ta_String;
                    break;
            }
            
			ta_Prop.m_TA_PropName = Enum.GetName(prop.GetType(), prop);
			this.op_Assign(ta_Prop);
		}

		public TA_Property(TA_API_Context_Property prop, String ta_String)
		{
			TA_Property ta_Prop = null;

			// Any name not listed here falls to the default case and is kept as UTF-8 text.
			switch(prop)
			{
				case TA_API_Context_Property.TA_API_AllowWindowsPassword:
				case TA_API_Context_Property.TA_API_HasSensor:
                case TA_API_Context_Property.TA_API_Keep_Dialogs_OOP:
                case TA_API_Context_Property.TA_API_ShortcutCascadeDelete:
                case TA_API_Context_Property.TA_API_PbaEnabled:
                case TA_API_Context_Property.TA_API_SsoEnabled:
					ta_Prop = (TA_Property)Convert.ToBoolean(ta_String);
					break;

                case TA_API_Context_Property.TA_API_Version:
                case TA_API_Context_Property.TA_API_PbaType:
                case TA_API_Context_Property.TA_API_OTP_Type:
                case TA_API_Context_Property.TA_API_EventMask:
                case TA_API_Context_Property.TA_API_UserEnrollmentCount:
                case TA_API_Context_Property.TA_API_UserFingerMask:
                case TA_API_Context_Property.TA_API_VerifyTimeoutSecs:
                case TA_API_Context_Property.TA_API_BiometricAttemptLimit:
                case TA_API_Context_Property.TA_API_PasswordAttemptLimit:
                case TA_API_Context_Property.TA_API_SkinIndex:
					ta_Prop = (TA_Property)Convert.ToUInt32(ta_String);
					break;
	
                case TA_API_Context_Property.TA_API_LastError:
                    // Enum.Parse accepts a member name or a numeric string and is case-sensitive;
                    // an unknown name throws ArgumentException.
                    ta_Prop = (TA_Property)(TA_ErrorKinds)Enum.Parse(typeof(TA_ErrorKinds), ta_String);
                    break;

                case TA_API_Context_Property.TA_API_Authenticated:
                    ta_Prop = (TA_Property)Convert.ToInt64(ta_String);
                    break;

                case TA_API_Context_Property.TA_API_ParentWindowHandle:
                    ta_Prop = (TA_Property)Convert.ToUInt64(ta_String);
					break;

                default:
                    ta_Prop = (TA_Property)ta_String;
					break;
			}
            
			ta_Prop.m_TA_PropName = Enum.GetName(prop.GetType(), prop);
			this.op_Assign(ta_Prop);
		}

		/// <summary>
		/// Overwrites every field of this instance with the source's and returns this. The source
		/// must have a non-null m_TA_PropData, or Clone throws NullReferenceException.
		/// </summary>
		public TA_Property op_Assign(TA_Property ta_Property)
		{
            this.m_TA_PropName = ta_Property.m_TA_PropName;
            this.m_TA_PropSize = ta_Property.m_TA_PropSize;
            this.m_TA_BufLen = ta_Property.m_TA_BufLen;
            // Cloning gives this instance its own buffer, so later writes to either array do not
            // show in the other.
            this.m_TA_PropData = (byte[])ta_Property.m_TA_PropData.Clone();

			return this;
		}

		/// <summary>
		/// Drops any earlier data and allocates a zero-filled buffer; both size fields are set to
		/// the same count, and that count is what the String conversion checks for emptiness.
		/// </summary>
		public void SetSize(int length)
		{
			this.m_TA_PropData = new byte[length];
			this.m_TA_BufLen = (UInt32)length;
			this.m_TA_PropSize = (UInt32)length;
		}

		/// <summary>
		/// Encodes the text as UTF-8 without a terminator and leaves m_TA_PropName null, so
		/// converting it back uses the plain-text branch; e.g. "é" becomes 2 bytes and size 2. A
		/// null string throws in GetBytes.
		/// </summary>
		public static implicit operator TA_Property(String ta_String)
		{
			TA_Property ta_Prop = new TA_Property();
		
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			Byte[] bytes = encoding.GetBytes(ta_String);

			int j = 0;
			ta_Prop.SetSize(bytes.Length);
			// Copies the encoded bytes into the buffer that SetSize allocated with exactly
			// bytes.Length entries.
			foreach(Byte data in bytes)
			{
				ta_Prop.m_TA_PropData[j++] = data;
			}

			return ta_Prop;
		}

		/// <summary>
		/// Turns a property back into text by its recorded name. A null instance, a null buffer or
		/// a zero m_TA_BufLen gives an empty string; otherwise the name picks an enum name, a
		/// number, Base64 or UTF-8 text.
		/// </summary>
		public static implicit operator String (TA_Property ta_Property)
		{
            String result = null;

			if(object.ReferenceEquals(ta_Property, null))
            {
                result = String.Empty;
            }
            else if(ta_Property.m_TA_PropData == null)
            {
                result = String.Empty;
            }
			else if(ta_Property.m_TA_BufLen == 0)
			{
				result = String.Empty;
			}
			else
			{
                String name = ta_Property.m_TA_PropName;
                // These three names are tested before the numeric lists below, so they come back
                // as enum member names, not numbers; Enum.GetName returns null when the value
                // matches no member.
                if(name == "TA_API_Version")
                {
                    TA_API_Version_Number version = (TA_API_Version_Number)ta_Property;
                    result = Enum.GetName(version.GetType(), version);
                }
                else if(name == "TA_Card_Prop_Kind")
                {
                    TA_Card_Kind kind = (TA_Card_Kind)(int)ta_Property;
                    result = Enum.GetName(kind.GetType(), kind);
                }
                else if(name == "TA_API_LastError")
                {
                    TA_ErrorKinds eData = (TA_ErrorKinds)ta_Property; 
                    result = Enum.GetName(eData.GetType(), eData);
                }
				else if((name == "TA_API_HasSensor") ||
                        (name == "TA_API_Keep_Dialogs_OOP") ||
                        (name == "TA_API_ShortcutCascadeDelete") ||
                        (name == "TA_API_PbaEnabled") ||
                        (name == "TA_API_SsoEnabled") ||
                        (name == "TA_API_AllowWindowsPassword") ||
                        (name == "TA_Id_User_Enrolled") ||
						(name == "TA_Card_Verificaton_Bypassed") ||
                        (name == "TA_Card_Prop_IsDefault") ||
                        (name == "TA_Card_Macro_Activated") ||
                        (name == "TA_Card_VIP_Prompt_Allowed") ||
                        (name == "TA_Shortcut_Prop_Localize") ||
                        (name == "TA_Shortcut_Prop_Preloaded") ||
                        (name == "TA_Shortcut_Prop_Hidden"))
				{
					// Convert.ToString gives "True" or "False", which Convert.ToBoolean accepts
					// when the text is fed back into a constructor.
					Boolean retVal = ta_Property;
					result = Convert.ToString(retVal);
				}
                else if((name == "TA_Macro_Prop_Finger"))
                {
                    int retVal = ta_Property;
                    // The value is reduced to a byte before formatting. For example, 300 becomes
                    // "44" and 255 stays "255".
                    result = Convert.ToString(retVal % 256);
                }
                else if((name == "TA_Card_Prop_Bound"))
                {
                    // The card binding value is formatted as a plain byte, from "0" to "255".
                    Byte retVal = ta_Property;
                    result = Convert.ToString(retVal);
                }
				else if((name == "TA_Card_Prop_Kind") ||
						(name == "TA_Card_Prop_SyncId") ||
                        (name == "TA_Shortcut_Prop_Index"))
				{
					int retVal = ta_Property;
					result = Convert.ToString(retVal);
				}
                else if((name == "TA_API_Version") ||
                        (name == "TA_API_PbaType") ||
                        (name == "TA_API_OTP_Type") ||
                        (name == "TA_API_EventMask") ||
                        (name == "TA_API_UserEnrollmentCount") ||
                        (name == "TA_API_UserFingerMask") ||
                        (name == "TA_API_VerifyTimeoutSecs") ||
                        (name == "TA_API_BiometricAttemptLimit") ||
                        (name == "TA_API_PasswordAttemptLimit") ||
                        (name == "TA_API_SkinIndex") ||
                        (name == "TA_Id_Subscription") ||
                        (name == "TA_Card_UsageCounter") ||
                        (name == "TA_Card_Display_DontShow") ||
						(name == "TA_Shortcut_Prop_Ratio") ||
                        (name == "TA_Shortcut_Prop_Frequency"))
				{
					UInt32 retVal = ta_Property;
					result = Convert.ToString(retVal);
				}
                else if((name == "TA_API_Authenticated") ||
						(name == "TA_Id_Discovery_Allowed") ||
						(name == "TA_Id_VIP_Discovery_Allowed") ||
						(name == "TA_Card_Prop_Created") ||
						(name == "TA_Card_Prop_Modified") ||
						(name == "TA_Card_Prop_RefNum") ||
						(name == "TA_Card_Prompt_Allowed") ||
						(name == "TA_Shortcut_Prop_Created") ||
						(name == "TA_Shortcut_Prop_Modified")||
						(name == "TA_Macro_Prop_Created")||
						(name == "TA_Macro_Prop_Modified") ||
						(name == "TA_Macro_Prop_CardRefNum"))
				{
					// Shortcut Created and Modified match this Int64 list before reaching the
					// UInt64 list below, so this branch formats them.
					Int64 retVal = ta_Property;
					result = Convert.ToString(retVal);
				}
				else if((name == "TA_API_ParentWindowHandle") ||
						(name == "TA_Shortcut_Prop_Created") ||
						(name == "TA_Shortcut_Prop_Modified"))
				{
					UInt64 retVal = ta_Property;
					result = Convert.ToString(retVal);
				}
                else if((name == "TA_Id_Shared_Secret") ||
                        (name == "TA_Card_Prop_Credential") ||
                        (name == "TA_Card_Prop_Image_ico") ||
                        (name == "TA_Card_Prop_Image_png") ||
                        (name == "TA_Card_Prop_Image_jpg") ||
                        (name == "TA_App_Image_ico") ||
                        (name == "TA_App_Image_png") ||
                        (name == "TA_App_Image_jpg"))
				{
                    // The whole buffer is encoded, trailing zeros included; m_TA_PropSize is not
                    // consulted.
                    result = Convert.ToBase64String(ta_Property.m_TA_PropData);
                }
				else
				{
					// The decoded length counts the bytes before the first zero byte.
					UInt32 strLen = 0;
					System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
					Byte[] bytes = ta_Property.m_TA_PropData;

					// The scan covers the whole array, not m_TA_BufLen bytes, so only a zero byte
					// or the array end stops it.
					foreach(Byte data in bytes)
					{
						if(data == 0)
						{
							// The text ends at the first zero byte, whatever follows it. For
							// example, "abc", a zero and "xy" decode as "abc".
							break;
						}
						strLen++;
					}

					// UTF8Encoding built this way does not throw on malformed bytes; invalid
					// sequences decode as replacement characters.
					result = encoding.GetString(ta_Property.m_TA_PropData, 0, (int)strLen);
				}
			}

			return result;
		}

		/// <summary>
		/// Raw value bytes; numbers, flags and text all end up here.
		/// </summary>
		public byte[] m_TA_PropData;
		/// <summary>
		/// SetSize sets this to the buffer length.
		/// </summary>
		public UInt32 m_TA_PropSize;
		/// <summary>
		/// A value of zero makes the String conversion return an empty string.
		/// </summary>
		public UInt32 m_TA_BufLen;
        /// <summary>
        /// Enum member name that decides how the String conversion decodes the bytes; it is null
        /// for values built straight from a String.
        /// </summary>
        public String m_TA_PropName;

	}

	/// <summary>
	/// Holds a 32-bit handle value shared by the card, app, macro, shortcut, identity and context
	/// wrappers below.
	/// </summary>
	public class TA_Handle
	{
		/// <summary>
		/// The ref argument is only read; its value is copied, so later changes to the caller's
		/// variable do not reach this instance.
		/// </summary>
		public TA_Handle(ref UInt32 ta_Handle)
		{
			m_TA_Handle = ta_Handle;
		}
		
		/// <summary>
		/// A null wrapper converts to 0 instead of throwing.
		/// </summary>
		public static implicit operator UInt32(TA_Handle handle)
		{
			UInt32 result = 0;
			if(handle != null)
			{
				result = handle.m_TA_Handle;
			}

			return result;
		}

		/// <summary>
		/// Read-only access to the same value the implicit conversion returns.
		/// </summary>
		public UInt32 RawHandle
		{
			get
			{
				 return m_TA_Handle;
			}
		}
		protected UInt32 m_TA_Handle;
	}

	public partial class TA_Card : TA_Handle, IDisposable
	{
		public TA_Card(ref UInt32 ta_Handle) : base(ref ta_Handle)
		{
		}
		
		/// <summary>
		/// Only a true argument releases the handle through TA_Card_Free; with false nothing is
		/// released.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.TA_Card_Free();
			}
		}

		/// <summary>
		/// Calls TA_Card_Free through Dispose(true), then tells the garbage collector not to
		/// finalize this object.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public partial class TA_App : TA_Handle, IDisposable
	{
		public TA_App(ref UInt32 ta_Handle) : base(ref ta_Handle)
		{
		}

		/// <summary>
		/// Releases through TA_App_Free when disposing is true; otherwise does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.TA_App_Free();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public partial class TA_Macro : TA_Handle, IDisposable
	{
		public TA_Macro(ref UInt32 ta_Handle) : base(ref ta_Handle)
		{
		}

		/// <summary>
		/// Releases through TA_Macro_Free when disposing is true; otherwise does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.TA_Macro_Free();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public partial class TA_Shortcut : TA_Handle, IDisposable
	{
        public TA_Shortcut(ref UInt32 ta_Handle) : base(ref ta_Handle)
		{
		}

		/// <summary>
		/// Releases through TA_Shortcut_Free when disposing is true; otherwise does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.TA_Shortcut_Free();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

    public partial class TA_Identity : TA_Handle, IDisposable
	{
        /// <summary>
        /// Copies the other identity's handle value, so both instances then hold the same number
        /// and each one's Dispose calls TA_Identity_Free on it. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public TA_Identity(TA_Identity ta_Identity) : base(ref ta_Identity.m_TA_Handle)
		{
		}

        public TA_Identity(ref UInt32 ta_Handle) : base(ref ta_Handle)
		{
		}

		/// <summary>
		/// Releases through TA_Identity_Free when disposing is true; otherwise does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
                this.TA_Identity_Free();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public partial class TA_Context : TA_Handle, IDisposable
	{
		/// <summary>
		/// Shares the handle value of an existing context; disposing either instance calls TA_Free
		/// for that value.
		/// </summary>
		public TA_Context(TA_Context ta_Context) : base(ref ta_Context.m_TA_Handle)
		{
		}
		
		public TA_Context(ref UInt32 ta_Handle) : base(ref ta_Handle)
		{
		}

		/// <summary>
		/// Releases the context handle through TA_Free; Dispose(true) is the only caller shown.
		/// </summary>
		private void FreeContext()
		{
			this.TA_Free();
		}

    	/// <summary>
    	/// Unlike the other wrappers, release goes through FreeContext rather than calling the free
    	/// method directly.
    	/// </summary>
    	protected virtual void Dispose(bool disposing)
    	{
			if(disposing)
			{
			    this.FreeContext();
			}
    	}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class TA_TrueAPI
	{
		/// <summary>
		/// Public static and not readonly, so any assignment changes the value seen by every caller
		/// in the process.
		/// </summary>
		public static TA_String _TA_CERTIFICATE_DEFAULT = "";
	}
}
