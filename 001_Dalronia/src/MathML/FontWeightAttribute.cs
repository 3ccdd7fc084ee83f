/*
 * Stores a font weight as a number on the 100 to 900 scale in its own weight field, taken from an
 * integer, from a property value's Type code, or from attribute text. Only "normal" (400) and
 * "bold" (700) are parsed. Empty text resets to 400 with IsDefault set, and anything else becomes
 * 400 with a warning.
 */
using System;
using Dalronia.Drawing;
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class FontWeightAttribute : IntegerAttribute
	{
		internal bool isDefault = false;
		/// <summary>
		/// The weight that Value returns; the inherited intValue is not assigned anywhere in this
		/// class.
		/// </summary>
		protected int weight;

		// Constructors
		public FontWeightAttribute(MathRoot context) : base(context) {}
		public FontWeightAttribute(MathRoot context, string DefaultValue) : base(context, DefaultValue) {}
		public FontWeightAttribute(ParseContext context, string DefaultValue, string name) : base(context, DefaultValue, name) {}
		public FontWeightAttribute(MathRoot context, string DefaultValue, bool ignoreDefault) : base(context, DefaultValue, ignoreDefault) {}

		public FontWeightAttribute(MathRoot context, int InitialValue) : base(context) 
		{
			weight = InitialValue;
		}
		public FontWeightAttribute(MathRoot context, PropertyValueAttribute InitialValue) : base(context) 
		{
			if(InitialValue == null)
			{
				weight = 400;
				return;
			}

			// Type codes come from FontStyleAttribute: Bold gives 700, Bolder 900 and Lighter 100,
			// while NormalKeyword or any other code gives 400.
			switch(InitialValue.Type)
			{
				case FontStyleAttribute.NormalKeyword:
					weight = 400;
					break;
				case FontStyleAttribute.Bold:
					weight = 700;
					break;
				case FontStyleAttribute.Bolder:
					weight = 900;
					break;
				case FontStyleAttribute.Lighter:
					weight = 100;
					break;
				default:
					weight = 400;
					break;
			}
		}

		protected override void Parse(string DefaultValue)
		{
			if(DefaultValue == null || DefaultValue.Length == 0)
			{
				ResetToDefault();
				return;
			}

			switch(DefaultValue)
			{
				case "normal": 
					isDefault = false;
					weight = 400;
					break;
				case  "bold":
					isDefault = false;
					weight = 700;
					break;
				// isDefault keeps its previous value on this path, and the warning records the
				// offending text.
				default:
					weight = 400;
					context.Document.Warnings.Add(
						new Dalronia.Common.Warning("Unknown fontweight value", "Dalronia.Xml", 
						ErrorLocation.Create(context, DefaultValue)
						));
					break;
			}
		}

		public bool IsDefault
		{
			get{ return isDefault;}
		}

		protected override void ResetToDefault()
		{
			isDefault = true;
			weight = 400;
		}

		
		/// <summary>
		/// Returns current value of the attribute
		/// </summary>
		public int Value
		{
			get
			{ 
				return weight;
			}
			set{weight = value;}
		}
	}
}
