/*
 * Recognizes and parses MathML formulas for the document framework. MathMlFormat decides whether a
 * source is MathML, from its MIME type or, for XML sources, from the root element's prefix,
 * namespace or local name, and builds thumbnails as EmbeddedImage objects. MathMlParser reads a
 * MathML stream through a MathEntityReader. It first derives a base style from the owner element's
 * inherited font and color attributes, then reads the root element's display attributes and turns
 * its children into MathElement objects. A lone child is kept as is, and any other number of
 * children is wrapped in one InferredRow. Callers can tally characters per font through the parser
 * and reach its operator table.
 */
#pragma warning disable 1591
using MathDisplayStyle = Dalronia.MathML.DisplayValueAttribute;
namespace Dalronia.MathML
{

	/// <summary>
	/// A DOM Loader for MathML math tags.
	/// </summary>
	internal class MathMlFormat: Dalronia.Drawing.Document.Faces.IDocumentFormat
	{
		public MathMlFormat()
		{
			// Only the keys of this table are used; CanRead never reads the stored true values.
			mimeTypes = new System.Collections.Hashtable();
			mimeTypes[ "image/mathml+xml" ] = true;
			mimeTypes[ "image/math" ] = true;
			mimeTypes[ "xml/math" ] = true;
			// Extensions hands out this array itself, so every caller sees the same instance.
			extensions = new string[] { ".mtml" };
		}

		public string Name
		{
			get
			{
				return "MathML";
			}
		}

		public string[] Extensions
		{
			get
			{
				return extensions;
			}
		}

		public void Configure( Core.ConfigNode config, bool overwrite, string section)
		{
		}

		/// <summary>
		/// How much is inspected depends on the source kind. For an unknown kind only the MIME type
		/// is checked, by an exact key hit or by a type that begins with a key, so "image/math;
		/// charset=utf-8" matches through "image/math". A null MIME type gives false.
		/// </summary>
		public bool CanRead( Core.Source source, Dalronia.Drawing.Document.Faces.SourceKind kind, Core.ProgressTracker log)
		{
			bool result = false;
			switch (kind)
			{
				case Dalronia.Drawing.Document.Faces.SourceKind.Unknown:
				{
					string mimeType = source.MimeType;
					if (mimeType != null)
					{
						if (mimeTypes.ContainsKey( mimeType ) )
						{
							result = true;
						}

						if (!result)
						{
							// The loop does not stop at the first match; result can only move from
							// false to true.
							foreach (string key in mimeTypes.Keys)
							{
								if (mimeType.StartsWith(key))
								{
									result = true;
								}
							}
						}
					}
				}
					break;
				case Dalronia.Drawing.Document.Faces.SourceKind.Xml:
					try
					{
						// The test below reads RootPrefix, NamespaceURI and RootLocalName after
						// this call; any exception here or in the test leaves result false.
						source.ReadRootElement( new Dalronia.Xml.SvgXmlResolver(), new System.Security.Policy.Evidence(), log);
						// Any one of the three is enough: an "m" prefix, the MathML namespace, or
						// a root named math.
						if ("m".Equals(source.RootPrefix) || "http://www.w3.org/1998/Math/MathML".Equals(source.NamespaceURI) || "math".Equals(source.RootLocalName))
						{
							result = true;
						}
					}
					catch 
					{
						result = false;
					}
					break;

				// Any other source kind is accepted without inspecting the source.
				default:
					result = true;
					break;
			}

			return result;
		}

        public bool SupportsStreaming
        {
			get
			{
				return false;
			}
		}

        public Dalronia.Drawing.Document.IDocumentNode Load2(Core.Source source, Dalronia.Drawing.Document.DocumentContext context, Core.ProgressTracker log, Core.ConfigNode config, Dalronia.Drawing.Document.Faces.PageOutput output)
		{
			return null;
		}

        public bool SupportsPreview
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Any exception while building the EmbeddedImage yields null instead of a thumbnail.
		/// </summary>
		public Dalronia.Drawing.Document.Image CreateThumbnail( Core.Source source, Dalronia.Drawing.Document.DocumentContext context)
		{
			try
			{
				return new EmbeddedImage( source, context, context.Resources);
			}
			catch
			{
				return null;
			}
		}

