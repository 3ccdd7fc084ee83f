namespace Dalronia.SVG
{
	/// <summary>
	///	calcMode enumerated attribute
	/// </summary>
	internal class CalcModeAttribute: Dalronia.Xml.XmlEnumAttribute
	{
		/// <summary>
		/// These integer codes are stored as the enum value; ToString maps them back to the
		/// attribute keywords.
		/// </summary>
		public const int Discrete=0;
		public const int Linear=1;
		public const int Paced=2;
		public const int Spline=3;
		/// <summary>
		/// initializes with default values.
		/// </summary>
		/// <param name="document">document</param>
		public CalcModeAttribute(Dalronia.Xml.ParseContext document):base(document){}
		/// <summary>
		/// intializes with given string
		/// </summary>
		/// <param name="document">document</param>
		/// <param name="value">value</param>
		public CalcModeAttribute(Dalronia.Xml.ParseContext document,string value):base(document,value){}
		/// <summary>
		/// Converts string to calcmode
		/// </summary>
		/// <param name="value">value as string</param>
		protected override void Parse(string value)
		{
			if(value==null)
			{
				SetDefaults();
				return;
			}
			// Matching is exact and case-sensitive.
			switch(value) 
			{
				case "discrete":
				{
					n28BF = Discrete;
					return;
				}
				case "linear":
				{
					n28BF = Linear;
					return;
				}
				case "paced":
				{
					n28BF = Paced;
					return;
				}
				case "spline":
				{
					n28BF = Spline;
					return;
				}
			}
			// Unknown keywords are reported, and the value stays as it was, without falling back
			// to the default.
			n274A.n1C1C("Unknown calcMode value",value);
		}
		/// <summary>
		/// sets default value
		/// </summary>
		protected override void SetDefaults()
		{
			// Linear is the default mode when the attribute is missing.
			n28BF = Linear;
		}
		/// <summary>
		/// value as string
		/// </summary>
		/// <returns>value as string</returns>
		public override string ToString()
		{
			string result="";
			result+="\n       calcMode: ";
			switch(Value) 
			{
				case 0 :
				{
					result += "discrete";
					break;
				}
				case Linear:
				{
					result += "linear";
					break;
				}
				case Paced:
				{
					result += "paced";
					break;
				}
				case Spline:
				{
					result += "spline";
					break;
				}
			}
			return result;
		}
	}
}
