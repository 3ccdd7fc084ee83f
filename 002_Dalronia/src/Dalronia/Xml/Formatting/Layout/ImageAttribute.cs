using Dalronia.Publisher.Layout;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	/// <summary>
	/// The source of an XHTML image element as TableFormatter stores it on the node: the first
	/// block of the loaded resource, the raw location, and whether a real image stands behind it
	/// (false for the "#alt" text fallback). Two values are equal only when they share the same
	/// block instance; the source text is not compared.
	/// </summary>
	internal class ImageAttribute : IAttributeValue, System.IEquatable<IAttributeValue>
	{
		private readonly PropertyBinding image;
		private readonly bool isImage;
		private readonly string source;

		public ImageAttribute(PropertyBinding image, string source, bool isImage)
		{
			this.image = image;
			this.isImage = isImage;
			this.source = source;
		}

		public PropertyBinding Image
		{
			get { return image; }
		}

		public bool IsImage
		{
			get { return isImage; }
		}

		public bool Equals(IAttributeValue other)
		{
			ImageAttribute attribute = other as ImageAttribute;
			return attribute != null && System.Object.ReferenceEquals(attribute.image, image);
		}

		public System.Int32 Type
		{
			// Negative, outside the positive keyword codes of the parsers.
			get { return -7; }
		}

		public void ToString(TextBuilder builder)
		{
			builder.Append("string content");
		}

		public override string ToString()
		{
			return string.Format("SOURCE: {0}", source);
		}
	}
}
