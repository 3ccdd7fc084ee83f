using System;
using System.IO;
using Dalronia.Publisher;

namespace Dalronia.Workstation {
    /// <summary>
    /// The formatting results the main window has made; Current is the last one tracked, which
    /// the preview, the status line and "open result" use.
    /// </summary>
    public static class OpenDocuments {
        /// <summary>
        /// One formatting result: the document the engine built, the log of the run and the file
        /// it was made from.
        /// </summary>
        public class OpenDocument {
            private readonly string name;
            private readonly PublishDocument publisher;
            private readonly OutputFormatFlag format;
            private readonly Context log;
            private readonly string path;
            private readonly TimeSpan duration;
            private readonly DateTime lastWriteTime;
            public int ReferenceCount;

            public OpenDocument(string name, PublishDocument publisher, OutputFormatFlag format, Context log, string path, TimeSpan duration) {
                this.name = name;
                this.publisher = publisher;
                this.format = format;
                this.log = log;
                this.path = path;
                this.duration = duration;
                // The source's time when the result was made; a later write means the result is
                // out of date.
                this.lastWriteTime = File.Exists(path) ? File.GetLastWriteTime(path) : DateTime.MinValue;
            }

            /// <summary>
            /// The output file name; empty for a result made only for the preview.
            /// </summary>
            public string Name {
                get { return name; }
            }

            public PublishDocument Publisher {
                get { return publisher; }
            }

            public OutputFormatFlag Format {
                get { return format; }
            }

            public Context Log {
                get { return log; }
            }

            /// <summary>
            /// The source document the result was formatted from.
            /// </summary>
            public string Path {
                get { return path; }
            }

            public TimeSpan Duration {
                get { return duration; }
            }

            public DateTime LastWriteTime {
                get { return lastWriteTime; }
            }

            /// <summary>
            /// A document was built and the log holds no error.
            /// </summary>
            public bool IsReadable {
                get { return publisher != null && !Contains(typeof(ExceptionEntry)); }
            }

            /// <summary>
            /// The log holds warnings.
            /// </summary>
            public bool HasLockedItem {
                get { return Contains(typeof(LogWarning)); }
            }

            private bool Contains(Type kind) {
                return log != null && Contains(log.Log.Root, kind);
            }

            private static bool Contains(LogStage stage, Type kind) {
                foreach (IXmlPersistable item in stage.Items) {
                    if (kind.IsInstanceOfType(item)) {
                        return true;
                    }
                    LogStage child = item as LogStage;
                    if (child != null && Contains(child, kind)) {
                        return true;
                    }
                }
                return false;
            }
        }

        private static OpenDocument current;

        public static OpenDocument Current {
            get { return current; }
        }

        /// <summary>
        /// Makes the document the current result; the windows that hold a result count it in
        /// ReferenceCount.
        /// </summary>
        public static void Track(OpenDocument document) {
            current = document;
        }
    }
}
