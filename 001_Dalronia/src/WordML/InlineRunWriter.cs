/*
 * Turns one WordprocessingML run into XSL-FO markup. InlineRunWriter first copies the run's
 * properties into string fields. It then reads the run's text nodes from the reader up to the
 * closing t element, writing them into a private buffer. Last, it emits one fo:inline: attributes
 * built from those fields first, then the buffered text. TabRunWriter collects the same kind of
 * properties for a tab and writes a dalronia:tab marker framed by carriage-return character
 * references. Both classes do all their work in the constructor, and they read and change flags
 * and fields on the shared WordMlReader as they go.
 */
using System;
using System.Xml;
using System.IO;

namespace Dalronia.WordML
{
	/// <summary>
	/// Each instance handles exactly one run, because the constructor calls WriteRun once; the
	/// other members only support that call.
	/// </summary>
	internal class InlineRunWriter
	{

		/// <summary>
		/// Each formatting field holds a ready XSL-FO attribute value or null; ApplyStyleAttributes
		/// writes an attribute only for a non-null field.
		/// </summary>
		private string fontWeight = null;
		private string fontStyle = null;
		private string fontFamily = null;
		private string fontSize = null;
		private string verticalAlignment = null;
		private string position = null;
		private string textShadow = null;
		private string textTransform = null;
		private string textDecoration = null;
		private string scoreSpaces = null;
		private string borderStyle = null;
		private string borderWidth = null;
		private string borderColor = null;
		private string backgroundColor = null;
		private string color = null;
		private string visibility = null;
		private string letterSpacing = null;
		/// <summary>
		/// Set only in the right-to-left branch; any non-null value makes ApplyStyleAttributes
		/// write direction rtl and unicode-bidi embed rather than the value itself.
		/// </summary>
		private string rtl = null;
		private string language = null;
		
		private string kerning = null;

		/// <summary>
		/// Set while the text is read, not by the property pass, and turned into white-space pre on
		/// the inline.
		/// </summary>
		private bool preserveWhiteSpace = false;

		public InlineRunWriter(WordMlReader reader, FoWriter container, FoWriter output, RunProperties runProperties, DocumentField field)
		{
			// Clears the formatting fields so WriteRun starts from an unformatted run.
			ResetProperties();
			WriteRun(reader, container, output, runProperties, field);
		}

