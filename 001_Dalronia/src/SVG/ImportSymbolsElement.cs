/*
 * Represents an import-symbols element whose source attribute is read once during construction and
 * exposed read-only through Source.
 */
using System.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Summary description for ImportSymbolsElement.
	/// </summary>
	internal class ImportSymbolsElement : SvgElementBase
	{
		#region SvgElementBase Members

		private string source;

		public ImportSymbolsElement(SvgElement document, XmlReader reader) : base(document, reader)
		{
		}

		/// <summary>
		/// Reads the attributes from the XmlReader.
		/// </summary>
		/// <param name="reader">The native XmlReader.</param>
		protected override void ReadAttributes(XmlReader reader)
		{
			// Any other element name leaves source at the empty string set by Initialize.
			if(reader.LocalName != "import-symbols")
				return;
			// XmlReader.GetAttribute returns null when the attribute is absent, so Source can be
			// null after this.
			source = reader.GetAttribute("source");
		}

		/// <summary>
		/// Initializes the object.
		/// </summary>
		protected override void Initialize()
		{
			source = "";
			ElementTypeCode = 26;
		}

		/// <summary>
		/// Gets the string representation of the object.
		/// </summary>
		/// <returns>The string.</returns>
		public override string ToString()
		{
			return "";
		}

		#endregion

		public string Source
		{
			get{
				return source;
			}
		}
	}
}
