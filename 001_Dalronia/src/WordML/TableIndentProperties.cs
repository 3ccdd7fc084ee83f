/*
 * Keeps a table indent taken from the wx:val, wx:wTabBefore and wx:wTabAfter attributes of one
 * WordML element, as raw strings. A missing or empty attribute leaves its field null. The copy
 * constructor copies all three strings, and ReadAttributes ends by moving the reader back to the
 * element.
 */
namespace Dalronia.WordML
{
	internal class TableIndentProperties
	{
		private string value;
		private string widthBefore;
		private string widthAfter;

		public TableIndentProperties()
		{
			ResetValues();
		}

		public TableIndentProperties(TableIndentProperties source)
		{
			ResetValues();
			if (source == null)
				return;
			value = source.GetValue();
			widthBefore = source.GetWidthBefore();
			widthAfter = source.GetWidthAfter();
		}

		public TableIndentProperties(WordMlReader reader)
		{
			ResetValues();
			ReadAttributes(reader);
		}

		protected void ReadAttributes(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string attrVal = null;
				attrVal = reader.GetAttribute("wx:val");
				if (attrVal != null && attrVal.Length != 0)
				{
					value = attrVal;
				}
				attrVal = reader.GetAttribute("wx:wTabBefore");
				if (attrVal != null && attrVal.Length != 0)
				{
					widthBefore = attrVal;
				}
				attrVal = reader.GetAttribute("wx:wTabAfter");
				if (attrVal != null && attrVal.Length != 0)
				{
					widthAfter = attrVal;
				}
			}
			reader.MoveToElement();
		}

		public string GetValue()
		{
			return value;
		}
		public string GetWidthBefore()
		{
			return widthBefore;
		}
		public string GetWidthAfter()
		{
			return widthAfter;
		}
		protected void ResetValues()
		{
			value = null;
			widthBefore = null;
			widthAfter = null;
		}

	}
}
