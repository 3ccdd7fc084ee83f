/*
 * Builds the interactive-form part of a PDF and two supporting models. AcroForm gathers FormField
 * objects. WriteAcroForm then adds an /AcroForm reference to the caller's open dictionary and
 * writes a /Helv font object and the form dictionary. Each field is registered so that
 * FormField.WriteField runs when the writer emits that field; it adds the widget dictionary and,
 * when needed, a separate appearance-stream object. The static HelvFontRef links these steps, so
 * appearances can reference the font only after WriteAcroForm has run. GraphicsState models text
 * and stroke settings with copy support, and IccProfile parses an ICC profile header and its
 * description from a stream.
 */
namespace Dalronia.PDF
{
    internal class AcroForm
    {
        private FormField currentField;

        private FieldPlacement placement;

        public int Flags;

        public AcroForm()
        {
           
        }

        /// <summary>
        /// Counts the same list that Forms returns, so entries added straight through Forms are
        /// counted too.
        /// </summary>
        public int FieldCount
        {
            get { return formState.Fields.Count; }
        }

        /// <summary>
        /// Returns the live list, not a copy; changes made through it change what WriteAcroForm
        /// writes.
        /// </summary>
        public System.Collections.Generic.List<FormField> Forms
        {
            get { return formState.Fields; }
        }

        /// <summary>
        /// Appends without a duplicate check, so a field added twice is listed twice in /Fields. T
        /// is copied from Name at this moment, so renaming the field later does not change the /T
        /// that gets written.
        /// </summary>
        public void Add(FormField field)
        {
            formState.Fields.Add(field);
            field.T = field.Name;
            if (field.FieldType == "/Sig")
            {
                // 3 sets the PDF SignaturesExist and AppendOnly bits (1 and 2). Without any /Sig
                // field, SigFlags stays 0 and WriteAcroForm leaves the key out.
                formState.SigFlags = 3;
            }
        }

        /// <summary>
        /// The setter writes this form into the placement's Parent, so a placement shared by two
        /// forms points at whichever form set it last.
        /// </summary>
        public FieldPlacement Placement
        {
            get
            {
                return placement;
            }
            set
            {
                placement = value;
                placement.Parent = this;
            }
        }

        /// <summary>
        /// A new state holds an empty field list and SigFlags 0, which means no signature field has
        /// been added yet.
        /// </summary>
        public class FormState
        {
            public FormState()
            {
                Fields = new System.Collections.Generic.List<FormField>(1);
                SigFlags = 0;
            }

            public System.Collections.Generic.List<FormField> Fields { get; set; }

            public int SigFlags { get; set; }
        }

        /// <summary>
        /// Owned by this AcroForm instance: fields added through it land in its own list, and
        /// SigFlags is set once a signature field has been added to it.
        /// </summary>
        private readonly FormState formState = new FormState();

        /// <summary>
        /// Expects the writer to be inside an object with an open dictionary. It adds the /AcroForm
        /// reference there, closes that dictionary and ends that object, then writes the font
        /// object and the form object in turn.
        /// </summary>
        public void WriteAcroForm(PdfWriter writer)
        {
            // A plain object serves only as a key. It ties the reference written now to the object
            // begun later with the same key.
            object formObject = new object();
            // Static and replaced on every call, so it is shared by all AcroForm instances.
            // Appearance streams written afterward refer to the font from the most recent call.
            HelvFontRef = new object();
            writer.Dictionary.AddReference("/AcroForm", formObject);
            writer.Dictionary.Close();
            writer.EndObject();
            //Start Resource for text
            writer.BeginObject(HelvFontRef);
            writer.BeginDictionary();
            writer.Dictionary.AddName("/Type", "/Font");
            writer.Dictionary.AddName("/Subtype", "/Type1");
            writer.Dictionary.AddName("/Name", "/Helv");
            writer.Dictionary.AddName("/BaseFont", "/Helvetica");
            writer.Dictionary.Close();
            writer.EndObject();
            writer.BeginObject(formObject);
            writer.BeginDictionary();
            // In PDF, a size of 0 in /DA means auto-size. WriteField gives each field its own /DA
            // with a concrete size.
            writer.Dictionary.AddString("/DA", "/Helv 0 Tf 0 g ");
            writer.Dictionary.AddDictionary("/DR");
            writer.Dictionary.AddDictionary("/Font");
            writer.Dictionary.AddReference("/Helv", HelvFontRef);
            // These two Close calls end /Font and then /DR, which leaves the form dictionary open
            // for the keys below.
            writer.Dictionary.Close();
            writer.Dictionary.Close();
            //End resource for text
            if (formState.SigFlags != 0)
            {
                writer.Dictionary.AddInteger("/SigFlags", formState.SigFlags);
            }
            writer.Dictionary.AddArray("/Fields");
            // Each field's Writing event gets WriteField, so the field dictionary is produced
            // later, when the writer emits that field's indirect object. Here only the reference
            // goes into /Fields.
            for (int count = formState.Fields.Count, i = 0; i < count; i++)
            {
                writer.GetIndirect(formState.Fields[i]).Writing += new Dalronia.PDF.ObjectWriteHandler(AcroForm.FormField.WriteField);
                writer.Array.AddReference(formState.Fields[i]);
            }
            // Only the array is closed here. The form dictionary and its object are not finished
            // in this method.
            writer.Array.Close();
        }

