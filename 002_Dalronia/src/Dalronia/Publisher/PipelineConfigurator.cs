using System.Xml.Serialization;
using System;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Schema;
using System.IO;
using Dalronia.Publisher.Paging;
using Dalronia.Publisher.Events;
namespace Dalronia.Publisher
{
	using IProcessor = Dalronia.Publisher.ITransformStep;
	using IStreamProcessor = Dalronia.Publisher.IDataStep;
	using XslFoPublisher = Dalronia.Xml.Fo.XslFoProcessor;
	using SvgImporter = Dalronia.Xml.Svg.SvgProcessor;
	using SvgzProcessor = Dalronia.Xml.Svg.SvgzProcessor;
	using MathMLProcessor = Dalronia.Xml.MathMl.MathMlProcessor;
	using HtmlProcessor = Dalronia.Xml.Dom.HtmlProcessor;
	using GdiFormat = Dalronia.Publisher.Layout.GdiImageFilter;
	using WmfImageProcessor = Dalronia.Publisher.Wmf.WmfFilter;
	using DocumentFormat = Dalronia.Components.ComponentGroup;
	using Office2003XmlPublisher = Dalronia.Formatting.Presets.WordMlFormatter;
	using WordDocXPublisher = Dalronia.Formatting.Presets.WordDocxFormat;
	using Word2003DocPublisher = Dalronia.Formatting.Presets.Word2003DocHandler;
	/// <summary>
	/// Registers the engine's input processors on w.Processor according to the bits set in options;
	/// bits that are not set leave their processors unregistered.
	/// </summary>
	internal class PipelineConfigurator
	{
		public static void Configure( global::Dalronia.Publisher.APEngine w, int options )
		{
			XslFoPublisher xquery = null;
			// Bit 0x0002 creates the XslFoPublisher.
			if( ( options & 0x0002 ) != 0 )
			{
				xquery = new XslFoPublisher( w.Processor );
				w.Processor.RegisterXmlFormat( (IProcessor) xquery );
			}
			if( ( options & 0x0004 ) != 0 )
			{
				w.Processor.RegisterXmlFormat( (IProcessor) new SvgImporter( w.Processor ) );
				w.Processor.RegisterFormat( (IStreamProcessor) new SvgzProcessor() );
			}
			// This if has no braces, so it guards only the MathML registration; the block that
			// follows always runs, whatever bit 0x8000 is.
			if( ( options & 0x8000 ) != 0 )
				w.Processor.RegisterXmlFormat( (IProcessor) new MathMLProcessor( w.Processor ) );
			{
				HtmlProcessor xpath = null;
				// Bit 0x0008 creates the HtmlProcessor. It is registered both as an IProcessor and
				// as an IStreamProcessor, and the HTML transform processor wraps it.
				if( ( options & 0x0008 ) != 0 )
				{
					xpath = new HtmlProcessor( w.Processor );
					w.Processor.RegisterXmlFormat( (IProcessor) xpath );
					w.Processor.RegisterFormat( (IStreamProcessor) xpath );
					global::Dalronia.Xml.Html.HtmlTransformProcessor xslt = new global::Dalronia.Xml.Html.HtmlTransformProcessor( w.Processor, xpath );
					w.Processor.RegisterFormat( (IStreamProcessor) xslt );
				}
				// Runs when either 0x0010 or 0x1000 is set: the WordprocessingML schema, and the Word 2003 XML and
				// DOCX formats read through it, registered only when 0x0008 is set, not on 0x0010 alone; 0x1000 adds
				// the binary Word (.doc) format. The VML format of their pictures is registered once, on either of these.
				if( ( options & ( 0x0010 | 0x1000 ) ) != 0 )
				{
					DocumentFormat math = new DocumentFormat( w.Processor.NodeCache );
					if( ( options & 0x0008 ) != 0 )
					{
						w.Processor.RegisterXmlFormat( (IProcessor) new Office2003XmlPublisher( w.Processor, math, new global::Dalronia.Components.ComponentSet( w.Processor.NodeCache, math ) ) );
						w.Processor.RegisterFormat( (IStreamProcessor) new WordDocXPublisher( w.Processor, math ) );
					}
					if( ( options & 0x1000 ) != 0 )
						w.Processor.RegisterFormat( (IStreamProcessor) new Word2003DocPublisher( w.Processor, math ) );
					if( ( options & ( 0x0008 | 0x1000 ) ) != 0 )
						w.Processor.RegisterXmlFormat( (IProcessor) new global::Dalronia.Layout.VmlProcessor( new global::Dalronia.Layout.VmlSettings( w.Processor.NodeCache, math ), w.Processor ) );
				}
			}
			// The image stream processors are registered whatever the options are. The WMF
			// processor and the renderer share one GdiFormat instance.
			GdiFormat gdiFormat = new GdiFormat();
			w.Processor.RegisterFormat( (IStreamProcessor) new global::Dalronia.Publisher.Paging.ZImageProcessor() );
			w.Processor.RegisterFormat( (IStreamProcessor) new WmfImageProcessor( gdiFormat ) );
			w.Processor.RegisterFormat( (IStreamProcessor) gdiFormat );
		}
	}
	/// <summary>
	/// Implements the conversion log.
	/// </summary>
	[Guid( "EB762F08-78FB-4b74-A586-F6CADFBB3AA1" )]
	[ClassInterface( ClassInterfaceType.AutoDual )]
	internal class ConversionLog : IXmlSerializable
	{
		internal Log innerLog;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConversionLog"/> class.
		/// </summary>
		public ConversionLog()
		{
			this.innerLog = new Log();
		}

