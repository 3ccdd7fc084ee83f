using System;
using System.Xml;
using System.Collections;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// This class formats XHTML's Horizontal Element.
	/// rule.
	/// </summary>
	internal class HorizontalRuleWriter
	{
		/// <summary>
		/// Writes Formatting Objects.
		/// </summary>	
		/// <param name="input">Input stream.</param>	
		/// <param name="output">Output stream.</param>
		/// <param name="idArray">List of ID's collected for the surrounding element.</param>		
		public static void WriteHorizontalRule(XmlReader input, FoXmlWriter output, ArrayList idArray)
		{
			// Writes an hr as an fo:block containing an fo:leader drawn as a solid rule across the
			// full line. Both elements are closed at the end, inner first.
			output.PushElement(input.Name);
			//FO:Block Container; clear any formatting specifications after table
			output.WriteStartElement("fo:block");

			//Format output

			Hashtable idChecksum = new Hashtable();
			ArrayList propArray = new ArrayList();
			propArray.Add("clear");

			// Only the CSS clear property is requested, and it is copied onto the outer block and
			// not onto the leader.
			HtmlElementHelpers.CopyCssAttributes(input, output, propArray, idChecksum);
			if (idChecksum.Contains("clear"))
			{
				output.WriteAttributeString("clear", idChecksum["clear"] as string);
			}

			//FO:HORIZONTAL RULE
			//Pattern is 1.5 pt thick, color of text, full width.

			//<block><leader leader-pattern="rule" rule-thickness="1.5pt" rule-style="solid" leader-length="100%">
			output.WriteStartElement("fo:leader");


			//Gets ELEMENTS type id attribute.
			string idResult = null;
			idResult = input.GetAttribute("id");
			if (idResult != null)
			{
				output.WriteAttributeString("id", idResult);
			}
				


			idResult = input.GetAttribute("lang");
			if (idResult != null)
			{
				idResult = idResult.Replace("-", " ");
				output.WriteAttributeString("language", idResult);

			}

			idResult = input.GetAttribute("dir");
			if (idResult != null)
			{
				output.WriteAttributeString("dir", idResult);
			}


			idResult = input.GetAttribute("xml:lang");
			if (idResult != null)
			{
				output.WriteAttributeString("xml:lang", idResult);
			}
				
			// Width is passed to StyleAttribute as a list, which is presumably kept from being
			// written as a normal property. It is used below as the rule thickness instead.
			ArrayList list = new ArrayList();
			list.Add("width");
			idResult = input.GetAttribute("style");
			if (idResult != null)
			{
				StyleAttribute propCSS = new StyleAttribute(output, idResult, list);
			}

			HtmlElementHelpers.CopyCssAttributes(input, output);


			output.WriteAttributeString("leader-pattern", "rule");
			output.WriteAttributeString("rule-style", "solid");
			
			string style = input.GetAttribute("style");
			string width = StyleAttribute.GetAttribute(style, "width");

			// An empty width counts as absent, and a 1.5pt thickness is used in that case.
			if ((width != null) && (width != ""))
			{
				output.WriteAttributeString("rule-thickness", StyleAttribute.GetAttribute(style, "width"));
			}
			else 
			{
				output.WriteAttributeString("rule-thickness", "1.5pt");
			}
			output.WriteAttributeString("leader-length", "100%");

			// Move back to the element node before reading its content.
			input.MoveToElement();
			if (!input.IsEmptyElement)
			{
				
				// Any content inside hr is read and dropped up to its end tag, so the caller
				// resumes after the element.
				while (input.Read() && (input.NodeType != XmlNodeType.EndElement || !input.LocalName.ToLower().Equals("hr")))
				{
					if (input.NodeType == XmlNodeType.EndElement && input.LocalName.ToLower().Equals("hr"))
					{
						break;
						
					}
				}
			}
			output.WriteEndElement();
			output.WriteEndElement();
			output.PopElement();
			
		}

	}

}
