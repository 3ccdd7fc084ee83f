using Dalronia.Formatting.Contents;
using Dalronia.Drawing.Colors;

namespace Dalronia.Formatting
{
	/// <summary>
	/// Color, width and style of one table border, kept on a content element by TableBorderFactory.
	/// </summary>
	internal class TableBorderInfo
	{
		public ColorValue color;

		public double width;

		public BorderStyle style;

		public TableBorderInfo (ColorValue color, double width, BorderStyle style)
		{
			this.color = color;
			this.width = width;
			this.style = style;
		}

		/// <summary>The width and style under the names the table layout (LayoutBox.Paragraphs) reads them by.</summary>
		public double Width
		{
			get { return width; }
		}

		public BorderStyle Style
		{
			get { return style; }
		}
	}
}
