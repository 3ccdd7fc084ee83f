/*
 * Provides the shared base for conversion jobs. Subclasses run the work on workerThread and report
 * through the protected progress fields, the current item, the finished flag, the message queue
 * and the activity log, and callers read these through the public getters. JobItem carries one
 * input, its optional stylesheet and its format options into CreatePublishSession, which builds
 * the document source.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation2009
{
    internal abstract class ConversionJob
    {
        public class JobItem
        {
            private string inputPath;
            private string stylesheet;
            private Dalronia.Publisher.DocumentFormat options;

            public JobItem(string inputPath, string stylesheet, Dalronia.Publisher.DocumentFormat options)
            {
                this.inputPath = inputPath;
                this.stylesheet = stylesheet;
                this.options = options;
            }

            public string InputPath { get { return inputPath; } }
            public string Stylesheet { get { return stylesheet; } }
            public Dalronia.Publisher.DocumentFormat Options { get { return options; } }
        }

        protected System.Threading.Thread workerThread;

        protected string currentItem;
        protected double progressCurrent;
        protected double progressTotal;
        protected double progressRate;
        protected bool isFinished;
        protected string inputPath;
        protected string outputPath;

        public abstract TimeSpan Elapsed { get; }

        public abstract void Execute(Boolean background);
        public abstract void Abort();

        /// <summary>
        /// Creates the source from the item's path and options through DocumentMerger.Instance. A
        /// null or empty stylesheet skips the transform; otherwise ApplyStylesheet writes its
        /// messages to the same activityLog that Log exposes.
        /// </summary>
        protected Dalronia.Publisher.DocumentSource CreatePublishSession(ConversionJob.JobItem item)
        {
            Dalronia.Publisher.DocumentSource xmlFormatter = DocumentMerger.Instance.CreateSource(item.InputPath, item.Options);
            if (!string.IsNullOrEmpty(item.Stylesheet))
                xmlFormatter.ApplyStylesheet(item.Stylesheet, activityLog);
            return xmlFormatter;
        }

        public String OutputPath { get { return outputPath; } }

        public Queue<StatusMessage> MessageQueue { get { return messageQueue; } }

        public String CurrentItem { get { return currentItem; } }

        public Double ProgressCurrent { get { return progressCurrent; } }

        public Double ProgressTotal { get { return progressTotal; } }

        public Double ProgressRate { get { return progressRate; } }

        public Boolean IsRunning
        {
            // A blocked thread (sleeping, joining or waiting on a lock) also counts as running.
            // workerThread must be assigned before this is read.
            get { return workerThread.ThreadState == System.Threading.ThreadState.Running || workerThread.ThreadState == System.Threading.ThreadState.WaitSleepJoin; }
        }

        public Boolean IsFinished { get { return isFinished; } }

        public PageRange Log { get { return activityLog; } }

        protected string emptyValue = String.Empty;
        /// <summary>
        /// Created with the job and never replaced here, so MessageQueue returns the same queue for
        /// the whole life of the job.
        /// </summary>
        protected Queue<StatusMessage> messageQueue = new Queue<StatusMessage>();
        protected PageRange activityLog = new PageRange();
    }

}
