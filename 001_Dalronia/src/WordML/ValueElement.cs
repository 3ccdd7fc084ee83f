/*
 * Wraps the w:val attribute of a WordML element as a string. The value is null when the element
 * has no attributes or the attribute is missing or empty. GetState is an alias of GetValue.
 */
namespace Dalronia.WordML
{
	internal class ValueElement
	{
		string value = null;

		public ValueElement()
		{
			InitDefaults();
		}

		public ValueElement(ValueElement orig)
		{
			InitDefaults();
			if( orig == null )
			{
				return;
			}

			value = orig.GetValue();
		}

		public ValueElement(WordMlReader xmlReader)
		{
			InitDefaults();
			ReadElement(xmlReader);
		}

		protected void ReadElement(WordMlReader xmlReader)
		{
			if( xmlReader.HasAttributes )
			{
				string tempVal = null;

				tempVal = xmlReader.GetAttribute( "w:val" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    value = tempVal;
                }
            }

			// Leaves the reader positioned on the element rather than on an attribute.
			xmlReader.MoveToElement();
		}

		public string GetValue()
		{
			return this.value;
		}
		// Other names of GetValue, as the writers call them.
		public string GetState() { return GetValue(); }

		protected void InitDefaults()
		{
			value = null;
		}
	}
}
