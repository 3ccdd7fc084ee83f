/*
 * Resolves a content node's text style from its element's style properties and lays table-like
 * content out into a GridModel. ResolveTextStyle fills the shared builder n61B2 with weight,
 * italic, size and font families, then creates the style from it. LayoutContent first rewrites
 * each row's span values, then sends each child element through ProcessElement, ProcessRow,
 * ProcessRowGroup and ProcessCellContent, which add cells to the grid. If the grid ends with no
 * rows it adds a filler row, then applies styles to the whole tree. CreateBox and ResolveMargin
 * build box geometry and pick margins by element tag.
 */
using System.Collections.Generic;
using Dalronia.Formatting;
using Dalronia.Formatting.Contents;
using Dalronia.Formatting.Layout;
using Dalronia.Styling;
using Dalronia.Text;
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Rendering.Formatting.n1EC9;
using FontFamily = Dalronia.Fonts.FontFamily;
using FontStyle = Dalronia.Fonts.FontStyle;

namespace Dalronia.Rendering.Formatting
{
	internal partial class BorderResolver : FormattedContentRenderer
	{
		/// <summary>
		/// Only elements with one of the seven listed tag ids, or ones ShouldSkipNode accepts, get
		/// a new style, and only when the element is a FormatElement. Every other node returns
		/// inherited, or the builder's n3D86 when inherited is null. The builder is instance state
		/// reused across calls, so each call overwrites what the previous one left there.
		/// </summary>
		protected internal override n1F1D ResolveTextStyle(ContentNode node, n1F1D inherited)
		{
			if (node.n038B != null)
			{
				if (node.n038B.Name.LocalName.n22FA == 4207 || node.n038B.Name.LocalName.n22FA == 528 || node.n038B.Name.LocalName.n22FA == 1 || node.n038B.Name.LocalName.n22FA == 4195 || node.n038B.Name.LocalName.n22FA == 4210 || node.n038B.Name.LocalName.n22FA == 1454 || node.n038B.Name.LocalName.n22FA == 1455 || this.ShouldSkipNode(node))
				{
					if ((node.n038B is FormatElement))
					{
						Styling.Style style = ((FormatElement)node.n038B).n60A7;
						// Inherited is written into the shared builder before the null-style early
						// return, so even that return builds from this node's inherited value.
						this.n61B2.n3D86 = inherited;
						if (style == null)
						{
							return this.n61B2.Create();
						}
						if (style.Get<bool>(Keys.n658A))
						{
							this.n61B2.n3D7A = n3D7A.n31EF;
						}
						if (style.Get<bool>(Keys.n34FE))
						{
							this.n61B2.FontDescriptor.n34FB = Dalronia.Fonts.n2017.n34FE;
						}
						// The n321E font is set only while measureState.n658B is on and n658C is
						// off. Key n658E is used when the selected child's slot is n658D.
						// Otherwise, and when there are no children, key n658F is used.
						if (this.measureState.n658B && !style.Get<bool>(Keys.n658C))
						{
							if (node.n038B.n22F9.Count > 0)
							{
								// The child is picked by node.n420A, which falls back to index 0
								// when it is null. The same index rule is used by every child
								// lookup below.
								n627A.FontSlot slot = ((TextNode)node.n038B.n22F9[(int)(node.n420A ?? 0)]).n011B;
								if (slot != n627A.FontSlot.n63B7 && slot == n627A.FontSlot.n658D)
								{
									this.n61B2.n321E = this.n4204.n3201.n324D(style.Get<string>(Keys.n658E));
								}
								else
								{
									this.n61B2.n321E = this.n4204.n3201.n324D(style.Get<string>(Keys.n658F));
								}
							}
							else
							{
								this.n61B2.n321E = this.n4204.n3201.n324D(style.Get<string>(Keys.n658F));
							}
						}
						// The complex-script branch runs when the selected child is a TextNode in
						// slot CS, or when flag n5AF2 is set. Weight, size, italic and family all
						// come from their own keys here: n6590, n6591, n6593 and n6594.
						if ((node.n038B.n22F9.Count > 0 && node.n038B.n22F9[(int)(node.n420A ?? 0)] is TextNode && ((TextNode)node.n038B.n22F9[(int)(node.n420A ?? 0)]).n011B == n627A.FontSlot.CS) || style.Get<bool>(Keys.n5AF2))
						{
							// Face flags combine, so bold plus italic gives Bold | Italic. That
							// combined value is part of the FontFaces lookup key.
							FontFace complexFace = FontFace.Regular;
							this.n61B2.FontDescriptor.n2086 = (style.Get<bool>(Keys.n6590) ? 700 : 400);
							if (this.n61B2.FontDescriptor.n2086 == 700)
							{
								complexFace |= FontFace.Bold;
							}
							if (style.Get<double>(Keys.n6591) > 0.0)
							{
								// Size is changed only when the stored value is positive, so a
								// zero keeps the builder's current size. For example, 24 becomes
								// 12.
								this.n61B2.n1F27 = this.HalveSize(style.Get<double>(Keys.n6591));
							}
							this.n61B2.FontDescriptor.Style = (style.Get<bool>(Keys.n6593) ? FontStyle.Italic : FontStyle.Normal);
							if (this.n61B2.FontDescriptor.Style == FontStyle.Italic)
							{
								complexFace |= FontFace.Italic;
							}
							string complexFamily = style.Get<string>(Keys.n6594);
							// A (family, face) pair found in FontFaces adds the mapped family.
							// Otherwise the raw name is added, followed by its nameValues entry
							// when one exists.
							if (this.FontFaces.ContainsKey(new KeyValuePair<string, FontFace>(complexFamily, complexFace)))
							{
								this.n61B2.FontDescriptor.Families.Add((FontFamily)this.FontFaces[new KeyValuePair<string, FontFace>(complexFamily, complexFace)]);
							}
							else
							{
								this.n61B2.FontDescriptor.Families.Add(complexFamily);
								if (this.nameValues.ContainsKey(complexFamily))
								{
									this.n61B2.FontDescriptor.Families.Add(this.nameValues[complexFamily]);
								}
							}
						}
						else
						{
							// In this branch weight is set to 700 only when Bold is true, and is
							// never reset to 400. The face is then marked bold from the weight the
							// builder ends up with, whatever set it.
							FontFace face = FontFace.Regular;
							if (style.Get<bool>(Keys.Bold))
							{
								this.n61B2.FontDescriptor.n2086 = 700;
							}
							if (this.n61B2.FontDescriptor.n2086 == 700)
							{
								face |= FontFace.Bold;
							}
							// n2DBB is set for a TextNode whose first child is a TextNode2, or for
							// tag 4195. It is never cleared here.
							if ((node.n038B is TextNode && node.n038B.n22F9.Count > 0 && node.n038B.n22F9[0] is TextNode2) || node.n038B.Name.LocalName.n22FA == 4195)
							{
								this.n61B2.FontDescriptor.n2DBB = true;
							}
							if (style.Get<double>(Keys.n1F27) > 0.0)
							{
								this.n61B2.n1F27 = this.HalveSize(style.Get<double>(Keys.n1F27));
							}
							this.n61B2.FontDescriptor.n20B0 = style.Get<double>(Keys.n6595);
							// n6597 is tri-state: null leaves Type unchanged, true writes 1 and
							// false writes 2.
							bool? complexScript = style.Get<bool?>(Keys.n6597);
							if (complexScript != null)
							{
								bool value = complexScript.Value;
								this.n61B2.FontDescriptor.Type = (Dalronia.Fonts.n2018)(value ? 1 : 2);
							}
							this.n61B2.FontDescriptor.Style = (style.Get<bool>(Keys.Italic) ? FontStyle.Italic : FontStyle.Normal);
							if (this.n61B2.FontDescriptor.Style == FontStyle.Italic)
							{
								face |= FontFace.Italic;
							}
							string familyName;
							// The family comes from the selected child's slot when
							// GetFontFamilyName returns a non-empty name for it. Otherwise the
							// n63B7 slot is used. Two exact family names are swapped for fixed
							// replacements.
							if (node.n038B.n22F9.Count > 0 && node.n038B.n22F9[(int)(node.n420A ?? 0)] is TextNode && this.GetFontFamilyName(style, ((TextNode)node.n038B.n22F9[(int)(node.n420A ?? 0)]).n011B) != "")
							{
								familyName = this.GetFontFamilyName(style, ((TextNode)node.n038B.n22F9[(int)(node.n420A ?? 0)]).n011B);
								if (familyName == "Lucida Handwriting")
								{
									familyName = "Lucida Handwriting Italic";
								}
								if (familyName == "Fable 2")
								{
									familyName = "Times New Roman";
								}
							}
							else
							{
								familyName = this.GetFontFamilyName(style, n627A.FontSlot.n63B7);
							}
							// A null name leaves the family list alone. Otherwise the list is
							// reset, so the chosen family replaces any earlier entries instead of
							// adding to them.
							if (familyName != null)
							{
								this.n61B2.FontDescriptor.Families.Reset();
								if (this.FontFaces.ContainsKey(new KeyValuePair<string, FontFace>(familyName, face)))
								{
									this.n61B2.FontDescriptor.Families.Add((FontFamily)this.FontFaces[new KeyValuePair<string, FontFace>(familyName, face)]);
								}
								else
								{
									this.n61B2.FontDescriptor.Families.Add(familyName);
									if (this.nameValues.ContainsKey(familyName))
									{
										this.n61B2.FontDescriptor.Families.Add(this.nameValues[familyName]);
									}
								}
							}
						}
						// The threshold is halved to the same scale as the size. For example,
						// n6599 = 20 gives 10, so a size of 12 sets n3D7C and a size of 8 clears
						// it. A zero threshold always clears it.
						double threshold = style.Get<double>(Keys.n6599) / 2.0;
						if (threshold > 0.0 && this.n61B2.n1F27 >= threshold)
						{
							this.n61B2.n3D7C = true;
						}
						else
						{
							this.n61B2.n3D7C = false;
						}
						// Tag 4195 overrides the families with the string value of attribute
						// 486540957, and falls back to the literal "Wingdings" when the list is
						// empty.
						if (node.n038B.Name.LocalName.n22FA == 4195)
						{
							this.n61B2.FontDescriptor.Families.Reset();
							this.n61B2.FontDescriptor.Families.Add(node.n038B.Attributes[486540957].ToString());
							if (this.n61B2.FontDescriptor.Families.Count == 0)
							{
								this.n61B2.FontDescriptor.Families.Add("Wingdings");
							}
						}
						if (this.IsFormCheckbox(node))
						{
							// Form checkboxes get their font size scaled by LineSpacingFactor
							// after all other size rules have run.
							this.n61B2.n1F27 *= this.LineSpacingFactor;
						}
						return this.n61B2.Create();
					}
				}
			}
			return inherited ?? this.n61B2.n3D86;
		}

