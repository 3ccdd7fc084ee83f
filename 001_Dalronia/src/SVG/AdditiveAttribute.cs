/*
 * Parses several SVG attribute values from their text into typed fields on XmlAttribute and
 * XmlEnumAttribute subclasses. The enum-style classes match a fixed set of case-sensitive keywords
 * to int codes in Parse, which matches the public constants. They report an unrecognised keyword
 * through context.AddWarning instead of throwing. AngleAttribute reads a number with an optional
 * deg, grad or rad suffix. ValueListAttribute splits a ';'-separated list into one
 * XmlColorAttribute per item.
 */
using System;
using Dalronia.Xml;

namespace Dalronia.SVG{
	internal class AdditiveAttribute : XmlEnumAttribute{
		public AdditiveAttribute( XmlLoader context) : base(context) {}
		public AdditiveAttribute( XmlLoader context, string value) : base(context, value) {}

		public const int Replace = 0;
		public const int Sum = 1;

		protected override void Parse(string value){
			switch(value){
				case "replace": enumValue = 0; break;
				case "sum": enumValue = 1; break;
				// An unknown keyword only records a warning and leaves enumValue as it was;
				// nothing is thrown.
				default : context.AddWarning("Unknown additive value", value); break;
			}
		}

		protected override void InitDefaults(){
			enumValue = 0;
		}

		/// <summary>
		/// Produces a labelled line such as "\n      additive: sum"; a code other than 0 or 1
		/// yields the label alone.
		/// </summary>
		public override string ToString()
		{
			string str = "";
			str += "\n      additive: ";
			switch(Value)
			{
				case 0 : str += "replace"; break;
				case 1 : str += "sum"; break;
			}

			return str;
		}
	}

	internal class AngleAttribute : XmlAttribute{
		public AngleAttribute( XmlLoader context) : base(context) {}
		public AngleAttribute( XmlLoader context, string value) : base(context, value) {}

		public const int Deg = 0;
		public const int Grad = 1;
		public const int Rad = 2;

		protected int UnitKind;
		protected double NumericValue;

		/// <summary>
		/// Throws XmlNodeException for empty input, an unparsable number or an unknown unit, and
		/// wraps conversion errors as the inner exception.
		/// </summary>
		protected override void Parse(string value){
			if (value == null || value.Length == 0){
				throw new XmlNodeException("Bad string for parsing");
			}
			System.Globalization.NumberFormatInfo provider = System.Globalization.NumberFormatInfo.CurrentInfo;

			value = value.Replace(".", provider.NumberDecimalSeparator);
			value = value.Replace(",", provider.NumberDecimalSeparator);
			value = value.Trim();

			// A trailing digit means there is no unit suffix, so the number is stored as degrees;
			// for example "45" gives 45 with UnitKind Deg.
			if(value[value.Length-1] > '/' && value[value.Length-1] < ':')
			{	
				try
				{
					NumericValue = Convert.ToDouble(value);
				}
				catch (Exception e)
				{
					throw new XmlNodeException("Value parse error. See nested exception for details.", e);
				}
				UnitKind = 0;
				return;

			}
			
			// Any suffixed value needs at least four characters, such as "1deg"; a shorter one
			// like "5r" is rejected here.
			if (4 > value.Length)  
			{
				throw new XmlNodeException("Invalid string size for parsing");
			}

			
			string tmp = "";

			// The four-letter "grad" is tested before the three-letter units; "100grad" yields tmp
			// "100" and UnitKind Grad.
			if (value.Substring(value.Length-4).Equals("grad")) 
			{
				tmp = value.Substring(0, value.Length - 4);
				if (tmp.Length == 0)
				{
					throw new XmlNodeException("Invalid string size for parsing");
				}
				try
				{
					NumericValue = Convert.ToDouble(tmp);
				}
				catch (Exception e)
				{
					throw new XmlNodeException("Value parse error. See nested exception for details.", e);
				}
				UnitKind = Grad;
				return;
			}	
					
			// For "1.5rad", measure is "rad" and tmp is "1.5". The number is converted before the
			// unit is checked, so a bad number reports a parse error even when the unit is also
			// invalid.
			String measure = value.Substring(value.Length-3);
			tmp = value.Substring(0 , value.Length-3);
			try
			{
				NumericValue = Convert.ToDouble(tmp);
			}
			catch (Exception e)
			{
				throw new XmlNodeException("Value parse error. See nested exception for details.", e);
			}
			switch(measure)
			{
				case "deg":  UnitKind = Deg;   break;
				case "rad":  UnitKind = Rad;	  break;
				default: throw new XmlNodeException("Invalid measurement units.");
			}
		}

		protected override void InitDefaults(){
			NumericValue = 0;
			UnitKind = 0;
		}

		public int Units { get { return UnitKind; } }
		public double Value { get { return NumericValue; } }

