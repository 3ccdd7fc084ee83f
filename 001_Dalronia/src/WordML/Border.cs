/*
 * Reads one WordML border element's w:val, w:color and w:sz attributes into strings, keeping each
 * only when it is non-empty. The style value is mapped onto a small set of names, and anything
 * outside that set is dropped with a warning. The getters hand the strings out unchanged.
 */
namespace Dalronia.WordML
{
	internal class Border
	{
		string value = null; string color = null; string size = null;
		public Border()
		{
			InitDefaults();
		}

		public Border(Border orig)
		{
			InitDefaults();
			if( orig == null )
			{
				return;
			}

			value = orig.GetValue();
			color = orig.GetColor();
			size = orig.GetSize();
		}

		public Border( WordMlReader xmlReader )
		{
			InitDefaults();
			ReadElement( xmlReader );
		}

		protected void ReadElement( WordMlReader xmlReader )
		{
			if( xmlReader.HasAttributes )
			{
				string tempVal = null;

				tempVal = xmlReader.GetAttribute( "w:val" );
				if( tempVal != null && tempVal.Length != 0 )
				{
					// Both "single" and "thick" become "solid", so after reading they can no
					// longer be told apart by value.
					if( tempVal == "single" || tempVal == "thick" )
					{
						tempVal = "solid";
					}
					value = tempVal;
				}

				tempVal = xmlReader.GetAttribute( "w:color" );
				if( tempVal != null && tempVal.Length != 0 )
				{
					color = tempVal;
				}

				tempVal = xmlReader.GetAttribute( "w:sz" );
				if( tempVal != null && tempVal.Length != 0 )
				{
					size = tempVal;
				}

				// Example: w:val="double" adds a warning and leaves value null, while the color
				// and size read above are kept.
				if (value != null && value != "solid" && value != "dotted" && value != "dashed" && value != "groove" && value != "ridge" && value != "inset" && value != "outset")
				{
					xmlReader.Resources.Warnings.Add( new Dalronia.Core.Warning( "unsupported attributes value is used ", "Dalronia.WordML", ElementLocation.Create(xmlReader, value)) );
					value = null;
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

		public string GetColor()
		{
			return this.color;
		}

		public string GetSize()
		{
			return this.size;
		}

		protected void InitDefaults()
		{
			value = null;
			color = null;
			size = null;
		}
	}
}
