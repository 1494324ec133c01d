/*
 * Binds the native msaAuth calls and wraps each one so that a negative result becomes a
 * TA_Exception. Every object is a UInt32 handle held in m_TA_Handle. The context from
 * TA_Initialize gives the identity, and the identity gives cards, macros and shortcuts, by index
 * or by creating them; each of these classes has its own Free call. A property read takes two
 * native calls through ReadProperty, the first for the size and the second to fill a buffer of
 * that size, while a write passes the TA_Property's buffer and size in one call.
 */
using System;
using System.Runtime.InteropServices;

namespace TrueAPIAdapter
{
	/// <summary>
	/// The native credential API (msaAuth.dll on Windows, libmsaAuth.so elsewhere).
	/// </summary>
	internal static class TA_Native
	{
		/// <summary>
		/// Shared by every DllImport in this file; the runtime adds the platform's prefix and
		/// extension when it loads the library.
		/// </summary>
		public const String Library = "msaAuth";

		/// <summary>
		/// One native GetProperty call with its handle and property already bound: a null data asks
		/// only for the size, which is written to size, and the return is the native result code.
		/// </summary>
		public delegate Int16 PropertyRead(byte[] data, ref UInt32 size);

		/// <summary>
		/// Asks the native side for the property's size, then reads its bytes.
		/// </summary>
		public static TA_Property ReadProperty(String name, PropertyRead read)
		{
			UInt32 size = 0;
			// The size query; a negative result throws here, before any buffer is made.
			Check(read(null, ref size));
			TA_Property value = new TA_Property();
			// The buffer takes exactly the length the first call reported.
			value.SetSize((int)size);
			// The second call fills that buffer; any size it writes back is not read again, so the
			// buffer keeps the length from the first call.
			Check(read(value.m_TA_PropData, ref size));
			value.m_TA_PropName = name;
			return value;
		}

		/// <summary>
		/// Turns a negative native result into a TA_Exception.
		/// </summary>
		public static Int16 Check(Int16 result)
		{
			// Zero and positive results both count as success and come back unchanged, so a call
			// that returns a positive value passes.
			if (result < 0)
			{
				throw new TA_Exception(result);
			}
			return result;
		}
	}

	public partial class TA_Card
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Card_Free")]
		private static extern Int16 Native_TA_Card_Free(UInt32 card);

		/// <summary>
		/// Releases the native card; m_TA_Handle keeps its value after the call.
		/// </summary>
		public void TA_Card_Free() { TA_Native.Check(Native_TA_Card_Free(m_TA_Handle)); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Card_GetProperty")]
		private static extern Int16 Native_TA_Card_GetProperty(UInt32 card, TA_Card_Property prop, byte[] data, ref UInt32 size);

		/// <summary>
		/// Asked first with no buffer for the size, then read into a buffer of that size. An unset
		/// property reads with size 0, as the empty value. The same holds for every GetProperty.
		/// </summary>
		public TA_Property TA_Card_GetProperty(TA_Card_Property prop)
		{
			// The lambda captures the card's handle and prop, so both of ReadProperty's calls go
			// to the same property; the value is named by prop.ToString(), e.g. TA_Card_Prop_URL.
			return TA_Native.ReadProperty(prop.ToString(), (byte[] data, ref UInt32 size) => Native_TA_Card_GetProperty(m_TA_Handle, prop, data, ref size));
		}

		[DllImport(TA_Native.Library, EntryPoint = "TA_Card_SetProperty")]
		private static extern Int16 Native_TA_Card_SetProperty(UInt32 card, TA_Card_Property prop, byte[] data, UInt32 size);

		/// <summary>
		/// The buffer and size of value go to the native side as they are; a null value throws
		/// NullReferenceException before any native call.
		/// </summary>
		public void TA_Card_SetProperty(TA_Card_Property prop, TA_Property value) { TA_Native.Check(Native_TA_Card_SetProperty(m_TA_Handle, prop, value.m_TA_PropData, value.m_TA_PropSize)); }
	}

