/*
 * Angle that may instead be the keyword auto or auto-reverse. Each keyword sets its flag and skips
 * the angle parse; any other text goes to the base angle parser.
 */
namespace Dalronia.SVG
{
	using System;
	using Dalronia.Xml;

	internal class RotateAttribute : AngleAttribute
	{
		private bool isAutoReverse;
		private bool isAuto;

		public RotateAttribute(XmlLoader context) : base(context)
		{
		}

		public RotateAttribute(XmlLoader context, string value) : base(context, value)
		{
		}

		protected override void Parse(string value)
		{
			// Both keywords must match exactly and are case-sensitive; the text must be non-null.
			this.isAuto = value.Equals("auto");
			if (this.isAuto)
				return;

			this.isAutoReverse = value.Equals("auto-reverse");
			if (this.isAutoReverse)
				return;

			base.Parse(value);
		}

		public bool IsAutoReverse
		{ 
			get {return isAutoReverse;} 
		}

		public bool IsAuto
		{ 
			get {return isAuto;} 
		}

		/// <summary>
		/// After InitDefaults the value reads as a plain zero angle.
		/// </summary>
		protected override void InitDefaults()
		{
			this.isAuto = false;
			this.isAutoReverse  = false;
			this.NumericValue = 0;
			this.UnitKind = 0;
		}

		public override string ToString()
		{
			System.String result = "";

			result += "\n    rotate : ";
			if (this.IsAuto   )
				return result + "auto";
			if (this.IsAutoReverse)
				return result + "auto-reverse";
			return result + base.ToString();
		}
	}
}
