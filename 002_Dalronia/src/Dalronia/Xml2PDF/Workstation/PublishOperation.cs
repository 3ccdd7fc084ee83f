/*
 * Publishes one or more sources into a single Publication on a background thread, optionally lays
 * a layout document under the pages as background, and saves the result to a file. Every
 * constructor ends in the same Initialize, which creates the thread and the publication and
 * subscribes to the conversion log's events. The overload without a destination leaves outputPath
 * empty, so Run appends but does not save. The event handlers write the progress fields and
 * message queue that OperationForm polls. Start runs Run on the worker thread or synchronously,
 * and Abort ends the thread and closes the publication.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalronia.Publisher;
using Dalronia.Publisher.Events;
using Dalronia.Xml2PDF.Workstation.Utils;
using Dalronia.Xml2PDF.Workstation.Utils.ConfigManagement;

namespace Dalronia.Xml2PDF.Workstation {
    /// <summary>
    ///   Публикация в фоновом режиме.
    /// </summary>
    internal class PublishOperation : Operation {
        #region Переменные

        List<OperationItem> items = new List<OperationItem>();
        ApplicationConfig appConfig;

        #region Скрытые

        // Формат результата
        OutputFormat format;

        // Публикатор
        Publication publication;

        /// <summary>
        ///   Прогресс выполнения к началу текущего источника
        /// </summary>
        private double baseProgress;

        #endregion Скрытые

        #endregion Переменные

        #region Конструкторы

        /// <summary>
        ///   Создать процедуру публикации в фоновом режиме.
        /// </summary>
        public PublishOperation(OperationItem item, string layoutPath, OutputFormat outputFormat, string destination, PublisherConfigurationSection config, ApplicationConfig appConfig) {
            items.Add(item);
            Initialize(items, layoutPath, outputFormat, destination, config, appConfig);
        }

        /// <summary>
        ///   Создать процедуру публикации в фоновом режиме.
        /// </summary>
        public PublishOperation(List<OperationItem> items, string layoutPath, OutputFormat outputFormat, string destination, PublisherConfigurationSection config, ApplicationConfig appConfig) {
            Initialize(items, layoutPath, outputFormat, destination, config, appConfig);
        }

        /// <summary>
        ///   Создать процедуру публикации в фоновом режиме.
        /// </summary>
        public PublishOperation(OperationItem item, string layoutPath, OutputFormat outputFormat, PublisherConfigurationSection config, ApplicationConfig appConfig) {
            items.Add(item);
            Initialize(items, layoutPath, outputFormat, config, appConfig);
        }

        /// <summary>
        ///   Создать процедуру публикации в фоновом режиме.
        /// </summary>
        /// <param name="items">Источники данных</param>
        /// <param name="layoutPath">Источник макета</param>
        /// <param name="outputFormat">Назначение действия</param>
        /// <param name="destination">Имя файла назначения.</param>
        /// <param name="config">Непосредственный публикатор</param>
        private void Initialize(List<OperationItem> items, string layoutPath, OutputFormat outputFormat, string destination, PublisherConfigurationSection config,
                           ApplicationConfig appConfig) {
            outputPath = destination;
            Initialize(items, layoutPath, outputFormat, config, appConfig);
        }

        private void Initialize(List<OperationItem> items, string layoutPath, OutputFormat outputFormat, PublisherConfigurationSection config, ApplicationConfig appConfig) {
            workerThread = new Thread(Run);
            format = outputFormat;
            this.appConfig = appConfig;
            // With SettingsHelper.PDFMode set, the publication is created for PDF output;
            // otherwise it is created from the configuration alone.
            publication = Utils.SettingsHelper.PDFMode ? ReportService.Engine.CreatePublication(config, OutputFormat.PDF) : ReportService.Engine.CreatePublication(config);
            operationLog.Log.WarningRaised += OnWarningRaised;
            operationLog.Log.StageStarted += OnStageStarted;
            operationLog.Log.StageFinished += OnStageFinished;
            // The single-item constructors pass this same list, so the reference check keeps the
            // item from being added twice.
            if (this.items != items) this.items.AddRange(items);
            // Shows the first source before Run begins. With an empty list, currentSource stays
            // null.
            if (this.items.Count > 0)
                currentSource = this.items[0].Source;
            appendPath = layoutPath;
        }

        #endregion Конструкторы

        private void Run() {
            int offset = 0;
            if (format == default(OutputFormat))
                publication.ApplyFontPolicy();
            foreach (OperationItem dt in items) {
                currentSource = dt.Source;
                // Searching from the previous index gives repeated entries their own positions:
                // for items [A, B, A], the second A is found at 2, not 0.
                offset = items.IndexOf(dt, offset);
                // baseProgress is the share finished before this source, for example 1/3 for the
                // second of three items.
                baseProgress = (double) offset/items.Count;
                try {
                    // A failing source is logged and skipped, and the next one is still appended.
                    using (ApSource ds = CreateDocument(dt)) {
                        publication.Append(ds, operationLog, 0.7);
                    }
                }
                catch (Exception ex) {
                    operationLog.LogException(ex, 1);
                }
            }
            {
                // With a layout path, that document is applied as background over pages 0 to
                // PageCount - 1, which covers every page appended above. Its log is then merged
                // into the operation log.
                if (!String.IsNullOrEmpty(appendPath)) {
                    ApSource output = ReportService.Engine.CreateDocument(appendPath);
                    ConversionLog result = publication.AppendBackground(output, 0, publication.PageCount - 1, false, -1);
                    operationLog.Add(result);
                }
                // Without a destination the run ends here, and the result stays in the
                // publication, reachable through Engine.
                if (string.IsNullOrEmpty(outputPath)) return;
                try {
                    // Formats that FileFilters counts as standard go through SaveAs and the rest
                    // through Save. A save failure is logged, not thrown.
                    if (!FileFilters.IsStandardFormat(format))
                        publication.Save(format, outputPath, operationLog, 0.3);
                    else
                        publication.SaveAs(format, outputPath, operationLog, 0.3);
                }
                catch (Exception ex) {
                    operationLog.LogException(ex, 1);
                }
            }
        }

        /// <exclude/>
        /// <summary>
        ///   Завершение этапа публикации
        /// </summary>
        void OnStageFinished(LogLevel level, string message, object source) {
            messageQueue.Enqueue(new LogMessage(message, LogMessage.MessageKind.Info));
        }

        /// <exclude/>
        /// <summary>
        ///   Прогресс публикации
        /// </summary>
        void OnStageStarted(string stage, double current, double total) {
            // Обновить прогресс
            itemProgress = current;
            stepProgress = total;
            // Stage progress is scaled into this source's slice: with four items, the third (base
            // 0.5) at a stage total of 0.4 gives 0.5 + 0.4/4 = 0.6.
            totalProgress = baseProgress + total/items.Count;
        }

        /// <exclude/>
        void OnWarningRaised(string message, string details, double value) {
            // Warnings become the current item text and are queued as Info, not Error.
            messageQueue.Enqueue(new LogMessage(currentItem = message, LogMessage.MessageKind.Info));
        }

        /// <summary>
        ///   Трансформация
        /// </summary>
        public Publication Engine {
            // After Abort this is null.
            get { return publication; }
        }

        /// <summary>
        ///   Продолжительность фонового выполнения операции
        /// </summary>
        public override TimeSpan Elapsed {
            get { return operationLog.TotalTime; }
        }

        /// <summary>
        ///   Прервать работу
        /// </summary>
        public override void Abort() {
            aborted = true;
            workerThread.Abort();
            if (workerThread.IsAlive) {
                // Join waits for the thread to end before the publication it may still be using is
                // closed and dropped.
                workerThread.Join();
            }
            publication.Close();
            publication = null;
            GC.Collect();
        }

        /// <summary>
        ///   Выполнение операции
        /// </summary>
        /// <param name="background">Выполнять в фоновом потоке?</param>
        public override void Start(bool background) {
            // A Thread can be started only once, so an instance runs in the background a single
            // time. Passing false runs on the calling thread and returns when done.
            if (background)
                workerThread.Start();
            else
                Run();
        }
    }
}
