/*
 * Opacity value, clamped to 0..1, that combines the element's own text with the presentation
 * attribute of the same name; a percentage is divided by 100.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class OpacityAttribute : LengthAttribute
	{
		private bool isSpecified;

		public OpacityAttribute(XmlLoader context) : base(context)
		{
		}

		public OpacityAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		public OpacityAttribute(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			// The presentation value is parsed first and kept in enb. The own value then
			// overwrites NumericValue.
			PresentationAttributeParser parent = (context as SvgElement).GetResult();
			string first = parent.Get(this.attributeName); 

			double enb = 1;

			if (first == null || first.Length == 0)
				enb = 1;
			else
			{
				if (first.IndexOf('%') > -1)
				{
				// "50%" becomes "50 ", which parses to 50 and is scaled to 0.5.
				first = first.Replace('%',' ');
				base.Parse(first);
				this.NumericValue /= 100;
				}
				else
				base.Parse(first);
				if (this.NumericValue < 0)
					this.NumericValue = 0;
				if (this.NumericValue > 1)
					this.NumericValue = 1;
				enb = this.NumericValue;
				this.isSpecified = true;
			}
			bool flg = false;

			if (value == null || value.Length == 0)
			{
				this.NumericValue = 1;
				flg = true;
			}
			else
			{
				if (value.IndexOf('%') > -1)
				{
				value = value.Replace('%',' ');
				base.Parse(value);
				this.NumericValue /= 100;
				}
				else
					base.Parse(value);

				if (this.NumericValue < 0)
					this.NumericValue = 0;
				if (this.NumericValue > 1)
					this.NumericValue = 1;
				this.isSpecified = true;
			}
			// When the presentation value is not 1, the two values combine as presentation *
			// own. For example, 0.5 and 0.8 give 0.5 * 0.8 = 0.4.
			if (enb != 1)
				this.NumericValue = enb * this.NumericValue;
			// With no own text the result is the presentation value alone, or 1 when neither value
			// is given.
			if (flg)
				this.NumericValue = enb;
		}
		protected override void InitDefaults()
		{
			base.InitDefaults ();
			this.NumericValue = 1;
			this.Unit = 7;
		}

		/// <summary>
		/// True when the presentation attribute, the own text, or both supplied a value.
		/// </summary>
		public bool IsSpecified
		{
			get { return this.isSpecified; }
		}
	}
}
