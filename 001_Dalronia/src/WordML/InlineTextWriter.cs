using System;
using System.Xml;
using System.IO;

namespace Dalronia.WordML
{
	/// <summary>
	/// Builds one XSL-FO inline element for a single text run; all work happens in the constructor,
	/// and the collected properties stay in fields so GetColor can report the run's color
	/// afterwards.
	/// </summary>
	internal class InlineTextWriter
	{
		private string fontWeight; 
		private string fontStyle; 
		private string fontFamily; 
		private string fontSize; 
		private string baselineShift; 
		private string alignmentAdjust; 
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

		private string rightToLeft; 

		private string language; 

		private string useKerning; 
		private bool preserveWhiteSpace;

		/// <summary>
		/// Writes an MS Word text run (bold, italic etc) as an
		/// XSL FO inline element.
		/// </summary>
		public InlineTextWriter(
			WordReader reader, 
			FoWriter parentWriter, 
			FoWriter writer, 
			RunProperties runProperties,
			SymbolReplacement symbol)
		{
			// Fields must start null because the text-decoration and text-shadow values are built
			// by appending, and every attribute is written only when its field is non-null.
			ResetFields();
			WriteInlineRun(reader, 
				parentWriter, 
				writer, 
				runProperties,
				symbol);
		}

		/// <summary>
		/// This method assumes that all writer and reader cursors are 
		/// correctly placed at the beginning of the MS Word document.
		/// It parses all MS Word run properties and generates equivalent
		/// XSL FO attributes.
		/// </summary>
		protected void WriteInlineRun(
			WordReader reader, 
			FoWriter parentWriter, 
			FoWriter writer, 
			RunProperties runProperties,
			SymbolReplacement symbol)
		{
			// Run content goes to a separate buffer first, because the outer element and its
			// attributes can only be written after the whole run has been read.
			StringWriter sw = new StringWriter();
			FoWriter nW_FO = new FoWriter(sw);
			bool isNumbering = false;
			bool isCapsOn = false;
			bool isSpace = false;
			bool isMultiLine = false;
            
			if(runProperties!=null) 
			{
				if(runProperties.n35DE()!=null)
				{
					// Complex-script properties are used only when this reader flag is off and the
					// right-to-left property is "on"; in that case rightToLeft holds "on" and
					// later yields direction="rtl".
					if(!reader.n3614)
					{
						if(runProperties.n35DE().n33CA()=="on")
						{
							isNumbering = true;
							rightToLeft = runProperties.n35DE().n33CA();
						}
					}
				}
				if(!isNumbering)
				{
					if(runProperties.n35AA()!=null)
					{
						if(runProperties.n35AA().n33CA()=="on")
                            fontWeight="bold";
					}
					if(runProperties.n35AB()!=null)
					{
						if(runProperties.n35AB().n33CA()=="on")
							fontStyle="italic";
					}
					if(runProperties.n3425()!=null)
					{
						if(runProperties.n3425().n33CA()!=null)
							fontSize = runProperties.n3425().n33CA();
					}
					if(runProperties.n35AD()!=null)
					{
						if(runProperties.n35AD().n33CA()!=null)
							fontFamily=runProperties.n35AD().n33CA();
					}
				}
				else
				{// right-to-left run, use the complex script properties
					if(runProperties.n35E0()!=null)
					{
						if(runProperties.n35E0().n33CA()=="on")
                            fontWeight="bold";
					}
					if(runProperties.n35E1()!=null)
					{
						if(runProperties.n35E1().n33CA()=="on")
							fontStyle="italic";
					}
					if(runProperties.n35E2()!=null)
					{
						if(runProperties.n35E2().n33CA()!=null)
							fontSize = runProperties.n35E2().n33CA();
					}
					if(runProperties.n35AD()!=null)
					{
						if(runProperties.n35AD().n33F1()!=null)
							fontFamily=runProperties.n35AD().n33F1();
					}
				}
				// Underline values are appended, not assigned, so with strike-through a run can
				// end up as "underlineline-through"; "words" also sets score-spaces to false so
				// the gaps between words are not underlined.
				if(runProperties.n35AC()!=null)
				{
					if(runProperties.n35AC().n33CA()=="single")
					{
						textDecoration += "underline";
					}
					if(runProperties.n35AC().n33CA()=="words")
					{
						textDecoration += "underline";
						scoreSpaces = "false";
					}
					if(runProperties.n35AC().n33CA()=="double")
					{
						textDecoration += "underline-double";
					}
					if(runProperties.n35AC().n33CA()=="none")
					{
						textDecoration += "none";
					}
					// The reader flag is cleared when the underline property has no value or no
					// underline property exists at all.
					if(runProperties.n35AC().n33CA()==null)
					{
						reader.n35F8 = false;
					}
				}
                else
                    reader.n35F8 = false;
				if(runProperties.n2AE6()!=null)
				{
					if(!runProperties.n2AE6().n28B9())
						color = runProperties.n2AE6().n33CA();
				}
				if(runProperties.n35AE()!=null)
				{
					if(runProperties.n35AE().n33CA()=="on")
						textTransform="uppercase";
				}
				// This caps setting also switches the content loop to writing one inline per
				// character, so that lowercase letters come out smaller.
				if(runProperties.n35E3()!=null)
				{
					if(runProperties.n35E3().n33CA()=="on")
					{
						textTransform="uppercase";
						isCapsOn = true;
					}
				}
				if(runProperties.n35B0()!=null)
				{
					if(runProperties.n35B0().n33CA()=="on")
						textDecoration +="line-through";
				}
				if(runProperties.n35B1()!=null)
				{
					if(runProperties.n35B1().n33CA()=="on")
						textDecoration +="line-through-double";
				}
				if(runProperties.n35B2()!=null)
				{
					if(runProperties.n35B2().n33CA()=="on")
						textShadow += "1pt 1pt grey ";
				}
				// Each shadow is joined with ", " only when a shadow already exists; for example,
				// shadow plus the next setting gives "1pt 1pt grey , 0.2px 0px grey ".
				if(runProperties.n35B3()!=null)
				{
					if(runProperties.n35B3().n33CA()=="on")
					{
						if(textShadow!=null)
							textShadow += ", 0.2px 0px grey ";
						else
							textShadow += "0.2px 0px grey ";
					}
				}
				if(runProperties.n35B4()!=null)
				{
					if(runProperties.n35B4().n33CA()=="on")
					{
						if(textShadow!=null)
							textShadow += ", -0.2px 0px grey ";
						else
							textShadow += "-0.2px 0px grey ";
					}
				}
				if(runProperties.n35B5()!=null)
				{
					if(runProperties.n35B5().n33CA()=="on")
						visibility = "hidden";
				}
				if(runProperties.n35B6()!=null)
				{
					if(runProperties.n35B6().n33CA()!=null)
						letterSpacing = runProperties.n35B6().n33CA();
				}
                if(runProperties.n35B7()!=null)
                {
                    if(runProperties.n35B7().n33CA()!=null)
                        borderStyle = runProperties.n35B7().n33CA();
                    if(runProperties.n35B7().n2AE6()!=null)
                        borderColor = runProperties.n35B7().n2AE6();
                    if(runProperties.n35B7().n3425()!=null)
                        borderWidth = runProperties.n35B7().n3425();
                }
				if(runProperties.n35B9()!=null)
				{
					if(runProperties.n35B9().n33CA()!=null)
						backgroundColor = runProperties.n35B9().n33CA();
				}
                // Shading colors the background only when no explicit background color was set
                // earlier, so the explicit value wins.
                if(runProperties.n35BA()!=null)
                {
                    if(runProperties.n35BA().n349E()!=null)
					{
						if(backgroundColor==null)
							backgroundColor = runProperties.n35BA().n2AE6();
					}
                }
				if(runProperties.n35BB()!=null)
				{
					if(runProperties.n35BB().n33CA()!=null)
						baselineShift = runProperties.n35BB().n33CA();
				}
				if(runProperties.n1D2E()!=null)
				{
					if(runProperties.n1D2E().n33CA()!=null)
						alignmentAdjust = runProperties.n1D2E().n33CA();
				}
				if(runProperties.n348C()!=null)
				{
					if(runProperties.n348C().n33CA()!=null)
						language = runProperties.n348C().n33CA();    
				}
				if(runProperties.n35E4()!=null)
				{
					if(runProperties.n35E4().n33CA()!=null)
						useKerning = runProperties.n35E4().n33CA();
				}                
			}
            // The multiLine attribute is read before MoveToElement and the content loop move the
            // reader, and it decides whether a "\n" keeps its whitespace.
            if(reader.GetAttribute("w:multiLine") == "1")
            {
                isMultiLine = true;
            }
			reader.MoveToElement();
			if(!reader.IsEmptyElement) 
			{
				// Reads nodes until the closing "t" element; text, CDATA, whitespace and entity
				// nodes add content, and other nodes are skipped.
				while(reader.Read())
				{
					if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.Equals("t")))
					{
						break;
					}
					else
					{
						if ((XmlNodeType.CDATA == reader.NodeType) ||
							(XmlNodeType.Entity == reader.NodeType) ||
							(XmlNodeType.EntityReference == reader.NodeType) ||
							(XmlNodeType.Text == reader.NodeType) ||
							(XmlNodeType.SignificantWhitespace == reader.NodeType) ||
							(XmlNodeType.Whitespace == reader.NodeType))

						{
							string text = reader.ReadString();
							// A run that is only whitespace loses its decoration, so spaces alone
							// are not underlined or struck through.
							if(text.Trim()=="")
							{
								textDecoration = null;
							}
							bool isTabCharacter = false;
							if (symbol != null
								&& reader.config != null
								&& reader.config.n00E5 != null
							) {
								// A lone guillemet is emptied here so that nested or broken
								// merge-field markers add no stray characters.
								if (text == '«'.ToString() || text == '»'.ToString())
								{// this is last check for character replacements
									// this condition will raise when some something like
									// «  ««Yes» or something, just for extremes
									text = "";
								}

								// The symbol's text is replaced when the run holds the field name,
								// with or without either guillemet, or whenever the n34B7 flag is
								// set; symbol types 1 and 2 make the replacement go out as raw
								// markup.
								if (text == symbol.n33CA()
									|| text == symbol.n33CA() + '»'
									|| text == '«' + symbol.n33CA() + '»'
									|| text == '«' + symbol.n33CA()
									|| symbol.n34B7
								) {
									text = symbol.n33BF();
									if (symbol.GetType() == 2
										|| symbol.GetType() == 1
									)
									{
										isTabCharacter = true;
									}
								}
							}
							else if (symbol != null && symbol.n34C7 == true) {
								text = symbol.n33BF();
								isTabCharacter = true;
								isNumbering = false;
								isCapsOn = false;
								isSpace = false;
							}
							if(text==" ")
							{
								isSpace=true;
							}
							
							// While this reader flag is on, the final text is also added to the
							// reader's collected string.
							if (reader.n2A4E)
							{
								reader.n29A3.n05CD = reader.n29A3.n05CD + text;
							}
							// Text that holds a real tab is never written raw, so it goes through
							// the tab splitting below.
							if(text.IndexOf("\t")!=-1)
								isTabCharacter = false;
							// A carriage return anywhere except at the start turns on
							// white-space="pre" for the whole run; a "\n" does this only for
							// multiLine runs.
							if(text.IndexOf("\r")!=-1
								&& !text.StartsWith("\r"))
							{
								preserveWhiteSpace = true;
							}
							if(text.IndexOf("\n")!=-1) // carriage return
							{
								if(isMultiLine)
								{
									preserveWhiteSpace = true;
								}
							}
							if(!isCapsOn)
							{
								if(isTabCharacter)
								{
									nW_FO.WriteRaw(text);
								}
								else
								{
									// for handling original tabs
									int colonIndex = 0;
									bool _noTabFound = true;
									// Splits on each tab: the text before it is escaped and
									// written, then a dalronia:tab marker is written between
									// carriage-return character references. For example, "a\tb"
									// gives "a", then the marker, and leaves "b".
									while(colonIndex!=-1)
									{
										colonIndex = text.IndexOf("\t");
										if(colonIndex!=-1)
										{
											string _preColonText = text.Substring(0,colonIndex);
											text = text.Remove(0,colonIndex+1);
											if(_preColonText.Length!=0)
												nW_FO.WriteString(_preColonText);
											nW_FO.WriteRaw("&#013;<dalronia:tab/>&#013;");
											_noTabFound = false;
										}
									}
									// Text is written here when no tab was found, and also the part
									// after the last tab, such as "b" in "a\tb".
									if(_noTabFound || text.Length!=0)
									
										nW_FO.WriteString(text);
								}
							}
							else
							{
								string original = text;
								string upper = original.ToUpper();
								// The original and uppercased strings are compared by index, which
								// assumes ToUpper does not change the string's length.
								for(int _charCounter = 0; _charCounter < original.Length; _charCounter++)
								{
									char _currentChar = original[_charCounter];
									string _currentCharS = _currentChar.ToString();
                                    /*
                                    letter spacing has priority over text-transform: uppercase, 
                                    that's why that means that oringinal lowerCase letters cannot be 
                                    grouped into one fo:inline element as depending on nWidth of the letter spacing
                                    is applied or not.
                                     */
									if(_currentCharS==upper[_charCounter].ToString())
									{
                                        nW_FO.WriteStartElement("fo:inline");
                                        // Letter spacing is left off the last character so no gap
                                        // is added after the run.
                                        if(_charCounter < original.Length-1 && letterSpacing!=null) //-1 since we do not have to do space after the last character
                                        {
                                            nW_FO.WriteAttributeString("letter-spacing", letterSpacing);
                                        }
                                        nW_FO.WriteAttributeString("text-transform", "uppercase");
                                        nW_FO.WriteString(_currentCharS);
                                        nW_FO.WriteEndElement();
									}
									else
									{
                                        nW_FO.WriteStartElement("fo:inline");
                                        if(_charCounter < original.Length-1  && letterSpacing!=null) //-1 since we do not have to do space after the last character
                                        {
                                            nW_FO.WriteAttributeString("letter-spacing", letterSpacing);
                                        }
                                        nW_FO.WriteAttributeString("text-transform", "uppercase");
                                        nW_FO.WriteAttributeString("font-size", "0.7em");
                                        nW_FO.WriteString(_currentCharS);
                                        nW_FO.WriteEndElement();
                                    
									}
								}
							}
							// ReadString has already moved the reader past the text, so this tests
							// the node it stopped on.
							if ((XmlNodeType.EntityReference == reader.NodeType) ||
								(XmlNodeType.Entity == reader.NodeType))
							{
								nW_FO.WriteEntityRef(reader.Name);
							}
						}
						if ((reader.NodeType == XmlNodeType.EndElement) && (reader.LocalName.Equals("t")))
						{
							break;
						}
					}
				}
			}
			// isSpace is always false at this point, so only an fo:inline is written and every
			// isSpace branch below is skipped.
			isSpace = false;
			if(isSpace)
				writer.WriteStartElement("fo:inline-container");
			else
				writer.WriteStartElement("fo:inline");
			if(textDecoration!=null)
			{
				if(textDecoration.IndexOf("underline")!=-1
					|| textDecoration.IndexOf("line-through")!=-1)
				{
					// Tiny padding is added only when the decoration contains an underline or a
					// line-through.
					writer.WriteAttributeString("padding-start","0.01pt");
					writer.WriteAttributeString("padding-end","0.01pt");
				}
			}
			if(reader.n3499().n3465 
				&& reader.n355F <= 1 
				&& reader.n3499().GetType() == 7 
				&& reader.n33D4 == false)
			{
				writer.WriteAttributeString("background-color","silver");
			}
			if(isSpace)
			{
				if(fontFamily != null && fontFamily.IndexOf("Courier New")!=-1)
				{
					// causes problem when languages are defined for the courier elements
					writer.WriteAttributeString("width", "0.6em");
				}
				else
				{
					writer.WriteAttributeString("width", "0.6em");
				}
				writer.WriteAttributeString("height",LayoutConstants.n1661);
				writer.WriteAttributeString("line-height",LayoutConstants.n1661);
			}
			ApplyStyle(writer);
			// The attributes end with the style from the reader and the run's line-height,
			// followed by whatever the reader adds through n366B.
			writer.WriteAttributeString("style", reader.n0E27);
			if(isSpace)
				writer.WriteStartElement("fo:block");
			writer.WriteAttributeString("line-height",LayoutConstants.n1661);
			reader.n366B(writer, LayoutConstants.n1661);
		
