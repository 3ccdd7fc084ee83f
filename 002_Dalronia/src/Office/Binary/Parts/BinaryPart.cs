/*
 * Header-based part that adds a public XmlElement slot; this constructor only forwards the header
 * values and leaves Element null.
 */
using System.IO;
namespace Office.Binary.Parts
{
    class BinaryPart : PartHeader
    {
        public System.Xml.XmlElement Element;


        public BinaryPart(BinaryReader reader, uint length, uint type, uint instance, uint version)
            : base(reader, length, type, instance, version) {
        }
    }
}
