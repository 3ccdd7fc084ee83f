/*
 * Number attribute for the stroke miter limit that defaults to 4 and throws for any parsed value
 * under 1.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class MiterLimitAttribute : NumberAttribute
	{

		public MiterLimitAttribute(XmlLoader context) : base(context)
		{
		}

		public MiterLimitAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public MiterLimitAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			base.Parse(value);

			// The base parser sets unparsable text to 0 and logs a warning, so such text also
			// throws here.
			if (this.NumericValue < 1)
				throw new XmlNodeException("The value of miterlimit is not a number greater than or equal to 1");
		}

		protected override void InitDefaults()
		{
			this.NumericValue = 4;
		}
	
		public override string ToString()
		{
			return this.NumericValue.ToString();
		}
	}
}