		/// <summary>
		/// Maps each slot to its style key: CS uses n6594, n63B7 uses n6191, n659A uses n659B and
		/// n658D uses n659C. Any other slot yields an empty string, which ResolveTextStyle treats
		/// as no family for that slot.
		/// </summary>
		private string GetFontFamilyName(Styling.Style style, n627A.FontSlot slot)
		{
			n627A.FontSlot current = slot;
			string result;
			if (current != n627A.FontSlot.CS)
			{
				if (current != n627A.FontSlot.n63B7)
				{
					if (current != n627A.FontSlot.n659A)
					{
						if (current != n627A.FontSlot.n658D)
						{
							result = "";
						}
						else
						{
							result = style.Get<string>(Keys.n659C);
						}
					}
					else
					{
						result = style.Get<string>(Keys.n659B);
					}
				}
				else
				{
					result = style.Get<string>(Keys.n6191);
				}
			}
			else
			{
				result = style.Get<string>(Keys.n6594);
			}
			return result;
		}

		/// <summary>
		/// Every size read from a style goes through here before use. For example, 22 becomes 11.
		/// </summary>
		internal double HalveSize(double size)
		{
			return size / 2.0;
		}

		/// <summary>
		/// Dispatches on the tag id. 4425 is handled as a row and 3673 as a row group. 4279 reads
		/// style properties into the parent's style and resolves it. 1034, and any element whose
		/// Name is n64AA, is transparent and its children are dispatched in turn. All other tags
		/// are ignored.
		/// </summary>
		protected void ProcessElement(XmlNode element, ContentNode parent, GridModel grid)
		{
			switch (element.Name.LocalName.n22FA)
			{
			case 4425:
				this.ProcessRow(parent, element, grid);
				return;
			case 4279:
				this.Columns.ReadStyleProperties(((FormatElement)element.Parent).n60A7, element, false);
				((FormatElement)element.Parent).n60A7.Resolve();
				return;
			case 1034:
				foreach (XmlNode child in element.n22F9)
				{
					this.ProcessElement(child, parent, grid);
				}
				break;
			case 3673:
				this.ProcessRowGroup(parent, element, grid);
				return;
			default:
				if (element.Name is n64AA)
				{
					foreach (XmlNode child in element.n22F9)
					{
						this.ProcessElement(child, parent, grid);
					}
				}
				break;
			}
		}