		public System.Collections.IDictionary Metadata
		{
			get
			{
				return null;
			}
		}

		private System.Collections.Hashtable mimeTypes;
		private string[] extensions;
	}

}
namespace Dalronia.MathML
{

	/// <summary>
	/// A MathML Dom Loader for &lt;mtml:math&gt; tag.
	/// </summary>
	internal class MathMlParser: Dalronia.Xml.XmlLoader
	{
		#region Constructors
		/// <summary>
		/// A constructor to create MathML DOM object from the existing XML reader.
		/// </summary>
		/// <param name="xmlReader">A XML reader that points to data to be parsed.</param>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
		public MathMlParser( Dalronia.Xml.MathEntityReader xmlReader, object parent, Dalronia.Core.ProgressTracker log): base( xmlReader, parent, log)
		{
		}

		/// <summary>
		/// A constructor to create MathML DOM object from the given source.
		/// </summary>
		/// <param name="source">A Source that points to data to be parsed.</param>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
		public MathMlParser( Dalronia.Core.Source source, object parent, Dalronia.Core.ProgressTracker log) :
			this( source.OpenStream( log), parent, log, source.Owner as Dalronia.Xml.IXmlElement)
		{
		}

		/// <summary>
		/// A constructor to create MathML DOM object from the file name.
		/// </summary>
		/// <param name="fileName">The file name to be parsed.</param>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
		public MathMlParser( string fileName, object parent, Dalronia.Core.ProgressTracker log): base( fileName, parent, log)
		{
		}

		/// <summary>
		/// A constructor to create MathML DOM object from the existing stream.
		/// </summary>
		/// <param name="input">The stream to be parsed.</param>
		/// <param name="config">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
		/// <param name="owner">The element that holds the formula; its font and color are inherited.</param>
		public MathMlParser( System.IO.Stream input, object config, Dalronia.Core.ProgressTracker log, Dalronia.Xml.IXmlElement owner) : base( config, log)
		{

			// Only a seekable input is kept in stream while parsing; stream is cleared again on
			// every exit path below.
			if( input.CanSeek)
			{
				stream = input;
			}

			try
			{
				// Rewinds to the start so the parse begins at the stream's first byte.
				input.Position = 0;
				Dalronia.Xml.MathEntityReader docRdr = new Dalronia.Xml.MathEntityReader( input);
				reader = docRdr;
				// The style is built before ParseContent, so Style is already set while the child
				// elements are created.
				ApplyInheritedStyle( owner);
				ParseContent( docRdr);
				stream = null;
			}
			catch( System.Xml.XmlException ex)
			{
				// Malformed XML becomes a warning instead of an exception; the parser keeps
				// whatever contents were added before the error, without the final InferredRow
				// wrapping.
				stream = null;
				Log.Warnings.Add( new Dalronia.Core.Error( "Parsing failed: incorrect XML file " + ex.Message, "Dalronia.Xml", Dalronia.Xml.XmlErrorLocation.Create( this)));
			}
			catch( System.Exception e)
			{
				// Any other exception clears stream and propagates to the caller.
				stream = null;
				throw e;
			}
		}

		#endregion

		#region Properties

		#region Config
		/// <summary>
		/// The font settings given as the parent object.
		/// </summary>
		public MathMLFontSettings Config
		{
			// Null when the context held by the base is not a MathMLFontSettings.
			get { return context as MathMLFontSettings;}
		}
		#endregion

		#endregion

