/*
 * Exposes a publishing document and its processing log to COM and .NET callers. Document2 holds an
 * engine and an output data source. Process runs the engine's processor over that output in the
 * current Format, and each Transform overload opens a stylesheet through the engine and applies it
 * to the output. These calls take a Context, whose inner Log is what gets passed down. Context
 * also forwards that Log's events, merges other logs into its own and saves the Log as indented
 * XML.
 */
namespace Dalronia.Publisher
{
    using Dalronia.Collections;
    using Dalronia.IO;
    using Dalronia.Publisher;
    using Dalronia.Xml;
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    /// <summary>
    /// AutoDual generates a COM dual interface from the class's public members, so adding, removing
    /// or reordering those members changes the interface seen by early-bound COM clients.
    /// </summary>
    [Guid("FE099351-1B2C-454e-94DD-6EB31D287291"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class Document2 : IDisposable
    {
        private readonly APEngine engine;
        private TransformSourceKind format;
        internal DataSource output;
        /// <summary>
        /// Set once Dispose has run, which makes later Dispose and Close calls do nothing.
        /// </summary>
        internal bool disposed;

        internal Document2(APEngine engine, DataSource output, TransformSourceKind format)
        {
            this.engine = engine;
            this.output = output;
            this.format = format;
        }

        public DataSource Output
        {
            get
            {
                return this.output;
            }
        }

        internal DataSource XMLSource
        {
            get { return this.output; }
        }

        public TransformSourceKind Format
        {
            get
            {
                return this.format;
            }
            set
            {
                this.format = value;
            }
        }

        /// <summary>
        /// log must be non-null, because its inner log is read directly. Format is cast to the
        /// processor's transform kind.
        /// </summary>
        public bool Process(Context log)
        {
            return this.engine.Processor.Process(this.output, (Layout.TransformKind) this.format, log.log);
        }

        /// <summary>
        /// The checks run in this order: null, empty, URI shape, then log. So a null URI passed
        /// together with a null log reports the URI. The stylesheet source is disposed once it has
        /// been applied, even if ApplyStylesheet throws.
        /// </summary>
        public void Transform(string xsltUri, Context log)
        {
            if (xsltUri == null)
            {
                throw new ArgumentNullException("xsltUri");
            }
            if (xsltUri.Length == 0)
            {
                throw new ArgumentException("Xslt URI is empty string.", "xsltUri");
            }
            if (!Utils.IsValidUri(xsltUri))
            {
                throw new ArgumentException("Xslt is not valid path or URI.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            using (DataSource stylesheet = this.engine.OpenSource(xsltUri))
            {
                this.output.ApplyStylesheet(stylesheet, log.log);
            }
        }

        /// <summary>
        /// Applies the same checks as the URI overload, with baseUri in the URI's place. ownsStream
        /// is passed to OpenSource together with the stream, and the resulting source is disposed
        /// after use.
        /// </summary>
        public void Transform(Stream xslt, string baseUri, bool ownsStream, Context log)
        {
            if (xslt == null)
            {
                throw new ArgumentNullException("xslt");
            }
            if (baseUri == null)
            {
                throw new ArgumentNullException("baseURI");
            }
            if (baseUri.Length == 0)
            {
                throw new ArgumentException("baseURI is empty string.");
            }
            if (!Utils.IsValidUri(baseUri))
            {
                throw new ArgumentException("Xslt is not valid path or URI.");
            }
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }
            using (DataSource stylesheet = this.engine.OpenSource(xslt, baseUri, ownsStream))
            {
                this.output.ApplyStylesheet(stylesheet, log.log);
            }
        }

        /// <summary>
        /// Utils.Dispose receives output by reference, and the disposed flag keeps it from being
        /// disposed twice.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (!this.disposed)
            {
                Utils.Dispose<DataSource>(ref this.output);
                this.disposed = true;
            }
        }

        /// <summary>
        /// Close is the public way to dispose, because Dispose is implemented explicitly and can
        /// only be reached through IDisposable.
        /// </summary>
        public void Close()
        {
            ((IDisposable)this).Dispose();
        }
    }

    [Guid("EB762F08-78FB-4b74-A586-F6CADFBB3AA1"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class Context : IXmlSerializable
    {
        /// <summary>
        /// Every Context member reads or writes this single Log instance, and the Log and OutputLog
        /// properties return it as is.
        /// </summary>
        internal Log log = new Log();

        /// <summary>
        /// Stage and weight are validated before a task opens. The returned number identifies the
        /// entry for EndEntry and LogException.
        /// </summary>
        public int AppendEntry(string stage, double weight)
        {
            ArgumentValidator.ValidateStage(stage);
            ArgumentValidator.ValidateWeight(weight);
            return this.log.BeginTask(stage, weight);
        }

        public void EndEntry(int entry)
        {
            this.log.EndTask(entry);
        }

        public void LogException(Exception exception, int entry)
        {
            this.log.FailTask(exception, entry);
        }

        public void Message(string message)
        {
            this.log.Message(Dalronia.Publisher.Events.LogSeverity.Unknown, message, null);
        }

        /// <summary>
        /// Appends the other log's root items to this root as they are, without cloning them, and
        /// then takes over the other root's End value. The other Context keeps its own items.
        /// </summary>
        public void Add(Context other)
        {
            ArgumentValidator.ValidateLog(other);
            foreach (IXmlPersistable item in other.log.Root.Items)
            {
                this.log.Root.Items.Add(item);
            }
            this.log.Root.End = other.log.Root.End;
        }

        /// <summary>
        /// Returning null follows the IXmlSerializable convention. Reading and writing are both
        /// delegated to the Log.
        /// </summary>
        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            this.log.ReadXml(reader);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            this.log.WriteXml(writer);
        }

        public TimeSpan Elapsed
        {
            get
            {
                return this.log.Root.Elapsed;
            }
        }

        public Log Log
        {
            get
            {
                return this.log;
            }
        }

        internal Log OutputLog
        {
            get { return this.log; }
        }

        /// <summary>
        /// File.Create overwrites any existing file, and passing true makes Save close the file
        /// stream when it is done.
        /// </summary>
        public void Save(string path)
        {
            this.Save(File.Create(path), true);
        }

        /// <summary>
        /// The writer is flushed but never closed, because closing an XmlTextWriter also closes its
        /// stream, and closeStream is meant to decide that. The finally block closes the stream
        /// when asked, even if writing throws.
        /// </summary>
        public void Save(Stream stream, bool closeStream)
        {
            try
            {
                XmlTextWriter w = new XmlTextWriter(stream, Encoding.UTF8);
                w.Formatting = System.Xml.Formatting.Indented;
                w.IndentChar = ' ';
                w.Indentation = 3;
                w.WriteStartDocument();
                this.log.WriteXml(w);
                w.WriteEndDocument();
                w.Flush();
            }
            finally
            {
                if (closeStream)
                {
                    stream.Close();
                }
            }
        }

        /// <summary>
        /// Each event subscribes a wrapper delegate built from value.Invoke to an event of the Log.
        /// Removal finds that wrapper because delegates with the same target and method compare
        /// equal, so remove must be given the same handler instance that was passed to add.
        /// </summary>
        public event PairedValueHandler Progress
        {
            add
            {
                this.log.ProgressChanged += value.Invoke;
            }
            remove
            {
                this.log.ProgressChanged -= value.Invoke;
            }
        }

        public event PublisherCallback Error
        {
            add
            {
                this.log.MessageRaised += value.Invoke;
            }
            remove
            {
                this.log.MessageRaised -= value.Invoke;
            }
        }

        public event PublisherEventHandler Warning
        {
            add
            {
                this.log.WarningRaised += value.Invoke;
            }
            remove
            {
                this.log.WarningRaised -= value.Invoke;
            }
        }

        public event StyleSetHandler Completed
        {
            add
            {
                this.log.StageCompleted += value.Invoke;
            }
            remove
            {
                this.log.StageCompleted -= value.Invoke;
            }
        }

        public event StyleSetHandler Finished
        {
            add
            {
                this.log.StageStarted += value.Invoke;
            }
            remove
            {
                this.log.StageStarted -= value.Invoke;
            }
        }
    }
}
