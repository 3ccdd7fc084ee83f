/*
 * Accepts MHT packages, unpacks them and hands the extracted document to one of two processors.
 * Process calls the unpacker first. A null result ends processing with a null return, an HTML
 * result goes to the HTML processor, and any other content type goes to the publish context's
 * Append.
 */
using Dalronia.Collections;
using Dalronia.Publisher;
using Dalronia.IO;
using Dalronia.Publisher.Documents;
namespace Dalronia.Xml.Html
{
	class MhtPublisher : SupportedMimeTypesImpl, IPackageFormat
	{
		private readonly HtmlDocumentProcessor htmlProcessor;
		private readonly PublishContext2 converter;
		private readonly MhtUnpacker unpacker;

		private readonly string[] extensions = new string[] {".mht"};
		private readonly string[] mimeTypes = new string[] {"multipart/related"};

		public MhtPublisher(PublishContext2 converter, HtmlDocumentProcessor htmlProcessor)
		{
			this.htmlProcessor = htmlProcessor;
			this.unpacker = new MhtUnpacker();
			this.converter = converter;
		}

		public string[] Extensions
		{
			get
			{
				return extensions;
			}
		}

		public string[] MimeTypes
		{
			get
			{
				return mimeTypes;
			}
		}

		public Dalronia.Publisher.n2259.RenderOptions Process(InputFile input, IPublisherCanvas canvas, Log log, ExportOptions options)
		{
			InputFile result = unpacker.Unpack(input);
			if (result == null)
			{
				return null;
			}
			// This is an exact, case-sensitive comparison: only the literal text/html selects the
			// HTML processor.
			if (result.ContentType != "text/html")
			{
				return converter.Append(result, canvas, log, options);
			}
			else
			{
				return htmlProcessor.Process(result, canvas, log, options);
			}
		}

		public string Name
		{
			get 
			{
				return "MHT";
			}
		}

		public bool SupportsPreview
		{
			get
			{
				return false;
			}
		}
	}
}
