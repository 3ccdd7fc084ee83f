/*
 * Immutable pair of a message text and its Information or Error kind, queued by the jobs for the
 * user thread to read.
 */
using System;

namespace Dalronia.Workstation {
    public class LogMessage {
        private string message;
        private MessageType type;

        public string Message { get { return message; } }
        public MessageType Type { get { return type; } }

        public LogMessage(string message, MessageType type) {
            this.message = message;
            this.type = type;
        }

        public enum MessageType {
            Information,
            Error,
        }
    }
}
