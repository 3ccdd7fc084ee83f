namespace Dalronia.WordML
{
	internal class ColorValue
	{
		private string value;
		private bool isDefault;

		public ColorValue()
		{
			Reset();
		}

		public ColorValue(ColorValue other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			value = other.GetValue();
			isDefault = other.IsDefault();
		}

		public ColorValue(WordMlReader reader)
		{
			Reset();

			ReadColorValue(reader);
		}

		/// <summary>
		/// Only a non-empty w:val replaces the default; otherwise the colour stays "black" and
		/// IsDefault stays true.
		/// </summary>
		protected void ReadColorValue(WordMlReader reader)
		{
			if (reader.HasAttributes)
			{
				string attribute = null;

				attribute = reader.GetAttribute("w:val");

				if (attribute != null && attribute.Length != 0)
				{
					value = attribute;
					isDefault = false;
				}
			}

			reader.MoveToElement();
		}

		public string GetValue()
		{
			return value;
		}
		// Other names of GetValue, as the writers call them.
		public string GetState() { return GetValue(); }

		public bool IsDefault()
		{
			return isDefault;
		}

		// Other names of IsDefault: a colour that no w:val set is the automatic colour.
		public bool IsAuto() { return IsDefault(); }
		public bool GetIsAuto() { return IsDefault(); }

		/// <summary>
		/// IsDefault lets callers tell an explicit colour from the "black" fallback.
		/// </summary>
		protected void Reset()
		{
			value = "black";
			isDefault = true;
		}
	}
}
