/*
 * Loads one input document, applying its stylesheet through ProcessJob.LoadInput, and writes the
 * document's output stream to outputPath. Stage messages go into the shared message queue, and the
 * wall-clock time of the run is kept for Duration. The job runs once, either on its worker thread
 * or on the caller's thread.
 */
using System;
using System.IO;
using System.Threading;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;

namespace Dalronia.Workstation {
    using LogSeverity = Dalronia.Publisher.Events.LogSeverity;
    using TextMeasureHandler = Dalronia.StyleSetHandler;
    using PositionHandler = Dalronia.PairedValueHandler;
    using ObjectEventHandler = Dalronia.PublisherCallback;
    /// <summary>
    /// Класс для XSLT-преобразования документа и сохранения результата в файл
    /// </summary>
    public class TransformJob : ProcessJob {
        private JobInput input;
        private TimeSpan duration;

        public TransformJob(JobInput input, string outputPath) {
            this.input = input;
            this.outputPath = outputPath;
            worker = new Thread(new ThreadStart(Process));
            logger.Log.StageStarted += new TextMeasureHandler(OnMessage);
            logger.Log.ProgressChanged += new PositionHandler(OnProgress);
            logger.Log.MessageRaised += new ObjectEventHandler(OnElementEvent);
        }

        private void Process() {
            // Duration is measured from here. It stays zero until Process completes.
            DateTime start = DateTime.Now;
            currentInput = input.Path;
            try {
                messageQueue.Enqueue(new LogMessage(currentMessage = "Applying XSLT transformation", LogMessage.MessageType.Information));
                using (Document2 document = LoadInput(input)) {
                    messageQueue.Enqueue(new LogMessage(currentMessage = "Saving transformation output", LogMessage.MessageType.Information));
                    // FileMode.Create replaces an existing file at outputPath or creates a new
                    // one.
                    using (FileStream stream = new FileStream(outputPath, FileMode.Create)) {
                        Utils.WriteTo(document.Output.GetStream(), stream);
                    }
                }
            } catch (Exception e) {
                // Failures are only logged, so the job ends normally and the caller has to inspect
                // the log to see the error.
                logger.LogException(e, 0);
            }
            // Placed after the catch so a duration is recorded even when the transformation
            // failed.
            duration = DateTime.Now - start;
        }

        /// <summary>
        /// Publisher messages are not queued for this job; only stage starts reach the user through
        /// OnMessage.
        /// </summary>
        private void OnElementEvent(LogSeverity kind, string message, object data) {
        }

        /// <summary>
        /// Only the step values change here; TotalProgress stays at its default of 0 for this job.
        /// </summary>
        private void OnProgress(string text, double progress, double ratio) {
            stepProgress = progress;
            stepRatio = ratio;
        }

        private void OnMessage(string message, string details, double value) {
            messageQueue.Enqueue(new LogMessage(currentMessage = message, LogMessage.MessageType.Information));
        }

        public override TimeSpan Duration {
            get {
                return duration;
            }
        }

        /// <summary>
        /// Unlike MergeJob.Abort, this does not wait for the thread to end.
        /// </summary>
        public override void Abort() {
            aborted = true;
            worker.Abort();
            GC.Collect();
        }

        public override void Run(bool async) {
            if (async) {
                worker.Start();
                return;
            }
            Process();
        }
    }
}