		/// <summary>
		/// NormalizeRowSpans must run first because ProcessRow reads the n65A6 and n65A7 values it
		/// rewrites. When the flushed grid reports n6155 as zero, a filler row with n6164 = 0 is
		/// added with one synthetic cell per grid column, then flushed again.
		/// </summary>
		protected override void LayoutContent(ContentNode node, GridModel grid)
		{
			this.NormalizeRowSpans(node);
			foreach (XmlNode child in node.n038B.n22F9)
			{
				this.ProcessElement(child, node, grid);
			}
			grid.Flush();
			if (grid.n6155 == 0)
			{
				grid.n612E(PartKind.n5D1E);
				FormatElement fillerRow = new FormatElement(this.DocumentContext.n64B8, node.n038B, node.n038B.n22F5);
				grid.n6130(fillerRow);
				fillerRow.n60A7.Set<double>(Keys.n6164, 0.0);
				int columns = grid.Columns;
				for (int i = 0; i < columns; i++)
				{
					ContentNode cell = this.CreateSyntheticCell(fillerRow, node);
					grid.n6134(cell, 1, 1);
				}
				grid.Flush();
			}
			this.ApplyStyleRecursive(node);
		}

		/// <summary>
		/// Scans rows (tag 4425). For each, any 486543710 child's page properties are read and
		/// resolved. Rows without the 486543710/486543537 path must share one integer n65A6, and
		/// the first mismatch stops the scan. When all agree and the span is not 0, every row's
		/// n65A6 becomes 0 and n65A7 is rewritten.
		/// </summary>
		private void NormalizeRowSpans(ContentNode node)
		{
			bool mixed = false;
			int span = -1;
			foreach (FormatElement row in node.n038B.n22F9)
			{
				if (row.Name.n4213 == 4425)
				{
					FormatElement settings = row.SelectSingleNode(new int[]
					{
						486543710
					});
					if (settings != null)
					{
						this.Columns.ReadPageProperties(settings, ((FormatElement)settings.Parent).n60A7);
						((FormatElement)settings.Parent).n60A7.Element = (FormatElement)settings.Parent;
						((FormatElement)settings.Parent).n60A7.Resolve();
					}
					if (row.SelectSingleNode(new int[]
					{
						486543710,
						486543537
					}) == null)
					{
						// The span stays -1 when no row lacks the path. Every row then takes the
						// path branch below and gets n65A7 = 0.
						if (span == -1)
						{
							span = (int)row.n60A7.Get<double>(Keys.n65A6);
						}
						else if (span != (int)row.n60A7.Get<double>(Keys.n65A6))
						{
							mixed = true;
							break;
						}
					}
				}
			}
			if (!mixed && span != 0)
			{
				foreach (FormatElement row in node.n038B.n22F9)
				{
					if (row.Name.n4213 == 4425)
					{
						if (span == 1)
						{
							if (row.SelectSingleNode(new int[]
							{
								486543710,
								486543537
							}) != null)
							{
								row.n60A7.Set<double>(Keys.n65A6, 0.0);
								row.n60A7.Set<double>(Keys.n65A7, 1.0);
							}
							else
							{
								row.n60A7.Set<double>(Keys.n65A6, 0.0);
								row.n60A7.Set<double>(Keys.n65A7, 1.0);
							}
						}
						else if (row.SelectSingleNode(new int[]
						{
							486543710,
							486543537
						}) != null)
						{
							row.n60A7.Set<double>(Keys.n65A6, 0.0);
							row.n60A7.Set<double>(Keys.n65A7, 0.0);
						}
						else
						{
							row.n60A7.Set<double>(Keys.n65A6, 0.0);
							// For a span of 5, rows without the path get n65A7 = 3. A span of 1
							// gives every row 1 instead.
							row.n60A7.Set<double>(Keys.n65A7, (double)(span - 2));
						}
					}
				}
			}
		}

