/*
 * Unpacks gzip-compressed WMF or EMF input (".wmz", ".emz", "image/wmz", "image/emz") and passes
 * it on. Process decompresses the source into memory and maps the content type and extension to
 * their uncompressed forms. It wraps the bytes in a new DataSource with "+z" appended to the id
 * and hands it to context.Factory.Resources.Append for further processing. On any exception it
 * disposes what it created and returns null.
 */
using FormatterScope = Dalronia.BoundingBox;
using System;
using Dalronia.IO;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Configuration;
using System.IO;

namespace Dalronia.Publisher.Paging
{
	internal class ZImageProcessor : IDataStep, INamed
	{
		public string Name
		{
			get { return "ZImage"; }
		}

		public bool CanExport
		{
			get { return false; }
		}

		public string[] Extensions
		{
			get { return _extensions; }
		}

		public string[] MimeTypes
		{
			get { return _mimeTypes; }
		}

		static System.IO.Stream Decompress(System.IO.Stream s)
		{
			System.IO.Stream d = new MemoryStream();

			// leaveOpen is true, so disposing gz leaves the source stream s open for its owner.
			System.IO.Stream gz = new System.IO.Compression.GZipStream(s, System.IO.Compression.CompressionMode.Decompress, true);

			try
			{
				Utils.WriteTo(gz, d);
			}
			finally
			{
				if (gz != null)
					gz.Dispose();
			}
			// Rewind after copying; otherwise readers would start at the end and see no data.
			d.Position = 0;
			return d;
		}
		
		public Layout.PageBuilder Process(DataSource file, IProcessingContext context, Log log, FormatterScope matrix)
		{
			DataSource f = null;
			System.IO.Stream s = null;
			try
			{
				s = Decompress(file.GetStream());
				
			    string contentType = null;
			    string ext = null;

                // Matching ignores case, so "IMAGE/EMZ" becomes "image/emf"; an unlisted type
                // leaves contentType null.
                if (!string.IsNullOrEmpty(file.ContentType)) {
                    switch (file.ContentType.ToLower()) {
                        case "image/wmz":
                            contentType = "image/wmf";
                            break;
                        case "image/emz":
                            contentType = "image/emf";
                            break;
                    }
                }
                if (!string.IsNullOrEmpty(file.Extension))
                {
                    switch (file.Extension.ToLower())
                    {
                        case ".wmz":
                            ext = ".wmf";
                            break;
                        case ".emz":
                            ext = ".emf";
                            break;
                    }
                }

                f = DataSource.Create(s, file.Location, contentType, file.Parent, file.Id + "+z", true, file.Cache);
			    
                // The extension is only overwritten when the original was ".wmz" or ".emz".
                if (!string.IsNullOrEmpty(ext))
                    f.Extension = ext;

			    return context.Factory.Resources.Append(f, context, log, matrix);
			}
			catch
			{
				if (s != null)
					s.Dispose();
				if (f != null)
					f.Dispose();
			}
			return null;
		}

		readonly string[] _extensions = new string[] { ".wmz", ".emz" };
		readonly string[] _mimeTypes = new string[] { "image/wmz", "image/emz" };
	}
}
