/*
 * Keeps the background color read from the wx:bgcolor attribute of a WordML shading element. The
 * color stays null when that attribute is missing or empty, and the copy constructor takes the
 * source's color or keeps null for a null source.
 */
namespace Dalronia.WordML
{
	internal class ShadingProperties
	{
		private string color;

		public ShadingProperties()
		{
			ResetValues();
		}

		public ShadingProperties(ShadingProperties source)
		{
			ResetValues();
			if (source == null)
				return;
			color = source.GetColor();
		}

		public ShadingProperties(WordMlReader reader)
		{
			ResetValues();
			ReadAttributes(reader);
		}

		protected void ReadAttributes(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string attrVal = null;
				attrVal = reader.GetAttribute("wx:bgcolor");
				if (attrVal != null && attrVal.Length != 0)
				{
					color = attrVal;
				}
			}
			reader.MoveToElement();
		}

		public string GetColor()
		{
			return color;
		}

		protected void ResetValues()
		{
			color = null;
		}

	}
}
