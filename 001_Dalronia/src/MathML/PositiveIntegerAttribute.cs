/*
 * An integer attribute kept at 1 or above when it is parsed or reset, with Decrement to count it
 * down.
 */
using Dalronia.Xml;

namespace Dalronia.MathML
{
	internal class PositiveIntegerAttribute : IntegerAttribute
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public PositiveIntegerAttribute(MathRoot context) : base(context) {}

		/// <summary>
		/// Constructor
		/// </summary>
		public PositiveIntegerAttribute(MathRoot context, string DefaultValue) : base(context, DefaultValue) {}
		public PositiveIntegerAttribute(MathRoot context, string DefaultValue, bool ignoreDefault) : base(context, DefaultValue, ignoreDefault) {}

		/// <summary>
		/// Parses attribute initial value
		/// </summary>
		protected override void Parse(string DefaultValue)
		{
			base.Parse(DefaultValue);
			// Example: "0" or "-3" becomes 1, and after a failed parse the previous value is
			// clamped the same way.
			if(intValue < 1)	intValue = 1;
		}

		/// <summary>
		/// Sets default value for the attribute
		/// </summary>
		protected override void ResetToDefault()
		{
			intValue = 1;
		}

		public void Decrement()
		{
			// No lower bound is applied here, so the value can reach 0 or below.
			intValue--;
		}

		public override string ToString()
		{
			return intValue.ToString();
		}
	}
}
