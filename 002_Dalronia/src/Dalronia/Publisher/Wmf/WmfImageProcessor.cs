/*
 * Turns a WMF resource into a one-page PageSet. When the RasterizeWmf input option is set, the
 * fallback processor handles the file instead. Otherwise it opens an item with BeginItem, parses
 * the WMF content into context.Dest and copies Dest's bounding box onto the page. It then calls
 * SkipItem with the index BeginItem returned.
 */
using FormatterScope = Dalronia.BoundingBox;
using Dalronia.IO;
using Dalronia.Publisher.Rendering;
using Dalronia.Publisher.Configuration;
using Dalronia.Publisher.Paging;
using Dalronia.Configuration;
using Dalronia.Drawing;
using Dalronia.Drawing.Codes;

namespace Dalronia.Publisher.Wmf
{
	internal class WmfImageProcessor : ImageProcessorBase, IImageFormat
	{
		private IImageProcessor fallback;
		protected string[] ExtensionList = new string[] { ".wmf" };
		protected string[] MimeTypeList = new string[] { "image/wmf", "image/x-wmf" };

		public WmfImageProcessor(IImageProcessor fallback)
		{
			this.fallback = fallback;
		}

		public string[] Extensions
		{
			get { return ExtensionList; }
		}

		public string[] MimeTypes
		{
			get { return MimeTypeList; }
		}

		public PageSet Process(Resource file, IRenderContext context, Log log, FormatterScope matrix)
		{
			if( ((GeneralInputOptions)context.Target.Settings[PageSetting.Spacing]).RasterizeWmf)
				return fallback.Process(file, context, log, matrix);

			PageSet pageSet = new PageSet(file);
			// The zero box is only a placeholder until the parsed bounding box is known.
			PageContext page = new PageContext(pageSet, new FormatterScope(0, 0, 0, 0));
			int index = context.BeginItem(matrix, page);
			if (context.Dest != null)
			{
				WmfParser wmf = new WmfParser();
				wmf.Parse(file.GetContentStream(), context.Dest);
			}
			page.BBox = context.Dest.BBox;
			pageSet.Pages.Add(page);

			context.SkipItem(index);
			return pageSet;
		}

		public string Name
		{
			get { return "WMF"; }
		}

		public bool IsPassThrough
		{
			get { return true; }
		}
	}
}
