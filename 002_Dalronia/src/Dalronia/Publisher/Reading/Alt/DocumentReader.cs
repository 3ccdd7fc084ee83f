/*
 * Builds renderable document content from parsed XML in two phases. ReadResources turns each
 * resource element into a color space, font, form, image, pattern or shading and stores it under
 * its Key attribute. ReadPageContent then reads layer elements into graphics groups on a page
 * canvas. Page content and later resources look earlier resources up by key, so a resource must be
 * read before anything that names it, and ReadResources must run before page content. Paths,
 * colors, strokes and per-glyph text data are parsed from compact attribute strings through
 * ParseContext. Clear empties the keyed tables but keeps fontSources, so fonts loaded earlier can
 * still be matched and reused.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Dalronia.Publisher.Reading.Alt
{
    /// <summary>
    /// The keyed resource tables persist across pages until Clear. The canvas field points at
    /// whichever surface ReadLayer is currently filling: a page canvas, or a form canvas while
    /// ReadResources reads a form.
    /// </summary>
    internal class DocumentReader
    {
        /// <summary>
        /// Number of leading bytes compared when LoadFont checks whether a font's data matches an
        /// already loaded font. It is also the size of the header buffer read from a font source.
        /// </summary>
        const int FontHeaderSize = 1024;
        AttributeNames attributeNames;
        /// <summary>
        /// Target of ReadLayer. ReadPageContent sets it to the page canvas, and the form case of
        /// ReadResources swaps it temporarily and then restores it.
        /// </summary>
        Dalronia.Publisher.Rendering.StateTrackingCanvas canvas;
        /// <summary>
        /// Set only by ReadResources. ReadGroup uses it to add mask forms, so a group with a mask
        /// cannot be read before ReadResources has run.
        /// </summary>
        Dalronia.Publisher.Rendering.Document2 document;
        Dalronia.IO.ResourceResolver resolver;

        /// <summary>
        /// Resource tables keyed by each resource's Key attribute. Entries are written through the
        /// indexer, so a later resource with the same key replaces the earlier one instead of
        /// throwing.
        /// </summary>
        Dictionary<string, Dalronia.Drawing.IImageResource> images = new Dictionary<string, Dalronia.Drawing.IImageResource>();
        Dictionary<string, Dalronia.Fonts.Font> fonts = new Dictionary<string, Dalronia.Fonts.Font>();
        Dictionary<string, Dalronia.Publisher.Rendering.StateTrackingCanvas> forms = new Dictionary<string, Dalronia.Publisher.Rendering.StateTrackingCanvas>();
        Dictionary<string, Dalronia.Drawing.Colors.ColorSpace2> colorSpaces = new Dictionary<string, Dalronia.Drawing.Colors.ColorSpace2>();
        /// <summary>
        /// Maps every font created by LoadFont to its source path, or to null for fonts decoded
        /// from embedded data. LoadFont scans it to reuse fonts, and Clear leaves it intact.
        /// </summary>
        Dictionary<Dalronia.Fonts.Font, string> fontSources = new Dictionary<Dalronia.Fonts.Font, string>();

        /// <summary>
        /// Only stores the attribute name table. The resolver and document stay null until
        /// ReadResources assigns them.
        /// </summary>
        public DocumentReader( AttributeNames attributeNames )
        {
            this.attributeNames = attributeNames;
        }

        /// <summary>
        /// Returns the attribute's text, or null when the element lacks it. Most optional
        /// attributes in this reader are tested against that null.
        /// </summary>
        private string GetAttribute( Dalronia.Xml.XmlElementNode node, Dalronia.Xml.AttributeName attributeName )
        {
            Dalronia.Xml.AttributeValue ga = node.Attributes[attributeName];

            if ( ga == null )
                return null;

            return ga.ToString();
        }

        /// <summary>
        /// Copies a form's content and bounding box onto target. formIds holds one or more form
        /// keys wrapped in one leading and one trailing character and separated by ';'.
        /// </summary>
        private void ApplyForms( ParseContext formIds, Dalronia.Publisher.Rendering.StateTrackingCanvas target )
        {
            // Strips the first and last characters and splits the rest. For example, "{a;b}" gives
            // the ids "a" and "b". Each id must already be in forms, or the dictionary lookup
            // throws.
            string[] ids = formIds.Substring( 1, formIds.Length - 2 ).ToString().Split( ';' );
            BoundingBox bbox = null;

            foreach ( string id in ids )
            {
                // Each id overwrites the target's content and bbox, so after the loop the last
                // id's content and box are what remain.
                target.CurrentLayer.Content = forms[id].CurrentLayer.Content;
                bbox = forms[id].BBox;
            }

            target.BBox = bbox;
        }

        /// <summary>
        /// Parses two numbers, then a keyword. If Utils.ParseBool rejects the keyword, a
        /// two-component triple is returned and nothing after it is read. Otherwise the position
        /// moves past the keyword and a third number is read. The results of TryReadDouble are not
        /// checked.
        /// </summary>
        private Dalronia.Drawing.Colors.ColorTriple ReadColorTriple( ParseContext value )
        {
            int position = 0;

            double r, g, b;

            value.TryReadDouble( ref position, out r );
            value.TryReadDouble( ref position, out g );
            value.SkipWhitespace( ref position );

            int length = value.GetWordLength( position );
            string keyword = value.Substring( position, length ).ToString();

            if ( !Utils.ParseBool( keyword ) )
                return new Dalronia.Drawing.Colors.ColorTriple( r, g );

            position += length;

            value.TryReadDouble( ref position, out b );

            return new Dalronia.Drawing.Colors.ColorTriple( r, g, b );
        }

        /// <summary>
        /// Parses a color written as a color-space name or a {key} reference, optionally followed
        /// by a parenthesized, comma-separated list of components. The opacity is passed through
        /// unchanged to the resulting ColorValue.
        /// </summary>
        private Dalronia.Drawing.Colors.ColorValue ReadColor( ParseContext text, double opacity )
        {
            // index marks where the space name ends. With no '(' the whole text is the name.
            int index = text.IndexOf( '(', 0 );

            if ( index == -1 )
                index = text.Length;

            Dalronia.Drawing.Colors.ColorSpace2 colorSpace = null;

            // A leading '{' refers to a color space read earlier by ReadResources. For
            // "{cs1}(0.5,0.2)" the '(' is at 5, so ToString(1, 3) yields "cs1". Without '(' the
            // text "{cs1}" has length 5 and gives the same key.
            if ( text[0] == '{' )
                colorSpace = colorSpaces[ text.ToString( 1, index - 2 ) ];
            else
            {
                Dalronia.Drawing.Colors.ColorSpace3 kind;
                if ( !Utils.TryParseColorSpace( text.ToString( 0, index ), out kind ) )
                    throw new ArgumentException( "Unknown Color Space" );

                // Only the Gradient kind yields a space here, namely sRGB. Any other parsed kind
                // leaves colorSpace null and reaches the throw below.
                switch ( kind )
                {
                    case Dalronia.Drawing.Colors.ColorSpace3.Gradient:
                        colorSpace = Dalronia.Drawing.Colors.SRgbColorSpace.Instance;
                        break;
                }
            }

            if ( colorSpace == null )
                throw new ArgumentException( "Unknown Color Space" );

            List<double> components = new List<double>();

            // With no parenthesized part, the color carries no component array (null), not an
            // empty one.
            if ( index == text.Length )
                return new Dalronia.Drawing.Colors.ColorValue( opacity, colorSpace, null );

            int position = index + 1;

            double value;
            // Reads components until no ',' follows. For "(0.5,0.2)" it reads 0.5, skips the
            // comma, then reads 0.2 and stops at ')', which is never consumed. An empty "()"
            // throws because the first read fails.
            do
            {
                if ( !text.TryReadDouble( ref position, out value ) )
                    throw new ArgumentException( "Incorrect color component" );

                components.Add( value );
            }
            while ( text.TrySkip( ',', ref position ) );

            return new Dalronia.Drawing.Colors.ColorValue( opacity, colorSpace, components.ToArray() );
        }

        /// <summary>
        /// Builds stroke options from the stroke attributes, or returns null when there is no
        /// Stroke color, even if width or dash attributes are present.
        /// </summary>
        private Dalronia.Publisher.Rendering.Graphics.StrokeOptions ReadStroke( Dalronia.Xml.XmlElementNode node )
        {
            Dalronia.Publisher.Rendering.Graphics.StrokeOptions result = new Dalronia.Publisher.Rendering.Graphics.StrokeOptions();

            // Opacity is read before the color because ReadColor needs it. It defaults to 1 when
            // absent.
            double opacity = 1;
            string value = GetAttribute( node, attributeNames.StrokeOpacity );

            if ( value != null )
                opacity = Utils.ReadDouble( value );

            value = GetAttribute( node, attributeNames.Stroke );

            if ( value != null )
                result.color = ReadColor( ( ParseContext ) value, opacity );
            else
                return null;

            value = GetAttribute( node, attributeNames.StrokeLineCap );

            // The line cap is stored as an integer and cast directly to the enum, so any integer
            // value is accepted without a range check.
            if ( value != null )
                result.lineCap = ( Dalronia.Drawing.LineCap2 ) int.Parse( value );

            value = GetAttribute( node, attributeNames.StrokeLineJoin );

            if ( value != null )
                result.lineJoin = Utils.ParseLineJoin( value );

            value = GetAttribute( node, attributeNames.StrokeMiterLimit );

            if ( value != null )
                result.miterLimit = Utils.ReadDouble( value );

            value = GetAttribute( node, attributeNames.StrokeThickness );

            if ( value != null )
                result.width = Utils.ReadDouble( value );

            // Read before the dash array because the DashArray constructor takes the offset
            // together with the lengths. It defaults to 0.
            double dashOffset = 0;
            value = GetAttribute( node, attributeNames.StrokeDashOffset );

            if ( value != null )
                dashOffset = Utils.ReadDouble( value );


            value = GetAttribute( node, attributeNames.StrokeDashArray );

            if ( value != null )
                result.dashStyle = new Dalronia.Drawing.DashArray( Utils.ParseDoubleArray( value ), dashOffset );

            return result;
        }

        /// <summary>
        /// Reads one run of the form "value[:count];" and returns the value, advancing position
        /// past the run. Without ":count" the run covers one item. A value that ends the string
        /// gets count int.MaxValue, so it applies to every remaining item.
        /// </summary>
        private int ReadIntRun( ParseContext value, ref int position, out int count )
        {
            int number;
            value.TryReadInt( ref position, out number );

            // The end-of-input test comes before the ':' test. For "10:3;12", the first call
            // returns 10 with count 3, and the second returns 12 with count int.MaxValue. A final
            // run that has a ':count' still needs a trailing ';' or the method throws.
            if ( position == value.Length )
            {
                count = int.MaxValue; return number;
            }
            else if ( value[position] == ':' )
            {
                position++;
                value.TryReadInt( ref position, out count );
            }
            else
                count = 1;

            // Every run that does not end the string must be closed by ';'. Anything else throws,
            // for example a second number directly after the first.
            if ( value.TrySkip( ';', ref position ) )
                return number;

            throw new Exception( "Incorrect data format" );
        }

        /// <summary>
        /// Same run grammar as ReadIntRun, but the value is a double. The repeat count is still
        /// read as an integer.
        /// </summary>
        private double ReadDoubleRun( ParseContext value, ref int position, out int count )
        {
            double number;
            value.TryReadDouble( ref position, out number );

            if ( position == value.Length )
            {
                count = int.MaxValue;
                return number;
            }
            else if ( value[position] == ':' )
            {
                position++;
                value.TryReadInt( ref position, out count );
            }
            else
                count = 1;

            if ( value.TrySkip( ';', ref position ) )
                return number;

            throw new Exception( "Incorrect data format" );
        }

        /// <summary>
        /// Same run grammar, but the value is a font key between '{' and '}', looked up in fonts.
        /// For "{f1}:4;" it returns fonts["f1"] with count 4. An unknown key makes the dictionary
        /// lookup throw.
        /// </summary>
        private Dalronia.Fonts.Font ReadFontRun( ParseContext value, ref int position, out int count )
        {
            int i = value.IndexOf( '{', position );
            int j = value.IndexOf( '}', i + 1 );

            Dalronia.Fonts.Font result = fonts[value.Substring( i + 1, j - i - 1 ).ToString()];

            position = j + 1;

            if ( position == value.Length )
            {
                count = int.MaxValue;
                return result;
            }
            else if ( value[position] == ':' )
            {
                position++;
                value.TryReadInt( ref position, out count );
            }
            else
                count = 1;

            if ( value.TrySkip( ';', ref position ) )
                return result;

            throw new Exception( "Incorrect data format" );
        }

        /// <summary>
        /// Same run grammar, with a value of "{color,coords}": two integers split at the first
        /// comma. The second integer is cast to Justification before LayoutContext.Create is
        /// called. Either integer failing to parse throws.
        /// </summary>
        private LayoutContext ReadLayoutRun( ParseContext value, ref int position, out int count )
        {
            LayoutContext result;

            int i = value.IndexOf( '{', position );
            int j = value.IndexOf( '}', i + 1 );

            int color;
            int coords;
            int comma = value.IndexOf( ',', i + 1 );
            if ( int.TryParse( value.Substring( i + 1, comma - i - 1 ).ToString(), out color )
                && int.TryParse( value.Substring( comma + 1, j - comma - 1 ).ToString(), out coords ) )
                result = LayoutContext.Create( color, ( Dalronia.Justification ) coords );
            else
                throw new Exception( "Incorrect data format" );

            position = j + 1;

            if ( position == value.Length )
            {
                count = int.MaxValue;
                return result;
            }
            else if ( value[position] == ':' )
            {
                position++;
                value.TryReadInt( ref position, out count );
            }
            else
                count = 1;

            if ( value.TrySkip( ';', ref position ) )
                return result;

            throw new Exception( "Incorrect data format" );
        }

        /// <summary>
        /// Reads a number and treats any nonzero value as true, so "1", "2" and "0.5" are all true.
        /// </summary>
        private bool ReadFlag( ParseContext text, ref int position )
        {
            return ReadDouble( text, ref position ) != 0;
        }

        /// <summary>
        /// Skips any mix of spaces and commas before the number. This is what lets path data
        /// separate arguments with either. Throws when no number follows.
        /// </summary>
        private double ReadDouble( ParseContext text, ref int position )
        {

            while ( text[position] == ' ' || text[position] == ',' )
                position++;

            double result;
            if ( !text.TryReadDouble( ref position, out result ) )
                throw new Exception( "Incorrect path data" );

            return result;
        }

        /// <summary>
        /// Parses path data made of single-letter commands, each followed by its numeric arguments,
        /// into a ClipPath. lastPoint tracks the current end point, which the A, H and V commands
        /// need because their arguments omit part of it.
        /// </summary>
        private Dalronia.Drawing.Graphics.ClipPath<double> ReadPath( ParseContext data )
        {
            int position = 0;

            Dalronia.Drawing.Graphics.ClipPath<double> result = new Dalronia.Drawing.Graphics.ClipPath<double>();
            Dalronia.Vector lastPoint = new Dalronia.Vector();

            // Continues while SkipWhitespace reports more input. Each pass consumes one command
            // letter and its arguments. Letters not listed in the switch are consumed and ignored.
            while ( data.SkipWhitespace( ref position ) )
            {
                char operatoR = data[position++];
                switch ( operatoR )
                {
                    // Arc: radii, rotation, large-arc and sweep flags, then the end point. The
                    // start point is the previous lastPoint.
                    case 'A':
                        double radiusX, radiusY, rotation;
                        bool largeArc, sweep;
                        double x, y;
                        radiusX = ReadDouble( data, ref position );
                        radiusY = ReadDouble( data, ref position );
                        rotation = ReadDouble( data, ref position );
                        largeArc = ReadFlag( data, ref position );
                        sweep = ReadFlag( data, ref position );
                        x = ReadDouble( data, ref position );
                        y = ReadDouble( data, ref position );
                        // Arguments are evaluated left to right, so the old lastPoint.X and
                        // lastPoint.Y are passed as the start before the assignments store x and y
                        // as the new end.
                        result.ArcTo( lastPoint.X, lastPoint.Y, lastPoint.X = x, lastPoint.Y = y, radiusX, radiusY, rotation, largeArc, sweep );
                        break;
                    // B, D, G, I, J and K do nothing and consume no arguments, so any numbers
                    // after them would be read as the next command letter.
                    case 'B':
                        break;
                    // Cubic curve: two control points, then the end point. Only the end point is
                    // saved in lastPoint. The ReadDouble calls consume the input in argument
                    // order.
                    case 'C':
                        result.CurveTo( ReadDouble( data, ref position ),
                            ReadDouble( data, ref position ),
                            ReadDouble( data, ref position ),
                            ReadDouble( data, ref position ),
                            lastPoint.X = ReadDouble( data, ref position ),
                            lastPoint.Y = ReadDouble( data, ref position ) );
                        break;
                    case 'D':
                        break;
                    case 'E':
                        // An 'A' directly after 'E', with no space, selects an elliptic arc of six
                        // numbers and a flag. Otherwise 'E' is an ellipse of four numbers. Neither
                        // form updates lastPoint.
                        if ( data[position] == 'A' )
                        {
                            position++;
                            result.EllipticArc( ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadFlag( data, ref position ) );
                        }
                        else
                            result.Ellipse( ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ),
                                ReadDouble( data, ref position ) );
                        break;
                    // Reads one number and discards it, then ends the path.
                    case 'F':
                        ReadDouble( data, ref position );
                        result.EndPath();
                        break;
                    case 'G':
                        break;
                    // Horizontal line: only X is given, and Y is carried over from lastPoint.
                    // After "M 10 20 H 50" the line goes to (50, 20).
                    case 'H':
                        result.LineTo( lastPoint.X = ReadDouble( data, ref position ),
                            lastPoint.Y );
                        break;
                    case 'I':
                        break;
                    case 'J':
                        break;
                    case 'K':
                        break;
                    case 'L':
                        result.LineTo( lastPoint.X = ReadDouble( data, ref position ),
                            lastPoint.Y = ReadDouble( data, ref position ) );
                        break;
                    // Both coordinates are read into locals before MoveTo, and both are stored as
                    // the new lastPoint.
                    case 'M':
                    {
                        var aa = ReadDouble( data, ref position );
                        var bb=    ReadDouble( data, ref position );
                        result.MoveTo( lastPoint.X = aa,
                            lastPoint.Y = bb);
                        break;
                    }
                    case 'Q':
                        result.QuadTo( ReadDouble( data, ref position ),
                            ReadDouble( data, ref position ),
                            lastPoint.X = ReadDouble( data, ref position ),
                            lastPoint.Y = ReadDouble( data, ref position ) );
                        break;
                    // Circle from three numbers. Like ellipses, it leaves lastPoint unchanged.
                    case 'R':
                        result.Circle( ReadDouble( data, ref position ),
                            ReadDouble( data, ref position ),
                            ReadDouble( data, ref position ) );
                        break;
                    // Vertical line: X is carried over from lastPoint and only Y is read.
                    case 'V':
                        result.LineTo( lastPoint.X, lastPoint.Y = ReadDouble( data, ref position ) );
                        break;
                    // After closing, lastPoint returns to its default value, so a following H, V
                    // or A without an M starts from that default rather than from the closed
                    // figure.
                    case 'Z':
                        result.ClosePath();
                        lastPoint = default( Dalronia.Vector );
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null when the Data attribute is missing. Otherwise it returns the parsed path
        /// with a stroke (null when ReadStroke finds no Stroke) and a fill that is null unless a
        /// Fill attribute is present.
        /// </summary>
        private Dalronia.Publisher.Rendering.Graphics.PathElement ReadPathElement( Dalronia.Xml.XmlElementNode node )
        {
            Dalronia.Xml.AttributeValue dataAttribute = node.Attributes[attributeNames.Data];
            if ( dataAttribute == null )
                return null;

            Dalronia.Drawing.Graphics.ClipPath<double> path = ReadPath( ( ParseContext ) dataAttribute.ToString() );

            Dalronia.Publisher.Rendering.Graphics.StrokeOptions stroke = ReadStroke( node );
            Dalronia.Publisher.Rendering.Graphics.FillOptions fill = null;

            Dalronia.Xml.AttributeValue fillOpacityAttribute = node.Attributes[attributeNames.FillOpacity];
            Dalronia.Xml.AttributeValue fillAttribute = node.Attributes[attributeNames.Fill];
            if ( fillAttribute != null )
                fill = new Dalronia.Publisher.Rendering.Graphics.FillOptions( ReadColor( ( ParseContext ) fillAttribute.ToString(), fillOpacityAttribute == null ? 1 : Utils.ReadDouble( fillOpacityAttribute.ToString() ) ) );

            return new Dalronia.Publisher.Rendering.Graphics.PathElement( path, fill, stroke );
        }

        /// <summary>
        /// Builds a text element from parallel per-character attributes. Characters supplies the
        /// characters, and each other attribute is a run-length list read with the Read*Run
        /// helpers. Each list keeps one entry per value change, and each TextRun carries flags
        /// marking which lists received a new entry at that character.
        /// </summary>
        private Dalronia.Publisher.Rendering.Graphics.TextElement ReadTextElement( Dalronia.Xml.XmlElementNode node )
        {
            // If Transform is missing, the default-constructed matrix is used. The result of
            // TryParse is not checked.
            Dalronia.Drawing.AffineMatrix transform = new Dalronia.Drawing.AffineMatrix();

            string value = GetAttribute( node, attributeNames.Transform );
            if ( value != null )
                Dalronia.Drawing.AffineMatrix.TryParse( ( ParseContext ) value, out transform );

            Dalronia.Justification justification = Dalronia.Justification.Unspecified;
            value = GetAttribute( node, attributeNames.Justification );

            if ( value != null )
                justification = ( Dalronia.Justification ) int.Parse( value );

            // Unlike in ReadPathElement, a FillOptions always exists here. Its color is set only
            // when a Fill attribute is present.
            Dalronia.Publisher.Rendering.Graphics.FillOptions fill = new Dalronia.Publisher.Rendering.Graphics.FillOptions();

            Dalronia.Xml.AttributeValue fillOpacityAttribute = node.Attributes[attributeNames.FillOpacity];
            Dalronia.Xml.AttributeValue fillAttribute = node.Attributes[attributeNames.Fill];
            if ( fillAttribute != null )
                fill.color = ReadColor( ( ParseContext ) fillAttribute.ToString(), fillOpacityAttribute == null ? 1 : Utils.ReadDouble( fillOpacityAttribute.ToString() ) );

            Dalronia.Publisher.Rendering.Graphics.StrokeOptions stroke = ReadStroke( node );

            ParseContext characters = ( ParseContext ) GetAttribute( node, attributeNames.Characters );
            ParseContext glyphIndices = ( ParseContext ) GetAttribute( node, attributeNames.GlyphIndices );
            ParseContext fontRuns = ( ParseContext ) GetAttribute( node, attributeNames.Font );
            ParseContext advances = ( ParseContext ) GetAttribute( node, attributeNames.Advances );
            ParseContext xOffsets = ( ParseContext ) GetAttribute( node, attributeNames.XOffsets );
            ParseContext yOffsets = ( ParseContext ) GetAttribute( node, attributeNames.YOffsets );
            ParseContext characterSpacings = ( ParseContext ) GetAttribute( node, attributeNames.CharacterSpacings );
            ParseContext wordSpacings = ( ParseContext ) GetAttribute( node, attributeNames.WordSpacings );
            ParseContext clusters = ( ParseContext ) GetAttribute( node, attributeNames.Clusters );
            ParseContext scales = ( ParseContext ) GetAttribute( node, attributeNames.Scales );
            ParseContext layouts = ( ParseContext ) GetAttribute( node, attributeNames.Layouts );

            // The Characters attribute fixes how many runs are produced. Every run list below is
            // consumed once per character.
            int length = characters.Length;

            int glyphIndexCount = 0, glyphIndexPosition = 0, fontCount = 0, fontPosition = 0;
            int advanceCount = 0, advancePosition = 0, xOffsetCount = 0, xOffsetPosition = 0;
            int yOffsetCount = 0, yOffsetPosition = 0, characterSpacingCount = 0, characterSpacingPosition = 0;
            int wordSpacingCount = 0, wordSpacingPosition = 0, clusterCount = 0, clusterPosition = 0;
            int layoutCount = 0, layoutPosition = 0, scaleCount = 0, scalePosition = 0;

            Dalronia.Collections.ItemList<double> advanceList = new Dalronia.Collections.ItemList<double>();
            Dalronia.Collections.ItemList<double> yOffsetList = new Dalronia.Collections.ItemList<double>();
            Dalronia.Collections.ItemList<double> xOffsetList = new Dalronia.Collections.ItemList<double>();
            Dalronia.Collections.ItemList<double> wordSpacingList = new Dalronia.Collections.ItemList<double>();
            Dalronia.Collections.ItemList<double> characterSpacingList = new Dalronia.Collections.ItemList<double>();
            Dalronia.Collections.ItemList<LayoutContext> layoutList = new Dalronia.Collections.ItemList<LayoutContext>();
            Dalronia.Collections.ItemList<double> scaleList = new Dalronia.Collections.ItemList<double>();
            Dalronia.Collections.ItemList<int> clusterList = new Dalronia.Collections.ItemList<int>();

            // For a missing or empty attribute, the list gets one default entry and the count is
            // set to length, so the loop never reads that attribute and never flags it. Advances
            // and fonts have no such default and must be present.
            if ( ParseContext.IsNullOrEmpty( glyphIndices ) )
                glyphIndexCount = length;

            if ( ParseContext.IsNullOrEmpty( xOffsets ) )
            {
                xOffsetList.Add( 0 );
                xOffsetCount = length;
            }

            if ( ParseContext.IsNullOrEmpty( yOffsets ) )
            {
                yOffsetList.Add( 0 );
                yOffsetCount = length;
            }

            if ( ParseContext.IsNullOrEmpty( characterSpacings ) )
            {
                characterSpacingList.Add( 0 );
                characterSpacingCount = length;
            }

            if ( ParseContext.IsNullOrEmpty( wordSpacings ) )
            {
                wordSpacingList.Add( 0 );
                wordSpacingCount = length;
            }

            if ( ParseContext.IsNullOrEmpty( layouts ) )
            {
                layoutList.Add( LayoutContext.Default );
                layoutCount = length;
            }

            if ( ParseContext.IsNullOrEmpty( scales ) )
            {
                scaleList.Add( 1 );
                scaleCount = length;
            }

            if ( ParseContext.IsNullOrEmpty( clusters ) )
            {
                clusterList.Add( 0 );
                clusterCount = length;
            }

            // One bit per list. A bit is set on a run when that run appended a new entry to the
            // matching list.
            const int AdvanceFlag = 1 << 0x00;
            const int XOffsetFlag = 1 << 0x01;
            const int YOffsetFlag = 1 << 0x02;
            const int CharacterSpacingFlag = 1 << 0x03;
            const int WordSpacingFlag = 1 << 0x04;
            const int ClusterFlag = 1 << 0x05;
            const int LayoutFlag = 1 << 0x06;
            const int ScaleFlag = 1 << 0x07;

            Dalronia.Collections.ItemList<Dalronia.Text.TextLine.TextRun> runs = new Dalronia.Collections.ItemList<Dalronia.Text.TextLine.TextRun>();
            int glyphIndex = 0;
            Dalronia.Fonts.Font font = null;
            // For each character, each run attribute's remaining count is decremented. When a
            // count reaches zero, the next run is read before the decrement.
            for ( int i = 0, flags, character = 0; i < length; i++ )
            {
                flags = 0;
                character = characters[i];

                // fontCount starts at 0, so the first character always reads a font run.
                if ( fontCount <= 0 )
                    font = ReadFontRun( fontRuns, ref fontPosition, out fontCount );
                fontCount--;

                // A new glyph-index run is read only when the count is exhausted. While a run's
                // count is still positive, or when GlyphIndices is absent, the index comes from
                // the current font's encoding of the character.
                if ( glyphIndexCount <= 0 )
                {
                    glyphIndex = ReadIntRun( glyphIndices, ref glyphIndexPosition, out glyphIndexCount );
                }
                else
                    glyphIndex = font.Encoding.GetGlyphIndex( character );
                glyphIndexCount--;

                // For five characters and advances "10:3;12": character 0 reads 10 (count 3) and
                // sets the flag, characters 1 and 2 read nothing, character 3 reads 12 (count
                // int.MaxValue) and sets the flag, and character 4 reads nothing. advanceList ends
                // as [10, 12].
                if ( advanceCount <= 0 )
                {
                    flags |= AdvanceFlag;
                    double advance = ReadDoubleRun( advances, ref advancePosition, out advanceCount );
                    advanceList.Add( advance );
                }
                advanceCount--;

                if ( xOffsetCount <= 0 )
                {
                    flags |= XOffsetFlag;
                    double xOffset = ReadDoubleRun( xOffsets, ref xOffsetPosition, out xOffsetCount );
                    xOffsetList.Add( xOffset );
                }
                xOffsetCount--;

                if ( yOffsetCount <= 0 )
                {
                    flags |= YOffsetFlag;
                    double yOffset = ReadDoubleRun( yOffsets, ref yOffsetPosition, out yOffsetCount );
                    yOffsetList.Add( yOffset );
                }
                yOffsetCount--;

                if ( characterSpacingCount <= 0 )
                {
                    flags |= CharacterSpacingFlag;
                    double characterSpacing = ReadDoubleRun( characterSpacings, ref characterSpacingPosition, out characterSpacingCount );
                    characterSpacingList.Add( characterSpacing );
                }
                characterSpacingCount--;

                if ( wordSpacingCount <= 0 )
                {
                    flags |= WordSpacingFlag;
                    double wordSpacing = ReadDoubleRun( wordSpacings, ref wordSpacingPosition, out wordSpacingCount );
                    wordSpacingList.Add( wordSpacing );
                }
                wordSpacingCount--;

                if ( layoutCount <= 0 )
                {
                    flags |= LayoutFlag;
                    LayoutContext layout = ReadLayoutRun( layouts, ref layoutPosition, out layoutCount );
                    layoutList.Add( layout );
                }
                layoutCount--;

                if ( scaleCount <= 0 )
                {
                    flags |= ScaleFlag;
                    double scale = ReadDoubleRun( scales, ref scalePosition, out scaleCount );
                    scaleList.Add( scale );
                }
                scaleCount--;

                if ( clusterCount <= 0 )
                {
                    flags |= ClusterFlag;
                    int cluster = ReadIntRun( clusters, ref clusterPosition, out clusterCount );
                    clusterList.Add( cluster );
                }
                clusterCount--;

                // TextOptions.None is passed for every run. The per-character differences are
                // carried only by the flags and the lists.
                runs.Add( new Dalronia.Text.TextLine.TextRun( character, new Dalronia.Fonts.GlyphMetrics( font, glyphIndex ), Dalronia.Text.TextOptions.None, flags ) );
            }

            // The lists are passed in a different order from the flag bits; the TextLine
            // constructor defines the order by parameter.
            Dalronia.Text.TextLine line = new Dalronia.Text.TextLine( runs, advanceList, xOffsetList, yOffsetList, characterSpacingList, wordSpacingList, clusterList, layoutList, scaleList );

            // The element covers the whole line, from its start to its end.
            Dalronia.Text.TextRange range = new Dalronia.Text.TextRange( line.GetStart(), line.GetEnd() );

            return new Dalronia.Publisher.Rendering.Graphics.TextElement(
                range, Dalronia.Drawing.PaintMode.Fill, new Dalronia.Publisher.Rendering.Graphics.GraphicsState(
                    fill, stroke ), justification, transform );
        }

        /// <summary>
        /// Requires a parseable BBox and an Id already present in images. Either failure throws.
        /// </summary>
        private Dalronia.Publisher.Rendering.Graphics.BitmapElement ReadBitmapElement( Dalronia.Xml.XmlElementNode node )
        {
            BoundingBox bbox = null;
            if ( !BoundingBox.TryParse( ( ParseContext ) GetAttribute( node, attributeNames.BBox ), out bbox ) )
                throw new Exception( "Incorrect bitmap bbox" );

            string id = GetAttribute( node, attributeNames.Id );
            if ( id == null || !images.ContainsKey( id ) )
                throw new Exception( "Incorrect bitmap id" );

            return new Dalronia.Publisher.Rendering.Graphics.BitmapElement( images[id], bbox );
        }


        /// <summary>
        /// Places an earlier form's current layer inside the given bbox. The layer object is shared
        /// with the form, not copied here.
        /// </summary>
        private Dalronia.Publisher.Rendering.Graphics.FormElement ReadFormElement( Dalronia.Xml.XmlElementNode node )
        {
            BoundingBox bbox = null;
            if ( !BoundingBox.TryParse( ( ParseContext ) GetAttribute( node, attributeNames.BBox ), out bbox ) )
                throw new Exception( "Incorrect form bbox" );

            string formId = GetAttribute( node, attributeNames.Form );
            if ( formId == null )
                throw new Exception( "Incorrect form id" );

            // The Form attribute is wrapped in one character at each end, so "{f1}" becomes "f1".
            // An unknown key makes the lookup throw.
            formId = formId.Substring( 1, formId.Length - 2 );
            return new Dalronia.Publisher.Rendering.Graphics.FormElement( forms[formId].CurrentLayer, bbox );
        }

        /// <summary>
        /// Recursively builds a group: transform, optional clip, optional mask, then one item per
        /// recognised child element.
        /// </summary>
        private Dalronia.Publisher.Rendering.Graphics.GraphicsGroup ReadGroup( Dalronia.Xml.XmlElementNode node )
        {
            Dalronia.Publisher.Rendering.Graphics.GraphicsGroup result = new Dalronia.Publisher.Rendering.Graphics.GraphicsGroup( new Dalronia.Publisher.Rendering.Graphics.GraphicsState() );

            Dalronia.Drawing.AffineMatrix transform = new Dalronia.Drawing.AffineMatrix();

            string value = GetAttribute( node, attributeNames.Transform );

            if ( value != null )
                Dalronia.Drawing.AffineMatrix.TryParse( ( ParseContext ) value, out transform );

            result.Transform = transform;

            value = GetAttribute( node, attributeNames.Clip );

            // Clip holds one or more paths separated by ';'. Each path becomes a separate item of
            // the clip region.
            if ( value != null )
            {
                result.Clip = new Dalronia.Drawing.Graphics.ClipRegion();
                string[] coords = value.Split( ';' );

                foreach ( string coord in coords )
                    result.Clip.Items.Add( ReadPath( ( ParseContext ) coord ) );
            }

            value = GetAttribute( node, attributeNames.Mask );

            // The mask is a new form added to the document with a null bbox. ApplyForms then
            // copies a referenced form's content into it. This needs the document field set by
            // ReadResources.
            if ( value != null )
            {
                result.Mask = document.Forms.Add( null );
                ApplyForms( ( ParseContext ) value, result.Mask );
            }

            // The foreach casts every child to an element node, so a non-element child throws. The
            // local-name id selects the reader, and children with other ids are skipped. A nested
            // group recurses into ReadGroup.
            foreach ( Dalronia.Xml.XmlElementNode child in node.Children )
            {
                switch ( child.Name.LocalName.Id )
                {
                    case 3972:
                        result.Items.Add( ReadPathElement( child ) );
                        break;
                    case 5454:
                        result.Items.Add( ReadTextElement( child ) );
                        break;
                    case 473:
                        result.Items.Add( ReadBitmapElement( child ) );
                        break;
                    case 2252:
                        result.Items.Add( ReadFormElement( child ) );
                        break;
                    case 2384:
                        result.Items.Add( ReadGroup( child ) );
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Selects or creates the canvas layer named by the ZIndex attribute, then fills it from
        /// the layer's single child, which is read as the root group.
        /// </summary>
        private void ReadLayer( Dalronia.Xml.XmlElementNode layer, bool existingLayer )
        {
            Measurement zIndex;

            if ( !Measurement.TryParse( ( ParseContext ) ( layer.Attributes[attributeNames.ZIndex] ).ToString(), out zIndex ) )
                throw new Exception( "Incorrect z-index" );

            // Form layers (existingLayer true) index into the canvas's existing Layers. Page
            // layers go through SwapLayer instead.
            if ( existingLayer )
                canvas.CurrentLayer = canvas.Layers[zIndex];
            else
                canvas.SwapLayer( zIndex );

            // Zero children, or more than one, throws before any content is read.
            if ( layer.Children.Count != 1 )
                throw new Exception( "Incorrect root group" );

            canvas.CurrentLayer.Content = ReadGroup( ( layer.Children[0] as Dalronia.Xml.XmlElementNode ) );
        }

        /// <summary>
        /// Maps key to a Font, reusing an already loaded font when possible. First it tries an
        /// exact source-path match. Then it compares file length and the first FontHeaderSize bytes
        /// against each loaded font. Only when both fail does it create a new font and record it in
        /// fontSources.
        /// </summary>
        private void LoadFont( string data, string source, string key )
        {
            Dalronia.Fonts.Font result = null;

            URI lookup_uri = null;
            // The source-path match sees only fonts loaded from a path. Fonts from embedded data
            // are recorded with a null source and never match here.
            if ( source != null )
            {
                foreach ( KeyValuePair<Dalronia.Fonts.Font, string> i in fontSources )
                    if ( i.Value == source )
                    {
                        result = i.Key;
                        break;
                    }

                // The URI is built even when a cached match was found. When data is null, it is
                // the only way the font's bytes are read.
                lookup_uri = new URI( resolver, source, true, null );
            }

            // Two keys naming the same source file end up mapped to the same Font object.
            if ( result != null )
            {
                fonts[key] = result;
                return;
            }

            byte[] current_portion = null;
            long total_length;

            // Embedded data is decoded in full, and its length is the total length. For a path
            // source, only the header is read, and the length comes from FileInfo on the raw
            // source string.
            if ( data != null )
            {
                current_portion = Convert.FromBase64String( data );
                total_length = current_portion.Length;
            }
            else
            {
                current_portion = new byte[FontHeaderSize];

                using ( Stream font = lookup_uri.OpenRead() )
                    font.Read( current_portion, 0, FontHeaderSize );

                total_length = new FileInfo( source ).Length;
            }

            // fontSources also serves as the list of every loaded font. A candidate must have the
            // same total length and identical first FontHeaderSize bytes to be reused.
            foreach ( Dalronia.Fonts.Font i in fontSources.Keys )
            {
                if ( i.SourceFile.Length != total_length )
                    continue;

                Stream stream;
                using ( stream = i.SourceFile.OpenRead() )
                {
                    byte[] portion = new byte[FontHeaderSize];
                    stream.Read( portion, 0, FontHeaderSize );

                    bool any_difference = false;
                    for ( int j = 0; !any_difference && j < FontHeaderSize; j++ )
                        if ( current_portion[j] != portion[j] )
                            any_difference = true;

                    if ( !any_difference )
                    {
                        result = i;
                        break;
                    }
                }
            }

            if ( result != null )
            {
                fonts[key] = result;
                return;
            }

            // A path-based font is created from the URI and recorded with its source, so later
            // calls can match it in the first step.
            if ( data == null )
            {
                result = Dalronia.Fonts.Font.Create( lookup_uri );
                fontSources.Add( result, source );
            }
            else
            {
                // Embedded data is wrapped in a rewound MemoryStream and passed through the URI.
                // The font is recorded with a null source, so only the header comparison can match
                // it later.
                MemoryStream var_stream = new MemoryStream();
                var_stream.Write( current_portion, 0, current_portion.Length );
                var_stream.Seek( 0, SeekOrigin.Begin );

                result = Dalronia.Fonts.Font.Create( new URI( resolver, source, true, var_stream ) );
                fontSources.Add( result, null );
            }

            fonts[key] = result;
        }

        /// <summary>
        /// Reads all resource elements in document order and stores each one under its Key. Because
        /// patterns, masks and text look up earlier resources by key, a form or color space must
        /// appear before anything that references it.
        /// </summary>
        public void ReadResources( Dalronia.Xml.XmlElementNode resources, Dalronia.Publisher.Rendering.Document2 document, Dalronia.IO.ResourceResolver resolver )
        {
            this.resolver = resolver;
            this.document = document;

            foreach ( Dalronia.Xml.XmlElementNode io in resources.Children )
            {
                // Every resource element must carry a Key.
                string key = ( io.Attributes[attributeNames.Key] ).ToString();
                string source = null;
                string data = null;

                switch ( io.Name.LocalName.Id )
                {
                    // Builds a CalGray color space from white point, black point and one gamma
                    // value.
                    case 704:
                        Dalronia.Drawing.Colors.ColorSpace2 calGray = new Dalronia.Drawing.Colors.CalGray(
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.WhitePoint] ).ToString() ),
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.BlackPoint] ).ToString() ),
                            Utils.ReadDouble( ( io.Attributes[attributeNames.Gamma] ).ToString() ) );
                        colorSpaces[key] = calGray;
                        break;

                    // Builds a CalRGB color space from white point, black point, a gamma array and
                    // a matrix array.
                    case 706:
                        Dalronia.Drawing.Colors.ColorSpace2 calRgb = new Dalronia.Drawing.Colors.CalRGB(
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.WhitePoint] ).ToString() ),
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.BlackPoint] ).ToString() ),
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.Gamma] ).ToString() ),
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.Matrix] ).ToString() ) );
                        colorSpaces[key] = calRgb;
                        break;

                    // Font: the Family attribute is read, but its value is not used. Embedded data
                    // comes from the first child, which is expected to be a text node. Either data
                    // or a source must be present.
                    case 2164:
                        source = GetAttribute( io, attributeNames.Source );

                        GetAttribute( io, attributeNames.Family );
                        if ( io.Children.Count > 0 )
                            data = ( io.Children[0] as Dalronia.Xml.XmlTextNode ).Text;

                        if ( data == null && source == null )
                            throw new Exception( "Incorrect font" );

                        LoadFont( data, source, key );

                        break;

                    // Form: ReadLayer fills the shared canvas field, so it is pointed at a new
                    // document form for the duration of this resource and restored afterwards. The
                    // result of parsing the bbox is not checked.
                    case 2252:
                        Dalronia.Publisher.Rendering.StateTrackingCanvas savedCanvas = canvas;
                        BoundingBox formBox;
                        BoundingBox.TryParse( ( ParseContext ) GetAttribute( io, attributeNames.BBox ), out formBox );
                        canvas = document.Forms.Add( formBox );

                        foreach ( Dalronia.Xml.XmlElementNode layer in io.Children )
                            ReadLayer( layer, true );

                        forms[key] = canvas;
                        canvas = savedCanvas;
                        break;

                    // Image: the Type attribute is read, but its value is not used. Without
                    // embedded data, the image is a LazyImage on the source. With data, the
                    // decoded bytes are put in a rewound MemoryStream and the source is passed
                    // along as well.
                    case 2647:
                        GetAttribute( io, attributeNames.Type );
                        source = GetAttribute( io, attributeNames.Source );

                        if ( io.Children.Count > 0 )
                            data = ( io.Children[0] as Dalronia.Xml.XmlTextNode ).Text;

                        if ( data == null && source == null )
                            throw new Exception( "Incorrect image" );

                        Dalronia.Drawing.IImageResource image;
                        if ( data == null )
                            image = new Dalronia.Drawing.Graphics.LazyImage( source, null );
                        else
                        {
                            MemoryStream imageStream = new MemoryStream();
                            byte[] bitMap = Convert.FromBase64String( data );
                            imageStream.Write( bitMap, 0, bitMap.Length );
                            imageStream.Seek( 0, SeekOrigin.Begin );

                            image = new Dalronia.Drawing.Graphics.LazyImage( imageStream, source, null );
                        }

                        images[key] = image;
                        break;

                    // Builds a Lab color space from white point, black point and range arrays.
                    case 2896:
                        Dalronia.Drawing.Colors.Lab lab = new Dalronia.Drawing.Colors.Lab(
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.WhitePoint] ).ToString() ),
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.BlackPoint] ).ToString() ),
                            Utils.ParseDoubleArray( ( io.Attributes[attributeNames.Range] ).ToString() ) );
                        colorSpaces[key] = lab;
                        break;

                    // Pattern: the content is copied from the forms named in Content onto a new
                    // work surface for the document, so those forms must already have been read.
                    // Transform, tiling and bbox are parsed, and the results of the TryParse calls
                    // are not checked.
                    case 3980:
                        Dalronia.Drawing.AffineMatrix patternMatrix;
                        Dalronia.Drawing.AffineMatrix.TryParse( ( ParseContext ) GetAttribute( io, attributeNames.Transform ), out patternMatrix );

                        Dalronia.Drawing.Colors.PatternColorSpace.PatternTiling tiling = Utils.ParsePatternTiling( GetAttribute( io, attributeNames.Tiling ) );

                        BoundingBox patternBox;
                        BoundingBox.TryParse( ( ParseContext ) GetAttribute( io, attributeNames.BBox ), out patternBox );

                        Dalronia.Publisher.Rendering.StateTrackingCanvas workSurface = new Dalronia.Publisher.Rendering.StateTrackingCanvas( document );
                        ApplyForms( ( ParseContext ) GetAttribute( io, attributeNames.Content ), workSurface );

                        Dalronia.Drawing.Colors.PatternColorSpace pattern = new Dalronia.Drawing.Colors.PatternColorSpace( workSurface, patternBox, tiling, patternMatrix );
                        colorSpaces[key] = pattern;
                        break;

                    // Shading: the Extend attribute is parsed and the result discarded. Start and
                    // end go through ReadColorTriple, and stops go through ReadColor.
                    case 2352:
                        Dalronia.Drawing.AffineMatrix shadingMatrix;
                        Dalronia.Drawing.AffineMatrix.TryParse( ( ParseContext ) GetAttribute( io, attributeNames.Transform ), out shadingMatrix );

                        Dalronia.Drawing.Colors.ColorValue2.ShadingKind shadingKind = Utils.ParseShadingKind( GetAttribute( io, attributeNames.ShadingType ) );

                        Utils.ParseBool( GetAttribute( io, attributeNames.Extend ) );
                        Dalronia.Drawing.Colors.ColorTriple start = ReadColorTriple( ( ParseContext ) GetAttribute( io, attributeNames.Start ) );
                        Dalronia.Drawing.Colors.ColorTriple end = ReadColorTriple( ( ParseContext ) GetAttribute( io, attributeNames.End ) );

                        // Stops are separated by ';'. Each stop is an offset followed by two
                        // colors separated by a single space. For "0.25 {a}(1,0,0) {a}(0,0,1)" the
                        // offset is 0.25 and both colors come from color space "a" with opacity 1.
                        // Because of the split on ' ', a color text cannot contain spaces.
                        string[] stopTexts = GetAttribute( io, attributeNames.Stops ).Split( ';' );
                        List<Dalronia.Drawing.Colors.ColorStop> stops = new List<Dalronia.Drawing.Colors.ColorStop>();
                        foreach ( string stopText in stopTexts )
                        {
                            ParseContext stop = ( ParseContext ) stopText;
                            int stopPosition = 0;
                            double offset;
                            stop.TryReadDouble( ref stopPosition, out offset );
                            stop.SkipWhitespace( ref stopPosition );

                            string[] colors = stop.Substring( stopPosition, stop.Length - stopPosition ).ToString().Split( ' ' );
                            stops.Add( new Dalronia.Drawing.Colors.ColorStop( offset, ReadColor( ( ParseContext ) colors[0], 1 ), ReadColor( ( ParseContext ) colors[1], 1 ) ) );
                        }

                        Dalronia.Drawing.Colors.StitchingFunction shading = new Dalronia.Drawing.Colors.StitchingFunction( start, end, shadingKind, stops, shadingMatrix );
                        colorSpaces[key] = shading;
                        break;
                }
            }
        }

        /// <summary>
        /// Points the canvas field at the page canvas, then reads each child of the selected child
        /// as a layer, with layers swapped in rather than looked up. A page with no matching child
        /// leaves the canvas untouched.
        /// </summary>
        public void ReadPageContent( Dalronia.Xml.XmlElementNode page, Dalronia.Publisher.Rendering.StateTrackingCanvas canvas )
        {
            this.canvas = canvas;
            Dalronia.Xml.XmlElementNode layers = null;
            // Every child is scanned, so if several match, the last one is used.
            foreach ( Dalronia.Xml.XmlElementNode child in page.Children )
            {
                if ( child.Name.LocalName.Id == 2943 )
                    layers = child;
            }

            if ( layers == null )
                return;

            foreach ( Dalronia.Xml.XmlElementNode layer in layers.Children )
                ReadLayer( layer, false );
        }

        /// <summary>
        /// Empties the keyed resource tables so keys can be redefined. fontSources is left intact,
        /// so LoadFont can still match and reuse fonts loaded before the call.
        /// </summary>
        public void Clear()
        {
            colorSpaces.Clear();
            fonts.Clear();
            forms.Clear();
            images.Clear();
        }
    }
}
