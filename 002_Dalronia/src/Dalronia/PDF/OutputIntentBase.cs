/*
 * Base for PDF output intents. Each subclass fixes a conformance preset and its capability flags,
 * while this class holds either a parsed ICC profile or a registered output condition. Save writes
 * the output intent dictionary with a subtype chosen from Conformance, then either embeds the
 * profile as a stream object or names the output condition. Subclasses read ColorModel when
 * converting colors with ToCmyk, ToRgb and ToGrayscale.
 */
using System;
using Dalronia.Drawing.Colors;
using Dalronia.Publisher.Configuration;

namespace Dalronia.Pdf
{
    internal abstract class OutputIntentBase
    {
        #region Constructors

        /// <summary>
        /// Each public constructor fills only one of the two profile fields, so Save runs just one
        /// of its two branches for these instances.
        /// </summary>
        public OutputIntentBase (IccProfile outputIntent)
        {
            this.outputIntent = outputIntent;
        }

        public OutputIntentBase (IccStore.IccProfile outputCondition)
        {
            this.outputCondition = outputCondition;
        }

        protected OutputIntentBase ()
        {
        }

        #endregion

        #region Fields

        private IccProfile  outputIntent;
        private IccStore.IccProfile     outputCondition;

        #endregion

        #region Public Methods

