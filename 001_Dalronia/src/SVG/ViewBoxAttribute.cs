using System;
using Dalronia.Xml;

namespace Dalronia.SVG
{
	internal class ViewBoxAttribute : XmlAttribute
	{
		private	Dalronia.Core.Rectangle2 viewBox;
		private bool isEmpty;

		public ViewBoxAttribute(XmlLoader context): base(context)
		{
		}

		public ViewBoxAttribute(XmlLoader context, string value): base(context, value)
		{
		}

		public ViewBoxAttribute(XmlLoader context, string value, string name): 
			base(context, value, name)
		{
		}

		/// <summary>
		/// Expects exactly four numbers, x y width height, stored as corners. Example: "0 0 100 50"
		/// gives a box from 0,0 to 100,50.
		/// </summary>
		protected override	void Parse(string value)
		{
			if(value == null || value.Length == 0)
			{
				return;
			}

			/* values can be divided by just a space or comma */
			value = value.Replace(",", " ").Trim();
			try
			{

				double[] vt = new double[4];
				LengthAttribute a = null;
				
				for (int i = 0; i < 3; i++)
				{
					a = new LengthAttribute(context, 
						value.Substring(0, value.IndexOf(' ')));
					vt[i] = a.ToPoints();
					//delete founded _double_ from string and do trim
					value = value.Remove(0, value.IndexOf(' ') + 1).
						TrimStart();
				}

				a = new LengthAttribute(context, value);
				vt[3] = a.ToPoints();
				
				viewBox = new Dalronia.Core.Rectangle2(
					vt[0], vt[1], vt[0] + vt[2], vt[1] + vt[3]);
				isEmpty = false;
			}
			catch(Exception)
			{
				isEmpty = true;
			}
			
		}

		public Dalronia.Core.Rectangle2 Rect
		{
			get{return viewBox;}
		}

		/// <summary>
		/// True when no box was given or the value could not be read.
		/// </summary>
		public bool IsEmpty
		{
			get{return isEmpty;}
		}

		protected override	void InitDefaults()
		{
			viewBox = new Dalronia.Core.Rectangle2();
			isEmpty = true;
		}

		public override string ToString()
		{
			return "";
		}
	} // ViewBoxAttribute
}
