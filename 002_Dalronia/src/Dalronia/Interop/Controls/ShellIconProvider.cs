/*
 * Asks the Windows shell for an existing file's icon or type name through SHGetFileInfo. The
 * result is an Icon for Large and Small, the type-name string for Open, and SystemIcons.Warning
 * for a missing file, so callers must test its runtime type.
 */
namespace Dalronia.Interop.Controls
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    
    public static class ShellIconProvider
    {
        private const int IconFlag = 256;
        private const int SmallIconFlag = 1;
        private const int LargeIconFlag = 0;
        private const int TypeNameFlag = 1024;
        
        [DllImport("Shell32.dll")]
        static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref NativeFileInfo fileInfo, uint fileInfoSize, uint flags);

        [DllImport("User32.dll")]
        static extern bool DestroyIcon(IntPtr icon);

        public enum IconSize: int
        {
            Large = 0,
            Small = 1,
            Open = 2
        }

        public static object GetFileIcon(string path, ShellIconProvider.IconSize iconSize)
        {
            object result;
            if (!System.IO.File.Exists(path))
            {
                return SystemIcons.Warning;
            }
            else
            {
                var info = new NativeFileInfo();
                // The flags add one extra bit to IconFlag: Large gives 256, Small 257 and Open
                // 1280, which also requests the type name, so an icon handle is requested in every
                // case.
                SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info),
                    (uint)(IconFlag | (iconSize == ShellIconProvider.IconSize.Large ? LargeIconFlag
                        : iconSize == ShellIconProvider.IconSize.Small ? SmallIconFlag : TypeNameFlag)));

                switch(iconSize)
                {
                    case ShellIconProvider.IconSize.Large:
                    case ShellIconProvider.IconSize.Small:
                        try
                        {
                            // Icon.FromHandle does not take ownership of the handle, so a clone is
                            // kept before the finally block releases the handle with DestroyIcon.
                            using (Icon icon = Icon.FromHandle(info.IconHandle))
                                result = (Icon)icon.Clone();
                        }
                        catch
                        {
                            // Any failure while building the icon falls back to
                            // SystemIcons.Application.
                            result = SystemIcons.Application;
                        }
                        finally
                        {
                            if (info.IconHandle != IntPtr.Zero)
                                DestroyIcon(info.IconHandle);
                        }
                        break;

                    case ShellIconProvider.IconSize.Open:
                        // The icon fetched alongside the type name is not used, so its handle is
                        // released before returning.
                        if (info.IconHandle != IntPtr.Zero)
                            DestroyIcon(info.IconHandle);
                        return info.TypeName;

                    // Reached only for values cast to IconSize outside its three members.
                    default:
                        return SystemIcons.Warning;
                }

                return result;
            }
        }

    }
}
