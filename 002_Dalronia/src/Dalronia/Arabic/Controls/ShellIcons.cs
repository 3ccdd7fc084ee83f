using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalronia.Arabic.Controls
{
	/// <summary>
	/// Retrieves shell icons and type names of files.
	/// </summary>
	static class ShellIcons
	{
		private const int SHGFI_ICON = 0x100;
		private const int SHGFI_SMALLICON = 0x1;
		private const int SHGFI_LARGEICON = 0x0;
		private const int SHGFI_TYPENAME = 0x400;

		[DllImport( "Shell32.dll", EntryPoint = "SHGetFileInfo" )]
		private static extern IntPtr SHGetFileInfo( string pszPath, uint dwFileAttributes, ref NativeItemData psfi, uint cbFileInfo, uint uFlags );

		[DllImport( "User32.dll", EntryPoint = "DestroyIcon" )]
		[return: MarshalAs( UnmanagedType.Bool )]
		private static extern bool DestroyIcon( IntPtr hIcon );

		/// <summary>
		/// Retrieves the icon or the type name of the specified file.
		/// </summary>
		/// <param name="path">File path.</param>
		/// <param name="type">Kind of information to retrieve.</param>
		/// <returns>Icon or type name.</returns>
		public static object GetFileIcon( string path, ShellIconType type )
		{
			// A path that does not exist gets the warning icon before the shell is queried.
			if( !File.Exists( path ) )
				return SystemIcons.Warning;
			NativeItemData info = default( NativeItemData );
			// When type is TypeName or LargeIcon, the flags are SHGFI_ICON | SHGFI_TYPENAME, so
			// SHGFI_LARGEICON (0) is implied.
			SHGetFileInfo( path, 0u, ref info, (uint) Marshal.SizeOf( info ), (uint) ( SHGFI_ICON | ( type == ShellIconType.SmallIcon ? SHGFI_SMALLICON : SHGFI_TYPENAME ) ) );
			object result;
			switch( type )
			{
				case ShellIconType.SmallIcon:
				case ShellIconType.LargeIcon:
					try
					{
						// If FromHandle throws, the generic application icon is returned instead.
						using( Icon shellIcon = Icon.FromHandle( info.Handle ) )
							result = (Icon) shellIcon.Clone();
					}
					catch
					{
						result = SystemIcons.Application;
					}
					finally
					{
						if( info.Handle != IntPtr.Zero )
							DestroyIcon( info.Handle );
					}
					break;
				case ShellIconType.TypeName:
					if( info.Handle != IntPtr.Zero )
						DestroyIcon( info.Handle );
					return info.ShortName;
				default:
					return SystemIcons.Warning;
			}
			return result;
		}

		/// <summary>
		/// Kind of shell information.
		/// </summary>
		public enum ShellIconType
		{
			SmallIcon = 0,
			LargeIcon = 1,
			TypeName = 2,
		}
	}
}
