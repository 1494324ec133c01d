using System;
using System.Runtime.InteropServices;

namespace TrueAPIAdapter
{
	/// <summary>
	/// The native credential API (msaAuth.dll on Windows, libmsaAuth.so elsewhere).
	/// </summary>
	internal static class TA_Native
	{
		public const String Library = "msaAuth";

		/// <summary>
		/// Turns a negative native result into a TA_Exception.
		/// </summary>
		public static Int16 Check(Int16 result)
		{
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

		public void TA_Card_Free() { TA_Native.Check(Native_TA_Card_Free(m_TA_Handle)); }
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
	}

	public partial class TA_Shortcut
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Shortcut_Free")]
		private static extern Int16 Native_TA_Shortcut_Free(UInt32 shortcut);

		public void TA_Shortcut_Free() { TA_Native.Check(Native_TA_Shortcut_Free(m_TA_Handle)); }
	}

	public partial class TA_Identity
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Identity_Free")]
		private static extern Int16 Native_TA_Identity_Free(UInt32 identity);

		public void TA_Identity_Free() { TA_Native.Check(Native_TA_Identity_Free(m_TA_Handle)); }
	}

	public partial class TA_Context
	{
		[DllImport(TA_Native.Library, EntryPoint = "TA_Free")]
		private static extern Int16 Native_TA_Free(UInt32 context);

		public void TA_Free() { TA_Native.Check(Native_TA_Free(m_TA_Handle)); }
	}
}
