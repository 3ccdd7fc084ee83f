/*
 * Maps the linestyle attribute text to None, Solid or Dashed in xmlValue and marks whether the
 * result is a default. Empty text and unknown words both end as None with IsDefault true; only
 * unknown words also add a warning to the document.
 */
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class LineStyleAttribute :  XmlEnumAttribute
	{
		// attribute values
		public const int None = 0;
		public const int Solid = 1;
		public const int Dashed = 2;

		internal bool isDefault = false;

		/// <summary>
		/// Constructor
		/// </summary>
		public LineStyleAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public LineStyleAttribute(MathRoot context, string InitialValue) : base(context, InitialValue) {}
		public LineStyleAttribute(MathRoot context, string InitialValue, string DefaultValue) : base(context, InitialValue, DefaultValue){}

		/// <summary>
		/// Parses linestyle attribute initial value
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			if(DefaultValue == null || DefaultValue.Length == 0)
			{
				ResetToDefault();
				return;
			}

			// Cleared before the switch so that any recognised keyword counts as explicit, even
			// "none", whose stored value equals the default.
			isDefault = false;
			switch(DefaultValue)
			{
				case "none": 
					xmlValue = None;
					break;
				case  "solid":
					xmlValue = Solid;
					break;
				case  "dashed":
					xmlValue = Dashed;
					break;
				default:
					isDefault = true;
					xmlValue = None;
					// The warning records the offending text through ErrorLocation.Create, so the
					// document points at the value that fell back to None.
					context.Document.Warnings.Add(
						new Dalronia.Common.Warning("Unknown linestyle value", "Dalronia.Xml", 
						ErrorLocation.Create(context, DefaultValue)
						));
					break;
			}
		}

		public bool IsDefault
		{
			get{ return isDefault;}
		}

		/// <summary>
		/// Sets default value for the linestyle
		/// </summary>
		protected override void ResetToDefault()
		{
			isDefault = true;
			xmlValue = None;
		}
	}
}
