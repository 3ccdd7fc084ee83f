using System;
namespace Dalronia.MathML{
	/// <summary>
	/// length attribute that may have the value 'auto'
	/// </summary>
	internal class AutoLength : Dalronia.Xml.LengthAttribute
	{
		/// <summary>
		/// true if attribute has 'auto' value
		/// </summary>
		/// <remarks>Do not use this field outside this class. It's protected.</remarks>
		protected bool AutoSet;

		#region constructors
		public AutoLength(MathMlParser parser) : base(parser)
		{
		}
		
		public AutoLength(MathMlParser parser, string value) : base(parser, value)
		{
			AutoSet = value.Equals("auto");
		}
		
		public AutoLength(MathMlParser parser, string value, bool flag) : base(parser, value)
		{
			AutoSet = value.Equals("auto");
		}
		#endregion
		
		#region overriden Parse() method
		protected override void Parse(string value)
		{
			AutoSet = value.Equals("auto");
			if (AutoSet) return;
			base.Parse (value);
		}
		
		public bool IsAuto
		{
			get{return AutoSet;}
		}
		#endregion
		
		/// <summary>
		/// overriden reset() method.</br>
		/// sets auto flag to true
		/// </summary>
		protected virtual void SetAuto()
		{
			AutoSet = true;
		}
		
		/// <summary>
		/// get double representation for this attribute.
		/// </summary>
		/// <param name="defaultValue">
		/// value returned when the attribute is 'auto'
		/// </param>
		/// <returns></returns>
		public double ToDouble(double relativeSize, double fontSize, double baseFontSize, double defaultValue)
		{
			if (AutoSet) return defaultValue;
			return base.ToDouble(relativeSize, fontSize, baseFontSize);
		}
	}
}