        /// <summary>
        /// Set by WriteAcroForm and read by both appearance writers through the /Helv resource. Any
        /// text appearance must therefore be written after WriteAcroForm.
        /// </summary>
        protected static object HelvFontRef;

        /// <summary>
        /// Widget position plus an optional transform. The parameterless and one-argument
        /// constructors leave Transform null, and the parameterless one uses an empty box at the
        /// origin.
        /// </summary>
        public class FieldPlacement
        {
            private BoundingBox _position;
            private AcroForm _parent;
            private Dalronia.Drawing.AffineMatrix _transform;

            /// <summary>
            /// Positioning Widget on field
            /// </summary>
            /// <param name="position">Position in Matrix </param>
            /// <param name="matrix">Transformation Matrix(for ex. for rotated page)</param>
            public FieldPlacement(BoundingBox position, Dalronia.Drawing.AffineMatrix matrix)
            {
                Position = position; 
                Transform = matrix;
            }

            /// <summary>
            /// Positioning Widget on field
            /// </summary>
            /// <param name="position">Position in Matrix </param>
            public FieldPlacement(BoundingBox position)
            {
                Position = position; 
            }

            /// <summary>
            /// Default Constructor
            /// </summary>
            public FieldPlacement()
            {
                Position = new BoundingBox(0, 0, 0, 0);
            }

            public BoundingBox Position
            {
                get
                {
                    return _position;
                }
                set
                {
                    _position = value;
                }
            }

            public AcroForm Parent
            {
                get
                {
                    return _parent;
                }
                set
                {
                    _parent = value;
                }
            }

            public Dalronia.Drawing.AffineMatrix Transform
            {
                get
                {
                    return _transform;
                }
                set
                {
                    _transform = value;
                }
            }
        }

        public class FormField
        {
            public readonly AcroForm Owner;

            /// <summary>
            /// Takes Rect, Name and font from the shape and sets the annotation keys. The field's
            /// kind depends on the shape type.
            /// </summary>
            public FormField(Dalronia.Drawing.Shape shape, Dalronia.Publisher.Rendering.PublishedPage page)
            {
                Owner = Owner;
                Rect = shape.Bounds;
                Name = shape.Name;
                P = page;

                // Without a shape font, a default FontSpec is used; its Size and ColorText later
                // go into /DA and into the appearance stream.
                if (shape.Font != null)
                {
                    Font = new Dalronia.Drawing.Shape.FontSpec(shape.Font.Size, shape.Font.ColorText);
                }
                else
                {
                    Font = new Dalronia.Drawing.Shape.FontSpec();
                }
                // Only Graphic and Text shapes get a FieldType. For any other kind, FieldType
                // stays null and Transform is not set. Graphic becomes a signature field with an
                // identity transform; Text becomes a text field whose V is the shape content when
                // there is one.
                switch (shape.Type)
                {
                    case Dalronia.Drawing.ContentKind.Graphic:
                        {
                            // SigFlags is set by the form when this field is added to it.
                            Transform = new Dalronia.Drawing.AffineMatrix();
                            FieldType = "/Sig";
                        } break;
                    case Dalronia.Drawing.ContentKind.Text:
                        {
                            FieldType = "/Tx";
                            if (shape.Content != null)
                            {
                                V = shape.Content;
                            }
                        } break;
                }
                Type = "/Annot";
                Subtype = "/Widget";
                // 4 is the PDF annotation Print flag, so the widget is printed with the page.
                F = 4;
            }

