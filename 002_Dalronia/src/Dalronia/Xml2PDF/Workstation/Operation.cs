using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation {
    /// <summary>
    ///   Процедура выполнения долгой операции
    /// </summary>
    internal abstract class Operation {
        #region Переменные

        #region Перечисления, структуры

        /// <summary>
        /// One source to publish: its path, an optional XSLT to apply, and the format profile used
        /// to open it.
        /// </summary>
        public class OperationItem {
            /// <summary>
            /// An empty or null options value means no XSLT is loaded.
            /// </summary>
            public OperationItem(string source, string options, LegacyFormat profile) {
                this.source = source;
                this.options = options;
                this.profile = profile;
            }

            string source;

            public string Source {
                get { return source; }
            }

            string options;

            public string Options {
                get { return options; }
            }

            LegacyFormat profile;

            public LegacyFormat Profile {
                get { return profile; }
            }
        }

        #endregion Перечисления, структуры

        #region Скрытые

        /// <summary>
        ///   Поток, в котором идет фоновая работа
        /// </summary>
        protected Thread workerThread;

        /// <summary>
        ///   Текущая работа
        /// </summary>
        protected string currentItem;

        /// <summary>
        ///   Прогресс выполнения текущей работы
        /// </summary>
        protected double itemProgress;

        /// <summary>
        ///   Отображаемый прогресс выполнения текущей работы
        /// </summary>
        protected double stepProgress;

        /// <summary>
        ///   Общий прогресс выполнения работы
        /// </summary>
        protected double totalProgress;

        /// <summary>
        /// Path of the background layout laid over every page; empty means none.
        /// </summary>
        protected String appendPath;

        /// <summary>
        ///   Флаг прерывания
        /// </summary>
        protected bool aborted;

        #endregion Скрытые

        #endregion Переменные

        #region Открытые свойства

        /// <summary>
        ///   Текущий источник данных
        /// </summary>
        public String CurrentSource {
            get { return currentSource; }
        }

        /// <summary>
        /// Filled by the worker thread and drained by the form's timer; the queue has no locking.
        /// </summary>
        public Queue<LogMessage> Messages {
            get { return messageQueue; }
        }

        /// <summary>
        ///   Текущая работа
        /// </summary>
        public string CurrentItem {
            get { return currentItem; }
        }

        /// <summary>
        ///   Прогресс выполнения текущей работы
        /// </summary>
        public double ItemProgress {
            get { return itemProgress; }
        }

        /// <summary>
        ///   Отображаемый прогресс выполнения текущей работы
        /// </summary>
        public double StepProgress {
            get { return stepProgress; }
        }

        /// <summary>
        ///   Общий прогресс выполнения работы
        /// </summary>
        public double TotalProgress {
            get { return totalProgress; }
        }

        /// <summary>
        ///   Флаг о том, что операция выполняется
        /// </summary>
        public bool IsFinished {
            // True while the worker thread is running or blocked, despite the name; false before
            // Start and after the thread ends or aborts.
            get { return workerThread.ThreadState == ThreadState.Running || workerThread.ThreadState == ThreadState.WaitSleepJoin; }
        }

        /// <summary>
        ///   Есть ли прерывание?
        /// </summary>
        public bool IsAborted {
            get { return aborted; }
        }

        /// <summary>
        ///   Продолжительность фонового выполнения операции
        /// </summary>
        public abstract TimeSpan Elapsed { get; }

        /// <summary>
        ///   Протокол
        /// </summary>
        public ConversionLog Log {
            get { return operationLog; }
        }

        /// <summary>
        ///   Текущий источник данных
        /// </summary>
        protected string currentSource;

        /// <summary>
        /// Empty means the result is built but not saved.
        /// </summary>
        protected string outputPath = string.Empty;

        /// <summary>
        ///   Очередь сообщений, которые нужно отобразить при возможности выполнить операцию в UI
        /// </summary>
        protected Queue<LogMessage> messageQueue = new Queue<LogMessage>();

        /// <summary>
        ///   Протокол сообщений пользователю (лог).
        /// </summary>
        protected ConversionLog operationLog = new ConversionLog();

        #endregion Открытые свойства

        #region Открытые методы

        /// <summary>
        ///   Выполнение операции
        /// </summary>
        /// <param name="background">Выполнять в фоновом потоке?</param>
        public abstract void Start(bool background);

        /// <summary>
        ///   Прервать работу
        /// </summary>
        public abstract void Abort();

        #endregion Открытые методы

        /// <summary>
        /// Opens the source with the item's profile and applies the item's XSLT, if one is given,
        /// to it.
        /// </summary>
        protected ApSource CreateDocument(OperationItem item) {
            ApSource dataSource = ReportService.Engine.CreateDocument(item.Source, item.Profile);
            if (!string.IsNullOrEmpty(item.Options))
                dataSource.LoadXslt(item.Options, operationLog);
            return dataSource;
        }
    }
}
