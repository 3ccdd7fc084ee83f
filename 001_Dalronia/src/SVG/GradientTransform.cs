namespace Dalronia.SVG
{
	using Dalronia.Xml;

	/// <summary>
	/// A transform, gradientTransform or patternTransform attribute: the listed functions folded
	/// into one matrix. An absent or empty value leaves the identity.
	/// </summary>
	internal class GradientTransform : XmlAttribute
	{
		public Dalronia.Drawing.AffineMatrix combined;

		public GradientTransform(XmlLoader context) : base(context)
		{
		}

		public GradientTransform(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0)
			{
				return;
			}

			combined = new Transform(value).combined;
		}

		protected override void InitDefaults()
		{
			combined = new Dalronia.Drawing.AffineMatrix();
		}
	}
}