            public string FieldType { get; set; }

            public string AP { get; set; }

            public string T { get; set; }

            public string Type { get; set; }

            public string Subtype { get; set; }

            public int F { get; set; }

            public BoundingBox Rect { get; set; }

            public Dalronia.Publisher.Rendering.PublishedPage P { get; set; }

            public Dalronia.Drawing.AffineMatrix Transform { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// Typed as object, but WriteField casts it to string for /V, so a non-null value of
            /// any other type throws there.
            /// </summary>
            public object V { get; set; }

            public Dalronia.Drawing.Shape.FontSpec Font { get; set; }

            /// <summary>
            /// WriteField chooses the appearance from this value, not from FieldType. The
            /// constructor leaves it at the enum's default value.
            /// </summary>
            public Dalronia.Drawing.ContentKind FormType { get; set; }

            /// <summary>
            /// Writes the normal appearance as a Form XObject under the given key. A second object
            /// follows that holds the stream length, which the dictionary refers to before the
            /// length is known.
            /// </summary>
            public void WriteTextAppearance(PdfWriter writer, object reference)
            {
                writer.BeginObject(reference);
                // Key for a separate indirect object holding /Length, since the length is only
                // known once the content has been written.
                object length = new object();
                writer.BeginDictionary();
                // The BBox is the field rectangle moved to the origin. For example, a Rect 120
                // wide and 20 high gives a 120 by 20 box at 0,0.
                BoundingBox r = new BoundingBox(0, 0, Rect.Width, Rect.Height);
                writer.Dictionary.AddRectangle("/BBox", r);
                writer.Dictionary.AddDictionary("/Resources");
                writer.Dictionary.AddDictionary("/Font");
                writer.Dictionary.AddReference("/Helv", HelvFontRef);
                writer.Dictionary.Close();
                writer.Dictionary.Close();

                writer.Dictionary.AddInteger("/FormType", 1);
                // A null Transform falls back to an identity matrix, so /Matrix is written in both
                // cases.
                if (Transform != null)
                {
                    writer.Dictionary.AddMatrix("/Matrix", Transform);
                }
                else
                {
                    writer.Dictionary.AddMatrix("/Matrix", new Dalronia.Drawing.AffineMatrix());
                }

                writer.Dictionary.AddReference("/Length", length);

                writer.Dictionary.AddName("/Type", "/XObject");
                writer.Dictionary.AddName("/Subtype", "/Form");

                writer.Dictionary.AddBoolean("/AGFA_Fixed", true);

                writer.SetObjectKind(ObjectKind.File);

                writer.BeginStream(); // Start stream

                writer.Dictionary.Close();

                writer.BeginContent();
                // Compression is turned off so the content reaches Output as plain text, and its
                // byte count can be taken from Output.Length.
                writer.SetCompressed(false);

                // Start offset for the length: everything appended from here through EndStream is
                // counted.
                long start = writer.Output.Length;

                // Opens the /Tx marked-content section around the field text; EndMarkedContent
                // below closes it.
                writer.Output.Append("/Tx BMC\r");

                writer.Canvas.SaveState();

                // ColorText is emitted as it stands, directly ahead of "rg". It must therefore
                // already hold the fill operands with a trailing separator, and the same applies
                // in the /DA built by WriteField.
                writer.Output.Append(Font.ColorText);
                writer.Output.Append("rg\r");

                // The rectangle path plus W sets a clip to the box, and EndPath ends the path
                // without painting it.
                writer.Canvas.Rectangle(0, 0, r.Width, r.Height);
                writer.Canvas.W();
                writer.Canvas.EndPath();

                writer.Output.Append("/Helv " + Font.Size + " Tf\r");

                // Text starts 2 units in from the left, with its baseline at (height - size) / 2 +
                // 2. For a box 20 high and size 12, y = 4 + 2 = 6.
                writer.Canvas.BeginText(new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 2, (r.Height - Font.Size) / (double)2 + 2));

                // V is placed between parentheses with backslashes and parentheses escaped, so
                // the literal string stays intact.
                writer.Output.Append("(" + System.Convert.ToString(V).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj\r");

                writer.Canvas.EndText();
                writer.Canvas.RestoreState();
                writer.Canvas.EndMarkedContent();

                writer.EndStream();

                // Taken before WriteEndStream and EndObject, so only the content is counted.
                long streamLength = writer.Output.Length - start;

                // The line break before endstream is appended after the measurement, so it stays
                // outside /Length.
                writer.Output.Append('\r');
                writer.WriteEndStream();

                writer.EndObject();

                // The length object is written after the stream object, filling in the value that
                // /Length referred to.
                writer.BeginObject(length);
                writer.WriteNumber(streamLength); // Set Length
                writer.Output.Append('\r');
                writer.EndObject();
            }
            
            /// <summary>
            /// Same object layout and length handling as the text appearance, but with empty
            /// resources and no font. The content is only a comment, so the appearance draws
            /// nothing.
            /// </summary>
            public void WriteSignatureAppearance(PdfWriter writer, object reference)
            {
                writer.BeginObject(reference);
                object length = new object();
                writer.BeginDictionary();
                BoundingBox r = new BoundingBox(0, 0, Rect.Width, Rect.Height);
                writer.Dictionary.AddRectangle("/BBox", r);
                writer.Dictionary.AddDictionary("/Resources");
                writer.Dictionary.Close();

                writer.Dictionary.AddInteger("/FormType", 1);
                if (Transform != null)
                {
                    writer.Dictionary.AddMatrix("/Matrix", Transform);
                }
                else
                {
                    writer.Dictionary.AddMatrix("/Matrix", new Dalronia.Drawing.AffineMatrix());
                }
                writer.Dictionary.AddReference("/Length", length);

                writer.Dictionary.AddName("/Type", "/XObject");
                writer.Dictionary.AddName("/Subtype", "/Form");

                writer.Dictionary.AddBoolean("/AGFA_Fixed", true);

                writer.SetObjectKind(ObjectKind.File);

                writer.BeginStream(); // Start stream

                writer.Dictionary.Close();

                writer.BeginContent();
                writer.SetCompressed(false);

                long streamLength;
                long start = writer.Output.Length;

                // A PDF comment line, so the stream paints nothing and the signature box stays
                // blank.
                writer.Output.Append("% DSBlank");

                writer.EndStream();

                streamLength = writer.Output.Length - start;

                writer.Output.Append('\r');
                writer.WriteEndStream();

                writer.EndObject();

                writer.BeginObject(length);
                writer.WriteNumber(streamLength); // Set Length
                writer.Output.Append('\r');
                writer.EndObject();
            }

            /// <summary>
            /// Runs as the Writing handler attached in WriteAcroForm, with the writer already
            /// inside the field's indirect object. It writes one dictionary holding both the field
            /// keys and the widget keys.
            /// </summary>
            public static void WriteField(PdfWriter writer, object obj)
            {
                // obj must be a FormField; any other type throws InvalidCastException.
                FormField field = (FormField)obj;
                writer.BeginDictionary();
                writer.Dictionary.AddString("/T", field.T);

                writer.Dictionary.AddDictionary("/MK");
                writer.Dictionary.Close();
                // A field without a page leaves out /P.
                if (field.P != null)
                {
                    writer.Dictionary.AddReference("/P", field.P);
                }

                // Uses the field's own font size and color. For example, size 10 with ColorText "0
                // 0 0 " gives "/Helv 10 Tf 0 0 0 rg".
                writer.Dictionary.AddString("/DA", "/Helv " + field.Font.Size + " Tf " + field.Font.ColorText + "rg");
                writer.Dictionary.AddInteger("/F", field.F);
                writer.Dictionary.AddName("/Type", field.Type);
                writer.Dictionary.AddName("/Subtype", field.Subtype);
                writer.Dictionary.AddInteger("/StructParent", 1);

                if (field.V != null)
                {
                    writer.Dictionary.AddString("/V", (string)field.V);
                }

                writer.Dictionary.AddRectangle("/Rect", field.Rect);
                writer.Dictionary.AddName("/FT", field.FieldType);

                // An appearance is written when there is a value or when FormType is Graphic. A
                // text field without V gets no /AP and is finished in the else branch.
                if ((field.V != null) || (field.FormType == Dalronia.Drawing.ContentKind.Graphic))
                {
                    object appearance = new object();
                    writer.Dictionary.AddDictionary("/AP");
                    // The integer is the appearance object's number, and "0 R" appended after it
                    // turns that number into an indirect reference, such as object 12 becoming a
                    // reference to 12 0.
                    writer.Dictionary.AddInteger("/N", writer.GetIndirect(appearance).Number);
                    writer.Output.Append("0 R");
                    writer.Dictionary.Close();
                    // The first Close ends /AP and the second ends the field dictionary.
                    writer.Dictionary.Close();

                    // The field object has to end before the appearance object begins, because
                    // objects are written one after another.
                    writer.EndObject();

                    // Picks the writer from FormType, so a Graphic field with no V still gets the
                    // blank signature stream.
                    switch (field.FormType)
                    {
                        case Dalronia.Drawing.ContentKind.Text:
                            field.WriteTextAppearance(writer, appearance);
                            break;
                        case Dalronia.Drawing.ContentKind.Graphic:
                            field.WriteSignatureAppearance(writer, appearance);
                            break;
                    }
                }
                else
                {
                    writer.Dictionary.Close();
                    writer.EndObject();
                }
            }

            /// <summary>
            /// Returns the writer's indirect entry keyed by this field, which is the same key
            /// WriteAcroForm uses when listing /Fields.
            /// </summary>
            public PDFIndirect GetReference(PdfWriter writer)
            {
                PDFIndirect result = writer.GetIndirect(this);
                return result;
            }
        }
    }



