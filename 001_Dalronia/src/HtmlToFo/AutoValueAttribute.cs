using System;
using Dalronia.Xml;

namespace Dalronia.HtmlToFo {
	using LengthAttribute = Dalronia.Xml.LengthAttribute;
	class AutoValueAttribute : LengthAttribute {
		protected bool isAuto;
		private bool locked;
		public bool isDefault;

		public AutoValueAttribute(XmlLoader context): base(context) {

		}

		public AutoValueAttribute(XmlLoader context, string value) : base(context, value) {

			// Runs after the base constructor; a null value marks the attribute as default,
			// otherwise auto is recomputed by an exact, case-sensitive match.
			if (value==null)
				isDefault=true;
			else
				isAuto=value.Equals("auto");

			if (isAuto) {
			}
		}

		public AutoValueAttribute(XmlLoader context, string value, bool set) : base(context, value) {
			// Only this overload sets locked; Parse clears it.
			locked=true;
			isDefault=false;
			isAuto=value.Equals("auto");

			if (isAuto) {
			}
		}


		protected override void Parse(string value) {
			locked=false;
			isDefault=false;

			// A null value is not auto and still reaches base.Parse; "auto" returns early, leaving
			// the numeric value untouched.
			isAuto=value!=null && value.Equals("auto");

			if (isAuto) {
				return;
			}

			base.Parse(value);
		}


		public bool IsAuto {
			get { return isAuto; }
		}

		public bool IsLocked {
			get { return locked; }
		}

		public bool IsDefault {
			get { return isDefault; }
			set { isDefault=value; }
		}
		#region implemented abstract members of XmlAttribute

		protected override void InitDefaults()
		{
			isAuto=true;
			locked=false;
			isDefault=true;
		}

		#endregion

		public double ToDouble( double baseValue, double arg1, double arg2, double autoValue ) {
			if (isAuto)
				return autoValue;

			return ToDouble(baseValue, arg1, arg2);
		}



		public void CopyFrom( LengthAttribute val ) {
			NumericValue=val.Value;
			Unit=val.UnitType;
			isAuto=false;
		}

		public override string ToString() {
			if (IsAuto)
				return "auto";

			return base.ToString();
		}
	}
}
