/*
 * Converts one VML shape element from a WordML reader into an XSL-FO fragment written to writer.
 * When the shape has a style, an outer fo:block-container and an inner inline or block container
 * are opened, and the CSS properties are collected and then passed through a fixed series of rules
 * before they become FO attributes. Some of those attributes use page-geometry entity references
 * keyed by reader.tableTotal or reader.listTotal. The shape's own outer XML is then rewritten and
 * embedded raw inside fo:block, fo:instream-foreign-object and v:group. The rewrite drops the
 * first style attribute, swaps image src keys found in reader.colorIndex, and runs each v:textbox
 * body through a nested WordMlConverter into FO.
 */
using System;

namespace Dalronia.WordML
{
	/// <summary>
	/// Converts VML shapes to positioned FO containers.
	/// </summary>
	internal class VmlShapeConverter
	{
		/// <summary>
		/// Creates the object without converting anything, since Initialize has an empty body.
		/// </summary>
		public VmlShapeConverter()
		{
			Initialize();
		}

		/// <summary>
		///	This method translate line containers. 
		/// </summary>
		/// <param name="reader">origin element</param>
		/// <param name="parentWriter">writer of the enclosing structure</param>
		/// <param name="writer">writer where write fo structure</param>
		/// <param name="paragraphProperties">properties of the enclosing paragraph</param>
		public VmlShapeConverter(WordMlReader reader, FoWriter parentWriter, FoWriter writer, ParagraphProperties paragraphProperties)
		{
			Initialize();
			// The whole conversion runs inside the constructor, so creating the object writes the
			// FO output at once and there is nothing to call afterwards.
			ConvertShape(reader, parentWriter, writer,paragraphProperties);
		}

