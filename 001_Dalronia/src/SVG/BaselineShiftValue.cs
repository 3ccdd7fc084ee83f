namespace Dalronia.SVG
{
	using Dalronia.Xml;

	/// <summary>
	/// baseline-shift: baseline, sub, super, a percentage or a length. An absent value is baseline.
	/// Text keeps the value as written, so a percentage can be taken of the font size later.
	/// </summary>
	internal class BaselineShiftValue : LengthAttribute
	{
		private bool isBaseline;
		private bool isSub;
		private bool isSuper;
		private string text;

		public BaselineShiftValue(XmlLoader context) : base(context)
		{
		}

		public BaselineShiftValue(XmlLoader context, string value) : base(context, value)
		{
		}

		public BaselineShiftValue(XmlLoader context, string value, string name) : base(context, value, name)
		{
		}

		protected override void Parse(string value)
		{
			text = value;
			isBaseline = false;
			isSub = false;
			isSuper = false;

			if (value == null || value.Length == 0 || value.Trim() == "baseline")
			{
				isBaseline = true;
				return;
			}

			switch (value.Trim())
			{
				case "sub":
					isSub = true;
					return;
				case "super":
					isSuper = true;
					return;
			}

			base.Parse(value);
		}

		protected override void InitDefaults()
		{
			base.InitDefaults();
			isBaseline = true;
			isSub = false;
			isSuper = false;
			text = null;
		}

		public bool IsBaseline
		{
			get { return isBaseline; }
		}

		public bool IsSub
		{
			get { return isSub; }
		}

		public bool IsSuper
		{
			get { return isSuper; }
		}

		/// <summary>
		/// True when the value as written ends with a percent sign.
		/// </summary>
		public bool HasPercentText
		{
			get { return text != null && text.Trim().EndsWith("%"); }
		}

		public string Text
		{
			get { return text; }
		}
	}
}
