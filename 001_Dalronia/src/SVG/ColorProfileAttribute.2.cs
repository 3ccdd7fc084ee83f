using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// Means that attribute or property can have one of 
	/// next values: auto | sRGB | IRI
	/// </summary>
	internal class ColorProfileAttribute : n1B7AAttribute
	{
		/// <summary>
		/// The value of the attribute was setted as auto or not.
		/// If value == true - then auto.
		/// if value == false - sRGB or IRI
		/// </summary>
		private bool isAuto;
		/// <summary>
		/// If the attribute is not auto, then firstly
		/// we check,  whether IRI = sRGB or not
		/// </summary>
		private bool isSRgb;
		
		public ColorProfileAttribute(ParseContext context) : base(context)
        {
		}
        
		public ColorProfileAttribute(ParseContext context, string text) : base(context, text)
        {
		}
		
		/// <summary>
		/// The text must not be null, because Equals is called on it first.
		/// </summary>
		protected override void Parse(string text)
        {
			SetDefaults();
			// "auto" and "sRGB" are compared before trimming, so padded forms fall through to the
			// IRI path.
			isAuto = text.Equals("auto");
			if (isAuto) return;
			
			isSRgb = text.Equals("sRGB");
			if (isSRgb) return;

			#region delete url()
			
			text = text.Trim();

			// For "url(x)", the prefix and the last character are removed. Quotes, parentheses and
			// commas become '"', and one surrounding quote pair is then stripped.
			if (text.Length > 4)
			{
				string str2 = text.Substring(0, 4);
				if (str2.Equals("url("))
				{

					text = text.Remove(0, 4);
					text = text.Remove(text.Length - 1, 1);
					text = text.Replace('\'', '"');
					text = text.Replace('(', '"');
					text = text.Replace(')', '"');
					text = text.Replace(',', '"');

					if (text[0].Equals('"'))
					{
						text = text.Remove(0, 1);
						text = text.Remove(text.Length - 1, 1);
					}
				}
			}
			#endregion

			// Anything else, with or without url(), is handed to the base parser.
			base.Parse(text);

		}//Parse

		public bool IsAuto
		{
			get
			{
				return isAuto;
			}
		}
		
		public bool IsSRgb
		{
			get
			{
				return isSRgb;
			}
		}
		
		protected override void SetDefaults()
		{
			// A parse that does not match "auto" sets isAuto back to false in the assignment that
			// follows.
			isAuto		=	true;
			isSRgb	=	false;
		}

		public override string ToString()
		{
			string str = "";
			str += "\n   color-profile : ";
			
			// These are checked in order, so auto wins over sRGB.
			if (IsAuto)  return str += "auto";
			if (isSRgb) return str += "sRGB";
			return str += base.ToString();

		}

	} //class ColorProfileAttribute
}
