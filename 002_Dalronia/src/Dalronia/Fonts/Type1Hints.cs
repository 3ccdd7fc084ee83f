namespace Dalronia.Fonts {
	/// <summary>
	/// Derives cap height, x-line height, ascender and descender from a Type 1 font's blue zone
	/// hints.
	/// </summary>
	internal class Type1Hints : FontMetrics2 {

		int[] blueValues;
		int[] otherBlues;
		int[] familyBlues;
		int[] familyOtherBlues;
		System.Drawing.Rectangle bbox;

		/// <summary>
		/// Creates new instance of FontMetrics
		/// </summary>
		public Type1Hints(Type1Font2 font, System.Drawing.Rectangle bbox, int unitsPerEm) {
			this.bbox = bbox;
			this.unitsPerEm = unitsPerEm;

			ReadArray(font.GetPrivateEntry("BlueValues"), ref blueValues);
			ReadArray(font.GetPrivateEntry("OtherBlues"), ref otherBlues);
			ReadArray(font.GetPrivateEntry("FamilyBlues"), ref familyBlues);
			ReadArray(font.GetPrivateEntry("FamilyOtherBlues"), ref familyOtherBlues);
			CalculateMetrics();
		}

		/// <summary>
		/// Creates new instance of FontMetrics
		/// </summary>
		public Type1Hints(CffFontReader font, System.Drawing.Rectangle bbox, int unitsPerEm) {
			this.bbox = bbox;
			this.unitsPerEm = unitsPerEm;

			CopyValues(font.BlueValues, ref blueValues);
			CopyValues(font.OtherBlues, ref otherBlues);
			CopyValues(font.FamilyBlues, ref familyBlues);
			CopyValues(font.FamilyOtherBlues, ref familyOtherBlues);
			CalculateMetrics();
		}

		/// <summary>
		/// A null source leaves the target null; fractional values are truncated toward zero.
		/// </summary>
		void CopyValues(double[] source, ref int[] target) {
			if (source == null)
				return;

			target = new int[source.Length];
			for (int i = 0; i < source.Length; i++)
				target[i] = (int)source[i];
		}

		/// <summary>
		/// A missing entry leaves the target null; a present entry that is not a PsArray throws on
		/// the cast.
		/// </summary>
		void ReadArray(IFontObject source, ref int[] target) {
			PsArray arr = (PsArray)source;
			if (arr != null)
				target = arr.ToIntArray();
		}

		/// <summary>
		/// The third entry is the x-height and the fifth the cap height; they fall back to 450 and
		/// 700 font units when the blue values are too short to supply them.
		/// </summary>
		void CalculateMetrics() {
			if (blueValues != null && blueValues.Length >= 3)
				lineHeight = blueValues[2];
			else
				lineHeight = 450;

			if (blueValues != null && blueValues.Length >= 5)
				capHeight = blueValues[4];
			else
				capHeight = 700;

			// Both edges are shifted by the baseline overshoot; for example a bbox bottom of 900
			// with overshoot -15 gives an ascender of 915.
			ascender = bbox.Bottom - BaselineOvershoot;
			descender = bbox.Top - BaselineOvershoot;
		}

		public int[] BlueValues {
			get { return blueValues; }
		}

		public int[] OtherBlues {
			get { return otherBlues; }
		}

		public int[] FamilyBlues {
			get { return familyBlues; }
		}

		public int[] FamilyOtherBlues {
			get { return familyOtherBlues; }
		}

		/// <summary>
		/// The second blue value, the lower edge of the first zone; 0 when it is absent.
		/// </summary>
		public int BaselineOvershoot {
			get {
				if (blueValues != null && blueValues.Length >= 2)
					return blueValues[1];

				return 0;
			}
		}

		/// <summary>
		/// Gets value indicating if this font metrics is empty
		/// </summary>
		public bool IsEmpty {
			// True only when none of the four hint arrays were found in the font.
			get {
				return (blueValues == null && otherBlues == null &&
					familyBlues == null && familyOtherBlues == null);
			}
		}
	}
}
