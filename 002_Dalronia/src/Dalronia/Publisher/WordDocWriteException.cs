using System;

namespace Dalronia.Publisher
{
    /// <summary>
    /// Thrown by the binary Word (.doc) reader when it cannot write the converted document;
    /// PublishDocument then reads the same source again as Office 2003 XML.
    /// </summary>
    public class WordDocWriteException : Exception
    {
        public WordDocWriteException(string message)
            : base(message)
        {
        }
    }
}
