namespace Dalronia.Fonts
{
	using System;
	using System.IO;

	/// <summary>
	/// F2Dot14 numbers (a signed 16-bit value over 16384), the scales of a composite glyph's
	/// components in the 'glyf' table: 0x4000 is 1.0, 0xC000 is -1.0.
	/// </summary>
	internal sealed class FixedPoint
	{
		private FixedPoint() { }

		public static double Read(Stream input)
		{
			return StreamReader.ReadInt16(input) / 16384.0;
		}

		public static void Write(Stream output, double value)
		{
			StreamWriter.WriteInt16(output, (int) Math.Round(value * 16384.0));
		}
	}
}
