namespace Dalronia.XML
{
	/// <summary>
	/// Attribute value holding an image address.
	/// </summary>
	internal class UrlValue : IXmlValue {
		private string uri;

		public UrlValue(string uri) {
			this.uri = uri;
		}

		public string Uri {
			get {
				return uri;
			}
		}

		public override string ToString() {
			return uri;
		}

		public int Type {
			get {
				// Type code for image addresses; the other values in these files use small
				// positive token ids, so a negative code stays apart from them.
				return -9;
			}
		}
	}
}
