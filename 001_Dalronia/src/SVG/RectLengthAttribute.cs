/*
 * Length that warns when negative; SetValue snaps it to the full parent size.
 */
namespace Dalronia.SVG
{
	using Dalronia.Xml;

	internal class RectLengthAttribute : LengthAttribute
	{
		public RectLengthAttribute(XmlLoader context) : base(context)
		{
		}

		public RectLengthAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			base.Parse(value);

			if (this.NumericValue < 0)
				context.AddWarning("A negative ARectLength value", value);
		}

		public void SetValue(string value , double parentSize)
		{
			base.Parse(value);


			// With parentSize 100, a value of 60 points exceeds 50 and becomes 100. SetValue skips
			// the negative warning.
			if (this.ToPoints() > parentSize/2)
				this.NumericValue = parentSize;
		}
	}
}
