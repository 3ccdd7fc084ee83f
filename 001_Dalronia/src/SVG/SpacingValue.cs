namespace Dalronia.SVG
{
	using Dalronia.Xml;

	/// <summary>
	/// letter-spacing or word-spacing: normal or a length. Normal and an absent value keep the
	/// default of 0.
	/// </summary>
	internal class SpacingValue : LengthAttribute
	{
		public SpacingValue(XmlLoader context) : base(context)
		{
		}

		public SpacingValue(XmlLoader context, string value) : base(context, value)
		{
		}

		public SpacingValue(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			if (value == null || value.Length == 0 || value.Trim() == "normal")
			{
				return;
			}

			base.Parse(value);
		}
	}
}
