/*
 * Holds one SVG transform string, parsed by Transform into a single combined AffineMatrix.
 */
using Dalronia.Xml;
using Dalronia.Drawing;


namespace Dalronia.SVG
{
	internal class TransformAttribute : XmlAttribute
	{
		private AffineMatrix transform;

		public TransformAttribute(XmlLoader context): base(context)
		{
		}

		public TransformAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		public TransformAttribute(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		protected override	void Parse(string value)
		{
			// Null or empty text returns and keeps the matrix from an earlier parse or from
			// InitDefaults.
			if(value == null || value.Length == 0)
			{
				return;
			}
		
			Transform t = new Transform(value);
			transform = t.combined;
		}

		public AffineMatrix TransformValue
		{
			get{return transform;}
		}

		protected override	void InitDefaults()
		{
			transform = new AffineMatrix();
		}

		/// <summary>
		/// Always returns an empty string, so the matrix is never printed.
		/// </summary>
		public override string ToString()
		{
			string s = "";
			return s;
		}
	} // TransformAttribute 
}
