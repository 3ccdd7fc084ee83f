/*
 * Opens and writes the files behind a document's external resources, resolving each resource path
 * against the folder of the document file. One shared instance serves every document, because the
 * class holds no state and its constructor is private.
 */
#pragma warning disable 1591

namespace Dalronia.Pdf
{
	using System;
	using System.IO;

	using Dalronia.Core;

	/// <summary>
	/// Provides file-based stream provider for Document.
	/// </summary>
	internal class FileResourceLoader : IStreamCodec
	{
		public static readonly FileResourceLoader Instance = new FileResourceLoader();

		/// <summary>
		/// Opens the file of the specified external resource for reading.
		/// </summary>
		public Stream OpenStream(Document doc, ExternalResource sd)
		{
			// Gets the directory where the specified PDF file is located.
			string dir = Path.GetDirectoryName(doc.Path);
			// Path as given
			string path = sd.Path;
			// The path is tried as given first, so an absolute path or one relative to the working
			// directory takes priority over the document folder.
			if (File.Exists(path))
				return File.OpenRead(path);
			// Relative path
			path = dir + Path.DirectorySeparatorChar + sd.Path;
			// Falls back to the document folder. If neither file exists, the caller gets the empty
			// Stream.Null instead of an exception.
			if (File.Exists(path))
				return File.OpenRead(path);
			// NOT FOUND
			return Stream.Null;
		}

		/// <summary>
		/// Writes the data of the specified external resource to a file
		/// beside the document.
		/// </summary>
		public void WriteStream(Document doc, ExternalResource sd, Stream data)
		{
			// Gets the directory where the specified PDF file is located.
			string dir = Path.GetDirectoryName(doc.Path);
			// Creates the file with relative path
			string baseDir = Path.GetFullPath(dir + Path.DirectorySeparatorChar);
			string s = Path.GetFullPath(dir + Path.DirectorySeparatorChar + sd.Path);
			// Both paths are normalized by GetFullPath, so a resource path such as ..\x that
			// climbs out of the document folder no longer starts with baseDir and is refused.
			if (!s.StartsWith(baseDir, StringComparison.Ordinal))
				throw new IOException("Resource path is outside the document folder.");
			Stream output = File.Open(s, FileMode.Create,
				FileAccess.Write, FileShare.Read);
			byte[] databytes = new byte[4096];
			int readbytes = 0;
			// Copies in 4096-byte chunks until Read returns 0. FileMode.Create replaces an
			// existing file, and the input stream stays open for the caller.
			while ((readbytes = data.Read(databytes, 0, databytes.Length)) != 0)
			{
				output.Write(databytes, 0, readbytes);
			}
			output.Close();
		}

		private FileResourceLoader()
		{
		}
	}
}
