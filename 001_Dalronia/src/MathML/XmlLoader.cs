namespace Dalronia.Xml
{

	/// <summary>
	/// The abstract class to load ancestor of clasess that parse XML data.
	/// </summary>
	internal abstract class XmlLoader
	{
		protected System.IO.Stream stream;
		protected object context;
		protected System.Xml.XmlReader reader;
		protected Dalronia.Core.ProgressTracker logSink;
		protected ScopedAttributeStack result;

        public string sourcePath = "";
		#region Constructors
		/// <summary>
		/// A contructor to create DOM object.
		/// </summary>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
        public XmlLoader(object parent, Dalronia.Core.ProgressTracker log)
		{
			context = parent;
			logSink = log;
			InitializeContents();
		}

		/// <summary>
		/// A constructor to create DOM object from the existing XML reader.
		/// </summary>
		/// <param name="xmlReader">A XML reader that points to data to be parsed.</param>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
        public XmlLoader(System.Xml.XmlReader xmlReader, object parent, Dalronia.Core.ProgressTracker log)
		{
			reader = xmlReader;
			context = parent;
			logSink = log;
			InitializeContents();
			// Both syntax errors and other exceptions are logged as warnings here, so this
			// constructor never throws on bad content.
			try
			{
				ParseContent( xmlReader);
			}
			catch( System.Xml.XmlException ex)
			{
				// Errors go into the Warnings list of the log, the same as warnings.
				Log.Warnings.Add( new Dalronia.Core.Error( "Parsing failed: incorrect XML file " + ex.Message, "Dalronia.Xml", XmlErrorLocation.Create( this)));
			}
			catch( System.Exception ex)
			{
				Log.Warnings.Add( new Dalronia.Core.Error( ex.Message, "Dalronia.Xml", XmlErrorLocation.Create( this)));
			}
		}

        public XmlLoader(System.Xml.XmlReader xmlReader, object parent, Dalronia.Core.ProgressTracker log, object data)
		{
			reader = xmlReader;
			context = parent;
			logSink = log;
			InitializeContents();
			try
			{
				ParseContent( xmlReader, data);
			}
			catch( System.Xml.XmlException ex)
			{
				Log.Warnings.Add( new Dalronia.Core.Error( "Parsing failed: incorrect XML file " + ex.Message, "Dalronia.Xml", XmlErrorLocation.Create( this)));
			}
			catch( System.Exception ex)
			{
				Log.Warnings.Add( new Dalronia.Core.Error( ex.Message, "Dalronia.Xml", XmlErrorLocation.Create( this)));
			}
		}

		/// <summary>
		/// A constructor to create DOM object from the existing file name.
		/// </summary>
		/// <param name="fileName">The file name to be parsed.</param>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
        public XmlLoader(string fileName, object parent, Dalronia.Core.ProgressTracker log)
		{
			context = parent;
			logSink = log;
            sourcePath = fileName;
			// The file stream is kept in BaseStream only if it can seek.
			System.IO.Stream fileStream = new System.IO.FileStream( fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			if( fileStream.CanSeek)
			{
				stream = fileStream;
			}
			InitializeContents();
			try
			{
                Dalronia.Xml.ValidatingXmlReader docRdr;

                System.Xml.XmlTextReader textRdr = new System.Xml.XmlTextReader(fileStream);
                // DTDs are parsed for entities, but with the resolver set to null no external DTD
                // or entity is fetched.
                textRdr.DtdProcessing = System.Xml.DtdProcessing.Parse;
                textRdr.XmlResolver = null;
                docRdr = new Dalronia.Xml.ValidatingXmlReader(textRdr);


                docRdr.ValidationType = System.Xml.ValidationType.None;
				docRdr.XmlResolver = null;
				reader = docRdr;
				ParseContent( docRdr);
				stream = null;
			}
			catch( System.Xml.XmlException ex)
			{
				stream = null;
				Log.Warnings.Add( new Dalronia.Core.Error( "Parsing failed: incorrect XML file " + ex.Message, "Dalronia.Xml", XmlErrorLocation.Create( this)));
			}
			catch( System.Exception e)
			{
				stream = null;
				throw e;
			}
		}

		/// <summary>
		/// A constructor to create DOM object from the existing stream.
		/// </summary>
		/// <param name="input">The stream to be parsed.</param>
		/// <param name="parent">A reference to the parent object.</param>
		/// <param name="log">Context of the error report</param>
        public XmlLoader(System.IO.Stream input, object parent, Dalronia.Core.ProgressTracker log)
		{
			context = parent;
			if( input.CanSeek)
			{
				stream = input;
			}
			logSink = log;
			InitializeContents();
			try
			{
				input.Position = 0;
				System.Xml.XmlTextReader textRdr = new System.Xml.XmlTextReader( input);
				textRdr.DtdProcessing = System.Xml.DtdProcessing.Parse;
				textRdr.XmlResolver = null;
				System.Xml.XmlValidatingReader docRdr = new System.Xml.XmlValidatingReader( textRdr);
				docRdr.ValidationType = System.Xml.ValidationType.None;
				docRdr.XmlResolver = null;
				reader = docRdr;
				ParseContent( docRdr);
				stream = null;
			}
			catch( System.Xml.XmlException ex)
			{
				stream = null;
				Log.Warnings.Add( new Dalronia.Core.Error( "Parsing failed: incorrect XML file " + ex.Message, "Dalronia.Xml", XmlErrorLocation.Create( this)));
			}
			catch( System.Exception e)
			{
				stream = null;
				throw e;
			}
		}

		#endregion

		#region Abstract Methods
		/// <summary>
		/// An abstract method to parse XML data.
		/// </summary>
		/// <param name="xmlReader">A XML reader that points to data to be parsed.</param>
        protected abstract void ParseContent(System.Xml.XmlReader xmlReader);

		/// <summary>
		/// An abstract method to initialize internal data.
		/// </summary>
		protected abstract void InitializeContents();
		#endregion

        public System.IO.Stream BaseStream
        {
            get
            {
                return stream;
            }
        }


        #region Virtual Methods
		/// <summary>
		/// A virtual method to parse XML data with additional data.
		/// </summary>
		/// <param name="xmlReader">A XML reader that points to data to be parsed.</param>
		/// <param name="data">Additional data to help parse method to parse data.</param>
		/// <remarks>If no additional data is necessary to parse,
		/// just override protected <see cref="ParseContent(System.Xml.XmlReader)"/> method without this one.</remarks>
        protected virtual void ParseContent(System.Xml.XmlReader xmlReader, object data)
		{
			// Default ignores data, so subclasses that need no extra data override only the
			// one-argument form.
			ParseContent( xmlReader);
		}

        /// <summary>
        /// Adds a warning to the log.
        /// </summary>
        /// <param name="message">Warning message</param>
        public virtual void AddWarning(string message)
        {
            Log.Warnings.Add(new Dalronia.Core.Warning(message, "Dalronia.Xml",XmlErrorLocation.Create(this)));
        }

        /// <summary>
        /// Adds a warning to the log.
        /// </summary>
        /// <param name="message">Warning message</param>
        public virtual void AddWarning(string message, string location)
        {
            Log.Warnings.Add(new Dalronia.Core.Warning(message, "Dalronia.Xml", XmlErrorLocation.Create(this, location))); 
        }

        /// <summary>
        /// Adds an error to the log.
        /// </summary>
        /// <param name="message">Error message</param>
        public virtual void AddError(string message)
        {
            Log.Warnings.Add(new Dalronia.Core.Error(message, "Dalronia.Xml", XmlErrorLocation.Create(this)));
        }

        /// <summary>
        /// Adds an error to the log.
        /// </summary>
        /// <param name="message">Error message</param>
        public virtual void AddError(string message, string location)
        {
            Log.Warnings.Add(new Dalronia.Core.Error(message, "Dalronia.Xml", XmlErrorLocation.Create(this, location)));
        }


        public virtual ScopedAttributeStack GetResult()
        {
            return result;
        }


		#endregion

		#region Properties
		/// <summary>
		/// A public property to get the XML reader that parses XML data.
		/// </summary>
        public System.Xml.XmlReader XmlReader
		{
			get
			{
				return reader;
			}
		}

        public Dalronia.Core.ProgressTracker Log
		{
			get
			{
				return logSink;
			}
		}



		#endregion
	}

}
