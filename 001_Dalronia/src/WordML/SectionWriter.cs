/*
 * Converts one wx:pBdrGroup element of a WordML stream into XSL-FO. The group's paragraphs and
 * tables are first rendered into a private string buffer. That buffer is then wrapped in an
 * fo:block whose attributes come from the group's borders, shading, margins and frame data, and
 * from the properties left by the last paragraph read. Depending on that paragraph's frame wrap
 * value, the block may be nested in an fo:float, in fo:block-container elements or in both, with
 * positions written as FO expressions that reference numbered page-geometry entities. When the
 * last paragraph carries section properties, the method writes a page layout through the master
 * writer, records the reader's current page values in its dictionaries, advances the reader's
 * counters and opens an fo:page-sequence, fo:flow and fo:block that stay open on return. The
 * reader's isInTextBox flag is true only while the group is being converted.
 */
using System;
using System.Xml;
using System.IO;

namespace Dalronia.WordML
{
		/// <summary>
		/// Each instance does all its work in its constructor. The fields are filled while the
		/// group is read and stay readable through the getters afterwards.
		/// </summary>
		internal class SectionWriter
		{
			// wx:borders
			private BorderSet borders;
			// wx:shd
			private ShadingProperties shading;
			// wx:margin-left
			private ValueProperty marginLeft;
			// wx:margin-right
			private ValueProperty marginRight;
			// wx:margin-top
			private ValueProperty marginTop;
			// wx:margin-bottom
			private ValueProperty marginBottom;
			// wx:apo
			private FrameProperties blockFrame;

			/// <summary>
			/// For callers that track the current section. sectionProperties is replaced by a
			/// w:sectPr child of the group, and again by the last paragraph's section properties,
			/// so after the call it holds the newest section seen.
			/// </summary>
			public SectionWriter( WordMlReader reader, FoWriter masterWriter, FoWriter writer, ref SectionProperties sectionProperties )
			{
				Initialize();

				WriteSection( reader, masterWriter, writer, ref sectionProperties );
			}

			/// <summary>
			/// Same conversion for callers that do not track sections. The section properties it
			/// receives live in a local and are dropped when the constructor ends, though any page
			/// sequence they trigger is still written to writer.
			/// </summary>
			public SectionWriter( WordMlReader reader, FoWriter masterWriter, FoWriter writer )
			{
				Initialize();
				SectionProperties sectionProperties = new SectionProperties();
				WriteSection( reader, masterWriter, writer, ref sectionProperties );
			}

