using System;
using System.Runtime.InteropServices;

namespace Dalronia.Interop.Controls
{
	/// <summary>
	/// The shell's file information record (SHFILEINFO): icon handle and index, attributes,
	/// display name and type name.
	/// </summary>
	internal struct NativeFileInfo
	{
		public IntPtr IconHandle;
		public int IconIndex;
		public uint Attributes;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
		public string DisplayName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
		public string TypeName;
	}
}
