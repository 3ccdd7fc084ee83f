/*
 * Holds the style name a WordML element refers to, read from its w:val attribute or given directly
 * as a string.
 */
namespace Dalronia.WordML
{
	internal class StyleReference
	{
		string value = null;

		public StyleReference()
		{
			InitDefaults();
		}

		public StyleReference(StyleReference orig)
		{
			InitDefaults();
			if( orig == null )
			{
				return;
			}

			value = orig.GetValue();
		}

		public StyleReference( WordMlReader xmlReader )
		{
			InitDefaults();
			ReadElement( xmlReader );
		}

		/// <summary>
		/// Stores val as given without InitDefaults, so a null or empty name is kept, unlike
		/// ReadElement, which ignores an empty attribute.
		/// </summary>
		public StyleReference(string val)
		{
			value = val;
		}

		protected void ReadElement( WordMlReader xmlReader )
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

			xmlReader.MoveToElement();
		}

		public string GetValue()
		{
			return this.value;
		}

		protected void InitDefaults()
		{
			value = null;
		}
	}
}
