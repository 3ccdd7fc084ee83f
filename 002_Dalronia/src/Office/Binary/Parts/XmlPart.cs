/*
 * Reads the part's length bytes after the header and parses them as XML, keeping the root element
 * in Element.
 */
using System.IO;
using System.Xml;

namespace Office.Binary.Parts
{
    class XmlPart : BinaryPart
    {
        public XmlPart(BinaryReader reader, uint length, uint type, uint instance, uint version)
            : base(reader, length, type, instance, version) {
            byte[] data = Reader.ReadBytes((int)length);
            Stream mem = new MemoryStream(data);
            XmlDocument document = new XmlDocument();
            // With no resolver, Load fetches no external resources the XML refers to.
            document.XmlResolver = null;
            document.Load(mem);
            Element = document.DocumentElement;
        }
    }
}