		protected void WriteRun(WordMlReader reader, FoWriter container, FoWriter output, RunProperties runProperties, DocumentField field)
		{
			// Text goes to this buffer, not straight to output, because reading it can still
			// change textDecoration and preserveWhiteSpace. Those values feed attributes of the
			// fo:inline, which must be written before any of its content.
			System.IO.StringWriter builder = new System.IO.StringWriter();
			FoWriter textWriter = new FoWriter(builder);			

			// smallCaps switches on the per-character loop, multiLine comes from w:multiLine, and
			// rightToLeft picks complex-script properties.
			bool smallCaps = false;
			bool multiLine = false;
			bool rightToLeft = false;
			
			if (runProperties != null)
			{
				if (runProperties.GetRtl() != null)
				{
					// Right-to-left handling applies only when the reader is not emitting links
					// and the rtl value is exactly "on".
					if (!reader.emitLinks && runProperties.GetRtl().GetValue() == "on")
					{
						rightToLeft = true;
						rtl = runProperties.GetRtl().GetValue(); //w:bidi
					}					
				}

				// For a right-to-left run, bold, italic, size and font come from the
				// complex-script properties. For example, with rtl on, fontFamily is
				// GetComplexScriptFont() and the plain font value is ignored.
				if(!rightToLeft)
				{
					
					if (runProperties.GetBold() != null)
					{
						if (runProperties.GetBold().GetValue() == "on")
						{
							fontWeight = "bold";
						}
					}
					if (runProperties.GetItalic() != null)
					{
						if (runProperties.GetItalic().GetValue() == "on")
						{
							fontStyle = "italic";
						}
					}
					if (runProperties.GetFontSize() != null)
					{
						if (runProperties.GetFontSize().GetValue() != null)
						{
							fontSize = runProperties.GetFontSize().GetValue();
						}
					}
					if (runProperties.GetFontFamily() != null)
					{
						if (runProperties.GetFontFamily().GetValue() != null)
						{
							fontFamily = runProperties.GetFontFamily().GetValue();
						}
					}
				} else
				{
					if (runProperties.GetBoldComplexScript() != null)
					{
						if (runProperties.GetBoldComplexScript().GetValue() == "on")
						{
							fontWeight = "bold";
						}
					}
					if (runProperties.GetItalicComplexScript() != null)
					{
						if (runProperties.GetItalicComplexScript().GetValue() == "on")
						{
							fontStyle =	"italic";
						}
					}
					if (runProperties.GetFontSizeComplexScript() != null)
					{
						if (runProperties.GetFontSizeComplexScript().GetValue() != null)
						{
							fontSize = runProperties.GetFontSizeComplexScript().GetValue();
						}
					}
					if (runProperties.GetFontFamily() != null)
					{
						if (runProperties.GetFontFamily().GetComplexScriptFont() != null)
						{
							fontFamily = runProperties.GetFontFamily().GetComplexScriptFont();
						}
					}

				}

				// Maps underline values to text-decoration; "words" also sets score-spaces false
				// so spaces between words are not underlined.
				if (runProperties.GetUnderline() != null)
				{
					if (runProperties.GetUnderline().GetValue() == "single")
					{
						// textDecoration starts as null, and null += "underline" gives
						// "underline". Later values are appended after a space.
						textDecoration +=	"underline";
					}
					if (runProperties.GetUnderline().GetValue() == "words")
					{
						textDecoration +=	"underline";
						scoreSpaces = "false";
					}
					if (runProperties.GetUnderline().GetValue() == "double")
					{
						textDecoration +=	"underline-double";
					}
					if (runProperties.GetUnderline().GetValue() == "none")
					{
						textDecoration +=	"none";
					}
					// An underline with no value, or no underline at all, clears the reader's
					// shared emitSpans flag.
					if (runProperties.GetUnderline().GetValue() == null)
					{
						reader.emitSpans = false;
					}
				}else
				{
					reader.emitSpans = false;
				}

				if (runProperties.GetColor() != null)
				{
					if (!runProperties.GetColor().IsAuto())
					{
						color = runProperties.GetColor().GetValue();
					}
				}
				if (runProperties.GetCaps() != null)
				{
					if (runProperties.GetCaps().GetValue() == "on")
					{		
						textTransform =	"uppercase";
					}
				}

				// Small caps sets uppercase on the whole inline and also turns on the
				// per-character loop below, which shrinks letters that were lowercase.
				if (runProperties.GetSmallCaps() != null)
				{
					if (runProperties.GetSmallCaps().GetValue() == "on")
					{
						textTransform = "uppercase";
						smallCaps = true;
					}
				}
				if (runProperties.GetStrike() != null)
				{
					if (runProperties.GetStrike().GetValue() == "on")
					{
						// Decorations are space-separated: single underline plus strike gives
						// "underline line-through".
						textDecoration +=	(textDecoration != null ? " " : "") + "line-through";
					}

				}
				if (runProperties.GetDoubleStrike() != null)
				{
					if (runProperties.GetDoubleStrike().GetValue() == "on")
					{
						textDecoration +=	(textDecoration != null ? " " : "") + "line-through-double";

					}
				}
				// Shadow parts are joined with commas: shadow plus emboss gives "1pt 1pt grey ,
				// 0.2px 0px grey ".
				if (runProperties.GetShadow() != null)
				{
					if (runProperties.GetShadow().GetValue() == "on")
					{
						textShadow +=	"1pt 1pt grey ";	
					}
				}
				if (runProperties.GetEmboss() != null)
				{
					if (runProperties.GetEmboss().GetValue() == "on")
					{
						if (textShadow != null)
						{
							textShadow +=	", 0.2px 0px grey ";
						}else
						{
							textShadow +=	"0.2px 0px grey ";
						}
					}
				}
				if (runProperties.GetImprint() != null)
				{
					if (runProperties.GetImprint().GetValue() == "on")
					{
						if (textShadow != null)
						{
							textShadow +=	", -0.2px 0px grey ";
						}else
						{
							textShadow +=	"-0.2px 0px grey ";
						}
					}
				}
				if (runProperties.GetVanish() != null)
				{
					if (runProperties.GetVanish().GetValue() == "on")
					{
						visibility = "hidden";
					}

				}
				if (runProperties.GetSpacing() != null)
				{
					if (runProperties.GetSpacing().GetValue() != null)
					{
						letterSpacing = runProperties.GetSpacing().GetValue();
					}
				}
				if (runProperties.GetBorder() != null)
				{
					if (runProperties.GetBorder().GetValue() != null)
					{
						borderStyle = runProperties.GetBorder().GetValue();
					}
					if (runProperties.GetBorder().GetColor() != null)
					{
						borderColor = runProperties.GetBorder().GetColor();
					}
					if (runProperties.GetBorder().GetSize() != null)
					{
						borderWidth = runProperties.GetBorder().GetSize();
					}
				}
				if (runProperties.GetHighlight() != null)
				{
					if (runProperties.GetHighlight().GetValue() != null)
					{
						backgroundColor = runProperties.GetHighlight().GetValue();
					}
				}
				// Highlight takes precedence; shading colour is used only when shading has a fill
				// and no highlight already set backgroundColor.
				if (runProperties.GetShading() != null)
				{
					if (runProperties.GetShading().GetFill() != null)
					{
						if (backgroundColor == null)
						{
							backgroundColor = runProperties.GetShading().GetColor();
						}
					}
				}
				if (runProperties.GetVerticalAlignment() != null)
				{
					if (runProperties.GetVerticalAlignment().GetValue() != null)
					{
						verticalAlignment = runProperties.GetVerticalAlignment().GetValue();
					}
				}

				if (runProperties.GetPosition() != null)
				{
					if (runProperties.GetPosition().GetValue() != null)
					{
						position = runProperties.GetPosition().GetValue();
					}
				}
				if (runProperties.GetLanguage() != null)
				{
					if (runProperties.GetLanguage().GetValue() != null)
					{
						language = runProperties.GetLanguage().GetValue(); 

					}
				}
				
				if (runProperties.GetKerning() != null)
				{
					if (runProperties.GetKerning().GetValue() != null)
					{
						kerning = runProperties.GetKerning().GetValue(); 
					}
				}

			}

			// Read on the reader's current node before MoveToElement, so it is the attribute of
			// the element the reader was left on.
			if (reader.GetAttribute("w:multiLine") == "1")
			{
				multiLine = true;
			}

			bool isEmpty = true;
			// Moves back from any attribute to its element so IsEmptyElement describes the element
			// itself.
			reader.MoveToElement(); 
			
			if (!reader.IsEmptyElement)
			{
				// Reads nodes until the end tag named t or the end of input; each pass handles one
				// text-like node.
				while ((reader.Read()) && ((reader.NodeType != XmlNodeType.EndElement) || (!reader.LocalName.Equals( "t" )))) 
				{
					// Any node read, even markup, counts as content, so isEmpty stays true only
					// for an element with nothing inside.
					isEmpty = false;
					if ((XmlNodeType.CDATA==reader.NodeType) ||
						(XmlNodeType.Entity==reader.NodeType) ||
						(XmlNodeType.EntityReference==reader.NodeType) ||
						(XmlNodeType.Text==reader.NodeType) ||
						(XmlNodeType.SignificantWhitespace==reader.NodeType) ||
						(XmlNodeType.Whitespace==reader.NodeType))
					{						
						string text = reader.ReadString();						                   
						// A whitespace-only text drops all decoration, so a blank run is written
						// without underline or strike.
						if (text.Trim() == "")
						{
							textDecoration = null;						
						}
						bool writeRaw = false;
						if ((field != null) && 
							(reader.config != null) &&
							(reader.config.FieldData != null))
						{
							// With field data present, a lone opening or closing guillemet is
							// removed rather than printed.
							if (text == "«" || text == "»")
								text = "";
							// For a field named Name, the texts "Name", "Name»", "«Name»" and
							// "«Name" are all replaced by the field result, as is any text when
							// the field is recognized.
							if ((text == field.GetFieldName())||
								(text == field.GetFieldName() +"»")||
								(text == "«"+field.GetFieldName() +"»")||
								(text == "«"+field.GetFieldName())||
								(field.IsRecognized))
							{
								text = field.GetResult();
								// Results of field types 1 and 2 go out through WriteRaw,
								// unescaped.
								if (field.GetType() == 2 || field.GetType() == 1)
									writeRaw =	true;
							}
						}
						else if (field != null && field.HasPageField)
						{
							text = field.GetResult();
							writeRaw = true;
							smallCaps = false;
						}
                        // Inside a note the text is also appended to imageRegistry.Author, so that
                        // value grows run by run.
                        if (reader.isInNote)
                            reader.imageRegistry.Author = reader.imageRegistry.Author + text;
						
						// A tab forces the escaped path, since only that path turns tabs into
						// dalronia:tab markers.
						if (text.IndexOf("\t") != -1)
							writeRaw = false;
						// A carriage return anywhere but at the start keeps white space; a leading
						// one alone does not.
						if (text.IndexOf("\r") != -1 && !text.StartsWith("\r"))
							preserveWhiteSpace = true;
						if (text.IndexOf("\n") != -1)
						{
							//внутри параграфа устанавливаем правило
							//преобразования пробелов
							if (multiLine)//w:multiLine=1
								preserveWhiteSpace = true;
						}

						if (!smallCaps)
						{
							if (writeRaw)
							{
								textWriter.WriteRaw(text);
							}
							else
							{
								// Splits the text at each tab. For "a\tb": writes "a", then the
								// framed tab marker, then "b". For "\t" only the marker is
								// written, because empty pieces are skipped.
								int tabIndex = 0;
								bool ok = true;
								while (tabIndex != -1)
								{
									tabIndex = text.IndexOf("\t");
									if (tabIndex != -1)
									{
										string s = text.Substring(0, tabIndex);
										text = text.Remove(0, tabIndex+1);
										if (s.Length != 0)
										{
											textWriter.WriteString(s);											
										}
										textWriter.WriteRaw("&#013;<dalronia:tab/>&#013;");
										ok = false;
									}
								}
								// Text without tabs is always written, even when empty; after a
								// tab, only a non-empty remainder is written.
								if (ok || text.Length != 0)
									textWriter.WriteString(text);
							}
						
						}
						else 
						{
							// Each character gets its own fo:inline. For "Ab", "A" equals its
							// upper form and stays full size, while "b" is uppercased at 0.7em,
							// giving the small-caps look.
							string s = text;
							string upper = s.ToUpper();
							for(int i = 0; i< s.Length; i++)
							{
								char c = s[i];
								string ss = c.ToString();
								if (ss == upper[i].ToString())
								{									
									textWriter.WriteStartElement("fo:inline");
									// Letter-spacing is left off the last character so no spacing
									// trails after the run.
									if (i < s.Length-1 && letterSpacing != null)
										textWriter.WriteAttributeString("letter-spacing", letterSpacing);
									textWriter.WriteAttributeString("text-transform", "uppercase");
									textWriter.WriteString(ss);
									textWriter.WriteEndElement();									
								}
								else
								{
									textWriter.WriteStartElement("fo:inline");
									if (i < s.Length-1 && letterSpacing != null)
										textWriter.WriteAttributeString("letter-spacing", letterSpacing);
									textWriter.WriteAttributeString("text-transform", "uppercase");
									textWriter.WriteAttributeString("font-size", "0.7em");
									textWriter.WriteString(ss);
									textWriter.WriteEndElement();
								}
							}
						}

						// When the reader sits on an entity node after ReadString, it is written
						// as an entity reference by name.
						if ((XmlNodeType.EntityReference==reader.NodeType) ||
							(XmlNodeType.Entity==reader.NodeType))
						{
							textWriter.WriteEntityRef(reader.Name);
						}
					}

					
					// Stops right on the closing t tag so the reader is left there for the caller.
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.Equals("t"))
					{						
						break;
					}
				}
			}

