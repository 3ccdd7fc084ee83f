/*
 * Turns parsed section and run properties into XSL-FO markup through FoWriter calls.
 * WritePageLayout writes the page masters for one section to writer1 and that section's header,
 * footer and footnote-separator static content to writer2. The reader's image counter is the
 * suffix that ties together master names, region names, flow names and symbolIndex keys, and it is
 * advanced once per call so the next section gets fresh names. Each WriteStyled method opens one
 * fo:inline whose attributes come from a RunProperties and places a page number, citation, text or
 * image inside it. ReplaceDashedPageNumbers rewrites FO text that has already been generated, and
 * WriteTable renders merge rows as an fo:table styled by a numeric preset.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Collections;

	/// <summary>
	/// Holds static writers only. The constructor does nothing, and every method takes all of its
	/// inputs as arguments, so the class keeps no state between calls.
	/// </summary>
	internal class PageLayoutWriter2
	{
		public PageLayoutWriter2()
		{
		}

		#region Header/Footer

		/// <summary>
		/// Emits the page geometry for one section. A section with no header or footer parts,
		/// PreserveSpaces off and no border display rule gets a single simple-page-master named by
		/// the bare counter. Any other section gets first-, odd- and even- masters, a
		/// page-sequence-master that chooses among them, and the header and footer static content.
		/// Both paths close three elements that must already be open on writer2. The general path
		/// also adds six keys to reader.symbolIndex and reads the counter throughout, so the
		/// counter must stay the same until the final increment.
		/// </summary>
		public static void WritePageLayout(
			FoWriter writer1, 
			FoWriter writer2, 
			SectionProperties section,
			WordMlReader reader)
		{
			// Copies the section's margins, page size and column settings into the reader before
			// any markup is written. Each setter receives the value shown in its argument: the
			// bottom margin goes to SetBackgroundColor, the top margin to SetFontName, and so on.
			// How each stored value is used later is decided by the reader's code, not by the
			// setter name.
			reader.SetBackgroundColor(section.GetPageMargins().GetBottom());
			reader.SetFontName(section.GetPageMargins().GetTop());
			reader.SetBorderColor(section.GetPageMargins().GetLeft());
			reader.SetBorderStyle(section.GetPageMargins().GetRight());
			reader.SetLineSpacing(section.GetPageMargins().GetGutter());
			reader.SetVerticalAlign(section.GetPageMargins().GetFooter());
			reader.SetTextAlign(section.GetPageMargins().GetHeader());
			reader.SetHeight(section.GetPageSize().GetHeight());
			reader.SetWidth(section.GetPageSize().GetWidth());
			reader.SetColumnSpan(section.GetColumns().GetCount());
			reader.SetIndentTwips(section.GetColumns().GetSpace());

			// Configured bottom padding with a pt unit appended, so a BottomPadding of 6 gives
			// "6pt". It is subtracted at the end of every region-body margin-bottom expression in
			// both paths.
			string strOriginalBottom = reader.config.BottomPadding + "pt";
			if (strOriginalBottom == null)
				strOriginalBottom = "0pt";

			#region first

			// Fast path. It applies only to a section with no header parts, no footer parts and
			// PreserveSpaces off, and it produces no first/odd/even split at all.
			if (section.GetHeaders().Count == 0 &&
				section.GetFooters().Count == 0 &&
				!reader.GetPreserveSpaces())
			{
				// It further requires that no page border display rule is set. Such a rule needs
				// separate first-page and later-page masters, which only the general path writes
				// through its not-first-page and first-page tests.
				if (section.GetPageBorders() == null || section.GetPageBorders().GetDisplay() == null)
				{
					// The master is named by the bare counter, e.g. 3. The general path gives that
					// same bare name to its page-sequence-master, so a reference by the counter
					// alone resolves in either path.
					writer1.WriteStartElement("fo:simple-page-master");
					writer1.WriteAttributeString("master-name", reader.GetImageCounter().ToString());
					writer1.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
					writer1.WriteAttributeString("page-height", section.GetPageSize().GetHeight());
					// The page master's top and bottom margins are the header and footer
					// distances. The region-body margins written below cover the remaining
					// distance from there to the top and bottom page margins.
					writer1.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
					writer1.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

					// Unless borders are measured from the page edge, each side margin is the page
					// margin converted at 0.05pt per unit, minus the border size and the border
					// space. With a right margin of 1800, a border size of "2pt" and a space of 4,
					// the value is "1800*0.05pt - 2pt - 4pt". The FO processor evaluates this as
					// 90pt - 6pt = 84pt.
					if (section.GetPageBorders().GetOffsetFrom() != "page")
					{
						// Without an RTL gutter the gutter belongs on the left. GetEmitHeaders
						// decides whether it is added to this margin or, instead, to the
						// region-body top below.
						if (section.GetRtlGutter().GetValue() != "on")
						{
							writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
								"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
								section.GetPageBorders().GetRight().GetSpace() + "pt");
							// With EmitHeaders on, the gutter goes to the top, so margin-left
							// omits it. Otherwise gutter*0.05pt is appended, so a gutter of 360
							// adds 18pt.
							if (reader.GetEmitHeaders())
								writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
									"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
									section.GetPageBorders().GetLeft().GetSpace() + "pt");
							else
								writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
									"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
									section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
									section.GetPageMargins().GetGutter() + "*0.05pt");
						}
						else
						{
							// RTL gutter: the same formulas with left and right swapped, so the
							// gutter lands on margin-right when EmitHeaders is off.
							writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
								"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
								section.GetPageBorders().GetLeft().GetSpace() + "pt");
							if (reader.GetEmitHeaders())
								writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
									"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
									section.GetPageBorders().GetRight().GetSpace() + "pt");
							else
								writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
									"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
									section.GetPageBorders().GetRight().GetSpace() + "pt + " +
									section.GetPageMargins().GetGutter() + "*0.05pt");
						}
					}
					else
					{
						// Borders measured from the page: the page master keeps only the border
						// spaces as side margins. The page margins move into the region-body
						// padding further down.
						writer1.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() +
							"pt");
						writer1.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() +
							"pt");
					}

					// The counter is advanced right after its one use in master-name. Nothing
					// later in this path reads it.
					reader.IncrementImageCounter();
					// region-body carries the inner margins, padding, borders and columns for
					// every page of this section.
					writer1.WriteStartElement("fo:region-body");

					writer1.WriteAttributeString("region-name", "xsl-region-body");


					// Top margin is (top - header) at 0.05pt per unit, less the top border space
					// and size. With top 1440, header 720, space 4 and size "1pt", the value is
					// "(1440 - 720)*0.05pt - 4pt - 1pt", which is 36 - 4 - 1 = 31pt. With
					// EmitHeaders on, the gutter is added here as well.
					if (section.GetPageBorders().GetOffsetFrom() != "page")
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("margin-top", "(" + section.GetPageMargins().GetTop() +
								" - " + section.GetPageMargins().GetHeader() + ")*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() +
								"pt - " + section.GetPageBorders().GetTop().GetSize() + " + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						else
							writer1.WriteAttributeString("margin-top", "(" + section.GetPageMargins().GetTop() +
								" - " + section.GetPageMargins().GetHeader() + ")*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() +
								"pt - " + section.GetPageBorders().GetTop().GetSize());
						// The border space is repeated as padding, so content keeps that distance
						// from the border that is drawn on this same region.
						writer1.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

						// Bottom margin mirrors the top: (bottom - footer)*0.05pt, less the bottom
						// border space, a border size and strOriginalBottom. With bottom 1440,
						// footer 720, space 4, size "1pt" and padding "6pt", the value is 36 - 4 -
						// 1 - 6 = 25pt.
						writer1.WriteAttributeString("margin-bottom", "(" + section.GetPageMargins().GetBottom() +
							" - " + section.GetPageMargins().GetFooter() + ")*0.05pt - " + section.GetPageBorders().GetBottom().GetSpace() +
							"pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							strOriginalBottom);

						writer1.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");

						writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() +
							"pt");

						writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() +
							"pt");
					}
					else
					{
						// Page-relative borders: the margin here is only the border space less the
						// header distance, and the page margin is carried by padding-top instead.
						writer1.WriteAttributeString("margin-top", section.GetPageBorders().GetTop().GetSpace() +
							"pt - " + section.GetPageMargins().GetHeader() + "*0.05pt");

						// padding-top is the top margin at 0.05pt per unit, less the border space,
						// plus the border size, plus the gutter when EmitHeaders is on. With top
						// 1440, space 4 and size "1pt", it is 72 - 4 + 1 = 69pt.
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-top", section.GetPageMargins().GetTop() +
								"*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() + "pt+" +
								section.GetPageBorders().GetTop().GetSize() + " + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						else
							writer1.WriteAttributeString("padding-top", section.GetPageMargins().GetTop() +
								"*0.05pt - " + section.GetPageBorders().GetTop().GetSpace() + "pt+" +
								section.GetPageBorders().GetTop().GetSize());

						// The bottom mirrors the top. The margin is the border space less the
						// footer distance and strOriginalBottom, and the padding comes from the
						// bottom page margin.
						writer1.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() +
							"pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + strOriginalBottom);

						writer1.WriteAttributeString("padding-bottom", section.GetPageMargins().GetBottom() +
							"*0.05pt - " + section.GetPageBorders().GetBottom().GetSpace() + "pt+" +
							section.GetPageBorders().GetLeft().GetSize());

						// Side padding carries the page margins less the border size and space.
						// The gutter goes on the binding side unless EmitHeaders moved it to the
						// top.
						if (section.GetRtlGutter().GetValue() != "on")
						{
							if (reader.GetEmitHeaders())
								writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
									"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
									" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
							else
								writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
									"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
									" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
									section.GetPageMargins().GetGutter() + "*0.05pt");
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
						}
						else
						{
							if (reader.GetEmitHeaders())
								writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
									"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
									" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
							else
								writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
									"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
									" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
									section.GetPageMargins().GetGutter() + "*0.05pt");
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
						}

					}


					// Column count and gap are written as given. Each one is skipped when it is
					// null.
					if (section.GetColumns() != null)
					{
						if (section.GetColumns().GetCount() != null)
						{
							writer1.WriteAttributeString("column-count", section.GetColumns().GetCount());
						}

						if (section.GetColumns().GetSpace() != null)
						{
							writer1.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
						}
					}



					// Borders apply to the single master here, since this path runs only when no
					// display rule restricts them. Each side and each of its color, width and
					// style is skipped when null.
					PageBorders borders = section.GetPageBorders();
					if (borders != null)
					{
						if (borders.GetTop() != null)
						{
							if (borders.GetTop().GetColor() != null)
							{
								writer1.WriteAttributeString("border-top-color", borders.GetTop().GetColor());
							}
							if (borders.GetTop().GetSize() != null)
							{
								writer1.WriteAttributeString("border-top-width", borders.GetTop().GetSize());
							}
							if (borders.GetTop().GetValue() != null)
							{
								writer1.WriteAttributeString("border-top-style", borders.GetTop().GetValue());
							}
						}
						if (borders.GetBottom() != null)
						{
							if (borders.GetBottom().GetColor() != null)
							{
								writer1.WriteAttributeString("border-bottom-color", borders.GetBottom().GetColor());
							}
							if (borders.GetBottom().GetSize() != null)
							{
								writer1.WriteAttributeString("border-bottom-width", borders.GetBottom().GetSize());
							}
							if (borders.GetBottom().GetValue() != null)
							{
								writer1.WriteAttributeString("border-bottom-style", borders.GetBottom().GetValue());
							}
						}
						if (borders.GetLeft() != null)
						{
							if (borders.GetLeft().GetColor() != null)
							{
								writer1.WriteAttributeString("border-left-color", borders.GetLeft().GetColor());
							}
							if (borders.GetLeft().GetSize() != null)
							{
								writer1.WriteAttributeString("border-left-width", borders.GetLeft().GetSize());
							}
							if (borders.GetLeft().GetValue() != null)
							{
								writer1.WriteAttributeString("border-left-style", borders.GetLeft().GetValue());
							}
						}
						if (borders.GetRight() != null)
						{
							if (borders.GetRight().GetColor() != null)
							{
								writer1.WriteAttributeString("border-right-color", borders.GetRight().GetColor());
							}
							if (borders.GetRight().GetSize() != null)
							{
								writer1.WriteAttributeString("border-right-width", borders.GetRight().GetSize());
							}
							if (borders.GetRight().GetValue() != null)
							{
								writer1.WriteAttributeString("border-right-style", borders.GetRight().GetValue());
							}
						}
					}

					// Closes region-body, then the simple-page-master.
					writer1.WriteEndElement();
					writer1.WriteEndElement();

					// These two end calls, together with the one after the separator, close three
					// elements that writer2 has open on entry. The separator is written inside the
					// third of them.
					writer2.WriteEndElement();
					writer2.WriteEndElement();


					// Footnote separator: a solid gray rule 144pt long and 0.5pt thick, written as
					// an fo:leader in its own static-content flow named xsl-footnote-separator.
					writer2.WriteStartElement("fo:static-content");
					writer2.WriteAttributeString("flow-name", "xsl-footnote-separator");

					writer2.WriteStartElement("fo:block");

					writer2.WriteStartElement("fo:leader");
					writer2.WriteAttributeString("leader-pattern", "rule");
					writer2.WriteAttributeString("leader-length", "144pt");
					writer2.WriteAttributeString("rule-thickness", "0.5pt");
					writer2.WriteAttributeString("rule-style", "solid");
					writer2.WriteAttributeString("color", "gray");
					writer2.WriteEndElement();

					writer2.WriteEndElement();
					writer2.WriteEndElement();
					// Closes the third element that was open on writer2 on entry. The general path
					// ends writer2 the same way.
					writer2.WriteEndElement();

					// Returning here skips the general path and leaves symbolIndex untouched. The
					// counter has already been incremented.
					return;
				}
			}

			#endregion

			// General path. The header and footer lists are changed in place below: parts are
			// dropped, copied and finally consumed from index 0 as their static content is
			// written.
			ArrayList headers = section.GetHeaders();
			ArrayList footers = section.GetFooters();

			// Without a title page, a first-type part at index 0 is dropped, so no first-page
			// region or static content is made for it. Only index 0 is checked.
			if (!section.GetTitlePage().IsOn())
			{
				if (headers.Count > 0 && ((HeaderPart)headers[0]).GetType() == "first")
				{
					headers.RemoveAt(0);
				}
				if (footers.Count > 0 && ((FooterPart)footers[0]).GetType() == "first")
				{
					footers.RemoveAt(0);
				}
			}

			// With TrimWhitespace off, the loops remove the even parts they meet. The part at
			// copyIndex is then copied as a new even part, so even pages show the same content as
			// that part.
			if (!reader.GetTrimWhitespace())
			{
				for (int i = 0; i < headers.Count; i++)
				{
					if (((HeaderPart)headers[i]).GetType() == "even")
					{
						headers.RemoveAt(i);
					}
				}
				for (int i = 0; i < footers.Count; i++)
				{
					if (((FooterPart)footers[i]).GetType() == "even")
					{
						footers.RemoveAt(i);
					}
				}

				// copyIndex skips the first-page part when a title page is on, so the copy comes
				// from the part after it. For example, [first, odd] with a title page on copies
				// odd into a new even part, giving [first, odd, even].
				int copyIndex = 0;
				if (section.GetTitlePage().IsOn())
				{
					copyIndex = 1;
				}

				if (headers.Count > copyIndex)
				{
					// A new part is built from the source part, only its type is changed to even,
					// and it is appended at the end of the list.
					HeaderPart header2 = new HeaderPart((HeaderPart)headers[copyIndex]);
					header2.SetType("even");
					headers.Add(header2);
				}
				if (footers.Count > copyIndex)
				{
					FooterPart footer2 = new FooterPart((FooterPart)footers[copyIndex]);
					footer2.SetType("even");
					footers.Add(footer2);
				}
			}

			// A first-page region is made only for a first-type part at index 0. Parts of that
			// type at other positions do not set these flags.
			bool firstHeader = false, firstFooter = false;

			if (headers.Count > 0 && ((HeaderPart)headers[0]).GetType() == "first")
			{
				firstHeader = true;
			}

			if (footers.Count > 0 && ((FooterPart)footers[0]).GetType() == "first")
			{
				firstFooter = true;
			}

			// First-page master, named first-N after the counter, e.g. first-3. Its side margins
			// follow the same offsetFrom, RTL gutter and EmitHeaders rules as the fast path.
			writer1.WriteStartElement("fo:simple-page-master");
			writer1.WriteAttributeString("master-name", "first-" + reader.GetImageCounter().ToString());
			writer1.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
			writer1.WriteAttributeString("page-height", section.GetPageSize().GetHeight());

			writer1.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
			writer1.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

			if (section.GetPageBorders().GetOffsetFrom() != "page")
			{
				if (section.GetRtlGutter().GetValue() != "on")
				{
					writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
						"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
						section.GetPageBorders().GetRight().GetSpace() + "pt");
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
				}
				else
				{
					writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
						"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
						section.GetPageBorders().GetLeft().GetSpace() + "pt");
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
				}
			}
			else
			{
				writer1.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() +
					"pt");
				writer1.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() +
					"pt");
			}

			// The body's top and bottom margins start with entity references instead of literal
			// values. The names match the header-first-N and footer-first-N keys added to
			// symbolIndex after this master, and those keys hold the header and footer room.
			writer1.WriteStartElement("fo:region-body");
			writer1.WriteAttributeString("region-name", "xsl-region-body");

			if (section.GetPageBorders().GetOffsetFrom() != "page")
			{
				if (reader.GetEmitHeaders())
				{
					// The start, entity-reference, string and end calls build one attribute value
					// from an entity reference followed by text. For counter 3, space 4 and size
					// "1pt", the value is header-first-3 followed by " - 4pt - 1pt".
					writer1.WriteStartAttribute("margin-top", null);
					writer1.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
					writer1.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
						section.GetPageBorders().GetTop().GetSize() + " + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteEndAttribute();
				}
				else
				{
					writer1.WriteStartAttribute("margin-top", null);
					writer1.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
					writer1.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
						section.GetPageBorders().GetTop().GetSize());
					writer1.WriteEndAttribute();
				}

				writer1.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

				// Bottom margin: the footer-first-N reference, less the bottom border space, a
				// border size and strOriginalBottom.
				writer1.WriteStartAttribute("margin-bottom", null);
				writer1.WriteEntityRef("footer-first-" + reader.GetImageCounter().ToString());

				writer1.WriteString(" - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " +
					section.GetPageBorders().GetLeft().GetSize() + " - " +
					strOriginalBottom);
				writer1.WriteEndAttribute();

				writer1.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");

				writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");

				writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
			}
			else
			{
				// Page-relative borders: the top margin is the larger, by the XSL-FO max()
				// function, of two values. One is the border space less the header distance, and
				// the other is the value named header-first-N.
				writer1.WriteAttributeString("margin-top", "max(" + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
					section.GetPageMargins().GetHeader() + "*0.05pt,header-first-" + reader.GetImageCounter().ToString() + ")");

				// padding-top is the header-first-N reference plus the top border size, with the
				// gutter added when EmitHeaders is on.
				if (reader.GetEmitHeaders())
				{
					writer1.WriteStartAttribute("padding-top", null);
					writer1.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
					writer1.WriteString("+" + section.GetPageBorders().GetTop().GetSize() + " + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteEndAttribute();
				}
				else
				{
					writer1.WriteStartAttribute("padding-top", null);
					writer1.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
					writer1.WriteString("+" + section.GetPageBorders().GetTop().GetSize());
					writer1.WriteEndAttribute();
				}

				writer1.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() +
					"pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + strOriginalBottom);

				// padding-bottom is the footer-first-N reference plus a border size.
				writer1.WriteStartAttribute("padding-bottom", null);
				writer1.WriteEntityRef("footer-first-" + reader.GetImageCounter().ToString());
				writer1.WriteString("+" + section.GetPageBorders().GetLeft().GetSize());
				writer1.WriteEndAttribute();

				if (section.GetRtlGutter().GetValue() != "on")
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
				}
			}

			// borders1 is reused by the odd and even masters. The first-page master draws borders
			// unless the display is not-first-page, while the odd and even masters test for
			// first-page. A display of first-page therefore puts borders on the first master only.
			PageBorders borders1 = section.GetPageBorders();


			// Each side and property is written only when present, so a side with no color, size
			// or style omits just that attribute.
			if (borders1 != null && borders1.GetDisplay() != "not-first-page")
			{
				if (borders1.GetTop() != null)
				{
					if (borders1.GetTop().GetColor() != null)
					{
						writer1.WriteAttributeString("border-top-color", borders1.GetTop().GetColor());
					}
					if (borders1.GetTop().GetSize() != null)
					{
						writer1.WriteAttributeString("border-top-width", borders1.GetTop().GetSize());
					}
					if (borders1.GetTop().GetValue() != null)
					{
						writer1.WriteAttributeString("border-top-style", borders1.GetTop().GetValue());
					}
				}
				if (borders1.GetBottom() != null)
				{
					if (borders1.GetBottom().GetColor() != null)
					{
						writer1.WriteAttributeString("border-bottom-color", borders1.GetBottom().GetColor());
					}
					if (borders1.GetBottom().GetSize() != null)
					{
						writer1.WriteAttributeString("border-bottom-width", borders1.GetBottom().GetSize());
					}
					if (borders1.GetBottom().GetValue() != null)
					{
						writer1.WriteAttributeString("border-bottom-style", borders1.GetBottom().GetValue());
					}
				}
				if (borders1.GetLeft() != null)
				{
					if (borders1.GetLeft().GetColor() != null)
					{
						writer1.WriteAttributeString("border-left-color", borders1.GetLeft().GetColor());
					}
					if (borders1.GetLeft().GetSize() != null)
					{
						writer1.WriteAttributeString("border-left-width", borders1.GetLeft().GetSize());
					}
					if (borders1.GetLeft().GetValue() != null)
					{
						writer1.WriteAttributeString("border-left-style", borders1.GetLeft().GetValue());
					}
				}
				if (borders1.GetRight() != null)
				{
					if (borders1.GetRight().GetColor() != null)
					{
						writer1.WriteAttributeString("border-right-color", borders1.GetRight().GetColor());
					}
					if (borders1.GetRight().GetSize() != null)
					{
						writer1.WriteAttributeString("border-right-width", borders1.GetRight().GetSize());
					}
					if (borders1.GetRight().GetValue() != null)
					{
						writer1.WriteAttributeString("border-right-style", borders1.GetRight().GetValue());
					}
				}
			}


			// Columns are repeated on each master, so the same column layout holds on first, odd
			// and even pages.
			if (section.GetColumns() != null)
			{
				if (section.GetColumns().GetCount() != null)
				{
					writer1.WriteAttributeString("column-count", section.GetColumns().GetCount());
				}

				if (section.GetColumns().GetSpace() != null)
				{
					writer1.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
				}
			}

			// Ends region-body. The region-before and region-after written below are its siblings
			// inside the same page master.
			writer1.WriteEndElement();

			// Defines the header room for this master: the top margin less the header distance,
			// both at 0.05pt per unit. Top 1440 and header 720 give "1440*0.05pt - 720*0.05pt",
			// which is 36pt. The key carries the counter, so each call adds fresh keys.
			reader.symbolIndex.Add("header-first-" + reader.GetImageCounter().ToString(),
				section.GetPageMargins().GetTop() + "*0.05pt - " +
				section.GetPageMargins().GetHeader() + "*0.05pt");
			// Footer room, built the same way from the bottom margin and the footer distance.
			// Bottom 1440 and footer 720 give 36pt.
			reader.symbolIndex.Add("footer-first-" + reader.GetImageCounter().ToString(),
				section.GetPageMargins().GetBottom() + "*0.05pt - " +
				section.GetPageMargins().GetFooter() + "*0.05pt");

			// The first-page header region exists only when a first header part was found. Its
			// name, xsl-region-before-first-N, is the flow-name of the static content written to
			// writer2 later, and that match is what places the header text in this region.
			if (firstHeader)
			{
				writer1.WriteStartElement("fo:region-before");
				writer1.WriteAttributeString("region-name", "xsl-region-before-first-" +
					reader.GetImageCounter().ToString());
				// With borders measured from the text, the region is padded by the border spaces.
				// With page-relative borders it is padded by the page margins less the border size
				// and space, and the gutter is placed as in the body.
				if (section.GetPageBorders().GetOffsetFrom() != "page")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
				}
				// extent references header-first-N, the same value that region-body's top margin
				// starts from, so the region and the body's margin share one figure.
				writer1.WriteStartAttribute("extent", null);
				writer1.WriteEntityRef("header-first-" + reader.GetImageCounter().ToString());
				writer1.WriteEndAttribute();
				writer1.WriteEndElement();
			}

			// First-page footer region, built like the header region. display-align after places
			// the footer content at the bottom of its region.
			if (firstFooter)
			{
				writer1.WriteStartElement("fo:region-after");
				writer1.WriteAttributeString("region-name", "xsl-region-after-first-" +
					reader.GetImageCounter().ToString());
				if (section.GetPageBorders().GetOffsetFrom() != "page")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
				}
				writer1.WriteAttributeString("display-align", "after");
				writer1.WriteStartAttribute("extent", null);
				writer1.WriteEntityRef("footer-first-" + reader.GetImageCounter().ToString());
				writer1.WriteEndAttribute();
				writer1.WriteEndElement();
			}

			// Ends the first-page master.
			writer1.WriteEndElement();

			// Unlike the first-page flags, the odd and even flags scan the whole list, so an odd
			// or even part at any index enables its region. The static content written later still
			// takes headers[0].
			bool firstHeaderOdd = false, firstFooterOdd = false;

			for (int i = 0; i < headers.Count; i++)
			{
				if (((HeaderPart)headers[i]).GetType() == "odd")
				{
					firstHeaderOdd = true;
				}
			}

			for (int i = 0; i < footers.Count; i++)
			{
				if (((FooterPart)footers[i]).GetType() == "odd")
				{
					firstFooterOdd = true;
				}
			}

			// Odd-page master odd-N. Its layout repeats the first-page master with odd entity
			// names, and its border test is the reverse of the first-page one.
			writer1.WriteStartElement("fo:simple-page-master");
			writer1.WriteAttributeString("master-name", "odd-" + reader.GetImageCounter().ToString());
			writer1.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
			writer1.WriteAttributeString("page-height", section.GetPageSize().GetHeight());

			writer1.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
			writer1.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

			if (section.GetPageBorders().GetOffsetFrom() != "page")
			{
				if (section.GetRtlGutter().GetValue() != "on")
				{
					writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
						"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
						section.GetPageBorders().GetRight().GetSpace() + "pt");
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
				}
				else
				{
					writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
						"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
						section.GetPageBorders().GetLeft().GetSpace() + "pt");
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
				}
			}
			else
			{
				writer1.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() +
					"pt");
				writer1.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() +
					"pt");
			}

			writer1.WriteStartElement("fo:region-body");
			writer1.WriteAttributeString("region-name", "xsl-region-body");

			// Same body margins as the first-page master, but taken from header-odd-N and
			// footer-odd-N.
			if (section.GetPageBorders().GetOffsetFrom() != "page")
			{
				if (reader.GetEmitHeaders())
				{
					writer1.WriteStartAttribute("margin-top", null);
					writer1.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
					writer1.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
						section.GetPageBorders().GetTop().GetSize() + " + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteEndAttribute();
				}
				else
				{
					writer1.WriteStartAttribute("margin-top", null);
					writer1.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
					writer1.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
						section.GetPageBorders().GetTop().GetSize());
					writer1.WriteEndAttribute();
				}

				writer1.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

				writer1.WriteStartAttribute("margin-bottom", null);
				writer1.WriteEntityRef("footer-odd-" + reader.GetImageCounter().ToString());
				writer1.WriteString(" - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " +
					section.GetPageBorders().GetLeft().GetSize() + " - " +
					strOriginalBottom);
				writer1.WriteEndAttribute();

				writer1.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");
				writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
				writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
			}
			else
			{
				// Top margin is the larger of the border-space expression and the value named
				// header-odd-N, just as on the first-page master.
				writer1.WriteAttributeString("margin-top", "max(" + section.GetPageBorders().GetTop().GetSpace() +
					"pt - " + section.GetPageMargins().GetHeader() + "*0.05pt,header-odd-" +
					reader.GetImageCounter().ToString() + ")");

				if (reader.GetEmitHeaders())
				{
					writer1.WriteStartAttribute("padding-top", null);
					writer1.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
					writer1.WriteString("+" + section.GetPageBorders().GetTop().GetSize() + " + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteEndAttribute();
				}
				else
				{
					writer1.WriteStartAttribute("padding-top", null);
					writer1.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
					writer1.WriteString("+" + section.GetPageBorders().GetTop().GetSize());
					writer1.WriteEndAttribute();
				}

				writer1.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() +
					"pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + strOriginalBottom);

				writer1.WriteStartAttribute("padding-bottom", null);
				writer1.WriteEntityRef("footer-odd-" + reader.GetImageCounter().ToString());
				writer1.WriteString("+" + section.GetPageBorders().GetLeft().GetSize());
				writer1.WriteEndAttribute();

				if (section.GetRtlGutter().GetValue() != "on")
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
				}
			}

			// Odd pages skip borders when the display is first-page, which leaves borders on the
			// first master only.
			if (borders1 != null && borders1.GetDisplay() != "first-page")
			{
				if (borders1.GetTop() != null)
				{
					if (borders1.GetTop().GetColor() != null)
					{
						writer1.WriteAttributeString("border-top-color", borders1.GetTop().GetColor());
					}
					if (borders1.GetTop().GetSize() != null)
					{
						writer1.WriteAttributeString("border-top-width", borders1.GetTop().GetSize());
					}
					if (borders1.GetTop().GetValue() != null)
					{
						writer1.WriteAttributeString("border-top-style", borders1.GetTop().GetValue());
					}
				}
				if (borders1.GetBottom() != null)
				{
					if (borders1.GetBottom().GetColor() != null)
					{
						writer1.WriteAttributeString("border-bottom-color", borders1.GetBottom().GetColor());
					}
					if (borders1.GetBottom().GetSize() != null)
					{
						writer1.WriteAttributeString("border-bottom-width", borders1.GetBottom().GetSize());
					}
					if (borders1.GetBottom().GetValue() != null)
					{
						writer1.WriteAttributeString("border-bottom-style", borders1.GetBottom().GetValue());
					}
				}
				if (borders1.GetLeft() != null)
				{
					if (borders1.GetLeft().GetColor() != null)
					{
						writer1.WriteAttributeString("border-left-color", borders1.GetLeft().GetColor());
					}
					if (borders1.GetLeft().GetSize() != null)
					{
						writer1.WriteAttributeString("border-left-width", borders1.GetLeft().GetSize());
					}
					if (borders1.GetLeft().GetValue() != null)
					{
						writer1.WriteAttributeString("border-left-style", borders1.GetLeft().GetValue());
					}
				}
				if (borders1.GetRight() != null)
				{
					if (borders1.GetRight().GetColor() != null)
					{
						writer1.WriteAttributeString("border-right-color", borders1.GetRight().GetColor());
					}
					if (borders1.GetRight().GetSize() != null)
					{
						writer1.WriteAttributeString("border-right-width", borders1.GetRight().GetSize());
					}
					if (borders1.GetRight().GetValue() != null)
					{
						writer1.WriteAttributeString("border-right-style", borders1.GetRight().GetValue());
					}
				}
			}

			if (section.GetColumns() != null)
			{
				if (section.GetColumns().GetCount() != null)
				{
					writer1.WriteAttributeString("column-count", section.GetColumns().GetCount());
				}

				if (section.GetColumns().GetSpace() != null)
				{
					writer1.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
				}
			}

			writer1.WriteEndElement();

			// Same header and footer room as the first-page entries, stored under the odd names.
			// The three pairs of keys hold equal expressions and differ only in name.
			reader.symbolIndex.Add("header-odd-" + reader.GetImageCounter().ToString(),
				section.GetPageMargins().GetTop() + "*0.05pt - " +
				section.GetPageMargins().GetHeader() + "*0.05pt");
			reader.symbolIndex.Add("footer-odd-" + reader.GetImageCounter().ToString(),
				section.GetPageMargins().GetBottom() + "*0.05pt - " +
				section.GetPageMargins().GetFooter() + "*0.05pt");

			// Odd header region, named xsl-region-before-odd-N to match the odd static content
			// written later.
			if (firstHeaderOdd)
			{
				writer1.WriteStartElement("fo:region-before");
				writer1.WriteAttributeString("region-name", "xsl-region-before-odd-" +
					reader.GetImageCounter().ToString());
				if (section.GetPageBorders().GetOffsetFrom() != "page")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
				}
				writer1.WriteStartAttribute("extent", null);
				writer1.WriteEntityRef("header-odd-" + reader.GetImageCounter().ToString());
				writer1.WriteEndAttribute();
				writer1.WriteEndElement();
			}

			// Odd footer region, padded by the same rules as the odd header region.
			if (firstFooterOdd)
			{
				writer1.WriteStartElement("fo:region-after");
				writer1.WriteAttributeString("region-name", "xsl-region-after-odd-" +
					reader.GetImageCounter().ToString());
				if (section.GetPageBorders().GetOffsetFrom() != "page")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					if (reader.GetEmitHeaders())
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					else
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
				}
				// The extent is written as the footer entity.
				writer1.WriteAttributeString("display-align", "after");
				writer1.WriteStartAttribute("extent", null);
				writer1.WriteEntityRef("footer-odd-" + reader.GetImageCounter().ToString());
				writer1.WriteEndAttribute();
				writer1.WriteEndElement();
			}

			writer1.WriteEndElement();

			// The even flags are true whenever any part is typed even, which includes the copy
			// appended when TrimWhitespace is off.
			bool firstHeaderEven = false, firstFooterEven = false;

			for (int i = 0; i < headers.Count; i++)
			{
				if (((HeaderPart)headers[i]).GetType() == "even")
				{
					firstHeaderEven = true;
				}
			}

			for (int i = 0; i < footers.Count; i++)
			{
				if (((FooterPart)footers[i]).GetType() == "even")
				{
					firstFooterEven = true;
				}
			}

			// Even-page master even-N. When PreserveSpaces is on, left and right are mirrored:
			// each side takes the other side's margin, border size and space, and the gutter moves
			// to the opposite side.
			writer1.WriteStartElement("fo:simple-page-master");
			writer1.WriteAttributeString("master-name", "even-" + reader.GetImageCounter().ToString());
			writer1.WriteAttributeString("page-width", section.GetPageSize().GetWidth());
			writer1.WriteAttributeString("page-height", section.GetPageSize().GetHeight());

			writer1.WriteAttributeString("margin-top", section.GetPageMargins().GetHeader());
			writer1.WriteAttributeString("margin-bottom", section.GetPageMargins().GetFooter());

			if (section.GetPageBorders().GetOffsetFrom() != "page")
			{
				// Without PreserveSpaces, the margins are identical to the odd master's.
				if (!reader.GetPreserveSpaces())
				{
					if (section.GetRtlGutter().GetValue() != "on")
					{
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt");
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
								"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
								section.GetPageBorders().GetLeft().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
								"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
								section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
					}
					else
					{
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt");
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
								"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
								section.GetPageBorders().GetRight().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetRight() +
								"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
								section.GetPageBorders().GetRight().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
					}
				}
				else
				{
					// Mirrored non-RTL: margin-left comes from the right-side values, and
					// margin-right from the left-side values plus the gutter. With left 1800 and
					// right 1440, the 1440-based value lands on the left, and the gutter is added
					// regardless of EmitHeaders.
					if (section.GetRtlGutter().GetValue() != "on")
					{
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt");
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
					}
					else
					{
						// Mirrored RTL: the gutter rides on margin-left, built from the right-side
						// values.
						writer1.WriteAttributeString("margin-left", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() + " - " +
							section.GetPageBorders().GetRight().GetSpace() + "pt + " +
							section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("margin-right", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() + " - " +
							section.GetPageBorders().GetLeft().GetSpace() + "pt");
					}
				}
			}
			else
			{
				// Page-relative borders: with PreserveSpaces on, the two border spaces swap sides.
				if (!reader.GetPreserveSpaces())
				{
					writer1.WriteAttributeString("margin-right", section.GetPageBorders().GetRight().GetSpace() +
						"pt");
					writer1.WriteAttributeString("margin-left", section.GetPageBorders().GetLeft().GetSpace() +
						"pt");
				}
				else
				{
					writer1.WriteAttributeString("margin-left", section.GetPageBorders().GetRight().GetSpace() +
						"pt");
					writer1.WriteAttributeString("margin-right", section.GetPageBorders().GetLeft().GetSpace() +
						"pt");
				}
			}

			writer1.WriteStartElement("fo:region-body");
			writer1.WriteAttributeString("region-name", "xsl-region-body");

			if (section.GetPageBorders().GetOffsetFrom() != "page")
			{
				if (reader.GetEmitHeaders())
				{
					writer1.WriteStartAttribute("margin-top", null);
					writer1.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
					writer1.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
						section.GetPageBorders().GetTop().GetSize() + " + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteEndAttribute();
				}
				else
				{
					writer1.WriteStartAttribute("margin-top", null);
					writer1.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
					writer1.WriteString(" - " + section.GetPageBorders().GetTop().GetSpace() + "pt - " +
						section.GetPageBorders().GetTop().GetSize());
					writer1.WriteEndAttribute();
				}

				writer1.WriteAttributeString("padding-top", section.GetPageBorders().GetTop().GetSpace() + "pt");

				writer1.WriteStartAttribute("margin-bottom", null);
				writer1.WriteEntityRef("footer-even-" + reader.GetImageCounter().ToString());
				writer1.WriteString(" - " + section.GetPageBorders().GetBottom().GetSpace() + "pt - " +
					section.GetPageBorders().GetLeft().GetSize() + " - " +
					strOriginalBottom);
				writer1.WriteEndAttribute();

				writer1.WriteAttributeString("padding-bottom", section.GetPageBorders().GetBottom().GetSpace() + "pt");

				// The body padding also swaps its border spaces when PreserveSpaces is on.
				if (!reader.GetPreserveSpaces())
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
			}
			else
			{
				writer1.WriteAttributeString("margin-top", "max(" + section.GetPageBorders().GetTop().GetSpace() +
					"pt - " + section.GetPageMargins().GetHeader() + "*0.05pt,header-even-" +
					reader.GetImageCounter().ToString() + ")");

				if (reader.GetEmitHeaders())
				{
					writer1.WriteStartAttribute("padding-top", null);
					writer1.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
					writer1.WriteString("+" + section.GetPageBorders().GetTop().GetSize() + " + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteEndAttribute();
				}
				else
				{
					writer1.WriteStartAttribute("padding-top", null);
					writer1.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
					writer1.WriteString("+" + section.GetPageBorders().GetTop().GetSize());
					writer1.WriteEndAttribute();
				}

				writer1.WriteAttributeString("margin-bottom", section.GetPageBorders().GetBottom().GetSpace() +
					"pt - " + section.GetPageMargins().GetFooter() + "*0.05pt - " + strOriginalBottom);

				writer1.WriteStartAttribute("padding-bottom", null);
				writer1.WriteEntityRef("footer-even-" + reader.GetImageCounter().ToString());
				writer1.WriteString("+" + section.GetPageBorders().GetLeft().GetSize());
				writer1.WriteEndAttribute();

				// Side padding for page-relative borders. Without PreserveSpaces it matches the
				// odd master. With PreserveSpaces, padding-right carries the left margin and
				// padding-left the right one, and the gutter is always added on the side opposite
				// to where odd pages put it.
				if (!reader.GetPreserveSpaces())
				{
					if (section.GetRtlGutter().GetValue() != "on")
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					}
					else
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					}
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetLeft() +
						"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetRight() +
						"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else
				{
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetLeft() +
						"*0.05pt - " + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetRight() +
						"*0.05pt - " + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
				}
			}

			// Even pages use the same border test as odd pages.
			if (borders1 != null && borders1.GetDisplay() != "first-page")
			{
				if (borders1.GetTop() != null)
				{
					if (borders1.GetTop().GetColor() != null)
					{
						writer1.WriteAttributeString("border-top-color", borders1.GetTop().GetColor());
					}
					if (borders1.GetTop().GetSize() != null)
					{
						writer1.WriteAttributeString("border-top-width", borders1.GetTop().GetSize());
					}
					if (borders1.GetTop().GetValue() != null)
					{
						writer1.WriteAttributeString("border-top-style", borders1.GetTop().GetValue());
					}
				}
				if (borders1.GetBottom() != null)
				{
					if (borders1.GetBottom().GetColor() != null)
					{
						writer1.WriteAttributeString("border-bottom-color", borders1.GetBottom().GetColor());
					}
					if (borders1.GetBottom().GetSize() != null)
					{
						writer1.WriteAttributeString("border-bottom-width", borders1.GetBottom().GetSize());
					}
					if (borders1.GetBottom().GetValue() != null)
					{
						writer1.WriteAttributeString("border-bottom-style", borders1.GetBottom().GetValue());
					}
				}
				if (borders1.GetLeft() != null)
				{
					if (borders1.GetLeft().GetColor() != null)
					{
						writer1.WriteAttributeString("border-left-color", borders1.GetLeft().GetColor());
					}
					if (borders1.GetLeft().GetSize() != null)
					{
						writer1.WriteAttributeString("border-left-width", borders1.GetLeft().GetSize());
					}
					if (borders1.GetLeft().GetValue() != null)
					{
						writer1.WriteAttributeString("border-left-style", borders1.GetLeft().GetValue());
					}
				}
				if (borders1.GetRight() != null)
				{
					if (borders1.GetRight().GetColor() != null)
					{
						writer1.WriteAttributeString("border-right-color", borders1.GetRight().GetColor());
					}
					if (borders1.GetRight().GetSize() != null)
					{
						writer1.WriteAttributeString("border-right-width", borders1.GetRight().GetSize());
					}
					if (borders1.GetRight().GetValue() != null)
					{
						writer1.WriteAttributeString("border-right-style", borders1.GetRight().GetValue());
					}
				}
			}

			if (section.GetColumns() != null)
			{
				if (section.GetColumns().GetCount() != null)
				{
					writer1.WriteAttributeString("column-count", section.GetColumns().GetCount());
				}

				if (section.GetColumns().GetSpace() != null)
				{
					writer1.WriteAttributeString("column-gap", section.GetColumns().GetSpace());
				}
			}

			writer1.WriteEndElement();

			// Even header and footer room, stored under the even names.
			reader.symbolIndex.Add("header-even-" + reader.GetImageCounter().ToString(),
				section.GetPageMargins().GetTop() + "*0.05pt - " +
				section.GetPageMargins().GetHeader() + "*0.05pt");
			reader.symbolIndex.Add("footer-even-" + reader.GetImageCounter().ToString(),
				section.GetPageMargins().GetBottom() + "*0.05pt - " +
				section.GetPageMargins().GetFooter() + "*0.05pt");

			// Even header region. With page-relative borders and PreserveSpaces on, the values
			// here are not swapped: padding-left keeps the left-side values. The gutter goes on
			// padding-right (non-RTL) or padding-left (RTL), regardless of EmitHeaders.
			if (firstHeaderEven)
			{
				writer1.WriteStartElement("fo:region-before");
				writer1.WriteAttributeString("region-name", "xsl-region-before-even-" +
					reader.GetImageCounter().ToString());
				if (section.GetPageBorders().GetOffsetFrom() != "page")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else if (!reader.GetPreserveSpaces())
				{
					if (section.GetRtlGutter().GetValue() != "on")
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					}
					else
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					}
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
				}
				else
				{
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				writer1.WriteStartAttribute("extent", null);
				writer1.WriteEntityRef("header-even-" + reader.GetImageCounter().ToString());
				writer1.WriteEndAttribute();
				writer1.WriteEndElement();
			}

			// Even footer region. It uses the same padding rules as the even header region and is
			// anchored to the bottom with display-align after.
			if (firstFooterEven)
			{
				writer1.WriteStartElement("fo:region-after");
				writer1.WriteAttributeString("region-name", "xsl-region-after-even-" +
					reader.GetImageCounter().ToString());
				if (section.GetPageBorders().GetOffsetFrom() != "page")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				else if (!reader.GetPreserveSpaces())
				{
					if (section.GetRtlGutter().GetValue() != "on")
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
								"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
								" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
							"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
							" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
					}
					else
					{
						if (reader.GetEmitHeaders())
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
						else
							writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
								"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
								" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
								section.GetPageMargins().GetGutter() + "*0.05pt");
						writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
							"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
							" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					}
				}
				else if (section.GetRtlGutter().GetValue() != "on")
				{
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
				}
				else
				{
					writer1.WriteAttributeString("padding-left", section.GetPageMargins().GetLeft() +
						"*0.05pt-" + section.GetPageBorders().GetLeft().GetSize() +
						" - " + section.GetPageBorders().GetLeft().GetSpace() + "pt + " +
						section.GetPageMargins().GetGutter() + "*0.05pt");
					writer1.WriteAttributeString("padding-right", section.GetPageMargins().GetRight() +
						"*0.05pt-" + section.GetPageBorders().GetRight().GetSize() +
						" - " + section.GetPageBorders().GetRight().GetSpace() + "pt");
				}
				writer1.WriteAttributeString("display-align", "after");
				writer1.WriteStartAttribute("extent", null);
				writer1.WriteEntityRef("footer-even-" + reader.GetImageCounter().ToString());
				writer1.WriteEndAttribute();
				writer1.WriteEndElement();
			}

			writer1.WriteEndElement();

			// Sequence master named by the bare counter, e.g. 3. It chooses among first-3, odd-3
			// and even-3 page by page.
			writer1.WriteStartElement("fo:page-sequence-master");
			writer1.WriteAttributeString("master-name", reader.GetImageCounter().ToString());

			// With a title page on, the first page is forced to first-N by a
			// single-page-master-reference that comes before the repeatable alternatives.
			if (section.GetTitlePage().IsOn())
			{
				writer1.WriteStartElement("fo:single-page-master-reference");
				writer1.WriteAttributeString("master-reference", "first-" + reader.GetImageCounter().ToString());
				writer1.WriteEndElement();
			}

			// XSL-FO tries conditional references in order and uses the first that matches, so the
			// first-page entry must come before the odd and even entries.
			writer1.WriteStartElement("fo:repeatable-page-master-alternatives");
			// A first-page entry is also written when a border display rule is set. The first-N
			// master is the only one whose border test differs from the odd and even masters.
			if (section.GetTitlePage().IsOn() || (section.GetPageBorders() != null &&
				section.GetPageBorders().GetDisplay() != null))
			{
				writer1.WriteStartElement("fo:conditional-page-master-reference");
				writer1.WriteAttributeString("master-reference", "first-" + reader.GetImageCounter().ToString());
				writer1.WriteAttributeString("page-position", "first");
				writer1.WriteEndElement();
			}

			// Even pages get their own master only when TrimWhitespace or PreserveSpaces is on.
			// Otherwise odd-N serves every remaining page through odd-or-even any.
			if (reader.GetTrimWhitespace() || reader.GetPreserveSpaces())
			{
				writer1.WriteStartElement("fo:conditional-page-master-reference");
				writer1.WriteAttributeString("master-reference", "even-" + reader.GetImageCounter().ToString());
				writer1.WriteAttributeString("odd-or-even", "even");
				writer1.WriteEndElement();
			}

			writer1.WriteStartElement("fo:conditional-page-master-reference");
			writer1.WriteAttributeString("master-reference", "odd-" + reader.GetImageCounter().ToString());

			if (reader.GetTrimWhitespace() || reader.GetPreserveSpaces())
			{
				writer1.WriteAttributeString("odd-or-even", "odd");
			}
			else
			{
				writer1.WriteAttributeString("odd-or-even", "any");
			}
			writer1.WriteEndElement();

			// Closes repeatable-page-master-alternatives, then the page-sequence-master.
			writer1.WriteEndElement();
			writer1.WriteEndElement();

			// Closes two of the three elements open on writer2 on entry. The static content below
			// goes into the third.
			writer2.WriteEndElement();
			writer2.WriteEndElement();

			// Each flow-name matches a region-name written above. Content is taken from index 0
			// and then removed, so the parts must be ordered first, odd, even: [first, odd, even]
			// feeds the first, odd and even regions in turn.
			if (firstHeader)
			{
				writer2.WriteStartElement("fo:static-content");
				writer2.WriteAttributeString("flow-name", "xsl-region-before-first-" +
					reader.GetImageCounter().ToString());
				writer2.WriteAttributeString("keep-together", "always");
				// WriteRaw inserts the part's buffered markup as it is, without escaping.
				writer2.WriteRaw(((HeaderPart)headers[0]).GetCopyBuffer().ToString());
				writer2.WriteEndElement();

				headers.RemoveAt(0);
			}

			if (firstHeaderOdd)
			{
				writer2.WriteStartElement("fo:static-content");
				writer2.WriteAttributeString("flow-name", "xsl-region-before-odd-" +
					reader.GetImageCounter().ToString());
				writer2.WriteAttributeString("keep-together", "always");
				writer2.WriteRaw(((HeaderPart)headers[0]).GetCopyBuffer().ToString());
				writer2.WriteEndElement();

				headers.RemoveAt(0);
			}

			if (firstHeaderEven)
			{
				writer2.WriteStartElement("fo:static-content");
				writer2.WriteAttributeString("flow-name", "xsl-region-before-even-" +
					reader.GetImageCounter().ToString());
				writer2.WriteAttributeString("keep-together", "always");
				writer2.WriteRaw(((HeaderPart)headers[0]).GetCopyBuffer().ToString());
				writer2.WriteEndElement();

				headers.RemoveAt(0);
			}

			// Footers are consumed in the same index-0 order as headers, so they also need the
			// order first, odd, even.
			if (firstFooter)
			{
				writer2.WriteStartElement("fo:static-content");
				writer2.WriteAttributeString("flow-name", "xsl-region-after-first-" +
					reader.GetImageCounter().ToString());
				writer2.WriteAttributeString("keep-together", "always");
				writer2.WriteRaw(((FooterPart)footers[0]).GetCopyBuffer().ToString());
				writer2.WriteEndElement();

				footers.RemoveAt(0);
			}

			if (firstFooterOdd)
			{
				writer2.WriteStartElement("fo:static-content");
				writer2.WriteAttributeString("flow-name", "xsl-region-after-odd-" +
					reader.GetImageCounter().ToString());
				writer2.WriteAttributeString("keep-together", "always");
				writer2.WriteRaw(((FooterPart)footers[0]).GetCopyBuffer().ToString());
				writer2.WriteEndElement();

				footers.RemoveAt(0);
			}

			if (firstFooterEven)
			{
				writer2.WriteStartElement("fo:static-content");
				writer2.WriteAttributeString("flow-name", "xsl-region-after-even-" +
					reader.GetImageCounter().ToString());
				writer2.WriteAttributeString("keep-together", "always");
				writer2.WriteRaw(((FooterPart)footers[0]).GetCopyBuffer().ToString());
				writer2.WriteEndElement();

				footers.RemoveAt(0);
			}

			// Footnote separator, identical to the one the fast path writes.
			writer2.WriteStartElement("fo:static-content");
			writer2.WriteAttributeString("flow-name", "xsl-footnote-separator");
			writer2.WriteStartElement("fo:block");
			writer2.WriteStartElement("fo:leader");
			writer2.WriteAttributeString("leader-pattern", "rule");
			writer2.WriteAttributeString("leader-length", "144pt");
			writer2.WriteAttributeString("rule-thickness", "0.5pt");
			writer2.WriteAttributeString("rule-style", "solid");
			writer2.WriteAttributeString("color", "gray");
			writer2.WriteEndElement();
			writer2.WriteEndElement();
			writer2.WriteEndElement();
			// Closes the third element that was open on writer2 on entry.
			writer2.WriteEndElement();

			// Advancing the counter last keeps every name in this call on one suffix. It also
			// gives the next section new master names and new symbolIndex keys.
			reader.IncrementImageCounter();
		}
		#endregion

		#region Annotation

		/// <summary>
		/// Writes a styled page number only when the numbering has a format. With a null format,
		/// nothing at all is written, not even the inline. The inline's attributes come from
		/// fontFormat, and exactly one fo:page-number goes inside it, wrapped in dashes for
		/// number-in-dash.
		/// </summary>
		public static void WriteStyledPageNumber(FoWriter writer, PageNumbering numbering, RunProperties fontFormat)
		{
			if (numbering.GetFormat() != null)
			{
				writer.WriteStartElement("fo:inline");

				// Color is written only when it is set and not automatic. Automatic color
				// therefore inherits from the enclosing FO element.
				if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
				{
					writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
				}

				// Bold and italic are written only when their value is exactly "on"; any other
				// value leaves the attribute off.
				if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
				{
					writer.WriteAttributeString("font-weight", "bold");
				}

				if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
				{
					writer.WriteAttributeString("font-style", "italic");
				}

				if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
				{
					writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
				}

				// shadow starts as null. C# concatenation treats null as empty, so the first +=
				// gives just its own text. Effects are joined with ", ", so shadow plus imprint
				// yields "1pt 1pt grey , -0.2px 0px grey ".
				string shadow = null;
				if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
				{
					shadow += "1pt 1pt grey ";
				}
				// Emboss adds a 0.2px grey offset to the right and imprint a 0.2px one to the
				// left. The null test only decides whether a separating comma is needed.
				if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
				{
					if (shadow != null)
					{
						shadow += ", 0.2px 0px grey ";
					}
					else
					{
						shadow += "0.2px 0px grey ";
					}
				}
				if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
				{
					if (shadow != null)
					{
						shadow += ", -0.2px 0px grey ";
					}
					else
					{
						shadow += "-0.2px 0px grey ";
					}
				}
				// text-shadow is written only when at least one of shadow, emboss and imprint is
				// on.
				if (shadow != null)
				{
					writer.WriteAttributeString("text-shadow", shadow);
				}
				if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
				{
					writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
				}

				// Border style, color and width are written as separate attributes, each one only
				// when present.
				if (fontFormat.GetBorder() != null)
				{
					if (fontFormat.GetBorder().GetValue() != null)
					{
						writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
					}
					if (fontFormat.GetBorder().GetColor() != null)
					{
						writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
					}
					if (fontFormat.GetBorder().GetSize() != null)
					{
						writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
					}
				}
				// When both are set, only the highlight is written as the background-color
				// attribute.
				if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
				{
					writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
				}
				else if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
				{
					writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
				}

				// shift keeps the vertical alignment so that the font-size step below can shrink
				// superscript and subscript.
				string shift = null;
				if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
				{
					shift = fontFormat.GetVerticalAlignment().GetValue();
					writer.WriteAttributeString("baseline-shift", shift);
				}

				// For super or sub, the font size is scaled by 0.7 as an expression, so "24"
				// becomes "24*0.7". Without a size, 0.7em is used, which is 0.7 of the inherited
				// size.
				if (fontFormat.GetFontSize() != null)
				{
					string size = fontFormat.GetFontSize().GetValue();
					if (shift == "super" || shift == "sub")
					{
						writer.WriteAttributeString("font-size", size + "*0.7");
					}
					else
					{
						writer.WriteAttributeString("font-size", size);
					}
				}
				else if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", "0.7em");
				}

				// Position is passed to alignment-adjust as given.
				if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
				{
					writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
				}

				// number-in-dash writes a dash, the page number and another dash as three
				// siblings, so page 5 renders as "-5-".
				if (numbering.GetFormat() == "number-in-dash")
				{
					writer.WriteStartElement("fo:inline");
					writer.WriteString("-");
					writer.WriteEndElement();

					writer.WriteStartElement("fo:page-number");
					writer.WriteEndElement();

					writer.WriteStartElement("fo:inline");
					writer.WriteString("-");
					writer.WriteEndElement();
				}

				// Any other format writes a plain page number.
				if (numbering.GetFormat() != "number-in-dash" && numbering.GetFormat() != "decimal-zero")
				{
					writer.WriteStartElement("fo:page-number");
					writer.WriteEndElement();
				}

				// decimal-zero also gets a plain page number here. Together with the test above,
				// every non-null format yields exactly one fo:page-number.
				if (numbering.GetFormat() == "decimal-zero")
				{
					writer.WriteStartElement("fo:page-number");
					writer.WriteEndElement();
				}

				// Closes the styled inline.
				writer.WriteEndElement();
			}
		}

		/// <summary>
		/// Uses the same run styling as WriteStyledPageNumber, but the inline is always written and
		/// its content is always a plain page number. Here highlight and shading are tested
		/// separately, so when both are set, two background-color writes are issued and shading's
		/// comes last.
		/// </summary>
		public static void WriteStyledPageNumberField(FoWriter writer, RunProperties fontFormat)
		{
			writer.WriteStartElement("fo:inline");

			if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
			{
				writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
			}

			if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
			{
				writer.WriteAttributeString("font-weight", "bold");
			}

			if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
			{
				writer.WriteAttributeString("font-style", "italic");
			}

			if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
			{
				writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
			}

			string shadow = null;
			if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
			{
				shadow += "1pt 1pt grey ";
			}
			if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", 0.2px 0px grey ";
				}
				else
				{
					shadow += "0.2px 0px grey ";
				}
			}
			if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", -0.2px 0px grey ";
				}
				else
				{
					shadow += "-0.2px 0px grey ";
				}
			}
			if (shadow != null)
			{
				writer.WriteAttributeString("text-shadow", shadow);
			}
			if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
			{
				writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
			}

			if (fontFormat.GetBorder() != null)
			{
				if (fontFormat.GetBorder().GetValue() != null)
				{
					writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
				}
				if (fontFormat.GetBorder().GetColor() != null)
				{
					writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
				}
				if (fontFormat.GetBorder().GetSize() != null)
				{
					writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
				}
			}
			if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
			}

			if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
			}

			string shift = null;
			if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
			{
				shift = fontFormat.GetVerticalAlignment().GetValue();
				writer.WriteAttributeString("baseline-shift", shift);
			}

			// Same 0.7 scaling for super and sub as in WriteStyledPageNumber.
			if (fontFormat.GetFontSize() != null)
			{
				string size = fontFormat.GetFontSize().GetValue();
				if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", size + "*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", size);
				}
			}
			else if (shift == "super" || shift == "sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}

			if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
			{
				writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
			}

			writer.WriteStartElement("fo:page-number");
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Styled like WriteStyledPageNumberField, but the content is an empty
		/// fo:page-number-citation-last element instead of a page number.
		/// </summary>
		public static void WriteStyledPageNumberCitation(FoWriter writer, RunProperties fontFormat)
		{
			writer.WriteStartElement("fo:inline");

			if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
			{
				writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
			}

			if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
			{
				writer.WriteAttributeString("font-weight", "bold");
			}

			if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
			{
				writer.WriteAttributeString("font-style", "italic");
			}

			if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
			{
				writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
			}

			string shadow = null;
			if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
			{
				shadow += "1pt 1pt grey ";
			}
			if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", 0.2px 0px grey ";
				}
				else
				{
					shadow += "0.2px 0px grey ";
				}
			}
			if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", -0.2px 0px grey ";
				}
				else
				{
					shadow += "-0.2px 0px grey ";
				}
			}
			if (shadow != null)
			{
				writer.WriteAttributeString("text-shadow", shadow);
			}
			if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
			{
				writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
			}

			if (fontFormat.GetBorder() != null)
			{
				if (fontFormat.GetBorder().GetValue() != null)
				{
					writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
				}
				if (fontFormat.GetBorder().GetColor() != null)
				{
					writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
				}
				if (fontFormat.GetBorder().GetSize() != null)
				{
					writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
				}
			}
			if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
			}

			if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
			}

			string shift = null;
			if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
			{
				shift = fontFormat.GetVerticalAlignment().GetValue();
				writer.WriteAttributeString("baseline-shift", shift);
			}

			if (fontFormat.GetFontSize() != null)
			{
				string size = fontFormat.GetFontSize().GetValue();
				if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", size + "*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", size);
				}
			}
			else if (shift == "super" || shift == "sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}

			if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
			{
				writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
			}

			writer.WriteStartElement("fo:page-number-citation-last");
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Post-processes generated FO text for the number-in-dash format. Only the text up to and
		/// including the first closing page-sequence tag changes: each exact "&lt;fo:page-number
		/// /&gt;" there gets a dash inline on each side, and the rest is appended unchanged. Other
		/// formats and a null format return the input as it is.
		/// </summary>
		public static string ReplaceDashedPageNumbers(string rtf, PageNumbering numbering)
		{
			if (numbering.GetFormat() != null && numbering.GetFormat() == "number-in-dash")
			{

				int start = 0;

				// The split uses the first closing tag. For "<s><fo:page-number
				// /></fo:page-sequence><t/>", the head is everything through the tag and the rest
				// is "<t/>".
				int index = rtf.IndexOf("</fo:page-sequence>");

				// The length is index plus the tag's 19 characters, so the head ends right after
				// the tag. Remove then drops the same span from rtf.
				string rtf1 = rtf.Substring(start, index + "</fo:page-sequence>".Length);
				rtf = rtf.Remove(start, index + "</fo:page-sequence>".Length);


				// Matching is on the exact text, with a space before the slash, so a page number
				// serialized any other way is left alone.
				rtf1 = rtf1.Replace("<fo:page-number />", "<fo:inline>-</fo:inline>" +
					"<fo:page-number />" + "<fo:inline>-</fo:inline>");

				// The edited head is put back in front of the untouched rest, which keeps the
				// original order.
				rtf = rtf1 + rtf;

				return rtf;
			}
			return rtf;
		}

		#endregion

		#region Run

		/// <summary>
		/// Writes text inside one styled fo:inline. A run whose vanish value is "on" writes
		/// nothing, not even the inline.
		/// </summary>
		public static void WriteStyledText(FoWriter writer, RunProperties fontFormat, string text)
		{
			if (fontFormat.GetVanish() != null && fontFormat.GetVanish().GetValue() == "on")
			{
				return;
			}

			writer.WriteStartElement("fo:inline");

			if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
			{
				writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
			}

			if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
			{
				writer.WriteAttributeString("font-weight", "bold");
			}

			if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
			{
				writer.WriteAttributeString("font-style", "italic");
			}

			if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
			{
				writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
			}

			string shadow = null;
			if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
			{
				shadow += "1pt 1pt grey ";
			}
			if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", 0.2px 0px grey ";
				}
				else
				{
					shadow += "0.2px 0px grey ";
				}
			}
			if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", -0.2px 0px grey ";
				}
				else
				{
					shadow += "-0.2px 0px grey ";
				}
			}
			if (shadow != null)
			{
				writer.WriteAttributeString("text-shadow", shadow);
			}
			if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
			{
				writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
			}

			if (fontFormat.GetBorder() != null)
			{
				if (fontFormat.GetBorder().GetValue() != null)
				{
					writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
				}
				if (fontFormat.GetBorder().GetColor() != null)
				{
					writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
				}
				if (fontFormat.GetBorder().GetSize() != null)
				{
					writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
				}
			}

			// As in the other run writers, highlight and shading are each written when present,
			// with shading second.
			if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
			}

			if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
			}

			string shift = null;
			if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
			{
				shift = fontFormat.GetVerticalAlignment().GetValue();
				writer.WriteAttributeString("baseline-shift", shift);
			}

			if (fontFormat.GetFontSize() != null)
			{
				string size = fontFormat.GetFontSize().GetValue();
				if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", size + "*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", size);
				}
			}
			else if (shift == "super" || shift == "sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}

			if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
			{
				writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
			}

			// The text is written raw, so it must already be well-formed markup with its special
			// characters escaped.
			writer.WriteRaw(text);

			writer.WriteEndElement();
		}

		/// <summary>
		/// Produces the same output as WriteStyledText: the same vanish rule, the same styling and
		/// raw text.
		/// </summary>
		public static void WriteStyledSpan(FoWriter writer, RunProperties fontFormat, string text)
		{
			if (fontFormat.GetVanish() != null && fontFormat.GetVanish().GetValue() == "on")
			{
				return;
			}

			writer.WriteStartElement("fo:inline");

			if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
			{
				writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
			}

			if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
			{
				writer.WriteAttributeString("font-weight", "bold");
			}

			if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
			{
				writer.WriteAttributeString("font-style", "italic");
			}

			if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
			{
				writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
			}

			string shadow = null;
			if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
			{
				shadow += "1pt 1pt grey ";
			}
			if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", 0.2px 0px grey ";
				}
				else
				{
					shadow += "0.2px 0px grey ";
				}
			}
			if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", -0.2px 0px grey ";
				}
				else
				{
					shadow += "-0.2px 0px grey ";
				}
			}
			if (shadow != null)
			{
				writer.WriteAttributeString("text-shadow", shadow);
			}
			if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
			{
				writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
			}

			if (fontFormat.GetBorder() != null)
			{
				if (fontFormat.GetBorder().GetValue() != null)
				{
					writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
				}
				if (fontFormat.GetBorder().GetColor() != null)
				{
					writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
				}
				if (fontFormat.GetBorder().GetSize() != null)
				{
					writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
				}
			}

			if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
			}

			if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
			}

			string shift = null;
			if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
			{
				shift = fontFormat.GetVerticalAlignment().GetValue();
				writer.WriteAttributeString("baseline-shift", shift);
			}

			if (fontFormat.GetFontSize() != null)
			{
				string size = fontFormat.GetFontSize().GetValue();
				if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", size + "*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", size);
				}
			}
			else if (shift == "super" || shift == "sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}

			if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
			{
				writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
			}

			writer.WriteRaw(text);

			writer.WriteEndElement();
		}

		#endregion

		#region Hyperlink

		/// <summary>
		/// Hyperlink label text with the same vanish rule, styling and raw text as WriteStyledText.
		/// </summary>
		public static void WriteStyledLabel(FoWriter writer, RunProperties fontFormat, string text)
		{
			if (fontFormat.GetVanish() != null && fontFormat.GetVanish().GetValue() == "on")
			{
				return;
			}

			writer.WriteStartElement("fo:inline");

			if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
			{
				writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
			}

			if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
			{
				writer.WriteAttributeString("font-weight", "bold");
			}

			if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
			{
				writer.WriteAttributeString("font-style", "italic");
			}

			if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
			{
				writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
			}

			string shadow = null;
			if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
			{
				shadow += "1pt 1pt grey ";
			}
			if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", 0.2px 0px grey ";
				}
				else
				{
					shadow += "0.2px 0px grey ";
				}
			}
			if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", -0.2px 0px grey ";
				}
				else
				{
					shadow += "-0.2px 0px grey ";
				}
			}
			if (shadow != null)
			{
				writer.WriteAttributeString("text-shadow", shadow);
			}
			if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
			{
				writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
			}

			if (fontFormat.GetBorder() != null)
			{
				if (fontFormat.GetBorder().GetValue() != null)
				{
					writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
				}
				if (fontFormat.GetBorder().GetColor() != null)
				{
					writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
				}
				if (fontFormat.GetBorder().GetSize() != null)
				{
					writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
				}
			}

			if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
			}

			if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
			}

			string shift = null;
			if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
			{
				shift = fontFormat.GetVerticalAlignment().GetValue();
				writer.WriteAttributeString("baseline-shift", shift);
			}

			if (fontFormat.GetFontSize() != null)
			{
				string size = fontFormat.GetFontSize().GetValue();
				if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", size + "*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", size);
				}
			}
			else if (shift == "super" || shift == "sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}

			if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
			{
				writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
			}

			writer.WriteRaw(text);

			writer.WriteEndElement();
		}

		#endregion


		#region Drawing

		/// <summary>
		/// Wraps one fo:external-graphic in a styled inline, so a vanished run hides the image
		/// entirely. src is passed to the src attribute unchanged by this method.
		/// </summary>
		public static void WriteStyledImage(FoWriter writer, RunProperties fontFormat, String src)
		{
			if (fontFormat.GetVanish() != null && fontFormat.GetVanish().GetValue() == "on")
			{
				return;
			}

			writer.WriteStartElement("fo:inline");

			if (fontFormat.GetColor() != null && !fontFormat.GetColor().IsAuto())
			{
				writer.WriteAttributeString("color", fontFormat.GetColor().GetValue());
			}
			if (fontFormat.GetBold() != null && fontFormat.GetBold().GetValue() == "on")
			{
				writer.WriteAttributeString("font-weight", "bold");
			}
			if (fontFormat.GetItalic() != null && fontFormat.GetItalic().GetValue() == "on")
			{
				writer.WriteAttributeString("font-style", "italic");
			}
			if (fontFormat.GetFontFamily() != null && fontFormat.GetFontFamily().GetValue() != null)
			{
				writer.WriteAttributeString("font-family", fontFormat.GetFontFamily().GetValue());
			}
			string shadow = null;
			if (fontFormat.GetShadow() != null && fontFormat.GetShadow().GetValue() == "on")
			{
				shadow += "1pt 1pt grey ";
			}
			if (fontFormat.GetEmboss() != null && fontFormat.GetEmboss().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", 0.2px 0px grey ";
				}
				else
				{
					shadow += "0.2px 0px grey ";
				}
			}
			if (fontFormat.GetImprint() != null && fontFormat.GetImprint().GetValue() == "on")
			{
				if (shadow != null)
				{
					shadow += ", -0.2px 0px grey ";
				}
				else
				{
					shadow += "-0.2px 0px grey ";
				}
			}
			if (shadow != null)
			{
				writer.WriteAttributeString("text-shadow", shadow);
			}
			if (fontFormat.GetSpacing() != null && fontFormat.GetSpacing().GetValue() != null)
			{
				writer.WriteAttributeString("letter-spacing", fontFormat.GetSpacing().GetValue());
			}
			if (fontFormat.GetBorder() != null)
			{
				if (fontFormat.GetBorder().GetValue() != null)
				{
					writer.WriteAttributeString("border-style", fontFormat.GetBorder().GetValue());
				}
				if (fontFormat.GetBorder().GetColor() != null)
				{
					writer.WriteAttributeString("border-color", fontFormat.GetBorder().GetColor());
				}
				if (fontFormat.GetBorder().GetSize() != null)
				{
					writer.WriteAttributeString("border-width", fontFormat.GetBorder().GetSize());
				}
			}
			if (fontFormat.GetHighlight() != null && fontFormat.GetHighlight().GetValue() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetHighlight().GetValue());
			}
			if (fontFormat.GetShading() != null && fontFormat.GetShading().GetFill() != null)
			{
				writer.WriteAttributeString("background-color", fontFormat.GetShading().GetFill());
			}
			string shift = null;
			if (fontFormat.GetVerticalAlignment() != null && fontFormat.GetVerticalAlignment().GetValue() != null)
			{
				shift = fontFormat.GetVerticalAlignment().GetValue();
				writer.WriteAttributeString("baseline-shift", shift);
			}
			if (fontFormat.GetFontSize() != null)
			{
				string size = fontFormat.GetFontSize().GetValue();
				if (shift == "super" || shift == "sub")
				{
					writer.WriteAttributeString("font-size", size + "*0.7");
				}
				else
				{
					writer.WriteAttributeString("font-size", size);
				}
			}
			else if (shift == "super" || shift == "sub")
			{
				writer.WriteAttributeString("font-size", "0.7em");
			}
			if (fontFormat.GetPosition() != null && fontFormat.GetPosition().GetValue() != null)
			{
				writer.WriteAttributeString("alignment-adjust", fontFormat.GetPosition().GetValue());
			}

			// The graphic is the inline's only child, so the inline's text attributes apply around
			// the image rather than to any text.
			writer.WriteStartElement("fo:external-graphic");
			writer.WriteAttributeString("src", src);
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		#endregion

        #region Table

		/// <summary>
		/// Renders each merge row as an fo:table-row and each value of that row as a cell. Table,
		/// rows and cells are styled by a preset number read from the field's source table. Most
		/// presets treat row 0 as a heading row, and any preset other than 0 pads cells and appends
		/// two non-breaking spaces to each.
		/// </summary>
		public static void WriteTable(FoWriter writer, FieldInstruction field, MergeFieldResolver merge)
		{
			// preset stays 0 when the field names no source table. Otherwise Convert.ToInt32 turns
			// the value into the preset number, so "24" gives 24.
			int preset = 0;
			if(field.GetSourceTable() != null)
			{
				preset = Convert.ToInt32(field.GetSourceTable());
			}

			new TableConditionalFormat(preset, field.GetFilter());

			{
				// Table-level look for each preset. Preset 0 spans the full width with no borders,
				// and numbers without a branch here, such as 35, get no table attributes.
				writer.WriteStartElement("fo:table");
				if (preset == 0)
				{
					writer.WriteAttributeString("width", "100%");
				}
				if (preset == 1)
				{
					writer.WriteAttributeString("border-top", "3pt solid green");
					writer.WriteAttributeString("border-bottom", "3pt solid green");
				}
				if (preset == 2)
				{
					writer.WriteAttributeString("border", "1pt solid black");
				}
				if (preset == 3)
				{
					writer.WriteAttributeString("border", "3pt solid black");
				}
				if (preset == 4)
				{
					writer.WriteAttributeString("border-top", "1pt solid black");
					writer.WriteAttributeString("border-bottom", "1pt solid black");
				}
				if (preset == 5)
				{
					writer.WriteAttributeString("border-top", "3pt solid black");
					writer.WriteAttributeString("border-bottom", "3pt solid black");
				}
				if (preset == 6)
				{
					writer.WriteAttributeString("border", "3pt solid black");
					writer.WriteAttributeString("background-color", "C0C0C0");
				}
				if (preset == 7)
				{
					writer.WriteAttributeString("border-top", "2pt solid black");
                    writer.WriteAttributeString("border-bottom", "2pt solid black");
                    writer.WriteAttributeString("border-left", "1pt solid black");
                    writer.WriteAttributeString("border-right", "1pt solid black");
                }
				if (preset == 8)
				{
					writer.WriteAttributeString("border-top", "2pt solid #008080");
					writer.WriteAttributeString("border-bottom", "2pt solid #008080");
                    writer.WriteAttributeString("border-left", "1pt solid #008080");
                    writer.WriteAttributeString("border-right", "1pt solid #008080");
                    writer.WriteAttributeString("color", "white");
                }
				if (preset == 11)
				{
					writer.WriteAttributeString("border-top", "2pt solid black");
					writer.WriteAttributeString("border-bottom", "2pt solid black");
					writer.WriteAttributeString("border-left", "1pt solid black");
					writer.WriteAttributeString("border-right", "1pt solid black");
				}
				if (preset == 16)
				{
					writer.WriteAttributeString("border-top", "1pt solid black");
					writer.WriteAttributeString("border-bottom", "1pt solid black");
					writer.WriteAttributeString("border-left", "1pt solid black");
					writer.WriteAttributeString("border-right", "1pt solid black");
				}
				if (preset == 24)
				{
					writer.WriteAttributeString("border-top", "1pt solid #008080");
					writer.WriteAttributeString("border-bottom", "1pt solid #008080");
					writer.WriteAttributeString("border-left", "1pt solid #008080");
					writer.WriteAttributeString("border-right", "1pt solid #008080");
				}
				if (preset == 32)
				{
					writer.WriteAttributeString("background-color", "C0C0C0");
				}

				writer.WriteStartElement("fo:table-body");

				// One table-row for each of merge.Count rows. Row styling keys on i: i == 0 is the
				// heading row and i == merge.Count - 1 is the last row.
				for (int i = 0; i < merge.Count; i++)
				{

					writer.WriteStartElement("fo:table-row");

					// Preset 1: the heading row is ruled below and the last row ruled above in 1pt
					// green, inside the table's 3pt green frame. A single row gets both rules.
					if (preset == 1)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("border-bottom", "1pt solid green");
						}
						if (i == merge.Count - 1)
						{
							writer.WriteAttributeString("border-top", "1pt solid green");
						}
					}

					// Preset 2: the heading row is bold with a 3pt rule below, and every other row
					// has a 1pt rule below.
					if (preset == 2)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("border-bottom", "3pt solid black");
						}
						else
						{
							writer.WriteAttributeString("border-bottom", "1pt solid black");
						}
					}

					// Preset 3: the heading row is white on black.
					if (preset == 3)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("color", "white");
							writer.WriteAttributeString("background-color", "black");
						}
					}

					// Preset 4: the heading row is italic with a 1pt rule below.
					if (preset == 4)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("font-style", "italic");
							writer.WriteAttributeString("border-bottom", "1pt solid black");
						}
					}

					// Preset 5: the heading row has white text on the background value given.
					if (preset == 5)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("color", "white");
							writer.WriteAttributeString("background-color", "800080");
						}
					}

					// Preset 6: the heading row is white, bold and italic on navy.
					if (preset == 6)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("color", "white");
							writer.WriteAttributeString("font-style", "italic");
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("background-color", "#000080");
						}
					}

					// Preset 7: the heading row is white, bold and italic on #B4B4CA.
					if (preset == 7)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("color", "white");
							writer.WriteAttributeString("font-style", "italic");
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("background-color", "#B4B4CA");
						}
					}

					// Preset 8: the heading row and every middle row are ruled below in cyan, and
					// the last row is left without a rule.
					if (preset == 8)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("font-style", "italic");
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("background-color", "black");
							writer.WriteAttributeString("border-bottom", "1pt solid #00FFFF");
						}
						else if (i != merge.Count - 1)
						{
							writer.WriteAttributeString("border-bottom", "1pt solid #00FFFF");
						}
					}

					// Preset 11: a 3pt double rule under the heading row only.
					if (preset == 11)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("border-bottom", "3pt double black");
						}
					}

					// Preset 16: a rule under every row, including the last.
					if (preset == 16)
					{
						writer.WriteAttributeString("border-bottom", "1pt solid black");
					}

					// Preset 24: a styled heading row, then grey shading on odd indexes 1, 3, 5,
					// so the bands alternate starting with the first data row.
					if (preset == 24)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("font-style", "italic");
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("color", "#800000");
							writer.WriteAttributeString("background-color", "#C0C0C0");
							writer.WriteAttributeString("border-bottom", "1pt solid black");
						}
						else if (preset == 24 && i % 2 != 0)
						{
							writer.WriteAttributeString("background-color", "#C0C0C0");
						}
					}

					// Preset 32: the heading row is bold in purple.
					if (preset == 32)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("color", "#800080");
						}
					}

					// Preset 35: a grey heading row with a white 4pt rule. Data rows alternate
					// #F2F2F2 on odd i and #CCCCCC on even i, so row 1 is light and row 2 darker,
					// and every row but the last gets the white separator.
					if (preset == 35)
					{
						if (i == 0)
						{
							writer.WriteAttributeString("font-weight", "bold");
							writer.WriteAttributeString("background-color", "#CCCCCC");
							writer.WriteAttributeString("border-bottom", "4pt solid white");
						}
						else if (preset == 35)
						{
							if (i % 2 == 0)
							{
								writer.WriteAttributeString("background-color", "#CCCCCC");
							}
							else
							{
								writer.WriteAttributeString("background-color", "#F2F2F2");
							}
							if (i != merge.Count - 1)
							{
								writer.WriteAttributeString("border-bottom", "4pt solid white");
							}
						}
					}

					// GetRow returns a System.Data.DataRow, and its ItemArray sets the cell count,
					// so rows of different length produce table rows with different numbers of
					// cells.
					System.Data.DataRow dataRow = merge.GetRow(i);

					for (int j = 0; j < dataRow.ItemArray.Length; j++)
					{

						writer.WriteStartElement("fo:table-cell");

						// Every preset except 0 pads cells by 0.7em on both sides.
						if (preset != 0)
						{
							writer.WriteAttributeString("padding-left", "0.7em");
							writer.WriteAttributeString("padding-right", "0.7em");
						}

						// Preset 2: the first column is bold with a 3pt rule on its right, and the
						// other columns get a 1pt rule.
						if (preset == 2)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("font-weight", "bold");
								writer.WriteAttributeString("border-right", "3pt solid black");
							}
							else
							{
								writer.WriteAttributeString("border-right", "1pt solid black");
							}
						}

						// Preset 4: only the first column is ruled on its right.
						if (preset == 4)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("border-right", "1pt solid black");
							}
						}

						// Preset 5: the first column is bold and shaded grey below the heading
						// row.
						if (preset == 5)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("font-weight", "bold");
								if (i != 0)
								{
									writer.WriteAttributeString("background-color", "#C0C0C0");
								}
							}
						}

						// Preset 6: the first column is black, bold and grey below the heading
						// row, and the other columns use navy text below the heading row.
						if (preset == 6)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("color", "black");
								writer.WriteAttributeString("font-weight", "bold");
								if (i != 0)
								{
									writer.WriteAttributeString("background-color", "#C0C0C0");
								}
							}
							else
							{
								if (i != 0)
								{
									writer.WriteAttributeString("color", "#000080");
								}
							}
						}

						// Preset 7: the first column is bold.
						if (preset == 7)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("font-weight", "bold");
							}
						}

						// Preset 8: the first column is bold and italic. Below the heading row it
						// takes the value given as background, and the other columns are teal.
						if (preset == 8)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("font-style", "italic");
								writer.WriteAttributeString("font-weight", "bold");
								if (i != 0)
								{
									writer.WriteAttributeString("background-color", "000080");
								}
							}
							else
							{
								if (i != 0)
								{
									writer.WriteAttributeString("background-color", "#008080");
								}
							}
						}

						// Preset 11: cells are bold past the first column in data rows, and in
						// every cell of the last row. Columns alternate by j, odd j #FFFFDD and
						// even j #BFBFBF, so column 0 is grey.
						if (preset == 11)
						{
							if ((i != 0 && j != 0) || i == merge.Count - 1)
							{
								writer.WriteAttributeString("font-weight", "bold");
							}
							if (j % 2 != 0)
							{
								writer.WriteAttributeString("background-color", "#FFFFDD");
							}
							else
							{
								writer.WriteAttributeString("background-color", "#BFBFBF");
							}
						}

						// Preset 16: a right rule on every cell, forming a full grid with the row
						// rules.
						if (preset == 16)
						{
							writer.WriteAttributeString("border-right", "1pt solid black");
						}

						// Preset 32: the first column is bold, with a grey right rule on middle
						// rows and navy text on the last row. Heading cells after the first get a
						// grey bottom rule.
						if (preset == 32)
						{
							if (j == 0)
							{
								writer.WriteAttributeString("font-weight", "bold");
								if (i != 0 && i != merge.Count - 1)
								{
									writer.WriteAttributeString("border-right", "1pt solid #808080");
								}
								if (i == merge.Count - 1)
								{
									writer.WriteAttributeString("color", "#000080");
								}
							}
							else if (i == 0 && j != 0)
							{
								writer.WriteAttributeString("border-bottom", "1pt solid #808080");
							}
						}

						// Preset 35: white 4pt rules between columns, with none before column 0.
						if (preset == 35 && j != 0)
						{
							writer.WriteAttributeString("border-left", "4pt solid white");
						}

						writer.WriteStartElement("fo:block");

						// Convert.ToString gives the text of any cell value, and an empty string
						// for DBNull.
						string text = Convert.ToString(dataRow[j]);

						// Cell text is written escaped.
						writer.WriteString(text);

						// For styled presets, two non-breaking spaces follow the cell text. They
						// are written raw so that the ampersand stays an entity reference.
						if (preset != 0)
						{
							writer.WriteRaw("&#160;");
							writer.WriteRaw("&#160;");
						}

						// Closes fo:block; the next call closes fo:table-cell.
						writer.WriteEndElement();

						writer.WriteEndElement();
					}
					// Closes the table-row once every cell of the data row is written.
					writer.WriteEndElement();
				}
				// Closes table-body, then the table.
				writer.WriteEndElement();
				writer.WriteEndElement();
			}
		}

			#endregion

		}
}
