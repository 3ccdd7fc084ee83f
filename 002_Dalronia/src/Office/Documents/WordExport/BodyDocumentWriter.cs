/*
 * Builds the WordprocessingML main document part from a binary document model. It opens w:document
 * with its namespace declarations and a w:body, then walks paragraphs by index. Table paragraphs
 * go to WriteTable and all others to WriteParagraph. It then converts one section into the body
 * and closes and flushes the writer.
 */
using System;
using System.Text;

namespace Office.Documents.WordExport
{
	class BodyDocumentWriter : DocumentWriterBase
	{
		public BodyDocumentWriter(ExportContext context, Office.Binary.Packaging.PartBase part) : base(context, part)
		{

		}

		public override void WriteDocument(Office.Binary.Records.DocumentModel document)
		{

			Document = document;

			Writer.WriteStartDocument();

			Writer.WriteStartElement("w", "document", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			Writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
			Writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
			Writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
			Writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

			Writer.WriteStartElement("w", "body", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

			// The first entry of the first formatting table is set before the loop, so it is in
			// place when WriteTable and WriteParagraph run.
			DefaultEntry = Document.FormattingTables[0].Entries[0];

			int paragraphIndex = 0;
			int position;
			Office.Binary.Records.ParagraphModel paragraph;

			ElementResult result;

			// Each writer returns the next paragraph index to visit, so a table spanning several
			// paragraphs is skipped past in one step; the loop ends only if that index keeps
			// growing.
			while (paragraphIndex < document.Header.ParagraphCount)
			{
				position = Document.ParagraphIndex.Positions[paragraphIndex];
				paragraph = GetParagraph(position);
				result = new ElementResult(paragraph);
				if (result.IsTable)
				{
					paragraphIndex = WriteTable(paragraphIndex, result.TableLevel);
				}
				else
				{
					paragraphIndex = WriteParagraph(paragraphIndex);
				}
			}

			// Keeps whichever key the enumeration yields last; with no sections it stays 0.
			int lastSectionKey = 0;

			foreach (int key in Document.Sections.Keys)
			{
				lastSectionKey = key;
			}

			Office.Binary.Records.SectionModel lastSection = Document.Sections[lastSectionKey];

			// Section output is written inside w:body, before the body element is closed below.
			lastSection.Convert<NodeConverter>(new NodeConverter(Writer, Context, Relationships));

			// Closes w:body, then w:document, in that order.
			Writer.WriteEndElement();

			Writer.WriteEndElement();

			Writer.WriteEndDocument();

			Writer.Flush();
		}
	}
}
