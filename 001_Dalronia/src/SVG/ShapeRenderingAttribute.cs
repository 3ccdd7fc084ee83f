/*
 * Maps the four shape-rendering keywords to integer codes, defaulting to auto, and gives a keyword
 * form for debug output.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class ShapeRenderingAttribute : XmlEnumAttribute
	{
		/// <summary>
		/// These codes must stay in step with the Parse and ToString switches.
		/// </summary>
		public const int Auto	= 0;
		public const int OptimizeSpeed	= 1;
		public const int CrispEdges	= 2;
		public const int GeometricPrecision	= 3;

		public ShapeRenderingAttribute(XmlLoader context) : base(context)
		{
		}

		public ShapeRenderingAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public ShapeRenderingAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			// Null restores auto. Other text must match a keyword exactly; otherwise a warning is
			// logged and the earlier code stays.
			if (value == null) 
			{
				InitDefaults();
				return;
			}

			switch (value) 
			{
				case "auto":
					this.enumValue = Auto;
					break;
				case "optimizeSpeed":
					this.enumValue = OptimizeSpeed;
					break;
				case "crispEdges":
					this.enumValue = CrispEdges;
					break;
				case "geometricPrecision":
					this.enumValue = GeometricPrecision;
					break;
				default:
					context.AddWarning("Unknown shape-rendering value", value);
					break;
			}
		}

		protected override void InitDefaults()
		{
			this.enumValue = Auto;
		}

		public override string ToString()
		{
			System.String result = "";

			// Starts with a newline and indentation; a code outside 0..3 yields only the label.
			result += "\n     shape-rendering  : ";
			switch(Value)
			{
				case Auto : result += "auto"; break;
				case OptimizeSpeed : result += "optimizeSpeed"; break;
				case CrispEdges : result += "crispEdges"; break;
				case GeometricPrecision : result += "geometricPrecision"; break;
			}

			return result;
		}
	}
}
