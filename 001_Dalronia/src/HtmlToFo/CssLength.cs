using System;
using System.Globalization;
using Dalronia.Xml;

namespace Dalronia.HtmlToFo
{
	/// <summary>
	/// A CSS length value as the XHTML converter reads it: a number with a unit (the unit codes
	/// of Dalronia.Xml.LengthAttribute), auto, none, or one of the border-width keywords thin,
	/// medium and thick, whose size the renderer chooses.
	/// </summary>
	internal class CssLength : XmlAttribute
	{
		private static readonly string[] UnitNames = new string[] { "", "em", "ex", "px", "in", "cm", "mm", "pt", "pc", "%" };

		private double amount;
		private int unit;
		private bool isAuto;
		private bool isPercent;
		private bool isNone;
		private bool isDefault;
		private string keyword;

		public CssLength(XmlLoader loader) : base(loader) {}

		public XmlLoader Loader
		{
			get { return context; }
		}

		public double Amount
		{
			get { return amount; }
			set { amount = value; }
		}

		/// <summary>
		/// One of the LengthAttribute.Unit* codes.
		/// </summary>
		public int Unit
		{
			get { return unit; }
			set { unit = value; }
		}

		public bool IsAuto
		{
			get { return isAuto; }
			set { isAuto = value; }
		}

		public bool IsPercent
		{
			get { return isPercent; }
			set { isPercent = value; }
		}

		public bool IsDefault
		{
			get { return isDefault; }
			set { isDefault = value; }
		}

		public bool IsNone
		{
			get { return isNone; }
		}

		/// <summary>
		/// True when the length has no size of its own in absolute units: em, ex, a percentage or a
		/// width keyword.
		/// </summary>
		public bool IsRelative
		{
			get { return isPercent || keyword != null || unit == LengthAttribute.UnitEm || unit == LengthAttribute.UnitEx; }
		}

		protected override void InitDefaults()
		{
			amount = 0;
			unit = LengthAttribute.UnitNone;
			isAuto = isPercent = isNone = false;
			keyword = null;
			InitDefault();
		}

		protected virtual void InitDefault()
		{
			isDefault = true;
		}

		/// <summary>
		/// A null or empty value, or a number that does not parse, leaves the length as it was.
		/// </summary>
		protected override void Parse(string value)
		{
			if (value == null)
				return;
			string text = value.Trim().ToLower();
			if (text.Length == 0)
				return;
			if (text == "auto" || text == "none" || text == "thin" || text == "medium" || text == "thick")
			{
				isAuto = text == "auto";
				isNone = text == "none";
				keyword = (isAuto || isNone) ? null : text;
				isPercent = false;
				isDefault = false;
				return;
			}
			int code = LengthAttribute.UnitNone;
			string number = text;
			for (int i = UnitNames.Length - 1; i > 0; i--)
			{
				if (text.EndsWith(UnitNames[i]))
				{
					code = i;
					number = text.Substring(0, text.Length - UnitNames[i].Length).Trim();
					break;
				}
			}
			double parsed;
			if (!Double.TryParse(number.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
				return;
			amount = parsed;
			unit = code;
			isPercent = code == LengthAttribute.UnitPercent;
			isAuto = isNone = false;
			keyword = null;
			isDefault = false;
		}

		/// <summary>
		/// The length as CSS writes it, such as "2px" or "50%"; the keyword for a keyword.
		/// </summary>
		public string ToString(int format)
		{
			if (isAuto)
				return "auto";
			if (isNone)
				return "none";
			if (keyword != null)
				return keyword;
			return amount.ToString(CultureInfo.InvariantCulture) + UnitNames[unit];
		}

		public override string ToString()
		{
			return ToString(0);
		}
	}
}
