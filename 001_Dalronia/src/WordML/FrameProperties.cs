/*
 * Holds the frame settings of a WordML wx:apo element: width, height, justification and distance
 * from text, each as a ValueProperty taken from that child's wx:val. Every field starts as an
 * empty ValueProperty, so the getters never return null. The copy constructor makes new
 * ValueProperty objects, so calling SetWidth or SetHeight on a copy leaves the source unchanged.
 */
using System;
using System.Xml;

namespace Dalronia.WordML
{
	internal class FrameProperties
	{
		private ValueProperty width;
		private ValueProperty height;
		private ValueProperty justification;
		private ValueProperty vertFromText;
		private ValueProperty horizFromText;

		public FrameProperties()
		{
			ResetValues();
		}

		public FrameProperties(FrameProperties source)
		{
			ResetValues();
			if (source == null)
				return;
			width = new ValueProperty(source.GetWidth());
			height = new ValueProperty(source.GetHeight());
			justification = new ValueProperty(source.GetJustification());
			vertFromText = new ValueProperty(source.GetVertFromText());
			horizFromText = new ValueProperty(source.GetHorizFromText());
		}

		public FrameProperties(WordMlReader reader)
		{
			ResetValues();
			ReadAttributes(reader);
		}

		protected void ReadAttributes(WordMlReader reader)
		{
			reader.MoveToElement();
			if (!reader.IsEmptyElement)
			{
				// Reads until the wx:apo end tag. Unknown children are passed over, a repeated
				// child replaces the earlier value, and an empty wx:apo keeps every default.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals("wx:apo")))
				{
					switch (reader.Name)
					{
						case "wx:width":
							width = new ValueProperty(reader);
							break;
						case "wx:height":
							height = new ValueProperty(reader);
							break;
						case "wx:jc":
							justification = new ValueProperty(reader);
							break;
						case "wx:vertFromText":
							vertFromText = new ValueProperty(reader);
							break;
						case "wx:horizFromText":
							horizFromText = new ValueProperty(reader);
							break;
					}
				}
			}
		}

		public ValueProperty GetWidth()
		{
			return width;
		}
		/// <summary>
		/// Changes the existing ValueProperty in place, so a reference obtained earlier from
		/// GetWidth sees the new value.
		/// </summary>
		public void SetWidth(string value)
		{
			width.SetValue(value);
		}

		public ValueProperty GetHeight()
		{
			return height;
		}
		public void SetHeight(string value)
		{
			height.SetValue(value);
		}

		public ValueProperty GetJustification()
		{
			return justification;
		}

		public ValueProperty GetVertFromText()
		{
			return vertFromText;
		}

		public ValueProperty GetHorizFromText()
		{
			return horizFromText;
		}

		protected void ResetValues()
		{
			width = new ValueProperty();
			height = new ValueProperty();
			justification = new ValueProperty();
			vertFromText = new ValueProperty();
			horizFromText = new ValueProperty();
		}

	}
}
