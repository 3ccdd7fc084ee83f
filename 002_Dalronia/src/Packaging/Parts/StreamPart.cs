/*
 * A package part whose content is a stream supplied at construction. Writing the part copies that
 * stream's bytes straight to the output. Its name is taken from a "name" attribute in the part's
 * markup unless set directly.
 */
using System;
using Dalronia.Collections;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Xml;
using Dalronia.Xml;
using Tag = Dalronia.Xml.Tag;
using Dalronia.Packaging;
using Docx.Packaging;

namespace Packaging.Parts
{
	using PackagePart = Docx.Packaging.PackagePart;

	public class StreamPart : PackagePart
	{
		protected Stream contentStream;
		private string partName = "";

		public string PartName
		{
			get
			{
				// An empty name triggers a scan of the markup attributes, and the last one named
				// "name" wins. If none matches, the name stays empty and the next get scans again.
				if (partName == "")
				{
					foreach (var attribute in Markup.Attributes)
					{
						if (attribute.Key.LocalName.Name == "name")
						{
							partName = attribute.Value.ToString();
						}
					}
				}

				return partName;
			}
			set
			{
				partName = value;
			}
		}

		public override bool WriteMarkup(XmlTextWriter writer)
		{
			// The bytes bypass the XML writer and go straight to its base stream, so the content
			// is written as it is.
			Dalronia.Dom.Streams.StreamCopier.CopyStream(contentStream, writer.BaseStream);

			return true;
		}

		public StreamPart(string uri, Stream stream)
			: base(uri)
		{
			contentStream = stream;
		}
		
		public StreamPart(string Uri, Stream stream, ContentType contentType, RelationshipType relationshipType)
			: base(Uri, contentType, relationshipType)
		{
			contentStream = stream;
		}
		
		public StreamPart(string Uri, Stream stream, PackagePart2 template)
			: base(Uri, template)
		{
			contentStream = stream;
		}
	}
}