		/// <summary>
		/// Handles a row's children. Tag 4295 cells go to ProcessCellContent, 3673 starts a row
		/// group, and 1034 recurses. Under an n64AA name, only direct 4295 children are handled.
		/// cellCompleted is set whenever a cell call returns true.
		/// </summary>
		private void ProcessRowElement(XmlNode element, ContentNode parent, GridModel grid, ref bool cellCompleted)
		{
			int tag = element.Name.LocalName.n22FA;
			switch (tag)
			{
			case 3673:
				this.ProcessRowGroup(parent, element, grid);
				return;
			case 1034:
				foreach (XmlNode child in element.n22F9)
				{
					this.ProcessRowElement(child, parent, grid, ref cellCompleted);
				}
				break;
			default:
				if (tag == 4295)
				{
					if (this.ProcessCellContent(parent, element, grid))
					{
						cellCompleted = true;
						return;
					}
				}
				else if (element.Name is n64AA)
				{
					foreach (XmlNode child in element.n22F9)
					{
						if (child.Name.n4213 == 4295 && this.ProcessCellContent(parent, child, grid))
						{
							cellCompleted = true;
						}
					}
				}
				break;
			}
		}

		/// <summary>
		/// A row with the 486543710/486543537 path starts a Header part only while grid.n65AA is
		/// nonzero and n6132 is -1. Any other row switches the grid to part n5D1E unless it is
		/// already in it.
		/// </summary>
		private void ProcessRow(ContentNode parent, XmlNode row, GridModel grid)
		{
			if (((FormatElement)row).SelectSingleNode(new int[]
			{
				486543710,
				486543537
			}) != null)
			{
				if (grid.n65AA != 0 && grid.n6132 == -1)
				{
					grid.n612E(PartKind.Header);
				}
			}
			else if (grid.n65AA != PartKind.n5D1E)
			{
				grid.n612E(PartKind.n5D1E);
			}
			grid.n6130(row);
			bool cellCompleted = false;
			// Style (4281) and still-unresolved page (4446) properties are read in a first pass.
			// This way the row's n65A6 and n65A7 are final before the synthetic cells below use
			// them.
			foreach (XmlNode child in row.n22F9)
			{
				switch (child.Name.LocalName.n22FA)
				{
				case 4281:
					this.Columns.ReadStyleProperties(((FormatElement)child.Parent).n60A7, child, true);
					break;
				default:
					if (child.Name.LocalName.n22FA == 4446 && !((FormatElement)child.Parent).n60A7.IsResolved)
					{
						this.Columns.ReadPageProperties(child, ((FormatElement)child.Parent).n60A7);
						((FormatElement)child.Parent).n60A7.Element = (FormatElement)child.Parent;
						((FormatElement)child.Parent).n60A7.Resolve();
					}
					break;
				}
			}
			if (((FormatElement)row).n60A7.ContainsKey<double>(Keys.n65A6) && ((FormatElement)row).n60A7.Get<double>(Keys.n65A6) != 0.0)
			{
				// A nonzero n65A6 adds a leading synthetic cell whose span argument is that value,
				// carrying the row's n65AD number under n638E. The trailing cell does the same
				// with n65A7 and n65AE.
				ContentNode leadingCell = this.CreateSyntheticCell(row, parent);
				((FormatElement)leadingCell.n038B).n60A7.Resolve();
				((FormatElement)leadingCell.n038B).n60A7.Set<n2F9FAttribute>(Keys.n638E, ((FormatElement)row).n60A7.Get<NumberAttribute>(Keys.n65AD));
				grid.n6134(leadingCell, 1, (int)((FormatElement)row).n60A7.Get<double>(Keys.n65A6));
			}
			foreach (XmlNode child in row.n22F9)
			{
				this.ProcessRowElement(child, parent, grid, ref cellCompleted);
			}
			if (((FormatElement)row).n60A7.ContainsKey<double>(Keys.n65A7) && ((FormatElement)row).n60A7.Get<double>(Keys.n65A7) != 0.0)
			{
				ContentNode trailingCell = this.CreateSyntheticCell(row, parent);
				((FormatElement)trailingCell.n038B).n60A7.Resolve();
				((FormatElement)trailingCell.n038B).n60A7.Set<n2F9FAttribute>(Keys.n638E, ((FormatElement)row).n60A7.Get<NumberAttribute>(Keys.n65AE));
				grid.n6134(trailingCell, 1, (int)((FormatElement)row).n60A7.Get<double>(Keys.n65A7));
			}
			// n65AF is called only when some cell reported completion and grid.n6132 is above
			// zero.
			if (cellCompleted && grid.n6132 > 0)
			{
				grid.n65AF();
			}
		}

