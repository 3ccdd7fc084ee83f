/*
 * Combines one or more input documents into a single PublishDocument, optionally lays a background
 * document over all of its pages, and saves the result when an output path was given. Each input
 * is loaded and, if it has a stylesheet, transformed by ProcessJob.LoadInput, then appended in
 * list order. Publisher log events update the progress fields and message queue that ProcessJob
 * exposes to the user thread. Work runs on the job's own thread or the caller's, depending on Run.
 */
using System;
using System.Collections.Generic;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;
using Dalronia.Dialogs;
using System.Threading;
using Dalronia.Config.Formatting;

namespace Dalronia.Workstation {
    using LogSeverity = Dalronia.Publisher.Events.LogSeverity;
    using TextMeasureHandler = Dalronia.StyleSetHandler;
    using PositionHandler = Dalronia.PairedValueHandler;
    using ObjectEventHandler = Dalronia.PublisherCallback;
    /// <summary>
    /// Класс для конвертирования и объединения нескольких документов в один
    /// </summary>
    public class MergeJob : ProcessJob {
        private FormatOptions options;
        private OutputFormatFlag outputFormat;
        private PublishDocument document;
        /// <summary>
        /// The fraction of the input list that came before the current input. OnProgress adds the
        /// current input's share to it to form TotalProgress.
        /// </summary>
        private double progressBase;
        /// <summary>
        /// The job's own list. Constructors either add a single input to it or copy the caller's
        /// list into it.
        /// </summary>
        private List<JobInput> inputs = new List<JobInput>();

        public MergeJob(JobInput input, string sourcePath, OutputFormatFlag format, string outputPath, PublisherSection sections, FormatOptions options) {
            inputs.Add(input);
            Initialize(inputs, sourcePath, format, outputPath, sections, options);
        }

        public MergeJob(List<JobInput> inputs, string sourcePath, OutputFormatFlag format, string outputPath, PublisherSection sections, FormatOptions options) {
            Initialize(inputs, sourcePath, format, outputPath, sections, options);
        }

        /// <summary>
        /// This overload leaves outputPath at its empty default, so Process builds the document but
        /// does not save it. The result is then read through Builder.
        /// </summary>
        public MergeJob(JobInput input, string sourcePath, OutputFormatFlag format, PublisherSection sections, FormatOptions options) {
            inputs.Add(input);
            Initialize(inputs, sourcePath, format, sections, options);
        }

        private void Initialize(List<JobInput> inputs, string sourcePath, OutputFormatFlag format, string outputPath, PublisherSection sections, FormatOptions options) {
            this.outputPath = outputPath;
            Initialize(inputs, sourcePath, format, sections, options);
        }

        /// <summary>
        /// Creates the worker thread without starting it, so nothing runs until Run is called. Log
        /// events from the shared Context are routed to this job's handlers.
        /// </summary>
        private void Initialize(List<JobInput> inputs, string sourcePath, OutputFormatFlag format, PublisherSection sections, FormatOptions options) {
            worker = new Thread(new ThreadStart(Process));
            outputFormat = format;
            this.options = options;
            document = DocumentState.Reader.CreateDocument(sections);
            logger.Log.StageStarted += new TextMeasureHandler(OnMessage);
            logger.Log.ProgressChanged += new PositionHandler(OnProgress);
            logger.Log.MessageRaised += new ObjectEventHandler(OnElementEvent);
            // The single-input constructors pass this.inputs itself, so copying here would add
            // that input twice. A list passed by the caller is copied into the job's own list.
            if (this.inputs != inputs) {
                this.inputs.AddRange(inputs);
            }
            // Sets CurrentSource before processing starts, so the user thread reads the first
            // input's path rather than null.
            if (this.inputs.Count > 0) {
                currentInput = this.inputs[0].Path;
            }
            this.sourcePath = sourcePath;
        }

        private void Process() {
            int index = 0;
            foreach (JobInput input in inputs) {
                currentInput = input.Path;
                index = inputs.IndexOf(input, index);
                // For example, the third of four inputs gives index 2 and a base of 2/4 = 0.5.
                progressBase = (double)index / (double)inputs.Count;
                try {
                    using (Document2 source = LoadInput(input)) {
                        document.Append(source, logger, 0.7);
                    }
                } catch (Exception e) {
                    // A failing input is logged and skipped, and the loop continues with the next
                    // one.
                    logger.LogException(e, 1);
                }
            }

            if (!string.IsNullOrEmpty(sourcePath)) {
                // The background is applied across pages 0 to PageCount - 1, which is every page
                // of the merged document. This step sits outside a try, so a failure here ends
                // Process before any save.
                Document2 background = DocumentState.Reader.Load(sourcePath, APEngine.DetectInputFormat(sourcePath));
                Context result = document.AppendWithBackground(background, 0, document.PageCount - 1, false, -1d);
                logger.Add(result);
            }
            // With no output path the merged document stays in memory for the caller to reach
            // through Builder.
            if (string.IsNullOrEmpty(outputPath)) {
                return;
            }
            try {
                if (!FileTypeHelper.IsImageFormat(outputFormat)) {
                    document.Save(outputFormat, outputPath, logger, 0.3);
                } else {
                    document.SaveToFile(outputFormat, outputPath, logger, 0.3);
                }
            } catch (Exception e) {
                logger.LogException(e, 1);
            }
        }

        /// <summary>
        /// The severity is ignored; every publisher message is queued as Information.
        /// </summary>
        private void OnElementEvent(LogSeverity kind, string message, object data) {
            messageQueue.Enqueue(new LogMessage(message, LogMessage.MessageType.Information));
        }

        private void OnProgress(string text, double progress, double ratio) {
            stepProgress = progress;
            stepRatio = ratio;
            // Example: with four inputs, base 0.5 and ratio 0.6, the total is 0.5 + 0.6 / 4 =
            // 0.65.
            totalProgress = progressBase + ratio / inputs.Count;
        }

        private void OnMessage(string message, string details, double value) {
            messageQueue.Enqueue(new LogMessage(currentMessage = message, LogMessage.MessageType.Information));
        }

        public PublishDocument Builder {
            get {
                return document;
            }
        }

        public override TimeSpan Duration {
            get {
                return logger.Elapsed;
            }
        }

        /// <summary>
        /// Waits for the worker to end before closing the document, so the thread does not touch it
        /// after Close. Builder returns null afterwards.
        /// </summary>
        public override void Abort() {
            aborted = true;
            worker.Abort();
            if (worker.IsAlive) {
                worker.Join();
            }
            document.Close();
            document = null;
            GC.Collect();
        }

        /// <summary>
        /// true runs Process on the worker thread and returns at once. false runs it on the
        /// caller's thread, in which case IsRunning stays false because the worker is never
        /// started.
        /// </summary>
        public override void Run(bool async) {
            if (async) {
                worker.Start();
                return;
            }
            Process();
        }
    }
}
