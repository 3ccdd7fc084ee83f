/*
 * Maps the writing-mode text of a text element to one of six integer codes, and an absent value
 * resets it to lr-tb through InitDefaults.
 */
using Dalronia.Xml;

namespace Dalronia.SVG
{
	/// <summary>
	/// The writing-mode property of a text element: lr-tb, rl-tb, tb-rl, lr, rl or tb. An absent
	/// value is lr-tb.
	/// </summary>
	internal class WritingModeAttribute : XmlEnumAttribute
	{
		public const int LrTb = 0;
		public const int RlTb = 1;
		public const int TbRl = 2;
		public const int Lr = 3;
		public const int Rl = 4;
		public const int Tb = 5;

		public WritingModeAttribute(XmlLoader context): base(context)
		{
		}

		public WritingModeAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			if(value == null)
			{
				InitDefaults();
				return;
			}

			// Matching is exact and case-sensitive, so "LR-TB" or " lr-tb" with a space matches no
			// case.
			switch(value)
			{
				case "lr-tb":
					enumValue = LrTb;
					return;
				case "rl-tb":
					enumValue = RlTb;
					return;
				case "tb-rl":
					enumValue = TbRl;
					return;
				case "lr":
					enumValue = Lr;
					return;
				case "rl":
					enumValue = Rl;
					return;
				case "tb":
					enumValue = Tb;
					return;
			}

			// An unrecognised value only records a warning, and enumValue keeps whatever it held
			// before rather than being reset to lr-tb.
			context.AddWarning("Unknown writing-mode value", value);
		}

		protected override	void InitDefaults()
		{
			enumValue = LrTb;
		}
	}
}
