/*
 * Holds PDF export settings and saves and loads them through a "pdf-output" config section. The
 * settings cover font handling, image opacity and downsampling, and a conformance level with an
 * ICC-based output condition and profile. Load and Save map the fields onto the fonts, conformance
 * and images property groups. The public properties feed a dynamic property grid, and the
 * attributed handler methods decide which entries are visible, what the output-condition drop-down
 * offers and how its description reads. Set properties in order: Conformance resets the output
 * condition and OutputCondition clears the output profile, so set conformance first, then
 * condition, then profile.
 */
namespace Dalronia.Drawing.Document.PDF
{
    using Dalronia.Drawing.Images;
    using Dalronia.Core;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;

    /// <summary>
    /// Condition lookups go to a private clone of the default ICC store, keyed by profile name, so
    /// changes to one instance's store never reach IccStore.Default or other instances.
    /// </summary>
    internal class PdfExportOptions : ConfigNode
    {
        /// <summary>
        /// Fresh options bound to the given image settings; the fields keep their declared defaults
        /// until Load or a setter changes them.
        /// </summary>
        public PdfExportOptions(ImageSettings image)
        {
            this.imageSettings = image;
            this.iccStore = IccStore.Default.Clone();
        }

        /// <summary>
        /// Same as the single-argument constructor, but also assigns initialConfig as Parent2 on
        /// the base ConfigNode.
        /// </summary>
        public PdfExportOptions(ImageSettings image, PdfExportOptions initialConfig)
        {
            this.imageSettings = image;
            base.Parent2 = initialConfig;
            this.iccStore = IccStore.Default.Clone();
        }

        /// <summary>
        /// This node exposes no named children, so every name lookup yields null.
        /// </summary>
        public override ConfigNode GetChild(string name)
        {
            return null;
        }

