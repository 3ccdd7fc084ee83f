/*
 * Font metrics built from the PostScript blue-zone hint arrays of a Type 1 or CFF font. Each
 * constructor stores the bounding box and em scale, copies whichever of the four arrays exist into
 * int arrays, then derives x-height, cap height, ascent and descent from BlueValues and the box.
 * Arrays that are not found stay null, which IsEmpty reports when all four are missing.
 */
using System.Drawing;

namespace Dalronia.Fonts
{
    class BlueZoneHints : FontMetrics
    {
        private Rectangle bbox;
        private int[] blueValues;
        private int[] otherBlues;
        private int[] familyBlues;
        private int[] familyOtherBlues;

        public BlueZoneHints(Type1Font2 font, Rectangle bbox, int emScale)
        {
            this.bbox = bbox;
            this.emScale = emScale;

            ReadIntArray(font.GetPrivateEntry("BlueValues"), ref blueValues);
            ReadIntArray(font.GetPrivateEntry("OtherBlues"), ref otherBlues);
            ReadIntArray(font.GetPrivateEntry("FamilyBlues"), ref familyBlues);
            ReadIntArray(font.GetPrivateEntry("FamilyOtherBlues"), ref familyOtherBlues);

            // Must run after the arrays are read, because it and BlueShift both read blueValues.
            ExtractAscentDecsent();
        }
        public BlueZoneHints(CffFont2 font, Rectangle bbox, int emScale)
        {
            this.bbox = bbox;
            this.emScale = emScale;

            CopyToIntArray(font.BlueValues, ref blueValues);
            CopyToIntArray(font.OtherBlues, ref otherBlues);
            CopyToIntArray(font.FamilyBlues, ref familyBlues);
            CopyToIntArray(font.FamilyOtherBlues, ref familyOtherBlues);

            ExtractAscentDecsent();
        }

        /// <summary>
        /// Casting truncates toward zero, so 12.7 becomes 12 and -12.7 becomes -12; a null source
        /// leaves the target untouched.
        /// </summary>
        private void CopyToIntArray(double[] source, ref int[] target)
        {
            if (source == null) return;
            target = new int[source.Length];
            for (int i = 0; i < source.Length; i++)
                target[i] = (int)source[i];
        }

        /// <summary>
        /// Any value that is not a PsArray leaves the target as it was.
        /// </summary>
        private void ReadIntArray(DictValue source, ref int[] target)
        {
            PsArray array = source as PsArray;
            if (array != null)
                target = array.ToIntArray();
        }

        /// <summary>
        /// Element 2 gives x-height and element 4 cap height, with 450 and 700 as fallbacks for
        /// short or absent arrays; e.g. BlueValues {-20, 0, 450, 470, 700, 720} give xHeight 450
        /// and capHeight 700.
        /// </summary>
        void ExtractAscentDecsent()
        {
            if (blueValues != null && blueValues.Length >= 3)
                xHeight = blueValues[2];
            else
                xHeight = 450;

            if (blueValues != null && blueValues.Length >= 5)
                capHeight = blueValues[4];
            else
                capHeight = 700;

            // With System.Drawing.Rectangle, Bottom is Y + Height and Top is Y; e.g. a box at Y
            // -200 with Height 1100 and BlueShift 0 gives ascent 900 and descent -200.
            ascent = bbox.Bottom - BlueShift;
            descent = bbox.Top - BlueShift;
        }

        public int[] BlueValues
        {
            get { return blueValues; }
        }
        public int[] OtherBlues
        {
            get { return otherBlues; }
        }
        public int[] FamilyBlues
        {
            get { return familyBlues; }
        }
        public int[] FamilyOtherBlues
        {
            get { return familyOtherBlues; }
        }
        public int BlueShift
        {
            get
            {
                if (blueValues != null && blueValues.Length >= 2)
                    return blueValues[1];
                return 0;
            }
        }

        /// <summary>
        /// True only when none of the four arrays was found; a present but empty array still counts
        /// as not empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return blueValues == null && otherBlues == null && familyBlues == null && familyOtherBlues == null; }
        }
    }
}
