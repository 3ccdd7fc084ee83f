/*
 * Holds an ordered list of XML values, with comma-joined text, element-by-element equality, an
 * order-independent XOR hash and a fixed Type of -7.
 */
using System;
using System.Collections;
using System.Text;
using Dalronia.XML.Shapes;

namespace Dalronia.XML
{
	internal class ValueList : IXmlValue
	{
		protected ArrayList Elements;

		public ValueList()
		{
			Elements = new ArrayList();
		}

		public ValueList(ICollection elements)
		{
			this.Elements = new ArrayList(elements);
		}

		public ArrayList Items
		{
			get { return Elements; }
		}

		public int Count
		{
			get { return Elements.Count; }
		}

		public void AddValue(IXmlValue value)
		{
			Elements.Add(value);
		}

		/// <summary>
		/// Null elements are skipped along with their separator; [a, null, b] gives "a,b".
		/// </summary>
		public override string ToString()
		{
			StringBuilder stringBuilder = new StringBuilder();

			int i = 0;
			for (; i < Elements.Count - 1; i++)
			{
				if (Elements[i] != null)
				{
					stringBuilder.Append(Elements[i].ToString());
					stringBuilder.Append(',');
				}
			}

			if (Elements.Count > 0 && Elements[i] != null)
				stringBuilder.Append(Elements[i].ToString());
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Lists are equal only if they have the same count and each pair in the same position is
		/// equal by object.Equals, so order matters.
		/// </summary>
		public override bool Equals(object obj)
		{
			ValueList other = obj as ValueList;
			if (other == null)
				return false;

			if (other.Elements.Count != Elements.Count)
				return false;

			for (int i = 0; i < Elements.Count; i++)
				if (!object.Equals(Elements[i], other.Elements[i]))
					return false;
			return true;
		}

		/// <summary>
		/// XOR ignores order, and equal lists hold equal elements, so this stays consistent with
		/// Equals; duplicates cancel, so [a, a] hashes to 0.
		/// </summary>
		public override int GetHashCode()
		{
			int hashCode = 0;

			foreach (IXmlValue value in Elements)
				hashCode ^= value.GetHashCode();

			return hashCode;
		}

		public int Type
		{
			get { return -7; }
		}
	}
}
