/*
 * Handles an HTML link element. When its media matches the configured media type and its rel is
 * stylesheet, the referenced CSS is loaded over the network or from a local file and merged into
 * the writer's stylesheet collection. A missing or unreadable target adds a warning instead of
 * throwing.
 */
using System;
using System.Xml;
using System.IO;
using System.Net;


namespace Dalronia.HtmlToFo
{
	//===========================================================
	//  <link>
	//===========================================================
	internal class StylesheetLinkWriter
	{
		public StylesheetLinkWriter()
		{
		}

//---------------------------------------------------------------
		public static void WriteStylesheetLink(
			XmlReader reader,
			FoXmlWriter writer)
		{
			writer.PushElement(reader.Name);

			string media;
			// Media filtering is a substring test: an empty or missing media applies everywhere,
			// and "screen, print" passes when MediaType is "print". A non-matching link returns
			// early and still pops the element pushed above.
			if (reader.GetAttribute("media") != "" && reader.GetAttribute("media") != null)
			{
				media = reader.GetAttribute("media");
				if (media.IndexOf(writer.config.MediaType) == -1 &&
					media.IndexOf("all") == -1)
				{
					reader.MoveToElement();
					writer.PopElement();
					return;
				}
			}

			string location = null;

			String link = reader.GetAttribute("rel");
			if (link != null && link.ToLower() == "stylesheet")
			{
				link = reader.GetAttribute("href");
				location = link;
				if (link != null && !link.Equals(""))
				{
					Uri baseUri = writer.BaseUri;

					string url = HtmlElementHelpers.ResolveUrl(writer, link);
					location = url;

					if (baseUri != null || url.IndexOf("http://") != -1)
					{
						try
						{
							Uri uri = new Uri(url, true);
							System.Net.WebRequest request = WebRequest.Create(uri);
							WebResponse response = request.GetResponse();
							Stream stream = response.GetResponseStream();
							Dalronia.Css.CssClassCollection loaded = new Dalronia.Css.CssClassCollection(stream, true, url, writer.config.MediaType);
							Dalronia.Css.CssClassCollection merged = writer.Stylesheets.Merge(loaded);
							// The collection returned by Merge replaces writer.Stylesheets, so
							// later links build on what earlier links loaded.
							writer.Stylesheets = merged;
						}
						catch (Exception)
						{
							writer.ConversionContext.Warnings.Add(
								new Dalronia.Core.Warning(
									"there is no such link",
									"Dalronia.XHTML"
									, WarningLocation.Create(writer, location)
									));
						}
					}
					else if (File.Exists(link))
					{
						// The file is opened from the href as written, not from the resolved URL,
						// and the parser receives no source URL for it.
						FileStream fileStream = new FileStream(link, FileMode.Open, FileAccess.Read);
						Dalronia.Css.CssClassCollection loadedFromFile = new Dalronia.Css.CssClassCollection(fileStream, true, writer.config.MediaType);
						Dalronia.Css.CssClassCollection mergedFromFile = writer.Stylesheets.Merge(loadedFromFile);
						writer.Stylesheets = mergedFromFile;
					}
					else
					{
						
						writer.ConversionContext.Warnings.Add(
							new Dalronia.Core.Warning(
								"there is no such link",
								"Dalronia.XHTML"
								, WarningLocation.Create(writer, location)
								));
					}
				}
			}
	
			reader.MoveToElement();
			writer.PopElement();

		}
	}
}
