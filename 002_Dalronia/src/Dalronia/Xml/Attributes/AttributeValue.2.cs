/*
 * Holds an attribute value as an integer type code plus its text, and compares values by both
 * fields.
 */
namespace Dalronia.Xml.Attributes
{
	using ValueWriter = Dalronia.TextBuilder;
	public class AttributeValue : Dalronia.Components.PropertyAttribute, System.IEquatable<Dalronia.Components.PropertyAttribute>, System.IEquatable<AttributeValue>
	{
		private readonly int type;
		private readonly string text;
		public AttributeValue(int type, string text)
		{
			this.type = type;
			this.text = text;
		}
		public int Type
		{
			get
			{
				return this.type;
			}
		}
		public void ToString(ValueWriter writer)
		{
			writer.Append(this.text);
		}
		/// <summary>
		/// Any other PropertyAttribute becomes null through the cast and so compares as not equal.
		/// </summary>
		public bool Equals(Dalronia.Components.PropertyAttribute other)
		{
			return this.Equals(other as AttributeValue);
		}
		public bool Equals(AttributeValue other)
		{
			if (object.ReferenceEquals(other, null))
			{
				return false;
			}
			if (this.text.Equals(other.text))
			{
				return this.type.Equals(other.type);
			}
			return false;
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as AttributeValue);
		}
		/// <summary>
		/// The hash uses only the type code, which keeps it consistent with Equals, because equal
		/// values always share a type; values of the same type all collide.
		/// </summary>
		public override int GetHashCode()
		{
			return this.type;
		}
		public override string ToString()
		{
			return this.text;
		}
	}
}
