/*
 * Holds a ten-byte PANOSE classification in which each index is one digit, and the nested enums
 * name the values each digit may take. The array is either taken from the caller as it is or built
 * from a Font. In the Font case only the weight digit is derived and the other bytes stay zero,
 * which means Any. The typed properties read and write the array in place, so GetValue returns the
 * same array with every change made through them.
 */
namespace Dalronia.Fonts
{
    internal class Panose
    {
        /// <summary>
        /// Starts as ten zero bytes; the Font constructor relies on this, and the byte-array
        /// constructor replaces it.
        /// </summary>
        private byte[] value = new byte[10];

        /// <summary>
        /// Keeps a reference to b, not a copy, so changes made through the properties also alter
        /// the caller's array. The properties index up to 9, so b needs at least ten bytes.
        /// </summary>
        public Panose(byte[] b)
        {
            this.value = b;
        }

        public Panose(Font font)
        {
            // Maps weight in steps of 100 onto WeightClass values 2 to 11. For example, 400 gives
            // 5 (Book), 450 gives 6 (Medium), 700 gives 8 (Bold) and anything above 900 gives 11
            // (ExtraBlack). Values of 100 or less, including zero or negatives, give 2
            // (VeryLight).
            byte weight = 0;

            if (font.Weight <= 100)
                weight = 2;
            else if (font.Weight <= 200)
                weight = 3;
            else if (font.Weight <= 300)
                weight = 4;
            else if (font.Weight <= 400)
                weight = 5;
            else if (font.Weight <= 500)
                weight = 6;
            else if (font.Weight <= 600)
                weight = 7;
            else if (font.Weight <= 700)
                weight = 8;
            else if (font.Weight <= 800)
                weight = 9;
            else if (font.Weight <= 900)
                weight = 10;
            else
                weight = 11;
            value[2] = weight; // base weight
        }

        /// <summary>
        /// Returns the live array, so edits made by the caller change what the properties report.
        /// </summary>
        public byte[] GetValue()
        {
            return this.value;
        }

        /// <summary>
        /// Each enum lists the values one digit may hold, and in every one of them 0 means Any and
        /// 1 means NoFit.
        /// </summary>
        public enum SerifStyle2
        {
            Any = 0,
            NoFit = 1,
            Cove = 2,
            ObtuseCove = 3,
            SquareCove = 4,
            ObtuseSquareCove = 5,
            Square = 6,
            Thin = 7,
            Oval = 8,
            Exaggerated = 9,
            Triangle = 10,
            NormalSans = 11,
            ObtuseSans = 12,
            PerpSans = 13,
            Flared = 14,
            Rounded = 15
        };

        public enum FamilyType2
        {
            Any = 0,
            NoFit = 1,
            LatinText = 2,
            LatinHandwritten = 3,
            LatinDecorative = 4,
            LatinSymbol = 5
        };

        public enum Proportion
        {
            Any = 0,
            NoFit = 1,
            OldStyle = 2,
            Modern = 3,
            EvenWidth = 4,
            Extended = 5,
            Condensed = 6,
            VeryExtended = 7,
            Monospaced = 8,
            Custom = 9
        };

        public enum WeightClass
        {
            Any = 0,
            NoFit = 1,
            VeryLight = 2,
            Light = 3,
            Thin = 4,
            Book = 5,
            Medium = 6,
            Demi = 7,
            Bold = 8,
            Heavy = 9,
            Black = 10,
            ExtraBlack = 11
        };

        public enum Contrast2
        {
            Any = 0,
            NoFit = 1,
            None = 2,
            VeryLow = 3,
            Low = 4,
            MediumLow = 5,
            Medium = 6,
            MediumHigh = 7,
            High = 8,
            VeryHigh = 9
        };

