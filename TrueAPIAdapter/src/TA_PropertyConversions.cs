/*
 * Converts between TA_Property's byte buffer and plain values. Each write stores the value's own
 * bytes through FromBytes, so an Int32 takes four, a Boolean one and a TA_ErrorKinds two. Each
 * read pads the stored bytes to eight, reads them as one UInt64 and narrows that to the target
 * type. TA_String and TA_Exception carry text arguments and negative result codes to and from
 * TA_Native.
 */
using System;

namespace TrueAPIAdapter
{
	public partial class TA_Property
	{
		private static TA_Property FromBytes(byte[] bytes)
		{
			TA_Property ta_Prop = new TA_Property();
			// SetSize must leave m_TA_PropData at least bytes.Length long, or the CopyTo that
			// follows throws.
			ta_Prop.SetSize(bytes.Length);
			bytes.CopyTo(ta_Prop.m_TA_PropData, 0);
			return ta_Prop;
		}

		/// <summary>
		/// Reads the stored little-endian bytes, at most eight, so a value stored in fewer bytes
		/// than the type read (a Byte read as Int32) still reads.
		/// </summary>
		private UInt64 ToUInt64Bits()
		{
			byte[] bytes = new byte[8];
			// With no buffer, the value reads as all zeros: 0, false or TA_OK.
			if (m_TA_PropData != null)
			{
				// Bytes past the eighth are dropped, and a shorter value keeps zeros above it, so
				// a single stored 0xFF reads through Int32 as 255, not -1.
				Array.Copy(m_TA_PropData, bytes, Math.Min(m_TA_PropData.Length, 8));
			}
			return BitConverter.ToUInt64(bytes, 0);
		}

		public static implicit operator TA_Property(Byte value) { return FromBytes(new byte[] { value }); }
		public static implicit operator TA_Property(Boolean value) { return FromBytes(BitConverter.GetBytes(value)); }
		public static implicit operator TA_Property(Int32 value) { return FromBytes(BitConverter.GetBytes(value)); }
		public static implicit operator TA_Property(UInt32 value) { return FromBytes(BitConverter.GetBytes(value)); }
		public static implicit operator TA_Property(Int64 value) { return FromBytes(BitConverter.GetBytes(value)); }
		public static implicit operator TA_Property(UInt64 value) { return FromBytes(BitConverter.GetBytes(value)); }
		public static implicit operator TA_Property(TA_ErrorKinds value) { return FromBytes(BitConverter.GetBytes((Int16)value)); }
		public static implicit operator TA_Property(TA_API_Version_Number value) { return FromBytes(BitConverter.GetBytes((UInt32)value)); }

		public static implicit operator Byte(TA_Property ta_Property) { return (Byte)ta_Property.ToUInt64Bits(); }
		public static implicit operator Boolean(TA_Property ta_Property) { return ta_Property.ToUInt64Bits() != 0; }
		public static implicit operator Int32(TA_Property ta_Property) { return (Int32)ta_Property.ToUInt64Bits(); }
		public static implicit operator UInt32(TA_Property ta_Property) { return (UInt32)ta_Property.ToUInt64Bits(); }
		public static implicit operator Int64(TA_Property ta_Property) { return (Int64)ta_Property.ToUInt64Bits(); }
		public static implicit operator UInt64(TA_Property ta_Property) { return ta_Property.ToUInt64Bits(); }
		/// <summary>
		/// Narrowed through Int16, so a stored -5, bytes 0xFB 0xFF, reads as 0xFFFB, which Int16
		/// takes as -5, TA_Err_NotFound.
		/// </summary>
		public static implicit operator TA_ErrorKinds(TA_Property ta_Property) { return (TA_ErrorKinds)(Int16)ta_Property.ToUInt64Bits(); }
		public static implicit operator TA_API_Version_Number(TA_Property ta_Property) { return (TA_API_Version_Number)(UInt32)ta_Property.ToUInt64Bits(); }
	}

	/// <summary>
	/// A text argument of the native API.
	/// </summary>
	public class TA_String
	{
		public TA_String(String value)
		{
			m_TA_String = value;
		}

		public static implicit operator TA_String(String value) { return new TA_String(value); }
		/// <summary>
		/// A null TA_String converts to a null String instead of throwing.
		/// </summary>
		public static implicit operator String(TA_String ta_String) { return ta_String == null ? null : ta_String.m_TA_String; }

		private String m_TA_String;
	}

	/// <summary>
	/// A native API error code, with its TA_ErrorKinds name.
	/// </summary>
	public class TA_Exception : Exception
	{
		public TA_Exception(Int16 code)
			: base(String.Format("Native API error {0} ({1})", code, (TA_ErrorKinds)code))
		{
			m_Code = code;
		}

		public Int16 Code { get { return m_Code; } }
		public TA_ErrorKinds Kind { get { return (TA_ErrorKinds)m_Code; } }

		private Int16 m_Code;
	}
}
