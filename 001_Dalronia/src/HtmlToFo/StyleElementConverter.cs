/*
 * Handles a style element. When the type attribute is absent or mentions text or css, every text,
 * CDATA or comment child is parsed as CSS and merged into the writer's Stylesheets. @import rules
 * are removed one at a time and loaded first, from a URL or a local file, and a missing source
 * adds a warning. Any other type only skips the contents up to the style end tag. Nothing is
 * written to the output; only the stylesheet state and the warning list change.
 */
using System;
using System.IO;
using System.Net;
using System.Xml;
using Dalronia.Core;
using Dalronia.Css;

namespace Dalronia.HtmlToFo
{
	internal class StyleElementConverter
	{
		public StyleElementConverter()
		{
		}

		public static void Convert(XmlReader reader, FoXmlWriter writer)
		{
			writer.PushElement(reader.Name);
			string type = reader.GetAttribute("type");
			bool flag = false;
			// The checks are substring matches, so "text/css" passes, and so does any type
			// containing "text", such as "text/javascript".
			if (type == null || type.IndexOf("text") != -1 || type.IndexOf("css") != -1) flag = true;
			// An unsupported type is read through to its end tag and discarded, so the caller
			// resumes after the element.
			if (!flag)
			{
				reader.MoveToElement();
				if (!reader.IsEmptyElement) 
				{
					while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().ToLower().Equals("style")))
					{
						if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("style")) break;
					}
				}
				writer.PopElement();
				return;
			}
			reader.MoveToElement();
			if (!reader.IsEmptyElement) 
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.LocalName.ToLower().Equals("style")))
				{
					// Comment nodes are read as well, so CSS wrapped in a comment inside the style
					// element is still parsed.
					if (XmlNodeType.CDATA == reader.NodeType || XmlNodeType.Text == reader.NodeType || XmlNodeType.Comment == reader.NodeType)
					{
						if (reader.Value != "")
						{
							string style_text = reader.Value;

							// Each pass removes one @import from style_text. Once none remain, the
							// rest is parsed and style_text is set to null, which ends the loop.
							while(style_text != null)
							{
								int index = style_text.IndexOf("@import");
								if (index == -1)
								{
									// общий случай
									Uri doc_uri = writer.BaseUri;
									CssClassCollection style_container = null;
									if (doc_uri != null)
									{
										// The document's absolute URI is passed when it is known.
										style_container = new CssClassCollection(style_text, true, doc_uri.AbsoluteUri);
									}
									else
									{
										style_container = new CssClassCollection(style_text, true);
									}

									// New rules are merged into any existing stylesheet
									// collection, and the merged result replaces it.
									if (writer.Stylesheets != null)
									{
										CssClassCollection new_container = writer.Stylesheets.Merge(style_container);
										writer.Stylesheets = new_container;
									}
									else
									{
										if (style_container != null)
											writer.Stylesheets = style_container;
									}

									style_text = null;
								}
								else
								{
									Uri doc_uri = writer.BaseUri;

									int end = style_text.IndexOf(";", index);
									if (end == -1) end = style_text.Length;
									// For "@import \"a.css\"; p{}", index is 0 and end is 15. The
									// substring from 7 with length 8 becomes "a.css" once the
									// quotes are removed and the text is trimmed.
									string src = style_text.Substring(index + 7, end - index - 7);

									// Removes the rule through its semicolon. When no semicolon
									// exists, end equals Length and Math.Min keeps the count
									// within the string.
									style_text = style_text.Remove(index, Math.Min(end - index + 1, style_text.Length - index));

									src = src.Replace("\"", "");
									src = src.Trim();
									string source = HtmlElementHelpers.ResolveUrl(writer, src);
									string source_to_msg = source;
										
									if (doc_uri != null || source.IndexOf("http://") != -1)
									{
										// URL может быть только, если
										// 1. документ взят по URL-у
										// 2. внутри путь в формате URL-а

										try
										{
											Uri target = new Uri(source, true);
											WebRequest request = WebRequest.Create(target);
											WebResponse response = request.GetResponse();
											Stream stream = response.GetResponseStream();

											CssClassCollection doc_container = new CssClassCollection(stream, true, 
												source, writer.config.MediaType);

											if (writer.Stylesheets != null)
											{
												CssClassCollection new_container = writer.Stylesheets.Merge(doc_container);
												writer.Stylesheets = new_container;
											}
											else
											{
												writer.Stylesheets = doc_container;
											}
										}
										catch(Exception ex)
										{
											writer.ConversionContext.Warnings.Add(new Warning("there is no such link", "Dalronia.XHTML", WarningLocation.Create(writer, source_to_msg)));
										}
									}

										// локальный файл //
									else if (File.Exists(source))
									{
										FileStream stream = new FileStream(source, FileMode.Open, FileAccess.Read);
										CssClassCollection doc_container = new CssClassCollection(stream, true, 
											writer.config.MediaType);

										if (writer.Stylesheets != null)
										{
											CssClassCollection new_container = writer.Stylesheets.Merge(doc_container);
											writer.Stylesheets = new_container;
										}
										else
										{
											writer.Stylesheets = doc_container;
										}
									}
									else
									{
										// сообщаем что ссылка отсутствует //
										writer.ConversionContext.Warnings.Add(new Warning("there is no such link", "Dalronia.XHTML", WarningLocation.Create(writer, source_to_msg)));
									}

								}
							}
						}
					}
				}
			}
			writer.PopElement();
		}
	}
}
