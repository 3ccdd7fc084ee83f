using System;
namespace Dalronia.MathML{
	/// <summary>
	/// length that may also have the value 'auto' or 'fit'
	/// </summary>
	internal class AutoFitLength : Length2
	{
		/// <summary>
		/// true if attribute has 'auto' value
		/// </summary>
		protected bool AutoSet;
		/// <summary>
		/// true if attribute has 'fit' value
		/// </summary>
		protected bool FitSet;

		#region constructors
		public AutoFitLength(MathMlParser parser) : base(parser)
		{
		}
		
		public AutoFitLength(MathMlParser parser, string value) : base(parser, value)
		{
			AutoSet = value.Equals("auto");
			if (AutoSet) return;
			FitSet = value.Equals("fit");
		}
		#endregion
		
		#region overriden Parse() method
		protected override void Parse(string value)
		{
			AutoSet = value.Equals("auto");
			if (AutoSet) return;
			FitSet = value.Equals("fit");
			if (FitSet) return;
			base.Parse(value);
		}
		
		public bool IsAuto
		{
			get{return AutoSet;}
		}
		
		public bool IsFit
		{
			get{return FitSet;}
		}
		#endregion
		
		/// <summary>
		/// sets the auto flag and clears the fit flag
		/// </summary>
		protected virtual void SetAuto()
		{
			AutoSet = true;
			FitSet = false;
		}
		
		/// <summary>
		/// Auto is checked before fit: an auto value returns defaultValue, a fit value returns
		/// fitValue, and anything else is converted with the three sizes.
		/// </summary>
		public double ToDouble(double relativeSize, double fontSize, double baseFontSize, double defaultValue, double fitValue)
		{
			if (AutoSet) return defaultValue;
			if (FitSet) return fitValue;
			return ToDouble(relativeSize, fontSize, baseFontSize);
		}
		
		/// <summary>
		/// This overload substitutes only auto; a fit value is passed on to the numeric conversion.
		/// </summary>
		public double ToDouble(double relativeSize, double fontSize, double baseFontSize, double defaultValue)
		{
			if (AutoSet) return defaultValue;
			return ToDouble(relativeSize, fontSize, baseFontSize);
		}
	}
}
