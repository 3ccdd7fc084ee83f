using System;
using System.Text.RegularExpressions;
using System.Xml;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Layout;
using Dalronia.Publisher.Rendering;

namespace Dalronia.Xml.Html
{
	using PageBounds = Dalronia.BoundingBox;
	using HtmlProcessor = Dalronia.Xml.Dom.HtmlProcessor;
	/// <summary>
	/// XML input whose result is HTML: an XML file that names its XSLT stylesheet in an
	/// xml-stylesheet instruction has that stylesheet applied, and a result whose root element is
	/// html (so also an XML file the Workstation has already transformed) is handed to the HTML
	/// processor's stream path, which loads the default style sheet. Any other source is left to
	/// the publisher's XML formats (Process returns null, and the publisher reads the source, the
	/// transformed one in its place, as XML).
	/// </summary>
	public class HtmlTransformProcessor : IDataStep, INamed
	{
		readonly string[] extensions = new string[]
			{
				".xml"
			};
		// Found by the extension alone: an XML MIME type tells nothing of a stylesheet instruction.
		readonly string[] mimeTypes = new string[0];

		// A pseudo-attribute of the xml-stylesheet instruction: name="value" or name='value'.
		static readonly Regex pseudoAttribute = new Regex("([\\w-]+)\\s*=\\s*(?:\"([^\"]*)\"|'([^']*)')");

		public HtmlTransformProcessor(DocumentPublisher publisher, HtmlProcessor html)
		{
			this.publisher = publisher;
			this.html = html;
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public string[] MimeTypes
		{
			get { return mimeTypes; }
		}

		public PageBuilder Process(DataSource source, IProcessingContext context, Log log, PageBounds bounds)
		{
			string stylesheet;
			string root = ReadProlog(source, out stylesheet);
			if (stylesheet != null)
			{
				// The stylesheet's location is relative to the source; the transform replaces the
				// source's content with its result.
				using (DataSource xslt = DataSource.Create(stylesheet, null, source, null, publisher.InputOptions))
					source.ApplyStylesheet(xslt, log);
				root = ReadProlog(source, out stylesheet);
			}
			if (!string.Equals(root, "html", StringComparison.OrdinalIgnoreCase))
				return null;
			return html.Process(source, context, log, bounds);
		}

		/// <summary>
		/// Reads the source up to its root element and returns the root's local name (null when the
		/// source is no XML); stylesheet is the href of the first xml-stylesheet instruction of an
		/// XSLT type before the root, or null. The source is rewound afterwards.
		/// </summary>
		static string ReadProlog(DataSource source, out string stylesheet)
		{
			stylesheet = null;
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.DtdProcessing = DtdProcessing.Ignore;
			settings.XmlResolver = null;
			try
			{
				using (XmlReader reader = XmlReader.Create(source.GetStream(), settings))
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
							return reader.LocalName;
						if (reader.NodeType == XmlNodeType.ProcessingInstruction && reader.Name == "xml-stylesheet" && stylesheet == null)
						{
							string type = null, href = null;
							foreach (Match match in pseudoAttribute.Matches(reader.Value))
							{
								string value = match.Groups[2].Success ? match.Groups[2].Value : match.Groups[3].Value;
								if (match.Groups[1].Value == "type")
									type = value;
								else if (match.Groups[1].Value == "href")
									href = value;
							}
							if (type == "text/xsl" || type == "application/xslt+xml")
								stylesheet = href;
						}
					}
				}
			}
			catch (XmlException)
			{
			}
			finally
			{
				source.ResetPosition();
			}
			return null;
		}

		#region INamed Members

		public string Name
		{
			get { return "DynamicXML"; }
		}

		public bool CanExport
		{
			get { return false; }
		}

		#endregion
		readonly DocumentPublisher publisher;
		readonly HtmlProcessor html;
	}
}
