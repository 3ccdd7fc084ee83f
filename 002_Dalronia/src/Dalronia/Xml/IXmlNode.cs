using System.Xml;
using System.Collections.Generic;

namespace Dalronia.Xml
{
	using ElementDefinition = Dalronia.Xml.QualifiedName;
	using AttributeName = Dalronia.Xml.AttributeFactory;
	/// <summary>
	/// Defines the interface of an XML tree node.
	/// </summary>
	public interface IXmlNode
	{
		/// <summary>
		/// Gets the name of the node.
		/// </summary>
		ElementDefinition Name { get; }
		
		/// <summary>
		/// Gets or sets the depth of the node.
		/// </summary>
		int Depth { get; set; }

		/// <summary>
		/// Bits the attribute parsers set on the node while it is read (white-space handling, keeps ...).
		/// </summary>
		int Flags { get; set; }
		
		/// <summary>
		/// Gets the attributes of the node.
		/// </summary>
		Dalronia.Xml.Collections.AttributeCollection2 Attributes { get; }
		
		/// <summary>
		/// Gets the child nodes of the tag.
		/// </summary>
		System.Collections.Generic.IList<Dalronia.Xml.IXmlNode> Children { get; }
		
		/// <summary>
		/// Gets the parent node.
		/// </summary>
		Dalronia.Xml.IXmlNode Parent { get; }

		/// <summary>
		/// Gets the node whose values this node inherits (the nodes return their parent).
		/// </summary>
		Dalronia.Xml.IXmlNode NextSibling { get; }

		/// <summary>
		/// Gets the tree connected with this node.
		/// </summary>
		Dalronia.Xml.XmlTree Content { get; }

		/// <summary>
		/// Gets the line number of node start.
		/// </summary>
		int LineNumber { get; }

		/// <summary>
		/// Gets the line position of node start.
		/// </summary>
		int LinePosition { get; }
		
		/// <summary>
		/// Writes the tree to the specified XML writer.
		/// </summary>
		void WriteTo(System.Xml.XmlWriter writer, IDictionary<string, string> namespaces);

		/// <summary>
		/// Gets the kind of the node.
		/// </summary>
		Dalronia.Publisher.Events.LogLevel EventKind { get; }
	}

	/// <summary>
	/// Parses the XML read from the given reader and returns the resulting node tree.
	/// </summary>
	internal interface IXmlParser
	{
		/// <summary>
		/// Returns the node built from the reader's current content.
		/// </summary>
		Dalronia.Xml.IXmlNode Parse(System.Xml.XmlReader reader);
	}

	/// <summary>
	/// Represents the nature of the condition between parent and child.
	/// </summary>
	public enum NodeKind
	{
		/// <summary>
		/// The parent and child are siblings: parentTag +childTag.
		/// </summary>
		Adjacent,
		/// <summary>
		/// The parent and child are generational: parentTag>childTag.
		/// </summary>
		Child,
		/// <summary>
		/// The child is first child, equivalent to ":first-child" in CSS: parentTag:first-child.
		/// </summary>
		FirstChild,
		/// <summary>
		/// The child is near child: parentTag~childTag.
		/// </summary>
		Sibling,
		/// <summary>
		/// The child is last child, equivalent to ":last-child" in CSS: parentTag:last-child.
		/// </summary>
		LastChild
	}

	/// <summary>
	/// Combines a parent and child tag into the attribute name used when the child's attribute is
	/// resolved.
	/// </summary>
	internal delegate AttributeName TagCombiner(Tag parent, Tag child, AttributeName attribute);
}
