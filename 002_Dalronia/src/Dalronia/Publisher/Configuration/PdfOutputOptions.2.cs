/*
 * Keeps the "pdf-output" settings section. Each public property reads and writes its value through
 * a shared static descriptor, with this instance as the owner of the value. The conformance level
 * is stored as text and turned back into a ConfigurationPreset through ConformanceToString and
 * ParseConformance. The image helpers read downsampling and DPI from the FormattingContext passed
 * to the constructor.
 */
using System;
using System.Collections.Generic;
using Dalronia.Drawing;
using IDrawingSurface = Dalronia.Drawing.IImageResource;

namespace Dalronia.Publisher.Configuration
{
    public class PdfOutputOptions : ConfigSection
    {
        /// <summary>
        /// The static descriptors hold no values; GetValue(this) and SetValue(this, ...) keep each
        /// setting on this section instance.
        /// </summary>
        public bool UseStandardType1Fonts { get { return useStdType1Property.GetValue(this); } set { useStdType1Property.SetValue(this, value); } }
        public bool UseStandardType1OnlyFonts { get { return useStdType1OnlyProperty.GetValue(this); } set { useStdType1OnlyProperty.SetValue(this, value); } }
        public bool IgnoreImageOpacity { get { return ignoreOpacityProperty.GetValue(this); } set { ignoreOpacityProperty.SetValue(this, value); } }
        public string IccProfile { get { return iccProfileProperty.GetValue(this); } set { iccProfileProperty.SetValue(this, value); } }
        public string RegistryName { get { return registryNameProperty.GetValue(this); } set { registryNameProperty.SetValue(this, value); } }
        /// <summary>
        /// The getter parses the stored text, so a stored string outside the seven known labels
        /// makes this property throw ArgumentOutOfRangeException.
        /// </summary>
        public ConfigurationPreset ConformanceLevel
        {
            get { return ParseConformance(conformanceLevelProperty.GetValue(this)); }
            set { conformanceLevelProperty.SetValue(this, ConformanceToString(value)); }
        }
        public bool UseEncoding { get { return useEncodingProperty.GetValue(this); } set { useEncodingProperty.SetValue(this, value); } }

        /// <summary>
        /// Gives the exact labels that ParseConformance accepts, so the two methods must be changed
        /// together; any enum value without a case throws.
        /// </summary>
        public static string ConformanceToString(ConfigurationPreset value)
        {
            switch (value)
            {
                case ConfigurationPreset.Default: return "default";
                case ConfigurationPreset.PdfX1a2001: return "PDF/X-1a 2001";
                case ConfigurationPreset.PdfX1a2003: return "PDF/X-1a 2003";
                case ConfigurationPreset.PdfX32002: return "PDF/X-3 2002";
                case ConfigurationPreset.PdfX32003: return "PDF/X-3 2003";
                case ConfigurationPreset.PdfA1a: return "PDF/A-1a";
                case ConfigurationPreset.PdfA1b: return "PDF/A-1b";
                default:
                    throw new ArgumentOutOfRangeException("conformance");
            }
        }
        /// <summary>
        /// Matching is exact and case-sensitive, so "pdf/a-1b" or text with extra spaces throws
        /// rather than falling back to Default.
        /// </summary>
        public static ConfigurationPreset ParseConformance(string text)
        {
            if (text == "default")
                return ConfigurationPreset.Default;
            else if (text == "PDF/X-1a 2001")
                return ConfigurationPreset.PdfX1a2001;
            else if (text == "PDF/X-1a 2003")
                return ConfigurationPreset.PdfX1a2003;
            else if (text == "PDF/X-3 2002")
                return ConfigurationPreset.PdfX32002;
            else if (text == "PDF/X-3 2003")
                return ConfigurationPreset.PdfX32003;
            else if (text == "PDF/A-1a")
                return ConfigurationPreset.PdfA1a;
            else if (text == "PDF/A-1b")
                return ConfigurationPreset.PdfA1b;
            else
                throw new ArgumentOutOfRangeException("");
        }
        /// <summary>
        /// Builds the registry name choices with "custom" at index 0, followed by every profile
        /// name in IccStore.Default, copied from index 1 in the order the dictionary lists its
        /// keys.
        /// </summary>
        private static string[] GetRegistryNames()
        {
            // The array takes one extra slot for "custom", so the copy from index 1 fills it
            // exactly.
            var registries = new string[Dalronia.Pdf.IccStore.Default.ProfilesByName.Count + 1];
            registries[0] = "custom";
            Dalronia.Pdf.IccStore.Default.ProfilesByName.Keys.CopyTo(registries, 1);
            return registries;
        }

        /// <summary>
        /// AllProperties leaves out icc-profile and registry-name, which are reached as children of
        /// conformance-level, while SerializedProperties lists all seven so that they are still
        /// saved.
        /// </summary>
        protected override ConfigProperty[] AllProperties { get { return allProperties; } }
        protected override ConfigProperty[] SerializedProperties { get { return serializedProperties; } }

        private readonly PdfSecurity security;
        private readonly FormattingContext formatting;

        /// <summary>
        /// Both constructors name the section "pdf-output"; the second one also attaches it to a
        /// parent section.
        /// </summary>
        public PdfOutputOptions(PdfSecurity security, FormattingContext formatting)
            : base("pdf-output")
        {
            this.security = security;
            this.formatting = formatting;
        }