			if (isEmpty)
			{
				reader.pageCount = 1;//на случай если блок пустой
			}

			// The output inline is written only now, so its attributes reflect everything learned
			// while reading the text.
			output.WriteStartElement("fo:inline");
			if (textDecoration != null)
			{
				// Underlined or struck runs get tiny start and end padding.
				if (textDecoration.IndexOf("underline") != -1 || textDecoration.IndexOf("line-through") != -1)
				{
					output.WriteAttributeString("padding-start", "0.01pt");
					output.WriteAttributeString("padding-end", "0.01pt");
				}
			}

			// Silver background is added only when the nesting tracker is active, at most one end
			// is pending, the tracker's type is 7 and bookmarks are not being emitted.
			if (reader.GetNestingTracker().IsActive && reader.pendingEndCount <= 1 && (reader.GetNestingTracker()).GetType() == 7 && !reader.emitBookmarks)
			{
				output.WriteAttributeString("background-color", "silver");
			}

			// All attributes, including style and line-height, must come before WriteOpenBookmarks
			// and the raw text, because attributes cannot follow element content.
			ApplyStyleAttributes(output);
			output.WriteAttributeString("style", reader.currentFieldCode);
			output.WriteAttributeString("line-height", WordBootstrap.LineHeight);

			// Open bookmarks go inside the inline, ahead of the buffered text.
			reader.WriteOpenBookmarks(output, WordBootstrap.LineHeight);
			if (builder.ToString() != null && builder.ToString().Length != 0)
			{
				output.WriteRaw(builder.ToString());	
			}
			
