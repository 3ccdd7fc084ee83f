/*
 * Keeps ten font and text presentation attributes as raw string attributes. There are no
 * properties, so these values are reached only through the internal fields.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class PresentationAttributes
	{
		#region member vars
		internal Dalronia.Xml.StringAttribute		fontFamily;
		internal Dalronia.Xml.StringAttribute		fontSize;
		internal Dalronia.Xml.StringAttribute		fontStyle;
		internal Dalronia.Xml.StringAttribute		fontWeight;
		internal Dalronia.Xml.StringAttribute		textAnchor;
		internal Dalronia.Xml.StringAttribute		textDecoration;
		
		internal Dalronia.Xml.StringAttribute		letterSpacing;
		internal Dalronia.Xml.StringAttribute		wordSpacing;
		internal Dalronia.Xml.StringAttribute		dominantBaseline;
		internal Dalronia.Xml.StringAttribute		direction;
		#endregion
	}
}
