/*
 * Reads the w:val attribute of a WordML shading element into a string and hands it out through
 * GetValue or its alias GetState.
 */
namespace Dalronia.WordML
{
	internal class ShadingPattern
	{
		string value = null;

		public ShadingPattern()
		{
			InitDefaults();
		}

		public ShadingPattern(ShadingPattern orig)
		{
			InitDefaults();
			if( orig == null )
			{
				return;
			}

			value = orig.GetValue();
		}

		public ShadingPattern( WordMlReader xmlReader )
		{
			InitDefaults();
			ReadElement( xmlReader );
		}

		protected void ReadElement( WordMlReader xmlReader )
		{
			// Without attributes nothing is read and value stays null.
			if( xmlReader.HasAttributes )
			{
				string tempVal = null;

				tempVal = xmlReader.GetAttribute( "w:val" );
                if (tempVal != null && tempVal.Length != 0)
                {
                    value = tempVal;
                }

                // Only the exact text "light-gray" is rewritten to "lightgray"; any other value
                // passes through as read.
                if (value == "light-gray")
                {
                    value = "lightgray";
                }
            }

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
