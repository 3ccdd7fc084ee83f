/*
 * Holds one status line for a job's message queue: the text and whether it is Information or
 * Error, both fixed at construction.
 */
using Dalronia.Publisher;

namespace Dalronia.Xml2PDF.Workstation2009
{
    internal class StatusMessage
    {
        private string message;
        private MessageKind type;

        public string Message { get { return message; } }
        public MessageKind Type { get { return type; } }

        public StatusMessage(string message, MessageKind messageType)
        {
            this.message = message;
            this.type = messageType;
        }

        public enum MessageKind { Information, Error }
    }

}
