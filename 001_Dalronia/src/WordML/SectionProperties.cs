/*
 * Reads a w:sectPr element into one object per known child, building each one by handing the
 * shared reader to that child's reader constructor, and clears IsDefault once any known child is
 * seen. After reading, it fills in a fixed page size when w:pgSz is absent, orders headers and
 * footers as first, odd, even, and drops a lone even one. Headers and footers found in the section
 * replace the reader's stored notes and comments. A section with none takes them from the reader
 * instead, so later sections inherit the last ones given.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Xml;
	using System.Collections;
	
	/// <summary>
	/// property w:sectPr
	/// </summary>
	internal class SectionProperties
	{
		private PageSize pageSize;
		private PageMargins pageMargins;
		private ColumnSettings columns;
		private PageBorders pageBorders;
		/// <summary>
		/// Holds HeaderPart items. After reading, the list has at most one each of first, odd and
		/// even, in that order.
		/// </summary>
		private ArrayList headers;
		private ArrayList footers;
		private TitlePageSetting titlePage;
		private TextFlow textFlow;
		private PageNumbering pageNumberType;
		private ValueHolder type;
		private OnOffProperty rtlGutter;
		private FootnoteProperties footnoteProperties;

		/// <summary>
		/// Stays true until any recognized child element is read, and the copy constructor carries
		/// it over.
		/// </summary>
		public bool IsDefault;

		public SectionProperties()
		{
			Reset();
		}

		public SectionProperties(SectionProperties other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			pageSize = new PageSize(other.GetPageSize());
			pageMargins = new PageMargins(other.GetPageMargins());
			columns = new ColumnSettings(other.GetColumns());
			type = new ValueHolder(other.GetSectionType());
			// new ArrayList copies the list but not its items, so both sections share the same
			// HeaderPart and FooterPart objects.
			headers = new ArrayList(other.GetHeaders());
			footers = new ArrayList(other.GetFooters());
			pageBorders = new PageBorders(other.GetPageBorders());
			titlePage = new TitlePageSetting(other.GetTitlePage());
			pageNumberType = new PageNumbering(other.GetPageNumberType());
			rtlGutter = new OnOffProperty(other.GetRtlGutter());
			footnoteProperties = new FootnoteProperties(other.GetFootnoteProperties());
			textFlow = new TextFlow(other.GetTextFlow());
			IsDefault = other.IsDefault;
		}

		public SectionProperties(WordMlReader reader)
		{
			Reset();

			ReadSectionProperties(reader);
		}

		protected void ReadSectionProperties(WordMlReader reader)
		{
			// Tracks whether w:pgSz appeared, because pageSize is never null after Reset and so
			// cannot show that.
			bool hasPageSize = false;

			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement
					|| !reader.Name.Equals("w:sectPr")))
				{
					switch (reader.Name)
					{
						case "w:pgSz":
							pageSize = new PageSize(reader);
							hasPageSize = true;
							IsDefault = false;
							break;

						case "w:pgMar":
							pageMargins = new PageMargins(reader);
							IsDefault = false;
							break;

						case "w:cols":
							columns = new ColumnSettings(reader);
							IsDefault = false;
							break;

						case "w:hdr":
							headers.Add(new HeaderPart(reader));
							IsDefault = false;
							break;

						case "w:ftr":
							footers.Add(new FooterPart(reader));
							IsDefault = false;
							break;

						case "w:pgBorders":
							pageBorders = new PageBorders(reader);
							IsDefault = false;
							break;

						case "w:titlePg":
							titlePage = new TitlePageSetting(reader);
							IsDefault = false;
							break;

						case "w:textFlow":
							textFlow = new TextFlow(reader);
							IsDefault = false;
							break;

						case "w:pgNumType":
							pageNumberType = new PageNumbering(reader);
							IsDefault = false;
							break;

						case "w:footnotePr":
							footnoteProperties = new FootnoteProperties(reader);
							IsDefault = false;
							break;

						case "w:rtlGutter":
							rtlGutter = new OnOffProperty(reader);
							IsDefault = false;
							break;

						case "w:type":
							type = new ValueHolder(reader);
							IsDefault = false;
							break;

						// Unrecognized children are read past and leave IsDefault unchanged.
						default:
							break;
					}
				}
			}

			if (hasPageSize == false)
			{
				// These fixed width and height strings replace the defaults of the PageSize that
				// Reset built.
				pageSize.SetWidth("12230");
				pageSize.SetHeight("17300");
			}

			// Each pass keeps the first header of one type, so duplicates and other types are
			// dropped: [even, odd, odd, first] becomes [first, odd, even].
			if (headers.Count > 1)
			{
				ArrayList sortedHeaders = new ArrayList();

				for (int i = 0; i < headers.Count; i++)
				{
					if (((HeaderPart) headers[i]).GetType() == "first")
					{
						sortedHeaders.Add((HeaderPart) headers[i]);

						break;
					}
				}
				for (int i = 0; i < headers.Count; i++)
				{
					if (((HeaderPart) headers[i]).GetType() == "odd")
					{
						sortedHeaders.Add((HeaderPart) headers[i]);

						break;
					}
				}
				for (int i = 0; i < headers.Count; i++)
				{
					if (((HeaderPart) headers[i]).GetType() == "even")
					{
						sortedHeaders.Add((HeaderPart) headers[i]);

						break;
					}
				}

				headers.Clear();

				for (int i = 0; i < sortedHeaders.Count; i++)
				{
					headers.Add((HeaderPart) sortedHeaders[i]);
				}
			}

			// Footers get the same first, odd, even ordering and the same deduplication as
			// headers.
			if (footers.Count > 1)
			{
				ArrayList sortedFooters = new ArrayList();

				for (int i = 0; i < footers.Count; i++)
				{
					if (((FooterPart) footers[i]).GetType() == "first")
					{

						sortedFooters.Add((FooterPart) footers[i]);

						break;
					}
				}
				for (int i = 0; i < footers.Count; i++)
				{
					if (((FooterPart) footers[i]).GetType() == "odd")
					{

						sortedFooters.Add((FooterPart) footers[i]);

						break;
					}
				}
				for (int i = 0; i < footers.Count; i++)
				{
					if (((FooterPart) footers[i]).GetType() == "even")
					{

						sortedFooters.Add((FooterPart) footers[i]);

						break;
					}
				}

				footers.Clear();

				for (int i = 0; i < sortedFooters.Count; i++)
				{
					footers.Add((FooterPart) sortedFooters[i]);
				}
			}

			// This check runs after sorting, so [even, even] first shrinks to [even] and is then
			// cleared.
			if ((headers.Count == 1) && ((HeaderPart) headers[0]).GetType() == "even")
			{
				headers.Clear();
			}
			if ((footers.Count == 1) && ((FooterPart) footers[0]).GetType() == "even")
			{
				footers.Clear();
			}

			// The section's own headers replace the reader's stored notes, in the order built
			// above.
			if (headers.Count > 0)
			{
				reader.ClearNotes();

				for (int i = 0; i < headers.Count; i++)
				{
					reader.AddNote(headers[i] as HeaderPart);
				}
			}

			// Footers are stored in the same way, as the reader's comments.
			if (footers.Count > 0)
			{
				reader.ClearComments();

				for (int i = 0; i < footers.Count; i++)
				{
					reader.AddComment(footers[i] as FooterPart);
				}
			}

			// A section with no headers of its own, including one whose only header was a lone
			// even one, copies the headers stored by an earlier section and shares the reader's
			// items.
			if (headers == null || headers.Count == 0)
			{
				//header
				for (int i = 0; i < reader.GetNotes().Count; i++)
				{
					headers.Add(reader.GetNote(i));
				}
			}

			// Footers are inherited from the reader's stored comments in the same way.
			if (footers == null || footers.Count == 0)
			{
				//footer
				for (int i = 0; i < reader.GetComments().Count; i++)
				{
					footers.Add(reader.GetComment(i));
				}
			}
		}
		/// <summary>
		/// w:pgSz
		/// </summary>
		public PageSize GetPageSize()
		{
			return pageSize;
		}
		/// <summary>
		/// w:pgMar
		/// </summary>
		public PageMargins GetPageMargins()
		{
			return pageMargins;
		}
		/// <summary>
		/// w:cols
		/// </summary>
		public ColumnSettings GetColumns()
		{
			return columns;
		}
		/// <summary>
		/// w:pgBorders
		/// </summary>
		public PageBorders GetPageBorders()
		{
			return pageBorders;
		}
		/// <summary>
		/// w:hdr
		/// </summary>
		public ArrayList GetHeaders()
		{
			return headers;
		}
		/// <summary>
		/// w:ftr
		/// </summary>
		public ArrayList GetFooters()
		{
			return footers;
		}
		/// <summary>
		/// w:titlePg
		/// </summary>
		public TitlePageSetting GetTitlePage()
		{
			return titlePage;
		}
		/// <summary>
		/// w:textFlow
		/// </summary>
		public TextFlow GetTextFlow()
		{
			return textFlow;
		}
		/// <summary>
		/// w:pgNumType
		/// </summary>
		public PageNumbering GetPageNumberType()
		{
			return pageNumberType;
		}
		/// <summary>
		/// w:type
		/// </summary>
		public ValueHolder GetSectionType()
		{
			return type;
		}
		/// <summary>
		/// w:rtlGutter
		/// </summary>
		public OnOffProperty GetRtlGutter()
		{
			return rtlGutter;
		}
		/// <summary>
		/// w:footnotePr
		/// </summary>
		public FootnoteProperties GetFootnoteProperties()
		{
			return footnoteProperties;
		}
		/// <summary>
		/// Every part gets a fresh default object and both lists start empty, so a section read
		/// from an empty w:sectPr has default parts and IsDefault true.
		/// </summary>
		protected void Reset()
		{
			pageSize = new PageSize();
			pageMargins = new PageMargins();
			columns = new ColumnSettings();
			type = new ValueHolder();
			headers = new ArrayList();
			footers = new ArrayList();
			pageBorders = new PageBorders();
			titlePage = new TitlePageSetting();
			pageNumberType = new PageNumbering();
			rtlGutter = new OnOffProperty();
			footnoteProperties = new FootnoteProperties();
			textFlow = new TextFlow();

			IsDefault = true;
		}
	}
}
