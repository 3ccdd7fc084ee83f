/*
 * Handles gzip-compressed SVG resources. It inflates the content into memory and wraps it as a new
 * SVG resource with the ".svg" extension and the source id plus "+z". It then passes that resource
 * to the render target's resources to be laid out.
 */
using System.IO;

using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Rendering;
using Dalronia.IO;

namespace Dalronia.Xml.Layout
{
	using Rect2 = Dalronia.BoundingBox;
	using Resource = Dalronia.IO.Resource;
	/// <summary>
	/// Unpacks compressed SVG resources.
	/// </summary>
	internal class SvgzProcessor : IStreamProcessor, INamedItem
	{
		// INamedItem members.

		public string Name
		{
			get { return "SVGZ"; }
		}

		public bool IsEnabled { get { return true; } }

		public string[] Extensions
		{
			get { return extensions; }
		}

		public string[] Aliases
		{
			get { return aliases; }
		}

		private static Stream Decompress (Stream compressed)
		{
			Stream output = new MemoryStream ();

			// With IsStreamOwner false, disposing the gzip reader leaves the source stream open.
			Stream input = new Compression.GZip.Streams.GZipInputStream (compressed) { IsStreamOwner = false };

			try
			{
				Utils.WriteTo (input, output);
			}
			finally
			{
				if (input != null)
					input.Dispose ();
			}

			// Rewinds the buffer so the new resource reads from its first byte.
			output.Position = 0;

			return output;
		}

		public PageSet Process (Resource source, IRenderContext context, Log log, Rect2 bounds)
		{
			Resource unpacked = null;

			Stream input = null;

			try
			{
				input = Decompress (source.GetContentStream ());

				unpacked = Resource.Create (input, source.Location, "image/svg+xml", source.Parent, source.Id + "+z", true, source.Owner);
				unpacked.Extension = ".svg";
				
				PageSet result = context.Target.Resources.Append (unpacked, context, log, bounds);

				return result;
			}
			catch
			{
				// Any failure in decompressing or appending releases what was created, and the
				// method then returns null instead of throwing.
				if (input != null)
					input.Dispose ();

				if (unpacked != null)
					unpacked.Dispose ();
			}

			return null;
		}

		private readonly string[] extensions = new string[] { ".svgz" };

		private readonly string[] aliases = new string[] { "image/svgz" };
	}
}
