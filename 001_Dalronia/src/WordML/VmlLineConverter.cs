using System;

namespace Dalronia.WordML
{
	/// <summary>
	/// Converts a VML line to an FO inline container holding an SVG line.
	/// </summary>
	internal class VmlLineConverter
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="VmlLineConverter"/> class.
		/// </summary>
		public VmlLineConverter()
		{
			Initialize();
		}

		/// <summary>
		/// Converts the line at the reader's current position as part of construction, so the
		/// reader must be positioned on a v:line element.
		/// </summary>
		public VmlLineConverter(WordMlReader reader, FoWriter writer)
		{
			Initialize();
			ConvertLine(reader, writer);
		}

		protected void ConvertLine(WordMlReader reader, FoWriter writer)
		{
			//
			// Translate WML line object to FO inline-container object
			//
			writer.WriteStartElement("fo:inline-container"); //open fo:inline-container #1

			if (reader.HasAttributes)
			{
				string attrValue=null;
				attrValue=reader.GetAttribute("style"); //Read attribute "style"

				if (attrValue !=null && attrValue.Length!=0)
				{
					// Each declaration's Value is expected to hold "name:value"; declarations
					// without a colon are skipped.
					Dalronia.SVG.CssDeclarationList styles = new Dalronia.SVG.CssDeclarationList(null,attrValue);
					for (int i=0;i<styles.GetCount();i++)
					{
						string styleData=styles.GetItem(i).Value;

						int colonIndex=styleData.IndexOf(":");
						if (colonIndex!=-1)
						{
							string styleName =styleData.Substring(0,colonIndex);
							// Only the first colon splits name from value, so "a:b:c" yields name
							// "a" and value "b:c".
							string styleValue=styleData.Substring(colonIndex+1,styleData.Length-colonIndex-1);
							styleValue =styleValue.Trim();
							styleName=styleName.Trim();
							// Style names pass through unchanged as FO attribute names on the
							// inline container.
							writer.WriteAttributeString(styleName,styleValue);
						}
					}
				}			
			}
			writer.WriteStartElement("fo:block"); //open fo:block #1
			writer.WriteStartElement("fo:instream-foreign-object");	//open fo:instream-foreign-object #1
			writer.WriteStartElement("svg:svg");	//open svg:svg #1
			writer.WriteStartElement("svg:line");	//open svg:line #1
			if (reader.HasAttributes)
			{
				string attrValue=null;

				attrValue=reader.GetAttribute("from");
				string from = attrValue;
				// Both "from" and "to" must hold at least two comma-separated parts, as in
				// "10pt,20pt"; a missing attribute or a single part throws here.
				string[] fromArr = from.Split(',');
				string x1=fromArr[0];
				string y1=fromArr[1];

				attrValue=reader.GetAttribute("to");
				string to = attrValue;
				string[] toArr = to.Split(',');
				string x2=toArr[0];
				string y2=toArr[1];

				writer.WriteAttributeString("x1",x1);
				writer.WriteAttributeString("y1",y1);
				writer.WriteAttributeString("x2",x2);
				writer.WriteAttributeString("y2",y2);

				attrValue=reader.GetAttribute("strokeweight");
				// Written even when strokeweight is absent; only the stroke colour is checked for
				// null.
				writer.WriteAttributeString("stroke-width",attrValue);
				attrValue=reader.GetAttribute("strokecolor");
				if (attrValue!=null)
				{
					writer.WriteAttributeString("stroke",attrValue);
				}
			}
			// Returns from attribute reading to the element so IsEmptyElement reflects v:line
			// itself.
			reader.MoveToElement();
			if (!reader.IsEmptyElement)
			{
				// Skips all child content up to the matching v:line end tag so the reader finishes
				// on that end tag.
				while(reader.Read() && !(reader.NodeType==System.Xml.XmlNodeType.EndElement && reader.Name.Equals("v:line")))
				{
				}
			}

			writer.WriteEndElement(); //close svg:line #1
			writer.WriteEndElement(); //close svg:svg #1
			writer.WriteEndElement(); //close fo:instream-foreign-object #1
			writer.WriteEndElement(); //close fo:block #1
			writer.WriteEndElement();		//close fo:inline-container #1
		}

		protected void Initialize()
		{
		}
	}
}
