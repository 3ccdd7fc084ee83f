/*
 * Decodes image files through the GDI+ decoders that System.Drawing lists and draws the image onto
 * one page of a new Document. The constructor gathers the decoders' mime types and extensions,
 * leaving out WMF and adding .eps and .ps, which FormatRegistry then indexes for routing. Process
 * returns null when the data cannot be read as an image, so the registry can try another route.
 */
#region Using directives

using System;
using System.Drawing.Imaging;
using System.Collections.Generic;
using Dalronia.Collections;
using Dalronia.Drawing.Graphics;
using Dalronia.IO;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Layouts;
using Dalronia.Xml;

#endregion

namespace Dalronia.Publisher.Formats
{
	internal class GdiFormat : FormatBase, IImageFormat
	{
		private readonly string[] mimeTypes;
		private readonly string[] extensions;

	    public GdiFormat()
		{
			ImageCodecInfo[] imageCodecInfo = ImageCodecInfo.GetImageDecoders();
			List<string> imageExtentions = new List<string>();
			List<string> imageMimeTypes = new List<string>();
			string[] exts;

			foreach (ImageCodecInfo imc in imageCodecInfo)
			{
				if (imc.MimeType != "image/x-wmf")
				{
					imageMimeTypes.Add(imc.MimeType);
				}

				// FilenameExtension lists patterns such as "*.BMP;*.DIB", which become ".BMP" and
				// ".DIB"; the registry lower-cases them when indexing.
				exts = imc.FilenameExtension.Split(new[] {';'});
				foreach (string ext in exts)
				{
					if (ext != "*.WMF")
					{
						imageExtentions.Add(ext.TrimStart(new[] {'*'}));
					}
				}
			}

			imageExtentions.Add(".eps");
			imageExtentions.Add(".ps");

			mimeTypes = imageMimeTypes.ToArray();
			extensions = imageExtentions.ToArray();
		}

		#region Format Members

		public string Name
		{
			get { return "GDIFormat"; }
		}

		public bool IsAvailable
		{
			get { return true; }
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public string[] MimeTypes
		{
			get { return mimeTypes; }
		}

		public Document Process(InputSource source, ILayout layout, Log log, Rectangle2 bbox)
		{
			Document t = new Document(source);
			source.n428D();

			ImageData gi;
			Serializer c = source.n428F;
			try
			{
				System.IO.Stream st = source.n03B9();
				if (c.n2249(st))
				{
					gi = c.n0EFB<ImageData>(st);
				}
				else
				{
					gi = c.Replace(st, new ImageData(st, source.n34DB, 
					    source.n205F as ImageData.ImageOptions));
				}

				if (gi.Format == null)
				{
					return null;
				}
			}
			catch
			{
				return null;
			}

			// The incoming bbox is ignored: the page box is the image's Width by Height at the
			// origin, for example 640 by 480 for a 640x480 image. ContentBox is taken from n3D50
			// and n3D52.
			bbox = new Rectangle2(0, 0, gi.Width, gi.Height);

			PageContext np = new PageContext(t, bbox)
			           	{
			           		ContentBox = new Rectangle2(0, 0, gi.n3D50, gi.n3D52)
			           	};
		    
			int index = layout.n341E(bbox, np);
			if (layout.Dest != null)
			{
				layout.Dest.n4292(gi, bbox);
			}
			layout.n3420(index);

			t.Pages.Add(np);
			gi.n3D4E();

			return t;
		}

		#endregion
	}
}
