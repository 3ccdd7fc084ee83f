/*
 * Turns a symbol's run formatting into XSL-FO attributes and writes one fo:character for it. The
 * constructor clears all formatting fields. ReadCharacter then fills them from the RunProperties
 * and the reader's w:font attribute, writes the element, and calls WriteCharacterAttributes to
 * emit each field that is set. Text decoration is moved onto an enclosing fo:inline when present.
 * GetColor exposes the color found.
 */
namespace Dalronia.WordML {
	/// <summary>
	/// The constructor does all the reading and writing, so a caller keeps the object only to call
	/// GetColor.
	/// </summary>
	internal class CharacterWriter {
		public CharacterWriter(WordMlReader reader, FoWriter auxWriter, FoWriter writer, RunProperties runProperties) {
			InitializeCharacterState();
			ReadCharacter(reader, auxWriter, writer, runProperties);
		}
		/// <summary>
		/// Each property is used only when both the property object and its value are present. A
		/// null runProperties skips all of them, including the w:font override, so the output
		/// carries no formatting from the run.
		/// </summary>
		protected void ReadCharacter(WordMlReader reader, FoWriter auxWriter, FoWriter writer, RunProperties runProperties) {
			if ((runProperties != null)) {
				if (runProperties.GetBold() != null) {
					// The exact string "on" is compared, so null or any other value leaves the
					// field unset.
					if (runProperties.GetBold().GetValue() == "on") {
						fontWeight = "bold";
					}
				}
				if (runProperties.GetItalic() != null) {
					if (runProperties.GetItalic().GetValue() == "on") {
						fontStyle = "italic";
					}
				}
				// Strike values are appended after a space. For example, single underline plus
				// strike yields "underline line-through".
				if (runProperties.GetUnderline() != null) {
					// Values other than single, words and double add nothing. C# treats a null
					// string as empty in concatenation, so the first piece is added with no
					// leading text.
					if (runProperties.GetUnderline().GetValue() == "single") {
						textDecoration += "underline";
					}
					if (runProperties.GetUnderline().GetValue() == "words") {
						textDecoration += "underline";
						// Under XSL-FO, score-spaces false keeps the underline off the spaces,
						// giving word-only underlining.
						scoreSpaces = "false";
					}
					if (runProperties.GetUnderline().GetValue() == "double") {
						textDecoration += "underline-double";
					}
				}
				if (runProperties.GetColor() != null) {
					// An auto color leaves color null, so no color attribute is written and
					// GetColor returns null.
					if (!runProperties.GetColor().GetIsAuto()) {
						color = runProperties.GetColor().GetValue();
					}
				}
				if (runProperties.GetFontFamily() != null) {
					if (runProperties.GetFontFamily().GetValue() != null) {
						fontFamily = runProperties.GetFontFamily().GetValue();
					}
				}
				if (runProperties.GetCaps() != null) {
					if (runProperties.GetCaps().GetValue() == "on") {
						textTransform = "uppercase";
					}
				}
				if (runProperties.GetSmallCaps() != null) {
					if (runProperties.GetSmallCaps().GetValue() == "on") {
						textTransform = "uppercase";
					}
				}
				if (runProperties.GetStrike() != null) {
					if (runProperties.GetStrike().GetValue() == "on") {
						textDecoration += (textDecoration != null ? " " : "") + "line-through";
					}
				}
				if (runProperties.GetDoubleStrike() != null) {
					if (runProperties.GetDoubleStrike().GetValue() == "on") {
						textDecoration += (textDecoration != null ? " " : "") + "line-through-double";
					}
				}
				if (runProperties.GetShadow() != null) {
					if (runProperties.GetShadow().GetValue() == "on") {
						// Shadow parts build one list. Shadow alone gives "1pt 1pt grey ", and
						// shadow plus emboss gives "1pt 1pt grey , 0.2px 0px grey ". The comma is
						// added only after an earlier part.
						textShadow += "1pt 1pt grey ";
					}
				}
				if (runProperties.GetEmboss() != null) {
					if (runProperties.GetEmboss().GetValue() == "on") {
						if (textShadow != null) {
							textShadow += ", 0.2px 0px grey ";
						} else {
							textShadow += "0.2px 0px grey ";
						}
					}
				}
				if (runProperties.GetImprint() != null) {
					if (runProperties.GetImprint().GetValue() == "on") {
						// Imprint uses the negative offset, so emboss plus imprint gives "0.2px
						// 0px grey , -0.2px 0px grey ".
						if (textShadow != null) {
							textShadow += ", -0.2px 0px grey ";
						} else {
							textShadow += "-0.2px 0px grey ";
						}
					}
				}
				if (runProperties.GetVanish() != null) {
					if (runProperties.GetVanish().GetValue() == "on") {
						visibility = "hidden";
					}
				}
				if (runProperties.GetSpacing() != null) {
					if (runProperties.GetSpacing().GetValue() != null) {
						letterSpacing = runProperties.GetSpacing().GetValue();
					}
				}
				if (runProperties.GetBorder() != null) {
					if (runProperties.GetBorder().GetValue() != null) {
						borderStyle = runProperties.GetBorder().GetValue();
					}
					if (runProperties.GetBorder().GetColor() != null) {
						borderColor = runProperties.GetBorder().GetColor();
					}
					if (runProperties.GetBorder().GetSize() != null) {
						borderWidth = runProperties.GetBorder().GetSize();
					}
				}
				if (runProperties.GetHighlight() != null) {
					if (runProperties.GetHighlight().GetValue() != null) {
						backgroundColor = runProperties.GetHighlight().GetValue();
					}
				}
				if (runProperties.GetShading() != null) {
					if (runProperties.GetShading().GetPattern() != null) {
						// Shading sets the background only when no highlight set it above, so
						// highlight wins when both exist. The shading color is taken only when a
						// pattern is present.
						if (backgroundColor == null) {
							backgroundColor = runProperties.GetShading().GetColor();
						}
					}
				}
				if (runProperties.GetVerticalAlignment() != null) {
					if (runProperties.GetVerticalAlignment().GetValue() != null) {
						baselineShift = runProperties.GetVerticalAlignment().GetValue();
					}
				}
				if (runProperties.GetPosition() != null) {
					if (runProperties.GetPosition().GetValue() != null) {
						position = runProperties.GetPosition().GetValue();
					}
				}
				if (runProperties.GetFontSize() != null) {
					if (runProperties.GetFontSize().GetValue() != null) {
						fontSize = runProperties.GetFontSize().GetValue();
					}
				}
				if (runProperties.GetLanguage() != null) {
					if (runProperties.GetLanguage().GetValue() != null) {
						language = runProperties.GetLanguage().GetValue();
					}
				}
				// The symbol element's own w:font attribute overrides any font family from the run
				// properties. An empty attribute is ignored.
				System.String font = reader.GetAttribute("w:font");
				if (font != null && font.Length != 0) {
					fontFamily = font;
				}
			}
			bool inlineOpened = false;
			// The decoration goes on a wrapping fo:inline and the field is then cleared, so
			// WriteCharacterAttributes does not write it again on fo:character.
			if (textDecoration != null) {
				writer.WriteStartElement("fo:inline");
				inlineOpened = true;
				writer.WriteAttributeString("text-decoration", textDecoration);
				textDecoration = null;
			}
			writer.WriteStartElement("fo:character");
			WriteCharacterAttributes(writer);
			System.String character = null;
			character = reader.GetAttribute("w:char");
			// Only an all-hex code is written, as a raw character reference. For example, "F0B7"
			// becomes "&#xF0B7;". A non-hex value is left out so no invalid entity is produced.
			if (character != null && character.Length != 0 && IsHexNumber(character)) {
				writer.WriteStartAttribute("character", null);
				writer.WriteRaw("&#x" + character + ";");
				writer.WriteEndAttribute();
			}
			// With a wrapper two elements are open, so two end calls close fo:character and then
			// fo:inline. Without one, only the call below runs.
			if (inlineOpened) {
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
			// Leaves the reader on the element node for the calling loop to continue from.
			reader.MoveToElement();
		}
		/// <summary>
		/// Writes one attribute per non-null field. A null field writes nothing.
		/// </summary>
		protected void WriteCharacterAttributes(FoWriter writer) {
			if ((fontWeight != null)) {
				writer.WriteAttributeString("font-weight", fontWeight);
			}
			if ((fontStyle != null)) {
				writer.WriteAttributeString("font-style", fontStyle);
			}
			if ((fontFamily != null)) {
				writer.WriteAttributeString("font-family", fontFamily);
			}
			if ((fontSize != null)) {
				// Superscript and subscript shrink the text. A fontSize of "24" with
				// baseline-shift super is written as "24*0.7", and with no font size the fallback
				// is "0.7em".
				if (baselineShift == "super" || baselineShift == "sub") {
					writer.WriteAttributeString("font-size", fontSize + "*0.7");
				} else {
					writer.WriteAttributeString("font-size", fontSize);
				}
			} else if (baselineShift == "super" || baselineShift == "sub") {
				writer.WriteAttributeString("font-size", "0.7em");
			}
			if ((baselineShift != null)) {
				writer.WriteAttributeString("baseline-shift", baselineShift);
			}
			if ((position != null)) {
				// The position is negated inside parentheses, so "6" is written as "-(6)".
				writer.WriteAttributeString("alignment-adjust", "-(" + position + ")");
			}
			if ((textShadow != null)) {
				writer.WriteAttributeString("text-shadow", textShadow);
			}
			if ((textTransform != null)) {
				writer.WriteAttributeString("text-transform", textTransform);
			}
			if ((textDecoration != null)) {
				writer.WriteAttributeString("text-decoration", textDecoration);
			}
			if ((scoreSpaces != null)) {
				writer.WriteAttributeString("score-spaces", scoreSpaces);
			}
			if ((borderStyle != null)) {
				writer.WriteAttributeString("border-style", borderStyle);
			}
			if ((borderWidth != null)) {
				writer.WriteAttributeString("border-width", borderWidth);
			}
			if ((borderColor != null)) {
				writer.WriteAttributeString("border-color", borderColor);
			}
			if ((backgroundColor != null)) {
				writer.WriteAttributeString("background-color", backgroundColor);
			}
			if ((color != null)) {
				writer.WriteAttributeString("color", color);
			}
			if ((visibility != null)) {
				writer.WriteAttributeString("visibility", visibility);
			}
			if ((letterSpacing != null)) {
				writer.WriteAttributeString("letter-spacing", letterSpacing);
			}
			if ((language != null)) {
				writer.WriteAttributeString("language", language);
			}
		}
		public string GetColor() {
			return color;
		}
		/// <summary>
		/// Uri.IsHexDigit accepts 0-9, a-f and A-F, so "F0B7" passes and "F0G7" fails. An empty
		/// string returns true, which is why the caller checks the length first.
		/// </summary>
		private static bool IsHexNumber(string value) {
			foreach (char c in value) {
				if (!System.Uri.IsHexDigit(c))
					return false;
			}
			return true;
		}
		/// <summary>
		/// Null means "not set" for each of these fields, and that is what stops
		/// WriteCharacterAttributes from writing the attribute.
		/// </summary>
		protected void InitializeCharacterState() {
			fontWeight = null;
			fontStyle = null;
			fontFamily = null;
			fontSize = null;
			baselineShift = null;
			textShadow = null;
			textTransform = null;
			textDecoration = null;
			scoreSpaces = null;
			borderStyle = null;
			borderWidth = null;
			borderColor = null;
			backgroundColor = null;
			color = null;
			visibility = null;
			letterSpacing = null;
			language = null;
		}
		private string fontWeight;
		private string fontStyle;
		private string fontFamily;
		private string fontSize;
		private string baselineShift;
		private string position;
		private string textShadow;
		private string textTransform;
		private string textDecoration;
		private string scoreSpaces;
		private string borderStyle;
		private string borderWidth;
		private string borderColor;
		private string backgroundColor;
		private string color;
		private string visibility;
		private string letterSpacing;
		private string language;
	}
}
