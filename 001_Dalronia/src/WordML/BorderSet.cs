/*
 * Collects the four edges of a WordML wx:borders element, each one parsed by BorderEdge. Every
 * edge starts as a default BorderEdge, and the copy constructor builds new edges from the
 * source's, so the getters never return null.
 */
using System;
using System.Xml;

namespace Dalronia.WordML
{
	internal class BorderSet
	{
		private BorderEdge top;
		private BorderEdge left;
		private BorderEdge bottom;
		private BorderEdge right;

		public BorderSet()
		{
			ResetValues();
		}

		public BorderSet(BorderSet source)
		{
			ResetValues();
			if (source == null)
				return;
			top = new BorderEdge(source.GetTop());
			left = new BorderEdge(source.GetLeft());
			bottom = new BorderEdge(source.GetBottom());
			right = new BorderEdge(source.GetRight());
		}

		public BorderSet(WordMlReader reader)
		{
			ResetValues();
			ReadAttributes(reader);
		}

		protected void ReadAttributes(WordMlReader reader)
		{
			reader.MoveToElement();
			if (!reader.IsEmptyElement)
			{
				// Reads until the wx:borders end tag. Children other than the four sides are
				// passed over, a repeated side replaces the earlier one, and an empty element
				// keeps the defaults.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("wx:borders")))
				{
					switch (reader.Name)
					{
						case "wx:top":
							top = new BorderEdge(reader);
							break;
						case "wx:left":
							left = new BorderEdge(reader);
							break;
						case "wx:bottom":
							bottom = new BorderEdge(reader);
							break;
						case "wx:right":
							right = new BorderEdge(reader);
							break;
					}
				}
			}
		}

		public BorderEdge GetTop()
		{
			return top;
		}

		public BorderEdge GetLeft()
		{
			return left;
		}

		public BorderEdge GetBottom()
		{
			return bottom;
		}

		public BorderEdge GetRight()
		{
			return right;
		}

		protected void ResetValues()
		{
			top = new BorderEdge();
			left = new BorderEdge();
			bottom = new BorderEdge();
			right = new BorderEdge();
		}

	}
}