	public partial class TA_App
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_App_Free")]
		private static extern Int16 Native_TA_App_Free(UInt32 app);

		public void TA_App_Free() { TA_Native.Check(Native_TA_App_Free(m_TA_Handle)); }
	}

	public partial class TA_Macro
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Macro_Free")]
		private static extern Int16 Native_TA_Macro_Free(UInt32 macro);

		public void TA_Macro_Free() { TA_Native.Check(Native_TA_Macro_Free(m_TA_Handle)); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Macro_GetProperty")]
		private static extern Int16 Native_TA_Macro_GetProperty(UInt32 macro, TA_Macro_Property prop, byte[] data, ref UInt32 size);

		public TA_Property TA_Macro_GetProperty(TA_Macro_Property prop)
		{
			// Same size-then-data read as TA_Card_GetProperty, against the macro's handle.
			return TA_Native.ReadProperty(prop.ToString(), (byte[] data, ref UInt32 size) => Native_TA_Macro_GetProperty(m_TA_Handle, prop, data, ref size));
		}

		[DllImport(TA_Native.Library, EntryPoint = "TA_Macro_SetProperty")]
		private static extern Int16 Native_TA_Macro_SetProperty(UInt32 macro, TA_Macro_Property prop, byte[] data, UInt32 size);

		public void TA_Macro_SetProperty(TA_Macro_Property prop, TA_Property value) { TA_Native.Check(Native_TA_Macro_SetProperty(m_TA_Handle, prop, value.m_TA_PropData, value.m_TA_PropSize)); }
	}

	public partial class TA_Shortcut
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Shortcut_Free")]
		private static extern Int16 Native_TA_Shortcut_Free(UInt32 shortcut);

		public void TA_Shortcut_Free() { TA_Native.Check(Native_TA_Shortcut_Free(m_TA_Handle)); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Shortcut_GetProperty")]
		private static extern Int16 Native_TA_Shortcut_GetProperty(UInt32 shortcut, TA_Shortcut_Property prop, byte[] data, ref UInt32 size);

		public TA_Property TA_Shortcut_GetProperty(TA_Shortcut_Property prop)
		{
			return TA_Native.ReadProperty(prop.ToString(), (byte[] data, ref UInt32 size) => Native_TA_Shortcut_GetProperty(m_TA_Handle, prop, data, ref size));
		}

		[DllImport(TA_Native.Library, EntryPoint = "TA_Shortcut_SetProperty")]
		private static extern Int16 Native_TA_Shortcut_SetProperty(UInt32 shortcut, TA_Shortcut_Property prop, byte[] data, UInt32 size);

		public void TA_Shortcut_SetProperty(TA_Shortcut_Property prop, TA_Property value) { TA_Native.Check(Native_TA_Shortcut_SetProperty(m_TA_Handle, prop, value.m_TA_PropData, value.m_TA_PropSize)); }
	}

	public partial class TA_Identity
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_Free")]
		private static extern Int16 Native_TA_Identity_Free(UInt32 identity);

		public void TA_Identity_Free() { TA_Native.Check(Native_TA_Identity_Free(m_TA_Handle)); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetProperty")]
		private static extern Int16 Native_TA_Identity_GetProperty(UInt32 identity, TA_Identity_Property prop, byte[] data, ref UInt32 size);

		public TA_Property TA_Identity_GetProperty(TA_Identity_Property prop)
		{
			return TA_Native.ReadProperty(prop.ToString(), (byte[] data, ref UInt32 size) => Native_TA_Identity_GetProperty(m_TA_Handle, prop, data, ref size));
		}

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_SetProperty")]
		private static extern Int16 Native_TA_Identity_SetProperty(UInt32 identity, TA_Identity_Property prop, byte[] data, UInt32 size);

		public void TA_Identity_SetProperty(TA_Identity_Property prop, TA_Property value) { TA_Native.Check(Native_TA_Identity_SetProperty(m_TA_Handle, prop, value.m_TA_PropData, value.m_TA_PropSize)); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetShortcutCount")]
		private static extern Int16 Native_TA_Identity_GetShortcutCount(UInt32 identity, out Int32 count);

		/// <summary>
		/// Check runs before count is returned, so a failed call throws instead of returning
		/// whatever the native side left in count.
		/// </summary>
		public Int32 TA_Identity_GetShortcutCount() { Int32 count; TA_Native.Check(Native_TA_Identity_GetShortcutCount(m_TA_Handle, out count)); return count; }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetShortcut")]
		private static extern Int16 Native_TA_Identity_GetShortcut(UInt32 identity, Int32 index, out UInt32 shortcut);

		/// <summary>
		/// Each call wraps the returned handle in a new TA_Shortcut, even for an index asked for
		/// before, so two calls give two wrappers.
		/// </summary>
		public TA_Shortcut TA_Identity_GetShortcut(Int32 index) { UInt32 handle; TA_Native.Check(Native_TA_Identity_GetShortcut(m_TA_Handle, index, out handle)); return new TA_Shortcut(ref handle); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_CreateShortcut")]
		private static extern Int16 Native_TA_Identity_CreateShortcut(UInt32 identity, out UInt32 shortcut);

		/// <summary>
		/// The shortcut is created on the native side first; if Check throws, no wrapper is made
		/// for it.
		/// </summary>
		public TA_Shortcut TA_Identity_CreateShortcut() { UInt32 handle; TA_Native.Check(Native_TA_Identity_CreateShortcut(m_TA_Handle, out handle)); return new TA_Shortcut(ref handle); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetCardCount")]
		private static extern Int16 Native_TA_Identity_GetCardCount(UInt32 identity, out Int32 count);

		public Int32 TA_Identity_GetCardCount() { Int32 count; TA_Native.Check(Native_TA_Identity_GetCardCount(m_TA_Handle, out count)); return count; }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetCard")]
		private static extern Int16 Native_TA_Identity_GetCard(UInt32 identity, Int32 index, out UInt32 card);

		/// <summary>
		/// Same count-then-index pattern as the shortcuts, with a new TA_Card wrapper for each
		/// call.
		/// </summary>
		public TA_Card TA_Identity_GetCard(Int32 index) { UInt32 handle; TA_Native.Check(Native_TA_Identity_GetCard(m_TA_Handle, index, out handle)); return new TA_Card(ref handle); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_CreateCard")]
		private static extern Int16 Native_TA_Identity_CreateCard(UInt32 identity, out UInt32 card);

		public TA_Card TA_Identity_CreateCard() { UInt32 handle; TA_Native.Check(Native_TA_Identity_CreateCard(m_TA_Handle, out handle)); return new TA_Card(ref handle); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetMacroCount")]
		private static extern Int16 Native_TA_Identity_GetMacroCount(UInt32 identity, out Int32 count);

		public Int32 TA_Identity_GetMacroCount() { Int32 count; TA_Native.Check(Native_TA_Identity_GetMacroCount(m_TA_Handle, out count)); return count; }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_GetMacro")]
		private static extern Int16 Native_TA_Identity_GetMacro(UInt32 identity, Int32 index, out UInt32 macro);

		public TA_Macro TA_Identity_GetMacro(Int32 index) { UInt32 handle; TA_Native.Check(Native_TA_Identity_GetMacro(m_TA_Handle, index, out handle)); return new TA_Macro(ref handle); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_CreateMacro")]
		private static extern Int16 Native_TA_Identity_CreateMacro(UInt32 identity, out UInt32 macro);

		public TA_Macro TA_Identity_CreateMacro() { UInt32 handle; TA_Native.Check(Native_TA_Identity_CreateMacro(m_TA_Handle, out handle)); return new TA_Macro(ref handle); }

		/// <summary>
		/// The macro goes by its UInt32 handle; TA_Identity_DeleteMacro passes the TA_Macro object
		/// itself, so it reaches this call through TA_Macro's conversion to UInt32.
		/// </summary>
		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_DeleteMacro")]
		private static extern Int16 Native_TA_Identity_DeleteMacro(UInt32 identity, UInt32 macro);

		/// <summary>
		/// Deletes the macro from the identity; the handle is still released by its Dispose.
		/// </summary>
		public void TA_Identity_DeleteMacro(TA_Macro macro) { TA_Native.Check(Native_TA_Identity_DeleteMacro(m_TA_Handle, macro)); }
	}

	public partial class TA_Context
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Free")]
		private static extern Int16 Native_TA_Free(UInt32 context);

		/// <summary>
		/// Frees the context handle; the identity, cards, macros and shortcuts obtained through it
		/// each have their own Free call.
		/// </summary>
		public void TA_Free() { TA_Native.Check(Native_TA_Free(m_TA_Handle)); }

		/// <summary>
		/// The certificate is marshalled as a null-terminated UTF-8 string; TA_Initialize hands
		/// over its TA_String through the implicit conversion to String, so a null TA_String
		/// reaches native code as a null pointer.
		/// </summary>
		[DllImport(TA_Native.Library, EntryPoint = "TA_Initialize")]
		private static extern Int16 Native_TA_Initialize([MarshalAs(UnmanagedType.LPUTF8Str)] String certificate, out UInt32 context);

		/// <summary>
		/// Starts the native API with the caller's certificate and gives its context.
		/// </summary>
		public static TA_Context TA_Initialize(TA_String certificate) { UInt32 handle; TA_Native.Check(Native_TA_Initialize(certificate, out handle)); return new TA_Context(ref handle); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_GetProperty")]
		private static extern Int16 Native_TA_GetProperty(UInt32 context, TA_API_Context_Property prop, byte[] data, ref UInt32 size);

		public TA_Property TA_GetProperty(TA_API_Context_Property prop)
		{
			// Reads a session-wide value; a TA_API_Version read converts to TA_API_Version_Number
			// through TA_Property's implicit operator, e.g. 0x00020000 as TA_API_Version_2_0.
			return TA_Native.ReadProperty(prop.ToString(), (byte[] data, ref UInt32 size) => Native_TA_GetProperty(m_TA_Handle, prop, data, ref size));
		}

		[DllImport(TA_Native.Library, EntryPoint = "TA_SetProperty")]
		private static extern Int16 Native_TA_SetProperty(UInt32 context, TA_API_Context_Property prop, byte[] data, UInt32 size);

		/// <summary>
		/// For example, TA_SetProperty(TA_API_Context_Property.TA_API_VerifyTimeoutSecs, 30) turns
		/// 30 into a four-byte TA_Property through the Int32 conversion and passes that buffer and
		/// its size.
		/// </summary>
		public void TA_SetProperty(TA_API_Context_Property prop, TA_Property value) { TA_Native.Check(Native_TA_SetProperty(m_TA_Handle, prop, value.m_TA_PropData, value.m_TA_PropSize)); }

		[DllImport(TA_Native.Library, EntryPoint = "TA_GetIdentity")]
		private static extern Int16 Native_TA_GetIdentity(UInt32 context, out UInt32 identity);

		/// <summary>
		/// The identity of the user signed in to this session.
		/// </summary>
		public TA_Identity TA_GetIdentity() { UInt32 handle; TA_Native.Check(Native_TA_GetIdentity(m_TA_Handle, out handle)); return new TA_Identity(ref handle); }

		/// <summary>
		/// Takes only the context handle; the call is synchronous, so the calling thread waits
		/// until the user has verified, refused or cancelled.
		/// </summary>
		[DllImport(TA_Native.Library, EntryPoint = "TA_Authenticate")]
		private static extern Int16 Native_TA_Authenticate(UInt32 context);

		/// <summary>
		/// Asks the user to verify (finger or password). A refusal or a cancel comes back as an error.
		/// </summary>
		public void TA_Authenticate() { TA_Native.Check(Native_TA_Authenticate(m_TA_Handle)); }
	}
}
