/*
 * Mirrors a native record for interop: two handles, a flag word, and two strings stored inline as
 * fixed character buffers of 260 and 80.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalronia.Arabic.Controls
{
	internal struct NativeItemData
	{
		public IntPtr Handle;
		public IntPtr ParentHandle;
		public uint Flags;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string FilePath;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string ShortName;
	}
}