    internal class GraphicsState: ICloneable<GraphicsState>, System.ICloneable
    {
        private TextSettings textState;

        private StrokeSettings stroke;

        public GraphicsState()
        {
        }

        public TextSettings TextState
        {
            get
            {
                // Created on first read, so a new state has default text settings without building
                // them ahead of time.
                return textState ?? (textState = new TextSettings());
            }
            set
            {
                textState = value;
            }
        }
        public StrokeSettings Stroke
        {
            get
            {
                return stroke ?? (stroke = new StrokeSettings());
            }
            set
            {
                stroke = value;
            }
        }

        public SoftMaskState SoftMask { get { return softMask; } set { softMask = value; } }

        public class TextSettings: System.ICloneable
        {
            public double CharSpacing;
            
            public double WordSpacing;

            public Dalronia.Drawing.AffineMatrix Matrix;
            public string FontName;
            public double FontSize;
            public double PenWidth;
            public double Thickness;
            public Dalronia.Drawing.PaintMode RenderMode;

            public TextSettings()
            {
                Reset();
            }

            /// <summary>
            /// Defaults are pen width 1, an empty font name, zero font size, thickness and
            /// spacings, fill rendering, and the identity matrix (1,0,0,1,0,0).
            /// </summary>
            public void Reset()
            {
                CharSpacing = 0;
                PenWidth = 1;
                FontName = string.Empty;
                FontSize = 0;
                Thickness = 0;
                WordSpacing = 0;

                RenderMode = Dalronia.Drawing.PaintMode.Fill;

                Matrix = new Dalronia.Drawing.AffineMatrix(1,0,0,1,0,0);
            }