        public PdfOutputOptions(PdfSecurity security, FormattingContext formatting, ConfigSection parent)
            : base("pdf-output", parent)
        {
            this.security = security;
            this.formatting = formatting;
        }

        public PdfSecurity Security { get { return security; } }
        /// <summary>
        /// ImageSettings returns the same FormattingContext that TryLimitImageResolution reads.
        /// </summary>
        public FormattingContext ImageSettings { get { return formatting; } }

        /// <summary>
        /// Clamps both resolutions to the Dpi setting when downsampling is enabled and returns true
        /// only if either value was lowered; for example, a maximum of 150 with 300 x 72 becomes
        /// 150 x 72 and returns true.
        /// </summary>
        public bool TryLimitImageResolution(System.Drawing.Image image, ref double resolutionX, ref double resolutionY)
        {
            if (formatting.DownsampleImages)
            {
                double resx = System.Math.Min(formatting.Dpi, resolutionX);
                double resy = System.Math.Min(formatting.Dpi, resolutionY);

                // The result is worked out before the ref arguments are overwritten, because it
                // compares the clamped values with the caller's originals.
                var retval = resx != resolutionX || resy != resolutionY;
                resolutionX = resx;
                resolutionY = resy;

                return retval;
            }

            // With downsampling off, both resolutions are left as the caller passed them.
            return false;
        }

        public bool ShouldSkipBitmap(System.Drawing.Bitmap bitmap)
        {
            return false;
        }

        public ConfigurationLevel GetColorSpace(System.Drawing.Bitmap bitmap)
        {
            var pixelFormat = bitmap.PixelFormat;
            return ConfigurationLevel.Default;
        }

        public ConfigurationLevel GetColorSpaceFallback(System.Drawing.Bitmap bitmap)
        {
            return ConfigurationLevel.Default;
        }

        /// <summary>
        /// The check compares the surface's ImageFormat with ImageFormat.Jpeg through Equals, which
        /// compares the format GUIDs.
        /// </summary>
        internal bool IsJpegImage(IDrawingSurface surface)
        {
            return surface.Format.Equals(System.Drawing.Imaging.ImageFormat.Jpeg);
        }

        /// <summary>
        /// The integer arguments of the descriptors run from 0 to 6 in declaration order; the last
        /// argument is the default, so every flag starts false except use-encoding.
        /// </summary>
        private static readonly BooleanProperty useStdType1Property = new BooleanProperty("use-std-type1", 0, false) { DisplayName = "Use Standard Type1 Fonts", Description = "Allows to use standard PDF Type1 fonts", Category = "Fonts Options" };
        private static readonly BooleanProperty useStdType1OnlyProperty = new BooleanProperty("use-std-type1-only", 1, false) { DisplayName = "Use Only Standard Type1 Fonts", Description = "Allows to use only standard PDF Type1 fonts", Category = "Fonts Options" };
        private static readonly BooleanProperty ignoreOpacityProperty = new BooleanProperty("ignore-opacity", 2, false) { DisplayName = "Ignore Image Opacity", Description = "Ignores opacity in images.", Category = "Image Options" };
        private static readonly DerivedStringProperty iccProfileProperty = new DerivedStringProperty("icc-profile", 3, "") { DisplayName = "ICC Profile", Description = "ICC Profile", Category = "Conformance" };
        /// <summary>
        /// StandardValues is filled once, when the type is first initialized, so profiles added to
        /// IccStore.Default later are not listed.
        /// </summary>
        private static readonly StringProperty registryNameProperty = new StringProperty("registry-name", 4, "custom") { DisplayName = "Registry name", Description = "Registry name", Category = "Conformance", StandardValues = GetRegistryNames() };
        /// <summary>
        /// iccProfileProperty and registryNameProperty must stay declared above this field; static
        /// fields are set in text order, so moving them below would leave nulls in ChildProperties.
        /// </summary>
        private static readonly StringProperty conformanceLevelProperty = new StringProperty("conformance-level", 5, ConformanceToString(ConfigurationPreset.Default)) { DisplayName = "Conformance level", Description = "Conformance level", Category = "Conformance", StandardValues = new[] { ConformanceToString(ConfigurationPreset.Default), ConformanceToString(ConfigurationPreset.PdfA1a), ConformanceToString(ConfigurationPreset.PdfA1b), ConformanceToString(ConfigurationPreset.PdfX1a2001), ConformanceToString(ConfigurationPreset.PdfX1a2003), ConformanceToString(ConfigurationPreset.PdfX32002), ConformanceToString(ConfigurationPreset.PdfX32003) }, ChildProperties = new StringProperty[] { iccProfileProperty, registryNameProperty } };
        private static readonly BooleanProperty useEncodingProperty = new BooleanProperty("use-encoding", 6, true) { DisplayName = "Use encoding", Description = "Use encoding", Category = "General" };

        /// <summary>
        /// These arrays must come after every descriptor, or they would capture null entries during
        /// static initialization.
        /// </summary>
        private static readonly ConfigProperty[] allProperties = { useStdType1Property, useStdType1OnlyProperty, ignoreOpacityProperty, conformanceLevelProperty, useEncodingProperty };
        private static readonly ConfigProperty[] serializedProperties = { useStdType1Property, useStdType1OnlyProperty, ignoreOpacityProperty, conformanceLevelProperty, useEncodingProperty, iccProfileProperty, registryNameProperty };
    }
}