		/// <summary>
		/// The group is first passed to a ShapeConverter that shares embeddedStreams. Children are
		/// then dispatched by tag: nested groups (3673, 3674), cells (4295) and rows (4425). Other
		/// tags are skipped, and n65AF runs once if any cell completed.
		/// </summary>
		private void ProcessRowGroup(ContentNode parent, XmlNode group, GridModel grid)
		{
			new n647C.ShapeConverter(this.Context, this.DocumentContext)
			{
				n64A7 = this.embeddedStreams
			}.n64A8(group);
			bool cellCompleted = false;
			foreach (XmlNode child in group.n22F9)
			{
				switch (child.Name.LocalName.n22FA)
				{
				case 3673:
				case 3674:
					this.ProcessRowGroup(parent, child, grid);
					break;
				case 4295:
					if (this.ProcessCellContent(parent, child, grid))
					{
						cellCompleted = true;
					}
					break;
				case 4425:
					this.ProcessRow(parent, child, grid);
					break;
				}
			}
			if (cellCompleted)
			{
				grid.n65AF();
			}
		}

		private bool ProcessCellContent(ContentNode parent, XmlNode cell, GridModel grid)
		{
			this.TrimTrailingMarkers(cell);
			// The span state is captured from the cell before n60A6 turns the cell into content
			// nodes.
			RowSpanState spanState = new RowSpanState(cell, this.DocumentContext);
			this.n60A6(cell, parent, this.contentList, false);
			// contentList[0] is the cell node built by n60A6. Each of its children is formatted
			// before any reordering.
			foreach (ContentNode child in this.contentList[0].n158C)
			{
				this.FormatNode(child, false);
			}
			// When the first child's element carries attribute n64AE, the children are rebuilt
			// with all 4266 items first, then all 3038 items. Items with any other tag are
			// dropped.
			if (this.contentList[0].n158C.Count > 0 && ((List<ContentNode>)this.contentList[0].n158C)[0].n038B != null && ((List<ContentNode>)this.contentList[0].n158C)[0].n038B.Attributes[this.DocumentContext.n64AE] != null)
			{
				List<ContentNode> leading = new List<ContentNode>();
				List<ContentNode> trailing = new List<ContentNode>();
				foreach (ContentNode item in this.contentList[0].n158C)
				{
					if (item.n038B.Name.n4213 == 3038)
					{
						trailing.Add(item);
					}
					if (item.n038B.Name.n4213 == 4266)
					{
						leading.Add(item);
					}
				}
				this.contentList[0].n158C.Clear();
				foreach (ContentNode item in leading)
				{
					this.contentList[0].n158C.Add(item);
				}
				foreach (ContentNode item in trailing)
				{
					this.contentList[0].n158C.Add(item);
				}
			}
			grid.n6134(this.contentList[0], 1, spanState.n65B3);
			this.ApplyStyleRecursive(this.contentList[0]);
			// Clearing contentList keeps index 0 pointing at the next cell's node.
			this.contentList.Clear();
			// Returns true only when n65B4 holds false. A null value or true both give false.
			return !spanState.n65B4.GetValueOrDefault() && spanState.n65B4 != null;
		}

