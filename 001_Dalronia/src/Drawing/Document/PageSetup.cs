/*
 * Holds a page's size and its four crop margins, each as a number in points plus the unit it is
 * shown and saved in. Load and Save move these pairs to and from a "page" config section through
 * UnitConverter. The Src* attributes on the properties give a designer grid the conversion factor
 * of each unit, and Crops joins the four margins into one summary line. PageSetupConverter turns
 * an instance into the name of a preset format, or back, by comparing against the fresh objects
 * GetFormat builds. The field defaults are the same numbers as the "A4" preset, so a new instance
 * shows as "A4" in the converter.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using Dalronia;
using Dalronia.Core;
using PropertyKind = Dalronia.Core.DynamicTypeDescriptor.PropertyKind;
using ConverterMember = Dalronia.Core.DynamicTypeDescriptor.ConverterMember;

namespace Dalronia.Drawing.Document {
    [TypeConverter(typeof(PageSetup.PageSetupConverter))]
    internal class PageSetup : Dalronia.Core.ConfigNode {
        #region Fields
        /// <summary>
        /// Every length field is in points; the matching units field only picks the unit used for
        /// display and saving. 595.275590551181 is 210 * 72 / 25.4, the factor declared for "mm".
        /// </summary>
        private double width = 595.275590551181;
        private string widthUnits = "cm";

        private double height = 841.8897637795276;
        private string heightUnits = "cm";

        /// <summary>
        /// 11.1645 is 15 * 0.7443 and 7.443 is 10 * 0.7443, so with the "px" factor the default
        /// crops show as 15px top and bottom and 10px left and right.
        /// </summary>
        private double cropTop = 11.1645;
        private string cropTopUnits = "px";

        private double cropRight = 7.443;
        private string cropRightUnits = "px";

        private double cropBottom = 11.1645;
        private string cropBottomUnits = "px";

        private double cropLeft = 7.443;
        private string cropLeftUnits = "px";
        #endregion Fields
        #region Constructors
        public PageSetup() {
        }

        /// <summary>
        /// The parent is stored through the base class's Parent2.
        /// </summary>
        public PageSetup(PageSetup parent) {
            Parent2 = parent;
        }
        #endregion Constructors
        #region Creator methods
        /// <summary>
        /// A page setup has no child nodes, so any name yields null.
        /// </summary>
        public override Dalronia.Core.ConfigNode GetChild(string name) {
            return null;
        }

        #endregion Creator methods
        #region Load / Save
        /// <summary>
        /// Each key is read only when its text is non-empty, so a missing or blank entry keeps the
        /// current value. Parse returns points and writes the unit it found into the units field
        /// through its out parameter. A value Parse cannot read, or that a property setter rejects,
        /// is dropped by the empty catch, and loading goes on with the next key.
        /// </summary>
        protected override void Load(Dalronia.Core.ConfigNode.ConfigElement element) {
            Dalronia.Core.ConfigNode.ConfigElement page = element.GetSection("page", false);
            // With no "page" section the object keeps all its current values.
            if (page != null) {
                string s;
                s = page["width"];
                if (s.Length > 0) {
                    try {
                        // Going through Width rather than the field applies the 0.1 to 100000
                        // point range check.
                        Width = Dalronia.Core.UnitConverter.Parse(s, out widthUnits);
                    } catch { }
                }
                s = page["height"];
                if (s.Length > 0) {
                    try {
                        Height = Dalronia.Core.UnitConverter.Parse(s, out heightUnits);
                    } catch { }
                }
                // The crop properties have no range check, so any parsed value is accepted,
                // negative ones included.
                s = page["crop-top"];
                if (s.Length > 0) {
                    try {
                        CropTop = Dalronia.Core.UnitConverter.Parse(s, out cropTopUnits);
                    } catch { }
                }
                s = page["crop-right"];
                if (s.Length > 0) {
                    try {
                        CropRight = Dalronia.Core.UnitConverter.Parse(s, out cropRightUnits);
                    } catch { }
                }
                s = page["crop-bottom"];
                if (s.Length > 0) {
                    try {
                        CropBottom = Dalronia.Core.UnitConverter.Parse(s, out cropBottomUnits);
                    } catch { }
                }
                s = page["crop-left"];
                if (s.Length > 0) {
                    try {
                        CropLeft = Dalronia.Core.UnitConverter.Parse(s, out cropLeftUnits);
                    } catch { }
                }
            }
        }

        /// <summary>
        /// Writes all six keys on every save, pairing each point value with its stored unit so that
        /// Load gets the same unit back. GetOrAddSection is called once per key, so the first call
        /// creates the "page" section and the later ones reuse it.
        /// </summary>
        protected override void Save(Dalronia.Core.ConfigNode.ConfigElement element) {
            element.GetOrAddSection("page").GetOrAddProperty("width").Value = Dalronia.Core.UnitConverter.ToString(width, widthUnits);
            element.GetOrAddSection("page").GetOrAddProperty("height").Value = Dalronia.Core.UnitConverter.ToString(height, heightUnits);
            element.GetOrAddSection("page").GetOrAddProperty("crop-top").Value = Dalronia.Core.UnitConverter.ToString(cropTop, cropTopUnits);
            element.GetOrAddSection("page").GetOrAddProperty("crop-right").Value = Dalronia.Core.UnitConverter.ToString(cropRight, cropRightUnits);
            element.GetOrAddSection("page").GetOrAddProperty("crop-bottom").Value = Dalronia.Core.UnitConverter.ToString(cropBottom, cropBottomUnits);
            element.GetOrAddSection("page").GetOrAddProperty("crop-left").Value = Dalronia.Core.UnitConverter.ToString(cropLeft, cropLeftUnits);
        }
        #endregion
        #region Methods
        /// <summary>
        /// Copies raw fields, including units, without running the setters, so no range check
        /// applies. A null source leaves this object unchanged.
        /// </summary>
        public void CopyFrom(PageSetup source) {
            if (source != null) {
                width = source.width;
                widthUnits = source.widthUnits;
                height = source.height;
                heightUnits = source.heightUnits;
                cropTop = source.cropTop;
                cropTopUnits = source.cropTopUnits;
                cropRight = source.cropRight;
                cropRightUnits = source.cropRightUnits;
                cropBottom = source.cropBottom;
                cropBottomUnits = source.cropBottomUnits;
                cropLeft = source.cropLeft;
                cropLeftUnits = source.cropLeftUnits;
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// Each SrcUnit gives the points in one unit: "mm" 72 / 25.4 ≈ 2.835, "cm" 72 / 2.54 ≈
        /// 28.35, "in" 72, "px" 0.7443. FormatLength divides by the same numbers, so the two lists
        /// must change together.
        /// </summary>
        [SrcInfo(Key = "width", Type = PropertyKind.Length)]
        [SrcUnit("pt", 1)]
        [SrcUnit("mm", 72 / 25.4)]
        [SrcUnit("cm", 72 / 2.54)]
        [SrcUnit("in", 72)]
        [SrcUnit("px", 0.7443)]
        [SrcPropertyControl("width.units")]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Page Width"), Description("Default width of page.")]
        public double Width {
            get { return width; }
            set {
                // The negated form also rejects NaN, since every comparison with NaN is false. The
                // limits are in points, whatever unit is shown.
                if (!(value >= 0.1)) {
                    throw new ArgumentException("Page width must be non-less than 0.1pt.");
                }
                if (!(value <= 100000)) {
                    throw new ArgumentException("Page width must be non-greater than 100000pt.");
                }
                width = value;
            }
        }

        /// <summary>
        /// Hidden from the grid; the SrcPropertyControl link on Width reaches this unit through its
        /// "width.units" key.
        /// </summary>
        [SrcInfo(Key = "width.units")]
        [Browsable(false)]
        private string WidthUnits {
            get { return widthUnits; }
            set { widthUnits = value; }
        }

        /// <summary>
        /// Uses the same unit factors and the same 0.1 to 100000 point limits as Width.
        /// </summary>
        [SrcInfo(Key = "height", Type = PropertyKind.Length)]
        [SrcUnit("pt", 1)]
        [SrcUnit("mm", 72 / 25.4)]
        [SrcUnit("cm", 72 / 2.54)]
        [SrcUnit("in", 72)]
        [SrcUnit("px", 0.7443)]
        [SrcPropertyControl("height.units")]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Page Height"), Description("Default height of page.")]
        public double Height {
            get { return height; }
            set {
                if (!(value >= 0.1)) {
                    throw new ArgumentException("Page height must be non-less than 0.1pt.");
                }
                if (!(value <= 100000)) {
                    throw new ArgumentException("Page height must be non-greater than 100000pt.");
                }
                height = value;
            }
        }

        [SrcInfo(Key = "height.units")]
        [Browsable(false)]
        private string HeightUnits {
            get { return heightUnits; }
            set { heightUnits = value; }
        }

        /// <summary>
        /// Belongs to the "crop" group that the Crops summary reads. RefreshProperties.Repaint
        /// makes the grid redraw after an edit, so that summary shows the new margin.
        /// </summary>
        [SrcInfo(Key = "crop-top", Group = "crop", Type = PropertyKind.Length)]
        [SrcUnit("pt", 1)]
        [SrcUnit("mm", 72 / 25.4)]
        [SrcUnit("cm", 72 / 2.54)]
        [SrcUnit("in", 72)]
        [SrcUnit("px", 0.7443)]
        [SrcPropertyControl("crop-top.units")]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Crop Top"), Description("Default crop-top of page.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public double CropTop {
            get { return cropTop; }
            set { cropTop = value; }
        }

        [SrcInfo(Key = "crop-top.units")]
        [Browsable(false)]
        private string CropTopUnits {
            get { return cropTopUnits; }
            set { cropTopUnits = value; }
        }

        [SrcInfo(Key = "crop-right", Group = "crop", Type = PropertyKind.Length)]
        [SrcUnit("pt", 1)]
        [SrcUnit("mm", 72 / 25.4)]
        [SrcUnit("cm", 72 / 2.54)]
        [SrcUnit("in", 72)]
        [SrcUnit("px", 0.7443)]
        [SrcPropertyControl("crop-right.units")]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Crop Right"), Description("Default crop-right of page.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public double CropRight {
            get { return cropRight; }
            set { cropRight = value; }
        }

        [SrcInfo(Key = "crop-right.units")]
        [Browsable(false)]
        private string CropRightUnits {
            get { return cropRightUnits; }
            set { cropRightUnits = value; }
        }

        [SrcInfo(Key = "crop-bottom", Group = "crop", Type = PropertyKind.Length)]
        [SrcUnit("pt", 1)]
        [SrcUnit("mm", 72 / 25.4)]
        [SrcUnit("cm", 72 / 2.54)]
        [SrcUnit("in", 72)]
        [SrcUnit("px", 0.7443)]
        [SrcPropertyControl("crop-bottom.units")]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Crop Bottom"), Description("Default crop-bottom of page.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public double CropBottom {
            get { return cropBottom; }
            set { cropBottom = value; }
        }

        [SrcInfo(Key = "crop-bottom.units")]
        [Browsable(false)]
        private string CropBottomUnits {
            get { return cropBottomUnits; }
            set { cropBottomUnits = value; }
        }

        [SrcInfo(Key = "crop-left", Group = "crop", Type = PropertyKind.Length)]
        [SrcUnit("pt", 1)]
        [SrcUnit("mm", 72 / 25.4)]
        [SrcUnit("cm", 72 / 2.54)]
        [SrcUnit("in", 72)]
        [SrcUnit("px", 0.7443)]
        [SrcPropertyControl("crop-left.units")]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Crop Left"), Description("Default crop-left of page.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public double CropLeft {
            get { return cropLeft; }
            set { cropLeft = value; }
        }

        [SrcInfo(Key = "crop-left.units")]
        [Browsable(false)]
        private string CropLeftUnits {
            get { return cropLeftUnits; }
            set { cropLeftUnits = value; }
        }

        /// <summary>
        /// Turns a point value into the given unit by dividing by that unit's points-per-unit
        /// factor, then adds the unit name. Any unit not listed, including "pt", leaves the value
        /// as it is. Example: 11.1645 with "px" gives 11.1645 / 0.7443 = 15, and the text is "15"
        /// plus "px".
        /// </summary>
        private string FormatLength(double value, string units) {
            switch (units) {
                case "mm":
                    value /= 72 / 25.4;
                    break;
                case "cm":
                    value /= 72 / 2.54;
                    break;
                case "in":
                    value /= 72;
                    break;
                case "px":
                    value /= 0.7443;
                    break;
            }
            return Dalronia.Core.UnitConverter.ToString(value, 2) + units;
        }

        /// <summary>
        /// Builds a CSS-style shorthand from the formatted margins. It compares the formatted
        /// strings, so two margins count as equal when their texts match, unit suffix included.
        /// </summary>
        [SrcInfo(Key = "crop", Expandable = true)]
        [Category("Page Setup"), DynamicTypeDescriptor.DisplayName("Page Crops"), Description("Default crops of page.")]
        private string Crops {
            get {
                string t = FormatLength(cropTop, cropTopUnits);
                string r = FormatLength(cropRight, cropRightUnits);
                string b = FormatLength(cropBottom, cropBottomUnits);
                string l = FormatLength(cropLeft, cropLeftUnits);
                // Trace with the defaults, t = "15px", r = "10px", b = "15px", l = "10px": l
                // equals r and t equals b, but t differs from r, so the result is "15px 10px". All
                // four equal gives one value. Left equal to right gives three values. Otherwise
                // all four are listed.
                if (l == r) {
                    if (t == b) {
                        if (t == r) {
                            return t;
                        } else {
                            return string.Format("{0} {1}", t, r);
                        }
                    } else {
                        return string.Format("{0} {1} {2}", t, r, b);
                    }
                } else {
                    return string.Format("{0} {1} {2} {3}", t, r, b, l);
                }
            }
            set {
            }
        }

        /// <summary>
        /// Registered for the "crop" property in the CanConvertFrom role. For a string source it
        /// answers true itself and sets callBase false so the default answer is skipped. For any
        /// other type it returns false with callBase true, which leaves the decision to the default
        /// converter.
        /// </summary>
        [SrcCancelConversion(PropertyName = "crop", ConverterRole = ConverterMember.CanConvertFrom)]
        private bool CanConvertCropFrom(PropertyDescriptor property, ITypeDescriptorContext context,
                Type sourceType, out bool callBase) {
            if (sourceType == typeof(string)) {
                callBase = false;
                return true;
            } else {
                callBase = true;
                return false;
            }
        }
        #endregion
        #region Page Formats
        /// <summary>
        /// Lets a designer show a PageSetup as a preset name and pick from the preset list, while
        /// ExpandableObjectConverter still lets it expand into its properties.
        /// </summary>
        internal class PageSetupConverter : ExpandableObjectConverter {
            public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) {
                if (destinationType == typeof(string)) {
                    return true;
                } else {
                    return base.CanConvertTo(context, destinationType);
                }
            }

            /// <summary>
            /// Tries each preset in GetFormatNames order and returns the first whose six lengths
            /// all lie within 0.001 point of the value's. Units are not compared, so a setup that
            /// differs from a preset only in display units still gets the preset's name. A setup
            /// that matches no preset, or a value that is not a PageSetup, gives an empty string.
            /// </summary>
            public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) {
                if (destinationType == typeof(string)) {
                    PageSetup pageSetup = value as PageSetup;
                    if (pageSetup != null) {
                        foreach (string name in PageSetup.GetFormatNames()) {
                            PageSetup pg = PageSetup.GetFormat(name);
                            if (Math.Abs(pg.width - pageSetup.width) < 0.001
                                    && Math.Abs(pg.height - pageSetup.height) < 0.001
                                    && Math.Abs(pg.cropTop - pageSetup.cropTop) < 0.001
                                    && Math.Abs(pg.cropRight - pageSetup.cropRight) < 0.001
                                    && Math.Abs(pg.cropBottom - pageSetup.cropBottom) < 0.001
                                    && Math.Abs(pg.cropLeft - pageSetup.cropLeft) < 0.001) {
                                return name;
                            }
                        }
                    }
                    return string.Empty;
                } else {
                    return base.ConvertTo(context, culture, value, destinationType);
                }
            }

            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) {
                if (sourceType == typeof(string)) {
                    return true;
                } else {
                    return base.CanConvertFrom(context, sourceType);
                }
            }

            /// <summary>
            /// The name lookup is an exact, case-sensitive match in GetFormat, so an unknown string
            /// converts to null.
            /// </summary>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) {
                if (value is string) {
                    return PageSetup.GetFormat(value as string);
                } else {
                    return base.ConvertFrom(context, culture, value);
                }
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context) {
                return true;
            }

            /// <summary>
            /// Returning true limits the choice to the preset list, so the grid offers no free-text
            /// entry.
            /// </summary>
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context) {
                return true;
            }

            /// <summary>
            /// Every call builds new PageSetup objects, one per name, in GetFormatNames order.
            /// </summary>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) {
                ArrayList al = new ArrayList();
                foreach (string name in PageSetup.GetFormatNames()) {
                    al.Add(PageSetup.GetFormat(name));
                }
                return new StandardValuesCollection(al);
            }
        }

        /// <summary>
        /// Builds a new instance on each call, so a caller can change the result without affecting
        /// any other preset. The object initializer sets fields directly, so the Width and Height
        /// checks are skipped. Unknown names, including null, give null.
        /// </summary>
        static private PageSetup GetFormat(string name) {
            switch (name) {
                case "A3":
                    return new PageSetup() {
                        width = 841.8897637795276,
                        widthUnits = "cm",
                        height = 1190.551181102362,
                        heightUnits = "cm",
                        cropTop = 11.1645,
                        cropTopUnits = "px",
                        cropRight = 7.443,
                        cropRightUnits = "px",
                        cropBottom = 11.1645,
                        cropBottomUnits = "px",
                        cropLeft = 7.443,
                        cropLeftUnits = "px"
                    };
                case "A4":
                    return new PageSetup() {
                        width = 595.275590551181,
                        widthUnits = "cm",
                        height = 841.8897637795276,
                        heightUnits = "cm",
                        cropTop = 11.1645,
                        cropTopUnits = "px",
                        cropRight = 7.443,
                        cropRightUnits = "px",
                        cropBottom = 11.1645,
                        cropBottomUnits = "px",
                        cropLeft = 7.443,
                        cropLeftUnits = "px"
                    };
                case "A5":
                    return new PageSetup() {
                        width = 420.9448818897638,
                        widthUnits = "cm",
                        height = 595.275590551181,
                        heightUnits = "cm",
                        cropTop = 11.1645,
                        cropTopUnits = "px",
                        cropRight = 7.443,
                        cropRightUnits = "px",
                        cropBottom = 11.1645,
                        cropBottomUnits = "px",
                        cropLeft = 7.443,
                        cropLeftUnits = "px"
                    };
                case "B5":
                    return new PageSetup() {
                        width = 515.9055118110235,
                        widthUnits = "cm",
                        height = 729.0708661417323,
                        heightUnits = "cm",
                        cropTop = 11.1645,
                        cropTopUnits = "px",
                        cropRight = 7.443,
                        cropRightUnits = "px",
                        cropBottom = 11.1645,
                        cropBottomUnits = "px",
                        cropLeft = 7.443,
                        cropLeftUnits = "px"
                    };
                // Ledger and Legal have zero crops, while every other preset uses the default 15px
                // and 10px margins.
                case "Ledger":
                    return new PageSetup() {
                        width = 790.8661417322834,
                        widthUnits = "cm",
                        height = 1224.5669291338584,
                        heightUnits = "cm",
                        cropTop = 0,
                        cropTopUnits = "px",
                        cropRight = 0,
                        cropRightUnits = "px",
                        cropBottom = 0,
                        cropBottomUnits = "px",
                        cropLeft = 0,
                        cropLeftUnits = "px"
                    };
                // Letter is 8.5 by 11 inches at 72 points per inch, stored as 612 by 792 points
                // with "in" as its unit.
                case "Letter":
                    return new PageSetup() {
                        width = 612,
                        widthUnits = "in",
                        height = 792,
                        heightUnits = "in",
                        cropTop = 11.1645,
                        cropTopUnits = "px",
                        cropRight = 7.443,
                        cropRightUnits = "px",
                        cropBottom = 11.1645,
                        cropBottomUnits = "px",
                        cropLeft = 7.443,
                        cropLeftUnits = "px"
                    };
                case "Legal":
                    return new PageSetup() {
                        width = 612,
                        widthUnits = "in",
                        height = 1008,
                        heightUnits = "in",
                        cropTop = 0,
                        cropTopUnits = "px",
                        cropRight = 0,
                        cropRightUnits = "px",
                        cropBottom = 0,
                        cropBottomUnits = "px",
                        cropLeft = 0,
                        cropLeftUnits = "px"
                    };
                default:
                    return null;
            }
        }

        /// <summary>
        /// This list sets the order in which ConvertTo tries presets and the order of the standard
        /// values. Every name here must have a case in GetFormat, or GetStandardValues adds a null
        /// entry.
        /// </summary>
        static private string[] GetFormatNames() {
            return new string[] { "A3", "A4", "A5", "B5", "Letter", "Ledger", "Legal" };
        }
        #endregion Page Formats
    }
}
