/*
 * Copies the file at the given path to a new temporary file and clears that copy's read-only flag.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Toolkit.Core.Files
{
    public class TempFileCopy
    {
        public FileInfo File;

        public TempFileCopy(string path)
        {
            FileInfo tempFile = new FileInfo(path);

            // Path.GetTempFileName creates an empty file, so overwrite must be true for the copy
            // to succeed.
            File = tempFile.CopyTo(Path.GetTempFileName(), true);

            File.IsReadOnly = false;
        }
    }
}
