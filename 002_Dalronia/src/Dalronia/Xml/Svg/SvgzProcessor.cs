/*
 * Handles gzip-compressed SVG by inflating it into memory and passing it on as ordinary SVG.
 * Process wraps the decompressed stream in a new data source with the SVG media type, a .svg
 * extension, and the original id plus a "+z" suffix. It then appends that source through the
 * context's resource factory. Any exception is caught, the stream and source created so far are
 * disposed, and null is returned.
 */
using System.IO;
using Dalronia.IO;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Xml.Svg
{
	using PageBounds = Dalronia.BoundingBox;
	public class SvgzProcessor : IDataStep, INamed
	{
		private readonly string[] extensions = new string[1]
		{
			".svgz"
		};

		private readonly string[] mimeTypes = new string[1]
		{
			"image/svgz"
		};

		public string Name => "SVGZ";

		public bool CanExport => true;

		public string[] Extensions => extensions;

		public string[] MimeTypes => mimeTypes;

		private static Stream Decompress(Stream input)
		{
			Stream stream = new MemoryStream();
			// leaveOpen is true, so disposing the GZipStream leaves the caller's input stream
			// open.
			Stream stream2 = new System.IO.Compression.GZipStream(input, System.IO.Compression.CompressionMode.Decompress, true);
			try
			{
				Utils.WriteTo(stream2, stream);
			}
			finally
			{
				if (stream2 != null)
				{
					stream2.Dispose();
				}
			}
			// Rewound so the consumer reads the decompressed data from its start.
			stream.Position = 0L;
			return stream;
		}

		public PageBuilder Process(DataSource source, IProcessingContext context, Log log, PageBounds bounds)
		{
			DataSource dataSource = null;
			Stream stream = null;
			try
			{
				stream = Decompress(source.GetStream());
				dataSource = DataSource.Create(stream, source.Location, "image/svg+xml", source.Parent, source.Id + "+z", true, source.Cache);
				dataSource.Extension = ".svg";
				return context.Factory.Resources.Append(dataSource, context, log, bounds);
			}
			catch
			{
				if (stream != null)
				{
					stream.Dispose();
				}
				if (dataSource != null)
				{
					dataSource.Dispose();
				}
			}
			return null;
		}
	}
}
