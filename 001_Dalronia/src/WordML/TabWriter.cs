/*
 * Turns one Word tab character into FO output. The constructor clears the collected fields, then
 * WriteTab copies the run's properties into string fields and writes a dalronia:tab element
 * between raw carriage-return character references. A dotted leader is added from the reader's
 * current attributes. The reader must therefore still be on the tab's own node when WriteTab runs,
 * so that GetAttribute reads that node's attributes.
 */
namespace Dalronia.WordML
{
	/// <summary>
	/// Writes a tab character as a dalronia:tab element between carriage-return character
	/// references; it collects the run's properties, but only text-decoration reaches the output.
	/// </summary>
	internal class TabWriter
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

		private string language;

		/// <summary>
		/// Writes an MS Word tab character as an XSL FO tab element.
		/// </summary>
		public TabWriter(WordReader reader, FoWriter writer, ParagraphContext context, int index, RunProperties runProperties)
		{
			// ResetFields must run first. The underline, strike-through and shadow branches append
			// with +=, and starting from null makes a "single" underline give exactly "underline",
			// because in C# null plus a string is that string.
			ResetFields();
			WriteTab(reader, 
				writer, 
				context,
				index,
				runProperties);
		}

		/// <summary>
		/// This method assumes that all writer and reader cursors are 
		/// correctly placed at the beginning of the MS Word document.
		/// It parses all MS Word run properties and generates equivalent
		/// XSL FO attributes.
		/// </summary>
		protected void WriteTab(
			WordReader reader, 
			FoWriter writer, 
			ParagraphContext context, 
			int index, 
			RunProperties runProperties)
		{
			// When runProperties is null no field is set, so the tab element gets no
			// text-decoration and can only gain the dotted leader attributes.
			if(runProperties!=null) 
			{
				// first check the character properties
				/* there will only be displayed character properties 
					for special character tab. We will not 
					 be able save tab character properties such
					 as font family, size etc.
				*/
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
				// Each underline value appends to textDecoration; "words" also sets scoreSpaces to
				// "false". Any value other than single, words or double adds nothing here.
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
				}
				// The colour is copied only when n28B9() returns false; otherwise color stays null
				// and GetColor returns null.
				if(runProperties.n2AE6()!=null)
				{
					if(!runProperties.n2AE6().n28B9())
						color = runProperties.n2AE6().n33CA();
				}
				if(runProperties.n35AD()!=null)
				{
					if(runProperties.n35AD().n33CA()!=null)
						fontFamily=runProperties.n35AD().n33CA();
				}
				if(runProperties.n35AE()!=null)
				{
					if(runProperties.n35AE().n33CA()=="on")
						textTransform="uppercase";
				}
                // n35AE and n35E3 both set the same "uppercase" value, so either one being "on" is
                // enough and their order does not matter.
                if(runProperties.n35E3()!=null)
                {
					if(runProperties.n35E3().n33CA()=="on")
						textTransform="uppercase";
                }
				// Strike-through values are appended after any underline text, with no separator
				// added by this code.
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
				// A ", " separator is added only when a shadow was already collected. For example,
				// n35B2 and n35B3 both "on" give "1pt 1pt grey , 0.2px 0px grey ".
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
                        borderWidth = runProperties.n35B7().n2AE6();
                    if(runProperties.n35B7().n3425()!=null)
                        borderWidth = runProperties.n35B7().n3425();
                }
				if(runProperties.n35B9()!=null)
				{
					if(runProperties.n35B9().n33CA()!=null)
						backgroundColor = runProperties.n35B9().n33CA();
				}
                // n35BA supplies a background only when n35B9 did not already set one, so n35B9
                // takes priority.
                if(runProperties.n35BA()!=null)
                {
                    if(runProperties.n35BA().n349E()!=null && backgroundColor==null)
                        backgroundColor = runProperties.n35BA().n2AE6();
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
				if(runProperties.n3425()!=null)
				{
					if(runProperties.n3425().n33CA()!=null)
						fontSize = runProperties.n3425().n33CA();
				}
				if(runProperties.n348C()!=null)
				{
					if(runProperties.n348C().n33CA()!=null)
						language = runProperties.n348C().n33CA();    
				}
			}

			// WriteRaw keeps "&#013;" as a character reference instead of escaping its ampersand,
			// and the same reference closes the element on the other side. InlineTextWriter frames
			// its tab markers the same way.
			writer.WriteRaw("&#013;");
			writer.WriteStartElement("dalronia:tab");
			// Of the collected fields, only textDecoration is written onto the tab element here.
			if (textDecoration != null)
			{
				writer.WriteAttributeString("text-decoration", textDecoration);
			}
			// These attributes are read from the reader's current node. Only wTlc affects the
			// output.
			string wTab = reader.GetAttribute("wx:wTab");
			string wTlc = reader.GetAttribute("wx:tlc");
			string wCTlc = reader.GetAttribute("wx:cTlc");
			// Only the leader value "dot" adds a dotted top border 1ex wide; any other value, or
			// none, leaves a plain tab element.
			if(wTlc == "dot")
			{
				writer.WriteAttributeString("border-top-style", "dotted");
				writer.WriteAttributeString("border-top-width", "1ex");
			}
			writer.WriteEndElement();
			writer.WriteRaw("&#013;");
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
				if(baselineShift=="super" || baselineShift=="sub")
				{// baseline shift 50% increases the font-size, should be used if the layout engine does not take this factor into account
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
				// The value is written negated inside parentheses, so "3pt" becomes "-(3pt)".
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
			// textDecoration may hold several appended values, such as an underline followed by a
			// strike-through.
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
		}
	
		/// <summary>
		/// Returns the font color of the run.
		/// </summary>
		public string GetColor()
		{
			// Returns the colour collected by WriteTab, or null when the run had none or n28B9()
			// returned true.
			return color;
		}
	
		/// <summary>
		/// Initialization of the private attributes.
		/// </summary>
		protected void ResetFields() 
		{
			// Setting these fields back to null lets the += appends in WriteTab start from empty
			// text for each tab.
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
	}
}
