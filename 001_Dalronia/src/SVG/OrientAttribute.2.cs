/*
 * Parses a marker orient value, which is either the keyword auto, the keyword auto-reverse, or an
 * angle handed to AngleAttribute.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class OrientAttribute : AngleAttribute
	{
		private bool isAutoReverse = false;
		private bool isAuto = false;

		public OrientAttribute(ParseContext context): base(context)
		{
		}

		public OrientAttribute(ParseContext context, string value): base(context, value)
		{
		}

		protected override	void Parse(string value)
		{
			// The keywords are matched exactly, auto first; any other string goes on to the angle
			// parser.
			isAuto = value.Equals("auto");
			if(isAuto)
			{
				return;
			}

			isAutoReverse = value.Equals("auto-reverse");
			if(isAutoReverse)
			{
				return;
			}
			base.Parse(value);
		}

		public bool AutoReverse
		{
			get {return isAutoReverse;}
		}

		public bool Auto
		{
			get {return isAuto;}
		}

		/// <summary>
		/// The default has no keyword set and an angle of 0 with unitKind 0.
		/// </summary>
		protected override void SetDefault()
		{
			isAuto = false;
			isAutoReverse = false;
			NumericValue = 0.0;
			unitKind = 0;
		}

		public override string ToString()
		{
			string s = "";
			s += "\n    rotate : ";
			// Auto is tested before AutoReverse, and only then is the base angle text used.
			if(Auto)
			{
				return s + "auto";
			}
			else
			{
				if(AutoReverse)
				{
					return s + "auto-reverse";
				}
			}

			return s + base.ToString();
		}
	}
}