		#region Protected Methods
		/// <summary>
		/// Leaves displayStyle and contents describing the root element; the reader finishes on the
		/// closing math tag or at the end of input.
		/// </summary>
		protected override void ParseContent( System.Xml.XmlReader xmlReader)
		{
			// Skips the prolog and any non-element nodes so that the reader rests on the root
			// element.
			xmlReader.MoveToContent();
			if( System.Xml.XmlNodeType.Element != xmlReader.NodeType)
			{
				while( xmlReader.Read() && System.Xml.XmlNodeType.Element != xmlReader.NodeType);
			}

			Dalronia.Xml.MathEntityReader xmlRdr = xmlReader as Dalronia.Xml.MathEntityReader;
			// A root with another name only draws a warning; its attributes and children are still
			// read as if it were math.
			if( !xmlRdr.LocalName.Equals( "math"))
			{
				Log.Warnings.Add( new Dalronia.Core.Error( "Invalid root element", null));
			}

			if( xmlRdr.HasAttributes)
			{
				// Stays empty when there is no mode attribute.
				string mode = "";
				while( xmlRdr.MoveToNextAttribute())
				{
					// Attributes other than display and mode are ignored.
					switch( xmlRdr.Name)
					{
						case "display":
							displayStyle =  new MathDisplayStyle( this, xmlRdr.Value);
							continue;
						case "mode":
							mode = xmlRdr.Value;
							continue;
					}
				}
				
				
				// display wins over mode. Without display, the style is built from mode's value,
				// which may be empty. A root with no attributes at all leaves displayStyle null
				// for the DisplayStyle getter to fill.
				if( displayStyle == null)
				{
					displayStyle = new MathDisplayStyle( this, mode);
				}
			}

			// Reads until an end tag named math; each non-whitespace node reached is handed to
			// CreateElement, and nodes for which it returns null are dropped.
			while( xmlRdr.Read() && (xmlRdr.NodeType != System.Xml.XmlNodeType.EndElement || !xmlRdr.LocalName.Equals( "math")))
			{
				if( System.Xml.XmlNodeType.Whitespace != xmlReader.NodeType)
				{
					MathElement  element = MathElement.CreateElement( xmlRdr, this);
					if( element != null)
					{
						contents.Add( element);
					}
				}
			}

			// Zero or several children are wrapped in one InferredRow. For example, x, + and y
			// give one row holding those three, and an empty math gives one row with no children.
			if( contents.Count != 1)
			{
				InferredRow row = new InferredRow( this);
				row.Contents = contents;
				contents = new System.Collections.ArrayList();
				contents.Add( row);
			}
		}
        
		/// <summary>
		/// Starts contents as an empty list, which ParseContent appends to and may replace.
		/// </summary>
		protected override void InitializeContents()
		{
			contents = new System.Collections.ArrayList();
		}
        
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns the style set from the root's display or mode attribute, or creates a default
		/// one on first read when parsing set none.
		/// </summary>
		public MathDisplayStyle DisplayStyle
		{
			get
			{
				if( displayStyle == null)
				{
					displayStyle = new MathDisplayStyle( this);
				}
				return displayStyle;
			}
			set
			{
				displayStyle = value;
			}
		}

		public System.Collections.ArrayList Contents
		{
			get
			{
				return contents;
			}
		}

		/// <summary>
		/// Resolves an attribute for element, walking up through parents. A compound name, one with
		/// Right, looks up its Left part on this element only and then picks Right from it. When
		/// nothing is found and inherit is true, the search repeats on the parent. A value of type
		/// Inherit is replaced by the parent's value even when inherit is false. If the result is
		/// still null, defaultValue is returned. For example, font-size absent on the owner but set
		/// on its grandparent resolves after two recursive steps.
		/// </summary>
		public static Dalronia.Xml.FO.IAttributeValue Get( Dalronia.Xml.IXmlElement element, Dalronia.Xml.PropertyName name, bool inherit, Dalronia.Xml.FO.IAttributeValue defaultValue)
		{
			Dalronia.Xml.FO.IAttributeValue value = null;

			if( name.Right != null)
			{
				Dalronia.Xml.ElementTree.CompoundAttribute attrs = Get( element, name.Left, false, null) as Dalronia.Xml.ElementTree.CompoundAttribute;
				if( attrs != null)
				{
					value = attrs[ name.Right];
				}
			}
			else if( element.Attributes != null)
			{
				value = element.Attributes[ name];
			}

			if( value == null)
			{
				if( inherit && element.Parent != null)
				{
					value = Get( element.Parent, name, true, defaultValue);
				}
			}

			if( value != null && value.Type == Dalronia.Xml.AttributeType.Inherit)
			{
				value = Get( element.Parent, name, inherit, defaultValue);
			}

			if( value == null)
			{
				return defaultValue;
			}

			return value;
		}