            /// <summary>
            /// Builds a fresh instance, so Reset runs, and then overwrites each of its eight
            /// fields. Matrix is assigned, not cloned.
            /// </summary>
            public object Clone()
            {
                TextSettings copy = new TextSettings();
                copy.Thickness = Thickness;
                copy.RenderMode = RenderMode;
                copy.PenWidth = PenWidth;
                copy.FontSize = FontSize;
                copy.FontName = FontName;
                copy.Matrix = Matrix;
                copy.WordSpacing = WordSpacing;
                copy.CharSpacing = CharSpacing;
                        
                return copy;
                
            }
        }
        public class StrokeSettings: System.ICloneable
        {
            public Dalronia.Drawing.Colors.ColorValue StrokeColor;
            public Dalronia.Drawing.Colors.ColorValue FillColor;
            public double LineWidth;
            public Dalronia.Drawing.LineCap2 LineCap;
            public Dalronia.Drawing.LineJoin2 LineJoin;
            public double MiterLimit;
            public Dalronia.Drawing.DashArray Dash;
            public Dalronia.Drawing.AffineMatrix Matrix;

            public StrokeSettings()
            {
                Reset();
            }

            /// <summary>
            /// Resets only dash, miter limit 10, line width 1 and the identity matrix. Colors, cap
            /// and join keep whatever values they held.
            /// </summary>
            public void Reset()
            {
                Dash = new Dalronia.Drawing.DashArray();
                MiterLimit = 10;
                LineWidth = 1;
                Matrix = new Dalronia.Drawing.AffineMatrix(1, 0, 0, 1, 0, 0);
            }


