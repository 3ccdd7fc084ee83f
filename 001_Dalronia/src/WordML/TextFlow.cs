/*
 * Stores the w:val attribute of a text-flow element as a string, which is null when the attribute
 * is missing or empty. The copy constructor copies that one value.
 */
namespace Dalronia.WordML
{
	/// <summary>
	/// TextFlow
	/// </summary>
	internal class TextFlow
	{
		private string value;

		public TextFlow()
		{
			Reset();
		}

		public TextFlow(TextFlow other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			value = other.GetValue();
		}

		public TextFlow(WordMlReader reader)
		{
			Reset();

			ReadTextFlow(reader);
		}

		protected void ReadTextFlow(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string attribute = null;

				attribute = reader.GetAttribute("w:val");

				if (attribute != null && attribute.Length != 0)
				{
					value = attribute;
				}
			}

			reader.MoveToElement();
		}

		public string GetValue()
		{
			return value;
		}

		protected void Reset()
		{
			value = null;
		}
	}
}
