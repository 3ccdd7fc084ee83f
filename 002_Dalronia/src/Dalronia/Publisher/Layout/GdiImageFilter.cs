/*
 * Loads a raster image through the GDI+ decoders and turns it into a single-block page. The
 * constructor gathers the file extensions and MIME types of the installed decoders, skipping WMF,
 * and adds .eps and .ps. Process loads the image and lets an optional callback stored in the
 * source's Tag change it. It then opens a rendering context sized to the image, draws the image
 * and returns a PageBuilder holding one PropertyBinding.
 */
namespace Dalronia.Publisher.Layout {
    using Box = Dalronia.BoundingBox;
    using Dalronia.Drawing.Graphics;
    using Dalronia.IO;
    using Dalronia.Publisher.Rendering;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Imaging;

    public class GdiImageFilter : IDataStep, INamed
    {
        private readonly string[] mimeTypes;
        private readonly string[] extensions;

        public GdiImageFilter()
        {
            List<string> list = new List<string>();
            List<string> mimeTypeList = new List<string>();
            // Decoders report extensions as a list such as *.BMP;*.DIB; each item is split off and
            // its leading '*' dropped, giving .BMP.
            foreach (ImageCodecInfo info in ImageCodecInfo.GetImageDecoders())
            {
                if (info.MimeType != "image/x-wmf")
                {
                    mimeTypeList.Add(info.MimeType);
                }
                foreach (string str in info.FilenameExtension.Split(new char[] { ';' }))
                {
                    if (str != "*.WMF")
                    {
                        list.Add(str.TrimStart(new char[] { '*' }));
                    }
                }
            }
            list.Add(".eps");
            list.Add(".ps");
            this.mimeTypes = mimeTypeList.ToArray();
            this.extensions = list.ToArray();
        }

        public string Name
        {
            get
            {
                return "GDIFormat";
            }
        }

        public bool CanExport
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
                return this.extensions;
            }
        }

        public string[] MimeTypes
        {
            get
            {
                return this.mimeTypes;
            }
        }

        /// <summary>
        /// Returns null when the image has no recognized format or when loading or the callback
        /// throws. The incoming bounds are ignored and replaced by the image's width and height.
        /// </summary>
        public PageBuilder Process(DataSource source, IProcessingContext context, Log log, Box bounds)
        {
            PageBuilder result = new PageBuilder(source);
            source.ResetPosition();
            ImageSource image = null;
            DataSource.DataSourceCallback gdiDoubleBufferInvoker;
            try
            {
                image = new ImageSource(source.GetStream(), source.Location);
                if (image.Format == null)
                {
                    return null;
                }
                gdiDoubleBufferInvoker = source.Tag as DataSource.DataSourceCallback;
                if (gdiDoubleBufferInvoker != null)
                {
                    // The callback receives the image by reference and may replace it before the
                    // image is measured.
                    gdiDoubleBufferInvoker(ref image.CurrentImage);
                }
            }
            catch
            {
                return null;
            }
            bounds = new Box(0.0, 0.0, image.Width, image.Height);
            // Target uses the pixel size, while bounds use the image's width and height.
            PropertyBinding binding = new PropertyBinding(result, bounds)
            {
                Target = new Box(0.0, 0.0, image.PixelWidth, image.PixelHeight)
            };
            // Open and Close must stay paired around the drawing.
            int depth = context.Open(bounds, binding);
            // With no drawing source, the context is still opened and closed and the binding is
            // still added.
            if (context.Source != null)
            {
                context.Source.DrawShape(image, bounds);
            }
            context.Close(depth);
            result.Blocks.Add(binding);
            return result;
        }
    }
}