        /// <summary>
        /// Each key is read on its own, so a missing, empty or unparsable value leaves that field
        /// at its current value while the other keys still load. Parse errors are swallowed by the
        /// empty catch blocks. The output condition is copied as-is here, without the profile check
        /// that the OutputCondition setter performs.
        /// </summary>
        protected override void Load(ConfigNode.ConfigElement element)
        {
            // The false argument makes GetSection return null instead of creating the section, so
            // a config without "pdf-output" leaves every setting untouched.
            ConfigNode.ConfigElement section = element.GetSection("pdf-output", false);
            if (section != null)
            {
                ConfigNode.ConfigElement group = section.GetPropertyGroup("fonts", false);
                if (group != null)
                {
                    // Each font flag is parsed with UnitConverter.Parse2; a throw only skips that
                    // single key.
                    string value = group["type1"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.type1Fonts = UnitConverter.Parse2(value);
                        }
                        catch
                        {
                        }
                    }
                    value = group["type1-only"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.onlyType1Fonts = UnitConverter.Parse2(value);
                        }
                        catch
                        {
                        }
                    }
                    value = group["subsets"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.makeSubsets = UnitConverter.Parse2(value);
                        }
                        catch
                        {
                        }
                    }
                    value = group["embed"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.embedSystemFonts = UnitConverter.Parse2(value);
                        }
                        catch
                        {
                        }
                    }
                    value = group["embed-always"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.embedSystemFontsAlways = UnitConverter.Parse2(value);
                        }
                        catch
                        {
                        }
                    }
                }
                group = section.GetPropertyGroup("conformance", false);
                if (group != null)
                {
                    // ConformanceHandler.ParseConformance turns the stored level text back into
                    // the enum that Save wrote through ConformanceHandler.ToString.
                    string value = group["level"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.conformance = ConformanceHandler.ParseConformance(value);
                        }
                        catch
                        {
                        }
                    }
                    value = group["output-condition"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.outputCondition = value;
                        }
                        catch
                        {
                        }
                    }
                    value = group["output-profile"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.outputProfile = value;
                        }
                        catch
                        {
                        }
                    }
                }
                group = section.GetPropertyGroup("images", false);
                if (group != null)
                {
                    string value = group["ignore-opacity"];
                    if ((value != null) && (value.Length > 0))
                    {
                        try
                        {
                            this.ignoreImageOpacity = UnitConverter.Parse2(value);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Supplies the grid description for the output condition. An empty, "(custom)" or unknown
        /// name yields the fixed text "Custom output condition"; otherwise the matching store
        /// entry's description is shown.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.output-condition", Member=DynamicTypeDescriptor.PropertyMember.Description)]
        private bool GetOutputConditionDescription(PropertyDescriptor descriptor, out string result)
        {
            if (((this.outputCondition == null) || (this.outputCondition.Length == 0)) || ((this.outputCondition == "(custom)") || !this.iccStore.profilesByName.ContainsKey(this.outputCondition)))
            {
                result = "Custom output condition";
            }
            else
            {
                result = ((IccStore.IccProfileEntry) this.iccStore.profilesByName[this.outputCondition]).description;
            }
            return true;
        }

        /// <summary>
        /// The subsets entry only matters when system fonts are embedded and Type1-only mode is
        /// off, so it is hidden otherwise. It reads the raw onlyType1Fonts field, not the
        /// OnlyType1Fonts property.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="fonts.subsets", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable)]
        private bool IsSubsetsBrowsable(PropertyDescriptor descriptor, out bool result)
        {
            result = this.embedSystemFonts && !this.onlyType1Fonts;
            return true;
        }

        /// <summary>
        /// Embedding system fonts is hidden while Type1-only mode is set in the field.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="fonts.embed", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable)]
        private bool IsEmbedBrowsable(PropertyDescriptor descriptor, out bool result)
        {
            result = !this.onlyType1Fonts;
            return true;
        }

        /// <summary>
        /// Registry name, color space and identifier describe a named profile, so they show only
        /// when the condition is non-empty and not "(custom)". An unknown name still passes this
        /// test, and those getters then return an empty string.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.registry-name", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable), DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.color-space", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable), DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.identifier", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable)]
        private bool IsConditionDetailsBrowsable(PropertyDescriptor descriptor, out bool result)
        {
            result = ((this.outputCondition != null) && (this.outputCondition.Length > 0)) && (this.outputCondition != "(custom)");
            return true;
        }

        /// <summary>
        /// Turns the output condition into a drop-down list fed by GetOutputConditionValues.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.output-condition", ConverterRole=DynamicTypeDescriptor.ConverterMember.GetStandardValuesSupported)]
        private bool GetStandardValuesSupported(PropertyDescriptor descriptor, ITypeDescriptorContext context, out bool result)
        {
            result = true;
            return true;
        }

        /// <summary>
        /// Exclusive values limit the grid to the listed names; the OutputCondition setter also
        /// rejects names the store does not know.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.output-condition", ConverterRole=DynamicTypeDescriptor.ConverterMember.GetStandardValuesExclusive)]
        private bool GetStandardValuesExclusive(PropertyDescriptor descriptor, ITypeDescriptorContext context, out bool result)
        {
            result = true;
            return true;
        }

        /// <summary>
        /// Builds the drop-down as "(custom)" followed by every store profile whose color model
        /// passes IsColorSpaceAllowed for the current conformance. With PDF/X-1a:2003 selected, for
        /// example, RGB profiles are left out and only CMYK names follow "(custom)". Profiles are
        /// listed registry by registry, in store order.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.output-condition", ConverterRole=DynamicTypeDescriptor.ConverterMember.GetStandardValues)]
        public bool GetOutputConditionValues(PropertyDescriptor descriptor, ITypeDescriptorContext context, out ICollection result)
        {
            ArrayList list = new ArrayList();
            list.Add("(custom)");
            foreach (IccStore.IccRegistry registry in this.iccStore.registries)
            {
                foreach (IccStore.IccProfileEntry profile in registry.profiles)
                {
                    if (this.IsColorSpaceAllowed(profile.model))
                    {
                        list.Add(profile.name);
                    }
                }
            }
            result = list;
            return true;
        }

        /// <summary>
        /// Output condition and profile only apply to a non-default conformance level, so both are
        /// hidden when Conformance is PdfBlendMode.Default.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.output-condition", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable), DynamicTypeDescriptor.PropertyHandler(PropertyName="conformance.output-profile", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable)]
        private bool IsConformanceDetailsBrowsable(PropertyDescriptor descriptor, out bool result)
        {
            result = this.conformance != PdfBlendMode.Default;
            return true;
        }

        /// <summary>
        /// The Type1-only switch is visible only while Type1 fonts are enabled, matching the
        /// OnlyType1Fonts getter, which reports false whenever type1Fonts is false.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="fonts.type1-only", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable)]
        private bool IsType1OnlyBrowsable(PropertyDescriptor descriptor, out bool result)
        {
            result = this.type1Fonts;
            return true;
        }

        /// <summary>
        /// Same visibility rule as the subsets entry: system-font embedding must be on and
        /// Type1-only mode off.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="fonts.embed-always", Member=DynamicTypeDescriptor.PropertyMember.IsBrowsable)]
        private bool IsEmbedAlwaysBrowsable(PropertyDescriptor descriptor, out bool result)
        {
            result = this.embedSystemFonts && !this.onlyType1Fonts;
            return true;
        }

        /// <summary>
        /// The fonts entry is a placeholder with a no-op setter. For a string source this handler
        /// returns true with result false; for every other source type it returns false with result
        /// true.
        /// </summary>
        [DynamicTypeDescriptor.PropertyHandler(PropertyName="fonts", ConverterRole=DynamicTypeDescriptor.ConverterMember.CanConvertFrom)]
        private bool CanConvertFonts(PropertyDescriptor descriptor, ITypeDescriptorContext context, Type sourceType, out bool result)
        {
            if (sourceType == typeof(string))
            {
                result = false;
                return true;
            }
            result = true;
            return false;
        }

        /// <summary>
        /// Lowers each resolution to at most MaxImageResolution and returns whether either value
        /// changed. With downsampling off, nothing is touched and the result is false. Example: a
        /// max of 150 with 300 by 100 gives 150 by 100 and returns true; 120 by 100 stays unchanged
        /// and returns false.
        /// </summary>
        public bool ClampToMaxSize(System.Drawing.Image image, ref double horizontalResolution, ref double verticalResolution)
        {
            if (!this.imageSettings.DownsampleImages)
            {
                return false;
            }
            double clampedHorizontal = Math.Min((double) this.imageSettings.MaxImageResolution, horizontalResolution);
            double clampedVertical = Math.Min((double) this.imageSettings.MaxImageResolution, verticalResolution);
            bool flag = ((clampedHorizontal != horizontalResolution) || (clampedVertical != verticalResolution)) ? true : false;
            horizontalResolution = clampedHorizontal;
            verticalResolution = clampedVertical;
            return flag;
        }

        /// <summary>
        /// No bitmap is ever skipped; the result is false for any input.
        /// </summary>
        public bool ShouldIgnoreBitmap(Bitmap bitmap)
        {
            return false;
        }

        /// <summary>
        /// Both color-space queries return PdfLineCap.DeviceRgb whatever the bitmap holds.
        /// </summary>
        public PdfLineCap GetBitmapColorSpace(Bitmap bitmap)
        {
            return PdfLineCap.DeviceRgb;
        }

        public PdfLineCap GetFallbackColorSpace(Bitmap bitmap)
        {
            return PdfLineCap.DeviceRgb;
        }

        /// <summary>
        /// True only for images decoded from JPEG whose pixel format lacks the Indexed flag.
        /// PixelFormat.DontCare is zero, so the mask test checks that the Indexed bit is clear.
        /// </summary>
        public bool IsNonIndexedJpeg(System.Drawing.Image image, Bitmap bitmap)
        {
            return (image.RawFormat.Equals(ImageFormat.Jpeg) && ((image.PixelFormat & PixelFormat.Indexed) == PixelFormat.DontCare));
        }

        /// <summary>
        /// Matches case-insensitively and accepts only "rgb" and "cmyk". CMYK is allowed at every
        /// conformance level. RGB is allowed at every level except PdfX1a2003, so "RGB" under
        /// PDF/X-1a:2003 gives false while "CMYK" gives true. Any other model, such as "gray", is
        /// refused.
        /// </summary>
        private bool IsColorSpaceAllowed(string colorSpace)
        {
            string str;
            if (((str = colorSpace.ToLower()) != null) && ((str == "rgb") || (str == "cmyk")))
            {
                PdfBlendMode n = this.conformance;
                if ((str == "cmyk") || (n != PdfBlendMode.PdfX1a2003))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Font and image flags are always written, using GetOrAdd calls that create missing
        /// sections, groups and properties. The raw fields are stored, so an onlyType1Fonts value
        /// hidden by a false type1Fonts is still saved.
        /// </summary>
        protected override void Save(ConfigNode.ConfigElement element)
        {
            element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("fonts").GetOrAddProperty("type1").Value = UnitConverter.ToString(this.type1Fonts);
            element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("fonts").GetOrAddProperty("type1-only").Value = UnitConverter.ToString(this.onlyType1Fonts);
            element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("fonts").GetOrAddProperty("subsets").Value = UnitConverter.ToString(this.makeSubsets);
            element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("fonts").GetOrAddProperty("embed").Value = UnitConverter.ToString(this.embedSystemFonts);
            element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("fonts").GetOrAddProperty("embed-always").Value = UnitConverter.ToString(this.embedSystemFontsAlways);
            element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("images").GetOrAddProperty("ignore-opacity").Value = UnitConverter.ToString(this.ignoreImageOpacity);
            // Conformance details are written only for a non-zero level. This leaves a default
            // configuration without a conformance group, and Load then keeps the default.
            if (this.conformance != 0)
            {
                element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("conformance").GetOrAddProperty("level").Value = ConformanceHandler.ToString(this.conformance);
                // "(custom)" is never stored; Load and the field default both restore it when the
                // key is absent.
                if (((this.outputCondition != null) && (this.outputCondition.Length > 0)) && (this.outputCondition != "(custom)"))
                {
                    element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("conformance").GetOrAddProperty("output-condition").Value = this.outputCondition;
                }
                if ((this.outputProfile != null) && (this.outputProfile.Length > 0))
                {
                    element.GetOrAddSection("pdf-output").GetOrAddPropertyGroup("conformance").GetOrAddProperty("output-profile").Value = this.outputProfile;
                }
            }
        }

        /// <summary>
        /// RefreshProperties.All makes the grid re-query the browsable handlers after a change, so
        /// the dependent font entries appear or vanish at once.
        /// </summary>
        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="fonts.type1", Group="fonts", Type=DynamicTypeDescriptor.PropertyKind.Boolean), DynamicTypeDescriptor.DisplayName("Use Type1 Fonts"), RefreshProperties(RefreshProperties.All), Description("Allows to use PDF Type1 fonts")]
        public bool Type1Fonts
        {
            get
            {
                return this.type1Fonts;
            }
            set
            {
                this.type1Fonts = value;
            }
        }

        /// <summary>
        /// Expandable placeholder that groups the font entries in the grid; it always reads as an
        /// empty string and ignores writes.
        /// </summary>
        [Category("PDF Output Options"), DynamicTypeDescriptor.DisplayName("Fonts Options"), DynamicTypeDescriptor.DynamicProperty(Key="fonts", Expandable=true), Description("PDF font-related options")]
        private string Fonts
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        /// <summary>
        /// The getter combines both flags, so Type1-only reads as false while Type1 fonts are off,
        /// even if the stored field is true.
        /// </summary>
        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="fonts.type1-only", Group="fonts", Type=DynamicTypeDescriptor.PropertyKind.Boolean), Description("Allows to use only PDF Type1 fonts"), DynamicTypeDescriptor.DisplayName("Use Only Type1 Fonts"), RefreshProperties(RefreshProperties.All)]
        public bool OnlyType1Fonts
        {
            get
            {
                return (this.onlyType1Fonts && this.type1Fonts);
            }
            set
            {
                this.onlyType1Fonts = value;
            }
        }

        /// <summary>
        /// Turning embedding off also clears "embed always", so "always" never stays set while
        /// embedding is disabled through these setters.
        /// </summary>
        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="fonts.embed", Group="fonts", Type=DynamicTypeDescriptor.PropertyKind.Boolean), Description("All used system fonts should be embedded"), DynamicTypeDescriptor.DisplayName("Embed System Fonts"), RefreshProperties(RefreshProperties.All)]
        public bool EmbedSystemFonts
        {
            get
            {
                return this.embedSystemFonts;
            }
            set
            {
                // The assignment inside the condition stores the new value first and then tests
                // it.
                if (!(this.embedSystemFonts = value))
                {
                    this.embedSystemFontsAlways = false;
                }
            }
        }

        /// <summary>
        /// The reverse rule of EmbedSystemFonts: turning "always" on forces embedding on. Turning
        /// it off leaves embedding as it was.
        /// </summary>
        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="fonts.embed-always", Group="fonts", Type=DynamicTypeDescriptor.PropertyKind.Boolean), DynamicTypeDescriptor.DisplayName("Embed System Fonts Always"), RefreshProperties(RefreshProperties.All), Description("All used system fonts must be embedded")]
        public bool EmbedSystemFontsAlways
        {
            get
            {
                return this.embedSystemFontsAlways;
            }
            set
            {
                if (this.embedSystemFontsAlways = value)
                {
                    this.embedSystemFonts = true;
                }
            }
        }

        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="fonts.subsets", Group="fonts", Type=DynamicTypeDescriptor.PropertyKind.Boolean), DynamicTypeDescriptor.DisplayName("Make Subsets"), Description("Make subsets for system fonts")]
        public bool MakeSubsets
        {
            get
            {
                return this.makeSubsets;
            }
            set
            {
                this.makeSubsets = value;
            }
        }

        /// <summary>
        /// Expandable placeholder grouping the image entries; it returns an empty string and
        /// ignores writes.
        /// </summary>
        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="images", Expandable=true), DynamicTypeDescriptor.DisplayName("Images Options"), Description("PDF image-related options")]
        private string Images
        {
            get
            {
                return "";
            }
            set
            {
            }
        }

        [Category("PDF Output Options"), DynamicTypeDescriptor.DynamicProperty(Key="image.ignore-opacity", Group="images", Type=DynamicTypeDescriptor.PropertyKind.Boolean), Description("Ignores opacity in images."), DynamicTypeDescriptor.DisplayName("Ignore Image Opacity")]
        public bool IgnoreImageOpacity
        {
            get
            {
                return this.ignoreImageOpacity;
            }
            set
            {
                this.ignoreImageOpacity = value;
            }
        }

        /// <summary>
        /// The EnumValue attributes give the grid its display names for the five conformance
        /// levels. RefreshProperties.All re-evaluates condition visibility and the filtered
        /// drop-down after a change.
        /// </summary>
        [Category("Conformance"), DynamicTypeDescriptor.EnumValue("PDF/X-3:2003", PdfBlendMode.PdfX32003, 2), DynamicTypeDescriptor.EnumValue("PDF/A-1a", PdfBlendMode.PdfA1a, 3), DynamicTypeDescriptor.EnumValue("(default)", PdfBlendMode.Default, 0), DynamicTypeDescriptor.DynamicProperty(Key="conformance", Expandable=true, Type=DynamicTypeDescriptor.PropertyKind.Enum), DynamicTypeDescriptor.EnumValue("PDF/X-1a:2003", PdfBlendMode.PdfX1a2003, 1), DynamicTypeDescriptor.EnumValue("PDF/A-1b", PdfBlendMode.PdfA1b, 4), DynamicTypeDescriptor.StandardValues(true), RefreshProperties(RefreshProperties.All), Description("The conformance level of the PDF output."), DynamicTypeDescriptor.DisplayName("PDF Conformance Level")]
        public PdfBlendMode Conformance
        {
            get
            {
                return this.conformance;
            }
            set
            {
                // The security check runs before any field changes.
                CheckSecurity();
                this.conformance = value;
                // A new level can change which color models are allowed, so the previous condition
                // is dropped in favour of "(custom)".
                this.outputCondition = "(custom)";
            }
        }

        /// <summary>
        /// Shown as a drop-down; its detail entries (color space, registry, identifier) are nested
        /// under this key as their group.
        /// </summary>
        [Category("Conformance"), DynamicTypeDescriptor.DynamicProperty(Key="conformance.output-condition", Group="conformance", Expandable=true, Type=DynamicTypeDescriptor.PropertyKind.Enum), Description("Output condition which should be used for a given PDF conformance level."), DynamicTypeDescriptor.DisplayName("Output Condition")]
        public string OutputCondition
        {
            get
            {
                return this.outputCondition;
            }
            set
            {
                // Null, empty and the bare word "custom" all normalize to "(custom)", so callers
                // can clear the condition in any of these ways.
                if (((value == null) || (value.Length == 0)) || (value == "custom"))
                {
                    value = "(custom)";
                }
                // A named condition must exist in this instance's ICC store; otherwise
                // ArgumentException is thrown and neither field changes.
                if ((value != "(custom)") && !this.iccStore.profilesByName.ContainsKey(value))
                {
                    throw new ArgumentException("Unknown output condition.");
                }
                this.outputCondition = value;
                // A previously chosen profile may not match the new condition's color model, so it
                // is cleared; set OutputProfile after the condition.
                this.outputProfile = "";
            }
        }

        /// <summary>
        /// Path to an ICC profile; it is opened and parsed on assignment so a mismatching color
        /// space is rejected immediately.
        /// </summary>
        [Category("Conformance"), Description("Full path to ICC profile for the given PDF conformance."), DynamicTypeDescriptor.DisplayName("Output Profile"), DynamicTypeDescriptor.DynamicProperty(Key="conformance.output-profile", Group="conformance", Type=DynamicTypeDescriptor.PropertyKind.String)]
        public string OutputProfile
        {
            get
            {
                return this.outputProfile;
            }
            set
            {
                // An empty or null value skips all checks and simply clears the profile.
                if ((value != null) && (value.Length > 0))
                {
                    using (Source source = Source.Create(value))
                    {
                        using (Stream stream = source.OpenStream(new ProgressTracker()))
                        {
                            IccProfile ne = new IccProfile(stream);
                            // With a known named condition, the profile's color space must equal
                            // that condition's model exactly. Without one, the profile only has to
                            // pass IsColorSpaceAllowed for the current conformance.
                            if ((((this.outputCondition != null) && (this.outputCondition.Length > 0)) && (this.outputCondition != "(custom)")) && this.iccStore.profilesByName.ContainsKey(this.outputCondition))
                            {
                                if (ne.ColorSpace != ((IccStore.IccProfileEntry) this.iccStore.profilesByName[this.outputCondition]).model)
                                {
                                    throw new ArgumentException("ColorSpace of specified profile doesn't correspond current output condition.");
                                }
                            }
                            else if (!this.IsColorSpaceAllowed(ne.ColorSpace))
                            {
                                throw new ArgumentException("ColorSpace of specified profile doesn't correspond current conformance level.");
                            }
                        }
                    }
                }
                // Reached only after validation passed or was skipped; any throw above leaves the
                // old profile in place.
                this.outputProfile = value;
            }
        }

        /// <summary>
        /// Read-only detail under the output condition. It is empty for custom or unknown names,
        /// otherwise the store entry's color model.
        /// </summary>
        [DynamicTypeDescriptor.DisplayName("Color Space"), DynamicTypeDescriptor.DynamicProperty(Key="conformance.color-space", Group="conformance.output-condition", Type=DynamicTypeDescriptor.PropertyKind.String)]
        private string ColorSpace
        {
            get
            {
                if (((this.outputCondition == null) || (this.outputCondition.Length == 0)) || ((this.outputCondition == "(custom)") || !this.iccStore.profilesByName.ContainsKey(this.outputCondition)))
                {
                    return "";
                }
                return ((IccStore.IccProfileEntry) this.iccStore.profilesByName[this.outputCondition]).model;
            }
        }

        /// <summary>
        /// Same lookup as the description handler, but returns an empty string instead of "Custom
        /// output condition" when no named profile matches.
        /// </summary>
        internal string ConditionDescription
        {
            get
            {
                if (((this.outputCondition == null) || (this.outputCondition.Length == 0)) || ((this.outputCondition == "(custom)") || !this.iccStore.profilesByName.ContainsKey(this.outputCondition)))
                {
                    return "";
                }
                return ((IccStore.IccProfileEntry) this.iccStore.profilesByName[this.outputCondition]).description;
            }
        }

        /// <summary>
        /// Name of the registry that holds the selected profile; empty when no named profile
        /// matches.
        /// </summary>
        [DynamicTypeDescriptor.DynamicProperty(Key="conformance.registry-name", Group="conformance.output-condition", Type=DynamicTypeDescriptor.PropertyKind.String), DynamicTypeDescriptor.DisplayName("Registry Name")]
        internal string RegistryName
        {
            get
            {
                if (((this.outputCondition == null) || (this.outputCondition.Length == 0)) || ((this.outputCondition == "(custom)") || !this.iccStore.profilesByName.ContainsKey(this.outputCondition)))
                {
                    return "";
                }
                return ((IccStore.IccProfileEntry) this.iccStore.profilesByName[this.outputCondition]).registry.Name;
            }
        }

        /// <summary>
        /// Identifier of the selected store entry; empty for custom or unknown conditions.
        /// </summary>
        [DynamicTypeDescriptor.DynamicProperty(Key="conformance.identifier", Group="conformance.output-condition", Type=DynamicTypeDescriptor.PropertyKind.String), DynamicTypeDescriptor.DisplayName("Identifier")]
        internal string Identifier
        {
            get
            {
                if (((this.outputCondition == null) || (this.outputCondition.Length == 0)) || ((this.outputCondition == "(custom)") || !this.iccStore.profilesByName.ContainsKey(this.outputCondition)))
                {
                    return "";
                }
                return ((IccStore.IccProfileEntry) this.iccStore.profilesByName[this.outputCondition]).Id;
            }
        }

        private static void CheckSecurity()
        {
            Security.Invoke("k", new object[0]);
        }

        /// <summary>
        /// Per-instance clone of IccStore.Default, made in both constructors; every condition
        /// lookup and the drop-down list read from it.
        /// </summary>
        private IccStore iccStore;
        /// <summary>
        /// Font defaults: Type1 fonts, subsetting and embedding (including "always") start on,
        /// Type1-only starts off.
        /// </summary>
        private bool type1Fonts = true;
        private bool onlyType1Fonts;
        private bool makeSubsets = true;
        private bool embedSystemFonts = true;
        private bool embedSystemFontsAlways = true;
        /// <summary>
        /// Starts at the enum's zero value, which Save treats as "do not write conformance".
        /// </summary>
        private PdfBlendMode conformance;
        /// <summary>
        /// "(custom)" is the sentinel for "no named ICC condition"; every lookup checks for it
        /// before consulting the store.
        /// </summary>
        private string outputCondition = "(custom)";
        /// <summary>
        /// Starts null; the getters and Save treat null like an empty path.
        /// </summary>
        private string outputProfile;
        private ImageSettings imageSettings;
        private bool ignoreImageOpacity;
    }
}
