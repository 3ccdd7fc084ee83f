using System;
using System.Xml;
using Dalronia.Xml;

namespace Dalronia.Xml {
/// <summary>
/// Objects of this class represent location in XML file.
/// Is used in error messages and in exceptions to display place of an error
/// </summary>
internal class XmlErrorLocation
{
	/// <summary>
	/// Creates an error location from the reader of the given loader.
	/// </summary>
	/// <param name="node">Loader whose reader marks the error location</param>
	/// <returns>Error location text</returns>
	public static XmlErrorLocation Create( XmlLoader node )
	{
		// With no loader or no reader, the location falls through to the unknown form below.
		if ( node != null && node.XmlReader != null )
		{
			// Line and position are read from the underlying text reader, including the one
			// wrapped by a validating reader; other reader kinds give the unknown form.
			if ( node.XmlReader is System.Xml.XmlTextReader )
				return new XmlErrorLocation( (System.Xml.XmlTextReader) node.XmlReader, node.XmlReader.Name );
			else
			if ( node.XmlReader is System.Xml.XmlValidatingReader && null != ((System.Xml.XmlValidatingReader) node.XmlReader).Reader as System.Xml.XmlTextReader )
				return new XmlErrorLocation( (System.Xml.XmlTextReader) ((System.Xml.XmlValidatingReader) node.XmlReader).Reader, node.XmlReader.Name );
		}

		XmlErrorLocation location = new XmlErrorLocation();
		// -1 marks line and position as unknown, so BuildDescription leaves them out and the
		// description can be empty.
		location.lineNumber = -1;
		location.linePosition = -1;
		location.BuildDescription();

		return location;
	}

	/// <summary>
	/// Creates an error location from the loader and string value.
	/// Before creates a message with Create( node ), then adds 
	///		the given string to it.
	/// </summary>
	/// <param name="node">Loader whose reader marks the error location</param>
	/// <param name="value">Additional string, that is used in message</param>
	/// <returns>Error location text</returns>
	public static XmlErrorLocation Create( XmlLoader node, String value )
	{
		XmlErrorLocation result = Create( node );
		if ( result != null )
		{
			// The description is built again so that the extra text appears in parentheses at its
			// end.
			result.extraText = value;
			result.BuildDescription();
		}
		return result;
	}



	/// <summary>
	/// Creates an error location message from XmlTextReader.
	/// </summary>
	/// <param name="reader">Xml reader saying error location</param>
	public XmlErrorLocation( System.Xml.XmlTextReader reader, String name )
	{
		// On an attribute node Name is the attribute's name, so elementName and attributeName both
		// hold that attribute name.
		if ( reader.NodeType == XmlNodeType.Attribute )
		{
			this.elementName = reader.Name;

			this.lineNumber = reader.LineNumber;
			this.linePosition = reader.LinePosition;

			this.attributeName = reader.Name;
		}
		else
		{
			this.elementName = reader.Name;

			this.lineNumber = reader.LineNumber;
			this.linePosition = reader.LinePosition;

			this.attributeName = null;
		}

		BuildDescription();
	}


	/// <summary>
	/// Makes a message using element, attribute, line and position
	/// </summary>
	protected virtual void BuildDescription()
	{
		// Built again from scratch on each call, so it is safe to run after extraText changes.
		Description = "";

		if ( this.attributeName != null )
			Description += "attr " + this.attributeName + " ";

		if ( this.elementName != null )
		{
			// The "in <...>" and "at line" wording is used only when earlier parts exist, for
			// example "attr width in <rect> at line 4 pos 7 ".
			if ( Description.Length > 0 ) Description += "in <" + this.elementName + "> ";
			else Description += "<" + this.elementName + "> ";
		}

		if ( this.lineNumber != -1 )
		{
			if ( Description.Length > 0 ) Description += "at line " + this.lineNumber + " ";
			else Description += "line " + this.lineNumber + " ";
		}

		// The position is shown only if something came before it, so a lone position is never
		// printed.
		if ( this.linePosition != -1 && Description.Length > 0 )
			Description += "pos " + this.linePosition + " ";

		if ( this.extraText != null )
			Description += "(" + this.extraText + ")";
	}



	private XmlErrorLocation() {}



	public override string ToString()
	{
		return Description;
	}

	protected string Description;

	private String elementName;
	private Int32 lineNumber;
	private Int32 linePosition;
	private String attributeName;
	private String extraText;
}
}