			/// <summary>
			/// Works in a fixed order: read all children into the buffer, decide the borders, open
			/// the wrapping elements, write their attributes, paste the buffer, close the elements,
			/// then handle a section transition. An element's attributes must be written before its
			/// content, and the block's attributes depend on properties known only after every
			/// child of the group has been read. That is why the content is rendered first and
			/// inserted afterwards with WriteRaw.
			/// </summary>
			protected void WriteSection( WordMlReader reader, FoWriter masterWriter, FoWriter writer, ref SectionProperties sectionProperties )
			{
				// begin of parse of pBdrGroup element

				// flag denoting that there is a pBdrGroup parsing in progress
				reader.isInTextBox = true;

				// we are doing deferred reading
				// store all writes into the string buffer
				System.IO.StringWriter sw						= new System.IO.StringWriter();
				// Indentation is turned off for the buffered markup because that markup is later
				// inserted verbatim inside the fo:block.
				Dalronia.WordML.FoWriter swXmlWriter				= new Dalronia.WordML.FoWriter( sw );
				swXmlWriter.useIndentation						= false;

				// this is the first paragraph of the pBdrGroup
				// when it will be true, we will emit some
				// compensating fo:block elements
				bool pdg_para_first;
				// Passed to ParagraphReader and set to false after the first w:p, so only the
				// first paragraph of the group gets the first-paragraph handling.
				pdg_para_first									= true;

				// next paragraph properties
				// in the events of the pBdrGroup parsing
				ParagraphProperties group_next_para				= new ParagraphProperties();
				// next paragraph indentation
				// in the events of the pBdrGroup parsing
				Indentation group_next_indent					= new Indentation();

				// move to element attributes
				reader.MoveToElement();

				// paragraph properties
				Dalronia.WordML.Spacing spacing_it;

				// For an empty pBdrGroup no child is read, nothing is buffered, and
				// group_next_para stays the fresh instance created above. The loop ends at the
				// matching wx:pBdrGroup end tag, or when Read returns false at the end of input.
				if( reader.IsEmptyElement == false )
				{
					// this is not an empty element
					// read forward until the element close tag
					while( ( reader.Read() ) && ( !( reader.NodeType == System.Xml.XmlNodeType.EndElement && reader.Name.Equals( "wx:pBdrGroup" ) ) ) )
					{
						// check for element name
						switch( reader.Name )
						{
							// A w:sectPr inside the group overwrites the caller's section
							// properties through the ref parameter, but it starts no page sequence
							// by itself.
							case "w:sectPr":
								// get section properties attached to pBdrGroup element
								sectionProperties = new Dalronia.WordML.SectionProperties( reader );
								break;
							// If a property element repeats, the later one replaces the earlier
							// one. The same holds for every property case below.
							case "wx:borders":
								// get borders
								borders = new Dalronia.WordML.BorderSet( reader );
								break;
							case "wx:shd":
								// get shading
								shading = new Dalronia.WordML.ShadingProperties( reader );
								break;
							case "wx:margin-left":
								// get left indent
								marginLeft = new Dalronia.WordML.ValueProperty( reader );
								break;
							case "wx:margin-right":
								// get right indent
								marginRight = new Dalronia.WordML.ValueProperty( reader );
								break;
							case "wx:margin-top":
								// get top margin
								marginTop = new Dalronia.WordML.ValueProperty( reader );
								break;
							case "wx:margin-bottom":
								// get bottom margin
								marginBottom = new Dalronia.WordML.ValueProperty( reader );
								break;
							case "w:p":
								// paragraph in the group of paragraphs
								// we process it only to handle section
								// transitions and next-paragraph properties

								// this defers the paragraph content output
								// to the moment we know about all pBdrGroup properties
								// we save all output into the string writer we specified
								// above

								// paragraph group whitespace emulation
								spacing_it						= new Dalronia.WordML.Spacing();

								// ParagraphReader writes the paragraph into swXmlWriter, not into
								// writer, and can replace group_next_para and group_next_indent
								// through ref. After the loop they describe the last paragraph
								// read, and everything below depends on them.
								new ParagraphReader( reader, masterWriter, swXmlWriter, ref group_next_para, spacing_it, ref group_next_indent, pdg_para_first );

								// check if we have specified properties
								// for the next paragraph
								if( group_next_para != null )
								{
									// get the paragraph spacing
									spacing_it					= group_next_para.GetSpacing();
								}

								// this is not a first paragraph anymore
								pdg_para_first					= false;
								break;
							// Tables go into the same buffer, so they appear inside the wrapping
							// fo:block in document order together with the paragraphs.
							case "w:tbl":
								// table in the group of paragraphs
								// its output is deferred as well
								new Dalronia.WordML.TableWriter( reader, masterWriter, swXmlWriter );
								break;
							// blockFrame is assigned only here. Without a wx:apo child, no size
							// container and no frame padding are written later.
							case "wx:apo":
								// framed text
								blockFrame 						= new Dalronia.WordML.FrameProperties( reader );
								break;
								// transitions could be wx:sub-section and wx:sub-doc
								// they could not be present there
							default:
								break;
						}
					}
				}

				// drop the borders when the paragraph switches any of them off
				if( group_next_para != null )
				{
					// One "none" side in the last paragraph's border set is enough to drop the
					// whole group border set. For example, a paragraph whose only border entry is
					// a bottom "none" still removes the group's top, left and right borders and
					// their padding.
					if( group_next_para.GetBorders() != null )
					{
						if( ( group_next_para.GetBorders().GetTop() != null ) && ( group_next_para.GetBorders().GetTop().GetValue() == "none" ) )
						{
							borders										= null;
						}

						if( ( group_next_para.GetBorders().GetBottom() != null ) && ( group_next_para.GetBorders().GetBottom().GetValue() == "none" ) )
						{
							borders										= null;
						}

						if( ( group_next_para.GetBorders().GetLeft() != null ) && ( group_next_para.GetBorders().GetLeft().GetValue() == "none" ) )
						{
							borders										= null;
						}

						if( ( group_next_para.GetBorders().GetRight() != null ) && ( group_next_para.GetBorders().GetRight().GetValue() == "none" ) )
						{
							borders										= null;
						}
					}
				}
				/******************************/
				/* FRAMES AROUND PARAGRAHPS  */
				/****************************/
				bool open_frame           					= false;
				// Horizontal frames
				bool open_horis_frame   					= false;
				// Vertical frames
				bool open_vertic_frame    					= false;


				// Processing horizontal frames
				if (    group_next_para           != null
					&& group_next_para.GetFrameProperties() 	!= null
					&& group_next_para.GetFrameProperties().GetWrap() 	!= null
					)
				{
					// The wrap value picks the wrapper. Any value other than not-beside, through
					// or none gives an fo:float closed by one end element. Those three values take
					// the else branch, which also opens an fo:block-container and needs two end
					// elements. A null wrap, or no frame properties, writes neither.
					if (    group_next_para.GetFrameProperties().GetWrap() != "not-beside"
						&&	group_next_para.GetFrameProperties().GetWrap() != "through"
						&&	group_next_para.GetFrameProperties().GetWrap() != "none"
						)
					{
						// Tells the closing code to write one end element for this fo:float, after
						// the block and any size container have been closed.
						open_horis_frame 				= true;
						FrameProperties2 frame_it 		= group_next_para.GetFrameProperties();

						// emit start frame tag
						writer.WriteStartElement( "fo:float" );

						// align by center
						writer.WriteAttributeString( "float", "center" );
						// and hides all the content which is out of range of the frame

						writer.WriteAttributeString( "overflow", "hidden" );


						// Sizes are written as FO expressions rather than computed numbers. The
						// 0.05 factor turns twentieths of a point into points, so a width of 2880
						// becomes "2880pt*0.05", which is 144pt. A missing size falls back to
						// 100%.
						string frame_width 	= frame_it.GetWidth() + "pt*0.05";
						string frame_height 	= frame_it.GetHeight() + "pt*0.05";

						// process width
						if ( frame_it.GetWidth() == null )
						{
							frame_width										= "100%";
						}

						// process height
						if ( frame_it.GetHeight() == null )
						{
							frame_height 										= "100%";
						}

						// Offsets use the same scale with the unit placed after the factor. An X
						// of 720 gives "720*0.05pt", which is 36pt, and a missing offset becomes
						// 0pt.
						string x_shift			= frame_it.GetX() 	+ "*0.05pt";
						string y_shift       	= frame_it.GetY()  + "*0.05pt";

						if(frame_it.GetX() == null)
							x_shift = "0pt";

						if(frame_it.GetY() == null)
							y_shift = "0pt";


						// vertical position (relative to "page", "margin", "text")
						if (frame_it.GetVAnchor() == "text" && frame_it.GetY() != null )
							writer.WriteAttributeString( "margin-top", y_shift );

						// Relative to the margin, a Y alignment maps to a fixed before value (top
						// 0pt, bottom 100%, center 50%) and ignores the Y offset. Only an
						// unaligned frame uses the offset.
						if ( frame_it.GetVAnchor() == "margin" )
						{
							// what part of element will be used (center point by default)
							// circumstans, when we using corner point instead of block center)
							if ( frame_it.GetYAlign() != null )
							{
								if ( frame_it.GetYAlign() == "top"  )
									writer.WriteAttributeString( "before", "0pt" );

								if ( frame_it.GetYAlign() == "bottom"  )
									writer.WriteAttributeString( "before", "100%" );

								if ( frame_it.GetYAlign() == "center"  )
									writer.WriteAttributeString( "before", "50%" );

							}
							else
								writer.WriteAttributeString( "before", "0pt+" + y_shift );

						}

						// Relative to the page, the entity holding the top page margin is
						// subtracted so that the origin moves from the body region to the page
						// edge.
						if ( frame_it.GetVAnchor() == "page" )
						{
							// what part of element will be used (center point by default)
							// circumstans, when we using corner point instead of block center)

							if ( frame_it.GetYAlign() != null )
							{
								if ( frame_it.GetYAlign() == "top"  )
								{
									writer.WriteStartAttribute("before", null);
										writer.WriteString("-");
										// The entity name carries the reader's counter as it
										// stands now. This method increments tableTotal and
										// listTotal only in its section transition code at the
										// end, after the frame has been written.
										writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
									writer.WriteEndAttribute();
								}

								// Example with tableTotal 2, listTotal 1 and height 2880: before
								// becomes "-&margin-top-page_2;+&height-page_1;-2880pt*0.05",
								// placing the frame's bottom edge at the page bottom.
								if ( frame_it.GetYAlign() == "bottom"  )
								{
									writer.WriteStartAttribute("before", null);
										writer.WriteString("-");
										writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
										writer.WriteString("+");

										writer.WriteEntityRef("height-page_"+reader.listTotal);
										if(frame_height != null && frame_height != "100%")
											writer.WriteString("-"+frame_height);
									writer.WriteEndAttribute();
								}


								if ( frame_it.GetYAlign() == "center"  )
									writer.WriteAttributeString( "before", "50%" );

							}
							else
							{
								writer.WriteStartAttribute("before", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
									writer.WriteString("+"+y_shift);
								writer.WriteEndAttribute();
							}

						}


						// horisontal position  (relative to "page", "margin", "text")

						// from which edge will element offset
						if (frame_it.GetHAnchor() == "text" )
						{
							// Relative to text, both start and end are set, so that 100% minus
							// start minus end leaves exactly the frame width. With X 720 and width
							// 2880, start is 36pt and end is 100% minus 144pt minus 36pt.
							writer.WriteAttributeString( "start", x_shift );

							if(frame_width != null)
								writer.WriteAttributeString( "end", "100% - (" + frame_width + ") - " + x_shift );
							else
								writer.WriteAttributeString( "end", "100% - " + x_shift );
						}
						if (frame_it.GetHAnchor() == "margin" )
						{
							if ( frame_it.GetXAlign() != null )
							{
								// Each margin alignment makes start plus end equal 100% minus the
								// frame width. Left puts all of the slack in end, and right puts
								// it all in start.
								if ( frame_it.GetXAlign() == "left"  )
								{
									writer.WriteAttributeString( "start", "0pt" );
									if(frame_width != null)
										writer.WriteAttributeString( "end", "100% - ( " + frame_width + " ) " );
									else
										writer.WriteAttributeString( "end", "100%");
								}
								if ( frame_it.GetXAlign() == "right"  )
								{
									if(frame_width != null)
										writer.WriteAttributeString( "start", "100% - ( " + frame_width + " ) " );
									else
										writer.WriteAttributeString( "start", "100%");

									writer.WriteAttributeString( "end", "0pt" );
								}
								// Center splits the slack evenly: start and end are both 50% minus
								// half the width, so exactly the width remains between them.
								if ( frame_it.GetXAlign() == "center" && frame_width != null )
								{
									writer.WriteAttributeString( "start", "50%-(" +  frame_width + ")*0.5" );
									writer.WriteAttributeString( "end", "50%-(" +  frame_width  + ")*0.5" );
								}
							} else
							{
								// With no X alignment, the X offset is added to start and taken
								// out of the end slack, which keeps the width unchanged.
								writer.WriteAttributeString( "start", "0pt+" + x_shift );
								if(frame_width != null)
									writer.WriteAttributeString( "end", "100%-(" + frame_width + ")-" + x_shift );
								else
									writer.WriteAttributeString( "end", "100%-" + x_shift );
							}
						}

						if ( frame_it.GetHAnchor() == "page" )
						{
							if ( frame_it.GetXAlign() != null )
							{
								// Page-relative left: start is pulled outward by the left page
								// margin entity, and end gets the same margin back, so the two
								// still total 100% minus the width.
								if ( frame_it.GetXAlign() == "left"  )
								{
									writer.WriteStartAttribute("start", null);
										writer.WriteString("-");
										writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
									writer.WriteEndAttribute();

									if (frame_width != null)
									{
										writer.WriteStartAttribute("end", null);
											writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
											writer.WriteString("+");
											writer.WriteString("100%-" + frame_width);
										writer.WriteEndAttribute();
									}
									else
									{
										writer.WriteStartAttribute("end", null);
											writer.WriteString("-");
											writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
											writer.WriteString("+");
											// SINGLE column mode
											writer.WriteString("100%");
										writer.WriteEndAttribute();
									}


								}
								// Page-relative right mirrors the left case, using the right page
								// margin entity on both sides.
								if ( frame_it.GetXAlign() == "right"  )
								{
									if(frame_width != null)
									{
										writer.WriteStartAttribute("start", null);
											writer.WriteEntityRef("margin-right-page_"+reader.tableTotal);
											writer.WriteString("+");
											writer.WriteString("100%-" + frame_width);
										writer.WriteEndAttribute();
									}
									else
										writer.WriteAttributeString( "start", "0pt" );

									writer.WriteStartAttribute("end", null);
										writer.WriteString("-");
										writer.WriteEntityRef("margin-right-page_"+reader.tableTotal);
										writer.WriteString("+");
										writer.WriteString("0pt");
									writer.WriteEndAttribute();
								}
								if ( frame_it.GetXAlign() == "center" && frame_width != null )
								{
									// Page center: each side is pulled outward by its own page
									// margin, then set to half of the page width entity minus half
									// of the frame width.
									writer.WriteStartAttribute("start", null);
										writer.WriteString("-");
										writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
										writer.WriteString("+0.5*");
										writer.WriteEntityRef("width-page_"+reader.listTotal);
										writer.WriteString(" - ");
										writer.WriteString(frame_width);
										writer.WriteString("*0.5");
									writer.WriteEndAttribute();

									writer.WriteStartAttribute("end", null);
										writer.WriteString("-");
										writer.WriteEntityRef("margin-right-page_"+reader.tableTotal);
										writer.WriteString("+0.5*");
										writer.WriteEntityRef("width-page_"+reader.listTotal);
										writer.WriteString(" - ");
										writer.WriteString(frame_width);
										writer.WriteString("*0.5");
									writer.WriteEndAttribute();
								}
							} else
							{
								// With no alignment, start is the X offset measured from the page
								// edge, and end takes back the page margin and the offset.
								writer.WriteStartAttribute("start", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
									writer.WriteString("+");
									writer.WriteString(x_shift);
								writer.WriteEndAttribute();


									if(frame_width != null)
									{
										writer.WriteStartAttribute("end", null);
											writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
											writer.WriteString("-");
											writer.WriteString(x_shift);
											writer.WriteString("+");
											writer.WriteString("100%-" +frame_width);
										writer.WriteEndAttribute();
									}
									else
									{
										writer.WriteStartAttribute("end", null);
											writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
											writer.WriteString("-");
											writer.WriteString(x_shift);
											writer.WriteString("+");
											// SINGLE column mode
											writer.WriteString("100%");
										writer.WriteEndAttribute();
									}
							}

						}

					}
					else
					{
						// Tells the closing code to end two elements, the fo:block-container
						// opened below and this fo:float. It also keeps the group borders off the
						// inner fo:block, since they go on the container instead.
						open_vertic_frame 						= true;
						FrameProperties2 frame_it				= group_next_para.GetFrameProperties();

						// emit start frame tag
						writer.WriteStartElement( "fo:float" );
						// align by center
						writer.WriteAttributeString( "float", "center" );


						// Inside a list or table the float is tied to the page with ref-parent,
						// and the position values below change to match. Margin anchors then use
						// the page margin entities, while page anchors use plain 0pt.
						if(reader.isInList || reader.isInTable){
							writer.WriteAttributeString("ref-parent", "page");
						}

						// Only the height is prepared here. The width is written on the
						// block-container directly from the frame properties.
						string frame_height 										= frame_it.GetHeight() 	+ "pt*0.05";

						// process height
						if ( frame_it.GetHeight() == null )
						{
							frame_height 												= "100%";
						}

						string x_shift											= frame_it.GetX()		+ "*0.05pt";
						string y_shift      									= frame_it.GetY() 		+ "*0.05pt";

						if(frame_it.GetX() == null)
							x_shift = "0pt";

						if(frame_it.GetY() == null)
							y_shift = "0pt";


						// horisontal position  (relative to "page", "margin", "text")

						// from which edge will element offset
						if (frame_it.GetHAnchor() == "margin")
						{
							if (reader.isInList || reader.isInTable)
							{
								writer.WriteStartAttribute("start", null);
									writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
								writer.WriteEndAttribute();
								writer.WriteStartAttribute("end", null);
									writer.WriteEntityRef("margin-right-page_"+reader.tableTotal);
								writer.WriteEndAttribute();
							}
							else
							{
								writer.WriteAttributeString("start", "0pt");
								writer.WriteAttributeString("end", "0pt");
							}
						}

						if (frame_it.GetHAnchor() == "page")
						{
							if(reader.isInList || reader.isInTable){
								writer.WriteAttributeString("start","0pt");
								writer.WriteAttributeString("end","0pt");
							}
							else{
								writer.WriteStartAttribute("start", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
								writer.WriteEndAttribute();
								writer.WriteStartAttribute("end", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-right-page_"+reader.tableTotal);
								writer.WriteEndAttribute();
							}
						}

						// vertical position (relative to "page", "margin", "text")


						if (frame_it.GetVAnchor() == "text" && frame_it.GetY() != null )
							writer.WriteAttributeString( "margin-top", y_shift );

						// Margin-anchored placement: top alignment inside a list or table adds the
						// top page margin entity, bottom and center are fixed percentages, and an
						// unaligned frame uses the Y offset, plus the top margin entity inside a
						// list or table.
						if (frame_it.GetVAnchor() == "margin")
						{
							if (frame_it.GetYAlign() != null)
							{
								if (frame_it.GetYAlign() == "top")
								{
									if (reader.isInList || reader.isInTable)
									{
										writer.WriteStartAttribute("before", null);
											writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
										writer.WriteEndAttribute();
									}
									else
										writer.WriteAttributeString("before", "0pt");
								}
								if (frame_it.GetYAlign() == "bottom")
									writer.WriteAttributeString("before", "100%");

								if (frame_it.GetYAlign() == "center")
									writer.WriteAttributeString("before", "50%");
							}
							else
							{
								if (reader.isInList || reader.isInTable)
								{
									writer.WriteStartAttribute("before", null);
										writer.WriteString(y_shift + " + ");
										writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
									writer.WriteEndAttribute();
								} else
									writer.WriteAttributeString("before", y_shift);
							}
						}

						// Page-anchored placement follows the horizontal-frame page case, except
						// inside a list or table. There, top alignment gives 0pt and an unaligned
						// Y offset is used as is, with no page margin entity.
						if ( frame_it.GetVAnchor() == "page" )
						{
							// what part of element will be used (center point by default)
							// circumstans, when we using corner point instead of block center)
							if ( frame_it.GetYAlign() != null )
							{
								if (frame_it.GetYAlign() == "top")
								{
									if (reader.isInList || reader.isInTable)
									{
										writer.WriteAttributeString("before", "0pt");
									}
									else
									{
										writer.WriteStartAttribute("before", null);
											writer.WriteString("-");
											writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
										writer.WriteEndAttribute();
									}
								}

								if ( frame_it.GetYAlign() == "bottom"  )
								{
									writer.WriteStartAttribute("before", null);
										writer.WriteString("-");
										writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
										writer.WriteString("+");
										writer.WriteEntityRef("height-page_"+reader.listTotal);
										if(frame_height != null && frame_height != "100%")
											writer.WriteString("-"+frame_height);
									writer.WriteEndAttribute();
								}

								if ( frame_it.GetYAlign() == "center"  )
									writer.WriteAttributeString( "before", "50%" );

							}
							else
							{
								if (reader.isInList || reader.isInTable)
								{
									writer.WriteAttributeString("before", y_shift);
								}
								else
								{
								writer.WriteStartAttribute("before", null);
									writer.WriteString("-");
									writer.WriteEntityRef("margin-top-page_"+reader.tableTotal);
									writer.WriteString("+"+y_shift);
								writer.WriteEndAttribute();
								}
							}

						}


					// This container is the first of the two elements closed for this branch. Its
					// width and height are the frame size scaled by 0.05, without the 100%
					// fallback used for frame_height.
					writer.WriteStartElement( "fo:block-container" );
					writer.WriteAttributeString( "overflow", "hidden" );

						writer.WriteAttributeString( "width", frame_it.GetWidth() + "pt*0.05" );
						writer.WriteAttributeString( "height", frame_it.GetHeight() + "pt*0.05" );

						// In this branch the group borders go on the container. The matching code
						// for fo:block further down is skipped while open_vertic_frame is true, so
						// each border is written once.
						if ( borders										!= null )
						{
							if ( borders.GetTop()							!= null )
							{
								if ( borders.GetTop().GetColor() 				!= null )
									writer.WriteAttributeString( "border-top-color",	borders.GetTop().GetColor() );

								if ( borders.GetTop().GetSize()				!= null )
									writer.WriteAttributeString( "border-top-width", 	borders.GetTop().GetSizeInPoints() );

								if ( borders.GetTop().GetValue()				!= null )
									writer.WriteAttributeString( "border-top-style", 	borders.GetTop().GetValue() );

								if ( borders.GetTop().GetSpace()				!= null )
									writer.WriteAttributeString( "padding-top",			borders.GetTop().GetSpace() + "pt" );

								// Retain conditionality keeps the top border and its width on
								// every area the container is split into across a page break.
								// Bottom gets the same treatment, while left and right do not.
								writer.WriteAttributeString( "border-before-width.conditionality", "retain" );
							}

							if ( borders.GetBottom()							!= null )
							{
								if ( borders.GetBottom().GetColor()				!= null )
									writer.WriteAttributeString( "border-bottom-color",	borders.GetBottom().GetColor() );

								if ( borders.GetBottom().GetSize()				!= null )
									writer.WriteAttributeString( "border-bottom-width", borders.GetBottom().GetSizeInPoints() );

								if ( borders.GetBottom().GetValue()				!= null )
									writer.WriteAttributeString( "border-bottom-style", borders.GetBottom().GetValue() );

								if ( borders.GetBottom().GetSpace()				!= null )
									writer.WriteAttributeString( "padding-bottom", 		borders.GetBottom().GetSpace() + "pt" );

								writer.WriteAttributeString( "border-after-width.conditionality", "retain" );
							}

							if ( borders.GetLeft()							!= null )
							{
								if ( borders.GetLeft().GetColor()				!= null )
									writer.WriteAttributeString( "border-left-color", 	borders.GetLeft().GetColor() );

								if ( borders.GetLeft().GetSize()				!= null )
									writer.WriteAttributeString( "border-left-width", 	borders.GetLeft().GetSizeInPoints() );

								if ( borders.GetLeft().GetValue()				!= null )
									writer.WriteAttributeString( "border-left-style", 	borders.GetLeft().GetValue() );

								if ( borders.GetLeft().GetSpace()				!= null )
									writer.WriteAttributeString( "padding-left", 		borders.GetLeft().GetSpace() + "pt" );
							}

							if ( borders.GetRight()							!= null )
							{
								if ( borders.GetRight().GetColor()				!= null )
									writer.WriteAttributeString( "border-right-color", 	borders.GetRight().GetColor() );

								if ( borders.GetRight().GetSize()				!= null )
									writer.WriteAttributeString( "border-right-width", 	borders.GetRight().GetSizeInPoints() );

								if ( borders.GetRight().GetValue()				!= null )
									writer.WriteAttributeString( "border-right-style", 	borders.GetRight().GetValue() );

								if ( borders.GetRight().GetSpace()				!= null )
									writer.WriteAttributeString( "padding-right", 		borders.GetRight().GetSpace() + "pt" );
							}
						}

						// For a frame with anchorsToPage, alignment becomes a container margin.
						// Left or right alignment gives 0pt on that side. Center sets margin-right
						// to half of the page width entity minus the left page margin entity. No
						// alignment uses the X offset as margin-left.
						if(frame_it.anchorsToPage)
						{
							// horisontal position  (relative to "page", "margin", "text")

							// from which edge will element offset
							if (frame_it.GetHAnchor() == "margin" || frame_it.GetHAnchor() == "page"  )
							{

								if ( frame_it.GetXAlign() != null )
								{
									if ( frame_it.GetXAlign() == "left"  )
										writer.WriteAttributeString( "margin-left", 0+"pt" );

									if ( frame_it.GetXAlign() == "right"  )
										writer.WriteAttributeString( "margin-right", 0+"pt" );

									if ( frame_it.GetXAlign() == "center" )
									{
										writer.WriteStartAttribute("margin-right", null);
											writer.WriteString("(");
											writer.WriteEntityRef("width-page_"+reader.listTotal);
											writer.WriteString("-");
											writer.WriteEntityRef("margin-left-page_"+reader.tableTotal);
											writer.WriteString(")");
											writer.WriteString("*0.5");
										writer.WriteEndAttribute();
									}
								} else
								{
										writer.WriteAttributeString( "margin-left", x_shift );
								}
							}
						}
				}

				}

				// process width and height attributes
				if( group_next_para != null )
				{
					// Each size is copied from the last paragraph's frame only when that paragraph
					// sets it, so a missing width keeps the value wx:apo gave.
					if( ( group_next_para.GetFrameProperties() != null ) && ( blockFrame != null ) )
					{
						if( group_next_para.GetFrameProperties().GetWidth() != null )
						{
							// blockFrame is set only by a wx:apo child element, and here its
							// size is updated only when it was set.
							blockFrame.SetWidth( group_next_para.GetFrameProperties().GetWidth() );
						}

						if( group_next_para.GetFrameProperties().GetHeight() != null )
						{
							blockFrame.SetHeight( group_next_para.GetFrameProperties().GetHeight() );
						}
					}
				}

				if( blockFrame != null )
				{
					// A size container is opened only when a width or a height is known.
					// open_frame makes the closing code end it after the fo:block and keeps the
					// frame padding below from being written.
					if( ( blockFrame.GetWidth() != null ) || ( blockFrame.GetHeight() != null ) )
					{
						// emit fo:block-container element
						writer.WriteStartElement( "fo:block-container" );

						// width
						if( blockFrame.GetWidth() != null )
						{
							// Width and height are written as returned by GetValue, unlike the
							// scaled frame sizes in the branches above.
							writer.WriteAttributeString( "width", blockFrame.GetWidth().GetValue() );
						}

						// height
						if( blockFrame.GetHeight() != null )
						{
							writer.WriteAttributeString( "height", blockFrame.GetHeight().GetValue() );
						}

						open_frame								= true;
					}
				}

				// emit fo:block element
				writer.WriteStartElement( "fo:block" );

				// handle other conditions only when block-container was not emitted
				if( ( open_frame == false ) && ( blockFrame != null ) )
				{
					// emit top and bottom padding
					if( blockFrame.GetVertFromText() != null )
					{
						// Top padding from the frame is written only when the block will get no
						// padding-top from the group's top border space further down, so the
						// attribute is not written twice. In the frame-with-container branch those
						// borders sit on the container, so the block can take this padding. Bottom
						// follows the same rule.
						if( open_vertic_frame || ( borders == null ) || ( borders.GetTop() == null ) || ( borders.GetTop().GetSpace() == null ) )
							writer.WriteAttributeString( "padding-top", blockFrame.GetVertFromText().GetValue() );
						if( open_vertic_frame || ( borders == null ) || ( borders.GetBottom() == null ) || ( borders.GetBottom().GetSpace() == null ) )
							writer.WriteAttributeString( "padding-bottom", blockFrame.GetVertFromText().GetValue() );
					}

					// emit left and right paddings
					if( blockFrame.GetHorizFromText() != null )
					{
						writer.WriteAttributeString( "padding-left", blockFrame.GetHorizFromText().GetValue() );
						writer.WriteAttributeString( "padding-right", blockFrame.GetHorizFromText().GetValue() );
					}
				}

				// paragraph spacing
				if( group_next_para != null )
				{
					// Spacing comes from the last paragraph. A group margin-top or margin-bottom
					// takes precedence: spacing is written only when that margin has no value, and
					// the group margin is written below only when it has one, so each attribute
					// appears at most once.
					spacing_it									= group_next_para.GetSpacing();

					// With autospacing on, the margin is fixed at 300*0.05pt, which is 15pt, and
					// an explicit before or after value is ignored. Otherwise GetBefore and
					// GetAfter are written verbatim.
					if( spacing_it != null )
					{
						// space before the paragraph
						if( ( ( marginTop == null ) || ( marginTop.GetValue() == null ) ) && ( spacing_it.GetBeforeAutospacing() == "on" ) )
						{
							// automatic light spacing
							writer.WriteAttributeString( "margin-top", "300*0.05pt" );
						}
						else if( ( ( marginTop == null ) || ( marginTop.GetValue() == null ) ) && ( spacing_it.GetBefore() != null ) )
						{
							// unit writing is weird, but required by the XSL:FO
							// spec
							writer.WriteAttributeString( "margin-top", spacing_it.GetBefore() );
						}

						// space after the paragraph
						if( ( ( marginBottom == null ) || ( marginBottom.GetValue() == null ) ) && ( spacing_it.GetAfterAutospacing() == "on" ) )
						{
							// automatic light spacing
							writer.WriteAttributeString( "margin-bottom", "300*0.05pt" );
						}
						else if( ( ( marginBottom == null ) || ( marginBottom.GetValue() == null ) ) && ( spacing_it.GetAfter() != null ) )
						{
							// unit writing is weird, but required by the XSL:FO
							// spec
							writer.WriteAttributeString( "margin-bottom", spacing_it.GetAfter() );
						}
					}
				}

				// Shading contributes only a background color. Shading without a color adds
				// nothing.
				if( shading != null )
				{
					if( shading.GetColor() != null )
					{
						writer.WriteAttributeString( "background-color", shading.GetColor() );
					}
				}

				if( marginLeft != null )
				{
					// here we can have an issue with
					// the automatic layout - what if the
					// layout has not provided enough space
					// for the denented paragraph ?
					// In this case, there must be a backward
					// flow.

					// // start line height offset
					string left_start_col_offset			= "0pt";

					// group_next_indent is whatever the last ParagraphReader call left through its
					// ref parameter.
					if( ( group_next_indent != null ) && ( group_next_indent.GetFirstLine() != null ) )
					{
						left_start_col_offset						= group_next_indent.GetFirstLine() + "pt*0.05";
					}

					// When a left border width exists but marginLeft has no value, no margin-left
					// is written, because the else branch is not reached.
					if( ( borders != null ) && ( borders.GetLeft() != null ) && ( borders.GetLeft().GetSizeInPoints() != null ) )
					{
						if( marginLeft.GetValue() != null )
						{
							writer.WriteAttributeString( "margin-left", marginLeft.GetValue() + "pt*0.05 - " + borders.GetLeft().GetSizeInPoints() + " - " + left_start_col_offset );
						}
					}
					else if( marginLeft.GetValue() != null )
					{
						writer.WriteAttributeString( "margin-left", marginLeft.GetValue() + "pt*0.05 - " + left_start_col_offset );
					}
				}

				// Right, top and bottom margins are written as stored, without the 0.05 scale
				// applied to the left margin.
				if( marginRight != null )
				{
					if( marginRight.GetValue() != null )
					{
						writer.WriteAttributeString( "margin-right", marginRight.GetValue() );
					}
				}

				if( marginTop != null )
				{
					if( marginTop.GetValue() != null )
					{
						writer.WriteAttributeString( "margin-top", marginTop.GetValue() );
					}
				}

				if( marginBottom != null )
				{
					if( marginBottom.GetValue() != null )
					{
						writer.WriteAttributeString( "margin-bottom", marginBottom.GetValue() );
					}
				}

				// write some borders and shading
				// they could not be present
				if (open_vertic_frame == false)
				{
					// Written on the fo:block only when no frame container took them. borders may
					// already be null here because a "none" side in the last paragraph dropped
					// them.
					if ( borders																!= null )
					{
						if ( borders.GetTop()													!= null )
						{
							if ( borders.GetTop().GetColor() 										!= null )
								writer.WriteAttributeString( "border-top-color",							borders.GetTop().GetColor() );

							if ( borders.GetTop().GetSize()										!= null )
								writer.WriteAttributeString( "border-top-width", 							borders.GetTop().GetSizeInPoints() );

							if ( borders.GetTop().GetValue()										!= null )
								writer.WriteAttributeString( "border-top-style", 							borders.GetTop().GetValue() );

							if ( borders.GetTop().GetSpace()										!= null )
								writer.WriteAttributeString( "padding-top",									borders.GetTop().GetSpace() + "pt" );

							writer.WriteAttributeString( "border-before-width.conditionality",				"retain" );
						}

						if ( borders.GetBottom()													!= null )
						{
							if ( borders.GetBottom().GetColor()										!= null )
								writer.WriteAttributeString( "border-bottom-color",							borders.GetBottom().GetColor() );

							if ( borders.GetBottom().GetSize()										!= null )
								writer.WriteAttributeString( "border-bottom-width", 						borders.GetBottom().GetSizeInPoints() );

							if ( borders.GetBottom().GetValue()										!= null )
								writer.WriteAttributeString( "border-bottom-style", 						borders.GetBottom().GetValue() );

							if ( borders.GetBottom().GetSpace()										!= null )
								writer.WriteAttributeString( "padding-bottom",								borders.GetBottom().GetSpace() + "pt" );

							writer.WriteAttributeString( "border-after-width.conditionality",				"retain" );
						}

						if ( borders.GetLeft()													!= null )
						{
							if ( borders.GetLeft().GetColor()										!= null )
								writer.WriteAttributeString( "border-left-color", 							borders.GetLeft().GetColor() );

							if ( borders.GetLeft().GetSize()										!= null )
								writer.WriteAttributeString( "border-left-width", 							borders.GetLeft().GetSizeInPoints() );

							if ( borders.GetLeft().GetValue()										!= null )
								writer.WriteAttributeString( "border-left-style", 							borders.GetLeft().GetValue() );

							if ( borders.GetLeft().GetSpace()										!= null )
								writer.WriteAttributeString( "padding-left", 								borders.GetLeft().GetSpace() + "pt" );
						}

						if ( borders.GetRight()													!= null )
						{
							if ( borders.GetRight().GetColor()										!= null )
								writer.WriteAttributeString( "border-right-color", 							borders.GetRight().GetColor() );

							if ( borders.GetRight().GetSize()										!= null )
								writer.WriteAttributeString( "border-right-width", 							borders.GetRight().GetSizeInPoints() );

							if ( borders.GetRight().GetValue()										!= null )
								writer.WriteAttributeString( "border-right-style", 							borders.GetRight().GetValue() );

							if ( borders.GetRight().GetSpace()										!= null )
								writer.WriteAttributeString( "padding-right", 								borders.GetRight().GetSpace() + "pt" );
						}
					}
				}

				// write saved paragraph
				writer.WriteRaw( sw.ToString() );

				// close fo:block
				writer.WriteEndElement();

				// Closing runs in the reverse of opening: the fo:block just above, then the size
				// container, then either the horizontal fo:float or the container and fo:float of
				// the other branch. The two frame kinds exclude each other, so at most one of
				// those last branches runs.
				if( open_frame == true )
				{
					// close fo:block-container element
					writer.WriteEndElement();
				}

				// close horisontal frames
				if( open_horis_frame == true )
				{
					// close frame tag
					writer.WriteEndElement();
				}


				 // close vertical frames
				if( open_vertic_frame == true )
				{
					// close block container and frame tags
					writer.WriteEndElement();
					// The second end element closes the fo:float opened for this branch.
					writer.WriteEndElement();
				}

				// end of parse of pBdrGroup element

				// flag denoting that there is no pBdrGroup parsing in progress
				reader.isInTextBox										= false;

				// emit paragraph properties
				if( group_next_para != null )
				{
					// emit section transition
					SectionProperties next_sect_it							= group_next_para.GetSectionProperties();

					// Only section properties carried by the last paragraph start a transition. A
					// w:sectPr read directly from the group updates sectionProperties but opens no
					// page sequence here.
					if( next_sect_it != null )
					{
						// A pending suppress-numbering request turns the section into next-page
						// and clears the flag. Because the type is then no longer continuous, the
						// first branch below is taken.
						if(reader.GetSuppressNumbering())
						{
							next_sect_it.GetSectionType().SetValue("next-page");
							reader.SetSuppressNumbering( false );
						}

						// From here on the caller's ref holds the last paragraph's section,
						// whichever branch runs.
						sectionProperties = next_sect_it;

						// store this section and emit section transition
						if (sectionProperties.GetSectionType().GetValue() != "continuous" || (
							sectionProperties.GetSectionType().GetValue() == "continuous" &&
							(	reader.GetWidth() != sectionProperties.GetPageSize().GetWidth() ||
								reader.GetHeight() != sectionProperties.GetPageSize().GetHeight())
							)
						)
						{
							// Taken for any non-continuous section, and for a continuous one whose
							// page width or height differs from the reader's current values. A
							// continuous section of the same size goes to the else branch, which
							// also writes a raw marker and bumps the section counter.
							PageLayoutWriter2.WritePageLayout( masterWriter, writer, sectionProperties, reader );
							// Each value is stored under its counter's current value before that
							// counter is incremented. For example, with imageTotal 3 the column
							// span is stored under "3" and imageTotal becomes 4. Each of the three
							// counters advances by one per transition.
							reader.fontIndex[System.Convert.ToString(reader.imageTotal)] = reader.GetColumnSpan();
							reader.numberingIndex[System.Convert.ToString(reader.imageTotal)] = reader.GetIndentTwips();
							reader.imageTotal++;

							reader.noteIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetBorderColor();
							reader.commentIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetBorderStyle();
							reader.hyperlinkIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetFontName();
							reader.fieldIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetBackgroundColor();
							reader.tableTotal++;

							reader.frameIndex[System.Convert.ToString(reader.listTotal)]	= reader.GetWidth();
							reader.anchorIndex[System.Convert.ToString(reader.listTotal)]	= reader.GetHeight();
							reader.listTotal++;

							// check if we need to insert a page number string
							// at the page number location
							if( sectionProperties.GetPageNumberType() != null )
							{
								// The count is written before AddSection. With two sections
								// already listed, the raw text is "2 pageNum" and the list then
								// holds three.
								writer.WriteRaw( reader.GetSectionList().Count.ToString() + " pageNum" );
								reader.AddSection( sectionProperties.GetPageNumberType() );
							}

							// emit new page sequence
							writer.WriteStartElement("fo:page-sequence");
							// The page sequence, flow and block opened here are still open when
							// the method returns.
							writer.WriteAttributeString("master-reference", reader.GetImageCounter().ToString());

							// emit new page flow
							writer.WriteStartElement("fo:flow");
							writer.WriteAttributeString("flow-name","xsl-region-body");

							// emit new block
							writer.WriteStartElement("fo:block");
								writer.WriteAttributeString("line-height",WordBootstrap.LineHeight);
								writer.WriteAttributeString("span","custom");
								writer.WriteStartAttribute("column-count", null);
									// column-count and column-gap reference entities numbered by
									// imageTotal after its increment, for example column-count_4
									// when the counter was 3 before.
									writer.WriteEntityRef("column-count_"+reader.imageTotal);
								writer.WriteEndAttribute();
								writer.WriteStartAttribute("column-gap", null);
									writer.WriteEntityRef("column-gap_"+reader.imageTotal);
								writer.WriteEndAttribute();

						} else
						{
							PageLayoutWriter2.WritePageLayout( masterWriter, writer, sectionProperties, reader );
							reader.fontIndex[System.Convert.ToString(reader.imageTotal)] = reader.GetColumnSpan();
							reader.numberingIndex[System.Convert.ToString(reader.imageTotal)] = reader.GetIndentTwips();
							reader.imageTotal++;

							reader.noteIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetBorderColor();
							reader.commentIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetBorderStyle();
							reader.hyperlinkIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetFontName();
							reader.fieldIndex[System.Convert.ToString(reader.tableTotal)]	= reader.GetBackgroundColor();
							reader.tableTotal++;

							reader.frameIndex[System.Convert.ToString(reader.listTotal)]	= reader.GetWidth();
							reader.anchorIndex[System.Convert.ToString(reader.listTotal)]	= reader.GetHeight();
							reader.listTotal++;

							// check if we need to insert a page number string
							// at the page number location
							if( sectionProperties.GetPageNumberType() != null )
							{
								writer.WriteRaw( reader.GetSectionList().Count.ToString() + " pageNum" );
								reader.AddSection( sectionProperties.GetPageNumberType() );
							}

							// emit new page sequence
							writer.WriteStartElement("fo:page-sequence");
							writer.WriteAttributeString("master-reference", reader.GetImageCounter().ToString());
							// Only this branch writes this raw marker into the page sequence and
							// calls IncrementSectionCounter. The rest of the transition is the
							// same as in the first branch.
							writer.WriteRaw( "add_previous_with_preprevious_section" );
							reader.IncrementSectionCounter();

							// emit new page flow
							writer.WriteStartElement("fo:flow");
							writer.WriteAttributeString("flow-name","xsl-region-body");

							// emit new block
							writer.WriteStartElement("fo:block");
								writer.WriteAttributeString("line-height",WordBootstrap.LineHeight);
								writer.WriteAttributeString("span","custom");
								writer.WriteStartAttribute("column-count", null);
									writer.WriteEntityRef("column-count_"+reader.imageTotal);
								writer.WriteEndAttribute();
								writer.WriteStartAttribute("column-gap", null);
									writer.WriteEntityRef("column-gap_"+reader.imageTotal);
								writer.WriteEndAttribute();
						}
					}
				}
			}

			// borders
			public Dalronia.WordML.BorderSet GetBorders()
			{
				// Null when no wx:borders was read, or when a "none" side in the last paragraph
				// dropped the set.
				return borders;
			}

			// shading
			public Dalronia.WordML.ShadingProperties GetShading()
			{
				return shading;
			}

			// left indent
			public Dalronia.WordML.ValueProperty GetMarginLeft()
			{
				return marginLeft;
			}

			// right indent
			public Dalronia.WordML.ValueProperty GetMarginRight()
			{
				return marginRight;
			}

			// top margin
			public Dalronia.WordML.ValueProperty GetMarginTop()
			{
				return marginTop;
			}

			// bottom margin
			public Dalronia.WordML.ValueProperty GetMarginBottom()
			{
				return marginBottom;
			}

			// text frame
			public Dalronia.WordML.FrameProperties GetBlockFrame()
			{
				// Null unless the group had a wx:apo. Its width and height may have been replaced
				// by the last paragraph's frame size.
				return blockFrame;
			}

			/// <summary>
			/// Called first by both constructors. The body is empty, so the fields are still null
			/// when WriteSection starts.
			/// </summary>
			protected void Initialize()
			{
			}
		}
	}