		/// <summary>
		/// Joins the number, formatted in the current culture, with its unit, e.g. 100 and Grad
		/// give "100grad".
		/// </summary>
		public override string ToString()
		{
			string str = "";
			str += NumericValue;
			switch(UnitKind)
			{
				case 0 : str += "deg"; break;
				case 1 : str += "grad"; break;
				case 2 : str += "rad"; break;
			}

			return str;
		}
	}

	/// <summary>
	/// Splits a ';'-separated list into Dalronia.Xml.XmlColorAttribute items in input order.
	/// </summary>
	internal class ValueListAttribute : XmlAttribute{
		public ValueListAttribute( XmlLoader context) : base(context) {}
		public ValueListAttribute( XmlLoader context, string value) : base(context, value) {}

		private System.Collections.ArrayList items;

		protected override void Parse(string value){
			// Resets the list so that a repeated parse replaces the earlier items rather than
			// adding to them.
			InitDefaults();

			if (value == null || value.Length == 0){
				throw new XmlNodeException("Bad string for parsing");
			}

		    int position = 0;

			// Each pass trims the rest of the string, takes the text before the next ';' and
			// removes up to and including that ';'. "red; blue" gives "red", then "blue". A
			// trailing ';' ends the loop once the string becomes empty.
			while((position != -1) && (value.Length > 0)){
				value = value.Trim();
				position = value.IndexOf(";");

				if (position == -1){
					items.Add(new Dalronia.Xml.XmlColorAttribute(context, value));
				} else {
					// Only leading whitespace was trimmed, so "red ;blue" passes "red " with its
					// trailing space.
					items.Add(new Dalronia.Xml.XmlColorAttribute(context, value.Substring(0, position)));

					value = value.Remove(0, position+1);
				}
			}
		}

		protected override void InitDefaults(){
			items = new System.Collections.ArrayList();
		}

		public bool HasValues(){
			// The null check covers an items list that has not yet been created by InitDefaults.
			return ((items != null) && (0 != GetCount()));
		}

		public System.Collections.IEnumerator Enumerate(){
			return items.GetEnumerator();
		}

		public int GetCount() {
			return items.Count;
		}

		public Dalronia.Xml.XmlColorAttribute GetItem(int position) {
			return (Dalronia.Xml.XmlColorAttribute) items[position];
		}

		public override string ToString()
		{
			string str = "\n    values: ";
			if(HasValues())
			{
				for(int i = 0; i < GetCount(); i++)
					str += "\n\t" + GetItem(i).ToString();
				
			}
			return str;
		}

	}

	internal class TransformTypeAttribute : XmlEnumAttribute{
		public TransformTypeAttribute( XmlLoader context) : base(context) {}
		public TransformTypeAttribute( XmlLoader context, string value) : base(context, value) {}

		public const int Translate = 0;
		public const int Scale = 1;
		public const int Rotate = 2;
		public const int SkewX = 3;
		public const int SkewY = 4;

		protected override void Parse(string value){
			switch(value){
				case "translate":	enumValue = 0; break;
				case "scale":	enumValue = 1; break;
				case "rotate":	enumValue = 2; break;
				case "skewX":	enumValue = 3; break;
				case "skewY":	enumValue = 4; break;
				// Like the other keyword parsers, an unmatched name such as "skewx" (lower-case x)
				// is warned about and not stored.
				default :		context.AddWarning("Unknown 'type' value", value); break;
			}
		}

		protected override void InitDefaults(){
			enumValue = 0;
		}

		public override string ToString()
		{
			string str = "";
			str += "\n       calcMode: ";
			switch(Value)
			{
				case 0 : str += "translate"; break;
				case 1 : str += "scale"; break;
				case 2 : str += "rotate"; break;
				case 3 : str += "skewX"; break;
				case 4 : str += "skewY"; break;
			}

			return str;
		}
	}

	internal class AttributeTypeKindAttribute : XmlEnumAttribute{
		public AttributeTypeKindAttribute( XmlLoader context) : base(context) {}
		public AttributeTypeKindAttribute( XmlLoader context, string value) : base(context, value) {}

		public const int Css = 0;
		public const int Xml = 1;
		public const int Auto = 2;

		/// <summary>
		/// Matching is case-sensitive: "CSS" and "XML" must be upper-case and "auto" lower-case.
		/// </summary>
		protected override void Parse(string value){
			switch(value){
				case "CSS": enumValue = 0; break;
				case "XML": enumValue = 1; break;
				case "auto": enumValue = 2; break;
				default : context.AddWarning("Unknown attributeType value", value); break;
			}
		}

		protected override void InitDefaults(){
			// Unlike the other enum attributes here, the default is Auto (2) rather than 0.
			enumValue = 2;
		}

		public override string ToString()
		{
			string str = "";
			str += "\n       attributeType: ";
			switch(Value)
			{
				case 0 : str += "CSS"; break;
				case 1 : str += "XML"; break;
				case 2 : str += "auto"; break;
			}

			return str;
		}
	}
}
