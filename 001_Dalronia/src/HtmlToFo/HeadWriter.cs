using System;
using System.Collections;
using System.Xml;


namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// This class is the container for XHTML's Head element.
	/// </summary>
	internal class HeadWriter
	{

		/// <summary>
		/// Writes Formatting Objects.
		/// </summary>	
		/// <param name="input">Input stream.</param>	
		/// <param name="output">Output stream.</param>
		public static void WriteHead(XmlReader input, FoXmlWriter output)
		{
			// Handles the document head. Title, style, link, base, script, font and form children
			// are dispatched, and every other node is read past without producing output.
			output.PushElement(input.Name);

			ArrayList vectHeadChildTags = new ArrayList();
			// Move back to the element node before reading its content.
			input.MoveToElement();
			
			if (!input.IsEmptyElement)
			{
				output.LoadStylesheets(input);

				output.GetLineNumber(input);
				// Ends at the head end tag, compared case-insensitively. Text directly inside head
				// is skipped.
				while (input.Read() && (input.NodeType != XmlNodeType.EndElement || !input.LocalName.ToLower().Equals("head")))
				{
					output.PageNumber = output.GetLineNumber(input);
					
					output.Anchor = input.Name;

					switch (input.LocalName.ToLower())
					{
						// Head element, Chapter 7, pg 128, XHTML 1.0 Appendix B
						// DTD file -//W3C//DTD XHTML 1.0 Strict//EN

						case "title":
							TitleConverter.RenderTitle(input, output);
							break;

						case "style":
							StyleElementConverter.Convert(input, output);
							break;

						case "link":
							StylesheetLinkWriter.WriteStylesheetLink(input, output);
							break;

						case "base":
							BaseElementHandler.ProcessBaseElement(input, output);
							break;

						case "script":
							ScriptConverter.ConvertScript(input, output);
							break;

						case "font":
							// The font and form child tags are collected in a local list that is
							// discarded after the loop.
							FontConverter.Convert(input, output, vectHeadChildTags);
							break;

						case "form":
							HtmlElementConverter.ConvertElement(input, output, vectHeadChildTags);
							break;
					}

				}
				output.ResetState();
			}
			
			output.PopElement();
		}
	}
}