            /// <summary>
            /// Copies all eight fields onto a fresh instance. Dash, Matrix and the colors are
            /// assigned as they are, so if they are reference types the copy shares them.
            /// </summary>
            public object Clone()
            {
                StrokeSettings copy = new StrokeSettings();
                copy.StrokeColor = StrokeColor;
                copy.FillColor = FillColor;
                copy.MiterLimit = MiterLimit;
                copy.LineWidth = LineWidth;
                copy.LineJoin = LineJoin;
                copy.Dash = Dash;
                copy.LineCap = LineCap;
                copy.Matrix = Matrix;

                return copy;
            }
        }

        /// <summary>
        /// Reads through the TextState and Stroke getters, so missing settings are created first
        /// and the copy always has both. The three soft-mask values are copied into the new state's
        /// own soft-mask object.
        /// </summary>
        public GraphicsState Clone()
        {
            GraphicsState state = new GraphicsState();

            state.TextState = TextState.Clone() as TextSettings;
            state.Stroke = Stroke.Clone() as StrokeSettings;
            state.softMask.FillAlpha = softMask.FillAlpha;
            state.softMask.StrokeAlpha = softMask.StrokeAlpha;
            state.softMask.Mask = softMask.Mask;
            return state;
        }
        /// <summary>
        /// The non-generic ICloneable call is routed to the typed Clone.
        /// </summary>
        object System.ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Created with arguments 1, 1 and null, so each state has a soft-mask object for Clone to
        /// copy into.
        /// </summary>
        private SoftMaskState softMask = new SoftMaskState(1, 1, null);
    }
    internal sealed class IccProfile
    {
        private readonly ProfileAttributes attributes;
        
        private readonly int intentCode;
        
        private readonly string cmmType;
        
        private readonly string colorSpace;
        
        private readonly string pcsSpace;
        
        private readonly string creator;

        private readonly string description;
        
        private readonly string deviceClass;
        
        private readonly string manufacturer;
        
        private readonly string model;
        
        private readonly ProfileFlags flags;
        
        private readonly float illuminantX;
        
        private readonly float illuminantY;
        
        private readonly float illuminantZ;
        
        private readonly string platform;

        private readonly System.DateTime profileDate;
        
        private readonly RenderingIntent intent;
        
        private readonly int size;
        
        private readonly int majorVersion;
        
        private readonly int minorVersion;

        private System.IO.Stream baseStream;

        [System.Flags]
        public enum ProfileAttributes
        {
            Transparency = 1,
            
            Matte = 2
        }
        
        [System.Flags]
        public enum ProfileFlags
        {
            EmbeddedProfile = 1,
            
            DependentOnEmbeddedData = 2
        }
        
