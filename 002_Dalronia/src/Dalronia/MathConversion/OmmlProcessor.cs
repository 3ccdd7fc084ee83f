/*
 * Turns an OMML node into a new resource. The node is serialized to a UTF-8 memory stream, the
 * OMML2MML.XSL stylesheet embedded in the executing assembly is applied to it, and the result is
 * appended through the publisher context. The other members return fixed values or the definitions
 * read from the document format at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

using Dalronia.Charting;
using Dalronia.Collections;
using Dalronia.IO;
using Dalronia.Publisher;
using Dalronia.Publisher.Paging;
using Dalronia.Xml;
using Dalronia.Xml.Css;

using XmlElement = Dalronia.Charting.XmlElement;
using ElementDefinition = Dalronia.Xml.QualifiedName;

namespace Dalronia.MathConversion {
	/// <summary>
	/// Converts Microsoft Office Math xml to Math Markup Language(MathML).
	/// </summary>
	internal class OmmlProcessor : IProcessor, INamedItem {
		private readonly DocumentFormat format;
		private readonly PublisherContext publisher;
		private readonly ResourceResolver resolver;
		private readonly ElementDefinition[] definitions;

		private Dictionary<string, XmlElement> elements = new Dictionary<string, XmlElement>();
		private readonly TagMap<Tag, Tag> mappings = new TagMap<Tag,Tag>();

		/// <summary>
		/// format.MathDefinitions and publisher.Resolver are read once here; Attachments and
		/// Process use the stored values.
		/// </summary>
		public OmmlProcessor(DocumentFormat format, PublisherContext publisher) {
			this.format = format;
			this.publisher = publisher;
			definitions = format.MathDefinitions;
			resolver = publisher.Resolver;
		}

		public string Name {
			get {
				return "OMML";
			}
		}

		/// <summary>
		/// Always reports disabled.
		/// </summary>
		public bool IsEnabled {
			get {
				return false;
			}
		}

		public string[] Aliases {
			get {
				return null;
			}
		}

		public TagMap<Tag, Tag> Mappings {
			get {
				return mappings;
			}
		}

		public ElementDefinition[] Attachments {
			get {
				return definitions;
			}
		}

		public PageSet Process(IXmlNode context, StyleSheet template,
			Dalronia.Publisher.Rendering.IRenderContext dataItem, Log log, BoundingBox debugData) {
			// A direct cast throws for nodes of other types, so math is null only when context is
			// null.
			XmlElement math = (XmlElement) context;
			if (math != null) {
				Stream stream = new MemoryStream();
				XmlTextWriter xmlTextWriter = new XmlTextWriter(stream, System.Text.Encoding.UTF8);
				context.WriteTo(xmlTextWriter, new Dictionary<string, string>());
				xmlTextWriter.Flush();
				// The stream is rewound after flushing so the resource reads the serialized XML
				// from its start.
				stream.Position = 0;

				Resource source = Resource.Create(stream, math.Tree.Resource.Location, null, null,
					math.Tree.Resource.Location, false, resolver);

				// The stylesheet comes from the manifest resource named OMML2MML.XSL and is loaded
				// with the same resolver; the transform logs to the caller's log.
				source.ApplyTransform(Resource.Create(
						Assembly.GetExecutingAssembly().GetManifestResourceStream("OMML2MML.XSL"),
						"OMML2MML.XSL",
						null,
						null,
						"OMML2MML.XSL",
						false, resolver),
						log
					);
				return publisher.Append(source, dataItem, log, debugData);
			}
			// A null context produces no page set.
			return null;
		}
	}
}
