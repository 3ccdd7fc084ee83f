/*
 * Walks the children of an o:DocumentProperties element and hands each recognized property child
 * to a new DocumentPropertyParser built on the shared reader. The parser objects are not kept, so
 * whatever they do happens inside their constructors. The switch only decides which element names
 * get a parser, and the loop reads past all other nodes. An empty element is not entered, and
 * Reset has no state to clear.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Xml;
	
	/// <summary>
	/// Summary description for DocumentProperties.
	/// </summary>
	internal class DocumentPropertiesReader
	{
		public DocumentPropertiesReader()
		{
			Reset();
		}

		public DocumentPropertiesReader(WordMlReader reader)
		{
			Reset();

			ReadDocumentProperties(reader);
		}

		protected void ReadDocumentProperties(WordMlReader reader)
		{
			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				// The loop ends at the matching o:DocumentProperties end tag or at the end of
				// input, which leaves the reader on that end tag.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement
					|| !reader.Name.Equals("o:DocumentProperties")))
				{
					// Every listed case does the same thing, and a name missing from the list gets
					// no parser.
					switch (reader.Name)
					{
						case "o:Title":
							new DocumentPropertyParser(reader);
							break;

						case "o:Subject":
							new DocumentPropertyParser(reader);
							break;

						case "o:Author":
							new DocumentPropertyParser(reader);
							break;

						case "o:Keywords":
							new DocumentPropertyParser(reader);
							break;

						case "o:Description":
							new DocumentPropertyParser(reader);
							break;

						case "o:LastAuthor":
							new DocumentPropertyParser(reader);
							break;

						case "o:Revision":
							new DocumentPropertyParser(reader);
							break;

						case "o:TotalTime":
							new DocumentPropertyParser(reader);
							break;

						case "o:Created":
							new DocumentPropertyParser(reader);
							break;

						case "o:LastSaved":
							new DocumentPropertyParser(reader);
							break;

						case "o:Pages":
							new DocumentPropertyParser(reader);
							break;

						case "o:Words":
							new DocumentPropertyParser(reader);
							break;

						case "o:Characters":
							new DocumentPropertyParser(reader);
							break;

						case "o:Category":
							new DocumentPropertyParser(reader);
							break;

						case "o:Company":
							new DocumentPropertyParser(reader);
							break;

						case "o:HyperlinkBase":
							new DocumentPropertyParser(reader);
							break;

						case "o:Lines":
							new DocumentPropertyParser(reader);
							break;

						case "o:Paragraphs":
							new DocumentPropertyParser(reader);
							break;

						case "o:CharactersWithSpaces":
							new DocumentPropertyParser(reader);
							break;

						case "o:Version":
							new DocumentPropertyParser(reader);
							break;
					}
				}
			}
		}

		protected void Reset()
		{
		}
	}
}
