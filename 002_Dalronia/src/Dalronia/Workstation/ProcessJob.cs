/*
 * Base for background jobs that load input documents and report to a user thread. Subclasses
 * create the worker thread, hook their handlers to the events of the shared logger Context, and
 * write progress values and queued LogMessages. The user thread polls those through the read-only
 * properties. JobInput bundles an input path, an optional stylesheet and the load options.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dalronia.Publisher;
using Dalronia.Dialogs;
using System.IO;

namespace Dalronia.Workstation {
    public abstract class ProcessJob {
        #region Члены
        /// <summary>
        /// Created by each subclass in its constructor. IsRunning reads it, so it must be set
        /// before that property is used.
        /// </summary>
        protected Thread worker;
        protected string currentMessage;
        protected double stepProgress;
        protected double stepRatio;
        protected double totalProgress;
        protected bool aborted;
        protected string sourcePath;
        protected string currentInput;
        /// <summary>
        /// Defaults to empty rather than null, so subclasses that never set it can test it with
        /// string.IsNullOrEmpty.
        /// </summary>
        protected string outputPath = string.Empty;
        #endregion

        #region Очереди для данных, передаваемых из процесса для процесса пользователя
        protected Queue<LogMessage> messageQueue = new Queue<LogMessage>();
        #endregion

        public abstract TimeSpan Duration { get; }

        /// <summary>
        /// One Context per job, used both to collect log entries and as the event source that
        /// subclasses subscribe to for progress.
        /// </summary>
        protected Publisher.Context logger = new Publisher.Context();

        #region Методы
        public abstract void Run(bool async);
        public abstract void Abort();

        #region Вспомогательные
        /// <summary>
        /// Loads the input through DocumentState.Reader with its options, and applies the
        /// stylesheet only when StylesheetPath is non-empty. The caller owns the returned document;
        /// both jobs dispose it with using.
        /// </summary>
        protected Document2 LoadInput(JobInput input) {
            Document2 TaggedPdfPackage = DocumentState.Reader.Load(input.Path, input.Options);
            if (!string.IsNullOrEmpty(input.StylesheetPath)) {
                TaggedPdfPackage.Transform(input.StylesheetPath, logger);
            }
            return TaggedPdfPackage;
        }
        #endregion
        #endregion

        #region Свойства
        public string CurrentSource {
            get {
                return currentInput;
            }
        }

        /// <summary>
        /// Очередь для данных, передаваемых из процесса для процесса пользователя
        /// </summary>
        public Queue<LogMessage> Messages {
            get {
                return messageQueue;
            }
        }

        public string CurrentMessage {
            get {
                return currentMessage;
            }
        }

        /// <summary>
        /// Возвращает текущую позицию во время конвертирования
        /// </summary>
        public double StepProgress {
            get {
                return stepProgress;
            }
        }

        /// <summary>
        /// Возвращает максимальное значение позиции во время конвертирования
        /// </summary>
        public double StepRatio {
            get {
                return stepRatio;
            }
        }

        /// <summary>
        /// Возвращает процент завершения от 0 до 1  при конвертировании нескольких документов
        /// </summary>
        public double TotalProgress {
            get {
                return totalProgress;
            }
        }

        /// <summary>
        /// Свойство используется для определения, работает ли поток
        /// </summary>
        /// <returns>true, если поток выполняется или ожидает, 
        ///          false в противном случае</returns>
        public bool IsRunning {
            get {
                // Any other thread state, including Unstarted after a synchronous Run and Stopped
                // after completion, reads as false.
                return worker.ThreadState == ThreadState.Running || worker.ThreadState == ThreadState.WaitSleepJoin;
            }
        }

        public bool IsAborted {
            get {
                return aborted;
            }
        }

        public Context Log {
            get {
                return logger;
            }
        }
        #endregion

        #region Вложенные классы
        /// <summary>
        /// Класс, содержащий данные о документе, необходимые для конвертирования
        /// </summary>
        public class JobInput {
            #region Поля
            /// <summary>
            /// Set once by the constructor and exposed read-only, so an input cannot change after
            /// the job holds it.
            /// </summary>
            private string path;
            private string stylesheetPath;
            private TransformSourceKind options;
            #endregion
            public JobInput(string path, string stylesheetPath, TransformSourceKind options) {
                this.path = path;
                this.stylesheetPath = stylesheetPath;
                this.options = options;
            }

            #region Свойства
            public string Path {
                get {
                    return path;
                }
            }

            public string StylesheetPath {
                get {
                    return stylesheetPath;
                }
            }

            public TransformSourceKind Options {
                get {
                    return options;
                }
            }
            #endregion
        }
        #endregion
    }
}
