/*
 * Wraps one string value, which comes from a wx:val attribute when built from a reader, from
 * another ValueProperty when copied, or is given directly. The reader path ignores an empty
 * attribute and leaves null, while the string constructor and SetValue store whatever they
 * receive, null or empty included.
 */
namespace Dalronia.WordML
{
	internal class ValueProperty
	{
		private string value;

		public ValueProperty()
		{
			ResetValues();
		}

		public ValueProperty(ValueProperty source)
		{
			ResetValues();
			if (source == null)
				return;
			value = source.GetValue();
		}

		public ValueProperty(string value)
		{
			ResetValues();
			this.value = value;
		}

		public ValueProperty(WordMlReader reader)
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
			}
			reader.MoveToElement();
		}

		public string GetValue()
		{
			return value;
		}
		public void SetValue(string value)
		{
			this.value = value;
		}

		protected void ResetValues()
		{
			value = null;
		}
	}
}
