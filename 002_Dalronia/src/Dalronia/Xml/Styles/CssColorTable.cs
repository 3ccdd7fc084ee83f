/*
 * Builds a static table of named colours from each embedded resource whose name ends in
 * "CssColors.xml". It checks for an svg-colors root, then adds one entry per color element that
 * has both a name and a value attribute. The value text is parsed by GetColorValue into an sRGB
 * ColorValue.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Dalronia.Collections;
using Dalronia.Drawing.Colors;

namespace Dalronia.Xml.Styles
{
	public static class CssColorTable
	{
		public static StringKeyDictionary<ColorValue> Colors;

		static CssColorTable() {
			// The table is filled in the static constructor, so it is complete before any code can
			// read Colors.
			Colors = new StringKeyDictionary<ColorValue>(150, false);

			foreach (var fileName in Assembly.GetExecutingAssembly().GetManifestResourceNames())
				if (fileName.EndsWith("CssColors.xml"))
				{
					var reader = XmlReader.Create(Assembly.GetExecutingAssembly().GetManifestResourceStream(fileName));
					try {
						// НАЙДЕМ ЭЛЕМЕНТ С КОРНЕМ
						while (reader.NodeType != XmlNodeType.Element)
							if (!reader.Read())
								throw new InvalidOperationException("Invalid CssColors.xml resource - no root element.");
						// An exception thrown here escapes the static constructor, so the first
						// use of CssColorTable fails with a TypeInitializationException.
						if (reader.LocalName != "svg-colors")
							throw new InvalidOperationException("Invalid CssColors.xml resource - invalid root element.");
						if (reader.IsEmptyElement)
							throw new InvalidOperationException("Invalid CssColors.xml resource - empty root element.");

						bool moreData = reader.Read();
						while (moreData) {
							switch (reader.NodeType) {
								case XmlNodeType.Element:
									if (reader.LocalName == "color") {
										string name = null;
										ColorValue value = null;

										if (reader.MoveToFirstAttribute()) {
											do {
												switch(reader.LocalName) {
													case "name":
														name = reader.Value;
														break;
													case "value":
														value = GetColorValue(reader.Value);
														break;
												}
											} while (reader.MoveToNextAttribute());
										}

										// A color element that lacks either attribute is skipped
										// silently.
										if (name != null && value != null)
											Colors.Add(name, value);
									}
									// Skip moves past the element and any child content; an empty
									// element is passed with a single Read.
									if (!reader.IsEmptyElement)
										reader.Skip();
									else
										reader.Read();
									break;

								// Child elements are passed over by Skip, so the first EndElement
								// met here belongs to the root and ends the loop.
								case XmlNodeType.EndElement:
									moreData	= false;
									reader.Read();
									break;

								default:
									reader.Read();
									break;
							}
						}
					}
					finally {
						if (reader != null)
							reader.Dispose();
					}
				}
		}

		/// <summary>
		/// Reads "rgb(r,g,b)" with integer channels and scales each channel by 1/255; for example,
		/// "rgb(255,128,0)" gives 1.0, about 0.502 and 0.0. Any other text, or a value that fails
		/// to parse, gives white (1, 1, 1).
		/// </summary>
		private static ColorValue GetColorValue(ParseContext text)
		{
			Int32 offset = 0;
			if (text.StartsWith("rgb(", offset)) {
				offset += 4;
				Int32 red, green, blue;
				if (text.TryReadInteger(ref offset, out red) &&
					text.SkipSeparator(',', ref offset) &&
					text.TryReadInteger(ref offset, out green) &&
					text.SkipSeparator(',', ref offset) &&
					text.TryReadInteger(ref offset, out blue) &&
					text[offset] == ')') {
					return new ColorValue(SRgbColorSpace.Instance, (red / 255.0),
						(green / 255.0), (blue / 255.0));
				}
			}
			return new ColorValue(SRgbColorSpace.Instance, 1.0, 1.0, 1.0);
		}
	}
}
