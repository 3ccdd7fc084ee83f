using System;
#region Using section
using System;
using System.Xml;
using System.Runtime.Serialization;
#endregion

namespace Dalronia
{
	/// <summary>
	/// Serializable version of an exception.
	/// </summary>
	/// <remarks>
	/// This class has only properties needed to suit log file needs.
	/// You should try to correct error if one throws an exception.
	/// </remarks>
	public class LogError : IXmlPersistable
	{
		private Exception exception;

		/// <summary>
		/// Internal constructor.
		/// This class is not supposed to be constructed from outside of this
		/// assembly.
		/// </summary>
		internal LogError(Exception exception)
		{
			this.exception = exception;
		}

		/// <summary>
		/// Returns null excepton.
		/// </summary>
		internal LogError() : this(null) { }

		/// <summary>
		/// Original exception
		/// </summary>
		public Exception Exception
		{
			get { return this.exception; }
		}

		#region Generic.
		/// <summary>
		/// Returns true if objects are equal.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public bool Equals(LogError obj)
		{
			if (Object.ReferenceEquals(obj, null))
				return false;

			if (Object.ReferenceEquals(obj, this))
				return true;

			return exception.Equals(obj.exception);
		}

		/// <summary>
		/// Returns true if objects are equal.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			return this.Equals(obj as LogError);
		}

		/// <summary>
		/// Returns hash code.
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			return this.exception.GetHashCode();
		}

		/// <summary>
		/// Default string.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return this.exception.Message;
		}
		#endregion

		#region IXmlSerializable Members
		/// <summary>
		/// Saves contents to xml file.
		/// </summary>
		/// <param name="writer"></param>
		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("log-error");
			// Only the message is stored; WriteString escapes it so ReadXml gets it back as text.
			writer.WriteString(this.exception.Message);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Loads contents from specified reader.
		/// </summary>
		/// <param name="reader"></param>
		public void ReadXml(XmlReader reader)
		{
			bool hasMoreData = true;
			string tempValue = string.Empty;

			// Consumes nodes until the first end element; the last text node seen becomes the
			// message, and any element or other unexpected node type is treated as a corrupted
			// file.
			while (hasMoreData != false && reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Text:
						tempValue = reader.Value;
						break;
					case XmlNodeType.EndElement:
						// The reader stays on the closing tag; the stage's next Read moves past
						// it.
						hasMoreData = false;
						break;
					case XmlNodeType.Whitespace:
					case XmlNodeType.SignificantWhitespace:
					case XmlNodeType.Comment:
						break;
					default:
						throw new SerializationException("Corrupted file.");
				}
			}
			// Only the message is restored, as a plain Exception; with no text node the message is
			// empty.
			this.exception = new Exception(tempValue);
		}
		#endregion
	}
}
