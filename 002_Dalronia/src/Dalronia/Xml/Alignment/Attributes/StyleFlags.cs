namespace Dalronia.Xml.Styles
{
	/// <summary>
	/// The bit a size attribute ORs into IXmlNode.Depth when its value is stored (LengthAttribute,
	/// RelativeSizeAttribute). HtmlSchema gives AllowPercent to width, height and size, and None to
	/// the other lengths. AllowPercent is bit 0x1000, the bit the table cell layout tests before it
	/// sizes a box from its width and height attributes (TableCellBox.CreateMeasures), and that the
	/// CSS size readers set too (NoneOrAutoProperty, ResizeProperty).
	/// </summary>
	[System.Flags]
	public enum StyleFlags
	{
		None = 0,
		AllowPercent = 0x1000
	}
}
