/*
 * Extends the pen style with an integer style index for XPS output, and makes cloning produce the
 * same subtype.
 */
using Dalronia.Drawing.Colors;

namespace Dalronia.Drawing.Document.XPS
{
	internal class XpsPenStyle : PenStyle
	{
		protected int styleIndex;

		public int StyleIndex
		{
			get
			{return styleIndex;}
			set
			{styleIndex = value; }
		}

        public override PenStyle Clone()
        {
            // Constructing an XpsPenStyle keeps the subtype through cloning, while the values come
            // from the base CopyFrom.
            XpsPenStyle C = new XpsPenStyle();
            C.CopyFrom(this);
            return C;
        }


		#region Constructor

		public XpsPenStyle()
		{
		}

		#endregion

 
	}


}
