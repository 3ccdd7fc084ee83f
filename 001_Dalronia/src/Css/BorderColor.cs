namespace Dalronia.Css {
	using Dalronia.Xml;

	/// <summary>
	/// The colour of one border side (the XHTML converter's border-color, border-left ...), read
	/// like any CSS colour value.
	/// </summary>
	internal class BorderColor : XmlColorAttribute {
		public BorderColor(XmlLoader context, string value) : base(context, value) {
		}
	}
}
