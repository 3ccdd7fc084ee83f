/*
 * Abstract base for parsed XML elements that holds a name, a source position and a type code. The
 * reader constructor calls BindFields and then ReadContent, so their overrides run before derived
 * constructor bodies and must not rely on fields those bodies set.
 */
using System;
using System.Xml;
using LineInfo = Dalronia.Xml.LineInfo;

namespace Dalronia.Xml
{
	internal abstract class XmlElement
	{
		public const int Unset = -1;

		protected string elementName;

		protected LineInfo position;

		protected int elementType;

		protected abstract void ReadContent(XmlReader reader);

		protected abstract void BindFields();

		public XmlElement()
		{
		}

		public XmlElement(XmlReader reader, XmlLoader context)
		{
			position = LineInfo.Create(reader);
			if (context != null)
			{
				elementName = reader.Name;
			}
			BindFields();
			ReadContent(reader);
		}

		public virtual string Name
		{
			get
			{
				return elementName;
			}
			set
			{
				elementName = value;
			}
		}

		public LineInfo Position
		{
			get
			{
				return position;
			}
			set
			{
				position = value;
			}
		}

		public int Type
		{
			get
			{
				return elementType;
			}
		}
	}
}