		/// <summary>
		/// Needs at least two children, and the last must be tag 3038. That last child is removed
		/// when the one before it is 4266, or is a 3673 whose n64AB(3674) child ends with a 4266.
		/// </summary>
		private void TrimTrailingMarkers(XmlNode cell)
		{
			if (cell.n22F9.Count > 1 && cell.n22F9[cell.n22F9.Count - 1].Name.LocalName.n22FA == 3038)
			{
				switch (cell.n22F9[cell.n22F9.Count - 2].Name.LocalName.n22FA)
				{
				case 4266:
					cell.n22F9.RemoveAt(cell.n22F9.Count - 1);
					return;
				case 3673:
				{
					FormatElement group = (FormatElement)cell.n22F9[cell.n22F9.Count - 2];
					FormatElement inner = group.n64AB(3674);
					if (inner != null && inner.n22F9.Count > 0 && inner.n22F9[inner.n22F9.Count - 1].Name.LocalName.n22FA == 4266)
					{
						cell.n22F9.RemoveAt(cell.n22F9.Count - 1);
					}
					break;
				}
				default:
					return;
				}
			}
		}

		/// <summary>
		/// Builds a cell element (n6335) with attribute n6336 = 1 and one block element (n63DA)
		/// inside it. Both are wrapped in ContentNodes: the block is n5E18 and the cell is
		/// Container. The block is linked to the cell through n1F36, and the cell node is returned.
		/// </summary>
		private ContentNode CreateSyntheticCell(XmlNode owner, ContentNode parent)
		{
			XmlNode cellElement = new FormatElement(this.documentContext.n6335, owner, parent.n038B.n22F5);
			cellElement.Attributes[this.documentContext.n6336] = new NumberAttribute(1.0);
			XmlNode blockElement = new FormatElement(this.documentContext.n63DA, cellElement, cellElement.n22F5);
			ContentNode cell = new ContentNode(cellElement, this, parent, new List<ContentNode>(), ContentKind.Container, ContentState.Inline);
			ContentNode block = new ContentNode(blockElement, this, cell, new List<ContentNode>(), ContentKind.n5E18, ContentState.Inline);
			cellElement.n22F9.Add(blockElement);
			block.n1F36(cell);
			return cell;
		}

