/*
 * Reads a break element's w:type, accepting page, column or text-wrapping, and writes an fo:block
 * that carries the break to the output. The reader's shared flags steer the output: isInFootnote
 * forces the block to be written, and paragraphCount decides whether a break attribute is emitted.
 * pageCount together with isInFootnote decides whether text-wrapping content is added. Every call
 * ends by setting isInHeader, whether or not a block was written.
 */
namespace Dalronia.WordML
{
	/// <summary>
	/// Summary description for break.
	/// </summary>
	internal class SectionBreak
	{
		private string type;

		private bool hasRunContext;

		/// <summary>
		/// Only the five-argument constructor sets this field. Reset clears it, and a footnote
		/// context overrides it to false.
		/// </summary>
		public bool SkipBlock;

		public SectionBreak()
		{
			Reset();
		}

		public SectionBreak(SectionBreak other)
		{
			Reset();

			if (other == null)
			{
				return;
			}
			type = other.GetType();
		}

		public SectionBreak(WordMlReader reader, FoWriter writer)
		{
			Reset();

			ReadSectionBreak(reader, writer, null);
		}

		public SectionBreak(WordMlReader reader, FoWriter writer, bool isInline, bool skipBlock, RunProperties runProperties)
		{
			Reset();

			// Marks a break that was read within a run. It is set before reading, so an unknown
			// w:type, which calls Reset, clears it and SkipBlock again.
			hasRunContext = true;

			SkipBlock = skipBlock;

			ReadSectionBreak(reader, writer, runProperties);
		}

		protected void ReadSectionBreak(WordMlReader reader, FoWriter writer, RunProperties runProperties)
		{
			if (reader.HasAttributes)
			{
				string value = null;

				value = reader.GetAttribute("w:type");

				if (value != null && value.Length != 0)
				{
					type = value;
				}
			}
			
			// A missing w:type keeps the text-wrapping default and gets no warning.
			if (type != "page" && type != "column" && type != "text-wrapping")
			{
				reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unknown attributes value is used ", "Dalronia.WordML", ElementLocation.Create(reader, type)));
				Reset();
			}

			reader.MoveToElement();

			if (reader.isInFootnote == true)
			{
				SkipBlock = false;
			}

			if (SkipBlock == false)
			{
				writer.WriteStartElement("fo:block");
				
				if (runProperties != null)
				{
					if (runProperties.GetFontSize() != null)
					{
						if (runProperties.GetFontSize().GetValue() != null)
						{
							writer.WriteAttributeString("font-size", runProperties.GetFontSize().GetValue());
						}
					}
				}

				if (type == "page")
				{
					writer.WriteAttributeString("clear", "both");
				}

				// When paragraphCount is zero, a page break becomes break-after="page" and a
				// column break becomes break-before="column". Text-wrapping gets no break
				// attribute.
				if (reader.paragraphCount == 0)
				{
					if (type != "text-wrapping" && type != "column")
					{
						writer.WriteAttributeString("break-after", type);
					}
					else if (type == "column")
					{
						writer.WriteAttributeString("break-before", type);
					}
					
					// For text-wrapping, the block gets white-space="pre" and a single space. This
					// branch also clears isInFootnote, so the check below can pass only when this
					// branch was skipped.
					if (reader.pageCount > 0 || reader.isInFootnote == false)
					{
						if (type != "column" && type != "page")
						{
							writer.WriteAttributeString("white-space", "pre");
							writer.WriteRaw(" ");
						}
						reader.isInFootnote = false;
					}
					
					if (reader.isInFootnote == true && reader.pageCount == 0 && hasRunContext == true)
					{
						reader.isInComment = true;
					}
				}
				else
				{
					if (reader.pageCount > 0 || reader.isInFootnote == false)
					{
						if (type != "column" && type != "page")
						{
							writer.WriteAttributeString("white-space", "pre");
							writer.WriteRaw(" ");
						}
						reader.isInFootnote = false;
					}
				}
				writer.WriteEndElement();
			}
			reader.isInHeader = true;
		}
		/// <summary>
		/// type
		/// </summary>
		public string GetType()
		{
			return type;
		}

		protected void Reset()
		{
			type = "text-wrapping";
			hasRunContext = false;
			SkipBlock = false;
		}
	}
}
