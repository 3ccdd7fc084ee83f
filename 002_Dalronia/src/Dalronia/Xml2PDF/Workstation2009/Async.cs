using System;
using System.Collections.Generic;
using System.Threading;

using Dalronia.Xml2PDF.Workstation2009.Utils;
using Dalronia.Xml2PDF.Workstation2009.Utils.ConfigManagement;
using Publisher = Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation2009
{
    /// <summary>
    /// Represents an asynchronous formatter.
    /// </summary>
    internal class PublishJob : ConversionJob
    {
        /// <summary>
        /// Unused in the shown code; kept from the constructor arguments.
        /// </summary>
        private ApplicationConfig appConfig;
        private Publisher.OutputFormat outputFormat;
        private Publisher.Document2 document;
        private double overallBase;
        private List<JobItem> items = new List<JobItem>();

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="item">The source to be formatted.</param>
        /// <param name="mergeSourceName">The file whose pages are added after formatting.</param>
        /// <param name="format">The output format.</param>
        /// <param name="apOutputName">The file where formatting output is stored.</param>
        /// <param name="settings">The formatter configuration to be used for formatting.</param>
        /// <param name="appConfig">The application configuration.</param>
        public PublishJob(JobItem item, string mergeSourceName, Publisher.OutputFormat format, string apOutputName, Publisher.FormatterSettings settings, ApplicationConfig appConfig)
        {
            items.Add(item);
            Initialize(items, mergeSourceName, format, apOutputName, settings, appConfig);
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="items">The sources to be formatted.</param>
        /// <param name="mergeSourceName">The file whose pages are added after formatting.</param>
        /// <param name="format">The output format.</param>
        /// <param name="apOutputName">The file where formatting output is stored.</param>
        /// <param name="settings">The formatter configuration to be used for formatting.</param>
        /// <param name="appConfig">The application configuration.</param>
        public PublishJob(List<JobItem> items, string mergeSourceName, Publisher.OutputFormat format, string apOutputName, Publisher.FormatterSettings settings, ApplicationConfig appConfig)
        {
            Initialize(items, mergeSourceName, format, apOutputName, settings, appConfig);
        }

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="item">The source to be formatted.</param>
        /// <param name="mergeSourceName">The file whose pages are added after formatting.</param>
        /// <param name="format">The output format.</param>
        /// <param name="settings">The formatter configuration to be used for formatting.</param>
        /// <param name="appConfig">The application configuration.</param>
        public PublishJob(JobItem item, string mergeSourceName, Publisher.OutputFormat format, Publisher.FormatterSettings settings, ApplicationConfig appConfig)
        {
            items.Add(item);
            Initialize(items, mergeSourceName, format, settings, appConfig);
        }

        private void Initialize(List<JobItem> items, string mergeSourceName, Publisher.OutputFormat format, string apOutputName, Publisher.FormatterSettings settings, ApplicationConfig appConfig)
        {
            APOutputName = apOutputName;
            Initialize(items, mergeSourceName, format, settings, appConfig);
        }

        private void Initialize(List<JobItem> items, string mergeSourceName, Publisher.OutputFormat format, Publisher.FormatterSettings settings, ApplicationConfig appConfig)
        {
            engineThread = new Thread(Proc);
            outputFormat = format;
            this.appConfig = appConfig;
            // In PDF mode the document is always created for PDF output, whatever format was
            // requested; the requested format is still used when saving.
            document = AppSettings.PDFMode
                ? DocumentMerger.Instance.CreateDocument(settings, Publisher.OutputFormat.PDF)
                : DocumentMerger.Instance.CreateDocument(settings);

            // Handlers are attached to this job's profile, so every stage of Proc reports through
            // the three handlers below.
            Profile.Log.Detail += LogDetailHandler;
            Profile.Log.Progress += LogProgressHandler;
            Profile.Log.EventBegin += LogEventBeginHandler;

            // The single-item constructors add to this.items first and pass the same list, so
            // appending it again would duplicate every item.
            if (this.items != items)
            {
                this.items.AddRange(items);
            }
            // With an empty list sourceName keeps its previous value and Proc formats nothing.
            if (this.items.Count > 0)
            {
                sourceName = this.items[0].SourceName;
            }
            // OutputName here carries the merge source, not the output file; Proc reads it to
            // decide whether to import pages.
            OutputName = mergeSourceName;
        }

        /// <summary>
        /// Each source is appended in list order; a source that throws is skipped and the rest
        /// still run, so the result may lack pages; the error is written to the profile.
        /// </summary>
        private void Proc()
        {
            int index = 0;
            foreach (JobItem item in items)
            {
                sourceName = item.SourceName;
                // Searching from the previous index keeps duplicate items at their own positions:
                // for three items the bases are 0, 1/3 and 2/3.
                index = items.IndexOf(item, index);
                overallBase = (double)index / items.Count;
                try
                {
                    using (Publisher.DocumentSource source = CreateSource(item))
                    {
                        // Appending takes 0.7 of the progress weight; saving or exporting takes
                        // the remaining 0.3.
                        document.Append(source, Profile, 0.7);
                    }
                }
                catch (Exception ex)
                {
                    Profile.WriteError(ex, 1);
                }
            }

            if (!String.IsNullOrEmpty(OutputName))
            {
                Publisher.DocumentSource mergeSource = DocumentMerger.Instance.CreateSource(OutputName);
                // Page indexes start at 0; the range ends at the current document's last page,
                // taken before import.
                Publisher.PageRange range = document.ImportPages(mergeSource, 0, document.PageCount - 1, false, -1d);
                Profile.Add(range);
            }
            // Without an output file the merged document stays in memory and is reached through
            // Output.
            if (String.IsNullOrEmpty(APOutputName))
            {
                return;
            }
            try
            {
                // Image formats go through Export, all others through Save.
                if (!DocumentFormats.IsImageFormat(outputFormat))
                {
                    document.Save(outputFormat, APOutputName, Profile, 0.3);
                }
                else
                {
                    document.Export(outputFormat, APOutputName, Profile, 0.3);
                }
            }
            catch (Exception ex)
            {
                Profile.WriteError(ex, 1);
            }
        }

        private void LogEventBeginHandler(Publisher.Profiler.LogSender sender, string progressText, object data)
        {
            // outputs is a queue filled from the engine thread; whoever reads it sees messages in
            // the order they were raised.
            outputs.Enqueue(new ProgressInfo(progressText, ProgressInfo.eLogLevel.Out));
        }

        private void LogProgressHandler(string progressText, double progressValue, double progressMaximum)
        {
            progressPosition = progressValue;
            progressRange = progressMaximum;
            // The overall value is this item's base plus its share: with 4 items, item 2 and a
            // maximum of 1 give 0.5 + 0.25 = 0.75.
            progressOverall = overallBase + progressMaximum / items.Count;
        }

        private void LogDetailHandler(string progressText, string details, double progressValue)
        {
            // The detail text also becomes the current output name shown for this source.
            outputs.Enqueue(new ProgressInfo(sourceOutputName = progressText, ProgressInfo.eLogLevel.Out));
        }

        /// <summary>
        /// Gets the resulting document after the formatting process completes.
        /// </summary>
        public Publisher.Document2 Output
        {
            get
            {
                return document;
            }
        }

        /// <summary>
        /// Returns the duration of the formatting process.
        /// </summary>
        public override TimeSpan Elapsed
        {
            get
            {
                return Profile.ExecTime;
            }
        }

        /// <summary>
        /// Aborts the formatting process.
        /// </summary>
        public override void Abort()
        {
            Aborted = true;
            engineThread.Abort();
            if (engineThread.IsAlive)
            {
                engineThread.Join();
            }
            document.Close();
            document = null;

            GC.Collect();
        }

        /// <summary>
        /// Starts the formatting process.
        /// </summary>
        /// <param name="async">Whether the formatting process runs on its own thread.</param>
        public override void Execute(bool async)
        {
            if (async)
            {
                engineThread.Start();
                return;
            }
            Proc();
        }
    }
    /// <summary>
    /// Аsynchronous formatter
    /// </summary>
    internal class TransformJob : ConversionJob
    {
        JobItem item;
        TimeSpan duration;

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        /// <param name="item">The source to be transformed.</param>
        /// <param name="apOutputName">The file where transformation output is stored.</param>
        public TransformJob(JobItem item, string apOutputName)
        {
            this.item = item;
            this.APOutputName = apOutputName;

            engineThread = new Thread(Proc);

            Profile.Log.Detail += LogDetailHandler;
            Profile.Log.Progress += LogProgressHandler;
            Profile.Log.EventBegin += LogEventBeginHandler;
        }

        private void Proc()
        {
            // Duration is measured here rather than by the profile, so Elapsed stays zero until
            // Proc ends.
            DateTime startTime = DateTime.Now;

            sourceName = item.SourceName;
            try
            {
                outputs.Enqueue(new ProgressInfo(sourceOutputName = "Applying XSLT transformation", ProgressInfo.eLogLevel.Out));
                using (Publisher.DocumentSource temp = CreateSource(item))
                {
                    outputs.Enqueue(new ProgressInfo(sourceOutputName = "Saving transformation output", ProgressInfo.eLogLevel.Out));
                    // FileMode.Create overwrites an existing output file.
                    using (System.IO.FileStream output = new System.IO.FileStream(APOutputName, System.IO.FileMode.Create))
                    {
                        // The transformed result is taken from the source's cache, so the output
                        // is written only after CreateSource has run the transformation.
                        Dalronia.Utils.WriteTo(temp.Cache.GetStream(), output);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors go to the profile instead of being rethrown, and the duration is still
                // recorded.
                Profile.WriteError(ex, 0);
            }
            duration = DateTime.Now - startTime;
        }

        private void LogEventBeginHandler(Publisher.Profiler.LogSender sender, string progressText, object data)
        {
        }

        private void LogProgressHandler(string progressText, double progressValue, double progressMaximum)
        {
            progressPosition = progressValue;
            progressRange = progressMaximum;
        }

        private void LogDetailHandler(string progressText, string details, double progressValue)
        {
            outputs.Enqueue(new ProgressInfo(sourceOutputName = progressText, ProgressInfo.eLogLevel.Out));
        }

        /// <summary>
        /// Returns the duration of the transformation process.
        /// </summary>
        public override TimeSpan Elapsed
        {
            get { return duration; }
        }

        /// <summary>
        /// Aborts the transformation process.
        /// </summary>
        public override void Abort()
        {
            this.Aborted = true;
            // Unlike PublishJob there is no document to close; a partly written output file may
            // remain.
            engineThread.Abort();
            GC.Collect();
        }

        /// <summary>
        /// Starts the transformation process.
        /// </summary>
        /// <param name="async">Whether the transformation process runs on its own thread.</param>
        public override void Execute(bool async)
        {
            if (async)
            {
                engineThread.Start();
                return;
            }
            Proc();
        }
    }
}