		/// <summary>
		/// Keeps one table per font, mapping character code to number of occurrences: counting 'x'
		/// twice with one font leaves counts[120] at 2. Each new font gets its own table on first
		/// use.
		/// </summary>
		public void CountCharacter(char ch, FontDescriptor font)
		{
			System.Collections.Hashtable counts = charCounts[ font] as System.Collections.Hashtable;

			if( counts == null)
			{
				counts = new System.Collections.Hashtable();
				charCounts[ font] = counts;
			}

			if( counts.ContainsKey( (int) ch))
			{
				counts[ (int) ch] = (int) counts[ (int) ch] + 1;
			}
			else
			{
				counts.Add( (int) ch, (int) 1);
			}
		}

		#endregion

		#region Private Methods
		/// <summary>
		/// Always replaces the style with a fresh MathAttributeSet; the owner's properties are
		/// applied only when an owner is given, otherwise the set keeps its own defaults.
		/// </summary>
		private void ApplyInheritedStyle( Dalronia.Xml.IXmlElement owner)
		{
			style = new MathAttributeSet( this);

			if( owner != null)
			{
				// The owner's font size is inherited like its other font properties; when none is
				// found, the NaN default leaves the MathAttributeSet default in place.
				Dalronia.Xml.LengthValue fontSize = (Dalronia.Xml.LengthValue) Get( owner, owner.Attributes.Owner[ "font-size"], true, new Dalronia.Xml.LengthValue( System.Double.NaN, Dalronia.Xml.LengthValue.LengthUnit.Point));
				double points = fontSize.GetPoints();
				if( !System.Double.IsNaN( points))
				{
					Style.ScriptLevel = new MathSizeAttribute( this, fontSize.GetPoints(), true);
				}
				Style.FontStyle = new FontStyleAttribute( this, Get( owner, owner.Attributes.Owner[ "font-style"], true, new Dalronia.Xml.XmlEnum( Dalronia.Xml.XmlKeyword.MathML)));
				Style.Direction     = new DirectionValue( this, Get( owner, owner.Attributes.Owner[ "font-weight"], true, new Dalronia.Xml.XmlEnum( Dalronia.Xml.XmlKeyword.MathML)));
				// The as cast hands FamilySource null when the resolved value is not a
				// CompositeExpression.
				Style.FontFamily = new FamilySource( this, Get( owner, owner.Attributes.Owner[ "font-family"], true, new Dalronia.Xml.XmlEnum( Dalronia.Xml.XmlKeyword.MathML)) as Dalronia.Xml.CompositeExpression);
				Style.Size  = new MathColorAttribute( this, Get( owner, owner.Attributes.Owner[ "color"], true, new Dalronia.Xml.ColorAttribute( 0, 0, 0)));
			}
		}

		/// <summary>
		/// Returns null for a font whose characters were never counted.
		/// </summary>
		public System.Collections.Hashtable GetCharCounts(FontDescriptor font)

		{
			return charCounts[ font] as System.Collections.Hashtable;
		}

		#endregion

		#region Field Manipulator
		public MathAttributeSet Style
		{
			get
			{
				return style;
			}
		}

		/// <summary>
		/// Null when reader is not a MathEntityReader.
		/// </summary>
		public Dalronia.Xml.MathEntityReader XmlReader
		{
			get
			{
				return reader as Dalronia.Xml.MathEntityReader;
			}
		}
		#endregion

		#region Field
		protected MathDisplayStyle displayStyle;
		protected System.Collections.ArrayList contents;
		#endregion

		#region Member
		private MathAttributeSet style;
		System.Collections.Hashtable charCounts = new System.Collections.Hashtable();
		#endregion

        #region Operator Table
        public MathMLOperatorTable Dictionary
        {
            get
            {
                return operatorTable;
            }
        }

        /// <summary>
        /// Each parser builds its own operator table.
        /// </summary>
        private MathMLOperatorTable operatorTable = new MathMLOperatorTable();
        #endregion


    }
}
