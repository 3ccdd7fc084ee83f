using Dalronia.Xml;

namespace Dalronia.Css {
	internal class FontVariantAttribute : XmlEnumAttribute {
	    public const int Normal = 0;
	    public const int SmallCaps = 1;
        internal bool isDefault;

		public FontVariantAttribute(ParseContext context)
			: base (context) {
		}

		public FontVariantAttribute(ParseContext context, string value)
			: base (context, value) {
		}

		public FontVariantAttribute(ParseContext context, string value, string name)
			: base (context, value, name) {
		}

		/// <summary>
		/// Only normal and small-caps are kept; anything else is reported and treated as normal.
		/// </summary>
		protected override void Parse( string value ) {
			if ((value == null) || (value.Length == 0)) {
				n28BA();
				return;
			}
			switch (value) {
				case "normal":
					isDefault = false;
					n28BF = Normal;
					break;
				case "small-caps":
					isDefault = false;
					n28BF = SmallCaps;
					break;
				default:
					//take normal, we don't support other values yet.
					n28BF = Normal;
					n274A.n1C1C("Unknown font-variant value", value);
					break;
			}
		}

		public bool IsDefault {
			get {
				return isDefault;
			}
		}

		protected override void n28BA() {
			isDefault = true;
			n28BF = Normal;
		}

		/// <summary>
		/// Other codes produce only the label with no value.
		/// </summary>
		public override string ToString() {
			string str = "";
			str += "\n    fontVariant : ";
			switch (Value) {
				case Normal:
					str += "normal";
					break;
				case SmallCaps:
					str += "small-caps";
					break;
			}
			return str;
		}
	}
}
