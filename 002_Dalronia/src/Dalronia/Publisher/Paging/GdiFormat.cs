/*
 * Turns one image resource into a one-page PageSet using the image decoders that GDI+ has
 * installed. The constructor collects the decoders' MIME types and file extensions, leaving out
 * WMF and adding ".eps" and ".ps" to the extensions. Name, Extensions and Aliases expose these
 * lists. Process reads the content stream, sizes the page to the image, draws the image into
 * whatever canvas the render context opens, and then releases the image.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using Dalronia.Drawing.Graphics;
using Dalronia.IO;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Publisher.Paging
{
  class GdiFormat : IStreamProcessor, INamedItem
  {
    private readonly string[] writableMimeTypes;
    private readonly string[] readableFileExtensions;

    public GdiFormat()
    {
      ImageCodecInfo[] decoders = ImageCodecInfo.GetImageDecoders();
      List<string> lExt = new List<string>() ;
      List<string>  lEnc = new List<string>();
      foreach (ImageCodecInfo info in decoders)
      {
        // The WMF MIME type is dropped from the aliases, and its extension is dropped below. Both
        // checks are exact, case-sensitive matches.
        if (info.MimeType != "image/x-wmf")
        {
          lEnc.Add(info.MimeType);
        }
        // FilenameExtension is a semicolon-separated list such as "*.BMP;*.DIB". Each entry is
        // split out and stripped of its leading '*', giving ".BMP" and ".DIB".
        string[] ss = info.FilenameExtension.Split(';');
        foreach (string s in ss)
        {
          if (s != "*.WMF")
          {
            lExt.Add(s.TrimStart('*'));
          }
        }
      }
      lExt.Add(".eps");
      lExt.Add(".ps");
      writableMimeTypes = lEnc.ToArray();
      readableFileExtensions = lExt.ToArray();
    }

    #region INamedItem Members

    public string Name
    {
      get
      {
        return "GDIFormat" ;
      }
    }

    public bool IsEnabled
    {
      get
      {
        return true;
      }
    }

    public string[] Extensions
    {
      get
      {
        return readableFileExtensions;
      }
    }

    public string[] Aliases
    {
      get
      {
        return writableMimeTypes;
      }
    }

    public PageSet Process(Resource source, IRenderContext layout, Log log, BoundingBox bbox)
    {
      PageSet result = new PageSet(source);
      // The stream is made seekable before CanParse probes it and Parse or LazyImage reads it
      // again.
      source.EnsureSeekable();
      LazyImage image;
      ImageReader reader = source.Scope;
      try
      {
        Stream stream = source.GetContentStream();
        if (reader.CanParse(stream))
        {
          image = reader.Parse<LazyImage>(stream);
        }
        else
        {
          image = reader.Replace<LazyImage>(stream, new LazyImage(stream, source.Location, source.Tag as LazyImage.ImageTransformHandler));
        }
        if (image.Format == null)
          return null;
      }
      catch
      {
        return null;
      }
      // The incoming bbox is discarded. The page box uses image.Width and Height, while
      // ContentBounds uses the pixel dimensions.
      bbox = new BoundingBox(0, 0, image.Width, image.Height);
      PageContext page = new PageContext(result, bbox);
      page.ContentBounds = new BoundingBox(0, 0, image.WidthPixels, image.HeightPixels);
      // BeginItem may give the page a canvas and returns the code that SkipItem needs. If the
      // context has no Dest, nothing is drawn but the page is still added.
      int d = layout.BeginItem(bbox, page);
      if (layout.Dest != null)
      {
        layout.Dest.DrawImage(image, bbox);
      }
      layout.SkipItem(d);
      result.Pages.Add(page);
      image.ReleaseImage();
      return result;
    }
    #endregion
  }
}