        public enum StrokeVariation2
        {
            Any = 0,
            NoFit = 1,
            GradualDiagonal = 2,
            GradualTransitional = 3,
            GradualVertical = 4,
            GradualHorizontal = 5,
            RapidVertical = 6,
            RapidHorizontal = 7,
            InstantVertical = 8,
            InstantHorizontal = 9,
            Other = 10
        };

        public enum ArmStyle2
        {
            Any = 0,
            NoFit = 1,
            StraightArmsHorizontal = 2,
            StraightArmsWedge = 3,
            StraightArmsVertical = 4,
            StraightArmsSingleSerif = 5,
            StraightArmsDoubleSerif = 6,
            NonStraightHorizontal = 7,
            NonStraightWedge = 8,
            NonStraightVertical = 9,
            NonStraightSingleSerif = 10,
            NonStraightDoubleSerif = 11
        };

        public enum Letterform2
        {
            Any = 0,
            NoFit = 1,
            NormalContact = 2,
            NormalWeighted = 3,
            NormalBoxed = 4,
            NormalFlattened = 5,
            NormalRounded = 6,
            NormalOffCenter = 7,
            NormalSquare = 8,
            ObliqueContact = 9,
            ObliqueWeighted = 10,
            ObliqueBoxed = 11,
            ObliqueFlattened = 12,
            ObliqueRounded = 13,
            ObliqueOffCenter = 14,
            ObliqueSquare = 15
        };

        public enum Midline2
        {
            Any = 0,
            NoFit = 1,
            StandardTrimmed = 2,
            StandardPointed = 3,
            StandardSerified = 4,
            HighTrimmed = 5,
            HighPointed = 6,
            HighSerified = 7,
            ConstantTrimmed = 8,
            ConstantPointed = 9,
            ConstantSerified = 10,
            LowTrimmed = 11,
            LowPointed = 12,
            LowSerified = 13
        };

        public enum XHeightClass
        {
            Any = 0,
            NoFit = 1,
            ConstantSmall = 2,
            ConstantStandard = 3,
            ConstantLarge = 4,
            DuckingSmall = 5,
            DuckingStandard = 6,
            DuckingLarge = 7
        }

        /// <summary>
        /// Each property casts its byte with no range check, so a byte that matches no named member
        /// reads back as an unnamed enum value.
        /// </summary>
        public FamilyType2 FamilyType
        {
            get { return (FamilyType2)this.value[0]; }
            set { this.value[0] = (byte)value; }
        }

        public SerifStyle2 SerifStyle
        {
            get { return (SerifStyle2)this.value[1]; }
            set { this.value[1] = (byte)value; }
        }

        /// <summary>
        /// Index 2 is the only digit the Font constructor fills.
        /// </summary>
        public WeightClass Weight
        {
            get { return (WeightClass)this.value[2]; }
            set { this.value[2] = (byte)value; }
        }

        public Proportion Proportions
        {
            get { return (Proportion)this.value[3]; }
            set { this.value[3] = (byte)value; }
        }

        public Contrast2 Contrast
        {
            get { return (Contrast2)this.value[4]; }
            set { this.value[4] = (byte)value; }
        }

        public StrokeVariation2 StrokeVariation
        {
            get { return (StrokeVariation2)this.value[5]; }
            set { this.value[5] = (byte)value; }
        }

        public ArmStyle2 ArmStyle
        {
            get { return (ArmStyle2)this.value[6]; }
            set { this.value[6] = (byte)value; }
        }

        public Letterform2 Letterform
        {
            get { return (Letterform2)this.value[7]; }
            set { this.value[7] = (byte)value; }
        }

        public Midline2 Midline
        {
            get { return (Midline2)this.value[8]; }
            set { this.value[8] = (byte)value; }
        }

        /// <summary>
        /// Index 9 is the last of the ten digits.
        /// </summary>
        public XHeightClass XHeight
        {
            get { return (XHeightClass)this.value[9]; }
            set { this.value[9] = (byte)value; }
        }
    }
}
