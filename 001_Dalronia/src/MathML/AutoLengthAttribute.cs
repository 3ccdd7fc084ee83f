using System;
using System.Xml;
using System.Xml.Serialization;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class AutoLengthAttribute : Dalronia.Xml.n28B3Attribute
	{
		public AutoLengthAttribute(MathRoot context) : base(context)
		{
		}

		public AutoLengthAttribute(MathRoot context, String text) : base(context, text)
		{
			AutoFlag = text.Equals("auto");
		}

		public AutoLengthAttribute(MathRoot context, String text, bool strict) : base(context, text)
		{
			AutoFlag = text.Equals("auto");
		}

		protected override void Parse(String text)
		{
			// Only the exact lowercase text counts; ' auto' or 'AUTO' goes to the base parser.
			AutoFlag = text.Equals("auto");
			if (AutoFlag)
			{
				return;
			}
			base.Parse(text);
		}

		public bool IsAuto
		{
			get
			{
				return AutoFlag;
			}
		}
			
		/// <summary>
		/// Resetting treats the attribute as auto.
		/// </summary>
		protected override void Reset()
		{
			AutoFlag = true;
		}

		public double ToDouble(double reference, double fontSize, double dpi, double autoValue)
		{
			if (AutoFlag)
			{
				return autoValue;
			}
			return ToDouble(reference, fontSize, dpi);
		}

		protected bool AutoFlag;
	}
}