		/// <summary>
		/// Creates new log item.
		/// </summary>
		/// <param name="stage">Processing step identifier. May not be null or empty string.</param>
		/// <param name="weight">Relative execution time, must be greater than or equal to 0 and less than or equal to 1.</param>
		/// <returns>Index of new log item.</returns>
		public int AddStage( string stage, double weight )
		{
			ArgumentValidator.ValidateStage( stage );
			ArgumentValidator.ValidateWeight( weight );
			return this.innerLog.BeginTask( stage, weight );
		}

		/// <summary>
		/// Closes log item identified by itemIndex.
		/// </summary>
		/// <param name="itemIndex">Item index.</param>
		public void EndStage( int itemIndex )
		{
			this.innerLog.EndTask( itemIndex );
		}

		/// <summary>
		/// Attaches exception to specified log item.
		/// </summary>
		/// <param name="exception">Exception</param>
		/// <param name="itemIndex">Item index.</param>
		public void LogException( Exception exception, int itemIndex )
		{
			this.innerLog.FailTask( exception, itemIndex );
		}

		/// <summary>
		/// Creates message in the root log item.
		/// </summary>
		/// <param name="message">Message text.</param>
		public void Message( string message )
		{
			this.innerLog.Message( LogSeverity.Default, message, null );
		}

		/// <summary>
		/// Adds given log to this log.
		/// </summary>
		/// <param name="log">Log that is appended.</param>
		public void Add( ConversionLog log )
		{
			if( log == null )
				throw new ArgumentNullException( "log" );
			foreach( IXmlPersistable item in log.innerLog.Root.Items )
				this.innerLog.Root.Items.Add( item );
			this.innerLog.Root.End = log.innerLog.Root.End;
		}

		/// <summary>
		/// Gets total execution time recorded in the log.
		/// </summary>
		public System.TimeSpan TotalTime
		{
			get { return this.innerLog.Root.Elapsed; }
		}

		/// <summary>
		/// Gets underlying Log object.
		/// </summary>
		public Log Log
		{
			get { return this.innerLog; }
		}