			output.WriteEndElement();
		}

		/// <summary>
		/// Writes one attribute for each non-null formatting field; fields set to null produce
		/// nothing.
		/// </summary>
		protected void ApplyStyleAttributes(FoWriter target)
		{
			if (fontWeight != null)
			{
				target.WriteAttributeString("font-weight", fontWeight);
			}
			if (fontStyle  != null)
			{
				target.WriteAttributeString("font-style", fontStyle );
			}
			if (fontFamily != null)
			{
				target.WriteAttributeString("font-family", fontFamily);
			}			
			if (fontSize != null)
			{
				// Superscript or subscript scales an explicit size as an expression: fontSize
				// "12pt" gives "12pt*0.7". Without a size, 0.7em is used instead.
				if (verticalAlignment == "super" || verticalAlignment == "sub")
					target.WriteAttributeString("font-size", fontSize + "*0.7");
				else
					target.WriteAttributeString("font-size", fontSize );
			}
			else if (verticalAlignment == "super" || verticalAlignment == "sub")
			{
				target.WriteAttributeString("font-size", "0.7em");
			}
						
			if (verticalAlignment != null)
			{
				target.WriteAttributeString("baseline-shift", verticalAlignment);
			}
			if (position != null)
			{
				// The position value is negated inside an expression: "3pt" becomes "-(3pt)".
				target.WriteAttributeString("alignment-adjust", "-(" + position + ")");
			}
			if (textShadow != null)
			{
				target.WriteAttributeString("text-shadow", textShadow);
			}
			if (textTransform != null)
			{
				target.WriteAttributeString("text-transform", textTransform);
			}
			
			if (textDecoration  != null)
			{
				target.WriteAttributeString("text-decoration", textDecoration);
			}
			if (scoreSpaces != null)
			{
				target.WriteAttributeString("score-spaces", scoreSpaces);
			}
			if (borderStyle != null)
			{
				target.WriteAttributeString("border-style", borderStyle);
			}
			if (borderWidth != null)
			{
				target.WriteAttributeString("border-width", borderWidth);
			}
			if (borderColor != null)
			{
				target.WriteAttributeString("border-color", borderColor);
			}
			if (backgroundColor != null)
			{
				target.WriteAttributeString("background-color", backgroundColor);
			}
			if (color != null)
			{
				target.WriteAttributeString("color", color);
			}
			if (visibility != null)
			{
				target.WriteAttributeString("visibility", visibility);
			}
			if (letterSpacing != null)
			{
				target.WriteAttributeString("letter-spacing", letterSpacing);
			}
			if (language != null)
			{
				target.WriteAttributeString("language", language);
			}
			if(kerning != null)
			{
				// Kerning goes into a dalronia-prefixed attribute, not a standard FO property.
				target.WriteAttributeString("dalronia:use-kerning", kerning);
			}

			if (rtl != null)
			{
				target.WriteAttributeString("direction", "rtl");
				target.WriteAttributeString("unicode-bidi", "embed");
			}

			if (preserveWhiteSpace)
			{
				target.WriteAttributeString("white-space", "pre");
			}
		}

