/*
 * Wraps an ExtGState dictionary and exposes its graphics-state entries as typed properties. Most
 * properties read one key and fall back to a default when the entry is absent or has another type;
 * their setters replace that key. Function, font, dash and blend-mode entries are turned into
 * wrappers through Resources.Get or a view and cached in fields, so later reads return the cached
 * wrapper without reading the dictionary again. Transfer entries can hold a name, one function or
 * a four-slot array, and the per-colour setters build the array form.
 */
namespace Dalronia.Core
{
    using Dalronia.n0001;
    using System;

    internal class ExtendedGraphicsState : PdfWrapper
    {
        /// <summary>
        /// Name of the resource category under which these dictionaries are listed.
        /// </summary>
        internal static readonly string DictKeyName = "ExtGState";

        /// <summary>
        /// The array index is the n0414 value. RenderingIntent reads a name's position here and
        /// casts it, and writes the name found at the value's position, so reordering these entries
        /// changes the meaning of every stored value.
        /// </summary>
        internal static string[] RenderingIntentNames = new string[] { "AbsoluteColorimetric", "RelativeColorimetric", "Saturation", "Perceptual" };
        private PdfDictionary dictionary;
        /// <summary>
        /// Cached wrappers. Each is filled on its first successful read or by its setter, and once
        /// set it is returned without reading the dictionary again.
        /// </summary>
        private DashArray dashPattern;
        private Font font;
        private PdfFunction blackGeneration;
        private PdfFunction blackGeneration2;
        private PdfFunction undercolorRemoval;
        private PdfFunction undercolorRemoval2;
        private ArrayView blendMode;

        internal ExtendedGraphicsState(PdfDirectObject obj) : base(obj)
        {
            // The cast rejects objects that are not dictionaries by throwing ArgumentException; a
            // null obj passes the cast and leaves dictionary null.
            try
            {
                this.dictionary = (PdfDictionary) obj;
            }
            catch (InvalidCastException)
            {
                throw new ArgumentException("Constructor parameter should be a DICTIONARY");
            }
        }

        public static ExtendedGraphicsState Create()
        {
            // Create obtains its instance through Resources.Get on a fresh dictionary, whereas
            // CreateNew constructs the wrapper directly.
            return (Dalronia.Core.Resources.Get(PdfObjectFactory.n0333(), typeof(ExtendedGraphicsState)) as ExtendedGraphicsState);
        }

        internal static PdfWrapper Factory(PdfDirectObject obj) =>
            new ExtendedGraphicsState(obj);

        public static ExtendedGraphicsState CreateNew()
        {
            ExtendedGraphicsState n = new ExtendedGraphicsState(PdfObjectFactory.n0333());
            // The discarded cast throws InvalidCastException if the wrapped object is not a
            // dictionary.
            _ = (PdfDictionary) n.n02A4;
            return n;
        }

        public double LineWidth
        {
            get
            {
                // An absent or non-numeric LW reads as 1.0; the setter always stores a real
                // number.
                PdfNumber n = this.n0318["LW"] as PdfNumber;
                if (n == null)
                {
                    return 1.0;
                }
                return n.n02AE;
            }
            set
            {
                this.n0318["LW"] = PdfObjectFactory.n03E3(value);
            }
        }

        public Intensity LineCap
        {
            get
            {
                // LC holds an integer that is cast straight to the enum. An absent entry reads as
                // Intensity.Low, and an integer outside the enum passes through as an unnamed
                // value.
                PdfInteger n = this.n0318["LC"] as PdfInteger;
                if (n == null)
                {
                    return Intensity.Low;
                }
                return (Intensity) n.n02AF;
            }
            set
            {
                this.n0318["LC"] = PdfObjectFactory.n033B((int) value);
            }
        }

        public LineJoin2 LineJoin
        {
            get
            {
                // LJ follows the same rule as LC, with LineJoin2.Miter as the default.
                PdfInteger n = this.n0318["LJ"] as PdfInteger;
                if (n == null)
                {
                    return LineJoin2.Miter;
                }
                return (LineJoin2) n.n02AF;
            }
            set
            {
                this.n0318["LJ"] = PdfObjectFactory.n033B((int) value);
            }
        }

