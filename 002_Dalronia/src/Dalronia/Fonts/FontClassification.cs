namespace Dalronia.Fonts
{
	/// <summary>
	/// The ten PANOSE classification bytes of a face (the OS/2 table's panose field, read by Os2Table2
	/// and by Font's quick face reader) and the classes font matching reads from them
	/// (FontMatchWeights): the family kind from the family type and serif style, the weight from
	/// bWeight, the width and pitch from bProportion.
	/// </summary>
	internal class FontClassification
	{
		private readonly byte[] value;

		/// <summary>The array is kept as given; it must hold the ten PANOSE bytes.</summary>
		public FontClassification(byte[] value)
		{
			this.value = value;
		}

		/// <summary>
		/// A classification for a font that has none of its own: only the weight byte is set, from the
		/// numeric weight in steps of 100 (400 gives Book, 700 Bold, above 900 ExtraBlack).
		/// </summary>
		public FontClassification(Font font)
		{
			value = new byte[10];
			int weight = font.Weight;
			if (weight <= 100)
				value[2] = 2;
			else if (weight <= 900)
				value[2] = (byte)(2 + (weight + 99) / 100 - 1);
			else
				value[2] = 11;
		}

		public byte[] GetValue()
		{
			return value;
		}

		/// <summary>PANOSE bWeight; SemiBold is PANOSE's Demi, ExtraBold its Heavy.</summary>
		public enum FontWeightClass
		{
			Any = 0,
			NoFit = 1,
			VeryLight = 2,
			Light = 3,
			Thin = 4,
			Book = 5,
			Medium = 6,
			SemiBold = 7,
			Bold = 8,
			ExtraBold = 9,
			Black = 10,
			ExtraBlack = 11
		}

		/// <summary>
		/// PANOSE bProportion; ExtraCondensed is PANOSE's Very Condensed. SemiCondensed and
		/// UltraCondensed, which font matching also asks for, have no PANOSE proportion.
		/// </summary>
		public enum FontWidthClass
		{
			Any = 0,
			NoFit = 1,
			OldStyle = 2,
			Modern = 3,
			EvenWidth = 4,
			Expanded = 5,
			Condensed = 6,
			VeryExpanded = 7,
			ExtraCondensed = 8,
			Monospaced = 9,
			SemiCondensed = 16,
			UltraCondensed = 17
		}

		/// <summary>From bFamilyType (2 Latin text, 3 hand written, 4 decorative, 5 symbol) and, for text faces, bSerifStyle (2 to 10 serif, 11 to 13 sans).</summary>
		public enum FontFamilyKind
		{
			Any = 0,
			Serif = 1,
			SansSerif = 2,
			Script = 3,
			Decorative = 4,
			Symbol = 5
		}

		public enum FontPitchKind
		{
			Variable = 0,
			Fixed = 1
		}

		public FontWeightClass WeightClass
		{
			get { return (FontWeightClass)value[2]; }
		}

		public FontWidthClass WidthClass
		{
			get { return (FontWidthClass)value[3]; }
		}

		public FontFamilyKind FamilyKind
		{
			get
			{
				switch (value[0])
				{
					case 2:
						if (value[1] >= 2 && value[1] <= 10)
							return FontFamilyKind.Serif;
						if (value[1] >= 11 && value[1] <= 13)
							return FontFamilyKind.SansSerif;
						return FontFamilyKind.Any;
					case 3:
						return FontFamilyKind.Script;
					case 4:
						return FontFamilyKind.Decorative;
					case 5:
						return FontFamilyKind.Symbol;
					default:
						return FontFamilyKind.Any;
				}
			}
		}

		/// <summary>Fixed when bProportion is Monospaced.</summary>
		public FontPitchKind PitchKind
		{
			get { return value[3] == 9 ? FontPitchKind.Fixed : FontPitchKind.Variable; }
		}
	}
}