			// This should be useful for empty runs
			// this check is done for _u000D_ characters, as writter.StartAttribute() and 
			// writter.WriteValue() couldent deal with such characters.
			if (sw.ToString()!= null && sw.ToString().Length!=0)
			{
				writer.WriteRaw(sw.ToString());
			}
			else if(isSpace)
			{
				/*
				  we need space while horizontal justification to have block width, 
				  and font-size is considered in such calculations, so we have to provide
				  content for this block to have the font-size, that's why we have to
				  use sapce, but this has also one drawback, as we apply background-color from
				  some parent object it becomes visible as wite spaces on the background, 
				  ugggly.
				*/
				writer.WriteRaw(" ");
			}
			if(isSpace)
				writer.WriteEndElement();
			writer.WriteEndElement(); // for "fo:inline" or "fo:inline-container"
		}

		/// <summary>
		/// Writes the collected MS Word run properties
		/// as the equivalent FO attributes.
		/// </summary>
		protected void ApplyStyle(FoWriter writer)
		{
			if (fontWeight != null)
			{
				writer.WriteAttributeString("font-weight", fontWeight);
			}
			if (fontStyle != null)
			{
				writer.WriteAttributeString("font-style", fontStyle);
			}
			if (fontFamily != null)
			{
				writer.WriteAttributeString("font-family", fontFamily);
			}
			if (fontSize != null)
			{
				// For superscript and subscript, the size is written as an expression; for
				// example, "12pt" becomes "12pt*0.7", and a run with no size gets 0.7em.
				if(baselineShift=="super" || baselineShift=="sub")
				{// baseline shift 50% increases the font-size, so 0.7 factor is ok for that
					writer.WriteAttributeString("font-size", fontSize+"*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", fontSize);
				}
			}
			else if(baselineShift=="super" || baselineShift=="sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}
			if (baselineShift != null)
			{
				writer.WriteAttributeString("baseline-shift", baselineShift);
			}
			if (alignmentAdjust != null)
			{
				// The value is negated inside parentheses; for example, "3pt" is written as
				// "-(3pt)".
				writer.WriteAttributeString("alignment-adjust", "-("+alignmentAdjust+")");
			}
			if (textShadow != null)
			{
				writer.WriteAttributeString("text-shadow", textShadow);
			}
			if (textTransform != null)
			{
				writer.WriteAttributeString("text-transform", textTransform);
			}
			if (textDecoration != null)
			{
				writer.WriteAttributeString("text-decoration",textDecoration);
			}
			if (scoreSpaces != null)
			{
				writer.WriteAttributeString("score-spaces",scoreSpaces);
			}
			if (borderStyle != null)
			{
				writer.WriteAttributeString("border-style",borderStyle);
			}
			if (borderWidth != null)
			{
				writer.WriteAttributeString("border-width",borderWidth);
			}
			if (borderColor != null)
			{
				writer.WriteAttributeString("border-color",borderColor);
			}
			if (backgroundColor != null)
			{
				writer.WriteAttributeString("background-color",backgroundColor);
			}
			if (color != null)
			{
				writer.WriteAttributeString("color",color);
			}
			if (visibility != null)
			{
				writer.WriteAttributeString("visibility",visibility);
			}
			if (letterSpacing != null)
			{
				writer.WriteAttributeString("letter-spacing",letterSpacing);
			}
			if (language != null)
			{
				writer.WriteAttributeString("language", language);
			}
			if (useKerning != null)
			{
				writer.WriteAttributeString("dalronia:use-kerning", useKerning);
			}
			// Any non-null value gives rtl with embedded bidi, and the constructor only ever sets
			// "on".
			if(rightToLeft != null)
			{
				writer.WriteAttributeString("direction", "rtl");
				writer.WriteAttributeString("unicode-bidi", "embed");
			}
			if(preserveWhiteSpace)
                writer.WriteAttributeString("white-space", "pre");
		}
	
		/// <summary>
		/// Returns the font color of the run.
		/// </summary>
		public string GetColor()
		{
			return color;
		}
	
		/// <summary>
		/// Initialization of the private attributes.
		/// </summary>
		protected void ResetFields() 
		{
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
			useKerning = null;
			rightToLeft = null;
			language = null;
		}
	}
}
