/*
 * Copies a file to a fresh temporary path and clears the copy's read-only flag.
 */
using System;
using System.IO;

namespace App.Files.Temporary
{
	internal class TempFileCopy
	{
		public FileInfo File = null;

		public TempFileCopy(string sourcePath)
		{
			FileInfo source = new FileInfo(sourcePath);
			File = source.CopyTo(Path.GetTempFileName(), true);
			File.IsReadOnly = false;
		}
	}
}
