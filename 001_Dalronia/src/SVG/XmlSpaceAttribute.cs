/*
 * Parses xml:space into Default (0) or Preserve (1). Empty input falls back to the element's
 * presentation-attribute result under this attribute's name, and then to default.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class XmlSpaceAttribute : XmlEnumAttribute
	{
		public const int Default = 0;
		public const int Preserve = 1;

		public XmlSpaceAttribute(XmlLoader context): base(context)
		{
		}

		public XmlSpaceAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		public XmlSpaceAttribute(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				if(attributeName != null)
				{
					// The lookup runs only when a name was given, and it asks the element's
					// PresentationAttributeParser result for that same name.
					PresentationAttributeParser res = (context as SvgElement).GetResult();
					value = res.Get(attributeName);
				}
			}

			if(value == null || value.Length == 0)
			{
				InitDefaults();
				return;
			}

			switch(value)
			{
				case "default":
					enumValue = 0;
					return;

				case "preserve":
					enumValue = 1;
					return;
			}
			// An unknown value, including a different case such as "Preserve", adds a warning and
			// keeps the earlier value.
			context.AddWarning("Unknown xml-space value", value);
		}

		protected override	void InitDefaults()
		{
			enumValue = 0;
		}

		public override string ToString()
		{
			string s = "";

			s += "\n     xmlSpace: ";

			// Any other number prints only the label.
			switch((int)Value)
			{
				case 0:
					s += "default";
					break;
				case 1:
					s += "preserve";
					break;
			}

			return s;
		}
	} // XmlSpaceAttribute
}
