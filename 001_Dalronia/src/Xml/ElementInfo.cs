/*
 * Pairs a tree element with its attribute values and a node list, both of which start as empty
 * collections. The owner constructor links both ways, and WriteTo hands serialization to the owner
 * element.
 */
namespace Dalronia.XML
{
	using System;
	using System.Xml;
	using System.Resources;
	using Dalronia.XML;

	internal class ElementInfo
    {
        internal XmlTreeElement OwnerNode;
        internal ValueCollection Attributes = new ValueCollection.Empty();
        internal NodeList Style = new NodeList.Empty();

        public ElementInfo(XmlTreeElement owner)
        {
            this.OwnerNode = owner;
            // Back-link from the element to this record; SetOwner changes only the forward
            // reference and leaves this link as it is.
            owner.TreeDocument = this;
        }

        public ElementInfo()
        {
        }

        public static void ReadAttribute(string value, QualifiedName name, System.Xml.XmlReader reader)
        {
        }

        public static void ValidateAttribute(XmlReaderBase reader, ElementInfo info, IXmlNode parent)
        {
            // Only a null info is rejected, with a FormatException; a non-null info passes with no
            // further checks.
            if (info == null)
            {
                throw new FormatException("Unknown value {0} for attribute {1}");
            }
        }

        public XmlTreeElement Owner
        {
            get
            {
                return this.OwnerNode;
            }
        }

        public void SetOwner(XmlTreeElement owner)
        {
            this.OwnerNode = owner;
        }

        public void WriteTo(System.Xml.XmlWriter writer)
        {
            // OwnerNode stays null after the parameterless constructor until SetOwner is called,
            // so an owner must be set before writing.
            this.OwnerNode.WriteTo(writer);
        }
    }
}