		/// <summary>
		/// Writes this log to the file. Uses UTF-8 encoding.
		/// </summary>
		/// <param name="path">Specifies file where log is written.</param>
		public void Save( string path )
		{
			// The stream created here is always closed, because the overload is called with close
			// set to true.
			this.Save( System.IO.File.Create( path ) , true );
		}

		/// <summary>
		/// Writes this log to the stream. Uses UTF-8 encoding.
		/// </summary>
		/// <param name="stream">Specifies stream where log is written</param>
		/// <param name="close">Specifies, whether stream is closed after recording.</param>
		public void Save( Stream stream, bool close )
		{
			// When close is true, the finally block closes the stream even if writing throws. The
			// writer itself is never disposed here; it is only flushed.
			try
			{
				XmlTextWriter xmlWriter = new XmlTextWriter( stream, System.Text.Encoding.UTF8 );
				xmlWriter.Formatting = System.Xml.Formatting.Indented;
				xmlWriter.IndentChar = ' ';
				xmlWriter.Indentation = 3;
				xmlWriter.WriteStartDocument();
				this.innerLog.WriteXml( xmlWriter );
				xmlWriter.WriteEndDocument();
				xmlWriter.Flush();
			}
			finally
			{
				if( close )
					stream.Close();
			}
		}
		public event Events.ProgressHandler StageStarted
		{
			// Each accessor wraps the handler in a new delegate. Remove therefore builds a
			// different delegate instance from the one that add subscribed.
			add { this.innerLog.ProgressChanged += new PairedValueHandler( value.Invoke ); }
			remove { this.innerLog.ProgressChanged -= new PairedValueHandler( value.Invoke ); }
		}
		public event LevelLogHandler StageFinished
		{
			add { this.innerLog.WarningRaised += new PublisherEventHandler( value.Invoke ); }
			remove { this.innerLog.WarningRaised -= new PublisherEventHandler( value.Invoke ); }
		}
		public event SeverityLogHandler MessageLogged
		{
			add { this.innerLog.MessageRaised += new PublisherCallback( value.Invoke ); }
			remove { this.innerLog.MessageRaised -= new PublisherCallback( value.Invoke ); }
		}
		public event NamedValueHandler WarningRaised
		{
			add { this.innerLog.StageCompleted += new StyleSetHandler( value.Invoke ); }
			remove { this.innerLog.StageCompleted -= new StyleSetHandler( value.Invoke ); }
		}
		public event NamedValueHandler ErrorRaised
		{
			add { this.innerLog.StageStarted += new StyleSetHandler( value.Invoke ); }
			remove { this.innerLog.StageStarted -= new StyleSetHandler( value.Invoke ); }
		}
		/// <summary>
		/// Returning null from GetSchema is the usual value for IXmlSerializable implementations.
		/// </summary>
		XmlSchema IXmlSerializable.GetSchema()
		{
			return null;
		}

		void IXmlSerializable.ReadXml( XmlReader reader )
		{
			this.innerLog.ReadXml( reader );
		}

		void IXmlSerializable.WriteXml( XmlWriter writer )
		{
			this.innerLog.WriteXml( writer );
		}
	}
	/// <summary>
	/// Represents a source that is transformed by APEngine. Specifies input format.
	/// </summary>
	[Guid( "FE099351-1B2C-454e-94DD-6EB31D287291" )]
	[ClassInterface( ClassInterfaceType.AutoDual )]
	internal class ApSource : IDisposable
	{
		private readonly APEngine engine;
		private LegacyFormat format;
		internal Dalronia.IO.DataSource source;
		internal bool disposed;

		/// <summary>
		/// The resource is owned by this instance and is released by Dispose.
		/// </summary>
		internal ApSource( APEngine engine, Dalronia.IO.DataSource source, LegacyFormat format )
		{
			this.engine = engine;
			this.source = source;
			this.format = format;
		}

		/// <summary>
		/// Gets resource associated with this instance.
		/// </summary>
		public Dalronia.IO.DataSource Source
		{
			get { return this.source; }
		}

