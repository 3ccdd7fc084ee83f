/*
 * Parses the first line of an ASCII Type1 font into a fixed prefix, the font name and a suffix, so
 * that RenameFont can rewrite only the name. For example, "%!FontType1-1.0: Foo 001" splits into
 * "%!FontType1-1.0: ", "Foo" and " 001".
 */
using System;
using System.Collections.Generic;

namespace Dalronia.Fonts
{
	class Type1FontHeader
	{
		private Boolean		isValid;
		private String		prefix;
		private String		suffix;

		private List<String> lines;
		private String		fontName = "";

		/// <summary>
		/// Create a new Type1Font object with the specified index and data array.
		/// </summary>
		/// <param name="data">
		/// A class containing ASCII encoded Type1 Font data.
		/// </param>
        public Type1FontHeader(List<String> data)
		{
			this.lines = data;

			if (this.lines.Count == 0)
				return;

			String line = this.lines[0];

			if (line.StartsWith("%!FontType1") || line.StartsWith("%!PS-AdobeFont"))
			{
				try
				{
					this.isValid = true;

					line		= line.Trim();
					Int32 start	= line.IndexOf(':') + 1;
					Int32 end	= line.Length - 1;
                    while (line[end] != ' ') end--;

					this.prefix = line.Substring(0, start) + ' ';
					this.suffix = line.Substring(end, line.Length - end);
					this.fontName = line.Substring(start, end - start);
						this.fontName = this.fontName.Trim();
				}
				catch
				{
					this.isValid	= false;
					this.fontName	= "";
				}
			}
		}

		public List<String> Lines => this.lines;

		public String FontName => this.fontName;

		public void RenameFont(String namePrefix)
		{
			if (this.lines.Count == 0)
				return;

			if (this.isValid) {
				this.fontName = namePrefix + this.fontName;
				// The name keeps its new prefix, so calling RenameFont twice stacks both prefixes.
				this.lines[0] = this.prefix + this.fontName + this.suffix;
			}
		}
	}
}
