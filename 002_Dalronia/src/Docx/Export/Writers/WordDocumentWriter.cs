/*
 * Serializes a document model as a WordprocessingML main part: it opens the root and body, writes
 * each element in order with field sequences as one unit, then converts the last section before
 * closing and flushing.
 */
using System;
using App.Errors;
using Docx.Export.Parts;

namespace Docx.Export.Writers
{
    internal class WordDocumentWriter : DocumentPartWriter
    {
        public WordDocumentWriter(ExportContext context, PartInfo partInfo) : base(context, partInfo)
        {
        }

        public override void WriteDocument(DocumentModel document)
        {
            Document = document;

            Writer.WriteStartDocument();
            Writer.WriteStartElement("w", "document", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            // Namespace prefixes are declared once on the root so nested content written later can
            // use them.
            Writer.WriteAttributeString("xmlns", "v", null, "urn:schemas-microsoft-com:vml");
            Writer.WriteAttributeString("xmlns", "o", null, "urn:schemas-microsoft-com:office:office");
            Writer.WriteAttributeString("xmlns", "w10", null, "urn:schemas-microsoft-com:office:word");
            Writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            Writer.WriteStartElement("w", "body", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            CurrentPage = Document.PageGroups[0].Pages[0];

            var index = 0;
            // Each write call returns the next index to process, so a field consumes every element
            // through its end index in one step.
            while (index < document.Elements.Count)
            {
                var elementId = Document.Order.ElementIds[index];
                var element = GetElement(elementId);
                var fieldState = new FieldState(element);

                if (fieldState.IsField)
                {
                    index = WriteField(index, fieldState.EndIndex);
                }
                else
                {
                    index = WriteElement(index);
                }
            }

            // Keeps the key enumerated last; if Sections is empty it stays 0.
            var lastKey = 0;
            foreach (var key in Document.Sections.Keys)
            {
                lastKey = key;
            }

            var section = Document.Sections[lastKey];
            section.Convert<OpenXmlConverter>(new OpenXmlConverter(Writer, Context, Part));

            // Closes body, then document, in reverse of the order they were opened.
            Writer.WriteEndElement();
            Writer.WriteEndElement();

            Writer.WriteEndDocument();
            Writer.Flush();
        }
    }
}
