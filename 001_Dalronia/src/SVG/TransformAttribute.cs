using Dalronia.Xml;
using Dalronia.Drawing;


namespace Dalronia.SVG
{
	internal class TransformAttribute : XmlAttribute
	{
		private AffineMatrix transform;

		public TransformAttribute(ParseContext context): base(context)
		{
		}

		public TransformAttribute(ParseContext context, string value): base(context, value)
		{
		}

		public TransformAttribute(ParseContext context, string value, string name): 
			base(context, value, name)
		{
		}

		/// <summary>
		/// An empty value keeps the current matrix, which is the identity after SetDefaults.
		/// </summary>
		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				return;
			}
		
			Transform t = new Transform(value);
			transform = t.n0169;
		}

		public AffineMatrix TransformValue
		{
			get{return transform;}
		}

		protected override	void SetDefaults()
		{
			transform = new AffineMatrix();
		}

		public override string ToString()
		{
			string s = "";
			return s;
		}
	} // TransformAttribute 
}
