/*
 * Reads the content of a text-box element in document order, up to its end tag. Paragraphs go to
 * ParagraphReader and tables to TableWriter, both getting the same primary and secondary outputs.
 * Other elements are skipped.
 */
using System;
using System.Xml;

namespace Dalronia.WordML
{
	internal class TextBoxContentReader
	{
		public TextBoxContentReader(WordMlReader reader, 
						FoWriter output,
						FoWriter secondaryOutput)
		{
			Initialize();
			this.ReadContent(reader, output, secondaryOutput);
		}

		protected void ReadContent(WordMlReader reader, 
							 FoWriter output,
							 FoWriter secondaryOutput)
		{
			// An empty element has no content and returns at once.
			reader.MoveToElement();

			if(reader.IsEmptyElement == false)
			{
				while (reader.Read())
				{
					if(reader.NodeType == XmlNodeType.EndElement &&
						reader.Name.Equals("w:txbxContent"))
					{
						break;
					}
					switch(reader.Name)
					{
						case "w:p" :
							new ParagraphReader(reader, output, secondaryOutput);
							break;
						case "w:tbl":
							new TableWriter(reader, output, secondaryOutput);
							break;
						default:
							break;
					}
				}
			}
		}

		/// <summary>
		/// Has no state to set up.
		/// </summary>
		protected void Initialize()
		{
		}
	}
}
