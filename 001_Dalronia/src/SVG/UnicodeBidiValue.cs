/*
 * Parses a unicode-bidi keyword into one of three integer codes. Null gives Normal, and an unknown
 * keyword adds a warning while enumValue keeps its previous value.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// The unicode-bidi property: normal, embed or bidi-override. An absent value is normal.
	/// </summary>
	internal class UnicodeBidiValue : XmlEnumAttribute
	{
		public const int Normal = 0;
		public const int Embed = 1;
		public const int BidiOverride = 2;

		public UnicodeBidiValue(XmlLoader context): base(context)
		{
		}

		public UnicodeBidiValue(XmlLoader context, string value): base(context, value)
		{
		}

		public UnicodeBidiValue(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}

			// Matching is exact, so a different case or surrounding spaces make a keyword unknown.
			switch(value)
			{
				case "normal":
					enumValue = Normal;
					return;
				case "embed":
					enumValue = Embed;
					return;
				case "bidi-override":
					enumValue = BidiOverride;
					return;
			}

			context.AddWarning("Unknown unicode-bidi value", value);
		}

		protected override	void InitDefaults()
		{
			enumValue = Normal;
		}
	}
}
