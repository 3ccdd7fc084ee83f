/*
 * Reads the children of w:footnotePr into four ValueHolder values: position, start number, restart
 * rule and number format. Only the page-bottom position is accepted. Any other w:pos value adds a
 * warning and resets the whole object, which discards the other values read with it. Reset leaves
 * position at page-bottom and the rest null, so an element without w:pos keeps what it read.
 */
namespace Dalronia.WordML
{
	using System;
	using System.Xml;
	
	/// <summary>
	/// Summary description for footnotePr.
	/// </summary>
	internal class FootnoteProperties
	{
		private ValueHolder position;
		private ValueHolder startNumber;
		private ValueHolder restartNumbering;
		private ValueHolder numberFormat;

		public FootnoteProperties()
		{
			Reset();
		}

		public FootnoteProperties(FootnoteProperties other)
		{
			Reset();

			if (other == null)
			{
				return;
			}

			startNumber = new ValueHolder(other.GetStartNumber());
			position = new ValueHolder(other.GetPosition());
			restartNumbering = new ValueHolder(other.GetRestartNumbering());
			numberFormat = new ValueHolder(other.GetNumberFormat());
		}

		public FootnoteProperties(WordMlReader reader)
		{
			Reset();

			ReadFootnoteProperties(reader);
		}

		protected void ReadFootnoteProperties(WordMlReader reader)
		{
			reader.MoveToElement();

			if (!reader.IsEmptyElement)
			{
				// Reads until the w:footnotePr end tag, and children not in the switch are read
				// past.
				while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement
					|| !reader.Name.Equals("w:footnotePr")))
				{
					switch (reader.Name)
					{
						case "w:pos":
							position = new ValueHolder(reader);
							break;

						case "w:numRestart":
							restartNumbering = new ValueHolder(reader);
							break;

						case "w:numStart":
							startNumber = new ValueHolder(reader);
							break;

						case "w:numFmt":
							numberFormat = new ValueHolder(reader);
							break;
					}
				}
			}

			// A w:pos with any other value produces a warning naming that value, and Reset then
			// also drops any w:numStart, w:numRestart or w:numFmt read above.
			if (position.GetValue() != "page-bottom")
			{
				reader.Resources.Warnings.Add(new Dalronia.Core.Warning("unknown attributes value is used ", "Dalronia.WordML", ElementLocation.Create(reader, position.GetValue())));
				Reset();
			}
		}
		/// <summary>
		/// w:pos
		/// </summary>
		public ValueHolder GetPosition()
		{
			return position;
		}

		public ValueHolder GetStartNumber()
		{
			return startNumber;
		}

		public ValueHolder GetRestartNumbering()
		{
			return restartNumbering;
		}

		public ValueHolder GetNumberFormat()
		{
			return numberFormat;
		}

		protected void Reset()
		{
			startNumber = null;
			position = new ValueHolder("page-bottom");
			restartNumbering = null;
			numberFormat = null;
		}
	}
}
