using System;
using System.Collections;
using System.Text;

namespace Dalronia.Cryptography
{
	/// <summary>
	/// Object identifiers between their dotted text ("1.2.840.113549.1.7.2") and their ASN.1
	/// encoding (tag 6): the first two arcs share one value (40 * first + second), and every value
	/// is written in base 128, high group first, with the top bit set on all but the last byte.
	/// </summary>
	internal sealed class Asn1Strings
	{
		private Asn1Strings() { }

		/// <summary>
		/// The dotted text of an encoded object identifier.
		/// </summary>
		public static string DecodeObjectIdentifier(Asn1Element element)
		{
			byte[] data = element.Value;
			StringBuilder text = new StringBuilder();
			long value = 0;
			bool first = true;
			for (int i = 0; i < data.Length; i++)
			{
				value = (value << 7) | (long)(data[i] & 0x7F);
				if ((data[i] & 0x80) != 0) continue;
				if (first)
				{
					long arc = Math.Min(value / 40, 2);
					text.Append(arc).Append('.').Append(value - 40 * arc);
					first = false;
				}
				else
				{
					text.Append('.').Append(value);
				}
				value = 0;
			}
			return text.ToString();
		}

		/// <summary>
		/// The ASN.1 element (tag 6) of an object identifier given as dotted text.
		/// </summary>
		public static Asn1Element EncodeObjectIdentifier(string oid)
		{
			string[] parts = oid.Split('.');
			if (parts.Length < 2) throw new ArgumentException("Invalid object identifier: " + oid);
			ArrayList bytes = new ArrayList();
			WriteArc(bytes, long.Parse(parts[0]) * 40 + long.Parse(parts[1]));
			for (int i = 2; i < parts.Length; i++)
				WriteArc(bytes, long.Parse(parts[i]));
			return new Asn1Element(6, (byte[])bytes.ToArray(typeof(byte)));
		}

		private static void WriteArc(ArrayList bytes, long value)
		{
			int start = bytes.Count;
			bytes.Add((byte)(value & 0x7F));
			for (value >>= 7; value > 0; value >>= 7)
				bytes.Insert(start, (byte)((value & 0x7F) | 0x80));
		}
	}
}