        /// <summary>
        /// Reads the header in order from the stream's current position, so the stream must start
        /// at the profile's first byte. It ends up just past the description text.
        /// </summary>
        public IccProfile(System.IO.Stream stream)
        {
            baseStream = stream;
            size = ReadUInt32(stream);
            cmmType = ReadAscii(stream, 4);
            majorVersion = ReadByte(stream);
            minorVersion = ReadByte(stream);
            // Bytes 10 and 11 come after the size (4), CMM type (4), and major and minor version
            // (1 each). Both must be zero, or the profile is rejected.
            int num = ReadByte(stream);
            int num2 = ReadByte(stream);
            if (num != 0 || num2 != 0)
            {
                throw new System.Exception("Invalid ICC profile.");
            }
            deviceClass = ReadAscii(stream, 4);
            colorSpace = ReadAscii(stream, 4);
            pcsSpace = ReadAscii(stream, 4);
            // Six big-endian 16-bit values: year, month, day, hour, minute, second. C# evaluates
            // the arguments left to right, so they are read in that order, and an out-of-range
            // value makes DateTime throw.
            profileDate = new System.DateTime(ReadUInt16(stream), ReadUInt16(stream), ReadUInt16(stream), ReadUInt16(stream), ReadUInt16(stream), ReadUInt16(stream));
            string signature = ReadAscii(stream, 4);
            // "acsp" at offset 36 is the ICC profile signature; anything else is rejected.
            if (!signature.Equals("acsp"))
            {
                throw new System.Exception("Invalid ICC profile.");
            }
            platform = ReadAscii(stream, 4);
            flags = (ProfileFlags)ReadUInt32(stream);
            manufacturer = ReadAscii(stream, 4);
            model = ReadAscii(stream, 4);
            attributes = (ProfileAttributes)ReadUInt32(stream);
            // Two further 32-bit words follow. The first is kept as IntentCode, and the second
            // chooses Intent; values outside 0 to 3 leave intent at its default.
            intentCode = ReadUInt32(stream);
            switch (ReadUInt32(stream))
            {
                case 0:
                    intent = Dalronia.PDF.RenderingIntent.Perceptual;
                    break;
                case 1:
                    intent = Dalronia.PDF.RenderingIntent.RelativeColorimetric;
                    break;
                case 2:
                    intent = Dalronia.PDF.RenderingIntent.Saturation;
                    break;
                case 3:
                    intent = Dalronia.PDF.RenderingIntent.AbsoluteColorimetric;
                    break;
            }
            illuminantX = ReadFixed(stream);
            illuminantY = ReadFixed(stream);
            illuminantZ = ReadFixed(stream);
            creator = ReadAscii(stream, 4);
            // After the creator the position is 84. Skipping 44 bytes brings it to 128, the end of
            // the fixed header, where the tag count is read.
            Skip(stream, 44);
            int num3 = ReadUInt32(stream);
            int num4 = 0;
            int num5 = 0;
            // Each tag-table entry is 12 bytes: signature, data offset and size. An entry that
            // does not match skips its remaining 8 bytes.
            for (int i = 0; i < num3; i++)
            {
                if (string.Equals("desc", ReadAscii(stream, 4)))
                {
                    // After this entry's size is read, the position is 132 + 12 * (i + 1), so num4
                    // is the distance from there to the tag data. For example, i = 0 with offset
                    // 240 gives 240 - 12 - 132 = 96.
                    num4 = ReadUInt32(stream) - 12 * (i + 1) - 132;
                    num5 = ReadUInt32(stream);
                    break;
                }
                Skip(stream, 8);
            }
            // Rejected when no desc entry exists, when the data would start exactly at the current
            // position, or when the recorded size is 0.
            if (num4 == 0 || num5 == 0)
            {
                throw new System.Exception("Invalid ICC profile - can not find profile description.");
            }
            Skip(stream, num4);
            if (!string.Equals("desc", ReadAscii(stream, 4)))
            {
                throw new System.Exception("Invalid ICC profile - can not find profile description.");
            }
            // Skips the 4 reserved bytes after the type signature. The next word is the ASCII
            // length, which includes a terminating zero byte.
            Skip(stream, 4);
            num5 = ReadUInt32(stream);
            // Counts above 256 are rejected. Reading count - 1 bytes drops the terminating zero,
            // so a count of 12 yields 11 characters, and a count of 0 gives a negative array size
            // that throws.
            if (num5 > 256)
            {
                throw new System.Exception("Invalid ICC profile - description is too long");
            }
            description = ReadAscii(stream, num5 - 1);
        }
        
