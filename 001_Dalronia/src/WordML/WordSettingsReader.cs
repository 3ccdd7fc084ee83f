/*
 * Reads the children of w:docPr and turns each known on/off setting into a flag on the shared
 * reader. An on state sets the flag true and any other state sets it false. The default tab stop
 * value goes to SetDefaultTwips, and w:footnotePr is handed to a FootnotePropertiesReader that is
 * not kept. After all children are read, a set preserve-spaces flag forces the emit-headers flag
 * off.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Xml;
	
	/// <summary>
	/// property w:docPr
	/// </summary>
	internal class WordSettingsReader
	{
		public WordSettingsReader()
		{
			Reset();
		}

		public WordSettingsReader(WordMlReader reader)
		{
			Reset();

			ReadSettings(reader);
		}

		protected void ReadSettings(WordMlReader reader)
		{
			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement
					|| !reader.Name.Equals("w:docPr")))
				{
					switch (reader.Name)
					{
						case "w:evenAndOddHeaders":

							// Each on/off case reads the element through OnOffProperty and maps
							// only the exact state "on" to true.
							OnOffProperty evenAndOddHeaders = new OnOffProperty(reader);

							if (evenAndOddHeaders.GetState() == "on")
							{
								reader.SetTrimWhitespace(true);
							}
							else
							{
								reader.SetTrimWhitespace(false);
							}

							break;

						case "w:defaultTabStop":

							ValueHolder defaultTabStop = new ValueHolder(reader);

							reader.SetDefaultTwips(defaultTabStop.GetValue());

							break;

						case "w:mirrorMargins":

							OnOffProperty mirrorMargins = new OnOffProperty(reader);

							if (mirrorMargins.GetState() == "on")
							{
								reader.SetPreserveSpaces(true);
							}
							else
							{
								reader.SetPreserveSpaces(false);
							}

							break;

						case "w:gutterAtTop":

							OnOffProperty gutterAtTop = new OnOffProperty(reader);

							if (gutterAtTop.GetState() == "on")
							{
								reader.SetEmitHeaders(true);
							}
							else
							{
								reader.SetEmitHeaders(false);
							}

							break;

						case "w:autoHyphenation":

							OnOffProperty autoHyphenation = new OnOffProperty(reader);

							if (autoHyphenation.GetState() == "on")
							{
								reader.SetUseCssUnits(true);
							}
							else
							{
								reader.SetUseCssUnits(false);
							}

							break;

						case "w:doNotShadeFormData":

							OnOffProperty doNotShadeFormData = new OnOffProperty(reader);

							if (doNotShadeFormData.GetState() == "on")
							{
								reader.SetEmitBookmarks(true);
							}
							else
							{
								reader.SetEmitBookmarks(false);
							}

							break;

						case "w:footnotePr":
							new FootnotePropertiesReader(reader);
							break;
					}
				}
			}

			// This check runs after the loop, so it overrides whatever w:gutterAtTop set
			// regardless of element order. The preserve-spaces flag may also have been set before
			// this call.
			if (reader.GetPreserveSpaces() == true)
			{
				reader.SetEmitHeaders(false);
			}
		}

		protected void Reset()
		{
		}
	}
}