        public DashArray DashPattern
        {
            get
            {
                // The DashArray is built once from the D array and then reused. An absent D reads
                // as null and leaves the cache empty, so a later read checks again.
                if (this.dashPattern == null)
                {
                    PdfArray n = this.n0318["D"] as PdfArray;
                    if (n != null)
                    {
                        this.dashPattern = new DashArray(n);
                    }
                }
                return this.dashPattern;
            }
            set
            {
                // When there is no D yet, a two-element D is created whose slot 0 is an array
                // sized value.Count. The DashPattern read that follows wraps that new array, and
                // n0026 receives value. This setter does not fill slot 1.
                if (this.DashPattern == null)
                {
                    PdfArray array;
                    this.n0318["D"] = array = PdfObjectFactory.n033D(2);
                    array[0] = PdfObjectFactory.n033D(value.Count);
                }
                this.DashPattern.n0026(value);
            }
        }

        public double MiterLimit
        {
            get
            {
                // An absent or non-numeric ML reads as 10.0.
                PdfNumber n = this.n0318["ML"] as PdfNumber;
                if (n == null)
                {
                    return 10.0;
                }
                return n.n02AE;
            }
            set
            {
                this.n0318["ML"] = PdfObjectFactory.n03E3(value);
            }
        }

        public n0414 RenderingIntent
        {
            get
            {
                // For example, an RI of Saturation is found at index 2 and returned as (n0414)2. A
                // name that is not in the table, or an absent RI, reads as Unknown.
                PdfName n = this.n0318["RI"] as PdfName;
                if (n == null)
                {
                    return n0414.Unknown;
                }
                string val = n.Value;
                for (int i = 0; i < RenderingIntentNames.Length; i++)
                {
                    if (val == RenderingIntentNames[i])
                    {
                        return (n0414) i;
                    }
                }
                return n0414.Unknown;
            }
            set
            {
                // The value's integer must be a valid index into RenderingIntentNames, 0 to 3; any
                // other value throws IndexOutOfRangeException.
                this.n0318["RI"] = PdfObjectFactory.n0336(RenderingIntentNames[(int) value]);
            }
        }

        public bool OverprintStroke
        {
            get
            {
                // OP and op are separate keys, for stroke and for fill. Each reads as false when
                // absent, and setting one leaves the other untouched.
                PdfBoolean n = this.n0318["OP"] as PdfBoolean;
                if (n == null)
                {
                    return false;
                }
                return n.Value;
            }
            set
            {
                this.n0318["OP"] = PdfObjectFactory.n04AD(value);
            }
        }

        public bool OverprintFill
        {
            get
            {
                PdfBoolean n = this.n0318["op"] as PdfBoolean;
                if (n == null)
                {
                    return false;
                }
                return n.Value;
            }
            set
            {
                this.n0318["op"] = PdfObjectFactory.n04AD(value);
            }
        }

        public int OverprintMode
        {
            get
            {
                // OPM is read through PdfNumber, so any numeric entry is accepted; an absent entry
                // reads as 0.
                PdfNumber n = this.n0318["OPM"] as PdfNumber;
                if (n == null)
                {
                    return 0;
                }
                return n.n02AF;
            }
            set
            {
                this.n0318["OPM"] = PdfObjectFactory.n033B(value);
            }
        }

        public Font Font
        {
            get
            {
                // The font is resolved and cached only when a Font array with at least two entries
                // exists. Slot 0 is turned into the Font, and slot 1 belongs to FontSize.
                if (this.font == null)
                {
                    PdfArray n = this.n0318["Font"] as PdfArray;
                    if (n == null)
                    {
                        return null;
                    }
                    if (n.Count < 2)
                    {
                        return null;
                    }
                    this.font = Dalronia.Core.Resources.Get(n[0], typeof(Font)) as Font;
                }
                return this.font;
            }
            set
            {
                // If the font object's n02A4 has no n02A5 value, a reference is obtained through
                // the dictionary's n02AB.n0334.n0335. Slot 0 then gets that reference.
                PdfFontReference reference = value.n02A4.n02A5;
                if (reference == null)
                {
                    reference = this.n0318.n02AB.n0334.n0335(value.n02A4);
                }
                this.font = value;
                PdfArray array = this.n0318["Font"] as PdfArray;
                if (array == null)
                {
                    this.n0318["Font"] = array = PdfObjectFactory.n033D(2);
                }
                // Only slot 0 is written, so the size stays as FontSize left it.
                array[0] = reference;
            }
        }

