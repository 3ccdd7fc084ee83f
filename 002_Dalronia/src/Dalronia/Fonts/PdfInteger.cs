using System;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Represents a numeric object with integer value.
	/// </summary>
	internal sealed class PdfInteger : INumericObject, IFontObject
	{
		private Int64								number;

		public IFontObject Clone()
		{
			return new PdfInteger(this.number);
		}

		public PdfObjectType Type => PdfObjectType.Integer;

		public PdfInteger(Int64 value)
		{
			this.number				= value;
		}

		/// <summary>
		/// Gets numeric value of the object.
		/// </summary>
		public Double RealValue => this.number;

		/// <summary>
		/// Gets integer value of the object.
		/// </summary>
		public Int32 IntValue => (Int32) this.number;

		public Int64 LongValue => this.number;

		public Int64 Value
		{
			get	{ return this.number; }
			set	{ this.number	= value; }
		}

		public override string ToString()
		{
			return this.number.ToString();
		}
	}

	/// <summary>
	/// Represents a numeric object with floating-point value.
	/// </summary>
	internal sealed class PdfReal : INumericObject, IFontObject
	{
		private Double								number;

		public PdfObjectType Type => PdfObjectType.Real;

		public IFontObject Clone()
		{
			return new PdfReal(this.number);
		}

		public PdfReal(Double value)
		{
			this.number				= value;
		}

		public Double Value
		{
			get	{ return this.number; }
			set	{ this.number	= value; }
		}

		public Double RealValue => this.number;

		public Int32 IntValue
		{
			get {
				// Values beyond the Int32 range throw; values in range are truncated toward zero,
				// so -2.7 gives -2.
				if (Math.Abs(this.number) > int.MaxValue)
					throw new OverflowException("Value is outside integer range");
				return (Int32) this.number;
			}
		}

		/// <summary>
		/// Unchecked cast with no range check, unlike IntValue.
		/// </summary>
		public Int64 LongValue => (Int64) this.number;

		public override string ToString()
		{
			return this.number.ToString();
		}
	}
}
