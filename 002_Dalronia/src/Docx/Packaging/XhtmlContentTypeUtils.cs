/*
 * PartFactory creates package parts from a table of templates. Each template is a PackagePart2
 * that pairs a content type with a relationship type, keyed by an integer part kind. The
 * constructor fills the table from integer triples. Create maps an XhtmlPackageStructure value to
 * a fixed part name, numbering headers and footers per factory instance. CreateParts initializes
 * XPagePart and builds one part for each entry in its PartOrder.
 */
using System;
using System.Collections.Generic;

namespace Docx.Packaging
{
    public class PackagePart2
    {
        public Dalronia.Packaging.ContentType contentType = Dalronia.Packaging.ContentType.Empty;
        public Dalronia.Packaging.RelationshipType category = Dalronia.Packaging.RelationshipType.Empty;

        public PackagePart2(Dalronia.Packaging.ContentType contentType, Dalronia.Packaging.RelationshipType category)
        {
            this.contentType = contentType;
            this.category = category;
        }
    }
    public class PartFactory
    {
        public Dictionary<int, PackagePart2> Templates = new Dictionary<int, PackagePart2>(16);

        protected int nextFooter = 1;
        protected int nextHeader = 1;
        protected int nextPart = 1;

        public PartFactory()
        {
            // Each triple is read as kind, relationship type, content type, the order Register
            // takes them. For example, the second triple registers kind 1 with relationship value
            // 0 and content value 17.
            RegisterAll(
                    0, 109, 115,
                    1, 0, 17,
                    3, 111, 112,
                    4, 110, 111,
                    5, 108, 108,
                    6, 105, 105,
                    7, 106, 106,
                    8, 103, 103,
                    9, 104, 104,
                    1000, 0, 0,
                    10, 112, 113,
                    13, 14, 13,
                    14, 12, 11,
                    12, 0, 0,
                    18, 16, 0,
                    11, 102, 102
                );
        }
        private void Register(int Type, int category, int contentType)
        {
            // A repeated kind overwrites the earlier template.
            Templates[Type] = new PackagePart2((Dalronia.Packaging.ContentType)contentType, (Dalronia.Packaging.RelationshipType)category);
        }
        private void RegisterAll(params int[] values)
        {
            // The loop handles values.Length / 3 triples, so 1 or 2 trailing values would be
            // ignored.
            for (int i = 0; i < values.Length / 3; i++)
            {
                Register(values[3 * i], values[3 * i + 1], values[3 * i + 2]);
            }
        }

        public PackagePart[] CreateParts()
        {
            // Initialize runs before PartOrder is read, and the array is sized from PartOrder's
            // count.
            global::Packaging.Parts.XPagePart.Initialize();
            PackagePart[] parts = new PackagePart[global::Packaging.Parts.XPagePart.PartOrder.Count];
            int i = 0;
            PackagePart part;
            foreach (KeyValuePair<string, int[]> entry in global::Packaging.Parts.XPagePart.PartOrder)
            {
                // Only the first int of each PartOrder value selects the template; a kind missing
                // from Templates throws KeyNotFoundException.
                part = new global::Packaging.Parts.XPagePart(entry.Key, Templates[entry.Value[0]].contentType, Templates[entry.Value[0]].category);
                parts[i++] = part;
            }
            return parts;
        }
        public PackagePart Create(int Type)
        {
            int kind = Type;
            // Each case except Relationships indexes Templates by Type, so that kind must have
            // been registered.
            switch (kind)
            {
                case (int)XhtmlPackageStructure.MainDocument:
                    return new RelationshipsPart("/word/document.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.ContentTypes:
                    return new PackagePart("[Content_Types].xml", Templates[Type]);
                case (int)XhtmlPackageStructure.Endnote:
                    return new RelationshipsPart("/word/endnotes.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.Footer:
                    // The counters start at 1 and rise with each call, so the first footer is
                    // "/word/footer1.xml" and the second "/word/footer2.xml"; headers are numbered
                    // the same way.
                    return new RelationshipsPart("/word/footer" + (nextFooter++) + ".xml", Templates[Type]);
                case (int)XhtmlPackageStructure.Footnote:
                    return new RelationshipsPart("/word/footnotes.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.Header:
                    return new RelationshipsPart("/word/header" + (nextHeader++) + ".xml", Templates[Type]);
                case (int)XhtmlPackageStructure.List:
                    return new RelationshipsPart("/word/numbering.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.StyleSheet:
                    return new PackagePart("/word/styles.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.WebSettings:
                    return new PackagePart("/word/webSettings.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.FontTable:
                    return new PackagePart("/word/fontTable.xml", Templates[Type]);
                case (int)XhtmlPackageStructure.Relationships:
                    // The root relationships part takes no template.
                    return new XmlWritablePart("/_rels/.rels");
                case (int)XhtmlPackageStructure._Unknown:
                default:
                    // _Unknown and any unlisted value throw.
                    throw new Exception("Can`t find proper type of Doc");
            }
        }
        public PackagePart CreateStreamPart(string Name, System.IO.Stream stream)
        {
            // Stream parts always use the template registered under kind 18, whatever the name or
            // stream.
            return new global::Packaging.Parts.StreamPart(Name, stream, Templates[18]);
        }
    }
}