		/// <summary>
		/// Returns the run's colour, or null when the run had none or its colour was auto.
		/// </summary>
		public string GetColor()
		{
			return color;			
		}

		/// <summary>
		/// position and preserveWhiteSpace are not touched here; every other formatting field is
		/// set back to null.
		/// </summary>
		protected void ResetProperties()
		{
			 fontWeight = null;
			 fontStyle= null;
			 fontFamily = null;
			 fontSize = null;
			 verticalAlignment = null;
			 textShadow = null;
			 textTransform = null;
			 textDecoration  = null;
			 scoreSpaces = null;
			 borderStyle = null;
			 borderWidth = null;
			 borderColor = null;
			 backgroundColor = null;
			 color = null;
			 visibility = null;
			 letterSpacing = null;
			 kerning = null;
			 rtl = null;
			 language = null;
		}
	}

	/// <summary>
	/// Формирование элемента t для w:tab
	/// </summary>
	internal class TabRunWriter
	{
		/// <summary>
		/// Same field set as InlineRunWriter, without the rtl and kerning fields and the
		/// preserveWhiteSpace flag.
		/// </summary>
		private string fontWeight = null;
		private string fontStyle = null;
		private string fontFamily = null;
		private string fontSize = null;
		private string verticalAlignment = null;
		private string position = null;
		private string textShadow = null;
		private string textTransform = null;
		private string textDecoration = null;
		private string scoreSpaces = null;
		private string borderStyle = null;
		private string borderWidth = null;
		private string borderColor = null;
		private string backgroundColor = null;
		private string color = null;
		private string visibility = null;
		private string letterSpacing = null;
		private string language = null;


		/// <summary>
		/// One instance writes exactly one tab; tabStops and tabOffset are passed on to WriteTab.
		/// </summary>
		public TabRunWriter(WordMlReader reader, FoWriter output, TabStops tabStops, int tabOffset, RunProperties runProperties)
		{
			ResetProperties();
			WriteTab(reader, output, tabStops,  tabOffset, runProperties);
		}

		/// <summary>
		/// Writes one tab as a dalronia:tab marker framed by carriage-return entities. Of the
		/// formatting collected, only text-decoration is put on the marker.
		/// </summary>
		protected void WriteTab(WordMlReader reader, FoWriter output, TabStops tabStops, int tabOffset, RunProperties runProperties)
		{
			if (runProperties != null)
			{
				if (runProperties.GetBold() != null)
				{
					if (runProperties.GetBold().GetValue() == "on")
					{
						fontWeight = "bold";
					}
				}
				if (runProperties.GetItalic() != null)
				{
					if (runProperties.GetItalic().GetValue() == "on")
					{
						fontStyle = "italic";
					}
				}
				// Only single, words and double are mapped here; unlike InlineRunWriter, there is
				// no "none" case and reader.emitSpans is left alone.
				if (runProperties.GetUnderline() != null)
				{
					if (runProperties.GetUnderline().GetValue() == "single")
					{
						textDecoration +=	"underline";
					}
					if (runProperties.GetUnderline().GetValue() == "words")
					{
						textDecoration +=	"underline";
						scoreSpaces = "false";
					}
					if (runProperties.GetUnderline().GetValue() == "double")
					{
						textDecoration +=	"underline-double";
					}
				}

				if (runProperties.GetColor() != null)
				{
					if (!runProperties.GetColor().IsAuto())
					{
						color = runProperties.GetColor().GetValue();
					}
				}
				if (runProperties.GetFontFamily() != null)
				{
					if (runProperties.GetFontFamily().GetValue() != null)
					{
						fontFamily = runProperties.GetFontFamily().GetValue();
					}
				}
				if (runProperties.GetCaps() != null)
				{
					if (runProperties.GetCaps().GetValue() == "on")
					{		
						textTransform =	"uppercase";
					}
				}

				// Small caps only sets uppercase here; a tab has no characters to shrink.
				if (runProperties.GetSmallCaps() != null)
				{
					if (runProperties.GetSmallCaps().GetValue() == "on")
					{
						textTransform = "uppercase";
					}
				}
				if (runProperties.GetStrike() != null)
				{
					if (runProperties.GetStrike().GetValue() == "on")
					{
						textDecoration +=	(textDecoration != null ? " " : "") + "line-through";
					}

				}
				if (runProperties.GetDoubleStrike() != null)
				{
					if (runProperties.GetDoubleStrike().GetValue() == "on")
					{
						textDecoration +=	(textDecoration != null ? " " : "") + "line-through-double";

					}
				}
				if (runProperties.GetShadow() != null)
				{
					if (runProperties.GetShadow().GetValue() == "on")
					{
						textShadow +=	"1pt 1pt grey ";	
					}
				}
				if (runProperties.GetEmboss() != null)
				{
					if (runProperties.GetEmboss().GetValue() == "on")
					{
						if (textShadow != null)
						{
							textShadow +=	", 0.2px 0px grey ";
						}else
						{
							textShadow +=	"0.2px 0px grey ";
						}
					}
				}
				if (runProperties.GetImprint() != null)
				{
					if (runProperties.GetImprint().GetValue() == "on")
					{
						if (textShadow != null)
						{
							textShadow +=	", -0.2px 0px grey ";
						}else
						{
							textShadow +=	"-0.2px 0px grey ";
						}
					}
				}
				if (runProperties.GetVanish() != null)
				{
					if (runProperties.GetVanish().GetValue() == "on")
					{
						visibility = "hidden";
					}

				}
				if (runProperties.GetSpacing() != null)
				{
					if (runProperties.GetSpacing().GetValue() != null)
					{
						letterSpacing = runProperties.GetSpacing().GetValue();
					}
				}
				if (runProperties.GetBorder() != null)
				{
					if (runProperties.GetBorder().GetValue() != null)
					{
						borderStyle = runProperties.GetBorder().GetValue();
					}
					if (runProperties.GetBorder().GetColor() != null)
					{
						borderColor = runProperties.GetBorder().GetColor();
					}
					if (runProperties.GetBorder().GetSize() != null)
					{
						borderWidth = runProperties.GetBorder().GetSize();
					}
				}
				if (runProperties.GetHighlight() != null)
				{
					if (runProperties.GetHighlight().GetValue() != null)
					{
						backgroundColor = runProperties.GetHighlight().GetValue();
					}
				}
				if (runProperties.GetShading() != null)
				{
					if (runProperties.GetShading().GetFill() != null)
					{
						if (backgroundColor == null)
						{
							backgroundColor = runProperties.GetShading().GetColor();
						}
					}
				}
				if (runProperties.GetVerticalAlignment() != null)
				{
					if (runProperties.GetVerticalAlignment().GetValue() != null)
					{
						verticalAlignment = runProperties.GetVerticalAlignment().GetValue();
					}
				}

				if (runProperties.GetPosition() != null)
				{
					if (runProperties.GetPosition().GetValue() != null)
					{
						position = runProperties.GetPosition().GetValue();
					}
				}
				if (runProperties.GetFontSize() != null)
				{
					if (runProperties.GetFontSize().GetValue() != null)
					{
						fontSize = runProperties.GetFontSize().GetValue(); 
					}
				}
				if (runProperties.GetLanguage() != null)
				{
					if (runProperties.GetLanguage().GetValue() != null)
					{
						language = runProperties.GetLanguage().GetValue(); 
					}
				}
			}

			// The marker is framed by raw carriage-return references, the same shape
			// InlineRunWriter writes for a tab inside text.
			output.WriteRaw("&#013;");
			output.WriteStartElement("dalronia:tab");

			if (textDecoration != null)
			{
				output.WriteAttributeString("text-decoration", textDecoration);
			}

			reader.GetAttribute("wx:wTab");
			// Only the tlc leader attribute changes the output.
			string leader = reader.GetAttribute("wx:tlc");
			reader.GetAttribute("wx:cTlc");
			// A dot leader becomes a dotted top border 1ex wide on the marker.
			if (leader == "dot")
			{
				output.WriteAttributeString("border-top-style", "dotted");
				output.WriteAttributeString("border-top-width", "1ex");
			}

			output.WriteEndElement();
			output.WriteRaw("&#013;");
		}

		/// <summary>
		/// Same attribute mapping as in InlineRunWriter, without kerning, direction and
		/// white-space.
		/// </summary>
		protected void ApplyStyleAttributes(FoWriter target)
		{
			if (fontWeight != null)
			{
				target.WriteAttributeString("font-weight", fontWeight);
			}
			if (fontStyle  != null)
			{
				target.WriteAttributeString("font-style", fontStyle );
			}
			if (fontFamily != null)
			{
				target.WriteAttributeString("font-family", fontFamily);
			}			
			if (fontSize != null)
			{
				if (verticalAlignment == "super" || verticalAlignment == "sub")
					target.WriteAttributeString("font-size", fontSize + "*0.7");
				else
					target.WriteAttributeString("font-size", fontSize );
			}
			else if (verticalAlignment == "super" || verticalAlignment == "sub")
			{
				target.WriteAttributeString("font-size", "0.7em");
			}

			if (verticalAlignment != null)
			{
				target.WriteAttributeString("baseline-shift", verticalAlignment);
			}
			if (position != null)
			{
				target.WriteAttributeString("alignment-adjust", "-(" + position + ")");
			}
			if (textShadow != null)
			{
				target.WriteAttributeString("text-shadow", textShadow);
			}
			if (textTransform != null)
			{
				target.WriteAttributeString("text-transform", textTransform);
			}
			
			if (textDecoration  != null)
			{
				target.WriteAttributeString("text-decoration", textDecoration);
			}
			if (scoreSpaces != null)
			{
				target.WriteAttributeString("score-spaces", scoreSpaces);
			}
			if (borderStyle != null)
			{
				target.WriteAttributeString("border-style", borderStyle);
			}
			if (borderWidth != null)
			{
				target.WriteAttributeString("border-width", borderWidth);
			}
			if (borderColor != null)
			{
				target.WriteAttributeString("border-color", borderColor);
			}
			if (backgroundColor != null)
			{
				target.WriteAttributeString("background-color", backgroundColor);
			}
			if (color != null)
			{
				target.WriteAttributeString("color", color);
			}
			if (visibility != null)
			{
				target.WriteAttributeString("visibility", visibility);
			}
			if (letterSpacing != null)
			{
				target.WriteAttributeString("letter-spacing", letterSpacing);
			}
			if (language != null)
			{
				target.WriteAttributeString("language", language);
			}
		}

		/// <summary>
		/// Returns the tab's colour, or null when it had none or its colour was auto.
		/// </summary>
		public string GetColor()
		{
			return color;			
		}

		/// <summary>
		/// position is not reset here; every other formatting field goes back to null.
		/// </summary>
		protected void ResetProperties()
		{
			fontWeight = null;
			fontStyle= null;
			fontFamily = null;
			fontSize = null;
			verticalAlignment = null;
			textShadow = null;
			textTransform = null;
			textDecoration  = null;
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
	}
}