        public double FontSize
        {
            get
            {
                // FontSize needs a Font array of at least two entries with a number in slot 1; in
                // every other case it reads 0.0.
                PdfArray n = this.n0318["Font"] as PdfArray;
                if (n == null)
                {
                    return 0.0;
                }
                if (n.Count < 2)
                {
                    return 0.0;
                }
                if ((n[1] as PdfNumber) == null)
                {
                    return 0.0;
                }
                return (n[1] as PdfNumber).n02AE;
            }
            set
            {
                // This setter creates the Font array if it is missing and writes only slot 1, so
                // the font and the size can be set in either order.
                PdfArray array = this.n0318["Font"] as PdfArray;
                if (array == null)
                {
                    this.n0318["Font"] = array = PdfObjectFactory.n033D(2);
                }
                array[1] = PdfObjectFactory.n03E3(value);
            }
        }

        public PdfFunction BlackGeneration
        {
            get
            {
                if (this.blackGeneration == null)
                {
                    // BG counts as present for any non-null entry, whereas BG2 and UCR2 below are
                    // resolved only when they hold a dictionary.
                    if (this.n0318["BG"] == null)
                    {
                        return null;
                    }
                    this.blackGeneration = Dalronia.Core.Resources.Get(this.n0318["BG"], typeof(PdfFunction)) as PdfFunction;
                }
                return this.blackGeneration;
            }
            set
            {
                // The value must be non-null, because its n02A4 becomes BG. The cache is updated
                // too, so later reads return this same wrapper.
                this.blackGeneration = value;
                this.n0318["BG"] = value.n02A4;
            }
        }

        public bool BlackGeneration2IsDefault
        {
            get
            {
                // True only when BG2 is the name Default; a function or an absent BG2 reads as
                // false.
                PdfName n = this.n0318["BG2"] as PdfName;
                if (n == null)
                {
                    return false;
                }
                if (n.Value == "Default")
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Setting false removes BG2 only if it currently holds Default, so an existing
                // function entry survives.
                if (value)
                {
                    this.n0318["BG2"] = PdfObjectFactory.n0336("Default");
                }
                else if (this.BlackGeneration2IsDefault)
                {
                    this.n0318.Remove("BG2");
                }
            }
        }

        public PdfFunction BlackGeneration2
        {
            get
            {
                if (this.blackGeneration2 == null)
                {
                    // Only a dictionary BG2 is resolved; the Default name or an absent entry reads
                    // as null.
                    if ((this.n0318["BG2"] as PdfDictionary) == null)
                    {
                        return null;
                    }
                    this.blackGeneration2 = Dalronia.Core.Resources.Get(this.n0318["BG2"], typeof(PdfFunction)) as PdfFunction;
                }
                return this.blackGeneration2;
            }
            set
            {
                this.blackGeneration2 = value;
                this.n0318["BG2"] = value.n02A4;
            }
        }

        public PdfFunction UndercolorRemoval
        {
            get
            {
                if (this.undercolorRemoval == null)
                {
                    // UCR follows the BG rule: any non-null entry is resolved as a PdfFunction and
                    // cached.
                    if (this.n0318["UCR"] == null)
                    {
                        return null;
                    }
                    this.undercolorRemoval = Dalronia.Core.Resources.Get(this.n0318["UCR"], typeof(PdfFunction)) as PdfFunction;
                }
                return this.undercolorRemoval;
            }
            set
            {
                // The value must be non-null, because its n02A4 becomes UCR.
                this.undercolorRemoval = value;
                this.n0318["UCR"] = value.n02A4;
            }
        }

        public bool UndercolorRemoval2IsDefault
        {
            get
            {
                // UCR2 mirrors BG2: it is true only for the name Default.
                PdfName n = this.n0318["UCR2"] as PdfName;
                if (n == null)
                {
                    return false;
                }
                if (n.Value == "Default")
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Setting false removes UCR2 only if it holds Default.
                if (value)
                {
                    this.n0318["UCR2"] = PdfObjectFactory.n0336("Default");
                }
                else if (this.UndercolorRemoval2IsDefault)
                {
                    this.n0318.Remove("UCR2");
                }
            }
        }