        /// <summary>
        /// Turns end of stream (-1) into an exception, so every reader fails on truncated input
        /// instead of passing -1 on as data.
        /// </summary>
        private static int ReadByte(System.IO.Stream stream)
        {
            int num = stream.ReadByte();
            if (num < 0)
            {
                throw new System.Exception("More bytes expected while reading ICC profile");
            }
            return num;
        }
        
        /// <summary>
        /// Reads and discards one byte at a time, so it works on streams that cannot seek. A zero
        /// or negative count skips nothing.
        /// </summary>
        private static void Skip(System.IO.Stream stream, int count)
        {
            for (int i = 0; i < count; i++)
            {
                ReadByte(stream);
            }
        }
        
        /// <summary>
        /// Big-endian, with the first byte most significant since operands are evaluated left to
        /// right. The result is an int, so values of 0x80000000 and above come back negative.
        /// </summary>
        private static int ReadUInt32(System.IO.Stream stream)
        {
            return ReadByte(stream) << 24 | ReadByte(stream) << 16 | ReadByte(stream) << 8 | ReadByte(stream);
        }

        private static int ReadUInt16(System.IO.Stream stream)
        {
            return ReadByte(stream) << 8 | ReadByte(stream);
        }

        /// <summary>
        /// A signed 16-bit integer part, then a 16-bit fraction divided by 65535.0. For example,
        /// 0x0001 followed by 0x8000 gives 1 + 32768 / 65535, about 1.5.
        /// </summary>
        private static float ReadFixed(System.IO.Stream stream)
        {
            short num = (short)ReadUInt16(stream);
            ushort num2 = (ushort)ReadUInt16(stream);
            float result = (float)(num + (num2 / 65535.0));
            return result;
        }
        
        /// <summary>
        /// A single Read must return all count bytes, so a stream that delivers fewer at once
        /// throws even if more data follows. Bytes above 127 decode as '?'.
        /// </summary>
        private static string ReadAscii(System.IO.Stream stream, int count)
        {
            byte[] array = new byte[count];
            if (count != stream.Read(array, 0, count))
            {
                throw new System.Exception("More bytes expected while reading ICC profile");
            }
            return System.Text.Encoding.ASCII.GetString(array);
        }
        
        public string Platform
        {
            get
            {
                return platform;
            }
        }

        public string DeviceClass
        {
            get
            {
                return deviceClass;
            }
        }

        public ProfileFlags Flags
        {
            get
            {
                return flags;
            }
        }

        public string Manufacturer
        {
            get
            {
                return manufacturer;
            }
        }

        public string Model
        {
            get
            {
                return model;
            }
        }

        /// <summary>
        /// Trimmed because four-byte signatures are space-padded, so "RGB " becomes "RGB". The
        /// other four-character properties are returned untrimmed.
        /// </summary>
        public string ColorSpace
        {
            get
            {
                return colorSpace.Trim();
            }
        }
        
        public System.DateTime ProfileDate
        {
            get
            {
                return profileDate;
            }
        }

        public string PcsSpace
        {
            get
            {
                return pcsSpace;
            }
        }

        public int MinorVersion
        {
            get
            {
                return minorVersion;
            }
        }

        public int MajorVersion
        {
            get
            {
                return majorVersion;
            }
        }

        public string CmmType
        {
            get
            {
                return cmmType;
            }
        }

        public int Size
        {
            get
            {
                return size;
            }
        }
        
        public ProfileAttributes Attributes
        {
            get
            {
                return attributes;
            }
        }

        public int IntentCode
        {
            get
            {
                return intentCode;
            }
        }

        public RenderingIntent Intent
        {
            get
            {
                return intent;
            }
        }

        public float IlluminantX
        {
            get
            {
                return illuminantX;
            }
        }

        public float IlluminantY
        {
            get
            {
                return illuminantY;
            }
        }

        public float IlluminantZ
        {
            get
            {
                return illuminantZ;
            }
        }
        
        public string Creator
        {
            get
            {
                return creator;
            }
        }
        
        public string Description
        {
            get
            {
                return description;
            }
        }

        public System.IO.Stream BaseStream
        {
            get  
            {
                return baseStream;  
            }
        }
    }
}
