/*
 * Lists the line stacking strategies. None is 0, so it is the default value.
 */
using Dalronia.Xml;
using Dalronia.Xml.Attributes;
using Dalronia.Xml.Layout.Formatting;
using Dalronia.Xml.PageLayout.Elements;


namespace Dalronia.Xml.Layout.Formatting
{
	internal enum LineStackingStrategy
	{
		None,
		MaxHeight,
		LineHeight,
		FontHeight
	}
}
