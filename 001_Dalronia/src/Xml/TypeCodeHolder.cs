namespace Dalronia.XML {
	/// <summary>
	/// Holds one integer type code as an IXmlValue, set only in the constructor.
	/// </summary>
	internal class TypeCodeHolder : IXmlValue {
		private int type;

		public TypeCodeHolder(int type) {
			this.type = type;
		}

		public int Type {
			get { return type; }
		}
	}
}
