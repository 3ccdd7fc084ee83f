/*
 * Writes a header part as a WordprocessingML w:hdr document by stepping through a character range.
 * At each position it sends the position to n7054 or n7034, chosen by the Enabled flag of that
 * position's FormFieldOptions, and each of these returns the next position.
 */
using System;

using Dalronia.Office.Records;
using App.Packaging.Parts;

namespace App.Documents
{
	public class HeaderPartWriter : PartWriterBase
	{
		public HeaderPartWriter(WriterContext context, n6507 part, CharacterRange range) : base(context, part)
		{
			this.range = range;
		}

		public override void WriteTo(FileContext fileContext)
		{
			n6FF2 = fileContext;
			Writer.WriteStartDocument();
			Writer.WriteStartElement("w", "hdr", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
			n7049 = n6FF2.n6FE5[0].n6A5A[0];
			int i = range.Start;
			// Start 10 and Length 5 give an end of 14, so positions 10 to 13 are read and the
			// range's last position is not.
			int end = range.Start + range.Length - 1;
			while (i < end)
			{
				int index = n6FF2.n6C98.n6C9A[i];
				PartProperties properties = n7057(index);
				FormFieldOptions options = new FormFieldOptions(properties);
				if (options.Enabled)
				{
					i = n7054(i, options.Flags);
				}
				else
				{
					i = n7034(i);
				}
			}
			Writer.WriteEndElement();
			Writer.WriteEndDocument();
			Writer.Flush();
		}

		private CharacterRange range;
	}
}