        public void Save (PdfWriter outputStream)
        {
            outputStream.WriteObject ("/OutputIntents");
            outputStream.WriteStart ();
            outputStream.Dictionary.AddName ("/Type", "/OutputIntent");

            // Every PDF/X preset writes the PDF/X subtype and both PDF/A presets write the PDF/A
            // one. Any other preset, Default among them, throws before anything more is added.
            switch (Conformance)
            {
              case ConfigurationPreset.PdfX:
              case ConfigurationPreset.PdfX1a2001:
              case ConfigurationPreset.PdfX1a2003:
              case ConfigurationPreset.PdfX32002:
              case ConfigurationPreset.PdfX32003:
                outputStream.Dictionary.AddName ("/S", "/GTS_PDFX");
                break;

              case ConfigurationPreset.PdfA1a:
              case ConfigurationPreset.PdfA1b:
                outputStream.Dictionary.AddName ("/S", "/GTS_PDFA");
                break;

              default:
                throw new ArgumentOutOfRangeException();
            }

            // With an embedded profile, the intent dictionary is closed here and refers to the
            // profile, which is then written below as its own object.
            if (outputIntent != null)
            {
                outputStream.Dictionary.AddString ("/OutputConditionIdentifier", outputIntent.Description);
                outputStream.Dictionary.AddString ("/RegistryName", "http://www.color.org");
                outputStream.Dictionary.AddRef ("/DestOutputProfile", outputIntent);

                outputStream.Dictionary.Close ();
                outputStream.WriteEnd ();
        
                outputStream.WriteObject (outputIntent);
                outputStream.WriteStart ();

                // N is the number of color components: 4 for CMYK and 3 for any other model
                // string. The comparison is case-sensitive.
                if (ColorModel.Equals ("CMYK"))
                    outputStream.Dictionary.AddInt ("/N", 4);
                else
                    outputStream.Dictionary.AddInt ("/N", 3);

                // The length is known only after the stream is copied. So /Length refers to a
                // placeholder object that is written afterwards, holding the value WriteStreamImpl
                // returned.
                object pos = new object ();
                outputStream.Dictionary.AddRef ("/Length", pos);
                outputStream.Dictionary.Close ();
                long start = outputStream.WriteStreamImpl (outputIntent.SourceStream, false);
                outputStream.WriteEnd ();

                outputStream.WriteObject (pos);
                outputStream.WriteLong (start);
                outputStream.WriteEnd ();

                outputIntent.SourceStream.Close();
            }
            if (outputCondition != null)
            {
                outputStream.Dictionary.AddString ("/OutputCondition", outputCondition.description);
                outputStream.Dictionary.AddString ("/OutputConditionIdentifier", outputCondition.Id);
                outputStream.Dictionary.AddString ("/RegistryName", "http://www.color.org");
                outputStream.Dictionary.Close ();
                outputStream.WriteEnd ();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Tries the embedded profile's color space first, then the output condition's model.
        /// Subclasses compare the result with the exact string CMYK.
        /// </summary>
        public string ColorModel
        {
            get
            {
                if (outputIntent != null)
                    return outputIntent.ColorSpace;
                
                if (outputCondition != null)
                    return outputCondition.model;

                throw new InvalidOperationException ("There is no icc profile in this conformance." );
            }
        }

        #endregion

        #region Conformances

        public virtual ColorValue ConvertForConformance (ColorValue colorValue)
        {
            return colorValue;
        }

        /// <summary>
        /// Inverts each of the first three components and takes k as the smallest inverse. It
        /// subtracts k from each inverse and clamps to 0..1. For example, (1, 0.5, 0) gives (0,
        /// 0.5, 1, 0), and (0.2, 0.2, 0.2) gives (0, 0, 0, 0.8).
        /// </summary>
        public ColorValue ToCmyk (ColorValue cmyk)
        {
            double c = 1 - cmyk.Components [0];
            double m = 1 - cmyk.Components [1];
            double y = 1 - cmyk.Components [2];

            double k = Math.Min (Math.Min (1 - cmyk.Components [0], 1 - cmyk.Components [1]), 1 - cmyk.Components [2]);
            double cc = Math.Min (1, Math.Max (0, c - k));
            double mm = Math.Min (1, Math.Max (0, m - k));
            double yy = Math.Min (1, Math.Max (0, y - k));
            double black = Math.Min (1, Math.Max (0, k));

            return new ColorValue (DeviceCmykColorSpace.Instance, new double[] {cc, mm, yy, black});
        }

        /// <summary>
        /// Adds black to each of the three other components, caps the sum at 1 and inverts it. For
        /// example, (0.2, 0, 0, 0.5) gives red 0.3 and green and blue 0.5.
        /// </summary>
        public ColorValue ToRgb (ColorValue cmykColor)
        {
            double Cyan = cmykColor.Components[0];
            double Magenta = cmykColor.Components[1];
            double Yellow = cmykColor.Components[2];
            double Black = cmykColor.Components[3];

            double red = 1 - Math.Min (1, Cyan + Black);
            double green = 1 - Math.Min (1, Magenta + Black);
            double blue = 1 - Math.Min (1, Yellow + Black);

            return new ColorValue (RgbColorSpace.Instance, new double[] {red, green, blue});
        }

        /// <summary>
        /// With a CMYK profile, only K is set, to 1 minus gray, so gray 0.25 becomes (0, 0, 0,
        /// 0.75). Any other profile puts the gray level into all three RGB channels.
        /// </summary>
        public ColorValue ToGrayscale (ColorValue gray)
        {
            if (outputIntent != null)
            {
                if (outputIntent.ColorSpace.Equals ("CMYK"))
                    return new ColorValue (DeviceCmykColorSpace.Instance, new double[] {0, 0, 0, 1 - gray.Components [0]});

                return new ColorValue (RgbColorSpace.Instance, new double[] {gray.Components [0], gray.Components [0], gray.Components [0]});
            }

            // An intent built from an output condition, or with no profile, gets null here.
            return null;
        }

        public abstract ConfigurationPreset Conformance { get; }

        public abstract bool SupportsTransparency { get; }

        public abstract bool SupportsLayers { get; }

        public abstract bool RequiresIccProfile { get; }

        public abstract bool AllowsColorSpaces { get; }

        public abstract bool Validate();

        public abstract bool RequiresEmbeddedProfile();

        public abstract string Version { get; }

        #endregion
    }
}
