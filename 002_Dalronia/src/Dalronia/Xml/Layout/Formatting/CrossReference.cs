/*
 * Immutable record of one registered marker: its class name, whether it may be chosen as a primary
 * or a fallback match, and the element it came from. The index creates each record with the flags
 * set to the negation of the skip arguments given at registration.
 */
using Dalronia.Formatting.Contents;
using Dalronia.Xml.PageLayout.Elements;

namespace Dalronia.Xml.Layout.Formatting
{
	using FoElement = Dalronia.Xml.IXmlNode;
	/// <summary>
	/// Storage class for element and references data
	/// </summary>
	internal class CrossReference
	{
		private readonly string value;
		private readonly bool isPrimary;
		private readonly bool isFallback;
		private readonly FoElement element;

		public CrossReference(string value, bool isPrimary, bool isFallback, FoElement element)
		{
			this.value = value;
			this.element = element;
			this.isPrimary = isPrimary;
			this.isFallback = isFallback;
		}
        
        
        public string Value
		{
			get
			{
				return value;
			}
		}

		public bool IsPrimary
		{
			get
			{
				return isPrimary;
			}
		}

		public bool IsFallback
		{
			get
			{
				return isFallback;
			}
		}

		public FoElement Element
		{
			get
			{
				return element;
			}
		}
	}
}