		public override BorderDefaults CreateBox(XmlNode node, RenderContext context, bool stackStart, bool stackEnd, bool resolveByElement, bool usePadding, bool useBorder, LayoutOptions options)
		{
			Sides<Margin> margin = this.ResolveMargin((ContentNode)(object)node, context, stackStart, stackEnd, resolveByElement, options);
			ISides<Padding> padding = this.GetPadding((ContentNode)(object)node, context, usePadding);
			ISides<Border> border = this.GetBorder((ContentNode)(object)node, context, useBorder, options);
			ISides<Border> groupBorder = this.GetGroupBorders((ContentNode)(object)node, context, useBorder);
			ISides<Padding> groupPadding = this.GetGroupPadding((ContentNode)(object)node, context, usePadding);
			// When both border and padding are the shared default instances, compared by
			// reference, and the behavior type is not n3B58, a plain BorderDefaults holding only
			// the margin is returned. The group border and group padding are then not used.
			if (object.ReferenceEquals(border, BorderDefaults.n61C9) && object.ReferenceEquals(padding, BorderDefaults.n6396) && context.Behavior.Type != ContentKind.n3B58)
			{
				return new BorderDefaults(context, new Rect(), margin);
			}
			return new SizedLayoutBox((LayoutArea)context, new Rect(), (ISides<Margin>)margin, border, padding, groupBorder, groupPadding);
		}