        public PdfFunction UndercolorRemoval2
        {
            get
            {
                if (this.undercolorRemoval2 == null)
                {
                    // Only a dictionary UCR2 is resolved; the Default name or an absent entry
                    // reads as null.
                    if ((this.n0318["UCR2"] as PdfDictionary) == null)
                    {
                        return null;
                    }
                    this.undercolorRemoval2 = Dalronia.Core.Resources.Get(this.n0318["UCR2"], typeof(PdfFunction)) as PdfFunction;
                }
                return this.undercolorRemoval2;
            }
            set
            {
                this.undercolorRemoval2 = value;
                this.n0318["UCR2"] = value.n02A4;
            }
        }

        public bool HasTransfer
        {
            get
            {
                // True whenever TR holds a direct object, whatever its form.
                if ((this.n0318["TR"] as PdfDirectObject) != null)
                {
                    return true;
                }
                return false;
            }
        }

        public PdfFunction TransferCyanFunction
        {
            get
            {
                // TR may be a name, a single function or an array of four. A name such as Identity
                // reads as null here, and a single function is returned for every colour. With TR
                // as [f0 f1 f2 f3], cyan gets f0, magenta f1, yellow f2 and black f3.
                PdfDirectObject ssa = this.n0318["TR"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[0], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                // Any TR that is not already an array, whether absent, a name or one function, is
                // replaced by a new four-slot array before slot 0 is written. A previous single
                // function is therefore not carried into the other slots. Null stores the name
                // Identity in the slot.
                PdfArray array = this.n0318["TR"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[0] = PdfObjectFactory.n0336("Identity");
                }
                else
                {
                    array[0] = value.n0318;
                }
            }
        }

        public PdfFunction TransferMagentaFunction
        {
            get
            {
                PdfDirectObject ssa = this.n0318["TR"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    // Magenta uses slot 1 of the array form.
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[1], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                // Same rule as the cyan setter, but it writes slot 1.
                PdfArray array = this.n0318["TR"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[1] = PdfObjectFactory.n0336("Identity");
                }
                else
                {
                    array[1] = value.n0318;
                }
            }
        }

        public PdfFunction TransferYellowFunction
        {
            get
            {
                PdfDirectObject ssa = this.n0318["TR"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    // Yellow uses slot 2 of the array form.
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[2], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                // Same rule as the cyan setter, but it writes slot 2.
                PdfArray array = this.n0318["TR"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[2] = PdfObjectFactory.n0336("Identity");
                }
                else
                {
                    array[2] = value.n0318;
                }
            }
        }

        public PdfFunction TransferBlackFunction
        {
            get
            {
                PdfDirectObject ssa = this.n0318["TR"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    // Black uses slot 3 of the array form.
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[3], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                // Same rule as the cyan setter, but it writes slot 3.
                PdfArray array = this.n0318["TR"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[3] = PdfObjectFactory.n0336("Identity");
                }
                else
                {
                    array[3] = value.n0318;
                }
            }
        }

        /// <summary>
        /// TransferCyan and the three properties after it forward to the matching Function
        /// properties and share their rules.
        /// </summary>
        public PdfFunction TransferCyan
        {
            get
            {
                return this.TransferCyanFunction;
            }
            set
            {
                this.TransferCyanFunction = value;
            }
        }

        public PdfFunction TransferMagenta
        {
            get
            {
                return this.TransferMagentaFunction;
            }
            set
            {
                this.TransferMagentaFunction = value;
            }
        }

        public PdfFunction TransferYellow
        {
            get
            {
                return this.TransferYellowFunction;
            }
            set
            {
                this.TransferYellowFunction = value;
            }
        }

        public PdfFunction TransferBlack
        {
            get
            {
                return this.TransferBlackFunction;
            }
            set
            {
                this.TransferBlackFunction = value;
            }
        }

        public PdfFunction Transfer
        {
            set
            {
                // Replaces TR as a whole: null stores the name Identity, and any other value
                // stores one function that applies to all four colours. There is no getter, so TR
                // is read back through the per-colour properties.
                if (value == null)
                {
                    this.n0318["TR"] = PdfObjectFactory.n0336("Identity");
                }
                else
                {
                    this.n0318["TR"] = value.n0318;
                }
            }
        }

        public bool HasTransfer2
        {
            get
            {
                // TR2 follows the TR rules: it is true for any direct object.
                if ((this.n0318["TR2"] as PdfDirectObject) != null)
                {
                    return true;
                }
                return false;
            }
        }

        public PdfFunction Transfer2CyanFunction
        {
            get
            {
                // A name such as Default reads as null, an array gives slot 0, and a single
                // function is returned for every colour.
                PdfDirectObject ssa = this.n0318["TR2"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[0], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                // A TR2 that is not an array is replaced by a new four-slot array before slot 0 is
                // set. Null puts the name Default into the slot, where TR would get Identity.
                PdfArray array = this.n0318["TR2"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR2"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[0] = PdfObjectFactory.n0336("Default");
                }
                else
                {
                    array[0] = value.n0318;
                }
            }
        }

        public PdfFunction Transfer2MagentaFunction
        {
            get
            {
                PdfDirectObject ssa = this.n0318["TR2"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[1], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                // Writes slot 1 under the same rule; slot 2 and slot 3 follow below.
                PdfArray array = this.n0318["TR2"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR2"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[1] = PdfObjectFactory.n0336("Default");
                }
                else
                {
                    array[1] = value.n0318;
                }
            }
        }

        public PdfFunction Transfer2YellowFunction
        {
            get
            {
                PdfDirectObject ssa = this.n0318["TR2"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[2], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                PdfArray array = this.n0318["TR2"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR2"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[2] = PdfObjectFactory.n0336("Default");
                }
                else
                {
                    array[2] = value.n0318;
                }
            }
        }

        public PdfFunction Transfer2BlackFunction
        {
            get
            {
                PdfDirectObject ssa = this.n0318["TR2"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                if ((ssa as PdfArray) != null)
                {
                    return (Dalronia.Core.Resources.Get((ssa as PdfArray)[3], typeof(PdfFunction)) as PdfFunction);
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfFunction)) as PdfFunction);
            }
            set
            {
                PdfArray array = this.n0318["TR2"] as PdfArray;
                if (array == null)
                {
                    this.n0318["TR2"] = array = PdfObjectFactory.n033D(4);
                }
                if (value == null)
                {
                    array[3] = PdfObjectFactory.n0336("Default");
                }
                else
                {
                    array[3] = value.n0318;
                }
            }
        }

        /// <summary>
        /// Transfer2Cyan and the three properties after it forward to the matching Transfer2
        /// Function properties.
        /// </summary>
        public PdfFunction Transfer2Cyan
        {
            get
            {
                return this.Transfer2CyanFunction;
            }
            set
            {
                this.Transfer2CyanFunction = value;
            }
        }

        public PdfFunction Transfer2Magenta
        {
            get
            {
                return this.Transfer2MagentaFunction;
            }
            set
            {
                this.Transfer2MagentaFunction = value;
            }
        }

        public PdfFunction Transfer2Yellow
        {
            get
            {
                return this.Transfer2YellowFunction;
            }
            set
            {
                this.Transfer2YellowFunction = value;
            }
        }

        public PdfFunction Transfer2Black
        {
            get
            {
                return this.Transfer2BlackFunction;
            }
            set
            {
                this.Transfer2BlackFunction = value;
            }
        }

        public PdfFunction Transfer2
        {
            set
            {
                // Null stores Default in place of the whole entry; any other value makes one
                // function replace TR2.
                if (value == null)
                {
                    this.n0318["TR2"] = PdfObjectFactory.n0336("Default");
                }
                else
                {
                    this.n0318["TR2"] = value.n0318;
                }
            }
        }

        public string HalftoneName
        {
            get
            {
                // HalftoneName reads the entry only when it is a name. Halftone resolves any other
                // direct object and returns null for a name, so at most one of the two is
                // non-null.
                PdfName n = this.n0318["Halftone"] as PdfName;
                if (n == null)
                {
                    return null;
                }
                return n.Value;
            }
            set
            {
                this.n0318["Halftone"] = PdfObjectFactory.n0336(value);
            }
        }

        public Halftone Halftone
        {
            get
            {
                PdfDirectObject ssa = this.n0318["Halftone"] as PdfDirectObject;
                if ((ssa == null) || ((ssa as PdfName) != null))
                {
                    return null;
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(Halftone)) as Halftone);
            }
            set
            {
                // Stores value.n0318 and replaces any halftone name that was stored before.
                this.n0318["Halftone"] = value.n0318;
            }
        }

        public double FlatnessTolerance
        {
            get
            {
                // FL is read only when it is stored as PdfReal, and an absent entry reads as NaN.
                // A negative stored value throws on read, just as a negative argument throws on
                // write.
                PdfReal n = this.n0318["FL"] as PdfReal;
                if (n == null)
                {
                    return double.NaN;
                }
                if (n.n02AE < 0.0)
                {
                    throw new Exception("Illegal Flatness Tolerance value");
                }
                return n.n02AE;
            }
            set
            {
                if (value < 0.0)
                {
                    throw new Exception("Illegal Flatness Tolerance value");
                }
                this.n0318["FL"] = PdfObjectFactory.n03E3(value);
            }
        }

        public double SmoothnessTolerance
        {
            get
            {
                // An absent SM reads as NaN; unlike FL, SM has no range check on either side.
                PdfReal n = this.n0318["SM"] as PdfReal;
                if (n == null)
                {
                    return double.NaN;
                }
                return n.n02AE;
            }
            set
            {
                this.n0318["SM"] = PdfObjectFactory.n03E3(value);
            }
        }

        public bool StrokeAdjustment
        {
            get
            {
                // An absent SA reads as false.
                PdfBoolean n = this.n0318["SA"] as PdfBoolean;
                if (n == null)
                {
                    return false;
                }
                return n.Value;
            }
            set
            {
                this.n0318["SA"] = PdfObjectFactory.n04AD(value);
            }
        }

        public ArrayView BlendMode
        {
            get
            {
                if (this.blendMode != null)
                {
                    return this.blendMode;
                }
                // The view is created only when BM exists. Otherwise null is returned, and the
                // next read checks again.
                PdfDirectObject simple = this.n0318["BM"] as PdfDirectObject;
                if (simple != null)
                {
                    this.blendMode = new ArrayView(this.n0318, "BM", true);
                }
                return this.blendMode;
            }
            set
            {
                // The cache is set first. BM then receives n3C65 indexed by n3C66, both taken from
                // the same view.
                this.blendMode = value;
                this.n0318["BM"] = this.blendMode.n3C65[this.blendMode.n3C66];
            }
        }

        public PdfBaseObject SoftMask
        {
            get
            {
                // Only a dictionary SMask is resolved; a name or an absent entry reads as null.
                // The setter needs a non-null value, because it stores value.n02A4.
                PdfDictionary ssa = this.n0318["SMask"] as PdfDictionary;
                if (ssa == null)
                {
                    return null;
                }
                return (Dalronia.Core.Resources.Get(ssa, typeof(PdfBaseObject)) as PdfBaseObject);
            }
            set
            {
                this.n0318["SMask"] = value.n02A4;
            }
        }

        public double StrokeAlpha
        {
            get
            {
                // CA and ca hold stroke alpha and fill alpha. Each reads as NaN when it is absent
                // or not a PdfReal, so NaN means "not set" rather than a usable alpha.
                PdfReal n = this.n0318["CA"] as PdfReal;
                if (n == null)
                {
                    return double.NaN;
                }
                return n.n02AE;
            }
            set
            {
                this.n0318["CA"] = PdfObjectFactory.n03E3(value);
            }
        }

        public double FillAlpha
        {
            get
            {
                PdfReal n = this.n0318["ca"] as PdfReal;
                if (n == null)
                {
                    return double.NaN;
                }
                return n.n02AE;
            }
            set
            {
                this.n0318["ca"] = PdfObjectFactory.n03E3(value);
            }
        }

        public bool AlphaIsShape
        {
            get
            {
                // An absent AIS reads as false.
                PdfBoolean n = this.n0318["AIS"] as PdfBoolean;
                if (n == null)
                {
                    return false;
                }
                return n.Value;
            }
            set
            {
                this.n0318["AIS"] = PdfObjectFactory.n04AD(value);
            }
        }

        public bool TextKnockout
        {
            get
            {
                // Unlike the other flags here, an absent TK defaults to true.
                PdfBoolean n = this.n0318["TK"] as PdfBoolean;
                if (n == null)
                {
                    return true;
                }
                return n.Value;
            }
            set
            {
                this.n0318["TK"] = PdfObjectFactory.n04AD(value);
            }
        }
    }
}
