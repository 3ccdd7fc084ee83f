/*
 * Applies an item's XSLT options to its source through CreateDocument and writes the resulting
 * document's stream to outputPath, on either the worker thread or the caller's thread. Progress
 * and warnings arrive through the conversion log's events, which set item and step progress and
 * queue messages; total progress is not updated here. Elapsed is measured by Run itself.
 */
using System;
using System.Threading;
using Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation {
    /// <summary>
    /// Трансформация src-файла в dest
    /// </summary>
    internal class TransformOperation : Operation
    {
        OperationItem item;

        /// <summary>
        /// Трансформация src-файла в dst
        /// </summary>
        /// <param name="item">Источник</param>
        /// <param name="outputPath">Назначение</param>
        public TransformOperation(OperationItem item, string outputPath)
		{
			this.item = item;
			this.outputPath = outputPath;
			workerThread = new Thread(Run);
			operationLog.Log.WarningRaised += OnWarningRaised;
			operationLog.Log.StageStarted += OnStageStarted;
			operationLog.Log.StageFinished += OnStageFinished;
		}

        private void Run() {
            DateTime started = DateTime.Now;
            currentSource = item.Source;
            try {
                // Each step sets currentItem and queues the same text, so the lower label and the
                // details list agree.
                messageQueue.Enqueue(new LogMessage(currentItem = "Applying XSLT transformation", LogMessage.MessageKind.Info));
                using (ApSource ds = CreateDocument(item)) {
                    messageQueue.Enqueue(new LogMessage(currentItem="Saving transformation output", LogMessage.MessageKind.Info));
                    // FileMode.Create overwrites an existing output file.
                    using (var s = new System.IO.FileStream(outputPath, System.IO.FileMode.Create)) {
                        Dalronia.Utils.WriteTo(ds.Source.GetStream(), s);
                    }
                }
            }
            catch (Exception ex) {
                // Any failure, from loading the source or XSLT through writing, is logged here,
                // and the time below is still recorded.
                operationLog.LogException(ex, 0);
            }
            time = DateTime.Now - started;
        }

        /// <exclude/>
        private void OnStageFinished(Dalronia.Publisher.Events.LogLevel level, string message, object source) {
        }

		/// <exclude/>
        private void OnStageStarted(string stage, double current, double total)
		{
			itemProgress = current;
			stepProgress = total;
		}

        /// <exclude/>
		private void OnWarningRaised(string message, string details, double value)
		{
			messageQueue.Enqueue(new LogMessage(currentItem = message, LogMessage.MessageKind.Info));
		}

		/// <summary>
		/// Продолжительность фонового выполнения операции
		/// </summary>
        public override TimeSpan Elapsed
		{
			// Zero until Run has finished.
			get { return time; }
		}

        TimeSpan time;

		/// <summary>
		/// Прервать работу
		/// </summary>
        public override void Abort()
		{
			aborted = true;
			// Unlike PublishOperation, this does not wait for the thread to end.
			workerThread.Abort();
            GC.Collect();
		}

		/// <summary>
		/// Выполнение операции
		/// </summary>
		/// <param name="background">Выполнять в фоновом потоке?</param>
        public override void Start(bool background)
		{
			if (background)
				workerThread.Start();
			else
				Run();
		}
	}
}
