/*
 * Non-negative coordinate. Without its own text it marks itself not enabled and takes the
 * presentation attribute of the same name, or "1".
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class SizeAttribute : CoordinateAttribute
	{
		public SizeAttribute(XmlLoader context) : base(context)
		{
		}

		public SizeAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public SizeAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null)
			{
				this.enabled = false;
				PresentationAttributeParser parser = (context as SvgElement).GetResult();
				value = parser.Get(this.attributeName);
				if (value == null || value.Length == 0)
					value = "1";
			}

			base.Parse(value);

			// A negative result, such as from "-2", throws instead of warning.
			if (this.NumericValue < 0)
				throw new XmlNodeException("A negative ANoneNegativeLength value");
		}
	}
}
