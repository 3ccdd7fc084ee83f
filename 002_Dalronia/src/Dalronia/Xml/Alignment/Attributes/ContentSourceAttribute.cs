/*
 * Attribute value that pairs a page context with a source string and an embedded flag, and
 * compares equal only to another value holding the very same page context.
 */
using Dalronia.Publisher.Paging;

namespace Dalronia.Xml.Alignment.Attributes
{
	using IAttributeValue = Dalronia.Xml.IAttribute;
	internal class ContentSourceAttribute : IAttributeValue, System.IEquatable<IAttributeValue>
	{
		private readonly PageContext image;
		private readonly bool isEmbedded;
		private readonly string source;

		public ContentSourceAttribute(PageContext image, string source, bool isEmbedded)
		{
			this.image = image;
			this.isEmbedded = isEmbedded;
			this.source = source;
		}

		public PageContext Image
		{
			get
			{
				return image;
			}
		}

		public bool IsEmbedded
		{
			get
			{
				return isEmbedded;
			}
		}

		/// <summary>
		/// Equality rests only on reference identity of the page context. Two values with the same
		/// source but different contexts are unequal, and any object that is not a
		/// ContentSourceAttribute gives false.
		/// </summary>
		public bool Equals(IAttributeValue other)
		{
			ContentSourceAttribute attribute = other as ContentSourceAttribute;
			if (attribute == null)
			{
				return false;
			}
			if (System.Object.ReferenceEquals(attribute.image, image))
			{
				return true;
			}
			return false;
		}

		public System.Int32 Type
		{
			get
			{
				return -7;
			}
		}

		/// <summary>
		/// Writes fixed text; only the parameterless ToString includes the source.
		/// </summary>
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
