/*
 * Scope, overwrite and message-kind enums. The Description texts on OverwriteMode can be read
 * through reflection or TypeDescriptor for display.
 */
using System.ComponentModel;

namespace Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement
{
	/// <summary>
	/// UserConfig is 0, so an unset scope means the user config.
	/// </summary>
	internal enum ConfigScope
	{
		UserConfig = 0,
		ApplicationConfig = 1
	}

	public enum OverwriteMode
	{
		[Description("Overwrite without prompt")]
		OverwriteWithoutPrompt = 0,
		[Description("Overwrite with prompt")]
		OverwriteWithPrompt = 1,
		[Description("Backup old file (add .bak extension)")]
		BackupOldFile = 2,
		[Description("Backup and date old file (add .[date].bak extension)")]
		BackupAndDateOldFile = 3
	}
}

namespace Dalronia.Xml2PDF.Workstation.Utils.Messages
{
	internal enum MessageKind
	{
		Information = 0,
		Error = 1
	}
}
