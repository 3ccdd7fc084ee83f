/*
 * Implements IXmlNode only to carry CSS style attributes. It keeps two attribute collections, and
 * UseSecondary picks which one Attributes reads and writes. The tree members and line info throw
 * InvalidOperationException, Name is null, and EventKind is always StyleAttribute. Only
 * attributes, depth, flags and content are usable, and Reset prepares the object for reuse.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Dalronia;
using Dalronia.Xml.Collections;

namespace Dalronia.Xml.Styles {
	using ElementEventKind = Dalronia.Publisher.Events.LogLevel;
	using ErrorHandler = Dalronia.Xml.XmlTree;
	using XmlName = Dalronia.Xml.QualifiedName;
	/// <summary>
	/// Ccss element representation class.
	/// </summary>
	internal class CssXmlElement : IXmlNode {
		
		private AttributeCollection2 attributes;
		private AttributeCollection2 secondaryAttributes;
		private bool useSecondary;
		private ErrorHandler state;
		private int depth;

		/// <summary>
		/// Initializes a new instance of the <see cref="CssXmlElement"/> class.
		/// </summary>
		public CssXmlElement() {
			// Both collections are made once; Reset empties them rather than replacing them.
			attributes = new AttributeCollection2(null);
			secondaryAttributes = new AttributeCollection2(null);
		}
		
		public bool UseSecondary {
			get { return useSecondary; }
			set { useSecondary = value; }
		}
		
		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void Reset() {
			// Reset leaves Flags and Content as they were.
			useSecondary = false;
			attributes.Clear();
			secondaryAttributes.Clear();
			depth = 0;
		}

		#region IXmlElement Members

		/// <summary>
		/// Gets attribute list as <see cref="AttributeCollection2"/>.
		/// </summary>
		public AttributeCollection2 Attributes {
			get {
				// The switch covers both the getter and the setter, so a write with UseSecondary
				// on replaces only the secondary set.
				if (!useSecondary)
					return attributes;
				return secondaryAttributes;
			}
			set {
				if (!useSecondary)
					attributes = value;
				else
					secondaryAttributes = value;
			}
		}

		public ErrorHandler Content {
			get { return state; }
			set { state = value; }
		}

		IXmlNode IXmlNode.Parent { get { throw new InvalidOperationException("CssXmlElement.Parent property."); } }

		IXmlNode IXmlNode.NextSibling { get { throw new InvalidOperationException("CssXmlElement.Parent property."); } }

		XmlName IXmlNode.Name { get { return null; } }

		IList<IXmlNode> IXmlNode.Children { get { throw new InvalidOperationException("CssXmlElement.Children property."); } }

		void IXmlNode.WriteTo(XmlWriter writer, IDictionary<string, string> namespaces) {
			throw new InvalidOperationException("CssXmlElement.SaveTo() function.");
		}

		public int Flags { get; set; }

		public int Depth {
			get { return depth; }
			set { depth = value; }
		}

		/// <summary>
		/// Gets ccss element line number.
		/// </summary>
		public int LineNumber { get { throw new InvalidOperationException("CssXmlElement.LineNumber property."); } }

		/// <summary>
		/// Gets ccss element line position.
		/// </summary>
		public int LinePosition { get { throw new InvalidOperationException("CssXmlElement.LinePosition property."); } }

		/// <summary>
		/// Gets <see cref="ElementEventKind"/>.
		/// </summary>
		public ElementEventKind EventKind { get { return ElementEventKind.StyleAttribute; } }
	
		#endregion
	}

	
}