		/// <summary>
		/// Gets or sets the input format.
		/// </summary>
		public LegacyFormat Format
		{
			get { return this.format; }
			set { this.format = value; }
		}

		/// <param name="log">Specifies log object.</param>
		public bool Process( ConversionLog log )
		{
			// The format is cast straight to SourceFormat, so the two enums must share the same
			// underlying values.
			return this.engine.Processor.Process( this.source, (Layout.TransformKind) this.format, log.innerLog );
		}

		/// <summary>
		/// Use specified Xslt transformation for preprocessing input XML data.
		/// </summary>
		/// <param name="xsltUri">Specifies URI for Xslt stylesheet</param>
		/// <param name="log">Specifies log object</param>
		public void LoadXslt( string xsltUri, ConversionLog log )
		{
			// All arguments are checked before the stylesheet is opened, so an invalid call
			// applies no transform.
			if( xsltUri == null )
				throw new ArgumentNullException( "xsltUri" );
			if( xsltUri.Length == 0 )
				throw new ArgumentException( "Xslt URI is empty string.", "xsltUri" );
			if( !Utils.IsValidUri( xsltUri ) )
				throw new ArgumentException( "Xslt is not valid path or URI." );
			if( log == null )
				throw new ArgumentNullException( "log" );
			// The stylesheet resource is disposed once the transform has been applied. The
			// transform changes this.source in place.
			using( Dalronia.IO.DataSource xslt = this.engine.OpenSource( xsltUri ) )
				this.source.ApplyStylesheet( xslt, log.innerLog );
		}

		/// <summary>
		/// Use specified Xslt transformation for preprocessing input XML data.
		/// </summary>
		/// <param name="xslt">Specifies Xslt stylesheet as stream</param>
		/// <param name="close">When true xslt stream is closed before method returns</param>
		/// <param name="log">Specifies log object</param>
		public void LoadXslt( Stream xslt, bool close, ConversionLog log )
		{
			// Relative references in the stylesheet resolve against the application base
			// directory.
			this.LoadXslt( xslt, System.AppDomain.CurrentDomain.BaseDirectory, close, log );
		}

		/// <summary>
		/// Use specified Xslt transformation for preprocessing input XML data.
		/// </summary>
		/// <param name="xslt">Specifies Xslt stylesheet as stream</param>
		/// <param name="baseURI">Base URI for resolving documents referenced by the Xslt stylesheet</param>
		/// <param name="close">When true xslt stream is closed before method returns</param>
		/// <param name="log">Specifies log object</param>
		public void LoadXslt( Stream xslt, string baseURI, bool close, ConversionLog log )
		{
			if( xslt == null )
				throw new ArgumentNullException( "xslt" );
			if( baseURI == null )
				throw new ArgumentNullException( "baseURI" );
			if( baseURI.Length == 0 )
				throw new ArgumentException( "baseURI is empty string." );
			if( !Utils.IsValidUri( baseURI ) )
				throw new ArgumentException( "Xslt is not valid path or URI." );
			if( log == null )
				throw new ArgumentNullException( "log" );
			using( Dalronia.IO.DataSource input = this.engine.OpenSource( xslt, baseURI, close ) )
				this.source.ApplyStylesheet( input, log.innerLog );
		}

		/// <summary>
		/// Releases the resources used by this instance.
		/// </summary>
		void IDisposable.Dispose()
		{
			// The disposed flag makes repeated Dispose or Close calls do nothing.
			// ArgumentValidator.ValidateSource also reads this flag.
			if( !this.disposed )
			{
				Utils.Dispose<Dalronia.IO.DataSource>( ref this.source );
				this.disposed = true;
			}
		}


		/// <summary>
		/// Releases the resources used by this instance.
		/// </summary>
		public void Close()
		{
			((IDisposable) this).Dispose();
		}
	}
}
