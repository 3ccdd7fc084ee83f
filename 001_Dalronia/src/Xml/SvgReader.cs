/*
 * Adapts an XmlTextReader to the XmlReaderBase interface: each navigation call moves the wrapped
 * reader, then copies what it found into base class state. Element names go to CurrentElement
 * through GetTag, and attribute names and values go to BaseTag and Buffer. Text or CDATA content
 * goes to PrefixValue, with IsRawText telling the two apart.
 */
namespace Dalronia.XML {
	using System;
	using System.Collections;
	using System.IO;
	using System.Xml;
	using Dalronia;
	using Dalronia.Collections;

	/// <summary>
	/// Reads SVG documents with an XmlTextReader and exposes the nodes
	/// through the common reader base class.
	/// </summary>
	internal class SvgReader : XmlReaderBase {
		#region Variables

		private XmlTextReader m_Reader;
			
		#endregion
		#region Constructors

		internal SvgReader(Stream stream, Dalronia.Collections.NameTable names, Hashtable tagCache): base(names, tagCache) {
			// The manager shares the caller's name table and declares the xlink prefix up front,
			// so documents that use xlink: attributes without declaring that namespace still
			// parse.
			XmlNamespaceManager nsmgr = new XmlNamespaceManager(names);
			nsmgr.AddNamespace("xlink", "http://www.w3.org/1999/xlink");

			XmlParserContext context = new XmlParserContext(names, nsmgr, null, XmlSpace.Default);
			    
			// The Document node type makes the stream be parsed as a whole document.
			this.m_Reader = new XmlTextReader(stream, XmlNodeType.Document, context);
			this.m_Reader.XmlResolver = new SvgDtdResolver();
		}

		#endregion
		#region Methods

		/// <summary>
		/// Returns current element as a string.
		/// </summary>
		/// <returns>Current element.</returns>
		public override string ReadInnerXml() {
			string inn = this.m_Reader.ReadInnerXml();
			// ReadInnerXml leaves the reader after the end tag. Only an element found there
			// refreshes CurrentElement, and text found there is not copied into PrefixValue as
			// Read would copy it.
			if (this.m_Reader.NodeType == XmlNodeType.Element) {
				CurrentElement = this.GetTag(this.m_Reader.LocalName, this.m_Reader.NamespaceURI,this.m_Reader.Prefix);
			}
			return inn;
		}

		/// <summary>
		/// Reads next available element in the stream.
		/// </summary>
		/// <returns>True if ok, False if last element is processed.</returns>
		public override bool Read() {
			if (this.m_Reader.Read()) {
				// Clearing BaseTag drops the attribute from the previous node. Node types other
				// than the three below, such as end tags, comments and whitespace, leave
				// CurrentElement and PrefixValue as they were.
				BaseTag = null;
				switch(this.m_Reader.NodeType) {
					case XmlNodeType.Element:
						CurrentElement = this.GetTag(this.m_Reader.LocalName, this.m_Reader.NamespaceURI, this.m_Reader.Prefix);
						break;
					case XmlNodeType.Text:
						IsRawText = false;
						PrefixValue = this.m_Reader.Value;
						break;
					case XmlNodeType.CDATA:
						IsRawText = true;
						PrefixValue = this.m_Reader.Value;		
						break;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Skips current element.
		/// </summary>
		public override void Skip() {
			// An empty element is stepped over with a single Read; the same state update as in
			// Read is then applied to wherever the reader stopped.
			if (!this.m_Reader.IsEmptyElement) {
				this.m_Reader.Skip();
			}
			else {
				this.m_Reader.Read();
			}

			BaseTag = null;
			switch(this.m_Reader.NodeType) {
				case XmlNodeType.Element:
					CurrentElement = this.GetTag(this.m_Reader.LocalName, this.m_Reader.NamespaceURI,this.m_Reader.Prefix);
					break;
				case XmlNodeType.Text:
					IsRawText = false;
					PrefixValue = this.m_Reader.Value;
					break;
				case XmlNodeType.CDATA:
					IsRawText = true;
					PrefixValue = this.m_Reader.Value;
					break;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a value that specifies whether the reader is positioned on
		/// an element that does not have a corresponding end element tag.
		/// </summary>
		public override bool IsEmptyElement {
			get { return this.m_Reader.IsEmptyElement; }
		}

		/// <summary>
		/// Current node type.
		/// </summary>
		public override XmlNodeType NodeType {
			get { return this.m_Reader.NodeType; }
		}

		/// <summary>
		/// Moves to first attribute.
		/// </summary>
		/// <returns>True on success, False otherwise.</returns>
		public override bool MoveToFirstAttribute() {
			if (this.m_Reader.MoveToFirstAttribute()) {
				BaseTag = this.GetTag(
					this.m_Reader.LocalName,
					this.m_Reader.NamespaceURI,
					this.m_Reader.Prefix);
					
				Buffer = (Dalronia.Core.TextSlice)this.m_Reader.Value;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Moves to next attribute.
		/// </summary>
		/// <returns>True on success, False otherwise.</returns>
		public override bool MoveToNextAttribute() {
			if (this.m_Reader.MoveToNextAttribute()) {
				Buffer = (Dalronia.Core.TextSlice)this.m_Reader.Value;
				BaseTag = this.GetTag(
					this.m_Reader.LocalName,
					this.m_Reader.NamespaceURI,
					this.m_Reader.Prefix);
				return true;
			} else {
				// When the attributes run out, the reader is put back on the owning element, so
				// NodeType reports Element again. BaseTag and Buffer keep the last attribute's
				// values.
				this.m_Reader.MoveToElement();
				return false;
			}
		}

		#endregion
	}
}
