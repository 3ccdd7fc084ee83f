using System;

namespace Dalronia.Fonts
{
	/// <summary>
	/// Parts of a CFF font that a member of a CFF reader is read from.
	/// </summary>
	internal enum FontEncodingTable
	{
		Header,
		FontNames,
		TopDict,
		Strings,
		GlobalSubrs,
		Encoding,
		Charset,
		CharStrings,
		PrivateDict,
		LocalSubrs,
		FdArray,
		FdSelect
	}

	/// <summary>
	/// Groups of font fields that a FontMetadata attribute names.
	/// </summary>
	internal enum FontEncodingKind
	{
		Family
	}

	/// <summary>
	/// Marks a member of a font table: the table version the member first stands in (1.0 when no
	/// version is given), or the CFF part it is read from.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	internal sealed class SinceVersionAttribute : Attribute
	{
		private readonly double version;
		private readonly FontEncodingTable table;

		public SinceVersionAttribute()
			: this(1.0)
		{
		}

		public SinceVersionAttribute(double version)
		{
			this.version = version;
		}

		public SinceVersionAttribute(FontEncodingTable table)
			: this(1.0)
		{
			this.table = table;
		}

		public double Version
		{
			get { return version; }
		}

		public FontEncodingTable Table
		{
			get { return table; }
		}
	}
}