		internal Sides<Margin> ResolveMargin(ContentNode node, RenderContext context, bool stackStart, bool stackEnd, bool resolveByElement, LayoutOptions options)
		{
			// Per-tag margins apply only with resolveByElement, a behavior type other than n1CC7,
			// and a non-null element. 3038 gives all-zero margins when n64A0 is set. Tags other
			// than the four listed fall through to the generic margins below.
			if (resolveByElement && context.Behavior.Type != ContentKind.n1CC7 && node.n038B != null)
			{
				switch (node.n038B.Name.LocalName.n22FA)
				{
				case 1353:
					return this.GetCellMargins(node, context);
				case 3038:
					if (context.Behavior.n64A0)
					{
						return this.ResolveZeroMargin(node, context);
					}
					return this.GetRowMargin(node, context, options);
				case 4266:
					return this.GetAlignedMargin(node, context);
				case 4295:
					return this.ResolveSpacerMargin(node, context, options);
				}
			}
			// Checks are ordered: n6357 wins over both stack flags, and stackStart wins over
			// stackEnd. stackStart makes the first two sides stacked, stackEnd the last two.
			// Bounds come from the parent context, or from this context when there is none.
			Placement bounds = (context.Parent ?? context).Bounds;
			if (context.Behavior.n6357)
			{
				return Sides<Margin>.n24BF(bounds, new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true));
			}
			if (stackStart)
			{
				return Sides<Margin>.n24BF(bounds, new StackedMargin(Extent.Empty), new StackedMargin(Extent.Empty), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true));
			}
			if (stackEnd)
			{
				return Sides<Margin>.n24BF(bounds, new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new StackedMargin(Extent.Empty), new StackedMargin(Extent.Empty));
			}
			return Sides<Margin>.n24BF(bounds, new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true));
		}

		private Sides<Margin> ResolveSpacerMargin(ContentNode node, RenderContext context, LayoutOptions options)
		{
			// Collapsing is on only when there are no options or the mode is n65C0, and the
			// element's style sets n65C1. It affects only the last two sides.
			bool collapse = (options == null || options.n0C21 == MarginMode.n65C0) && ((FormatElement)node.n038B).n60A7.Get<bool>(Keys.n65C1);
			return Sides<Margin>.n24BF(context.Parent.Bounds, new StackedMargin(Extent.Empty), new StackedMargin(Extent.Empty), new LengthMargin(0.0, collapse, true), new LengthMargin(0.0, collapse, true));
		}

		private Sides<Margin> ResolveZeroMargin(ContentNode node, RenderContext context)
		{
			// All four sides are zero-length and non-collapsing, measured against the parent's
			// bounds.
			return Sides<Margin>.n24BF(context.Parent.Bounds, new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true), new LengthMargin(0.0, false, true));
		}
	}
}