		/// <summary>
		/// This method translate WordML elements to fo structure
		/// </summary>
		/// <param name="reader">origin element</param>
		/// <param name="parentWriter">writer of the enclosing structure</param>
		/// <param name="writer">writer where write fo structure</param>
		/// <param name="paragraphProperties">properties of the enclosing paragraph</param>
		protected void ConvertShape(WordMlReader reader, FoWriter parentWriter, FoWriter writer, ParagraphProperties paragraphProperties)
		{
			// Decides at the end whether the two containers opened for a styled shape are closed
			// again.
			bool allowincell=false;			

			// Stays true until some margin-left attribute is written, in which case the zero
			// start-indent and text-indent defaults are skipped.
			bool isCalculateMarginLeft =true;

			// Keeps the raw style string so it can be copied onto the v:style element after the
			// containers are written.
			string styl =null;

			// Only the exact value "f" is tested later; null or any other value counts as allowing
			// the shape in a cell.
			string allowInCellValue =null;
			
			// With no attributes, no container is opened and no positioning is written, so the
			// output starts directly with fo:block.
			if (reader.HasAttributes)
			{
				
				string attrValue=null;

				// allowincell is set only when a style is present, since only then are the
				// containers opened.
				allowInCellValue=reader.GetAttribute("o:allowincell");
				allowincell=reader.GetAttribute("style")!=null;

				attrValue =reader.GetAttribute("style"); //Read attribute "style"	
				styl = attrValue;
				Dalronia.SVG.CssDeclarationList s=null;
				
				if (attrValue!=null)
				{
					s = new Dalronia.SVG.CssDeclarationList(null,attrValue);
					
					allowincell=true;
					// The outer block-container opens before the style is parsed, and the inner
					// container opens after it, so every attribute written below goes on the inner
					// container.
					writer.WriteStartElement("fo:block-container");
					string width =null;
					string height =null;
					string position =null;
					string zindex =null;
					string marginLeft=null;
					string marginRight=null;
					string marginBottom=null;
					string marginTop=null;
					string startIndent = null;
					string textIndent = null;
					string posVertRel = null;
					string posHorzRel = null; 
					string posHorz = null;
					string posVert = null;

					// Each declaration is split at its first colon, and entries without one are
					// skipped. When a property repeats, the later value overwrites the earlier
					// one.
					for (int i=0;i<s.GetCount();i++)
					{
						string styleData=s.GetItem(i).Value;

						int colonIndex=styleData.IndexOf(":");
						if (colonIndex!=-1)
						{
							string styleName =styleData.Substring(0,colonIndex);
							string styleValue=styleData.Substring(colonIndex+1,styleData.Length-colonIndex-1);
							styleValue =styleValue.Trim();
							styleName=styleName.Trim();
							
							if (styleName=="width")
							{
								width=styleValue;
								if (width.IndexOf(".")!=-1 && width.IndexOf("in")==-1 && width.IndexOf("px")==-1)
								{
									// A decimal width is truncated and forced to points, so
									// "12.75pt" becomes "12pt"; "3.5in" and "3.5px" stay as they are.
									width = width.Substring(0,width.IndexOf("."))+"pt";
								}
								else if (width.IndexOf("pt")==-1 && width.IndexOf("in")==-1 && width.IndexOf("px")==-1) 
								{
									// Values with no "pt", "in" or "px" are taken as pixels, so
									// "100" becomes "100px".
									width+="px";
								}
							}

							// Uses the same unit rules as width, so "7.5pt" becomes "7pt" and "40"
							// becomes "40px".
							if (styleName=="height")
							{
								height=styleValue;
								if (height.IndexOf(".")!=-1 && height.IndexOf("in")==-1 && height.IndexOf("px")==-1)
								{
									height = height.Substring(0,height.IndexOf("."))+"pt";
								}
								else if (height.IndexOf("pt")==-1 && height.IndexOf("in")==-1 && height.IndexOf("px")==-1) 
								{
									height+="px";
								}
							}

							if (styleName=="position")
							{
								position=styleValue;
							}

							if (styleName=="z-index")
							{
								zindex=styleValue;
							}

							if (styleName=="margin-left")
							{
								marginLeft=styleValue;
								// Only the literal "0" is treated as no margin; "0pt" is kept and
								// written out. The same holds for the other three margins.
								if (marginLeft=="0")
								{
									marginLeft=null;
								}
							}

							if (styleName=="margin-right")
							{
								marginRight=styleValue;
								if (marginRight=="0")
								{
									marginRight=null;
								}
							}

							if (styleName=="margin-bottom")
							{
								marginBottom=styleValue;
								if (marginBottom=="0")
								{
									marginBottom=null;
								}
							}

							if (styleName=="margin-top")
							{
								marginTop=styleValue;
								if (marginTop=="0")
								{
									marginTop=null;
								}
							}

							if (styleName=="mso-position-vertical-relative")
							{
								posVertRel=styleValue;
							}

							if (styleName=="mso-position-horizontal-relative")
							{
								posHorzRel=styleValue;
							}

							if (styleName=="mso-position-horizontal")
							{
								posHorz=styleValue;
							}

							if (styleName=="mso-position-vertical")
							{
								posVert=styleValue;
							}
						}
					}
					// A shape with no position becomes an inline container. Any position value,
					// even "fixed" or "auto", gives a block container.
					if (position==null)
					{
						writer.WriteStartElement("fo:inline-container");
					}
					else
					{
						writer.WriteStartElement("fo:block-container");	
					}
					//
					// Don't use left-lower corner point
					//
					if (reader.GetAttribute("points")!=null)
					{
						string p =reader.GetAttribute("points");
						string[] pArr=p.Split(',');
						// The points list is used only when it has a non-zero, even count of
						// comma-separated numbers; otherwise it is ignored.
						if ((pArr.Length>0) && (pArr.Length % 2 == 0))
						{
							int x=pArr.Length/2;
							System.Globalization.NumberFormatInfo nfi = System.Globalization.NumberFormatInfo.CurrentInfo;
							for (int i=0;i<pArr.Length;i++)
							{
								pArr[i]=pArr[i].Replace("pt","").Replace(".",nfi.NumberDecimalSeparator);
							}
							
							string x0 =pArr[0];
							string y0 =pArr[1];

							double x0_d= System.Convert.ToDouble(x0);
							double y0_d= System.Convert.ToDouble(y0);
							// Takes the minimum x and minimum y over all pairs, which gives the
							// top-left of the bounding box. For "10pt,20pt,5pt,30pt" this yields
							// x0=5 and y0=20.
							for (int i=1;i<x;i++)
							{
								string xTmp = pArr[2*i];
								string yTmp = pArr[2*i+1];
								double  xTmp_d = System.Convert.ToDouble(xTmp);
								double  yTmp_d = System.Convert.ToDouble(yTmp);
								x0_d=Math.Min(x0_d,System.Convert.ToDouble(xTmp_d));
								y0_d=Math.Min(y0_d,System.Convert.ToDouble(yTmp_d));
							}
							// Only absolute shapes move their margins by the box origin. With
							// marginLeft "3pt" and x0 5 the result is "(3pt + (5pt))"; with no
							// margin it is just "5pt".
							if (position=="absolute")
							{
								if (marginLeft!=null)
								{
									// Replace(",",".") turns a culture-formatted number back into
									// dot form for the FO expression.
									marginLeft="("+marginLeft+" + ("+x0_d.ToString().Replace(",",".")+"pt))";
								}
								else
								{
									marginLeft=x0_d.ToString().Replace(",",".")+"pt";
								}
								if (marginTop!=null)
								{
									marginTop="("+marginTop+" + ("+y0_d.ToString().Replace(",",".")+"pt))";
								}
								else
								{
									marginTop=y0_d.ToString().Replace(",",".")+"pt";
								}
							}
						}
					}
					// Each of from and to is split at its first comma. If a comma is missing, that
					// coordinate stays null and is still passed to LengthAttribute.
					if (reader.GetAttribute("from")!=null && reader.GetAttribute("to")!=null)
					{
						string from =reader.GetAttribute("from");
						string to =reader.GetAttribute("to");
						string x =null;
						string y =null;

						string x1=null;
						string y1=null;

						int n=from.IndexOf(",");
						if (n!=-1)
						{
							x =from.Substring(0,n);
							y = from.Remove(0,n+1);
						}
						n=to.IndexOf(",");
						if (n!=-1)
						{
							x1 =to.Substring(0,n);
							y1 = to.Remove(0,n+1);
						}
						Dalronia.Xml.LengthAttribute attr_x=new Dalronia.Xml.LengthAttribute(null,x);
						Dalronia.Xml.LengthAttribute attr_y=new Dalronia.Xml.LengthAttribute(null,y);

						Dalronia.Xml.LengthAttribute attr_x1=new Dalronia.Xml.LengthAttribute(null,x1);
						Dalronia.Xml.LengthAttribute attr_y1=new Dalronia.Xml.LengthAttribute(null,y1);

						
						x ="" + attr_x.ToPoints();
						y =""+attr_y.ToPoints();

						x1 =""+attr_x1.ToPoints();
						y1 = ""+attr_y1.ToPoints();

						// Takes the smaller coordinate of the two endpoints on each axis. For from
						// "10,50" and to "40,20" in points, the origin is (10, 20), which then
						// shifts the margins as in the points case.
						double x0_d= System.Math.Min(System.Convert.ToDouble(x),System.Convert.ToDouble(x1));
						double y0_d= System.Math.Min(System.Convert.ToDouble(y),System.Convert.ToDouble(y1));

						if (position=="absolute")
						{
							if (marginLeft!=null)
							{
								marginLeft="("+marginLeft+" + ("+x0_d.ToString().Replace(",",".")+"pt))";
							}
							else
							{
								marginLeft=x0_d.ToString().Replace(",",".")+"pt";
							}
							if (marginTop!=null)
							{
								marginTop="("+marginTop+" + ("+y0_d.ToString().Replace(",",".")+"pt))";
							}
							else
							{
								marginTop=y0_d.ToString().Replace(",",".")+"pt";
							}
						}
					}

					Indentation indentation=paragraphProperties.GetIndentation();
					
					// Paragraph indentation is used only when neither axis is relative to the page
					// or margin. A left indent of "720" gives "-720pt*0.05".
					if (indentation!=null && posVertRel!="page" && posVertRel!="margin" && posHorzRel!="page" && posHorzRel!="margin")
					{
						if (indentation.GetLeft()!=null)
						{
							startIndent="-"+indentation.GetLeft()+"pt*0.05";
						}

						if (indentation.GetHanging()!=null)
						{
							textIndent= indentation.GetHanging()+"pt*0.05";
						}
					}

					// A style position of "fixed" is reset to "auto", and all alignment,
					// relative-to settings and margins are cleared. A later rule may still set
					// "fixed" or "absolute" again.
					if (position=="fixed")
					{
						position="auto";
						posVertRel=null;
						posHorzRel=null;
						posHorz=null;
						posVert=null;
						marginTop=null;
						marginBottom=null;
						marginLeft=null;
						marginRight=null;
					}

					// Inside a paragraph, the keyword alignments are dropped unless allowincell is
					// exactly "f".
					if (allowInCellValue!="f" && reader.paragraphCount>0)
					{
						posHorz=null;
						posVert=null;
					}

					startIndent=null;

					writer.isRootWritten=true;

					// A keyword alignment on an axis clears both margins of that axis, so only the
					// percentage offsets written below position the shape.
					if (posHorz=="right" || posHorz =="center"|| posHorz == "left")
					{
						marginLeft=null;
						marginRight=null;
					}

					if (posVert=="top" || posVert =="center"|| posVert == "bottom")
					{
						marginTop=null;
						marginBottom=null;
					}

					// A page- or margin-relative axis makes the shape fixed, and the other axis
					// then defaults to "margin" when it is unset or "text".
					if (posVertRel=="page" || posVertRel=="margin")
					{
						position="fixed";
						if (posHorzRel==null || posHorzRel=="text")
						{
							posHorzRel="margin";
						}
					}
					if (posHorzRel=="page" || posHorzRel=="margin")
					{
						position="fixed";
						if (posVertRel==null || posVertRel=="text")
						{
							posVertRel="margin";
						}
					}
					// Runs after the fixed rules, so inside a paragraph any non-null position,
					// fixed included, becomes "absolute" unless allowincell is "f".
					if (reader.paragraphCount>0 && position!=null && allowInCellValue!="f")
					{
						position="absolute";
					}

					// Centring with a known width writes "50%-" plus width plus "*0.5", followed
					// by half the difference of the left and right margin entity references. For
					// width "100px" that starts with "50%-100px*0.5".
					if (posHorz=="center")
					{
						if (width==null)
						{
							writer.WriteAttributeString("left", "50%");
						}
						else
						{
							writer.WriteStartAttribute("left", null);
							writer.WriteString("50%-"+width+"*0.5");
							writer.WriteString("+");
							writer.WriteString("(");
							writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
							writer.WriteString("-");
							writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
							writer.WriteString(")*0.5");
							writer.WriteEndAttribute();
						}
					}
					// The left, right, top and bottom keywords pin the shape to that edge with a
					// 0% offset.
					if (posHorz =="left")
					{
						writer.WriteAttributeString("left", "0%");
					}
					if (posHorz =="right")
					{
						writer.WriteAttributeString("right","0%");
					}
					if (posVert=="center")
					{
						if (height==null)
						{
							writer.WriteAttributeString("top", "50%");
						}
						else
						{
							writer.WriteStartAttribute("top", null);
							writer.WriteString("50%-"+height+"*0.5");
							writer.WriteString("+");
							writer.WriteString("(");
							writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
							writer.WriteString("-");
							writer.WriteEntityRef("margin-bottom-page_" + reader.tableTotal);
							writer.WriteString(")*0.5");
							writer.WriteEndAttribute();
						}
					}
					if (posVert =="top")
					{
						writer.WriteAttributeString("top", "0%");
					}
					if (posVert =="bottom")
					{
						writer.WriteAttributeString("bottom","0%");
					}
					if (position!=null)
					{
						writer.WriteAttributeString("absolute-position",position);
					}
					
					
					if (width!=null)
					{
						writer.WriteAttributeString("width", width);	
					}
					if (height!=null)
					{
						writer.WriteAttributeString("height",height);
					}
					// In a table or list the integer z-index is lowered by 100, so "5" becomes
					// "-95". A value that is not an integer, such as "5.5", makes Convert.ToInt32
					// throw FormatException.
					if (zindex!=null)
					{
						if (reader.isInTable || reader.isInList)
						{
							int z = System.Convert.ToInt32(zindex);
							z=z-100;
							zindex=z.ToString();
						}
						writer.WriteAttributeString("z-index",zindex.ToString());
					}
					if (startIndent!=null)
					{
						writer.WriteAttributeString("start-indent",startIndent);
					}
					if (textIndent!=null)
					{
						writer.WriteAttributeString("text-indent",textIndent);
					}

					// Both branches apply the same rule. A margin-relative vertical position
					// writes marginTop plus the margin-top-page entity, or the entity alone; any
					// other case writes marginTop as it stands, if set.
					if (position=="fixed")
					{
						if (posVertRel == "margin")
						{
							if (marginTop != null)
							{
								writer.WriteStartAttribute("margin-top", null);
								writer.WriteString(marginTop);
								writer.WriteString("+");
								writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("margin-top", null);
								writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
						}
						else
						{
							if (marginTop != null)
							{
								writer.WriteAttributeString("margin-top", marginTop); 
							}
						}
					}
					else
					{
						if (posVertRel == "margin")
						{
							if (marginTop != null)
							{
								writer.WriteStartAttribute("margin-top", null);
								writer.WriteString(marginTop);
								writer.WriteString("+");
								writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("margin-top", null);
								writer.WriteEntityRef("margin-top-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
						}
						else
						{
							if (marginTop != null)
							{
								writer.WriteAttributeString("margin-top", marginTop); 
							}
						}					
					}

					// Uses the same scheme as margin-top for margin-left. Writing margin-left in
					// any form clears isCalculateMarginLeft.
					if (position=="fixed")
					{
						if (posHorzRel == "margin")
						{
							if (marginLeft != null)
							{
								writer.WriteStartAttribute("margin-left", null);
								writer.WriteString(marginLeft);
								writer.WriteString("+");
								writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("margin-left", null);
								writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
							isCalculateMarginLeft = false;
						}
						else
						{
							if (marginLeft != null)
							{
								writer.WriteAttributeString("margin-left", marginLeft); 
								isCalculateMarginLeft = false;
							}
						}
					}
					else
					{
						if (posHorzRel == "margin")
						{
							if (marginLeft != null)
							{
								writer.WriteStartAttribute("margin-left", null);
								writer.WriteString(marginLeft);
								writer.WriteString("+");
								writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteStartAttribute("margin-left", null);
								writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
								writer.WriteEndAttribute();
							}
							isCalculateMarginLeft = false;
						}
						else
						{
							if (marginLeft != null)
							{
								writer.WriteAttributeString("margin-left", marginLeft); 
								isCalculateMarginLeft = false;
							}
						}					
					}

					// For fixed shapes the right margin is written as the "right" offset; for all
					// others it is written as margin-right.
					if (position == "fixed")
					{
						if (marginRight != null)
						{
							writer.WriteAttributeString("right", marginRight);
						}
					}
					else
					{
						if (marginRight != null)
						{
							writer.WriteAttributeString("margin-right", marginRight);
						}
					}

					// When no margin-left was written, start-indent and text-indent are reset to
					// 0pt.
					if (isCalculateMarginLeft)
					{
						writer.WriteAttributeString("start-indent", "0pt");
						writer.WriteAttributeString("text-indent", "0pt"); 
					}
				}			
			}

			// This wrapper is written whether or not containers were opened. It uses a 1pt,
			// left-aligned block around the foreign object.
			writer.WriteStartElement("fo:block");	//open fo:block #1
			writer.WriteAttributeString("font-size","1pt");

			writer.WriteAttributeString("text-align","left");
			writer.WriteAttributeString("text-align-last","left");

			writer.WriteStartElement("fo:instream-foreign-object"); //open fo:instream-foreign-object #1
			writer.WriteAttributeString("content-type","xml/vml");

			// The group width is the width-page entity for reader.listTotal minus the left and
			// right margin-page entities for reader.tableTotal.
			writer.WriteStartElement("v:group");
			writer.WriteAttributeString("default","true");
			writer.WriteStartAttribute("width", null);
			writer.WriteEntityRef("width-page_" + reader.listTotal);
			writer.WriteString("-");
			writer.WriteEntityRef("margin-left-page_" + reader.tableTotal);
			writer.WriteString("-");
			writer.WriteEntityRef("margin-right-page_" + reader.tableTotal);
			writer.WriteEndAttribute();
			
			// The original style string, with nothing removed, is kept here on an otherwise empty
			// v:style element.
			writer.WriteStartElement("v:style"); //open v:style #1
			if (styl!=null)
			{		
				writer.WriteAttributeString("style",styl);
			}
			writer.WriteEndElement();		//close v:style #1
			
			string outerXML =reader.ReadOuterXml();
			//
			// Remove all styles after insertion in FOP
			//

			if (outerXML !=null && outerXML.Length>0)
			{
				// Only the first style attribute is removed: <v:shape id="a" style="width:1pt">
				// becomes <v:shape id="a" >. Later style attributes stay.
				int i = outerXML.IndexOf("style=\"");
				if (i!=-1)
				{
					int j=outerXML.IndexOf("\"",i+7);
					if (j!=-1)
					{
						outerXML=outerXML.Remove(i,j-i+1);
					}
				}
			}
			int srcIndex=0;
			while (srcIndex!=-1 && outerXML.Length>1)
			{
				// The search starts at srcIndex+1, so a "src=" at index 0 is never matched.
				srcIndex=outerXML.IndexOf("src=\"",srcIndex+1);
				if (srcIndex!=-1)
				{
					int k = outerXML.IndexOf("\"",srcIndex+5);
					string hashKey = outerXML.Substring(srcIndex+5,k-srcIndex-5);
					// When the src value is a key in reader.colorIndex, it is replaced by
					// "base64:" plus the stored value; src="k" with entry V becomes
					// src="base64:V".
					if (reader.colorIndex.Contains(hashKey))
					{
						outerXML= outerXML.Remove(srcIndex+5,k-srcIndex-5);
						outerXML=outerXML.Insert(srcIndex+5,"base64:"+(string)reader.colorIndex[hashKey]);
					}
				}
			}
			//
			// Replace v:textbox WordML content to appropriate FO subtree
			//
			int textboxStart=0;
			while (textboxStart!=-1 && outerXML.Length>1)
			{
				// Each search starts one past the previous hit. The opening tag of a rewritten
				// textbox is re-inserted at the same index, so it is passed over next time.
				textboxStart=outerXML.IndexOf("<v:textbox",textboxStart+1);
				if (textboxStart!=-1)
				{
					bool isChild = true;
					int k = outerXML.IndexOf(">",textboxStart+1);
					int j=-1;
					// A self-closing <v:textbox .../> has no body and is left unchanged.
					if (outerXML[k-1] == '/')
					{
						j=k+1;		
						isChild = false;
					}
					else
					{
						j= outerXML.IndexOf("</v:textbox>",k+1);
					}
					if (j!=-1)
					{
						if (isChild)
						{
							string tmp=outerXML.Substring(textboxStart,k-textboxStart+1);
							string childNode =outerXML.Substring(k+1,j-k-1);

							// Removes the whole textbox from its opening tag through
							// "</v:textbox>", which is twelve characters. The rebuilt version is
							// inserted at the same index below.
							outerXML= outerXML.Remove(textboxStart,j+12-textboxStart);

							// Wraps the textbox body in w:body and a w:wordDocument root with
							// namespace declarations, so it can be converted as a standalone
							// document.
							childNode = "<w:body>"+childNode+"</w:body>";
							childNode = " w:macrosPresent=\"no\" w:embeddedObjPresent=\"no\" w:ocxPresent=\"no\" xml:space=\"preserve\">"+childNode;
							childNode = " xmlns:wsp=\"http://schemas.microsoft.com/office/word/2003/wordml/sp2\" xmlns:sl=\"http://schemas.microsoft.com/schemaLibrary/2003/core\""+childNode;
							childNode = " xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\" xmlns:wx=\"http://schemas.microsoft.com/office/word/2003/auxHint\""+childNode;
							childNode = " xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:v=\"urn:schemas-microsoft-com:vml\" xmlns:w10=\"urn:schemas-microsoft-com:office:word\""+childNode;
							childNode = "<w:wordDocument xmlns:aml=\"http://schemas.microsoft.com/aml/2001/core\" xmlns:dt=\"uuid:C2F41010-65B3-11d1-A29F-00AA00C14882\" xmlns:ve=\"http://schemas.openxmlformats.org/markup-compatibility/2006\""+childNode;
							childNode+="</w:wordDocument>";
							
							System.IO.Stream str = new System.IO.MemoryStream(System.Text.Encoding.UTF8.GetBytes(childNode));
							
							System.IO.Stream output = new System.IO.MemoryStream();

							// The nested conversion shares the list context, style sheet, config
							// and resources. It gets colorIndex by ref, so any entries it adds are
							// seen by this reader too.
							new Dalronia.WordML.WordMlConverter(str,reader.GetListContext(),reader.GetStyleSheet(),ref output, reader.config, reader.Resources, ref reader.colorIndex);
							output.Position=0;

							System.IO.StreamReader sr =new System.IO.StreamReader(output);

							string v = sr.ReadToEnd();
							
							// Keeps only the content between the first fo:flow start tag and its
							// "</fo:flow>"; the nested document's page setup is discarded.
							int n = v.IndexOf("<fo:flow");

							k=v.IndexOf(">",n+1);
							j=v.IndexOf("</fo:flow>",k+1);
							string foTextbox = v.Substring(k+1,j-k-1);

							// Builds a new fo:root around the extracted content, with an
							// auto-sized page master, a page-sequence, a keep-together flow and a
							// 2000pt-high block-container, and puts the original textbox opening
							// tag before it.
							foTextbox="<fo:block-container height=\"2000pt\">"+foTextbox;
							foTextbox="<fo:flow flow-name=\"xsl-region-body\" keep-together=\"always\">"+foTextbox;
							foTextbox="<fo:page-sequence master-reference=\"default\">"+foTextbox;

							foTextbox="</fo:layout-master-set>"+foTextbox;
							foTextbox="</fo:simple-page-master>"+foTextbox;
							foTextbox="<fo:region-body/>"+foTextbox;					
							foTextbox="<fo:simple-page-master master-name=\"default\" page-width=\"auto\" page-height=\"auto\">"+foTextbox;
							foTextbox="<fo:layout-master-set>"+foTextbox;
							foTextbox="<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">"+foTextbox;
							
							foTextbox=tmp+foTextbox;
							foTextbox+="</fo:block-container>";
							foTextbox+="</fo:flow>";
							foTextbox+="</fo:page-sequence>";
							foTextbox+="</fo:root>";
							foTextbox+="</v:textbox>";
							// All page-sequence and flow tags in the inserted text are renamed,
							// nested output included, so none of them appear as fo:page-sequence
							// or fo:flow in the outer result.
							foTextbox=foTextbox.Replace("<fo:page-sequence","<fo:page1-sequence").Replace("</fo:page-sequence>","</fo:page1-sequence>");
							foTextbox=foTextbox.Replace("<fo:flow","<fo:f_low").Replace("</fo:flow>","</fo:f_low>");
							outerXML=outerXML.Insert(textboxStart,foTextbox);						
						}
					}
				}
			}
			// The rewritten markup is written without escaping, so it must already be well-formed
			// XML.
			writer.WriteRaw(outerXML);

			writer.WriteEndElement();		//close v:group #1
			writer.WriteEndElement(); //close fo:instream-foreign-object #1
			writer.WriteEndElement(); //close fo:block #1
			// The inline or block container opened after the style loop is closed below only
			// when a style was read.
			if (allowincell)
			{
				// Closes the container chosen by position and then the outer fo:block-container,
				// which were opened only when a style was present.
				writer.WriteEndElement();	//close fo:block-container #1
				writer.WriteEndElement();		//close fo:inline-container #1
			}
		}

		/// <summary>
		/// Has an empty body and is called by both constructors.
		/// </summary>
		protected void Initialize()
		{
		}
	}
}
